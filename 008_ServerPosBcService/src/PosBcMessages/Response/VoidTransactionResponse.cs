/*
 * Defines the void-transaction response, whose result adds a list of voided tenders to the common
 * result fields. Unlike the suspend result, this one does not create the list in a constructor, so
 * the list is left out of the XML while null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    [XmlRootAttribute("VoidTransactionResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    public class VoidTransactionResponse : BaseResponse
    {
        public VoidTransactionResponse()
        {
            VoidTransactionResult = new VoidTransactionResponseResult();
        }

        [XmlElement("VoidTransactionResult", Namespace = "")]
        public VoidTransactionResponseResult VoidTransactionResult { get; set; }

    }

    public class VoidTransactionResponseResult : BaseResponseResult
    {
        [XmlElement("VoidTenderResponseList")]
        public VoidTenderResponseList VoidTenderResponseList { get; set; }
    }

}
