/*
 * Root for a purge-archived-receipts request wrapping one inner element, omitted when
 * PurgeArchivedReceiptsResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("PurgeArchivedReceipts", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PurgeArchivedReceiptsRequest
    {
        [XmlElement("PurgeArchivedReceiptsRequest", IsNullable = false, Namespace = "")]
        public PurgeArchivedReceiptsRequestResult PurgeArchivedReceiptsResult { get; set; }
    }
}
