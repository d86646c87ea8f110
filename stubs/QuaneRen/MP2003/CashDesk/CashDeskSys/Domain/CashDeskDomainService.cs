// Stand-in for the host cash desk's domain service
// (QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.CashDeskDomainService): the one instance that drivers ask
// for the current profile and the current receipt. It is not a cash desk.
using QuaneRen.Globals;

namespace QuaneRen.MP2003.CashDesk.CashDeskSys.Domain
{
	public class CashDeskDomainService
	{
		private static readonly CashDeskDomainService _instance = new CashDeskDomainService();

		public static CashDeskDomainService GetUniqueInstance()
		{
			return _instance;
		}

		public CashProfile CurrentCashProfile
		{
			get { return CashProfile.GetUniqueInstance(); }
		}

		public Market Market { get; } = new Market();
	}

	public class Market
	{
		public QuaneRen.MP2003.Globals.CashDesk.Receipt CurrentReceipt { get; } = new QuaneRen.MP2003.Globals.CashDesk.Receipt();
	}
}
