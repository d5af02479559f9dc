/*
 * Turns one JSON object into a typed transformed value. FromJSON checks id and type, maps the type
 * string to an enum, reads an optional color and hands the whole object to
 * CreateWebTransformedValue, which picks the subclass that parses the remaining keys. The
 * constructor is protected, so instances come only from subclasses built through that factory, and
 * their values are read-only after construction.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebTransformedValues
{
    public class WebTransformedValue
    {
        public int ID
        {
            get
            {
                return m_id;
            }
        }
        private int m_id;

        public enWebTransformedValueType Type
        {
            get
            {
                return m_type;
            }
        }
        private enWebTransformedValueType m_type;

        public string Color
        {
            get
            {
                return m_color;
            }
        }
        /// <summary>
        /// True only for a non-empty color; a "color" key holding JSON null converts to an empty
        /// string and so counts as no color.
        /// </summary>
        public bool HasColor
        {
            get
            {
                if (m_color != null && m_color.Length > 0)
                    return true;
                else
                    return false;
            }
        }
        private string m_color;

        protected WebTransformedValue(int id, enWebTransformedValueType type, string color)
        {
            m_id = id;
            m_type = type;
            m_color = color;
        }

        public static WebTransformedValue FromJSON(JObject json)
        {
            // Count >= 2 is met by any object holding both required keys; an "id" of "7" converts
            // to 7, and a non-numeric string throws FormatException.
            if(json != null && json.Count >= 2 && json["id"] != null && json["type"] != null)
            {
                int id = Convert.ToInt32(((JValue)json["id"]).Value);
                enWebTransformedValueType type = GetWebTransformedValueTypeFromTypeString(Convert.ToString(((JValue)json["type"]).Value));

                // An id of zero or below, including a JSON null that converts to 0, or an
                // unrecognised type string makes the method return null.
                if(id > 0 && type != enWebTransformedValueType.Unknown)
                {
                    string color = null;
                    if(json["color"] != null)
                    {
                        color = Convert.ToString(((JValue)json["color"]).Value);
                    }

                    // The full object, not only part of it, goes to the subclass, which reads its
                    // own keys such as "value".
                    return CreateWebTransformedValue(id, type, color, json);
                }
            }
            
            return null;
        }

        internal static enWebTransformedValueType GetWebTransformedValueTypeFromTypeString(string type)
        {
            // Matching is exact and case-sensitive, so "Alarm_Last_Set_Timestamp" falls through to
            // Unknown just like null or empty input.
            if (type != null && type.Length > 0)
            {
                switch (type)
                {
                    case "alarm_last_set_timestamp":
                        return enWebTransformedValueType.AlarmLastSetTimestamp;
                    case "rtu_connection_state":
                        return enWebTransformedValueType.RTUConnectionState;
                    case "daily_point_total_from_difference":
                        return enWebTransformedValueType.DailyPointTotalFromDifference;
                    case "weekly_point_total_from_difference":
                        return enWebTransformedValueType.WeeklyPointTotalFromDifference;
                    case "daily_point_total_evapotranspiration":
                        return enWebTransformedValueType.DailyPointTotalEvapotranspiration;
                    default:
                        break;
                }
            }
            return enWebTransformedValueType.Unknown;
        }

        internal static WebTransformedValue CreateWebTransformedValue(int id, enWebTransformedValueType type, string color, JObject json)
        {
            // Only AlarmLastSetTimestamp produces an object; the four other known types and any
            // other value return null, so callers of FromJSON receive null for those types as
            // well.
            switch (type)
            {
                case enWebTransformedValueType.AlarmLastSetTimestamp:
                    return new AlarmLastSetTimestampWebTV(id, type, color, json);
                case enWebTransformedValueType.RTUConnectionState:
                    return null;
                case enWebTransformedValueType.DailyPointTotalFromDifference:
                    return null;
                case enWebTransformedValueType.WeeklyPointTotalFromDifference:
                    return null;
                case enWebTransformedValueType.DailyPointTotalEvapotranspiration:
                    return null;
                default:
                    return null;
            }
        }

    }
}
