/*
 * Defines the query-status response, whose result reports the service's state, version, clock,
 * last successful request, whether a transaction is open, its ID and its running totals. The state
 * is written as an upper-case code that SetPosbcSatus derives from a PosbcSatusType value, so
 * callers should set it through that method rather than by hand.
 */
using System;
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("QueryStatusResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class QueryStatusResponse : BaseResponse
    {
        public QueryStatusResponse()
        {
            QueryStatusResult = new QueryStatusResponseResult();
        }

        [XmlElement("QueryStatusResult", Namespace = "")]
        public QueryStatusResponseResult QueryStatusResult { get; set; }

    }

    public class QueryStatusResponseResult : BaseResponseResult
    {
        [XmlElement("POSBCStatus")]
        public string PosbcStatus { get; set; }

        /// <summary>
        /// Translates each of the nine listed states into its underscored upper-case code, e.g.
        /// ProcessingSessionSwithBack becomes "PROCESSING_SESSION_SWITCHBACK"; a value matching no
        /// case leaves PosbcStatus as it was.
        /// </summary>
        public void SetPosbcSatus(PosbcSatusType type)
        {
            switch (type)
            {
                case PosbcSatusType.InTransaction:
                    PosbcStatus = "IN_TRANSACTION";
                    break;
                case PosbcSatusType.InconsistentState:
                    PosbcStatus = "INCONSISTENT_STATE";
                    break;
                case PosbcSatusType.Initialized:
                    PosbcStatus = "INITIALIZED";
                    break;
                case PosbcSatusType.NotInTransaction:
                    PosbcStatus = "NOT_IN_TRANSACTION";
                    break;
                case PosbcSatusType.NotInitialized:
                    PosbcStatus = "NOT_INITIALIZED";
                    break;
                case PosbcSatusType.NotUsable:
                    PosbcStatus = "NOT_USABLE";
                    break;
                case PosbcSatusType.ProcessingReques:
                    PosbcStatus = "PROCESSING_REQUEST";
                    break;
                case PosbcSatusType.ProcessingSessionSwithBack:
                    PosbcStatus = "PROCESSING_SESSION_SWITCHBACK";
                    break;
                case PosbcSatusType.SignedOff:
                    PosbcStatus = "SIGNED_OFF";
                    break;
            }

        }

        [XmlElement("POSBCVersion")]
        public PosbcVersion PosbcVersion { get; set; }

        /// <summary>
        /// A non-nullable DateTime is always written as an xs:dateTime value, so a field never set
        /// appears as the minimum date.
        /// </summary>
        [XmlElement("CurrentDateAndTime")]
        public DateTime  CurrentDateAndTime { get; set; }

        /// <summary>
        /// The request ID and transaction ID are nullable, while IsInTransaction is a plain bool
        /// and is always written.
        /// </summary>
        [XmlElement("LastSuccessfulRequestID")]
        public int? LastSuccessfulRequestId { get; set; }

        [XmlElement("LastResponse")]
        public string LastResponse { get; set; }
        
        [XmlElement("IsInTransaction")]
        public bool IsInTransaction { get; set; }
        
        [XmlElement("TransactionID")]
        public int? TransactionId { get; set; }

        [XmlElement("TransactionTotals")]
        public TransactionTotals TransactionTotals { get; set; }
    }

    /// <summary>
    /// Version, release and maintenance level are three separate integers, e.g. 2, 1 and 0, each
    /// always written.
    /// </summary>
    public class PosbcVersion
    {
        [XmlElement("Version")]
        public int Version { get; set; }

        [XmlElement("Release")]
        public int Release { get; set; }

        [XmlElement("MaintenanceLevel")]
        public int MaintenanceLevel { get; set; }

        [XmlElement("Description")]
        public String Description { get; set; }
    }

}
