// Stand-in for the host platform's QuaneRen.Devices.BankTerminals.PaymentParameters: what a card
// operation gave back, kept with the receipt's payment so that it can be voided or refunded later.
using QuaneRen.Globals.Units;

namespace QuaneRen.Devices.BankTerminals
{
	public class PaymentParameters
	{
		public PaymentParameters(Money summa, string aCode, string rrn, string pan, string mfo, TransactionType transactionType)
		{
			Summa = summa;
			ACode = aCode;
			Rrn = rrn;
			Pan = pan;
			Mfo = mfo;
			TransactionType = transactionType;
		}

		public Money Summa { get; }

		/// <summary>The operation's code at the terminal, as the driver passed it.</summary>
		public string ACode { get; }

		public string Rrn { get; }

		public string Pan { get; }

		public string Mfo { get; }

		public TransactionType TransactionType { get; }

		/// <summary>Set by the host when the payment is being cancelled.</summary>
		public bool IsCancelPayment { get; set; }
	}
}
