// Stand-in for the host platform's log event holder (QuaneRen.MP2003.Globals.MPLogInfoHolder): the
// information written beside a log entry is the event code's group and name.
using System;

namespace QuaneRen.MP2003.Globals
{
	public static class MPLogInfoHolder
	{
		public static string GetLogInfo(Enum code)
		{
			return code.GetType().Name + "." + code;
		}
	}
}
