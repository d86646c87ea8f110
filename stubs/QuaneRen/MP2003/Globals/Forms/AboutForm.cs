// Stand-in for the host platform's "About" dialog (QuaneRen.MP2003.Globals.Forms.AboutForm): the
// program's name and version with an OK button, shown modally.
using System.Drawing;
using System.Windows.Forms;

namespace QuaneRen.MP2003.Globals.Forms
{
	public class AboutForm : Form
	{
		public AboutForm()
		{
			Text = "О программе";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 110);
			Label label = new Label();
			label.Text = Application.ProductName + "\nВерсия " + Application.ProductVersion;
			label.SetBounds(12, 12, 296, 50);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(232, 74, 76, 26);
			Controls.Add(label);
			Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = ok;
		}

		public DialogResult Execute()
		{
			return ShowDialog();
		}
	}
}
