/*
 * Defines the replay-current-receipts response: a POSBC schema root holding a single unqualified
 * result element that adds nothing to BaseResponseResult. Because the constructor creates the
 * result, a new response writes it without further setup.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("ReplayCurrentReceiptsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ReplayCurrentReceiptsResponse : BaseResponse
    {
        public ReplayCurrentReceiptsResponse()
        {
            ReplayCurrentReceiptsResult = new ReplayCurrentReceiptsResponseResult();
        }

        [XmlElement("ReplayCurrentReceiptsResult", Namespace = "")]
        public ReplayCurrentReceiptsResponseResult ReplayCurrentReceiptsResult { get; set; }

    }

    public class ReplayCurrentReceiptsResponseResult : BaseResponseResult
    {
        public ReplayCurrentReceiptsResponseResult()
        {

        }
    }

}
