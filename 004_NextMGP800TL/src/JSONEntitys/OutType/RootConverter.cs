/*
 * Builds a Rep from a JSON array of small objects, and applies only when the target type is
 * exactly Rep. Each element is matched by key text. The four decimal totals take their value from
 * the last element holding them, while every element containing Pay adds one PayRep to Pays.
 * CanWrite is false, so the serializer does not use this converter when writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace NextMGP800TL.JSONEntitys.OutType
{
    public class RootConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Rep);
        }

        /// <summary>
        /// SkdChk": 12.30789,
        ///"NacChk": 0,
        ///"NacTov": 0,
        ///"SkdTov": 0,
        ///"Pay"
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading as JArray makes input that is not a JSON array throw here.
            var jsonarray = JArray.Load(reader);
            Rep report = new Rep();
            report.Pays = new List<PayRep>();
            foreach (var item in jsonarray)
            {
                // The test is a substring search on the element's whole JSON text, so one element
                // can match several keys; for example, {"SkdChk":1,"NacChk":0} sets both fields.
                if (item.ToString().Contains("SkdChk"))
                {
                    report.SkdChk = item.SelectToken("SkdChk").ToObject<decimal>();
                }
                if (item.ToString().Contains("NacChk"))
                {
                    report.NacChk = item.SelectToken("NacChk").ToObject<decimal>();
                }
                if (item.ToString().Contains("NacTov"))
                {
                    report.NacTov = item.SelectToken("NacTov").ToObject<decimal>();
                }
                if (item.ToString().Contains("SkdTov"))
                {
                    report.SkdTov = item.SelectToken("SkdTov").ToObject<decimal>();
                }
                if (item.ToString().Contains("Pay"))
                {
                   report.Pays.Add(item.SelectToken("Pay").ToObject<PayRep>());
                }
            }
            return report;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
