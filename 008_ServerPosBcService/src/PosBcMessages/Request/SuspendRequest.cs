/*
 * Root named Suspend whose inner element is SuspendTransactionRequest; that element is left out
 * when SuspendTransactionResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("Suspend", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class SuspendRequest
    {
        [XmlElement("SuspendTransactionRequest", IsNullable = false, Namespace = "")]
        public SuspendTransactionRequestResult SuspendTransactionResult { get; set; }
    }
}
