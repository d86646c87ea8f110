using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("CancelActionResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение CancelActionRequest
    /// </summary>
    public class CancelActionResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public CancelActionResponse()
        {
            // Pre-created so the result element is always emitted.
            CancelActionResult = new CancelActionResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("CancelActionResult", Namespace = "")]
        public CancelActionResponseResult CancelActionResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class CancelActionResponseResult : BaseResponseResult
    {
    }
}
