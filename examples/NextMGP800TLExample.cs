using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using NextMGP800TL;
using NextMGP800TL.JSONEntitys.OutType;

namespace Examples
{
	/// <summary>
	/// 004: the part of the Next MGP 800TL printer driver, which is not in the project: finds printers, calls the
	/// printer's HTTP API and reads its JSON replies with the library's classes.
	/// </summary>
	public static class NextMGP800TLExample
	{
		public static int Api(string[] args)
		{
			var api = new NextConnectAPI(args[0], args[1], args[2], 5);
			try
			{
				Console.WriteLine("GET /cgi/state: {0}", api.GET("/cgi/state"));
				Console.WriteLine("POST /cgi/tbl/Plu: {0}", api.POST("/cgi/tbl/Plu", "{\"Code\":1,\"Name\":\"Хлеб\",\"Price\":12.5}"));
				Console.WriteLine("PATCH /cgi/tbl/Plu: {0}", api.PATCH("/cgi/tbl/Plu", "{\"Price\":13.75}"));
				Console.WriteLine("GET /cgi/tbl/Plu: {0}", api.GET("/cgi/tbl/Plu"));
				using (var reader = new StreamReader(api.GETSTREAM("/cgi/state")))
					Console.WriteLine("GETSTREAM /cgi/state: {0}", reader.ReadToEnd());
				Console.WriteLine("POST /cgi/logo (image/bmp): {0}", api.POST("/cgi/logo", Bitmap(4, 2)));
				Console.WriteLine("GetUnautorization /cgi/state: {0}", api.GetUnautorization("/cgi/state") ?? "null");
				return 0;
			}
			catch (WebException e)
			{
				Console.WriteLine("refused: {0}", e.Message);
				return 1;
			}
			finally
			{
				// Keep-alive connections still open on the thread pool can make Mono abort at exit.
				ServicePointManager.FindServicePoint(new Uri("http://" + args[0])).CloseConnectionGroup("");
			}
		}

		public static int Discover(string[] args)
		{
			var discovery = new UPnPDevDiscovery();
			discovery.Initialize(args[0], int.Parse(args[1]));
			discovery.FindDevices();
			Console.WriteLine("found {0}", discovery.IPList.Count);
			foreach (var ip in discovery.IPList)
				Console.WriteLine(ip);
			return 0;
		}

		public static int Report(string[] args)
		{
			var report = JsonConvert.DeserializeObject<Rep>(File.ReadAllText(args[0]), new RootConverter());
			Console.WriteLine("SkdChk={0} NacChk={1} NacTov={2} SkdTov={3} pays={4}",
				report.SkdChk, report.NacChk, report.NacTov, report.SkdTov, report.Pays.Count);
			foreach (var pay in report.Pays)
				Console.WriteLine("Pay: {0}", pay.Fields == null ? "" : string.Join(", ", pay.Fields.Select(f => f.Key + "=" + f.Value)));
			return 0;
		}

		/// <summary>
		/// Prints the printer's error reply and, for each error, the text of its code ("e") from the localization.
		/// </summary>
		public static int Error(string[] args)
		{
			var localization = JsonConvert.DeserializeObject<Localization>(File.ReadAllText(args[0]));
			var reply = JsonConvert.DeserializeObject<Abs107Error>(File.ReadAllText(args[1]));
			Console.WriteLine("reply: {0}", reply);
			foreach (var error in reply.Err)
				Console.WriteLine("{0}: {1}", error.Message, localization.GetErrorMessage(error.Message) ?? "null");
			return 0;
		}

		/// <summary>A 24-bit BMP file of the given size, every pixel black.</summary>
		public static byte[] Bitmap(int width, int height)
		{
			int row = (width * 3 + 3) / 4 * 4;
			var data = new byte[54 + row * height];
			data[0] = (byte)'B';
			data[1] = (byte)'M';
			BitConverter.GetBytes(data.Length).CopyTo(data, 2);
			BitConverter.GetBytes(54).CopyTo(data, 10);
			BitConverter.GetBytes(40).CopyTo(data, 14);
			BitConverter.GetBytes(width).CopyTo(data, 18);
			BitConverter.GetBytes(height).CopyTo(data, 22);
			BitConverter.GetBytes((short)1).CopyTo(data, 26);
			BitConverter.GetBytes((short)24).CopyTo(data, 28);
			return data;
		}
	}
}
