/*
 * Serializable exception for the services namespace; each constructor passes its arguments
 * unchanged to MPException.
 */
using System;
using System.Runtime.Serialization;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.ProcessingCashDesk.Services
{
	[Serializable]
	public class MPServiceException : MPException
	{
		public MPServiceException (SerializationInfo si, StreamingContext ctx) : base (si, ctx)
		{
		}
		
		public MPServiceException () : base ()
		{
		}
		
		public MPServiceException (string message) : base (message)
		{
		}
		
		/// <summary>
		/// Keeps the underlying failure as InnerException, so callers can wrap a lower-level error
		/// without losing it.
		/// </summary>
		public MPServiceException (string message, Exception innerException) : base (message, innerException)
		{
		}
	}
}
