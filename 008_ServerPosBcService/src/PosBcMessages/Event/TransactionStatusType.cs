namespace ServerPosBcService.PosBcMessages.Event
{
    // This is the POS service view of the transaction status type on the POS
    public enum TransactionStatusType
    {
        /// <summary>
        /// RegularSale is the only member and the default zero value.
        /// </summary>
        RegularSale  // A transaction where the cashier is scanning an item
    };
}
