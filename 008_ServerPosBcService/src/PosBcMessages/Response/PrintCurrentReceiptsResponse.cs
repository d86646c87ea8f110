/*
 * Defines the print-current-receipts response, a schema-namespace root around one unqualified
 * result element that carries only BaseResponseResult fields. The result is created in the
 * constructor, so a new response writes it without further setup.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("PrintCurrentReceiptsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PrintCurrentReceiptsResponse : BaseResponse
    {
        public PrintCurrentReceiptsResponse()
        {
            PrintCurrentReceiptsResult = new PrintCurrentReceiptsResponseResult();
        }

        [XmlElement("PrintCurrentReceiptsResult", Namespace = "")]
        public PrintCurrentReceiptsResponseResult PrintCurrentReceiptsResult { get; set; }

    }

    public class PrintCurrentReceiptsResponseResult : BaseResponseResult
    {
        public PrintCurrentReceiptsResponseResult()
        {

        }
    }

}
