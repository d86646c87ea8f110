/*
 * Root for a terminate request; a null TerminateResult leaves the inner element out.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("Terminate", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class TerminateRequest
    {
        [XmlElement("TerminateRequest", IsNullable = false, Namespace = "")]
        public TerminateRequestResult TerminateResult { get; set; }
    }
}
