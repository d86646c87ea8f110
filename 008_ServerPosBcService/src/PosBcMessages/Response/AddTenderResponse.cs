using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("AddTenderResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение AddTenderRequest
    /// </summary>
    public class AddTenderResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public AddTenderResponse()
        {
            // Pre-created; the tender detail elements inside stay null until set.
            AddTenderResult = new AddTenderResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("AddTenderResult", Namespace = "")]
        public AddTenderResponseResult AddTenderResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class AddTenderResponseResult : BaseResponseResult
    {
        /// <summary>
        /// Информация о внесение наличных
        /// </summary>
        [XmlElement("CashInfo")]
        public CashInfo CashInfo
        {
            // Each tender kind has its own element. Only the non-null ones are written, so a reply
            // normally sets just one of them.
            get; set;
        }
        /// <summary>
        /// Информация о внесение по кредитной карте
        /// </summary>
        [XmlElement("CreditInfo")]
        public CreditInfo CreditInfo
        {
            get; set;
        }
        /// <summary>
        /// Информация о внесение по дебетной карте
        /// </summary>
        [XmlElement("DebitInfo")]
        public DebitInfo DebitInfo
        {
            get; set;
        }
        /// <summary>
        /// Информация о других типах внесения
        /// </summary>
        [XmlElement("MiscInfo")]
        public MiscInfo MiscInfo
        {
            get; set;
        }
    }

    /// <summary>
    /// Информация о внесение наличных
    /// </summary>
    public class CashInfo : TenderInfo
    {
        /// <summary>
        /// Сумма сдачи
        /// </summary>
        [XmlElement("Change")]
        public decimal Change
        {
            // Change is always written, 0 when unset.
            get; set;
        }
    }

    /// <summary>
    /// Информация о внесение по кредитной карте
    /// </summary>
    public class CreditInfo : TenderInfo
    {
        /// <summary>
        /// Сумма выплаты наличными
        /// </summary>
        [XmlElement("CashBackAmount")]
        public decimal CashBackAmount
        {
            // Always written, 0 when there is no cash back.
            get; set;
        }
    }

    /// <summary>
    /// Информация о внесение по дебетной карте
    /// </summary>
    public class DebitInfo : TenderInfo
    {
        /// <summary>
        /// Сумма выплаты наличными
        /// </summary>
        [XmlElement("CashBackAmount")]
        public decimal CashBackAmount
        {
            get; set;
        }
    }

    /// <summary>
    /// Информация о других типах внесения
    /// </summary>
    public class MiscInfo : TenderInfo
    {
        /// <summary>
        /// Сумма сдачи
        /// </summary>
        [XmlElement("Change")]
        public decimal Change
        {
            get; set;
        }
    }

    /// <summary>
    /// Информация о типе внесения
    /// </summary>
    public abstract class TenderInfo
    {
        #region Описываемые свойства
        /// <summary>
        /// Описания типа внесения
        /// </summary>
        [XmlElement("Description")]
        public string Description
        {
            get; set;
        }
        /// <summary>
        /// 'true' если сторнируется
        /// </summary>
        [XmlElement("VoidFlag")]
        public bool VoidFlag
        {
            get; set;
        }
        /// <summary>
        /// Сумма внесения
        /// </summary>
        [XmlElement("Amount")]
        public decimal Amount
        {
            get; set;
        }
        /// <summary>
        /// Тип операция
        /// </summary>
        [XmlElement("LineItemType")]
        public string LineItemType
        {
            get; set;
        }
        /// <summary>
        /// Статус внесения
        /// </summary>
        [XmlElement("BalanceDueSatisfied")]
        public bool BalanceDueSatisfied
        {
            // Always written, so "false" appears even when never set.
            get; set;
        }
        #endregion
    }
}
