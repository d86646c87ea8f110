/*
 * Defines the sign-off response: one unqualified result element with only the common result
 * fields, created in the constructor so a new response always carries it.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("SignOffResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class SignOffResponse : BaseResponse
    {
        public SignOffResponse()
        {
            SignOffResult = new SignOffResponseResult();
        }

        [XmlElement("SignOffResult", Namespace = "")]
        public SignOffResponseResult SignOffResult { get; set; }

    }

    public class SignOffResponseResult : BaseResponseResult
    {
        public SignOffResponseResult()
        {

        }
    }

}
