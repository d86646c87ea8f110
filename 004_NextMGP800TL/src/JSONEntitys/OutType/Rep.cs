using System.Collections.Generic;

namespace NextMGP800TL.JSONEntitys.OutType
{
	/// <summary>
	/// Report totals merged by RootConverter: discounts (Skd) and surcharges (Nac) on the receipt
	/// (Chk) and on goods (Tov), and one PayRep for each "Pay" item.
	/// </summary>
	public class Rep
	{
		public decimal SkdChk { get; set; }
		public decimal NacChk { get; set; }
		public decimal NacTov { get; set; }
		public decimal SkdTov { get; set; }
		public List<PayRep> Pays { get; set; }
	}
}
