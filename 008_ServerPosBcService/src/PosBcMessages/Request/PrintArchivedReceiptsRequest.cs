/*
 * Root for a print-archived-receipts request wrapping one inner element, which is left out when
 * PrintArchivedReceiptsResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("PrintArchivedReceipts", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PrintArchivedReceiptsRequest
    {
        [XmlElement("PrintArchivedReceiptsRequest", IsNullable = false, Namespace = "")]
        public PrintArchivedReceiptsRequestResult PrintArchivedReceiptsResult { get; set; }
    }
}
