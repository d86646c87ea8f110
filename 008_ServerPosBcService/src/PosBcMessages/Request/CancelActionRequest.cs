using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    /// <summary>
    /// Root wrapper; the inner request element is unqualified.
    /// </summary>
    [XmlRoot("CancelAction", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class CancelActionRequest
    {
        /// <summary>
        /// IsNullable false leaves out the element when the value is null.
        /// </summary>
        [XmlElement("CancelActionRequest", IsNullable = false, Namespace = "")]
        public CancelActionRequestResult CancelActionResult { get; set; }
    }
}
