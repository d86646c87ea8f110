using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("GetTotalsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение GetTotalsRequest
    /// </summary>
    public class GetTotalsResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public GetTotalsResponse()
        {
            // Pre-created, but TransactionTotals inside stays null until set.
            GetTotalsResult = new GetTotalsResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("GetTotalsResult", Namespace = "")]
        public GetTotalsResponseResult GetTotalsResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class GetTotalsResponseResult : BaseResponseResult
    {
        /// <summary>
        /// Информация об итогах по транзакции
        /// </summary>
        [XmlElement("TransactionTotals")]
        public TransactionTotals TransactionTotals
        {
            // Null unless set, and then no TransactionTotals element is written.
            get; set;
        }
    }
}
