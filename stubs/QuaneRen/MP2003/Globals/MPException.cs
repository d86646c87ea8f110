// Stand-in for the host platform's base exception QuaneRen.MP2003.Globals.MPException.
using System;
using System.Runtime.Serialization;

namespace QuaneRen.MP2003.Globals
{
	[Serializable]
	public class MPException : Exception
	{
		public MPException() { }

		public MPException(string message) : base(message) { }

		public MPException(string message, Exception innerException) : base(message, innerException) { }

		protected MPException(SerializationInfo si, StreamingContext ctx) : base(si, ctx) { }
	}
}
