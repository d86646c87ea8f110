// Stand-in for the host platform's device settings dialog (QuaneRen.MP2005.Devices.DeviceSettingsForm):
// pick a driver from a list, its port and its parameter values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QuaneRen.Devices;
using QuaneRen.Globals;

namespace QuaneRen.MP2005.Devices
{
	public class DeviceSettingsForm : Form
	{
		private readonly ComboBox comboDevice = new ComboBox { Name = "comboDevice", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "DeviceFriendlyName" };
		private readonly ComboBox comboPortType = new ComboBox { Name = "comboPortType", DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly NumericUpDown numPort = new NumericUpDown { Name = "numPort", Maximum = 65535 };
		private readonly TextBox textAddress = new TextBox { Name = "textAddress" };
		private readonly DataGridView gridParameters = new DataGridView { Name = "gridParameters", AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
		private readonly Button buttonOk = new Button { Name = "buttonOk", Text = "OK" };
		private readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Отмена", DialogResult = DialogResult.Cancel };

		public DeviceSettingsForm()
		{
			ClientSize = new System.Drawing.Size(440, 330);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			AddRow("Устройство", comboDevice, 12, 300);
			AddRow("Тип порта", comboPortType, 40, 150);
			AddRow("Номер порта", numPort, 68, 100);
			AddRow("Адрес", textAddress, 96, 150);
			gridParameters.SetBounds(12, 126, 416, 160);
			gridParameters.Columns.Add(new DataGridViewTextBoxColumn { Name = "Caption", HeaderText = "Параметр", ReadOnly = true, Width = 220 });
			gridParameters.Columns.Add(new DataGridViewTextBoxColumn { Name = "Value", HeaderText = "Значение", Width = 190 });
			buttonOk.SetBounds(272, 296, 75, 23);
			buttonCancel.SetBounds(353, 296, 75, 23);
			Controls.AddRange(new Control[] { gridParameters, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			comboDevice.SelectionChangeCommitted += (s, e) => ShowDevice((IDevice)comboDevice.SelectedItem);
			buttonOk.Click += ButtonOkClick;
		}

		public List<IDevice> Devices
		{
			set
			{
				comboDevice.Items.Clear();
				comboDevice.Items.AddRange(value.Cast<object>().ToArray());
			}
		}

		/// <summary>Setting it selects the listed driver of the same name (added if not listed) with its defaults.</summary>
		public IDevice CurrentDevice
		{
			get { return (IDevice)comboDevice.SelectedItem; }
			set
			{
				IDevice listed = comboDevice.Items.Cast<IDevice>().FirstOrDefault(d => d.DeviceName == value.DeviceName);
				if (listed == null)
				{
					comboDevice.Items.Add(value);
					listed = value;
				}
				comboDevice.SelectedItem = listed;
				ShowDevice(listed);
			}
		}

		public Port CurrentPort
		{
			get
			{
				if (comboPortType.SelectedItem == null)
				{
					return null;
				}
				string address = textAddress.Text.Trim();
				return new Port((PortType)comboPortType.SelectedItem, (int)numPort.Value, address.Length == 0 ? null : address);
			}
			set
			{
				if (value == null)
				{
					return;
				}
				if (!comboPortType.Items.Contains(value.Type))
				{
					comboPortType.Items.Add(value.Type);
				}
				comboPortType.SelectedItem = value.Type;
				numPort.Value = Math.Max(0, Math.Min(value.Number, (int)numPort.Maximum));
				textAddress.Text = value.IPAddress ?? "";
			}
		}

		/// <summary>Copies of the parameters with the values as they stand in the grid.</summary>
		public List<Parameter> CurrentParameters
		{
			get
			{
				var result = new List<Parameter>();
				foreach (DataGridViewRow row in gridParameters.Rows)
				{
					Parameter parameter = ((Parameter)row.Tag).Clone();
					parameter.StringValue = Convert.ToString(row.Cells[1].Value);
					result.Add(parameter);
				}
				return result;
			}
			set
			{
				gridParameters.Rows.Clear();
				foreach (Parameter parameter in value)
				{
					int index = gridParameters.Rows.Add(parameter.Caption, parameter.StringValue);
					DataGridViewRow row = gridParameters.Rows[index];
					row.Tag = parameter;
					if (parameter.Choices != null)
					{
						var cell = new DataGridViewComboBoxCell();
						cell.Items.AddRange(parameter.Choices.Cast<object>().ToArray());
						row.Cells[1] = cell;
						cell.Value = parameter.StringValue;
					}
				}
			}
		}

		private void AddRow(string caption, Control control, int top, int width)
		{
			Controls.Add(new Label { Text = caption, Left = 12, Top = top + 3, Width = 110 });
			control.SetBounds(128, top, width, 21);
			Controls.Add(control);
		}

		private void ShowDevice(IDevice device)
		{
			comboPortType.Items.Clear();
			comboPortType.Items.AddRange(device.PortTypes.Cast<object>().ToArray());
			CurrentPort = device.DefaultPort;
			CurrentParameters = new List<Parameter>((device.Parameters ?? new Parameter[0]).Select(p => p.Clone()));
		}

		private void ButtonOkClick(object sender, EventArgs e)
		{
			gridParameters.EndEdit();
			if (CurrentDevice == null || CurrentPort == null)
			{
				MessageBox.Show(this, "Выберите устройство и порт", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
