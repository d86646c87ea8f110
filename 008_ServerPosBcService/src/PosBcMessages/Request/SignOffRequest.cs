/*
 * Root for a sign-off request; a null SignOffResult leaves the inner element out.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("SignOff", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class SignOffRequest
    {
        [XmlElement("SignOffRequest", IsNullable = false, Namespace = "")]
        public SignOffRequestResult SignOffResult { get; set; }
    }
}
