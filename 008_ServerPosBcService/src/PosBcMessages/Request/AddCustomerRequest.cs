/*
 * Maps an add-customer request whose body identifies the customer by an ID string, by a scanned
 * bar code reusing the BarCode type from the coupon request, or both; neither member is required
 * by this code.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRootAttribute("AddCustomer", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class AddCustomerRequest
    {
        [XmlElement("AddCustomerRequest", Namespace = "", IsNullable = false)]
        public AddCustomerRequestResult AddCustomerResult { get; set; }
    }

    public class AddCustomerRequestResult : BaseRequestResult
    {
        [XmlElement("CustomerIdentifier")]
        public CustomerIdentifier CustomerIdentifier { get; set; }
    }

    public class CustomerIdentifier
    {
        [XmlElement("CustomerID")]
        public string CustomerId { get; set; }

        [XmlElement("BarCode")]
        public BarCode BarCode { get; set; }
    }
}
