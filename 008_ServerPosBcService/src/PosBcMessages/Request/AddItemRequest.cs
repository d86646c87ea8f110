/*
 * Maps an add-item request whose body carries one item identifier. The identifier can name the
 * item by keyed ID or scanned bar code and adds department, price, quantity, weight, tare, tax,
 * food-stamp and void details.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRootAttribute("AddItem", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class AddItemRequest
    {
        [XmlElement("AddItemRequest", Namespace = "", IsNullable = false)]
        public AddItemRequestResult AddItemResult { get; set; }
    }

    public class AddItemRequestResult : BaseRequestResult
    {
        [XmlElement("ItemIdentifier")]
        public ItemIdentifier ItemIdentifier { get; set; }
    }

    public class ItemIdentifier
    {
        [XmlElement("KeyedItemID")]
        public string KeyedItemId { get; set; }

        /// <summary>
        /// These nullable values have no ShouldSerialize methods here; when a request is read, any
        /// absent element leaves its property null.
        /// </summary>
        [XmlElement("ItemIDIncludesCheckDigit")]
        public bool? ItemIdIncludesCheckDigit { get; set; }

        [XmlElement("BarCode")]
        public BarCode BarCode { get; set; }

        [XmlElement("Department")]
        public string Department { get; set; }

        /// <summary>
        /// Keyed price, tare and the tax and food-stamp flags stay strings exactly as read from the
        /// XML; nothing in this type parses them.
        /// </summary>
        [XmlElement("KeyedPrice")]
        public string KeyedPrice { get; set; }
        
        [XmlElement("Quantity")]
        public decimal? Quantity { get; set; }
        
        [XmlElement("Weight")]
        public decimal? Weight { get; set; }

        [XmlElement("ScaleWeight")]
        public decimal? ScaleWeight { get; set; }

        [XmlElement("Tare")]
        public string Tare { get; set; }

        [XmlElement("TaxFlag")]
        public string TaxFlag { get; set; }

        [XmlElement("FoodstampFlag")]
        public string FoodstampFlag { get; set; }

        [XmlElement("VoidFlag")]
        public bool? VoidFlag { get; set; }
    }
}
