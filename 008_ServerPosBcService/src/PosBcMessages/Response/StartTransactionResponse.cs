/*
 * Defines the start-transaction response around a result with only the common fields, created in
 * the constructor. Its result property carries no XmlElement attribute, so the element takes the
 * property name.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("StartTransactionResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class StartTransactionResponse : BaseResponse
    {
        public StartTransactionResponse()
        {
            StartTransactionResult = new StartTransactionResponseResult();
        }

        public StartTransactionResponseResult StartTransactionResult { get; set; }

    }

    public class StartTransactionResponseResult : BaseResponseResult
    {
        public StartTransactionResponseResult()
        {

        }
    }

}
