/*
 * Defines the terminate response. Its result property is named TerminateResponseResult but
 * serializes as the unqualified TerminateResult element, and the constructor creates it so a new
 * response always carries one.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("TerminateResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class TerminateResponse : BaseResponse
    {
        public TerminateResponse()
        {
            TerminateResponseResult = new TerminateResponseResult();
        }

        [XmlElement("TerminateResult", Namespace = "")]
        public TerminateResponseResult TerminateResponseResult { get; set; }

    }

    public class TerminateResponseResult : BaseResponseResult
    {
        public TerminateResponseResult()
        {

        }
    }

}
