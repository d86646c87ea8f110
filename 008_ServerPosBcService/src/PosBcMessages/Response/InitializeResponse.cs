/*
 * Defines the initialize response, whose single unqualified result element adds nothing to
 * BaseResponseResult. The constructor creates the result object, so a new response serializes it
 * even before any field is set.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("InitializeResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class InitializeResponse : BaseResponse
    {
        public InitializeResponse()
        {
            InitializeResult = new InitializeResponseResult();
        }
        
        [XmlElement("InitializeResult", Namespace = "")]
        public InitializeResponseResult InitializeResult { get; set; }

    }

    public class InitializeResponseResult : BaseResponseResult
    {
        public InitializeResponseResult()
        {

        }
        
    }

}
