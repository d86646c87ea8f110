/*
 * Root of a callback message, holding one CallbackRequest in no namespace; like the events, it
 * declares the "schema" prefix for its namespace through a lazily built Xmlns, which is rebuilt on
 * the next read after being set to null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("Callback", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class Callback
    {
        private XmlSerializerNamespaces _xmlns;

        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces Xmlns
        {
            get
            {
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

        [XmlElement("CallbackRequest", Namespace = "")]
        public CallbackRequest CallbackRequest { get; set; }
    }
}
