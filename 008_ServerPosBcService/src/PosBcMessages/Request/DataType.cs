using System.Linq;

namespace ServerPosBcService.PosBcMessages.Request
{
    // Used to determine how the data returned from the POS when displaying a customer prompt
    // should be interpreted.  For example, a this type of string could be returned in response to a customer prompt
    // "mm/dd/yy".
    public enum DataType
    { 
        /// <summary>
        /// Numeric is zero, so a prompt left without a type is read as numeric.
        /// </summary>
        Numeric,
        Choice,
        Date,
        Currency,
        Alpha,
        AlphaNumeric
    };

}
