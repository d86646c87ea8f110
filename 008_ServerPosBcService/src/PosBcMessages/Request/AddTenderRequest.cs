/*
 * Maps an add-tender request whose body can carry cash, credit, debit and miscellaneous tender
 * elements. Each shares the amount, description and void flag from the abstract Tender base.
 * Nothing in these types limits how many of the four are set, and each non-null one is written as
 * its own element.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    [XmlRootAttribute("AddTender", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class AddTenderRequest
    {
        [XmlElement("AddTenderRequest", Namespace = "", IsNullable = false)]
        public AddTenderRequestResult AddTenderResult { get; set; }
    }

    public class AddTenderRequestResult : BaseRequestResult
    {
        [XmlElement("CashIdentifier")]
        public Cash Cash { get; set; }
        
        [XmlElement("CreditIdentifier")]
        public Credit Credit { get; set; }
        
        [XmlElement("DebitIdentifier")]
        public Debit Debit { get; set; }
        
        [XmlElement("MiscIdentifier")]
        public Misc Misc { get; set; }
    }

    public class Cash : Tender
    {
        
    }

    public class Credit : Tender
    {
        [XmlElement("CashBackAmount")]
        public decimal? CashBackAmount { get; set; }

        /// <summary>
        /// Credit omits a null cash-back amount through ShouldSerialize; Debit declares the same
        /// property without that method.
        /// </summary>
        public bool ShouldSerializeCashBackAmount() => CashBackAmount.HasValue;
    }

    public class Debit : Tender
    {
        [XmlElement("CashBackAmount")]
        public decimal? CashBackAmount { get; set; }
    }

    public class Misc : Tender
    {
        
    }

    public abstract class Tender
    {
        /// <summary>
        /// Amount and IsVoid are non-nullable, so every tender element writes them, as 0 and false
        /// when unset.
        /// </summary>
        [XmlElement("Amount")]
        public decimal Amount { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

        [XmlElement("IsVoid")]
        public bool IsVoid { get; set; }
    }
    
}
