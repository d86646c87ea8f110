using System.Net;
using System.Net.Sockets;
using Xunit;

// The parts share process-wide host singletons (the cash-desk domain, its profile and receipt): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
	internal static class TestNetwork
	{
		/// <summary>A loopback port that nothing listens on now.</summary>
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
