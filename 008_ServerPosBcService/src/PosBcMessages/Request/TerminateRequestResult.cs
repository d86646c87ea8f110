/*
 * Terminate body with two optional flags, VoidTransaction and DestroySession, each written only
 * when it holds a value.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class TerminateRequestResult : BaseRequestResult
    {
        [XmlElement("VoidTransaction")]
        public bool? VoidTransaction { get; set; }

        /// <summary>
        /// Checked by XmlSerializer before writing; a null omits the element.
        /// </summary>
        public bool ShouldSerializeVoidTransaction() => VoidTransaction.HasValue;

        [XmlElement("DestroySession")]
        public bool? DestroySession { get; set; }

        public bool ShouldSerializeDestroySession() => DestroySession.HasValue;
    }
}
