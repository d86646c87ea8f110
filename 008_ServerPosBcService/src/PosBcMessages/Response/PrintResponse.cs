/*
 * Defines the print response: one unqualified result element holding only the common result
 * fields, created in the constructor so it is ready to fill.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("PrintResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PrintResponse : BaseResponse
    {
        public PrintResponse()
        {
            PrintResult = new PrintResponseResult();
        }

        [XmlElement("PrintResult", Namespace = "")]
        public PrintResponseResult PrintResult { get; set; }
    }

    public class PrintResponseResult : BaseResponseResult
    {
        public PrintResponseResult()
        {

        }
    }
}
