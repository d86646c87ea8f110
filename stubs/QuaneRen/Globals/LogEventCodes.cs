// Stand-in for the host platform's log event codes that the parts name as LogEventCodes.<Group>.<Code>.
// A static class in QuaneRen.Globals, so that QuaneRen.MP2003.Globals.LogEventCodes stays free for the
// namespace of the same name.
namespace QuaneRen.Globals
{
	public static class LogEventCodes
	{
		public enum DataServer
		{
			MP_HINT_ERROR
		}

		public enum PDTService
		{
			PdtServiceStarted
		}
	}
}
