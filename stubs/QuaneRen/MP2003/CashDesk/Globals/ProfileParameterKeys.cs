// Stand-in for the host platform's cash-profile parameter keys (QuaneRen.MP2003.CashDesk.Globals):
// string, number and image parameters of a cash desk's profile.
namespace QuaneRen.MP2003.CashDesk.Globals
{
	public enum CashSPvg
	{
		AddScreenUrlCard,
		AddScreenUrlCheck,
		AddScreenUrlBonus,
		AddScreenUrlCash,
		AddScreenUrlCredit,
		AddScreenUrlServiceCharge,
		AddScreenUri
	}

	public enum CashPvg
	{
		AddScreenReceiptClntZoom,
		AddScreenReceiptInfoZoom,
		AddScreenReceiptTotalsZoom,
		AddScreenReceiptWidth,
		AddScreenLogoHeight,
		AddScreenTextRecieptTotalsCountLines,
		AddScreenIsShowBonusSumm,
		AddScreenIsShowClientSumm
	}

	public enum CashBPvg
	{
		AddScreenLogo,
		AddScreenMediaImage
	}
}
