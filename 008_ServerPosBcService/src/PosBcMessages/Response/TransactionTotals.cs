/*
 * Holds the money and count totals of a transaction as unqualified elements; the query-status
 * result references it. Every field is a non-nullable decimal or int, so all ten are always
 * written, with 0 for any total never set.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    public class TransactionTotals
    {
        [XmlElement("Total", Namespace = "")]
        public decimal Total { get; set; }

        [XmlElement("SubTotal", Namespace = "")]
        public decimal SubTotal { get; set; }

        [XmlElement("Tax", Namespace = "")]
        public decimal Tax { get; set; }

        [XmlElement("BalanceDue", Namespace = "")]
        public decimal BalanceDue { get; set; }

        [XmlElement("ChangeDue", Namespace = "")]
        public decimal ChangeDue { get; set; }

        [XmlElement("CouponTotal", Namespace = "")]
        public decimal CouponTotal { get; set; }

        /// <summary>
        /// TotalItems and TotalCoupons are whole counts; every other field here is a currency
        /// amount.
        /// </summary>
        [XmlElement("TotalItems", Namespace = "")]
        public int TotalItems { get; set; }

        [XmlElement("TotalCoupons", Namespace = "")]
        public int TotalCoupons { get; set; }

        [XmlElement("TotalSavings", Namespace = "")]
        public decimal TotalSavings { get; set; }

        [XmlElement("TenderApplied", Namespace = "")]
        public decimal TenderApplied { get; set; }

    }

}
