/*
 * Dialog for opening a configuration, built entirely in code. The caller fills the connection
 * properties, calls Execute, and after OK reads back the connection fields, the chosen import
 * source, its path and the replace flag. The three import radio buttons decide which import
 * controls are enabled, and the browse button picks its file filter from the same choice. OK
 * closes the dialog only when no import is chosen or the import file exists.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using QuaneRen.Globals.Forms;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.ProfileMaker
{
	/// <summary>
	/// Диалог открытия конфигурации: параметры подключения к БД и импорт профилей
	/// </summary>
	internal class ProfileForm : Form
	{
		private ComboBox comboBaseType = new ComboBox();
		private TextBox textSrvLocation = new TextBox();
		private TextBox textBaseName = new TextBox();
		private TextBox textLogin = new TextBox();
		private TextBox textPassword = new TextBox();
		private RadioButton radioImportNone = new RadioButton();
		private RadioButton radioImportMask = new RadioButton();
		private RadioButton radioImportCfg = new RadioButton();
		private TextBox textImportPath = new TextBox();
		private Button btnBrowse = new Button();
		private CheckBox checkReplaceCurrent = new CheckBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();

		public ProfileForm()
		{
			Text = "Открыть конфигурацию";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(400, 370);

			#region Подключение к БД
			GroupBox groupConnection = new GroupBox();
			groupConnection.Text = "Подключение к БД";
			groupConnection.SetBounds(8, 8, 384, 158);
			comboBaseType.Name = "comboBaseType";
			comboBaseType.DropDownStyle = ComboBoxStyle.DropDownList;
			// The items are DBType values themselves, so BaseType reads and writes them directly.
			// The getter needs an item to be selected, since casting a null SelectedItem to the
			// enum throws.
			comboBaseType.Items.AddRange(new object[] { DBType.dbMSql, DBType.dbPgSql });
			textSrvLocation.Name = "textSrvLocation";
			textBaseName.Name = "textBaseName";
			textLogin.Name = "textLogin";
			textPassword.Name = "textPassword";
			textPassword.PasswordChar = '*';
			AddField(groupConnection, 0, "Тип БД", comboBaseType);
			AddField(groupConnection, 1, "Сервер", textSrvLocation);
			AddField(groupConnection, 2, "База данных", textBaseName);
			AddField(groupConnection, 3, "Пользователь", textLogin);
			AddField(groupConnection, 4, "Пароль", textPassword);
			#endregion

			#region Импорт профилей
			GroupBox groupImport = new GroupBox();
			groupImport.Text = "Импорт профилей";
			groupImport.SetBounds(8, 172, 384, 152);
			radioImportNone.Name = "radioImportNone";
			radioImportNone.Text = "Не импортировать";
			// Default choice, so SelectedImportType starts as tpNone.
			radioImportNone.Checked = true;
			radioImportNone.SetBounds(12, 20, 360, 20);
			radioImportMask.Name = "radioImportMask";
			radioImportMask.Text = "Из файла маски";
			radioImportMask.SetBounds(12, 42, 360, 20);
			radioImportCfg.Name = "radioImportCfg";
			radioImportCfg.Text = "Из файла конфигурации";
			radioImportCfg.SetBounds(12, 64, 360, 20);
			textImportPath.Name = "textImportPath";
			textImportPath.SetBounds(12, 92, 324, 20);
			btnBrowse.Name = "btnBrowse";
			btnBrowse.Text = "...";
			btnBrowse.SetBounds(342, 90, 30, 24);
			btnBrowse.Click += new EventHandler(btnBrowse_Click);
			checkReplaceCurrent.Name = "checkReplaceCurrent";
			checkReplaceCurrent.Text = "Заменить текущие профили";
			checkReplaceCurrent.SetBounds(12, 120, 360, 20);
			// Checking one radio button unchecks another in the same group, so the handler runs
			// twice per change; both runs set the same state.
			radioImportNone.CheckedChanged += new EventHandler(radioImport_CheckedChanged);
			radioImportMask.CheckedChanged += new EventHandler(radioImport_CheckedChanged);
			radioImportCfg.CheckedChanged += new EventHandler(radioImport_CheckedChanged);
			// Radio buttons placed in one GroupBox are mutually exclusive.
			groupImport.Controls.AddRange(new Control[] { radioImportNone, radioImportMask, radioImportCfg,
				textImportPath, btnBrowse, checkReplaceCurrent });
			#endregion

			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnOK.SetBounds(232, 334, 76, 26);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.Name = "btnCancel";
			btnCancel.Text = "Отмена";
			// Cancel closes the modal dialog on its own. OK has no DialogResult and closes only
			// when btnOK_Click sets one.
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(316, 334, 76, 26);
			Controls.AddRange(new Control[] { groupConnection, groupImport, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			// Needed because radioImportNone was checked before the handlers were attached, so no
			// event has set the initial enabled state.
			UpdateImportControls();
		}

		/// <summary>
		/// Lays out one row of a group: each row is 26 pixels below the previous one, and the
		/// control sits 2 pixels above its label. For example, index 2 puts the label at y 76 and
		/// the control at y 74; index 4, the last row, ends at y 146 inside the 158-pixel group.
		/// </summary>
		private static void AddField(GroupBox group, int index, string caption, Control control)
		{
			Label label = new Label();
			label.Text = caption;
			label.SetBounds(12, 24 + index * 26, 110, 20);
			control.SetBounds(126, 22 + index * 26, 246, 20);
			group.Controls.Add(label);
			group.Controls.Add(control);
		}

		#region Свойства

		public DBType BaseType
		{
			get { return (DBType)comboBaseType.SelectedItem; }
			set { comboBaseType.SelectedItem = value; }
		}

		public string SrvLocation
		{
			get { return textSrvLocation.Text; }
			set { textSrvLocation.Text = value; }
		}

		public string BaseName
		{
			get { return textBaseName.Text; }
			set { textBaseName.Text = value; }
		}

		public string Login
		{
			get { return textLogin.Text; }
			set { textLogin.Text = value; }
		}

		public string Password
		{
			get { return textPassword.Text; }
			set { textPassword.Text = value; }
		}

		public ProfImportType SelectedImportType
		{
			get
			{
				// The mask radio button is checked first, then the configuration one; with neither
				// checked the result is tpNone.
				if (radioImportMask.Checked)
				{
					return ProfImportType.tpMask;
				}
				if (radioImportCfg.Checked)
				{
					return ProfImportType.tpCfgFile;
				}
				return ProfImportType.tpNone;
			}
		}

		public string ImportPath
		{
			get { return textImportPath.Text; }
		}

		/// <summary>
		/// Заменить текущие профили при импорте маски
		/// </summary>
		public bool ReplaceCurrent
		{
			get { return checkReplaceCurrent.Checked; }
		}

		#endregion

		public DialogResult Execute()
		{
			return ShowDialog();
		}

		private void UpdateImportControls()
		{
			// The path box and browse button are active for either import source, the replace
			// option only for a mask.
			textImportPath.Enabled = !radioImportNone.Checked;
			btnBrowse.Enabled = !radioImportNone.Checked;
			checkReplaceCurrent.Enabled = radioImportMask.Checked;
		}

		private void radioImport_CheckedChanged(object sender, EventArgs e)
		{
			UpdateImportControls();
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				// The button is enabled only for an import, so any choice other than mask here
				// means a configuration file.
				dialog.Filter = radioImportMask.Checked ? "Файл маски (*.xml)|*.xml|Все файлы (*.*)|*.*" :
					CultureStrings.GetString(MessageID.Message_39);
				// Opens on the path already typed.
				dialog.FileName = textImportPath.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					textImportPath.Text = dialog.FileName;
				}
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// File.Exists is false for an empty path, so an import without a path is also
			// rejected. Returning without a DialogResult keeps the dialog open.
			if (SelectedImportType != ProfImportType.tpNone && !File.Exists(ImportPath))
			{
				MPMessage.ShowError("Файл не найден: " + ImportPath);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
