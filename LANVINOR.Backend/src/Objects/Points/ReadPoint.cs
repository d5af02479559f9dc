/*
 * Turns a JSON object into an immutable reading of one point: its ID, timestamp, declared value
 * type and value. FromJSON reads the type first and then hands the raw value and that type to
 * PointUtils, so the stored Value depends on the conversion PointUtils chooses.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.Points
{
    public class ReadPoint
    {
        private int m_id;
        public int ID
        {
            get
            {
                return m_id;
            }
            private set
            {
                m_id = value;
            }
        }

        private DateTime m_timestamp;
        public DateTime Timestamp
        {
            get
            {
                return m_timestamp;
            }
            private set
            {
                m_timestamp = value;
            }
        }

        private object m_value;
        public object Value
        {
            get
            {
                return m_value;
            }
            private set
            {
                m_value = value;
            }
        }

        private enPointValueType m_valueType;
        public enPointValueType ValueType
        {
            get
            {
                return m_valueType;
            }
            private set
            {
                m_valueType = value;
            }
        }

        public static ReadPoint FromJSON(JObject json)
        {
            // Only "id" is tested; "timestamp", "value_type" and "value" must also be present, or
            // reading .Value on the missing token throws.
            if (json != null && json.Count > 0 && json["id"] != null)
            {
                ReadPoint point = new ReadPoint
                {
                    ID = Convert.ToInt32(((JValue)json["id"]).Value),
                    Timestamp = Convert.ToDateTime(((JValue)json["timestamp"]).Value),
                    ValueType = PointUtils.GetPointValueTypeFromString(Convert.ToString(((JValue)json["value_type"]).Value))
                };

                // Runs after the initializer because it needs point.ValueType already set.
                point.Value = PointUtils.GetPointValueByValueType(((JValue)json["value"]).Value, point.ValueType);

                return point;
            }

            return null;
        }
    }  
}
