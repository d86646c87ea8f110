using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("AddReceiptLinesResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение AddReceiptLinesRequest
    /// </summary>
    public class AddReceiptLinesResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public AddReceiptLinesResponse()
        {
            // Pre-created so the result element is always emitted.
            AddReceiptLinesResult = new AddReceiptLinesResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("AddReceiptLinesResult", Namespace = "")]
        public AddReceiptLinesResponseResult AddReceiptLinesResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class AddReceiptLinesResponseResult : BaseResponseResult
    {
    }
}
