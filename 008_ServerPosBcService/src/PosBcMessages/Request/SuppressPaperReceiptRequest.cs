/*
 * Root for a suppress-paper-receipt request wrapping one inner element, left out when
 * SuppressPaperReceiptResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("SuppressPaperReceipt", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class SuppressPaperReceiptRequest
    {
        [XmlElement("SuppressPaperReceiptRequest", IsNullable = false, Namespace = "")]
        public SuppressPaperReceiptRequestResult SuppressPaperReceiptResult { get; set; }
    }
}
