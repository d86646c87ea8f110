using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NextMGP800TL;
using NextMGP800TL.JSONEntitys.OutType;
using NextPrinter;
using Xunit;

namespace Backend.Tests
{
	public class NextMGP800TLTests
	{

		[Fact]
		public void ApiCallsCarryADigestThePrinterAccepts()
		{
			int port = TestNetwork.FreePort();
			var printer = new PrinterHttpServer(port, "digest", "secret");
			printer.Start();
			try
			{
				var api = new NextConnectAPI("127.0.0.1:" + port);
				// Registration supplies the credentials after construction, and the calls that
				// follow authenticate with them.
				api.Registration("digest", "secret");
				api.POST("/cgi/tbl/Plu", "{\"Code\":1,\"Price\":12.5}");
				api.PATCH("/cgi/tbl/Plu", "{\"Price\":13}");
				// The PATCH sent only Price, so the GET is expected to return the posted row
				// carrying the new price.
				Assert.Equal("{\"Code\":1,\"Price\":13}", api.GET("/cgi/tbl/Plu"));
				// Posting the 4 by 2 bitmap built by the example helper is expected to be answered
				// with its size and dimensions.
				Assert.Equal("{\"size\":78,\"width\":4,\"height\":2}", api.POST("/cgi/logo", Examples.NextMGP800TLExample.Bitmap(4, 2)));
			}
			finally
			{
				printer.Stop();
			}
		}

		[Fact]
		public void WrongPasswordIsRefusedAfterTheRetriesAndAStaleSessionIsRenewed()
		{
			int port = TestNetwork.FreePort();
			var first = new PrinterHttpServer(port, "renew", "secret");
			first.Start();
			var api = new NextConnectAPI("127.0.0.1:" + port, "renew", "secret", 5);
			Assert.Equal("{\"paths\":[]}", api.GET("/cgi/state"));
			first.Stop();

			// Another printer: the nonce cached for this user is refused, so the session is asked for again.
			port = TestNetwork.FreePort();
			var second = new PrinterHttpServer(port, "renew", "secret");
			second.Start();
			try
			{
				Assert.Equal("{\"paths\":[]}", new NextConnectAPI("127.0.0.1:" + port, "renew", "secret", 5).GET("/cgi/state"));
				// A user the printer does not know is expected to end in a WebException whose
				// response carries 401 Unauthorized.
				var refused = Assert.Throws<WebException>(() => new NextConnectAPI("127.0.0.1:" + port, "intruder", "guess", 5).GET("/cgi/state"));
				Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
			}
			finally
			{
				second.Stop();
			}
		}

		[Fact]
		public void ChallengeWithAnUnquotedValueFailsAndAClosedPortGivesNoAnswer()
		{
			int port = TestNetwork.FreePort();
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// The background task answers exactly one request, with a 401 whose opaque value lacks
			// the quotes the other digest fields carry.
			Task.Run(() =>
			{
				var context = listener.GetContext();
				context.Response.StatusCode = 401;
				context.Response.AddHeader("WWW-Authenticate", "Digest realm=\"R\", nonce=\"N\", qop=\"auth\", opaque=O");
				context.Response.Close();
			});
			try
			{
				var api = new NextConnectAPI("127.0.0.1:" + port, "unquoted", "secret", 5);
				// The client is expected to give up with an ApplicationException naming the opaque
				// header, because it cannot read the unquoted value.
				Assert.Equal("Header opaque not found", Assert.Throws<ApplicationException>(() => api.GET("/cgi/state")).Message);
			}
			finally
			{
				listener.Close();
			}
			// A freshly picked free port has no listener, so the unauthorized probe is expected to
			// return null rather than throw.
			Assert.Null(new NextConnectAPI("127.0.0.1:" + TestNetwork.FreePort(), "closed", "secret", 5).GetUnautorization("/cgi/state"));
		}

