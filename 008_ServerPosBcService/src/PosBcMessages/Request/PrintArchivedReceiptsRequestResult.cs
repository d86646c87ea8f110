/*
 * Adds a PaperCut string to the common request fields; a null omits it.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class PrintArchivedReceiptsRequestResult : BaseRequestResult
    {
        [XmlElement("PaperCut")]
        public string PaperCut { get; set; }
    }
}
