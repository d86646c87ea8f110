namespace ServerPosBcService.PosBcMessages.Response
{
    using System.Xml.Serialization;

    /// <summary>
    /// The root is in the POSBCSchema namespace, while AddItemResult below sets Namespace to "" so
    /// it and its children are written unqualified.
    /// </summary>
    [XmlRoot("AddItemResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение AddItemRequest
    /// </summary>
    public class AddItemResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public AddItemResponse()
        {
            // The result is created up front so callers can fill fields without a null check.
            // Deserialization replaces it when the element is present.
            AddItemResult = new AddItemResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("AddItemResult", Namespace = "")]
        public AddItemResponseResult AddItemResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class AddItemResponseResult : BaseResponseResult
    {
        #region Описываемые свойства
        /// <summary>
        /// Информация о позиции в чеке
        /// </summary>
        [XmlElement("LineItem")]
        public LineItem LineItem
        {
            // Left null unless set; XmlSerializer omits null reference elements on output.
            get; set;
        }
        /// <summary>
        /// Информация о купоне
        /// </summary>
        [XmlElement("CouponItem")]
        public CouponItem CouponItem
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Информация о позиции в чеке
    /// </summary>
    public class LineItem
    {
        #region Описываемые свойства
        /// <summary>
        /// Описание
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
            // A non-nullable bool is always written, so "false" appears even when the value was
            // never set.
            get; set;
        }
        /// <summary>
        /// Штрихкод
        /// </summary>
        [XmlElement("ItemIdentifier")]
        public string ItemIdentifier
        {
            get; set;
        }
        /// <summary>
        /// Количество
        /// </summary>
        [XmlElement("Quantity")]
        public decimal Quantity
        {
            // Non-nullable decimals are always written, with 0 when unset.
            get; set;
        }
        /// <summary>
        /// Итоговая сумма позиции
        /// </summary>
        [XmlElement("ExtendedPrice")]
        public decimal ExtendedPrice
        {
            get; set;
        }
        /// <summary>
        /// Вес
        /// </summary>
        [XmlElement("Weight")]
        public decimal Weight
        {
            get; set;
        }
        /// <summary>
        /// Код департамента
        /// </summary>
        [XmlElement("DepartmentNumber")]
        public string DepartmentNumber
        {
            get; set;
        }
        /// <summary>
        /// Возраст
        /// </summary>
        [XmlElement("RestrictedAge")]
        public int RestrictedAge
        {
            // A value of 0 is still written, since int cannot be absent.
            get; set;
        }
        #endregion
    }
}
