/*
 * Wraps TransactionTotals from the response types in a TotalsEvent root; the constructor supplies
 * an empty totals object so callers can fill its fields without creating one.
 */
using System.Xml.Serialization;

using ServerPosBcService.PosBcMessages.Response;

namespace ServerPosBcService.PosBcMessages.Event
{
    [XmlRoot("TotalsEvent", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class TotalsEvent : BaseEvent
    {
        public TotalsEvent()
        {
            TransactionTotals = new TransactionTotals();
        }

        [XmlElement("TransactionTotals", Namespace = "")]
        public TransactionTotals TransactionTotals { get; set; }
    }
}
