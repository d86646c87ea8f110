using System;
using System.Collections.Generic;

namespace QuaneRen.MP2003.CashDesk.Discount.DiscParser.ConditionNode
{
    public class LoyExtInfo
    {
        private string _value;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="value">Значение элемента.</param>
        public LoyExtInfo(string value)
        {
            // Goes through the property, so ChildValues is parsed from the value at once.
            Value = value;
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                ChildValues = new List<string>();
                // Only the outer whitespace is trimmed and empty pieces are dropped, e.g. " a::b "
                // gives ["a", "b"]. A null value throws here.
                ChildValues.AddRange(_value.Trim().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        /// <summary>
        /// Список значений атрибутов условия ext_info
        /// </summary>
        public List<string> ChildValues
        {
            get;
            private set;
        }
    }
}
