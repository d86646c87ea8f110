namespace ServerPosBcService.PosBcMessages.Event
{
    // This is the POS service view of what type of receipt event occurred on the POS
    public enum PosReceiptEventType
    {
        /// <summary>
        /// Customer is the only member, so it is also the default zero value.
        /// </summary>
        Customer  // This is the type of receipt that is given to the customer after the transaction is complete
    };
}
