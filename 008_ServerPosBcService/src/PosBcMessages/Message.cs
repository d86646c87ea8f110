/*
 * Plain data holder for one message: its type, session id, any payload object, text and an
 * optional transaction id.
 */
using System;

namespace ServerPosBcService.PosBcMessages
{
    public class Message
    {
		public MessageType MessageType {get;set;}

		public int SessionId {get;set;}

		public Object Object {get;set;}

		public String StrMessage {get;set;}
		
		public int? TransactionId { get; set; }
	}
}
