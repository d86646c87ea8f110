/*
 * Defines the purge-archived-receipts response, a POSBC schema root wrapping a single unqualified
 * result element that adds nothing to BaseResponseResult. The constructor supplies the result, so
 * every new response serializes it even with all fields unset.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("PurgeArchivedReceiptsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PurgeArchivedReceiptsResponse : BaseResponse
    {
        public PurgeArchivedReceiptsResponse()
        {
            PurgeArchivedReceiptsResult = new PurgeArchivedReceiptsResponseResult();
        }

        [XmlElement("PurgeArchivedReceiptsResult", Namespace = "")]
        public PurgeArchivedReceiptsResponseResult PurgeArchivedReceiptsResult { get; set; }

    }

    public class PurgeArchivedReceiptsResponseResult : BaseResponseResult
    {
        public PurgeArchivedReceiptsResponseResult()
        {

        }
    }

}
