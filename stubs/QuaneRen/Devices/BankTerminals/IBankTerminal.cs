// Stand-in for the host platform's bank-card terminal contract (QuaneRen.Devices.BankTerminals.IBankTerminal):
// the interface that the cash-desk program loads card-terminal drivers through, with its message events.
using System;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.Domain.ValueObjects;

namespace QuaneRen.Devices.BankTerminals
{
	public interface IBankTerminal : IDevice
	{
		event StringDataInputedEventHandler StringDataInputed;

		event StatusMessageEventHandler StatusMessage;

		event PrintMessageEventHandler PrintMessage;

		string BankName { get; set; }

		bool IsOfflineMode { get; }

		bool OnKeyDown(char symbol);

		void CheckMessage();

		void ClearMessage();

		bool CanExecuteTransaction(TransactionType transactionType);

		TransactionInfoParameter[] GetExtendedParameters(TransactionType transactionType);

		void CheckExtendedParameters(TransactionInfoParameter[] extParameters, TransactionType transactionType);

		void Init(int sareaId, int systemId, int currencyId, int deviceId);

		AccountInfo[] GetAccountsInfo(string cardCode);

		void Stop();

		void OfflineAuthorization(string authorizationCode);

		void VirtualPort(string message);

		void OpenWorkDay();

		void CloseWorkDay();

		object ExecuteUserCommand(int commandId, object commandData);

		PaymentParameters ExecuteTransaction(Money summa, PaymentParameters paymentParameters,
			TransactionType transactionType, TransactionInfoParameter[] extParameters,
			decimal currencySum, int currencyCode, byte decimalPlace);
	}

	public delegate void StatusMessageEventHandler(object sender, MessageEventArgs e);

	public delegate void PrintMessageEventHandler(object sender, MessageEventArgs e);

	public class MessageEventArgs : EventArgs
	{
		public MessageEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; }
	}

	/// <summary>An extended parameter of a card operation; the host passes them through only.</summary>
	public class TransactionInfoParameter
	{
	}
}
