using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("AddCustomerBirthdateResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение AddCustomerBirthdateRequest
    /// </summary>
    public class AddCustomerBirthdateResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public AddCustomerBirthdateResponse()
        {
            // Pre-created so serialization always emits the result element, carrying RequestID at
            // least.
            AddCustomerBirthdateResult = new AddCustomerBirthdateResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("AddCustomerBirthdateResult", Namespace = "")]
        public AddCustomerBirthdateResponseResult AddCustomerBirthdateResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class AddCustomerBirthdateResponseResult : BaseResponseResult
    {
    }
}
