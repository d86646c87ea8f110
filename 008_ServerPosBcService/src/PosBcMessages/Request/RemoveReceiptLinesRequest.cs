/*
 * Root for a remove-receipt-lines request; the inner element is left out when
 * RemoveReceiptLinesResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("RemoveReceiptLines", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class RemoveReceiptLinesRequest
    {
        [XmlElement("RemoveReceiptLinesRequest", IsNullable = false, Namespace = "")]
        public RemoveReceiptLinesRequestResult RemoveReceiptLinesResult { get; set; }
    }
}
