using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Базовый класс документа ответа на запрос.
    /// </summary>
    public abstract class BaseResponse
    {
        private XmlSerializerNamespaces _xmlns;

        /// <summary>
        /// Пространство имен
        /// </summary>
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces Xmlns
        {
            // The prefix "schema" is created lazily on first read, so output uses "schema:" and
            // ParseMessage's "</schema:...>" checks can match it.
            get
            {
                if (_xmlns == null)
                {
                    _xmlns = new XmlSerializerNamespaces();
                    _xmlns.Add("schema", "http://bc.si.retail.ibm.com/POSBCSchema");
                }
                return _xmlns;
            }
            set
            {
                // Setting null makes the next read recreate the default "schema" prefix.
                _xmlns = value;
            }
        }
    }

    /// <summary>
    /// Базовый результат на запрос.
    /// </summary>
    public abstract class BaseResponseResult
    {
        #region Описываемые свойства
        /// <summary>
        /// ИД запроса.
        /// </summary>
        [XmlElement("RequestID")]
        public int RequestId
        {
            // Non-nullable, so RequestID is always written, 0 when unset.
            get; set;
        }

        /// <summary>
        /// Ошибка во время обработки запроса.
        /// </summary>
        [XmlElement("ExceptionResult")]
        public ExceptionResponseResult ExceptionResult
        {
            // Null on success, and then no ExceptionResult element is written.
            get; set;
        }

        #endregion
    }
}
