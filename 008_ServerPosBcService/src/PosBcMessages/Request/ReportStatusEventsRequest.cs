/*
 * Root for a report-status-events request; the inner element is left out when
 * ReportStatusEventsResult is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("ReportStatusEvents", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ReportStatusEventsRequest
    {
        [XmlElement("ReportStatusEventsRequest", IsNullable = false, Namespace = "")]
        public ReportStatusEventsRequestResult ReportStatusEventsResult { get; set; }
    }
}
