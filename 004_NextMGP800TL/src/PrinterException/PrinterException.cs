/*
 * Defines five exception types that carry nothing beyond Exception's own message and inner
 * exception, so callers tell them apart only by type. Each offers the usual four constructors. The
 * message and inner-exception constructors pass straight to the base class, and the protected one
 * restores an instance from SerializationInfo. Only NextErrorEmptyMessageException is internal, so
 * code outside this assembly cannot catch it by its own type.
 */
using System;
using System.Runtime.Serialization;

namespace NextMGP800TL.PrinterException
{

    /// <summary>
    /// error from printer empty message
    /// </summary>
    internal class NextErrorEmptyMessageException : Exception
    {
        public NextErrorEmptyMessageException()
        {
        }

        public NextErrorEmptyMessageException(string message) : base(message)
        {
        }

        public NextErrorEmptyMessageException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when a serialized exception is restored; the type adds no fields of its own, so the
        /// base class restores everything.
        /// </summary>
        protected NextErrorEmptyMessageException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// if printer does not respond
    /// </summary>
    public class NextPrinterDoesNotRespond : Exception
    {
        public NextPrinterDoesNotRespond()
        {
        }

        public NextPrinterDoesNotRespond(string message) : base(message)
        {
        }

        public NextPrinterDoesNotRespond(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NextPrinterDoesNotRespond(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// jurnal on the device is empty
    /// </summary>
    public class EmptyJurnalException : Exception
    {
        public EmptyJurnalException()
        {
        }

        public EmptyJurnalException(string message) : base(message)
        {
        }

        public EmptyJurnalException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EmptyJurnalException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Has no summary and no members of its own; a catch clause on this type is the only way to
    /// single it out.
    /// </summary>
    public class NextErrorMessageException : Exception
    {
        public NextErrorMessageException()
        {
        }

        public NextErrorMessageException(string message) : base(message)
        {
        }

        public NextErrorMessageException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NextErrorMessageException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Like the others, it only forwards to Exception; its type is what distinguishes it from the
    /// other four.
    /// </summary>
    public class NextPrinterException : Exception
    {
        public NextPrinterException()
        {
        }

        public NextPrinterException(string message) : base(message)
        {
        }

        public NextPrinterException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NextPrinterException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
