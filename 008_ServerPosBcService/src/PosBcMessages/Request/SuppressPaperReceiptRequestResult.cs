/*
 * Stands alone without BaseRequestResult, so there is no OperatorID; Suppress and the two request
 * fields are always written, and a non-null ParameterExtension writes an empty element.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class SuppressPaperReceiptRequestResult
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

    public class ParameterExtension
    {
    }
}
