/*
 * Tests the POSBC service through the data server's provider. A WinForms timer fills in and clicks
 * its settings dialog as forms open, and its start and stop are checked with TCP connections to
 * the configured port. PosBcHost writes the connection file and a complete configuration into the
 * database through SettingsMain, starts or stops the service, and deletes its temporary folder on
 * disposal. PosBcClient frames each message as a big-endian length followed by a UTF-8 header and
 * XML. Its Call reads until a response arrives, answering any callback question on the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using QuaneRen.Devices;
using QuaneRen.Globals.Threads;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.MobileDataServer.Service;
using QuaneRen.MP2005.Devices;
using ServerPosBcService.ReceiptWrapper;
using ServerPosBcService.Settings;
using Xunit;

namespace Backend.Tests
{
	/// <summary>
	/// The POSBC service (008) as the data server runs it through the example host, against the
	/// throwaway cluster (BACKEND_PG_PORT): its settings dialog, its start with each refusal, its stop.
	/// </summary>
	[Collection("FileSettings")]
	public class PosBcServiceTests : IDisposable
	{
		private readonly PosBcHost _host = new PosBcHost();

		public void Dispose()
		{
			_host.Dispose();
		}

		[Fact]
		public void SettingsDialogRefusesABadPortThenSavesWhatItShows()
		{
			// The printer is cleared first, so a saved TextFilePrinter can only come from the
			// choice made in the dialog.
			_host.Configure(s => s.Printer.DeviceName = "");
			string printerFile = Path.Combine(_host.Dir, "printer.txt");
			int port = TestNetwork.FreePort();
			var warnings = new List<string>();
			// Each step handles one form in order. Port 0 is refused with a message box that is
			// answered yes, then a valid port is entered, the printer and bank terminal dialogs
			// are filled in, and OK saves.
			var steps = new Queue<Func<Form, bool>>(new Func<Form, bool>[]
			{
				f => f is SettingsForm && Click(Fill(f, "ctlServerPort", "0", "ctlSareaId", "2", "ctlSystemId", "3", "ctlCashierPsw", "1234"), "buttonOk"),
				f => IsMessageBox(f) && Answer(f, warnings),
				f => f is SettingsForm && Click(Fill(f, "ctlServerPort", port.ToString()), "buttonPrinterSetting"),
				f => f is DeviceSettingsForm && ChoosePrinter((DeviceSettingsForm)f, printerFile),
				// A parameter value with braces is kept as it is.
				f => f is SettingsForm && Click(f, "buttonBankTerminalSetting"),
				f => f is DeviceSettingsForm && SetFirstParameter(f, "Bank {V5}"),
				f => f is SettingsForm && Click(f, "buttonOk")
			});

			bool saved = RunDialogs(() => _host.Provider.ServiceSettingsProvider.ShowSettings(false), steps);

			Assert.True(saved);
			// An empty queue shows that every expected form appeared and was handled.
			Assert.Empty(steps);
			Assert.Equal(new[] { "Не верный номер сервера" }, warnings);
			SettingsMain settings = _host.Load();
			Assert.Equal(1, settings.CashProfileId);
			Assert.Equal(port, settings.ServerPort);
			Assert.Equal(2, settings.SareaId);
			Assert.Equal(3, settings.SystemId);
			Assert.Equal("1234", settings.CashierPsw);
			Assert.Equal("TextFilePrinter", settings.Printer.DeviceName);
			Assert.Equal(PortType.EmulatorCOM, settings.Printer.Port.Type);
			Assert.Equal("1\u001F" + printerFile, settings.Printer.Settings);
			Assert.Equal("YARUS", settings.BankTerminal.DeviceName);
			Assert.Equal("127.0.0.1", settings.BankTerminal.Port.IPAddress);
			// Only the start of the bank terminal settings is checked, up to the separator after
			// the entered value.
			Assert.StartsWith("1\u001FBank {V5}\u0003", settings.BankTerminal.Settings);
			Assert.Null(settings.BonusTerminal);
		}

		[Fact]
		public void ReadOnlySettingsShowTheSavedValuesAndCloseWithCancel()
		{
			_host.Configure(s => { });
			var shown = new List<string>();
			var steps = new Queue<Func<Form, bool>>(new Func<Form, bool>[]
			{
				f =>
				{
					if (!(f is SettingsForm))
						return false;
					// Records each control as "text:enabled:visible".
					shown.AddRange(new[] { "ctlServerPort", "groupBoxLocalCashProfile", "buttonOk", "buttonCancel" }
						.Select(name => f.Controls.Find(name, true).Single()).Select(c => c.Text + ":" + c.Enabled + ":" + c.Visible));
					// A Cancel that takes no click would leave the dialog open: then it is closed here.
					if (!f.Controls.Find("buttonCancel", true).Single().Enabled)
						f.BeginInvoke((Action)f.Close);
					return Click(f, "buttonCancel");
				}
			});

			// ShowSettings(true) opens the read-only view, and closing it with Cancel returns
			// false.
			Assert.False(RunDialogs(() => _host.Provider.ServiceSettingsProvider.ShowSettings(true), steps));
			// The port is shown but disabled, OK is hidden, and Cancel stays usable.
			Assert.Equal(new[] { _host.ServicePort + ":False:True", ":False:True", "Принять:True:False", "Отменить:True:True" }, shown);
		}

		[Fact]
		public void StartedServiceAnswersOnItsPortAndStopClosesIt()
		{
			_host.Configure(s => { });
			var ends = new List<SafeThread.EndEventArgs>();
			// EndService events are collected to check that a normal stop reports no error.
			_host.Provider.RunableService.EndService += (sender, e) => ends.Add(e);

			_host.Start();
			Assert.True(_host.Provider.RunableService.IsRunning);
			using (PosBcClient client = _host.Connect())
			{
				List<string> messages = client.Call("QueryStatus", "<RequestID>7</RequestID><EnableCallback>false</EnableCallback>");
				Assert.Contains("<POSBCStatus>INITIALIZED</POSBCStatus>", messages.Last());
			}
			_host.Provider.RunableService.Stop();

			Assert.False(_host.Provider.RunableService.IsRunning);
			Assert.Equal(new[] { false }, ends.Select(e => e.IsError));
			// Once the service has stopped, nothing listens on its port, so connecting throws.
			Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, _host.ServicePort));
		}

		[Theory]
		[InlineData("profile", "Не выбран профиль кассы")]
		[InlineData("printer", "Не выбран принтер")]
		[InlineData("bank terminal", "Терминал банковских карт не выбран")]
		[InlineData("password", "Пароль кассира не введен")]
		public void StartRefusesWhatIsMissing(string missing, string message)
		{
			// Configure writes the complete configuration, and the switch then removes just the
			// one setting under test.
			_host.Configure(s =>
			{
				switch (missing)
				{
					case "profile": s.CashProfileId = null; break;
					case "printer": s.Printer.DeviceName = ""; break;
					case "bank terminal": s.BankTerminal.DeviceName = ""; break;
					case "password": s.CashierPsw = ""; break;
				}
			});
			var ends = new List<SafeThread.EndEventArgs>();
			_host.Provider.RunableService.EndService += (sender, e) => ends.Add(e);

			// Start throws the refusal itself, and the same exception object is handed to the
			// single EndService event.
			Exception error = Assert.ThrowsAny<Exception>(() => _host.Provider.RunableService.Start());

			Assert.Equal(message, error.Message);
			Assert.False(_host.Provider.RunableService.IsRunning);
			Assert.Same(error, Assert.Single(ends).Exception);
			Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, _host.ServicePort));
		}

		/// <summary>
		/// Runs show (which opens modal dialogs) with a timer that hands each new modal form to the next
		/// step until the step takes it.
		/// </summary>
		private static T RunDialogs<T>(Func<T> show, Queue<Func<Form, bool>> steps)
		{
			// A form a step has taken is skipped until the UI thread has run the actions the step
			// posted, when the queued removal lets it be matched again.
			var handled = new HashSet<Form>();
			using (var timer = new Timer { Interval = 200 })
			{
				timer.Tick += (sender, e) =>
				{
					// The form to act on is the last open form that is both visible and modal.
					Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
					// A step that returns false leaves the queue as it is, so the same step is
					// tried on the next tick.
					if (form != null && steps.Count > 0 && !handled.Contains(form) && steps.Peek()(form))
					{
						steps.Dequeue();
						// A form that stays open after a step waits for the next step again.
						handled.Add(form);
						form.BeginInvoke((Action)(() => handled.Remove(form)));
					}
				};
				timer.Start();
				// show runs the modal loop on this thread, so the timer's ticks fire inside it;
				// the timer is disposed once show returns.
				return show();
			}
		}

		private static Form Fill(Form form, params string[] nameValues)
		{
			// Takes pairs of control name and text; Single throws if a name is missing or not
			// unique.
			for (int i = 0; i < nameValues.Length; i += 2)
			{
				form.Controls.Find(nameValues[i], true).Single().Text = nameValues[i + 1];
			}
			return form;
		}

		private static bool Click(Form form, string button)
		{
			var control = (Button)form.Controls.Find(button, true).Single();
			// The click is posted rather than performed, so the timer handler finishes before the
			// dialog reacts.
			form.BeginInvoke((Action)control.PerformClick);
			return true;
		}

		private static bool IsMessageBox(Form form)
		{
			// The message box form is recognized only by its runtime type name.
			return form.GetType().Name == "MessageBoxForm";
		}

		private static bool Answer(Form messageBox, List<string> texts)
		{
			// The text is read through reflection from the form's private msgbox_text field.
			texts.Add((string)messageBox.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(messageBox));
			// Setting DialogResult closes the message box with Yes.
			messageBox.BeginInvoke((Action)(() => messageBox.DialogResult = DialogResult.Yes));
			return true;
		}

		private static bool SetFirstParameter(Form form, string value)
		{
			((DataGridView)form.Controls.Find("gridParameters", true).Single()).Rows[0].Cells[1].Value = value;
			return Click(form, "buttonOk");
		}

		private static bool ChoosePrinter(DeviceSettingsForm form, string file)
		{
			var devices = (ComboBox)form.Controls.Find("comboDevice", true).Single();
			// The device is picked by name from the combo's items, and its first grid parameter is
			// set to the output file.
			form.CurrentDevice = devices.Items.Cast<IDevice>().Single(d => d.DeviceName == "TextFilePrinter");
			((DataGridView)form.Controls.Find("gridParameters", true).Single()).Rows[0].Cells[1].Value = file;
			return Click(form, "buttonOk");
		}
	}

	/// <summary>
	/// The example host's POSBC service on settings that the tests write into the throwaway database: the
	/// seeded profile 1, cashier 1234 of area 1, the text-file printer and a bank terminal on 127.0.0.1.
	/// </summary>
	public sealed class PosBcHost : IDisposable
	{
		public PosBcHost()
		{
			// The database port comes from the environment, and without it no host can be built.
			string port = Environment.GetEnvironmentVariable("BACKEND_PG_PORT");
			if (string.IsNullOrEmpty(port))
			{
				throw new InvalidOperationException("BACKEND_PG_PORT is not set: run the tests through test.sh");
			}
			// A unique temporary folder per host holds the connection file and the printer output.
			Dir = Path.Combine(Path.GetTempPath(), "posbc-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Dir);
			string settingsFile = Path.Combine(Dir, "posbc.xml");
			// The connection file points the data provider at the local database with a fixed
			// login.
			File.WriteAllText(settingsFile, "<Settings><Param key=\"SrvLocation\">127.0.0.1:" + port + "</Param><Param key=\"DBName\">DataServer</Param>"
				+ "<Param key=\"Login\">sa</Param><Param key=\"Psw\">sa</Param></Settings>");
			Provider = Examples.PosBcExample.Create(settingsFile);
			PrinterFile = Path.Combine(Dir, "printer.txt");
		}

		public string Dir { get; }

		public string PrinterFile { get; }

		/// <summary>
		/// Set by each Configure to the free port it picks, so Connect only works after Configure.
		/// </summary>
		public int ServicePort { get; private set; }

		public IMDSServiceProvider Provider { get; }


		/// <summary>Stores a complete configuration on a free port, changed by change.</summary>
		public void Configure(Action<SettingsMain> change)
		{
			// Loads the stored settings, then overwrites every field the tests depend on, so each
			// test starts from the same complete configuration before change edits it. Save writes
			// it all back.
			WithSettings(s =>
			{
				s.Load();
				s.CashProfileId = 1;
				s.ServerPort = ServicePort = TestNetwork.FreePort();
				s.SareaId = 1;
				s.SystemId = 1;
				s.CashierPsw = "1234";
				s.BonusTerminal = null;
				Device(s.Printer, "TextFilePrinter", "Принтер в текстовый файл", new Port(PortType.EmulatorCOM, 1, null), "1\u001F" + PrinterFile);
				// The bank terminal gets a separate free port on loopback, and the terminal test
				// reads it back inside change.
				Device(s.BankTerminal, "YARUS", "YARUS P2100", new Port(PortType.LAN, TestNetwork.FreePort(), "127.0.0.1"), "");
				change(s);
				s.Save();
			});
		}

		public SettingsMain Load()
		{
			SettingsMain result = null;
			WithSettings(s =>
			{
				s.Load();
				result = s;
			});
			// The loaded settings object is returned after WithSettings has closed its database.
			return result;
		}

		public void Start()
		{
			Provider.RunableService.Start();
		}

		public PosBcClient Connect()
		{
			return new PosBcClient(ServicePort);
		}

		public void Dispose()
		{
			// Stops the service only if it is still running, then deletes the folder recursively.
			if (Provider.RunableService.IsRunning)
			{
				Provider.RunableService.Stop();
			}
			Directory.Delete(Dir, true);
		}

		private static void Device(DeviceSettingInfo device, string name, string fullName, Port port, string settings)
		{
			device.DeviceName = name;
			device.DeviceFullName = fullName;
			device.Port = port;
			device.Settings = settings;
		}

		private static void WithSettings(Action<SettingsMain> action)
		{
			var dataBase = new MPBaseMediator();
			dataBase.Open(null, false, false);
			try
			{
				// Each call opens its own database connection and closes it even when action
				// throws.
				action(new SettingsMain(dataBase));
			}
			finally
			{
				dataBase.Close();
			}
		}
	}

	/// <summary>A POSBC client: frames of a 4-byte big-endian length and UTF-8 text.</summary>
	public sealed class PosBcClient : IDisposable
	{
		public const string Namespace = "http://bc.si.retail.ibm.com/POSBCSchema";

		private readonly TcpClient _client;
		private readonly NetworkStream _stream;

		public PosBcClient(int port)
		{
			_client = new TcpClient();
			_client.Connect(IPAddress.Loopback, port);
			// Reads time out after 30 s, so a test fails instead of hanging when an expected
			// message never comes.
			_client.ReceiveTimeout = 30000;
			_stream = _client.GetStream();
		}

		/// <summary>Called with each callback question before it is answered yes.</summary>
		public Action<string> OnCallback { get; set; }

		/// <summary>
		/// Sends the request OP with the inner XML and returns what comes back up to its response; a
		/// callback question gets answer (FieldData 0 = yes).
		/// </summary>
		public List<string> Call(string op, string inner, string answer = "0", string element = null)
		{
			// The inner element defaults to the operation name plus Request; Suspend passes its
			// own name.
			element = element ?? op + "Request";
			Send("REQ", string.Format("<scsns:{0} xmlns:scsns=\"{1}\"><{2}>{3}</{2}></scsns:{0}>", op, Namespace, element, inner));
			var messages = new List<string>();
			while (true)
			{
				string message = Receive();
				messages.Add(message);
				// A callback question is reported to OnCallback and answered with FieldData set to
				// answer, and reading then continues.
				if (message.Contains("</schema:Callback>"))
				{
					OnCallback?.Invoke(message);
					Send("RESP", string.Format("<scsns:CallbackResponse xmlns:scsns=\"{0}\"><CallbackResult><ID>0</ID><RequestType>Question_RequestType</RequestType>"
						+ "<Cancel>false</Cancel><CallbackData><FieldID>0</FieldID><FieldData>{1}</FieldData></CallbackData></CallbackResult></scsns:CallbackResponse>",
						Namespace, answer));
				}
				// Only a RESP message ends the call. The events and callbacks before it are
				// returned with it, in order.
				if (message.Contains("Message-Type=RESP"))
				{
					return messages;
				}
			}
		}

		public void Dispose()
		{
			_client.Close();
		}

		private void Send(string type, string xml)
		{
			// The text header before the XML names session 1 and the message type.
			byte[] data = System.Text.Encoding.UTF8.GetBytes("soeps~Session-Id=1|Message-Type=" + type + "|~" + xml);
			// HostToNetworkOrder makes the length big-endian, and BitConverter yields its 4 bytes.
			byte[] length = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length));
			_stream.Write(length, 0, 4);
			_stream.Write(data, 0, data.Length);
		}

		private string Receive()
		{
			// The 4-byte prefix is turned back to host order and gives the number of payload bytes
			// to read.
			int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(Read(4), 0));
			return System.Text.Encoding.UTF8.GetString(Read(length));
		}

		private byte[] Read(int count)
		{
			var buffer = new byte[count];
			// Loops because a stream Read may return fewer bytes than asked; 0 means the service
			// closed the connection.
			for (int read = 0; read < count;)
			{
				int n = _stream.Read(buffer, read, count - read);
				if (n == 0)
				{
					throw new EndOfStreamException("the service closed the connection");
				}
				read += n;
			}
			return buffer;
		}
	}
}
