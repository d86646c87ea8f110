/*
 * Describes one input field of a callback prompt and, for choice fields, the options offered;
 * UserSelections is written as repeated UserSelection elements directly inside the field, with no
 * wrapper element, and each option's DefaultSelection is an attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ServerPosBcService.PosBcMessages.Request
{
    public class DataField
    {
        public DataField()
        {
            // Starts empty so options can be added; an empty list writes no UserSelection
            // elements.
            UserSelections = new List<UserSelection>();
        }

        [XmlElement("FieldID")]
        public int FieldId { get; set; }

        /// <summary>
        /// Required and Secure are bools, so both are always written, false when unset.
        /// </summary>
        [XmlElement("Required")]
        public bool Required { get; set; }

        [XmlElement("DataType")]
        public string DataType { get; set; }

        public void SetDataType(DataType dataType)
        {
            switch (dataType)
            {
                // The enum is reached through the Request namespace because the string property
                // DataType hides the enum type name inside this class; an unmapped value leaves
                // DataType unchanged.
                case Request.DataType.Alpha:
                    {
                        this.DataType = "ALPHA";
                        break;
                    }
                case Request.DataType.AlphaNumeric:
                    {
                        this.DataType = "ALPHANUMERIC";
                        break;
                    }
                case Request.DataType.Choice:
                    {
                        this.DataType = "CHOICE";
                        break;
                    }
                case Request.DataType.Currency:
                    {
                        this.DataType = "CURRENCY";
                        break;
                    }
                case Request.DataType.Date:
                    {
                        this.DataType = "DATE";
                        break;
                    }
                case Request.DataType.Numeric:
                    {
                        this.DataType = "NUMERIC";
                        break;
                    }
            }
        }

        [XmlElement("DefaultValue")]
        public string DefaultValue { get; set; }

        [XmlElement("Secure")]
        public bool Secure { get; set; }

        [XmlElement("Label")]
        public string Label { get; set; }

        [XmlElement("LabelKey")]
        public string LabelKey { get; set; }

        [XmlElement("UserSelection")]
        public List<UserSelection> UserSelections { get; set; }
    }

    public class UserSelection
    {
        /// <summary>
        /// Written as an attribute on the UserSelection element, e.g. DefaultSelection="true".
        /// </summary>
        [XmlAttribute("DefaultSelection")]
        public bool DefaultSelection { get; set; }

        [XmlElement("SelectionDescription")]
        public string SelectionDescription { get; set; }

        [XmlElement("SelectionKey")]
        public string SelectionKey { get; set; }
    }
}
