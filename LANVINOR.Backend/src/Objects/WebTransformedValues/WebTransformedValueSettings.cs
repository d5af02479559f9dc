/*
 * Builds typed settings for a transformed value from a JSON object with "id", "type" and
 * "settings" keys. FromJSON checks these keys and maps the type string to an enum with the same
 * exact-match table that WebTransformedValue uses. It then passes only the "settings" token to
 * CreateWebTransformedValueFromSettings, which chooses the subclass that parses it. The class is
 * abstract, so every instance is one of those subclasses.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebTransformedValues
{
    public abstract class WebTransformedValueSettings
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

        protected WebTransformedValueSettings(int id, enWebTransformedValueType type)
        {
            m_id = id;
            m_type = type;
        }

        public static WebTransformedValueSettings FromJSON(JObject json)
        {
            // All three keys must be present; a "settings" key holding JSON null still passes, and
            // the subclass then finds no object and keeps its defaults.
            if (json != null && json.Count >= 2 && json["id"] != null && json["type"] != null && json["settings"] != null)
            {
                // Convert.ToInt32 turns a string "12" into 12 and throws FormatException on
                // non-numeric text, which ends parsing with that exception.
                int id = Convert.ToInt32(((JValue)json["id"]).Value);
                enWebTransformedValueType type = GetWebTransformedValueTypeFromTypeString(Convert.ToString(((JValue)json["type"]).Value));
                JToken settings = json["settings"];

                // Ids of zero or below and Unknown types yield null rather than an exception.
                if (id > 0 && type != enWebTransformedValueType.Unknown && settings != null)
                {
                    return CreateWebTransformedValueFromSettings(id, type, settings);
                }
            }

            return null;
        }

        internal static enWebTransformedValueType GetWebTransformedValueTypeFromTypeString(string type)
        {
            // A null or empty string, or any text that does not match a case exactly, gives
            // Unknown.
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

        internal static WebTransformedValueSettings CreateWebTransformedValueFromSettings(int id, enWebTransformedValueType type, JToken settings)
        {
            // AlarmLastSetTimestamp is the one type with a settings class; the other four known
            // types and any other value return null.
            switch (type)
            {
                case enWebTransformedValueType.AlarmLastSetTimestamp:
                    return new AlarmLastSetTimestampWebTVSettings(id, type, settings);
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
