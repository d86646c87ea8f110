/*
 * Defines the suppress-paper-receipt response, whose result element carries a parameter extension,
 * request ID, callback flag and suppress flag. The result class declares these itself instead of
 * deriving from BaseResponseResult. RequestID, EnableCallback and Suppress are plain value types,
 * so all three are always written, as 0 or false when unset.
 */
using System.Xml.Serialization;
using ServerPosBcService.PosBcMessages.Request;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("SuppressPaperReceiptResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class SuppressPaperReceiptResponse : BaseResponse
    {
        public SuppressPaperReceiptResponse()
        {
            SuppressPaperReceiptResult = new SuppressPaperReceiptResponseResult();
        }

        [XmlElement("SuppressPaperReceiptResult", Namespace = "")]
        public SuppressPaperReceiptResponseResult SuppressPaperReceiptResult { get; set; }


    }

    public class SuppressPaperReceiptResponseResult
    {
        [XmlElement("ParameterExtension")]
        public ParameterExtension ParameterExtension { get; set; }
        
        [XmlElement("RequestID")]
        public int RequestId { get; set; }

        [XmlElement("EnableCallback")]
        public bool EnableCallback { get; set; }
        
        [XmlElement("Suppress")]
        public bool Suppress { get; set; }
    }

}
