using System.Linq;

namespace ServerPosBcService.PosBcMessages.Request
{
    // This enumeration is used to indicate the type of formatted receipt line that is being introduced
    // to the POS service.  The POS Service will use this type given to it in the POS service
    // FormattedReceiptLine object to decide what POS service methods to call for rendering/printing the
    // transaction receipt.
    public enum FormattedReceiptLineType
    { 
        /// <summary>
        /// Numeric values follow declaration order, so new members belong at the end to keep the
        /// existing values unchanged.
        /// </summary>
        StoreHeader,       // Used to introduce information that appears at the top of the receipt such as store name, address, date etc.
        ItemSale,          // Used to represent a sales item.
        /// <summary>
        /// Several members are marked not supported, yet they stay in the enum and still take
        /// positions in the numbering.
        /// </summary>
        ItemVoid,          // Used to represent an item that has been voided during the processing of the transaction i.e. after the Accept item operation.  Not currently supported.
        ItemCancel,        // Used to represent an item that has been cancelled during the processing of the transaction i.e. before the Accept item operation.  Not currently supported.
        VoidTransaction,   // Used to indicate that the transaction has been voided at the request of the cashier, customer or risk managment.  Not currently supported.
        Tender,            // Used to represent a method of tender.  Presently only cash has been investigated.
        /// <summary>
        /// Tender, change and coupon value lines that reduce the amount due together equal the
        /// total.
        /// </summary>
        TransactionTotal,  // Used to represent a line indicating the total for the transaction.  The total shall equal the sum of tender lines, change and coupon value lines that may be used to reduce the total due.
        Change,            // Used for lines that represent any change that may be due to the customer.
        AutoCoupon,        // Used for lines that represent any automatic coupons that have been applied during the processing of the transaction.  Not currently supported.
        TotalItemCount,    // Used for lines that represent the number of line items that have appeared on the receipt during the current transaction.  Not currently supported.
        LoyaltyMessages,   // Used for lines that represent the points that have been accumulated from the customer's point balance for this transaction.  Not currently supported.
        WorkstationInfo,   // Used for lines that represent the workstation, store, transaction number, time and date for the current transaction.  
        SuspendBarcode,    // This allows the receipt to include the present transaction barcode, should it be suspended.  Not currently supported.
        /// <summary>
        /// ProcedureEnd closes the receipt data, so any lines that belong to it must come before
        /// it.
        /// </summary>
        ProcedureEnd,      // This type indicates that the receipt is complete and contains any final lines that appear on the receipt.  This is usually sent at the end of the receipt data that is sent as a part of the updating of a line item.
        /// <summary>
        /// A client that cannot handle a suspended transaction should return an error for this type
        /// rather than drop it.
        /// </summary>
        SuspendTransaction // This type is used to indicate that the transaction is being suspended and the receipt will be given to the customer as a result. POS service clients that cannot handle such a transaction should return an error indicating as such, when this type is received.
    };
}
