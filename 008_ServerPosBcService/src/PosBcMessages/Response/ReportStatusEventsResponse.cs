/*
 * Defines the report-status-events response, whose one unqualified result element carries only the
 * common result fields. The constructor creates that result, so it is present in every newly built
 * response.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("ReportStatusEventsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class ReportStatusEventsResponse : BaseResponse
    {
        public ReportStatusEventsResponse()
        {
            ReportStatusEventsResult = new ReportStatusEventsResponseResult();
        }
        [XmlElement("ReportStatusEventsResult", Namespace = "")]
        public ReportStatusEventsResponseResult ReportStatusEventsResult { get; set; }

    }

    public class ReportStatusEventsResponseResult : BaseResponseResult
    {
        public ReportStatusEventsResponseResult()
        {

        }
    }

}
