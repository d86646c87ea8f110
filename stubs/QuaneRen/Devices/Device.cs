// Stand-in for the host platform's device contract (QuaneRen.Devices): the driver interface, its port,
// its exception and the text-input event that the cash-desk program loads drivers through.
using System;
using QuaneRen.Globals;

namespace QuaneRen.Devices
{
	public enum PortType
	{
		SerialCom,
		EmulatorCOM,
		SerialPort,
		LAN,
		AddDisplay
	}

	public class Port
	{
		public Port(PortType type)
		{
			Type = type;
		}

		public Port(PortType type, int number, string ipAddress)
		{
			Type = type;
			Number = number;
			IPAddress = ipAddress;
		}

		public PortType Type { get; }

		public int Number { get; }

		public string IPAddress { get; }

		/// <summary>The device name the OS opens: the address where one is set, else COM and the number.</summary>
		public override string ToString()
		{
			return string.IsNullOrEmpty(IPAddress) ? "COM" + Number : IPAddress;
		}
	}

	public interface IDevice
	{
		string DeviceName { get; }

		string DeviceFriendlyName { get; }

		Port DefaultPort { get; }

		PortType[] PortTypes { get; }

		Parameter[] Parameters { get; set; }

		bool IsOpened { get; }

		void Open(Port port);

		void Close();

		Parameter[] GetParameters(PortType portType);

		Parameter[] GetDefaultParameters(PortType portType);

		bool IsPortSupported(PortType portType);
	}

	public class DeviceException : Exception
	{
		public DeviceException(string message) : base(message) { }

		public DeviceException(string message, Exception innerException) : base(message, innerException) { }
	}

	public delegate void StringDataInputedEventHandler(object sender, StringDataInputedEventArgs e);

	public class StringDataInputedEventArgs : EventArgs
	{
		public StringDataInputedEventArgs(string data, bool isCommand)
		{
			Data = data;
			IsCommand = isCommand;
		}

		public string Data { get; }

		public bool IsCommand { get; }
	}
}
