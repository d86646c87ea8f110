// Stand-in for a receipt printer: the printer contract (QuaneRen.Devices.Printers.IPrinter) and a plain
// driver that appends what it prints to a text file (its one parameter) instead of a printer.
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuaneRen.Globals;

namespace QuaneRen.Devices.Printers
{
	public interface IPrinter : IDevice
	{
		void PrintText(string text);
	}

	public class TextFilePrinter : IPrinter
	{
		public const int FileParameterKey = 1;

		private Parameter[] _parameters = { new Parameter(FileParameterKey, "printer.txt", 0, 260, "Файл печати") };

		public string DeviceName
		{
			get { return "TextFilePrinter"; }
		}

		public string DeviceFriendlyName
		{
			get { return "Принтер в текстовый файл"; }
		}

		public Port DefaultPort
		{
			get { return new Port(PortType.EmulatorCOM, 1, null); }
		}

		public PortType[] PortTypes
		{
			get { return new[] { PortType.EmulatorCOM }; }
		}

		public Parameter[] Parameters
		{
			get { return _parameters.Select(p => p.Clone()).ToArray(); }
			set
			{
				Parameter file = value.FirstOrDefault(p => p.Key == FileParameterKey);
				if (file != null)
				{
					_parameters = new[] { file.Clone() };
				}
			}
		}

		public bool IsOpened { get; private set; }

		public void Open(Port port)
		{
			IsOpened = true;
		}

		public void Close()
		{
			IsOpened = false;
		}

		public Parameter[] GetParameters(PortType portType)
		{
			return Parameters;
		}

		public Parameter[] GetDefaultParameters(PortType portType)
		{
			return new TextFilePrinter().Parameters;
		}

		public bool IsPortSupported(PortType portType)
		{
			return PortTypes.Contains(portType);
		}

		/// <summary>Appends the text and a blank line to the file; a file that cannot be written throws.</summary>
		public void PrintText(string text)
		{
			if (!IsOpened)
			{
				throw new DeviceException("Принтер не открыт");
			}
			File.AppendAllText(_parameters[0].StringValue, text + Environment.NewLine + Environment.NewLine, new UTF8Encoding(false));
		}
	}
}
