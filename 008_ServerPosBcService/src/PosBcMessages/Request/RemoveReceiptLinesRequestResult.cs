/*
 * Names the lines to remove by Type, Index and Section plus an OriginalRequest, over the common
 * request fields; Index, an int, is always written.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class RemoveReceiptLinesRequestResult : BaseRequestResult
    {
        [XmlElement("Type")]
        public string Type { get; set; }

        [XmlElement("Index")]
        public int Index { get; set; }

        [XmlElement("Section")]
        public string Section { get; set; }

        [XmlElement("OriginalRequest")]
        public OriginalRequest OriginalRequest { get; set; }
    }
}
