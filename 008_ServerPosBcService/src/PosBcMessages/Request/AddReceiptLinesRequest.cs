/*
 * Maps an add-receipt-lines request, which describes one formatted receipt line together with its
 * placement (type, optional index, section) and the group and location of the request it belongs
 * to. The formatted line's child elements are declared with an empty namespace. Its three setter
 * methods translate enum values into the exact strings stored in Align, LineCategory and LineType.
 * Code that builds a line should call them rather than assign raw strings.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRoot("AddReceiptLines", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class AddReceiptLinesRequest
    {
        [XmlElement("AddReceiptLinesRequest", Namespace = "", IsNullable = false)]
        public AddReceiptLinesRequestResult AddReceiptLinesResult { get; set; }

    }

    public class AddReceiptLinesRequestResult : BaseRequestResult
    {
        [XmlElement("Type")]
        public string Type { get; set; }

        [XmlElement("Index")]
        public int? Index { get; set; }

        /// <summary>
        /// Leaves a null Index out of the XML; null string and object members such as Section are
        /// also omitted, by XmlSerializer's default handling of null references.
        /// </summary>
        public bool ShouldSerializeIndex() => Index.HasValue;
        
        [XmlElement("Section")]
        public string Section { get; set; }

        [XmlElement("OriginalRequest")]
        public OriginalRequest OriginalRequest { get; set; }

        [XmlElement("FormattedReceiptLine")]
        public FormattedReceiptLine FormattedReceiptLine { get; set; }
    }

    /// <summary>
    /// Identifies the originating request only by its group and location strings.
    /// </summary>
    public class OriginalRequest
    {
        [XmlElement("Group")]
        public string Group { get; set; }

        [XmlElement("Location")]
        public string Location { get; set; }
    }

    public class FormattedReceiptLine
    {
        /// <summary>
        /// Feeds is a plain int, so it is always written, as 0 when never set.
        /// </summary>
        [XmlElement("Feeds", Namespace = "")]
        public int Feeds { get; set; }

        [XmlElement("Align", Namespace = "")]
        public string Align { get; set; }

        [XmlElement("LineCategory", Namespace = "")]
        public string LineCategory { get; set; }

        [XmlElement("LineType", Namespace = "")]
        public string LineType { get; set; }

        [XmlElement("TextReceiptLine", Namespace = "")]
        public TextReceiptLine TextReceiptLine { get; set; }


        /// <summary>
        /// Maps each alignment value to lower-case wire text, e.g. Center gives "center"; a value
        /// matching no case leaves Align as it was.
        /// </summary>
        public void SetAlign(FormattedReceiptLineAlign align)
        {
            switch (align)
            {
                case FormattedReceiptLineAlign.Center:
                    Align = "center";
                    break;
                case FormattedReceiptLineAlign.Left:
                    Align = "left";
                    break;
                case FormattedReceiptLineAlign.Right:
                    Align = "right";
                    break;
            }
        }


        /// <summary>
        /// Unlike SetAlign, the category strings keep the enum member's capitalisation, e.g.
        /// LineItem gives "LineItem"; an unmatched value leaves LineCategory unchanged.
        /// </summary>
        public void SetLineCategory(FormattedReceiptLineCategory category)
        {
            switch (category)
            {
                case FormattedReceiptLineCategory.Header:
                    LineCategory = "Header";
                    break;
                case FormattedReceiptLineCategory.LineItem:
                    LineCategory = "LineItem";
                    break;
                case FormattedReceiptLineCategory.Trailer:
                    LineCategory = "Trailer";
                    break;
            }
        }

        /// <summary>
        /// Writes the enum member's name as the wire text for each of the fifteen listed cases,
        /// e.g. SuspendBarcode gives "SuspendBarcode". Any other value leaves LineType unchanged,
        /// so a type set by an earlier call stays in place.
        /// </summary>
        public void SetLineType(FormattedReceiptLineType type)
        {
            switch (type)
            {
                case FormattedReceiptLineType.AutoCoupon:
                    LineType = "AutoCoupon";
                    break;
                case FormattedReceiptLineType.Change:
                    LineType = "Change";
                    break;
                case FormattedReceiptLineType.ItemCancel:
                    LineType = "ItemCancel";
                    break;
                case FormattedReceiptLineType.ItemSale:
                    LineType = "ItemSale";
                    break;
                case FormattedReceiptLineType.ItemVoid:
                    LineType = "ItemVoid";
                    break;
                case FormattedReceiptLineType.LoyaltyMessages:
                    LineType = "LoyaltyMessages";
                    break;
                case FormattedReceiptLineType.ProcedureEnd:
                    LineType = "ProcedureEnd";
                    break;
                case FormattedReceiptLineType.StoreHeader:
                    LineType = "StoreHeader";
                    break;
                case FormattedReceiptLineType.SuspendBarcode:
                    LineType = "SuspendBarcode";
                    break;
                case FormattedReceiptLineType.Tender:
                    LineType = "Tender";
                    break;
                case FormattedReceiptLineType.TotalItemCount:
                    LineType = "TotalItemCount";
                    break;
                case FormattedReceiptLineType.TransactionTotal:
                    LineType = "TransactionTotal";
                    break;
                case FormattedReceiptLineType.VoidTransaction:
                    LineType = "VoidTransaction";
                    break;
                case FormattedReceiptLineType.WorkstationInfo:
                    LineType = "WorkstationInfo";
                    break;
                case FormattedReceiptLineType.SuspendTransaction:
                    LineType = "SuspendTransaction";
                    break;
            }
        }
    }

    /// <summary>
    /// Bold is a plain bool, so it is always written, as false by default.
    /// </summary>
    public class TextReceiptLine
    {
        [XmlElement("Bold", Namespace = "")]
        public bool Bold { get; set; }

        [XmlElement("Text", Namespace = "")]
        public string Text { get; set; }
    }
}
