// Stand-in for the host platform's receipt data for output devices (QuaneRen.Devices.Printers.ReceiptInfo):
// what the cash-desk program hands a customer display about the current receipt.
using System.Collections.Generic;

namespace QuaneRen.Devices.Printers
{
	public class ReceiptInfo
	{
		/// <summary>Header text: receipt number, cashier and the like, one item a line.</summary>
		public string Info { get; set; }

		public List<ReceiptLineInfo> Lines { get; } = new List<ReceiptLineInfo>();

		public decimal TotalSum { get; set; }

		public decimal DiscountSum { get; set; }

		public decimal ToPaySum { get; set; }

		public decimal BonusSum { get; set; }

		/// <summary>The sum the client has handed over.</summary>
		public decimal ClientSum { get; set; }

		public decimal ChangeSum { get; set; }

		/// <summary>The payment being made now; null while the receipt is being filled.</summary>
		public PaymentType? PaymentType { get; set; }
	}

	public class ReceiptLineInfo
	{
		public string Name { get; set; }

		public decimal Quantity { get; set; }

		public decimal Price { get; set; }

		public decimal Sum { get; set; }
	}
}
