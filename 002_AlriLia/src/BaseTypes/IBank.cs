using System;

namespace AlriLia.BaseTypes
{
    /// <summary>
    /// The card operations of the terminal. Amounts are in minor units, the currency is its
    /// numeric code as text ("980"), and every call gives back a result, never throws.
    /// </summary>
    public interface IBank : IDisposable
    {
        TransactionResult Payment(int amount, string currency);

        /// <summary>
        /// Voids the earlier operation whose code (UN) is aCode.
        /// </summary>
        TransactionResult PaymentCancel(int amount, string aCode, string currency);

        TransactionResult Return(int amount, string currency);

        /// <summary>
        /// Voids the operation that result describes.
        /// </summary>
        TransactionResult RollbackTransaction(TransactionResult result);

        TransactionResult SessionClose(string bankName);

        /// <summary>
        /// Builds a report of the current session; its text is in Check.
        /// </summary>
        TransactionResult SessionReport(ReportType reportType, string bankName, int lineWidth);
    }
}
