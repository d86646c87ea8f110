/*
 * Exercises TigerScaleInputProtocol over a socat pseudo-terminal pair: the host side opens Near,
 * while the test or a Python scale stub holds Far. One test runs Examples.exe under mono against
 * the stub and checks its printed lines. The others read the frames the protocol writes on Far and
 * write replies back into it. Each frame seen starts with 0, 0 and a command code; set commands
 * add six ASCII digits, least significant first. Error messages are compared by TigerStrings
 * index.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuaneRen.Devices;
using QuaneRen.Devices.Scales.Tiger;
using Xunit;

namespace Backend.Tests
{
	/// <summary>
	/// 003 on a socat pseudo-terminal pair; test.sh preloads stubs/TigerScale's shim so that Mono opens it.
	/// </summary>
	public class TigerTests
	{
		[Fact]
		public void ExamplePrintsTheTotalTheScaleComputesFromPriceTareAndWeight()
		{
			using (var line = new PtyPair())
			using (Process scale = Start("python3", Quote(Path.Combine(RepoRoot(), "stubs", "TigerScale", "tiger_scale.py")) + " " + Quote(line.Far) + " 2500"))
			{
				try
				{
					// Gives the stub time to open its end of the line before the example connects.
					Thread.Sleep(500);
					string examples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Examples.exe");
					using (Process example = Start("mono", Quote(examples) + " tiger " + Quote(line.Near) + " 12345 300"))
					{
						// Output is read to the end before waiting for exit, with a 20 second
						// limit.
						string output = example.StandardOutput.ReadToEnd();
						Assert.True(example.WaitForExit(20000));
						Assert.Equal(new[] {
							"LAN port: " + TigerStrings.GetString(1),
							"no request sent: " + TigerStrings.GetString(4),
							"total: 27159",
							"total, 1-byte request: 27159" }, output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
						Assert.Equal(0, example.ExitCode);
					}
				}
				finally
				{
					scale.Kill();
				}
			}
		}

		[Fact]
		public void ValuesGoAsSixDigitsLeastSignificantFirstAndLongerOnesAreRefused()
		{
			using (var line = new PtyPair())
			using (var far = new FileStream(line.Far, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				var protocol = new TigerScaleInputProtocol();
				protocol.Connect(new Port(PortType.EmulatorCOM, 0, line.Near));
				// 123456 goes after the header 0, 0, 2 as its digits reversed: 6 5 4 3 2 1.
				protocol.SendCommand(TigerScaleInputProtocol.Command.SetPrice, 123456);
				Assert.Equal(new byte[] { 0, 0, 2, (byte)'6', (byte)'5', (byte)'4', (byte)'3', (byte)'2', (byte)'1' }, Read(far, 9));
				// Seven digits do not fit the six-digit field and are refused before sending.
				Assert.Throws<ArgumentOutOfRangeException>(() => protocol.SendCommand(TigerScaleInputProtocol.Command.SetPrice, 1234567));
				// 1234 is padded at the high end: reversed 4 3 2 1, then 0 0.
				protocol.SendCommand(TigerScaleInputProtocol.Command.SetTare, 1234);
				Assert.Equal(new byte[] { 0, 0, 1, (byte)'4', (byte)'3', (byte)'2', (byte)'1', (byte)'0', (byte)'0' }, Read(far, 9));
				protocol.Disconnect();
			}
		}

		[Fact]
		public void ReplyIsReadReversedAndANonNumberOrAShortOneIsRefused()
		{
			using (var line = new PtyPair())
			// Two streams: Mono's FileStream writes its read buffer back out when one stream does both.
			using (var farIn = new FileStream(line.Far, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var farOut = new FileStream(line.Far, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
			{
				var protocol = new TigerScaleInputProtocol();
				protocol.Connect(new Port(PortType.SerialCom, 0, line.Near));
				// The reply text 429521 is read reversed, giving 125924.
				Assert.Equal(125924u, Reply(protocol, farIn, farOut, "429521"));
				// A non-digit or a reply shorter than six characters gives the same device error.
				Assert.Equal(TigerStrings.GetString(4), Assert.Throws<DeviceException>(() => Reply(protocol, farIn, farOut, "12x456")).Message);
				var incomplete = Assert.Throws<DeviceException>(() => Reply(protocol, farIn, farOut, "123"));
				Assert.Equal(TigerStrings.GetString(4), incomplete.Message);
				protocol.Disconnect();
			}
		}

		[Fact]
		public void CommandsBeforeConnectAndAfterDisconnectGivePortNotOpen()
		{
			using (var line = new PtyPair())
			{
				var protocol = new TigerScaleInputProtocol();
				// Before Connect, every command must fail with the port-not-open message.
				AssertNotOpen(protocol);
				protocol.Connect(new Port(PortType.SerialCom, 0, line.Near));
				Assert.True(protocol.IsOpen);
				protocol.Disconnect();
				Assert.False(protocol.IsOpen);
				AssertNotOpen(protocol);
			}
		}

		private static void AssertNotOpen(TigerScaleInputProtocol protocol)
		{
			// Covers each entry point: both sends, the one-byte send and reading the reply.
			foreach (Action command in new Action[] {
				() => protocol.SendCommand(TigerScaleInputProtocol.Command.GetTotal),
				() => protocol.SendCommand(TigerScaleInputProtocol.Command.SetPrice, 1),
				() => protocol.SendCommand1B(TigerScaleInputProtocol.Command.GetTotal),
				() => protocol.GetData() })
			{
				Assert.Equal(TigerStrings.GetString(5), Assert.Throws<DeviceException>(command).Message);
			}
		}

		/// <summary>Asks for the total and answers it from the scale's end of the line with the given text.</summary>
		private static uint Reply(TigerScaleInputProtocol protocol, FileStream farIn, FileStream farOut, string reply)
		{
			// Sends the total request, checks the frame 0, 0, 3 on the far end, then writes the
			// reply. It waits 300 ms so the reply has arrived before GetData reads it.
			protocol.SendCommand(TigerScaleInputProtocol.Command.GetTotal);
			Assert.Equal(new byte[] { 0, 0, 3 }, Read(farIn, 3));
			byte[] bytes = Encoding.ASCII.GetBytes(reply);
			farOut.Write(bytes, 0, bytes.Length);
			farOut.Flush();
			Thread.Sleep(300);
			return protocol.GetData();
		}

		private static byte[] Read(FileStream stream, int count)
		{
			// Stream.Read may return fewer bytes than asked, so reading loops; the task with a 5
			// second wait makes a missing frame fail instead of hanging.
			var read = Task.Run(() =>
			{
				var buffer = new byte[count];
				for (int done = 0; done < count; )
					done += stream.Read(buffer, done, count - done);
				return buffer;
			});
			Assert.True(read.Wait(5000), "the scale's end got no frame");
			return read.Result;
		}

		private static Process Start(string program, string arguments)
		{
			// Output is redirected so callers can read what the program prints.
			var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
			return Process.Start(info);
		}

		private static string Quote(string text)
		{
			return "\"" + text + "\"";
		}

		private static string RepoRoot()
		{
			var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "Backend.sln")))
				dir = dir.Parent;
			return dir.FullName;
		}

		/// <summary>A pseudo-terminal pair made by socat in a temp dir: Near for the host, Far for the scale.</summary>
		private sealed class PtyPair : IDisposable
		{
			/// <summary>
			/// Unique directory for the two link names, removed on Dispose.
			/// </summary>
			private readonly string dir = Path.Combine(Path.GetTempPath(), "tiger-" + Guid.NewGuid().ToString("N"));
			private readonly Process socat;

			public PtyPair()
			{
				Directory.CreateDirectory(dir);
				// Raw mode with echo off passes bytes through unchanged and sends nothing back to
				// the writer.
				socat = Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", Near, Far));
				// Waits up to 50 × 100 ms = 5 seconds for socat to create both links.
				for (int i = 0; i < 50 && !(File.Exists(Near) && File.Exists(Far)); i++)
					Thread.Sleep(100);
			}

			public string Near => Path.Combine(dir, "ttyA");

			public string Far => Path.Combine(dir, "ttyB");

			public void Dispose()
			{
				// Stops socat, which closes both terminals, before the link directory is deleted.
				socat.Kill();
				socat.WaitForExit(5000);
				socat.Dispose();
				Directory.Delete(dir, true);
			}
		}
	}
}
