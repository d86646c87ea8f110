/*
 * Models the error payload of a device JSON response and flattens it to one text line. The payload
 * is an "err" array whose entries carry a message, an integer parameter list, a field name and a
 * line. Null members are left out when written.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace NextMGP800TL.JSONEntitys.OutType
{
    /// <summary>
    /// error in kasseresponse (e) json output format
    /// </summary>
    public class Err
    {
        [JsonProperty("e", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }
        [JsonProperty("p", NullValueHandling = NullValueHandling.Ignore)]
        public int?[] Parametr { get; set; }
        [JsonProperty("f", NullValueHandling = NullValueHandling.Ignore)]
        public string ParametrName { get; set; }
        [JsonProperty("line", NullValueHandling = NullValueHandling.Ignore)]
        public int? Line { get; set; }

        public override string ToString()
        {
            string result = "";
            result += Message;
            result += "[";
            if (Parametr != null)
                foreach (var i in Parametr)
                {
                    result += i.ToString() + " ";
                }
            result += "]";
            result += ParametrName;
            if (Line != null) result += Line.ToString();
            return result;
        }
    }

    public class Abs107Error
    {
        [JsonProperty("err", NullValueHandling = NullValueHandling.Ignore)]
        public IList<Err> Err { get; set; }

        /// <summary>
        /// Gives an empty string when "err" was absent from the JSON, since Err is then null.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            // Each entry is followed by one space, so a non-empty result ends with a trailing
            // space.
            foreach (var i in Err ?? new List<Err>())
            {
                result += i.ToString() + " ";
            }
            return result;
        }
    }
}
