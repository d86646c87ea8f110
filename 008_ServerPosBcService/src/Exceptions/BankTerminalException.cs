/*
 * Exception subclass with no state of its own; its four constructors pass message, inner exception
 * or serialization data straight to Exception, so it differs only by type for catch clauses.
 */
using System;

namespace ServerPosBcService.Exceptions
{
    public class BankTerminalException : Exception
    {
        public BankTerminalException()
        {
        }

        public BankTerminalException(string message)
            : base (message)
        {
        }

        public BankTerminalException(string message, Exception innerException)
            : base (message, innerException)
        {
        }

        protected BankTerminalException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
            : base (info, context)
        {
        }
    }
}
