/*
 * Serializable exception for online services, passing every constructor's arguments unchanged to
 * MPException.
 */
using System;
using System.Runtime.Serialization;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.ProcessingCashDesk.OnlineServices
{
	[Serializable]
	public class MPOnlineServiceException : MPException
	{
		/// <summary>
		/// Deserialization constructor; with [Serializable], it lets the exception be rebuilt from
		/// stored or transferred data.
		/// </summary>
		public MPOnlineServiceException(SerializationInfo si, StreamingContext ctx) : base(si, ctx)
		{
		}

		public MPOnlineServiceException()
			: base()
		{
		}

		public MPOnlineServiceException(string message)
			: base(message)
		{
		}

		public MPOnlineServiceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
