using AlriLia.ProcessingResponse;

namespace AlriLia.BaseTypes
{
    public enum ResultType
    {
        Success,
        Error
    }

    public enum ReportType
    {
        ShortReport,
        OperationRegister
    }

    /// <summary>
    /// Why an operation failed, in words for the cashier.
    /// </summary>
    public class BankError
    {
        public BankError(string errorDescription)
        {
            ErrorDescription = errorDescription;
        }

        public string ErrorDescription { get; private set; }
    }

    /// <summary>
    /// The outcome of one bank operation: on success Error is null and ResponseCode holds the
    /// terminal's reply (reports leave it null and carry their text in Check); on failure Result is
    /// Error and Error says why.
    /// </summary>
    public class TransactionResult
    {
        public ResultType Result { get; set; }

        public BankError Error { get; set; }

        public string Check { get; set; }

        public ResponseCode ResponseCode { get; set; }

        internal static TransactionResult Failed(string errorDescription)
        {
            return new TransactionResult { Result = ResultType.Error, Error = new BankError(errorDescription) };
        }
    }
}
