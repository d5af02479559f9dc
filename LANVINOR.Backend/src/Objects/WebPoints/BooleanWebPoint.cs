/*
 * Wraps one point's reading: the constructor copies the JSON "value" scalar as text into Value,
 * which stays null when the object is null, empty or lacks that key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class BooleanWebPoint : WebPoint
    {
        private string m_value = null;
        public string Value
        {
            get
            {
                return m_value;
            }
        }


        internal BooleanWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            if (json != null && json.Count > 0 && json["value"] != null)
            {                
                // A nested object or array under "value" makes the JValue cast throw
                // InvalidCastException.
                m_value = Convert.ToString(((JValue)json["value"]).Value);                
            }
        }
    }
}
