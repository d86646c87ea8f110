/*
 * Defines the reprint-receipts response, a schema-namespace root wrapping one unqualified result
 * element with only BaseResponseResult fields. The result is created in the constructor, so it is
 * always available to fill.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("ReprintReceiptsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ReprintReceiptsResponse : BaseResponse
    {
        public ReprintReceiptsResponse()
        {
            ReprintReceiptsResult = new ReprintReceiptsResponseResult();
        }

        [XmlElement("ReprintReceiptsResult", Namespace = "")]
        public ReprintReceiptsResponseResult ReprintReceiptsResult { get; set; }

    }

    public class ReprintReceiptsResponseResult : BaseResponseResult
    {
        public ReprintReceiptsResponseResult()
        {

        }
    }

}
