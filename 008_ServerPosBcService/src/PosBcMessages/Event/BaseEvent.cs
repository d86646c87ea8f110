/*
 * Shared base for the event messages: it gives each event a RequestID element in no namespace and
 * declares the "schema" prefix for the event namespace.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Event
{
    public abstract class BaseEvent
    {
        private XmlSerializerNamespaces _xmlns;

        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces Xmlns
        {
            get
            {
                // Built lazily; if Xmlns is set to null, the next read rebuilds the default
                // prefix.
                if (_xmlns == null)
                {
                    _xmlns = new XmlSerializerNamespaces();
                    _xmlns.Add("schema", "http://bc.si.retail.ibm.com/POSBCSchema");
                }
                return _xmlns;
            }
            set
            {
                _xmlns = value;
            }
        }

        [XmlElement("RequestID", Namespace = "")]
        public int RequestId { get; set; }
    }
}
