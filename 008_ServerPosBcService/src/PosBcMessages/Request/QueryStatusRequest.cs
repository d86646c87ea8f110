/*
 * Root for a query-status request; a null QueryStatusResult leaves the inner element out.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("QueryStatus", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class QueryStatusRequest
    {
        [XmlElement("QueryStatusRequest", IsNullable = false, Namespace = "")]
        public QueryStatusRequestResult QueryStatusResult { get; set; }
    }
}
