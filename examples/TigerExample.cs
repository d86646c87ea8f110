using System;
using System.Globalization;
using System.Threading;
using QuaneRen.Devices;
using QuaneRen.Devices.Scales.Tiger;

namespace Examples
{
	/// <summary>
	/// 003: what the scale driver does with the Tiger protocol on a serial line.
	/// </summary>
	public static class TigerExample
	{
		/// <summary>The protocol never waits for the reply: the caller gives the scale this long (ms).</summary>
		private const int ReplyWait = 500;

		public static int Run(string[] args)
		{
			string path = args[0];
			uint price = uint.Parse(args[1], CultureInfo.InvariantCulture);
			uint tare = uint.Parse(args[2], CultureInfo.InvariantCulture);

			try
			{
				new TigerScaleInputProtocol().Connect(new Port(PortType.LAN, 0, path));
			}
			catch (DeviceException e)
			{
				Console.WriteLine("LAN port: {0}", e.Message);
			}

			var scale = new TigerScaleInputProtocol();
			scale.Connect(new Port(PortType.SerialCom, 0, path));
			try
			{
				scale.GetData();
			}
			catch (DeviceException e)
			{
				Console.WriteLine("no request sent: {0}", e.Message);
			}
			scale.SendCommand(TigerScaleInputProtocol.Command.SetTare, tare);
			scale.SendCommand(TigerScaleInputProtocol.Command.SetPrice, price);
			scale.SendCommand(TigerScaleInputProtocol.Command.GetTotal);
			Thread.Sleep(ReplyWait);
			Console.WriteLine("total: {0}", scale.GetData());
			scale.SendCommand1B(TigerScaleInputProtocol.Command.GetTotal);
			Thread.Sleep(ReplyWait);
			Console.WriteLine("total, 1-byte request: {0}", scale.GetData());
			scale.Disconnect();
			return 0;
		}
	}
}
