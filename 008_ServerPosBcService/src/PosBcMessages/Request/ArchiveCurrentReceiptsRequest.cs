/*
 * Maps an archive-current-receipts request whose body carries, beyond the shared request fields, a
 * receipt type and a remove-receipts value, both kept as unparsed strings.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRootAttribute("ArchiveCurrentReceipts", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ArchiveCurrentReceiptsRequest
    {
        [XmlElement("ArchiveCurrentReceiptsRequest", Namespace = "", IsNullable = false)]
        public ArchiveCurrentReceiptsRequestResult ArchiveCurrentReceiptsResult { get; set; }
    }
    public class ArchiveCurrentReceiptsRequestResult : BaseRequestResult
    {
        [XmlElement("Type")]
        public string Type { get; set; }

        [XmlElement("RemoveReceipts")]
        public string RemoveReceipts { get; set; }
    }
}
