// Stand-in for the Next MGP 800TL printer: starts its HTTP side or its SSDP answer, as the command line says.
using System;
using System.Threading;

namespace NextPrinter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length >= 4 && args[0] == "http")
            {
                var server = new PrinterHttpServer(int.Parse(args[1]), args[2], args[3]);
                server.Start();
                Console.WriteLine("printer HTTP on 127.0.0.1:{0}", args[1]);
                Thread.Sleep(Timeout.Infinite);
                return 0;
            }
            if (args.Length >= 2 && args[0] == "ssdp")
            {
                var responder = new SsdpResponder(args[1], args.Length > 2 ? int.Parse(args[2]) : 80, args.Length > 3 ? args[3] : null);
                Console.WriteLine("printer SSDP answering as {0}", args[1]);
                responder.Run();
                return 0;
            }
            Console.Error.WriteLine("usage: NextPrinter.exe http <port> <user> <password> | ssdp <own address> [<http port>] [<device type>]");
            return 2;
        }
    }
}
