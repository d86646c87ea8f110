/*
 * Root for a print request; a null PrintResult leaves the inner element out.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("Print", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PrintRequest
    {
        [XmlElement("PrintRequest", IsNullable = false, Namespace = "")]
        public PrintRequestResult PrintResult { get; set; }
    }
}
