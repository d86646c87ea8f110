// Stand-in for the host platform's QuaneRen.MP2003.CashDesk.Domain.ValueObjects.AccountInfo: a card
// account as a terminal lists it; the drivers here only name its array type.
namespace QuaneRen.MP2003.CashDesk.Domain.ValueObjects
{
	public class AccountInfo
	{
	}
}
