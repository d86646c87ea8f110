/*
 * Initialize body adding a terminal number and an optional recovery flag to the common request
 * fields.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class InitializeRequestResult : BaseRequestResult
    {
        [XmlElement("TerminalNumber")]
        public string TerminalNumber { get; set; }

        [XmlElement("Recovery")]
        public bool? Recovery { get; set; }
    }
}
