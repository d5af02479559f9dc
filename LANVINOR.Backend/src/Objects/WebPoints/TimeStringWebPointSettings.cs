/*
 * Reads how a time point is shown and written: a read format from "read_format" and, from the
 * "write_settings" object, the clock type and which of hours, minutes and seconds are used.
 * Nothing is read unless the token is an object with at least two properties containing both keys,
 * with write_settings itself an object. In that case the flags stay false and TimeType stays
 * TwentyFourHour, the enum's first member.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class TimeStringWebPointSettings : WebPointSettings
    {
        #region Public

        public enum enTimeType
        {
            TwentyFourHour,
            TwelveHour
        }

        #endregion

        #region Private

        private string m_format;
        private enTimeType m_timeType;

        private bool m_useHours;
        private bool m_useMinutes;
        private bool m_useSeconds;

        #endregion

        #region Public

        public enTimeType TimeType { get { return m_timeType; } }

        public bool UseHours { get { return m_useHours; } }

        public bool UseMinutes { get { return m_useMinutes; } }

        public bool UseSeconds { get { return m_useSeconds; } }

        #endregion

        #region Internal

        internal TimeStringWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 2)
            {
                if (settings["read_format"] != null && settings["write_settings"] != null && settings["write_settings"] is JObject)
                {
                    JObject jWrite = settings["write_settings"] as JObject;

                    m_format = Convert.ToString(((JValue)settings["read_format"]).Value);
                    m_timeType = enTimeType.TwentyFourHour;

                    // Any type text containing "12" selects TwelveHour, so "12h" or "12-hour" do.
                    // "24h", a missing key or any other text keep TwentyFourHour.
                    if (jWrite["type"] != null && Convert.ToString(((JValue)jWrite["type"]).Value).Contains("12"))
                    {
                        m_timeType = enTimeType.TwelveHour;
                    }

                    // Each flag is read only when its key exists, so an omitted key leaves it
                    // false. Convert.ToBoolean also accepts the strings "true" and "false" and
                    // numbers.
                    if (jWrite["use_hours"] != null)
                    {
                        m_useHours = Convert.ToBoolean(((JValue)jWrite["use_hours"]).Value);
                    }

                    if (jWrite["use_minutes"] != null)
                    {
                        m_useMinutes = Convert.ToBoolean(((JValue)jWrite["use_minutes"]).Value);
                    }

                    if (jWrite["use_seconds"] != null)
                    {
                        m_useSeconds = Convert.ToBoolean(((JValue)jWrite["use_seconds"]).Value);
                    }
                }
            }
        }

        #endregion
    }
}
