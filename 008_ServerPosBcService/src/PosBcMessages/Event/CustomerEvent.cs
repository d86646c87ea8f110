/*
 * Wraps a CustomerInfo from the response types in a CustomerEvent root, inheriting RequestID and
 * the namespace prefix from BaseEvent.
 */
using System.Xml.Serialization;

using ServerPosBcService.PosBcMessages.Response;

namespace ServerPosBcService.PosBcMessages.Event
{
    [XmlRoot("CustomerEvent", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class CustomerEvent : BaseEvent
    {
        [XmlElement("CustomerInfo", Namespace = "")]
        public CustomerInfo CustomerInfo { get; set; }
    }
}
