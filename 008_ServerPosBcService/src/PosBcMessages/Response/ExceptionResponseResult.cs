using System;
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Информация об ошибке во время выполнения запроса.
    /// </summary>
    public class ExceptionResponseResult : BaseResponse
    {
        #region Описываемые свойства
        /// <summary>
        /// Текст требуемого сообщения
        /// </summary>
        [XmlElement("Message")]
        public String Message
        {
            get; set;
        }
        /// <summary>
        /// Код ошибки
        /// </summary>
        [XmlElement("ErrorCode")]
        public String ErrorCode
        {
            // Kept as a string, so codes are passed through as written, leading zeros included.
            get; set;
        }
        #endregion
    }
}
