/*
 * Defines the void-last-item response, whose result names the voided entry as a line item or a
 * coupon item.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("VoidLastItemResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class VoidLastItemResponse : BaseResponse
    {
        public VoidLastItemResponse()
        {
            VoidLastItemResult = new VoidLastItemResponseResult();
        }

        [XmlElement("VoidLastItemResult", Namespace = "")]
        public VoidLastItemResponseResult VoidLastItemResult { get; set; }
    }
    public class VoidLastItemResponseResult : BaseResponseResult
    {
        /// <summary>
        /// Only LineItem is created up front, so a new result serializes a line item element and no
        /// coupon item unless CouponItem is assigned.
        /// </summary>
        public VoidLastItemResponseResult()
        {
            this.LineItem = new LineItem();
        }

        [XmlElement("LineItem")]
        public LineItem LineItem { get; set; }

        [XmlElement("CouponItem")]
        public CouponItem CouponItem { get; set; }

    }

}
