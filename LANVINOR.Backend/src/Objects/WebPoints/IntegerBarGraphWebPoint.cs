/*
 * Holds an integer bar-graph reading parsed from the JSON "value" field into a nullable int.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerBarGraphWebPoint : WebPoint
    {
        private int? m_value = null;
        public int? Value
        {
            get
            {
                return m_value;
            }
        }

        internal IntegerBarGraphWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            int temp = 0;

            // Parsing goes through text, so a fractional reading fails: 3.7 becomes "3.7",
            // int.TryParse rejects it, and Value stays null.
            if (json != null && json.Count > 0 && json["value"] != null && int.TryParse(Convert.ToString(((JValue)json["value"]).Value), out temp))
            {
                m_value = temp;
            }
        }
    }
}
