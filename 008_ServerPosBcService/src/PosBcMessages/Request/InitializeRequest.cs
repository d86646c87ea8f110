/*
 * Root for an initialize request; the inner InitializeRequest element is dropped when
 * InitializeResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("Initialize", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class InitializeRequest
    {
        [XmlElement("InitializeRequest", IsNullable = false, Namespace = "")]
        public InitializeRequestResult InitializeResult { get; set; }
    }
}
