/*
 * Adds PaperCut and Type strings to the common request fields; either is left out when null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class PrintCurrentReceiptsRequestResult : BaseRequestResult
    {
        [XmlElement("PaperCut")]
        public string PaperCut { get; set; }

        [XmlElement("Type")]
        public string Type { get; set; }
    }
}
