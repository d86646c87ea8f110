/*
 * Root for a replay-current-receipts request wrapping one inner element, left out when
 * ReplayCurrentReceiptsResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("ReplayCurrentReceipts", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ReplayCurrentReceiptsRequest
    {
        [XmlElement("ReplayCurrentReceiptsRequest", IsNullable = false, Namespace = "")]
        public ReplayCurrentReceiptsRequestResult ReplayCurrentReceiptsResult { get; set; }
    }
}
