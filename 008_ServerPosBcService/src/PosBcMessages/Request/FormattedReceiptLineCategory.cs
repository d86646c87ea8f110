namespace ServerPosBcService.PosBcMessages.Request
{
    // This enumeration is used to indicate if a formatted receipt line should be associated
    // with the receipt header, receipt body (typically where line-items appear) or the receipt trailer
    public enum FormattedReceiptLineCategory 
    { 
        /// <summary>
        /// The names differ from PosReceiptEventSection, where LineItem corresponds to Body, so a
        /// conversion between the two has to map by meaning.
        /// </summary>
        Header,   // Receipt header information
        LineItem, // Receipt line-item type information
        Trailer   // Receipt trailer information
    };
}
