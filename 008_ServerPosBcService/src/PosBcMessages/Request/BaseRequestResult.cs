/*
 * Common body of most request payloads; RequestID and EnableCallback are value types and so are
 * always written, while a null OperatorID is left out.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public abstract class BaseRequestResult
    {
        [XmlElement("OperatorID")]
        public string OperatorId { get; set; }

        [XmlElement("RequestID")]
        public int RequestId { get; set; }

        [XmlElement("EnableCallback")]
        public bool EnableCallback { get; set; }
    }
}
