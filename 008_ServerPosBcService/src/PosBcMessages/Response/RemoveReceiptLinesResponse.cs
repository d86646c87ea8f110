/*
 * Defines the remove-receipt-lines response, a schema-namespace root around one unqualified result
 * element with only the common result fields. The constructor creates the result, so a new
 * response always serializes it.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("RemoveReceiptLinesResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class RemoveReceiptLinesResponse : BaseResponse
    {
        public RemoveReceiptLinesResponse()
        {
            RemoveReceiptLinesResult = new RemoveReceiptLinesResponseResult();
        }

        [XmlElement("RemoveReceiptLinesResult", Namespace = "")]
        public RemoveReceiptLinesResponseResult RemoveReceiptLinesResult { get; set; }

    }

    public class RemoveReceiptLinesResponseResult : BaseResponseResult
    {
        public RemoveReceiptLinesResponseResult()
        {

        }
    }

}
