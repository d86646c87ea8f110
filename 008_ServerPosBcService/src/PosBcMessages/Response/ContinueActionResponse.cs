using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("ContinueActionResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение ContinueActionRequest
    /// </summary>
    public class ContinueActionResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public ContinueActionResponse()
        {
            // Pre-created so the result element is always emitted.
            ContinueActionResult = new ContinueActionResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("ContinueActionResult", Namespace = "")]
        public ContinueActionResponseResult ContinueActionResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class ContinueActionResponseResult : BaseResponseResult
    {
    }
}
