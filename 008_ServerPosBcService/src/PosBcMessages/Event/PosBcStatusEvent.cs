/*
 * Builds the status event that reports five device states (printer, POSBC, pinpad, POS and MSR),
 * each as a DeviceStatus of severity, status and message elements in no namespace. Callers fill a
 * DeviceStatus through its Set methods, which turn enum values into the fixed upper-case words the
 * XML carries, then assign it to one of the event's slots. SetPrinterStatus and SetDeviceStatus
 * both write the same Status property, so whichever runs last decides the text. A slot left null
 * is left out of the serialized event, since these elements are not marked nullable.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Event
{
    [XmlRoot("POSBCStatusEvent", Namespace="http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PosBcStatusEvent : BaseEvent
    {
        /// <summary>
        /// The XML names differ in case from the property names, e.g. PosbcStatus is written as
        /// POSBCStatus and MsrStatus as MSRStatus.
        /// </summary>
        [XmlElement("PrinterStatus", Namespace = "")]
        public DeviceStatus PrinterStatus { get; set; }

        [XmlElement("POSBCStatus", Namespace = "")]
        public DeviceStatus PosbcStatus { get; set; }

        [XmlElement("PinpadStatus", Namespace = "")]
        public DeviceStatus PinpadStatus { get; set; }

        [XmlElement("POSStatus", Namespace = "")]
        public DeviceStatus PosStatus { get; set; }

        [XmlElement("MSRStatus", Namespace = "")]
        public DeviceStatus MsrStatus { get; set; }
    }

    /// <summary>
    /// Severity and Status are plain strings: the Set methods write only the fixed words below,
    /// while assigning the properties directly puts any text into the XML.
    /// </summary>
    public class DeviceStatus
    {
        [XmlElement("Severity", Namespace = "")]
        public string Severity { get; set; }

        [XmlElement("Status", Namespace = "")]
        public string Status { get; set; }

        /// <summary>
        /// StatusMessage has no Set helper, so whatever text is assigned is serialized as it
        /// stands, and a null leaves the element out.
        /// </summary>
        [XmlElement("StatusMessage", Namespace = "")]
        public string StatusMessage { get; set; }

        public void SetSeverity(SeverityType severity)
        {
            // No default case: an enum value outside the four named ones, such as a cast integer,
            // leaves Severity as it was, which is null on a fresh object.
            switch(severity)
            {
                case SeverityType.Info:
                    {
                        Severity = "INFO";
                        break;
                    }
                case SeverityType.Warning:
                    {
                        Severity = "WARNING";
                        break;
                    }
                case SeverityType.Error:
                    {
                        Severity = "ERROR";
                        break;
                    }
                case SeverityType.Severe:
                    {
                        Severity = "SEVERE";
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps a printer condition to its word, e.g. PrinterStatusType.PaperEmpty becomes
        /// "PAPER_EMPTY"; an unlisted value leaves Status untouched.
        /// </summary>
        public void SetPrinterStatus(PrinterStatusType status)
        {
            switch(status)
            {
                case PrinterStatusType.CoverOk:
                    {
                        Status = "COVER_OK";
                        break;
                    }
                case PrinterStatusType.CoverOpen:
                    {
                        Status = "COVER_OPEN";
                        break;
                    }
                case PrinterStatusType.Initialized:
                    {
                        Status = "INITIALIZED";
                        break;
                    }
                case PrinterStatusType.Offline:
                    {
                        Status = "OFFLINE";
                        break;
                    }
                case PrinterStatusType.Online:
                    {
                        Status = "ONLINE";
                        break;
                    }
                case PrinterStatusType.PaperEmpty:
                    {
                        Status = "PAPER_EMPTY";
                        break;
                    }
                case PrinterStatusType.PaperOk:
                    {
                        Status = "PAPER_OK";
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps a session or connection stage to its word, e.g.
        /// DeviceStatusType.WaitingForHostResponse becomes "WAITING_FOR_HOST_RESPONSE"; because it
        /// writes the same Status as SetPrinterStatus, a DeviceStatus holds the result of only one
        /// of the two.
        /// </summary>
        public void SetDeviceStatus(DeviceStatusType status)
        {
            switch(status)
            {
                case DeviceStatusType.ConnectedToPos:
                    {
                        Status = "CONNECTED_TO_POS";
                        break;
                    }
                case DeviceStatusType.ConnectingToPos:
                    {
                        Status = "CONNECTING_TO_POS";
                        break;
                    }
                case DeviceStatusType.PosConnectionLost:
                    {
                        Status = "POS_CONNECTION_LOST";
                        break;
                    }
                case DeviceStatusType.PosConnectionRestored:
                    {
                        Status = "POS_CONNECTION_RESTORED";
                        break;
                    }
                case DeviceStatusType.PosResourcesInitislized:
                    {
                        Status = "POS_RESOURCES_INITIALIZED";
                        break;
                    }
                case DeviceStatusType.PosSessionReady:
                    {
                        Status = "POS_SESSION_READY";
                        break;
                    }
                case DeviceStatusType.PosSessionSwitchbackCancelled:
                    {
                        Status = "POS_SESSION_SWITCHBACK_CANCELLED";
                        break;
                    }
                case DeviceStatusType.RecoveryError:
                    {
                        Status = "RECOVERY_ERROR";
                        break;
                    }
                case DeviceStatusType.ReleasingPosResources:
                    {
                        Status = "RELEASING_POS_RESOURCES";
                        break;
                    }
                case DeviceStatusType.ReleasingSessionResources:
                    {
                        Status = "RELEASING_SESSION_RESOURCES";
                        break;
                    }
                case DeviceStatusType.WaitingForCardSwipe:
                    {
                        Status = "WAITING_FOR_CARD_SWIPE";
                        break;
                    }
                case DeviceStatusType.WaitingForHostResponse:
                    {
                        Status = "WAITING_FOR_HOST_RESPONSE";
                        break;
                    }
                case DeviceStatusType.WaitingForPinpadInput:
                    {
                        Status = "WAITING_FOR_PINPAD_INPUT";
                        break;
                    }
                case DeviceStatusType.WaitingForSignature:
                    {
                        Status = "WAITING_FOR_SIGNATURE";
                        break;
                    }
            }
        }
    }
}
