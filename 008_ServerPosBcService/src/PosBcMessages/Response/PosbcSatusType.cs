using System.Linq;

namespace ServerPosBcService.PosBcMessages.Response
{
    // This is the POS service view of the POS/POS Service current state
    public enum PosbcSatusType
    {
        /// <summary>
        /// NotInitialized is zero, so a status that was never set reads as not initialized.
        /// </summary>
        NotInitialized,            // POS service is not initialized and ready for requests
        NotUsable,                 // POS service is not usable due to a problem connecting to the POS
        Initialized,               // POS service is initialized and ready for requests
        /// <summary>
        /// The misspelled names are part of the enum's public surface; renaming them changes any
        /// name-based serialization or lookup.
        /// </summary>
        ProcessingReques,          // POS is processing requests
        ProcessingSessionSwithBack, // POS is processing a sessoion switch back 
        /// <summary>
        /// The states are not mutually exclusive in meaning, since NotInTransaction and
        /// InTransaction describe transaction state while the earlier members describe readiness,
        /// but only one value is reported at a time.
        /// </summary>
        NotInTransaction,          // POS service is not currently in transaction
        InTransaction,             // POS service is currently in transaction
        SignedOff,                 // POS operator is signed off from the POS and enqueuing or other Requests are not possible
        InconsistentState          // POS service is in an inconsistent state
    };
}
