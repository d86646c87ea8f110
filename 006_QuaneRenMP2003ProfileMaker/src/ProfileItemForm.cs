/*
 * Modal dialog for a profile's name and active flag. The caller sets both properties, calls
 * Execute with whether the name may change, and reads them back after OK, which is accepted only
 * with a non-blank name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using QuaneRen.Globals.Forms;

namespace QuaneRen.MP2003.ProfileMaker
{
	/// <summary>
	/// Диалог профиля: имя и признак активности
	/// </summary>
	public class ProfileItemForm : Form
	{
		private TextBox textProfName = new TextBox();
		private CheckBox checkProfActive = new CheckBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();

		public ProfileItemForm()
		{
			Text = "Профиль";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 110);

			Label label = new Label();
			label.Text = "Название профиля";
			label.SetBounds(12, 14, 120, 20);
			textProfName.Name = "textProfName";
			textProfName.SetBounds(132, 12, 216, 20);
			checkProfActive.Name = "checkProfActive";
			checkProfActive.Text = "Активен";
			// New profiles start as active unless the caller sets IsProfActive.
			checkProfActive.Checked = true;
			checkProfActive.SetBounds(132, 40, 216, 20);
			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnOK.SetBounds(192, 74, 76, 26);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.Name = "btnCancel";
			btnCancel.Text = "Отмена";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(272, 74, 76, 26);
			Controls.AddRange(new Control[] { label, textProfName, checkProfActive, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		public string ProfName
		{
			// Trimmed, so a name of only spaces reads as empty and OK rejects it.
			get { return textProfName.Text.Trim(); }
			set { textProfName.Text = value; }
		}

		public bool IsProfActive
		{
			get { return checkProfActive.Checked; }
			set { checkProfActive.Checked = value; }
		}

		/// <summary>
		/// Показывает диалог; editable разрешает менять имя
		/// </summary>
		public DialogResult Execute(bool editable)
		{
			// Only the name becomes read-only; the active flag stays editable.
			textProfName.ReadOnly = !editable;
			return ShowDialog();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Without a DialogResult the dialog stays open, with focus back on the name.
			if (ProfName.Length == 0)
			{
				MPMessage.ShowError("Введите название профиля");
				textProfName.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
