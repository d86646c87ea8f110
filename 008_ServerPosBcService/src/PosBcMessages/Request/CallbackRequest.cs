/*
 * Describes a prompt to show, its authority level and the input fields it asks for; Title, Prompt,
 * PromptKey and CallbackHeaderExtension are nullable elements, so a null value is still written,
 * marked as nil, rather than dropped.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class CallbackRequest : BaseRequestResult
    {
        public CallbackRequest()
        {
            // Starts empty, so DataFieldList is written as an empty element until fields are
            // added.
            DataFields = new List<DataField>();
        }

        [XmlElement("ID")]
        public int Id { get; set; }

        [XmlElement("RequestType")]
        public string RequestType { get; set; }

        [XmlElement("Title", IsNullable = true)]
        public string Title { get; set; }

        [XmlElement("Prompt", IsNullable = true)]
        public string Prompt { get; set; }

        [XmlElement("PromptKey", IsNullable = true)]
        public string PromptKey { get; set; }

        /// <summary>
        /// CanCancel is a bool, so it is always written, false when unset.
        /// </summary>
        [XmlElement("CanCancel")]
        public bool CanCancel { get; set; }

        [XmlElement("AuthorityLevel")]
        public string AuthorityLevel { get; set; }

        public void SetAuthorityLevel(AuthorityLevelType authorityLevel)
        {
            // Maps to the upper-case level word, e.g. Manager gives "MANAGER"; a value outside the
            // three leaves AuthorityLevel unchanged.
            switch (authorityLevel)
            {
                case AuthorityLevelType.Customer:
                    {
                        AuthorityLevel = "CUSTOMER";
                        break;
                    }
                case AuthorityLevelType.Manager:
                    {
                        AuthorityLevel = "MANAGER";
                        break;
                    }
                case AuthorityLevelType.Operator:
                    {
                        AuthorityLevel = "OPERATOR";
                        break;
                    }
            }
        }

        [XmlElement("CallbackHeaderExtension", IsNullable = true)]
        public string CallbackHeaderExtension { get; set; }

        [XmlArray("DataFieldList")]
        [XmlArrayItem("DataField")]
        public List<DataField> DataFields { get; set; }
    }
}
