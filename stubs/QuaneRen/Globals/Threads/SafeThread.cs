// Stand-in for the platform's worker thread (QuaneRen.Globals.Threads.SafeThread): only its end event
// arguments, which a hosted service raises when it stops.
using System;

namespace QuaneRen.Globals.Threads
{
	public class SafeThread
	{
		public class EndEventArgs : EventArgs
		{
			public EndEventArgs(bool isError, Exception exception)
			{
				IsError = isError;
				Exception = exception;
			}

			public bool IsError { get; }

			public Exception Exception { get; }
		}
	}
}
