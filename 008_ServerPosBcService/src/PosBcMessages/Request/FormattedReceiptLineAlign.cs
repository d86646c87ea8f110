namespace ServerPosBcService.PosBcMessages.Request
{
    // Used to determine how the FormattedReceiptLine contents shall be aligned in the printed/displayed receipt line
    public enum FormattedReceiptLineAlign
    { 
        /// <summary>
        /// Center is zero, so a line without an alignment is centered rather than left-aligned.
        /// </summary>
        Center, // Text that is centered on the line
        Left,   // Text that is aligned to the left of the line
        Right   // Text that is aligned to the right of the line
    };
}
