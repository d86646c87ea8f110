using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("AddCustomerResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение AddCustomerRequest
    /// </summary>
    public class AddCustomerResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public AddCustomerResponse()
        {
            // Pre-created so the result element is present even when nothing else is set.
            AddCustomerResult = new AddCustomerResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("AddCustomerResult", Namespace = "")]
        public AddCustomerResponseResult AddCustomerResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class AddCustomerResponseResult : BaseResponseResult
    {
        #region Описываемые свойства
        /// <summary>
        /// Информация о клиенте
        /// </summary>
        [XmlElement("CustomerInfo")]
        public CustomerInfo CustomerInfo
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Информация о клиенте
    /// </summary>
    public class CustomerInfo
    {
        #region Описываемые свойства
        /// <summary>
        /// ID клиента
        /// </summary>
        [XmlElement("CustomerID")]
        public int? CustomerId
        {
            // Nullable, so no CustomerID element is written when there is no id, instead of
            // writing 0.
            get; set;
        }
        /// <summary>
        /// Имя клиента
        /// </summary>
        [XmlElement("Name")]
        public string Name
        {
            get; set;
        }
        #endregion
    }
}
