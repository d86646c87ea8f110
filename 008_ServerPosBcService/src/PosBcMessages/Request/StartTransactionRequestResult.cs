/*
 * Does not derive from BaseRequestResult, so it carries no OperatorID; it repeats RequestID and
 * EnableCallback and adds TransactionType.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class StartTransactionRequestResult
    {
        [XmlElement("RequestID")]
        public int RequestId { get; set; }

        [XmlElement("EnableCallback")]
        public bool EnableCallback { get; set; }

        [XmlElement("TransactionType")]
        public string TransactionType { get; set; }
    }
}
