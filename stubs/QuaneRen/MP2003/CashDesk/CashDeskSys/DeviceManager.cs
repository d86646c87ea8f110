// Stand-in for the host cash desk's device manager (QuaneRen.MP2003.CashDesk.CashDeskSys.DeviceManager):
// its print manager opens the profile's primary printer (the driver, port and parameter values of the
// cash profile's data set) and prints on it.
using System;
using System.Linq;
using QuaneRen.Devices;
using QuaneRen.Devices.Printers;
using QuaneRen.Globals;
using QuaneRen.MP2003.CashDesk.Globals;
using QuaneRen.MP2003.Globals.CashDesk;

namespace QuaneRen.MP2003.CashDesk.CashDeskSys
{
	public class DeviceManager
	{
		private static readonly DeviceManager _instance = new DeviceManager();

		public static DeviceManager GetUniqueInstance()
		{
			return _instance;
		}

		public IPrintManager PrintManager { get; } = new ProfilePrintManager();

		private class ProfilePrintManager : IPrintManager
		{
			private readonly object _sync = new object();
			private IPrinter _printer;
			private CashProfileDataSet _printerProfile;

			/// <summary>Opens the printer again when the profile was loaded anew.</summary>
			public void Print(string text)
			{
				lock (_sync)
				{
					CashProfileDataSet profile = CashProfile.GetUniqueInstance().ProfileData;
					if (profile == null)
					{
						throw new DeviceException("Профиль кассы не загружен");
					}
					if (_printer == null || _printerProfile != profile)
					{
						_printer?.Close();
						_printer = OpenPrimaryPrinter(profile);
						_printerProfile = profile;
					}
					_printer.PrintText(text);
				}
			}

			private static IPrinter OpenPrimaryPrinter(CashProfileDataSet profile)
			{
				int deviceId = profile.LOCALCASHSYSTYPE.Rows.Cast<CashProfileDataSet.LOCALCASHSYSTYPERow>()
					.First(r => r.LOCALCASHSYSTYPEID == "PrimaryPrinter").LOCALCASHDEVICEID;
				CashProfileDataSet.LOCALCASHDEVICERow device = profile.LOCALCASHDEVICE.Rows.Cast<CashProfileDataSet.LOCALCASHDEVICERow>()
					.First(r => r.LOCALCASHDEVICEID == deviceId);
				var printer = (IPrinter)DeviceInfo.GetDriver(DeviceType.Printer, device.DEVICENAME);
				Parameter[] parameters = printer.Parameters;
				foreach (CashProfileDataSet.LOCALCASHDEVICEPARAMRow value in profile.LOCALCASHDEVICEPARAM.Rows)
				{
					Parameter parameter = parameters.FirstOrDefault(p => value.LOCALCASHDEVICEID == deviceId && p.Key == value.LOCALCASHDEVICEPARAMKEY);
					if (parameter != null)
					{
						parameter.StringValue = value.LOCALCASHDEVICEPARAMVALUE;
					}
				}
				printer.Parameters = parameters;
				printer.Open(new Port((PortType)Enum.Parse(typeof(PortType), device.PORTTYPE), device.PORTNUMBER, device.PORTADDRESS));
				return printer;
			}
		}
	}
}
