/*
 * Carries one receipt update: an UpdateType attribute on the root says whether lines are added,
 * modified, removed or the receipt ends, and the Type, Index, Section and Group elements locate
 * the lines listed in FormattedReceiptLineList. The Set methods turn enums into the strings
 * written to the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using ServerPosBcService.PosBcMessages.Request;

namespace ServerPosBcService.PosBcMessages.Event
{
    [XmlRoot("POSReceiptEvent", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class PosReceiptEvent : BaseEvent
    {
        public PosReceiptEvent()
        {
            // Starts empty so lines can be added at once; an empty list still writes an empty
            // FormattedReceiptLineList element.
            FormattedReceiptLines = new List<FormattedReceiptLine>();
        }

        [XmlAttribute("UpdateType", Namespace = "")]
        public string UpdateType { get; set; }
        
        [XmlElement("Type", Namespace = "")]
        public string Type { get; set; }

        [XmlElement("Index", Namespace = "")]
        public int Index { get; set; }

        [XmlElement("Section", Namespace = "")]
        public string Section { get; set; }

        [XmlElement("Group", Namespace = "")]
        public int? Group { get; set; }

        [XmlArray("FormattedReceiptLineList", Namespace = "")]
        [XmlArrayItem("FormattedReceiptLine", Namespace = "")]
        public List<FormattedReceiptLine> FormattedReceiptLines { get; set; }

        /// <summary>
        /// Only the Customer value is mapped; any other value leaves Type unchanged, which is null
        /// on a new event.
        /// </summary>
        public void SetType(PosReceiptEventType type)
        {
            if (type == PosReceiptEventType.Customer)
                Type = "Customer";
        }

        public void SetSection(PosReceiptEventSection section)
        {
            switch (section)
            {
                case PosReceiptEventSection.Header:
                    {
                        Section = "Header";
                        break;
                    }
                case PosReceiptEventSection.Body:
                    {
                        Section = "Body";
                        break;
                    }
                case PosReceiptEventSection.Trailer:
                    {
                        Section = "Trailer";
                        break;
                    }
            }
        }

        public void SetUpdateType(UpdateType type)
        {
            switch (type)
            {
                // Qualified with the full namespace because inside this class the name UpdateType
                // means the string property, not the enum.
                case ServerPosBcService.PosBcMessages.Event.UpdateType.Add:
                    {
                        UpdateType = "Add";
                        break;
                    }
                case ServerPosBcService.PosBcMessages.Event.UpdateType.EndReceipt:
                    {
                        UpdateType = "EndReceipt";
                        // An end-of-receipt update names no section or group, so both are cleared;
                        // a later SetSection call or Group assignment puts them back, so this call
                        // has to come last.
                        Section = null;
                        Group = null;
                        break;
                    }
                case ServerPosBcService.PosBcMessages.Event.UpdateType.Modify:
                    {
                        UpdateType = "Modify";
                        break;
                    }
                case ServerPosBcService.PosBcMessages.Event.UpdateType.Remove:
                    {
                        UpdateType = "Remove";
                        break;
                    }
            }
        }
    }
}
