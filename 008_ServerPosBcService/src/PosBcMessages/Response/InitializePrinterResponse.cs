/*
 * Defines the initialize-printer response. A root element in the POSBC schema namespace holds one
 * unqualified result element with only the common BaseResponseResult fields. The constructor
 * creates that result, so a freshly built response always has one to fill in.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("InitializePrinterResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class InitializePrinterResponse : BaseResponse
    {
        public InitializePrinterResponse()
        {
            InitializePrinterResult = new InitializePrinterResponseResult();
        }

        [XmlElement("InitializePrinterResult", Namespace = "")]
        public InitializePrinterResponseResult InitializePrinterResult { get; set; }

    }

    public class InitializePrinterResponseResult : BaseResponseResult
    {
        public InitializePrinterResponseResult()
        {

        }

    }
    
}
