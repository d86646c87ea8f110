/*
 * Reprint body with PaperCut, Type and an optional ReverseTransactionIndex.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class ReprintReceiptsRequestResult : BaseRequestResult
    {
        [XmlElement("PaperCut")]
        public string PaperCut { get; set; }

        [XmlElement("ReverseTransactionIndex")]
        public int? ReverseTransactionIndex { get; set; }

        /// <summary>
        /// XmlSerializer calls this before writing the index, so a null value drops the element
        /// entirely, while 0 is still written.
        /// </summary>
        public bool ShouldSerializeReverseTransactionIndex() => ReverseTransactionIndex.HasValue;

        [XmlElement("Type")]
        public string Type { get; set; }   
    }
}
