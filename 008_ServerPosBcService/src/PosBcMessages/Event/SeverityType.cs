namespace ServerPosBcService.PosBcMessages.Event
{
    public enum SeverityType
    { 
        /// <summary>
        /// Declared in rising order of seriousness, from zero to three.
        /// </summary>
        Info,     // Information
        Warning,  // Warning
        Error,    // Error only, transaction is recoverable
        Severe    // Severe Error, transaction in progress is not recoverable
    };
}
