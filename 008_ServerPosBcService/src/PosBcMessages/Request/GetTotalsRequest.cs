/*
 * Root for a get-totals request; a null GetTotalsResult leaves the inner element out.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("GetTotals", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class GetTotalsRequest
    {
        [XmlElement("GetTotalsRequest", IsNullable = false, Namespace = "")]
        public GetTotalsRequestResult GetTotalsResult { get; set; }
    }
}