		[Fact]
		public void ReportItemsMergeIntoTotalsAndOnePayEach()
		{
			// The converter folds the array of one-field objects into one Rep. A repeated field
			// keeps its later value, as SkdTov 2 then 3 gives 3, and each Pay object, the empty
			// one included, adds an entry to Pays.
			var report = JsonConvert.DeserializeObject<Rep>(
				"[{\"SkdChk\":12.30789},{\"NacChk\":0},{\"NacTov\":1.5},{\"SkdTov\":2},{\"Pay\":{\"No\":0,\"Sum\":150.25}},{\"SkdTov\":3},{\"Pay\":{}}]",
				new RootConverter());
			Assert.Equal(new[] { 12.30789m, 0m, 1.5m, 3m }, new[] { report.SkdChk, report.NacChk, report.NacTov, report.SkdTov });
			Assert.Equal(2, report.Pays.Count);
			Assert.Equal(150.25m, (decimal)report.Pays[0].Fields["Sum"]);
		}

		[Fact]
		public void ErrorReplyCodesFindTheirTextsAndAnUnknownCodeNone()
		{
			var localization = JsonConvert.DeserializeObject<Localization>(
				File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization.json")));
			var reply = JsonConvert.DeserializeObject<Abs107Error>("{\"err\":[{\"e\":\"NoPaper\",\"p\":[1,2],\"f\":\"Chk\",\"line\":3},{\"e\":\"Unknown\"}]}");
			// ToString is expected to join each error's code, its parameters in brackets each
			// followed by a space, its field and its line, with a space after every error.
			Assert.Equal("NoPaper[1 2 ]Chk3 Unknown[] ", reply.ToString());
			Assert.Equal("Нет бумаги", localization.GetErrorMessage(reply.Err[0].Message));
			// A code with no entry in the localization file yields null instead of a text.
			Assert.Null(localization.GetErrorMessage(reply.Err[1].Message));
		}

		[Fact]
		public void DiscoveryFindsEachAnsweringPrinterOnce()
		{
			// Only inside a network namespace of its own, with loopback and a multicast route, never on this machine's network.
			// Besides the printers, a device answers 200 OK with no LOCATION: it is skipped.
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			string responder = "mono '" + Path.Combine(dir, "NextPrinter.exe") + "' ssdp";
			// The script brings loopback up and routes multicast over it, exiting with 9 if that
			// fails. It then starts three responders, two of them on the same address, plus a
			// Python socket bound to port 1900 that replies once to the first datagram. It waits a
			// second, runs discovery with an empty argument and 1, and kills all four background
			// processes.
			string script = "ip link set lo up && ip route add 224.0.0.0/4 dev lo || exit 9; "
				+ responder + " 127.0.0.2 & a=$!; " + responder + " 127.0.0.3 & b=$!; " + responder + " 127.0.0.3 & c=$!; "
				+ "python3 -c \"import socket as k;s=k.socket(2,2);s.setsockopt(1,2,1);s.bind(('',1900));"
				+ "s.setsockopt(0,35,k.inet_aton('239.255.255.250')+k.inet_aton('127.0.0.1'));d,a=s.recvfrom(999);"
				+ "s.sendto(b'HTTP/1.1 200 OK\\r\\nST: upnp:rootdevice\\r\\n\\r\\n',a)\" & d=$!; sleep 1; "
				+ "mono '" + Path.Combine(dir, "Examples.exe") + "' next-discover '' 1; kill $a $b $c $d";
			string file = Path.GetTempFileName();
			File.WriteAllText(file, script);
			// The script goes into a temporary file and runs under unshare -n, which creates the
			// fresh network namespace.
			var start = new ProcessStartInfo("unshare", "-n sh '" + file + "'")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			using (var process = Process.Start(start))
			{
				// All output is read before WaitForExit so that a full pipe cannot stall the child
				// process.
				string output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(30000));
				// Only lines starting with "127." count, and they are sorted so the comparison
				// does not depend on the order of answers.
				var found = output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("127.")).OrderBy(l => l);
				Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, found);
			}
			File.Delete(file);
		}
	}
}
