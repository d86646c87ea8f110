using System;

namespace ServerPosBcService.PosBcMessages.Event
{
    // This is the POS service view of the transaction status on the POS
    public enum TransactionStatusStatus 
    { 
        /// <summary>
        /// Start is zero, so an unset status reads as Start rather than as no status.
        /// </summary>
        Start,    // Transaction has started
        End,      // Transaction has completed
        Void,     // Transaction has been voided
        Suspend   // Transaction has been suspended
    };
}
