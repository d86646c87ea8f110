namespace ServerPosBcService.PosBcMessages.Event
{
    // This is the POS service view of the transaction status category on the POS
    // When it is not  a sales transactions the POS is in maintenance mode
    public enum TransactionStatusCategory 
    {
        /// <summary>
        /// Sales is the only member, so an unset category also reads as Sales.
        /// </summary>
        Sales      // Indicates a sales transaction is in progress
    };
}
