/*
 * Maps an add-customer-birthdate request, keeping the birthdate as the raw string read from the
 * XML and parsing it only when the DateTime property is read.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;


namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRootAttribute("AddCustomerBirthdate", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class AddCustomerBirthdateRequest
    {
        [XmlElement("AddCustomerBirthdateRequest", Namespace = "", IsNullable = false)]
        public AddCustomerBirthdateRequestResult AddCustomerBirthdateResult { get; set; }
    }

    public class AddCustomerBirthdateRequestResult : BaseRequestResult
    {
        [XmlElement("CustomerBirthdate")]
        public string CustomerBirthdateStr { get; set; }

        /// <summary>
        /// Parsed on every read with the fixed MMddyyyy pattern, so "03151990" gives 15 March 1990;
        /// a null or differently shaped string throws instead of yielding a default date.
        /// </summary>
        [XmlIgnore]
        public DateTime CustomerBirthdate
        {
            get
            {
                return DateTime.ParseExact(CustomerBirthdateStr, "MMddyyyy", CultureInfo.InvariantCulture);
            }
        }
    }
}
