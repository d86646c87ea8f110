using System;
using System.Linq;

namespace Examples
{
	/// <summary>
	/// Does what a host program does with each part: one subcommand a part.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string command = args.Length > 0 ? args[0] : "";
			string[] rest = args.Skip(1).ToArray();
			switch (command)
			{
				case "exceptions": return LibraryExamples.Exceptions();
				case "loyext": return LibraryExamples.LoyExt(rest);
				case "posbc": return PosBcExample.Run(rest);
				default:
					Console.Error.WriteLine("usage: Examples.exe <exceptions | loyext VALUE | posbc SETTINGS_FILE [--settings]> [arguments]");
					return 2;
			}
		}
	}
}
