using System;
using System.IO;
using System.Threading;
using RegulaReader;

namespace Examples
{
	/// <summary>
	/// 007: what the cash-desk host does with the document reader driver.
	/// </summary>
	public static class RegulaReaderExample
	{
		/// <summary>regula SCANFOLDER FILE.xml: sets the divider, opens the reader, scans the file, prints the message.</summary>
		public static int Regula(string[] args)
		{
			READERDEMO.RegulaReader.ScanFolder = args[0];
			var reader = new PowerPosRegulaReader();
			string received = null;
			reader.StringDataInputed += (sender, e) => received = e.Data;

			var parameters = reader.GetParameters(reader.DefaultPort.Type);
			parameters[0].IntValue = 4;
			reader.Parameters = parameters;
			Console.WriteLine("{0}: {1}", parameters[0].Caption, reader.Parameters[0].IntValue);

			reader.Open(reader.DefaultPort);
			Drop(args[1], args[0]);
			DateTime deadline = DateTime.Now.AddSeconds(10);
			while (received == null && DateTime.Now < deadline)
			{
				Thread.Sleep(100);
				reader.CheckMessage();
			}
			reader.Close();
			if (received == null)
			{
				Console.Error.WriteLine("no scan came within 10 s");
				return 1;
			}
			Console.WriteLine(received);
			return 0;
		}

		/// <summary>Puts a document on the reader: copies the file into the scan folder under a new *.xml name
		/// in one rename, so the reader never sees it half written.</summary>
		public static void Drop(string file, string folder)
		{
			Directory.CreateDirectory(folder);
			string name = Path.Combine(folder, Guid.NewGuid().ToString("N"));
			File.Copy(file, name + ".part");
			File.Move(name + ".part", name + ".xml");
		}
	}
}
