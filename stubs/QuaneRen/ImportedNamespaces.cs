// Stand-in for platform namespaces that the parts import and use nothing from: one marker type each, so
// that their using lines resolve.
namespace QuaneRen.Data
{
	public static class NamespaceMarker
	{
	}
}

namespace QuaneRen.MP2003.ReceiptSrv.Globals
{
	public static class NamespaceMarker
	{
	}
}

namespace QuaneRen.Retail.Globals.PosTerminalModel
{
	public static class NamespaceMarker
	{
	}
}

namespace QuaneRen.MP2003.MDSGlobals
{
	public static class NamespaceMarker
	{
	}
}

namespace QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.Receipt
{
	public static class NamespaceMarker
	{
	}
}

namespace QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.Receipt.PaymentModule
{
	public static class NamespaceMarker
	{
	}
}
