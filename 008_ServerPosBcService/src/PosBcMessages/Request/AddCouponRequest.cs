/*
 * Defines the XML shape of an add-coupon request. A root element in the POSBC schema namespace
 * wraps an unqualified request element. That element carries the common fields from
 * BaseRequestResult plus one coupon identifier, which holds a bar code, a type and optional
 * department, quantity, amount and void values.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRootAttribute("AddCoupon", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
	public class AddCouponRequest
	{
        [XmlElement("AddCouponRequest", Namespace = "", IsNullable = false)]
		public AddCouponRequestResult AddCouponResult { get; set; }
	}

    public class AddCouponRequestResult : BaseRequestResult
    {
        [XmlElement("CouponIdentifier")]
        public CouponIdentifier CouponIdentifier { get; set; }
    }

    public class CouponIdentifier
    {
        [XmlElement("BarCode")]
        public BarCode BarCode { get; set; }

        [XmlElement("Type")]
        public string Type { get; set; }

        [XmlElement("DepartmentNumber")]
        public int? DepartmentNumber { get; set; }

        /// <summary>
        /// XmlSerializer finds each ShouldSerialize method by name, so a null department, quantity,
        /// amount or void flag is left out of the XML.
        /// </summary>
        public bool ShouldSerializeDepartmentNumber() => DepartmentNumber.HasValue;
        
        [XmlElement("Quantity")]
        public decimal? Quantity { get; set; }

        public bool ShouldSerializeQuantity() => Quantity.HasValue;
        
        [XmlElement("Amount")]
        public decimal? Amount { get; set; }

        public bool ShouldSerializeAmount() => Amount.HasValue;

        [XmlElement("VoidFlag")]
        public bool? VoidFlag { get; set; }

        public bool ShouldSerializeVoidFlag() => VoidFlag.HasValue;
    }

    public class BarCode
    {
        [XmlElement("ScanDataLabel")]
        public string ScanDataLabel { get; set; }
        
        [XmlElement("ScanDataType")]
        public string ScanDataType { get; set; }
    }
}
