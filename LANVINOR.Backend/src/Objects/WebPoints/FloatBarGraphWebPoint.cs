/*
 * Holds a bar-graph point's reading as a nullable double parsed from the JSON "value" field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class FloatBarGraphWebPoint : WebPoint
    {
        private double? m_value = null;
        public double? Value
        {
            get
            {
                return m_value;
            }
        }


        internal FloatBarGraphWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            double temp = 0;

            // The scalar is passed through text and double.TryParse, so a numeric string such as
            // "12.5" is accepted, while unparseable text leaves Value null instead of throwing.
            if (json != null && json.Count > 0 && json["value"] != null && double.TryParse(Convert.ToString(((JValue)json["value"]).Value), out temp))
            {
                m_value = temp;
            }
        }
    }
}
