/*
 * Shows a modal dialog for editing a SettingsMain object: a cash-desk profile, port, trading area
 * and cash-desk numbers, a cashier password, and the printer, bank terminal and bonus-payment
 * terminal. Execute must be called to open it, because it stores the SettingsMain, binds the
 * profile list and fills the controls before ShowDialog. Device choices are written into
 * SettingsMain as soon as their sub-dialog returns OK. The text fields and the profile are written
 * only in FormClosing, after ValidateSettings passes on an OK close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuaneRen.Globals;
using QuaneRen.Globals.Forms;
using QuaneRen.MP2005.Devices;
using ServerPosBcService.ReceiptWrapper;
using QuaneRen.Data;


namespace ServerPosBcService.Settings
{
	public partial class SettingsForm : Form
	{
		#region Fields
		/// <summary>
		/// Bound as the combo box DataSource; the designer sets DisplayMember to ProfileName and
		/// ValueMember to ProfileId.
		/// </summary>
		private List<CashProfileInfo> _cashProfileList = new List<CashProfileInfo>();
		/// <summary>
		/// Edited in place. Execute sets it, and InitControls and every click handler dereference
		/// it, so it must be set first.
		/// </summary>
		private SettingsMain _settingsMain;
		#endregion
		#region constructor
		public SettingsForm()
		{
			InitializeComponent();
		}
		#endregion

		#region public methods
		/// <summary>
		/// The result is OK only after validation passed, because FormClosing cancels an OK close
		/// that fails ValidateSettings.
		/// </summary>
		public DialogResult Execute(SettingsMain settingsMain, bool isReadonly)
		{
			_settingsMain = settingsMain;
			// In read-only mode the settings' controls are disabled and OK is hidden, so nothing is
			// saved on close; Cancel still closes the form.
			groupBoxLocalCashProfile.Enabled = !isReadonly;
			this.buttonOk.Visible = !isReadonly;
			_cashProfileList = settingsMain.GetCashProfileList();
			// The DataSource must be set before InitControls, so that setting SelectedValue there
			// finds a matching ProfileId.
			ctlCashDeskProfile.DataSource = _cashProfileList;
			InitControls();
			return (this.ShowDialog());


		}
		#endregion

		#region private methods

		private void InitControls()
		{
			CashProfileInfo profile = _settingsMain.ReceiptProfileInfo;
			if (profile != null)
			{
				ctlCashDeskProfile.SelectedValue = profile.ProfileId;
			}
			// Invariant culture keeps the numbers as plain digits, which Int32.TryParse in
			// ValidateSettings accepts back.
			this.ctlServerPort.Text = _settingsMain.ServerPort.ToString(
				System.Globalization.CultureInfo.InvariantCulture);
			this.ctlSareaId.Text = _settingsMain.SareaId.ToString(
				System.Globalization.CultureInfo.InvariantCulture);
			this.ctlSystemId.Text = _settingsMain.SystemId.ToString(
				System.Globalization.CultureInfo.InvariantCulture);
			this.ctlPrinterInfo.Text = _settingsMain.Printer.DeviceFullName;
			this.ctlBankTerminalInfo.Text = _settingsMain.BankTerminal.DeviceFullName;
			// BonusTerminal can be null, since the delete button clears it. A null terminal or an
			// empty name shows as empty text.
			this.ctlBonusTerminalInfo.Text = (_settingsMain.BonusTerminal != null) && (!string.IsNullOrEmpty(_settingsMain.BonusTerminal.DeviceFullName))
				? _settingsMain.BonusTerminal.DeviceFullName : string.Empty;
			this.ctlCashierPsw.Text = _settingsMain.CashierPsw;


		}

		/// <summary>
		/// Runs the checks in order and shows the warning for the first failure only. It writes the
		/// trimmed port and area text back into the controls, so FormClosing converts the same text
		/// that passed here.
		/// </summary>
		private Boolean ValidateSettings()
		{
			ctlServerPort.Text = ctlServerPort.Text.Trim();
			ctlSareaId.Text = ctlSareaId.Text.Trim();

			if (ctlCashDeskProfile.SelectedItem == null)
			{
				MPMessage.ShowWarning(CultureStrings.ProfileNotSelected);
				return (false);
			}
			Int32 port;
			// Text that does not parse, or a value of zero or below, is rejected. For example
			// "abc", "0" and "-5" fail, while "8080" passes.
			if (!Int32.TryParse(ctlServerPort.Text, out port) || (port <= 0))
			{
				MPMessage.YesNoWarning(CultureStrings.InvalidServerPortNum);
				return (false);
			}
			Int32 sareaId;
			if (!Int32.TryParse(ctlSareaId.Text, out sareaId) || (sareaId <= 0))
			{
				MPMessage.YesNoWarning(CultureStrings.InvalidSareaId);
				return (false);
			}
			Int32 systemId;
			if (!Int32.TryParse(ctlSystemId.Text, out systemId) || (systemId <= 0))
			{
				MPMessage.YesNoWarning(CultureStrings.InvalidSystemId);
				return (false);
			}
			// The printer and bank terminal are required. They are checked through the disabled
			// text boxes, which only InitControls and the device handlers fill. The bonus terminal
			// is optional and is not checked.
			if (string.IsNullOrEmpty(ctlPrinterInfo.Text.Trim()))
			{
				MPMessage.YesNoWarning(CultureStrings.PrinterNotSelected);
				return (false);
			}

			if (string.IsNullOrEmpty(this.ctlBankTerminalInfo.Text.Trim()))
			{
				MPMessage.YesNoWarning(CultureStrings.BankTerminalNotSelected);
				return (false);
			}

			// The length check counts the trimmed text, the value that FormClosing saves.
			if (string.IsNullOrEmpty(this.ctlCashierPsw.Text.Trim())
				|| this.ctlCashierPsw.Text.Trim().Length < 4)
			{
				// For example, "abc" fails, and " abcd " passes and is saved as "abcd".
				MPMessage.YesNoWarning(CultureStrings.InvalidCashierPsw);
				return (false);
			}

			return (true);
		}

		/// <summary>
		/// Only an OK close is validated and saved. Cancel or closing the window returns without
		/// writing the text fields.
		/// </summary>
		private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}
			if (!ValidateSettings())
			{
				// Cancelling the close keeps the dialog open, so the user can correct the field
				// named in the warning.
				e.Cancel = true;
				return;
			}

			// SelectedItem was checked for null, and each number was parsed, in ValidateSettings,
			// so these casts and conversions match what passed.
			_settingsMain.CashProfileId = ((CashProfileInfo)ctlCashDeskProfile.SelectedItem).ProfileId;
			_settingsMain.ServerPort = Convert.ToInt32(this.ctlServerPort.Text);
			_settingsMain.SystemId = Convert.ToInt32(this.ctlSystemId.Text);
			_settingsMain.SareaId = Convert.ToInt32(this.ctlSareaId.Text);
			_settingsMain.CashierPsw = ctlCashierPsw.Text.Trim();
		}
		#endregion

		/// <summary>
		/// Preloads the sub-dialog with the saved printer. If that fails, for example on an unknown
		/// device name, the error is logged and the dialog still opens.
		/// </summary>
		private void buttonPrinterSetting_Click(object sender, EventArgs e)
		{
			using (DeviceSettingsForm form = new DeviceSettingsForm())
			{
				form.Text = "Настройки фискального принтера";
				form.Devices = new List<QuaneRen.Devices.IDevice>(ReceiptProfileFactory.GetDevices(QuaneRen.Devices.DeviceType.Printer));
				try
				{
					form.CurrentDevice = ReceiptProfileFactory.GetDevice(QuaneRen.Devices.DeviceType.Printer, this._settingsMain.Printer.DeviceName);
					form.CurrentPort = this._settingsMain.Printer.Port;
					form.CurrentParameters = ReceiptProfileFactory.GetDeviceParameters(
						new List<Parameter>(form.CurrentDevice.Parameters),
						_settingsMain.Printer.Settings);
				}
				catch (Exception err)
				{
					Log.Write(err, this);
				}
				if (form.ShowDialog() == DialogResult.OK)
				{
					_settingsMain.Printer.DeviceName = form.CurrentDevice.DeviceName;
					_settingsMain.Printer.DeviceFullName = form.CurrentDevice.DeviceFriendlyName;
					_settingsMain.Printer.Port = form.CurrentPort;
					string parameters = string.Empty;
					foreach (Parameter param in form.CurrentParameters)
					{
						if (!string.IsNullOrEmpty(parameters))
						{
							parameters += "\u0003";
						}
						parameters += string.Format("{0}{1}{2}", param.Key, '\u001F', param);
					}
					_settingsMain.Printer.Settings = parameters;
					ctlPrinterInfo.Text = _settingsMain.Printer.DeviceFullName;
				}
			}
		}

		/// <summary>
		/// Works the same way as the printer handler, but lists and looks up bank-terminal devices
		/// and writes BankTerminal.
		/// </summary>
		private void buttonBankTerminalSetting_Click(object sender, EventArgs e)
		{
			using (DeviceSettingsForm form = new DeviceSettingsForm())
			{
				form.Text = "Настройки банковского терминала";
				form.Devices = new List<QuaneRen.Devices.IDevice>(ReceiptProfileFactory.GetDevices(QuaneRen.Devices.DeviceType.BankTerminal));
				try
				{
					form.CurrentDevice = ReceiptProfileFactory.GetDevice(QuaneRen.Devices.DeviceType.BankTerminal, this._settingsMain.BankTerminal.DeviceName);
					form.CurrentPort = this._settingsMain.BankTerminal.Port;
					form.CurrentParameters = ReceiptProfileFactory.GetDeviceParameters(
						new List<Parameter>(form.CurrentDevice.Parameters), _settingsMain.BankTerminal.Settings);
				}
				catch (Exception err)
				{
					Log.Write(err, this);
				}
				if (form.ShowDialog() == DialogResult.OK)
				{
					_settingsMain.BankTerminal.DeviceName = form.CurrentDevice.DeviceName;
					_settingsMain.BankTerminal.DeviceFullName = form.CurrentDevice.DeviceFriendlyName;
					_settingsMain.BankTerminal.Port = form.CurrentPort;
					string parameters = string.Empty;
					foreach (Parameter param in form.CurrentParameters)
					{
						if (!string.IsNullOrEmpty(parameters))
						{
							parameters += "\u0003";
						}
						parameters += string.Format("{0}{1}{2}", param.Key, '\u001F', param);
					}
					_settingsMain.BankTerminal.Settings = parameters;
					ctlBankTerminalInfo.Text = _settingsMain.BankTerminal.DeviceFullName;
				}
			}
		}

		#region Оплата бонусами
		/// <summary>
		/// Lists bank-terminal devices. When no bonus terminal is set, the sub-dialog opens with no
		/// current device preloaded.
		/// </summary>
		private void buttonBonusTerminalSetting_Click(object sender, EventArgs e)
		{
			using (DeviceSettingsForm form = new DeviceSettingsForm())
			{
				form.Text = "Настройки терминала оплаты бонусами";
				form.Devices = new List<QuaneRen.Devices.IDevice>(ReceiptProfileFactory.GetDevices(QuaneRen.Devices.DeviceType.BankTerminal));
				try
				{
					if (_settingsMain.BonusTerminal != null)
					{
						form.CurrentDevice = ReceiptProfileFactory.GetDevice(QuaneRen.Devices.DeviceType.BankTerminal, this._settingsMain.BonusTerminal.DeviceName);
						form.CurrentPort = this._settingsMain.BonusTerminal.Port;
						form.CurrentParameters = ReceiptProfileFactory.GetDeviceParameters(
							new List<Parameter>(form.CurrentDevice.Parameters), _settingsMain.BonusTerminal.Settings);
					}
				}
				catch (Exception err)
				{
					Log.Write(err, this);
				}
				if (form.ShowDialog() == DialogResult.OK)
				{
					if (_settingsMain.BonusTerminal == null)
					{
						// A DeviceSettingInfo is created only once the user accepts, so cancelling
						// the sub-dialog leaves BonusTerminal null.
						_settingsMain.BonusTerminal = new DeviceSettingInfo();
					}
					_settingsMain.BonusTerminal.DeviceName = form.CurrentDevice.DeviceName;
					_settingsMain.BonusTerminal.DeviceFullName = form.CurrentDevice.DeviceFriendlyName;
					_settingsMain.BonusTerminal.Port = form.CurrentPort;
					string parameters = string.Empty;
					foreach (Parameter param in form.CurrentParameters)
					{
						if (!string.IsNullOrEmpty(parameters))
						{
							parameters += "\u0003";
						}
						parameters += string.Format("{0}{1}{2}", param.Key, '\u001F', param);
					}
					_settingsMain.BonusTerminal.Settings = parameters;
					ctlBonusTerminalInfo.Text = _settingsMain.BonusTerminal.DeviceFullName;
				}
			}
		}

		/// <summary>
		/// Clears the bonus terminal straight away, with no confirmation. ValidateSettings does not
		/// require it, so an OK close still passes.
		/// </summary>
		private void buttonDeleteBonusTreminal_Click(object sender, EventArgs e)
		{
			_settingsMain.BonusTerminal = null;
			ctlBonusTerminalInfo.Text = string.Empty;
		}


		#endregion
	}
}
