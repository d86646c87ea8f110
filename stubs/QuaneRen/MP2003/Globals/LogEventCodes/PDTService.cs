// Stand-in for the platform's log event codes of the PDT service (QuaneRen.MP2003.Globals.LogEventCodes).
namespace QuaneRen.MP2003.Globals.LogEventCodes
{
	public enum PDTService
	{
		c_evtCodePDT_PDTServicePosbcMessageEvent = 1,
		c_evtCodePDT_PDTServicePosbcMessageRequest,
		c_evtCodePDT_PDTServicePosbcMessageResponse
	}
}
