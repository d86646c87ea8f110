/*
 * Void-last-item body with an optional CleanVoidFlag, whose ShouldSerialize method drops the
 * element while it is null.
 */
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class VoidLastItemRequestResult : BaseRequestResult
    {
        [XmlElement("CleanVoidFlag")]
        public bool? CleanVoidFlag { get; set; }

        public bool ShouldSerializeCleanVoidFlag() => CleanVoidFlag.HasValue;
    }
}
