// Stand-in for the host platform's cash-desk receipt (QuaneRen.MP2003.Globals.CashDesk.Receipt).
using QuaneRen.Globals.Units;

namespace QuaneRen.MP2003.Globals.CashDesk
{
	public class Receipt
	{
		public Money TotalDiscount { get; set; }
	}
}
