// Stand-in for the host platform's card operation kinds and terminal working modes
// (QuaneRen.Devices.BankTerminals.TransactionType, BankTerminalTransactionMode).
namespace QuaneRen.Devices.BankTerminals
{
	public enum TransactionType
	{
		Pay,
		BalancePayment,
		OfflinePay,
		CardBalance,
		CancelPayment,
		BalancePaymentCancel,
		CancelOfflinePayment,
		ClientInfo,
		Payoff,
		BalancePayoff,
		OfflinePayoff,
		ChangeDebitAccount
	}

	public enum BankTerminalTransactionMode
	{
		RetailSale,
		OffLineExchange,
		MobilePhoneAuthotication,
		MultiAccountsSupport,
		OnLineExchange,
		CardReplenishing
	}
}
