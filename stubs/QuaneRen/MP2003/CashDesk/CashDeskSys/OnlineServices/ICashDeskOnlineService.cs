// Stand-in for the host cash desk's online service contract
// (QuaneRen.MP2003.CashDesk.CashDeskSys.OnlineServices.ICashDeskOnlineService).
namespace QuaneRen.MP2003.CashDesk.CashDeskSys.OnlineServices
{
	public interface ICashDeskOnlineService
	{
	}
}
