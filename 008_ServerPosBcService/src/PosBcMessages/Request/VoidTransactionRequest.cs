/*
 * Root for a void-transaction request; the inner element is left out when
 * VoidTransactionRequestResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("VoidTransaction", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class VoidTransactionRequest
    {
        [XmlElement("VoidTransactionRequest", IsNullable = false, Namespace = "")]
        public VoidTransactionRequestResult VoidTransactionRequestResult { get; set; }
    }
}
