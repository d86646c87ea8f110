// Stand-in for the host platform's QuaneRen.Devices.BankTerminals.BankTerminalHelper: the captions of the
// terminal working modes, as the settings dialog shows them, and back.
namespace QuaneRen.Devices.BankTerminals
{
	public static class BankTerminalHelper
	{
		public static string BankTerminalTransactionModeToString(BankTerminalTransactionMode mode)
		{
			switch (mode)
			{
				case BankTerminalTransactionMode.OffLineExchange: return "Оффлайн обмен";
				case BankTerminalTransactionMode.MobilePhoneAuthotication: return "Авторизация по телефону";
				case BankTerminalTransactionMode.MultiAccountsSupport: return "Несколько счетов";
				case BankTerminalTransactionMode.OnLineExchange: return "Онлайн обмен";
				case BankTerminalTransactionMode.CardReplenishing: return "Пополнение карты";
				default: return "Розничная продажа";
			}
		}

		/// <summary>An unknown caption gives the retail sale mode.</summary>
		public static BankTerminalTransactionMode StringToBankTerminalTransactionMode(string caption)
		{
			foreach (BankTerminalTransactionMode mode in System.Enum.GetValues(typeof(BankTerminalTransactionMode)))
			{
				if (BankTerminalTransactionModeToString(mode) == caption)
					return mode;
			}
			return BankTerminalTransactionMode.RetailSale;
		}
	}
}
