/*
 * Holds a plain float point's reading as a nullable double parsed from the JSON "value" field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class FloatWebPoint : WebPoint
    {
        private double? m_value = null;
        public double? Value
        {
            get
            {
                return m_value;
            }
        }

        internal FloatWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            double temp = 0;

            // Going through text and TryParse means a numeric string like "7.25" is accepted, and
            // non-numeric text leaves Value null instead of throwing.
            if (json != null && json.Count > 0 && json["value"] != null && double.TryParse(Convert.ToString(((JValue)json["value"]).Value), out temp))
            {
                m_value = temp;
            }
        }
    }
}
