namespace ServerPosBcService.PosBcMessages.Event
{
    // This is the POS service view of what type of receipt section the POS has produced
    public enum PosReceiptEventSection
    {
        /// <summary>
        /// Header is zero, the default for an unset field of this type.
        /// </summary>
        Header,  // The section of the receipt that appears at the beginning of the receipt
        Body,    // The section of the receipt that is typically where line item activity appears
        Trailer  // The section of the receipt that appears at the end of the receipt
    };
}
