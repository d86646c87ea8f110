// Stand-in for the host cash desk's shared types (QuaneRen.MP2003.Globals.CashDesk): the enums, the
// session, payment and print contracts that the domain and its hosted services pass between them.
using System.Collections.Generic;
using QuaneRen.Devices.BankTerminals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.Globals.CashProfile;

namespace QuaneRen.MP2003.Globals.CashDesk
{
	public enum SystemType
	{
		ScmCashDeskClientApp
	}

	public enum CashDeskPaymentType
	{
		Cash,
		Card,
		Bonus,
		Debit,
		Credit
	}

	public enum CashierPermissions
	{
		CancelCashPayment,
		CancelCardPayment,
		CancelBonusPayment
	}

	public enum DomainActions
	{
		RunCashIO
	}

	public enum ReportType
	{
		XReport,
		ZReport
	}

	public enum PaymentQuestionAction
	{
		Retry,
		RollBack
	}

	public struct SessionInfo
	{
		public SessionInfo(int sessId)
		{
			SessId = sessId;
		}

		public int SessId { get; }
	}

	public class CurrencyInfo
	{
	}

	public class TxtBinInfo
	{
	}

	public interface IDeviceAction
	{
	}

	public interface IDiscount
	{
		string DiscountName { get; }
	}

	public interface IPrintManager
	{
		/// <summary>Prints the text on the profile's primary printer; a printer fault throws.</summary>
		void Print(string text);
	}

	public class PaymentData
	{
		public PaymentData(CashDeskPaymentType paymentType, Money sum)
		{
			PaymentType = paymentType;
			Sum = sum;
		}

		public CashDeskPaymentType PaymentType { get; }

		public Money Sum { get; }

		public PaymentParameters CardPaymentParameters { get; set; }
	}

	/// <summary>What the domain asks of the program that hosts it.</summary>
	public interface IDomainCommon
	{
		string CurrentCashierName { get; }

		SessionInfo SessionInfo { get; }

		IPrintManager PrintManager { get; }

		bool CheckPermission(CashierPermissions pvg);

		bool ShowDomainMessage(MessageType msgType, string message);

		void BankTerminalPayment(PaymentData paymentData);
	}
}
