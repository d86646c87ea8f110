// Stand-in for the host platform's date helper (QuaneRen.Globals.DateTimeHelper).
using System;

namespace QuaneRen.Globals
{
	public static class DateTimeHelper
	{
		/// <summary>
		/// The date and time as the log writes them: 01.02.2024 10:00:00.
		/// </summary>
		public static string ToLogDate(DateTime date)
		{
			return date.ToString("dd.MM.yyyy HH:mm:ss");
		}
	}
}
