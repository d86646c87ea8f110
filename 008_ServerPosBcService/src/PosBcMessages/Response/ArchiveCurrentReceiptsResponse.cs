using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Response
{
    /// <summary>
    /// Root in POSBCSchema; the result element below is unqualified.
    /// </summary>
    [XmlRoot("ArchiveCurrentReceiptsResponse", Namespace = "http://bc.si.retail.ibm.com/POSBCSchema")]
    /// <summary>
    /// Догументы ответа на сообщение ArchiveCurrentReceiptsRequest
    /// </summary>
    public class ArchiveCurrentReceiptsResponse : BaseResponse
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public ArchiveCurrentReceiptsResponse()
        {
            // Pre-created so the result element is always emitted.
            ArchiveCurrentReceiptsResult = new ArchiveCurrentReceiptsResponseResult();
        }

        #region Описываемые свойства
        /// <summary>
        /// Результат обработки запроса
        /// </summary>
        [XmlElement("ArchiveCurrentReceiptsResult", Namespace = "")]
        public ArchiveCurrentReceiptsResponseResult ArchiveCurrentReceiptsResult
        {
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Результат обработки запроса
    /// </summary>
    public class ArchiveCurrentReceiptsResponseResult : BaseResponseResult
    {
    }
}
