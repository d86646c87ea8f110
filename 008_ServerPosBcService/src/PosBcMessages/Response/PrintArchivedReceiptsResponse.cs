/*
 * Defines the print-archived-receipts response under the POSBC schema root, wrapping one
 * unqualified result element with only the common result fields. The constructor creates the
 * result, so it is present in the XML of every new response.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("PrintArchivedReceiptsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PrintArchivedReceiptsResponse : BaseResponse
    {
        public PrintArchivedReceiptsResponse()
        {
            PrintArchivedReceiptsResult = new PrintArchivedReceiptsResponseResult();
        }

        [XmlElement("PrintArchivedReceiptsResult", Namespace = "")]
        public PrintArchivedReceiptsResponseResult PrintArchivedReceiptsResult { get; set; }

    }

    public class PrintArchivedReceiptsResponseResult : BaseResponseResult
    {
        public PrintArchivedReceiptsResponseResult()
        {

        }
    }

}
