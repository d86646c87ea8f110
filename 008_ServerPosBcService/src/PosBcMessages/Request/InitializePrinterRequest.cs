/*
 * Root for a printer initialize request, wrapping one InitializePrinterRequest element that is
 * omitted when null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("InitializePrinter", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class InitializePrinterRequest
    {
        [XmlElement("InitializePrinterRequest", IsNullable = false, Namespace = "")]
        public InitializePrinterRequestResult InitializePrinterResult { get; set; }
    }
}
