// Stand-in for the YARUS bank-card terminal: starts TerminalStandIn on 127.0.0.1 and runs until killed.
using System;
using System.Threading;

namespace YarusStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: YarusStandIn.exe <port> [<virtual printer port> [<card delay, ms>]]");
				return 2;
			}
			int printerPort = args.Length > 1 ? int.Parse(args[1]) : 5758;
			int cardDelay = args.Length > 2 ? int.Parse(args[2]) : 0;
			var terminal = new TerminalStandIn(int.Parse(args[0]), printerPort, cardDelay);
			terminal.Start();
			Console.WriteLine("terminal on 127.0.0.1:{0}, slips to 127.0.0.1:{1}", terminal.Port, printerPort);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
