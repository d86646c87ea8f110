// Stand-in for the host cash desk's message window (QuaneRen.MP2003.CashDesk.Globals.Forms.MessageForm).
using System.Windows.Forms;

namespace QuaneRen.MP2003.CashDesk.Globals.Forms
{
	public class MessageForm
	{
		public bool ShowQuestion(string message)
		{
			return MessageBox.Show(message, "Вопрос", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		public void ShowError(string message)
		{
			MessageBox.Show(message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
