/*
 * Root for a reprint-receipts request; the inner element is left out when ReprintReceiptsResult is
 * null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("ReprintReceipts", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ReprintReceiptsRequest
    {
        [XmlElement("ReprintReceiptsRequest", IsNullable = false, Namespace = "")]
        public ReprintReceiptsRequestResult ReprintReceiptsResult { get; set; }
    }
}
