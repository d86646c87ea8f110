using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    /// <summary>
    /// Root wrapper in the schema namespace around an unqualified inner request element.
    /// </summary>
    [XmlRoot("ContinueAction", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ContinueActionRequest
    {
        [XmlElement("ContinueActionRequest", IsNullable = false, Namespace = "")]
        public ContinueActionRequestResult ContinueActionResult { get; set; }
    }
}
