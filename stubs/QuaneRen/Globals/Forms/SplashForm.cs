// Stand-in for the host platform's splash window (QuaneRen.Globals.Forms.SplashForm): a borderless
// window with the program's name and a status line, shown without blocking.
using System.Drawing;
using System.Windows.Forms;

namespace QuaneRen.Globals.Forms
{
	public class SplashForm : Form
	{
		private readonly Label _status = new Label();

		public SplashForm()
		{
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 90);
			Label title = new Label();
			title.Text = Application.ProductName;
			title.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
			title.SetBounds(12, 12, 336, 30);
			_status.SetBounds(12, 56, 336, 20);
			Controls.Add(title);
			Controls.Add(_status);
		}

		public string StatusText
		{
			set
			{
				_status.Text = value;
				Refresh();
			}
		}

		public void Execute()
		{
			Show();
			Refresh();
		}
	}
}
