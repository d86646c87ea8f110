/*
 * The first argument picks a subcommand, the remaining arguments go to its handler, and the
 * handler's return value becomes the process exit code.
 */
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
			// With no arguments the command is empty and falls to default, which prints the usage
			// and exits with 2.
			string command = args.Length > 0 ? args[0] : "";
			string[] rest = args.Skip(1).ToArray();
			switch (command)
			{
				case "exceptions": return LibraryExamples.Exceptions();
				case "loyext": return LibraryExamples.LoyExt(rest);
				case "regula": return RegulaReaderExample.Regula(rest);
				case "next-api": return NextMGP800TLExample.Api(rest);
				case "next-discover": return NextMGP800TLExample.Discover(rest);
				case "next-report": return NextMGP800TLExample.Report(rest);
				case "next-error": return NextMGP800TLExample.Error(rest);
				case "tiger": return TigerExample.Run(rest);
				case "yarus": return AlriLiaExample.Yarus(rest);
				case "screen": return AdditionalScreenExample.Screen(rest);
				case "posbc": return PosBcExample.Run(rest);
				default:
					Console.Error.WriteLine("usage: Examples.exe <subcommand> [arguments] (the subcommands are listed in README.md)");
					return 2;
			}
		}
	}
}
