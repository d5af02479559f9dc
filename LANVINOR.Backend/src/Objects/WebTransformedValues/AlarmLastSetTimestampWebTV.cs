/*
 * Holds the display text of an alarm-last-set-timestamp transformed value, read once from the
 * "value" key of the JSON object that WebTransformedValue.FromJSON passes in along with id, type
 * and color.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebTransformedValues
{
    public class AlarmLastSetTimestampWebTV : WebTransformedValue
    {
        public string Value
        {
            get
            {
                return m_value;
            }
        }
        private string m_value;

        internal AlarmLastSetTimestampWebTV(int id, enWebTransformedValueType type, string color, JObject json) : base(id, type, color)
        {
            if(json != null && json.Count > 0)
            {
                if(json["value"] != null && json["value"] is JValue)
                {
                    m_value = Convert.ToString(((JValue)json["value"]).Value);
                }
            }
        }
    }
}
