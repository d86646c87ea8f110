/*
 * Defines the suspend-transaction response under the root element name SuspendResponse, while the
 * class and its result element use SuspendTransaction names. The result reports the suspended
 * transaction's ID and terminal number plus a list of voided tenders, split into cash, credit,
 * debit and misc entries.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("SuspendResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class SuspendTransactionResponse : BaseResponse
    {
        public SuspendTransactionResponse()
        {
            SuspendTransactionResult = new SuspendTransactionResponseResult();
        }

        [XmlElement("SuspendTransactionResult", Namespace = "")]
        public SuspendTransactionResponseResult SuspendTransactionResult { get; set; }

    }

    public class SuspendTransactionResponseResult : BaseResponseResult
    {
        /// <summary>
        /// Creates an empty VoidTenderResponseList, so that element is written even when no tender
        /// was voided; its four entries stay null and are omitted until set.
        /// </summary>
        public SuspendTransactionResponseResult()
        {
            VoidTenderResponseList = new VoidTenderResponseList();
        }

        [XmlElement("TransactionID")]
        public int TransactionId { get; set; }

        [XmlElement("TerminalNumber")]
        public string TerminalNumber { get; set; }

        [XmlElement("VoidTenderResponseList")]
        public VoidTenderResponseList VoidTenderResponseList { get; set; }

    }

    public class VoidTenderResponseList
    {
        [XmlElement("CashInfo")]
        public CashInfo CashInfo { get; set; }

        [XmlElement("CreditInfo")]
        public CreditInfo CreditInfo { get; set; }

        [XmlElement("DebitInfo")]
        public DebitInfo DebitInfo { get; set; }

        [XmlElement("MiscInfo")]
        public MiscInfo MiscInfo { get; set; }
    }
}
