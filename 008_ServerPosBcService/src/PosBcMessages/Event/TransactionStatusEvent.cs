/*
 * Builds the event announcing a transaction's status change: the constructor creates the nested
 * TransactionStatus, whose Set methods turn enums and a DateTime into the strings the XML expects,
 * and whose integer ID is always written.
 */
using System;
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Event
{
    [XmlRoot("TransactionStatusEvent", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class TransactionStatusEvent : BaseEvent
    {
        public TransactionStatusEvent()
        {
            // Created up front so callers can use the Set methods on TransactionStatus right after
            // constructing the event.
            TransactionStatus = new TransactionStatus();
        }

        [XmlElement("TransactionStatus", Namespace = "")]
        public TransactionStatus TransactionStatus { get; set; }   
    }

    /// <summary>
    /// Status, Type and Category are strings, so only the Set methods keep them to the fixed words;
    /// Date and Time are filled as a pair by SetDateTime.
    /// </summary>
    public class TransactionStatus
    {
        [XmlElement("Status", Namespace = "")]
        public string Status { get; set; }

        [XmlElement("ID", Namespace = "")]
        public int Id { get; set; }

        [XmlElement("Type", Namespace = "")]
        public string Type { get; set; }
        
        [XmlElement("Category", Namespace = "")]
        public string Category { get; set; }

        [XmlElement("Date", Namespace = "")]
        public string Date { get; set; }

        [XmlElement("Time", Namespace = "")]
        public string Time { get; set; }

        /// <summary>
        /// Two-digit year and 24-hour time without seconds; for example, 5 Mar 2024 14:07 gives
        /// "240305" and "14:07", in the Gregorian calendar whatever the culture.
        /// </summary>
        public void SetDateTime(DateTime dateTime)
        {
            Date = dateTime.ToString("yyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            Time = dateTime.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void SetStatus(TransactionStatusStatus status)
        {
            // Four transaction states map to words starting with TRANSACTION_, e.g. Void gives
            // "TRANSACTION_VOID"; any other value leaves Status as it was.
            switch (status)
            {
                case TransactionStatusStatus.Start:
                    {
                        Status = "TRANSACTION_START";
                        break;
                    }
                case TransactionStatusStatus.End:
                    {
                        Status = "TRANSACTION_END";
                        break;
                    }
                case TransactionStatusStatus.Void:
                    {
                        Status = "TRANSACTION_VOID";
                        break;
                    }
                case TransactionStatusStatus.Suspend:
                    {
                        Status = "TRANSACTION_SUSPEND";
                        break;
                    }
            }
        }

        public void SetType(TransactionStatusType type)
        {
            // Only RegularSale is mapped, to the lower-case "regularSale"; other values leave Type
            // unchanged.
            if (type == TransactionStatusType.RegularSale)
                Type = "regularSale";
        }

        public void SetCategory(TransactionStatusCategory category)
        {
            // Likewise only Sales is mapped, to "sales"; other values leave Category unchanged.
            if (category == TransactionStatusCategory.Sales)
                Category = "sales";
        }
    }
}
