/*
 * Root for a print-current-receipts request wrapping one inner element, which is left out when
 * PrintCurrentReceiptsResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("PrintCurrentReceipts", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PrintCurrentReceiptsRequest
    {
        [XmlElement("PrintCurrentReceiptsRequest", IsNullable = false, Namespace = "")]
        public PrintCurrentReceiptsRequestResult PrintCurrentReceiptsResult { get; set; }
    }
}
