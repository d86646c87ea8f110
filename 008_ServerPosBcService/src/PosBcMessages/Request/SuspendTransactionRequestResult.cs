/*
 * Suspend body adding an optional VoidTenders flag.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class SuspendTransactionRequestResult : BaseRequestResult
    {
        [XmlElement("VoidTenders")]
        public bool? VoidTenders { get; set; }

        /// <summary>
        /// A null skips the VoidTenders element, while false is written.
        /// </summary>
        public bool ShouldSerializeVoidTenders() => VoidTenders.HasValue;
    }
}
