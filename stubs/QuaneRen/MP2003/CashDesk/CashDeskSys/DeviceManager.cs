// Stand-in for the host cash desk's device manager (QuaneRen.MP2003.CashDesk.CashDeskSys.DeviceManager):
// its print manager opens the profile's primary printer (the driver, port and parameter values of the
// cash profile's data set) and prints on it; card operations go the same way to the profile's bank
// terminal, whose slips are printed on that printer.
using System;
using System.Linq;
using QuaneRen.Devices;
using QuaneRen.Devices.BankTerminals;
using QuaneRen.Devices.Printers;
using QuaneRen.Globals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.Globals;
using QuaneRen.MP2003.Globals.CashDesk;

namespace QuaneRen.MP2003.CashDesk.CashDeskSys
{
	public class DeviceManager
	{
		private static readonly DeviceManager _instance = new DeviceManager();

		/// <summary>The desk works in its base currency only (hryvnia, two decimal places).</summary>
		private const int BaseCurrencyCode = 980;

		private readonly object _terminalSync = new object();
		private IBankTerminal _bankTerminal;
		private CashProfileDataSet _bankTerminalProfile;

		public static DeviceManager GetUniqueInstance()
		{
			return _instance;
		}

		public IPrintManager PrintManager { get; } = new ProfilePrintManager();

		/// <summary>
		/// A card operation for the sum on the profile's bank terminal: its first BankTerminal device (a
		/// bonus terminal comes after it), opened again when the profile was loaded anew. The slips that
		/// the driver prints, lines ended by 0x1A, go to the profile's printer. A terminal fault throws
		/// DeviceException.
		/// </summary>
		internal PaymentParameters ExecuteBankTransaction(Money sum, PaymentParameters paymentParameters, TransactionType transactionType)
		{
			lock (_terminalSync)
			{
				CashProfileDataSet profile = ProfileData();
				if (_bankTerminal == null || _bankTerminalProfile != profile)
				{
					_bankTerminal?.Close();
					_bankTerminal = null;
					CashProfileDataSet.LOCALCASHDEVICERow device = profile.LOCALCASHDEVICE.Rows.Cast<CashProfileDataSet.LOCALCASHDEVICERow>()
						.FirstOrDefault(r => r.DEVICETYPE == "BankTerminal");
					if (device == null)
					{
						throw new DeviceException("В профиле кассы нет банковского терминала");
					}
					var terminal = (IBankTerminal)OpenDevice(profile, DeviceType.BankTerminal, device);
					terminal.PrintMessage += (sender, e) => PrintManager.Print(e.Message.Replace("\x1A", Environment.NewLine).TrimEnd());
					_bankTerminal = terminal;
					_bankTerminalProfile = profile;
				}
				return _bankTerminal.ExecuteTransaction(sum, paymentParameters, transactionType, _bankTerminal.GetExtendedParameters(transactionType),
					sum.DecimalAmount / 100m, BaseCurrencyCode, 2);
			}
		}

		private static CashProfileDataSet ProfileData()
		{
			CashProfileDataSet profile = CashProfile.GetUniqueInstance().ProfileData;
			if (profile == null)
			{
				throw new DeviceException("Профиль кассы не загружен");
			}
			return profile;
		}

		/// <summary>The driver of the device row, with the row's parameter values, opened on its port.</summary>
		private static IDevice OpenDevice(CashProfileDataSet profile, DeviceType deviceType, CashProfileDataSet.LOCALCASHDEVICERow device)
		{
			IDevice driver = DeviceInfo.GetDriver(deviceType, device.DEVICENAME);
			Parameter[] parameters = driver.Parameters;
			foreach (CashProfileDataSet.LOCALCASHDEVICEPARAMRow value in profile.LOCALCASHDEVICEPARAM.Rows)
			{
				Parameter parameter = parameters.FirstOrDefault(p => value.LOCALCASHDEVICEID == device.LOCALCASHDEVICEID && p.Key == value.LOCALCASHDEVICEPARAMKEY);
				if (parameter != null)
				{
					parameter.StringValue = value.LOCALCASHDEVICEPARAMVALUE;
				}
			}
			driver.Parameters = parameters;
			driver.Open(new Port((PortType)Enum.Parse(typeof(PortType), device.PORTTYPE), device.PORTNUMBER, device.PORTADDRESS));
			return driver;
		}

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
					CashProfileDataSet profile = ProfileData();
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
				return (IPrinter)OpenDevice(profile, DeviceType.Printer, device);
			}
		}
	}
}
