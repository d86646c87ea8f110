using System.Collections.Generic;
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Does not derive from BaseResponse, so no "schema" prefix is declared and the serializer
    /// picks its own prefix for the root namespace.
    /// </summary>
    [XmlRoot("CallbackResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Документ для сообщения CallbackResponse
    /// </summary>
    public class CallbackResponse
    {
        #region Описываемые свойства

        /// <summary>
        /// Результат на сообщение Callback
        /// </summary>
        [XmlElement("CallbackResult", IsNullable = false, Namespace = "")]
        public CallbackResult CallbackResult
        {
            // IsNullable false means a null result is simply omitted, with no xsi:nil element.
            get; set;
        }

        #endregion
    }

    /// <summary>
    /// Результат на сообщение Callback
    /// </summary>
    public class CallbackResult
    {
        #region Описываемые свойства

        /// <summary>
        /// Идентификатор
        /// </summary>
        [XmlElement("ID")]
        public int Id
        {
            get; set;
        }

        /// <summary>
        /// Тип запроса
        /// </summary>
        [XmlElement("RequestType")]
        public string RequestType
        {
            get; set;
        }

        /// <summary>
        /// действие отменено пользователем
        /// </summary>
        [XmlElement("Cancel")]
        public bool Cancel
        {
            get; set;
        }

        /// <summary>
        /// данные сообщения на Callback
        /// </summary>
        [XmlElement("CallbackData")]
        public List<CallbackData> CallbackDatas
        {
            // Each item becomes a CallbackData element directly under CallbackResult, with no
            // wrapper element. When none are present after deserialization, the list is empty or
            // null.
            get; set;
        }

        #endregion
    }

    /// <summary>
    /// данные сообщения на Callback
    /// </summary>
    public class CallbackData
    {
        #region Описываемые свойства

        /// <summary>
        /// Идентификатор поля
        /// </summary>
        [XmlElement("FieldID")]
        public int FieldId
        {
            get; set;
        }

        /// <summary>
        /// Значение поля
        /// </summary>
        [XmlElement("FieldData")]
        public string FieldData
        {
            get; set;
        }

        #endregion
    }
}
