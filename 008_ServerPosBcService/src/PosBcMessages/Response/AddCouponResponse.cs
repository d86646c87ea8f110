using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// The root is namespace-qualified while the result element is unqualified, matching the other
    /// responses.
    /// </summary>
    [XmlRoot("AddCouponResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение AddCouponRequest
    /// </summary>
    public class AddCouponResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public AddCouponResponse()
        {
            // Pre-created so the result is never null on a freshly built response.
            AddCouponResult = new AddCouponResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("AddCouponResult", Namespace = "")]
        public AddCouponResponseResult AddCouponResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class AddCouponResponseResult : BaseResponseResult
    {
        #region Описываемые свойства
        /// <summary>
        /// Информация о позиции купона
        /// </summary>
        [XmlElement("CouponItem")]
        public CouponItem CouponItem
        {
            // Null unless set; a null coupon produces no CouponItem element.
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Информация о купоне
    /// </summary>
    public class CouponItem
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
            // Always written, as "false" by default.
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
            get; set;
        }
        /// <summary>
        /// номинал
        /// </summary>
        [XmlElement("Value")]
        public decimal Value
        {
            // Always written, 0 when unset.
            get; set;
        }
        #endregion
    }
}
