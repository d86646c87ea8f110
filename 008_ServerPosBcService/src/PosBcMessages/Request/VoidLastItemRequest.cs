/*
 * Root for a void-last-item request; the inner element is left out when VoidLastItemRequestResult
 * is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("VoidLastItem", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class VoidLastItemRequest
    {
        [XmlElement("VoidLastItemRequest", IsNullable = false, Namespace = "")]
        public VoidLastItemRequestResult VoidLastItemRequestResult { get; set; }
    }
}
