/*
 * Adds PaperCut and the PML content as strings to the common request fields.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class PrintRequestResult : BaseRequestResult
    {
        [XmlElement("PaperCut")]
        public string PaperCut { get; set; }

        [XmlElement("PML")]
        public string Pml { get; set; }
    }
}
