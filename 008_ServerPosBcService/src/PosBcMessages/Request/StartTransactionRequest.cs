/*
 * Root for a start-transaction request, whose single inner element is left out when its result is
 * null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("StartTransaction", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class StartTransactionRequest
    {
        [XmlElement("StartTransactionRequest", IsNullable = false, Namespace = "")]
        public StartTransactionRequestResult StartTransactionRequestResult { get; set; }
    }
}
