// Stand-in for the host platform's message boxes (QuaneRen.Globals.Forms.MPMessage): MessageBox wrappers.
using System;
using System.Windows.Forms;

namespace QuaneRen.Globals.Forms
{
	public static class MPMessage
	{
		public static void ShowError(string message)
		{
			MessageBox.Show(message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowErrorEx(string message, Exception e)
		{
			ShowError(e == null ? message : message + Environment.NewLine + e.Message);
		}

		public static void ShowInfo(string message)
		{
			MessageBox.Show(message, "Информация", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void ShowWarning(string message)
		{
			MessageBox.Show(message, "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static DialogResult YesNoQuestion(string message)
		{
			return MessageBox.Show(message, "Вопрос", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}

		public static DialogResult YesNoWarning(string message)
		{
			return MessageBox.Show(message, "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
		}
	}
}
