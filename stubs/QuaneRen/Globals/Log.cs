// Stand-in for the host platform's log (QuaneRen.Globals.Log): writes each entry to standard error.
using System;

namespace QuaneRen.Globals
{
	public static class Log
	{
		public enum MessageType
		{
			Notification,
			Service,
			Info
		}

		public static void Write(Exception e)
		{
			Write(e, null);
		}

		public static void Write(Exception e, object info)
		{
			Console.Error.WriteLine("{0:s} {1}{2}", DateTime.Now, info == null ? "" : info + ": ", e);
		}

		public static void Write(string message, MessageType type)
		{
			Write(message, type, null);
		}

		public static void Write(string message, MessageType type, object info)
		{
			Console.Error.WriteLine("{0:s} {1} {2}{3}", DateTime.Now, type, info == null ? "" : info + ": ", message);
		}
	}
}
