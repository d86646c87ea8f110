using System.Linq;

namespace ServerPosBcService.PosBcMessages.Event
{
    // This is the POS service view of the type of line item update that occurred on the POS
    // When the EndReceipt is referenced it indicates the service is sending information pertaining
    // to receipt line items that occurred after the last line item update message was sent (added,modified, or removed)
    public enum UpdateType
    {
        /// <summary>
        /// Add is zero, so an unset update reads as an item addition.
        /// </summary>
        Add,        // An item was added to the transaction
        Modify,     // An item was modified during the transaction
        Remove,     // An item was removed from the transaction
        /// <summary>
        /// EndReceipt is the only member that is not tied to a single line item.
        /// </summary>
        EndReceipt  // The receipt was completed and there were possibly line item changes that need to be acknowledged
    };
}
