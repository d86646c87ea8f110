/*
 * Adds a Type string to the common request fields; a null omits it.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class ReplayCurrentReceiptsRequestResult : BaseRequestResult
    {
        [XmlElement("Type")]
        public string Type { get; set; }
    }
}
