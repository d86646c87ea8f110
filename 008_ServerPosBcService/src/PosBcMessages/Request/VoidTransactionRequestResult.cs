/*
 * Here VoidTenders is a string, written as set and omitted when null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class VoidTransactionRequestResult : BaseRequestResult
    {
        [XmlElement("VoidTenders")]
        public string VoidTenders { get; set; }
    }
}
