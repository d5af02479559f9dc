/*
 * Reads four flags that say which timer parts are in use: hours, minutes, seconds and
 * milliseconds. The settings must be a non-empty object. Each flag is read only when its key is
 * present and otherwise stays false, so an empty object or a non-object token enables no part.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerTimerWebPointSettings : WebPointSettings
    {
        #region Private

        private bool m_useHours;
        private bool m_useMinutes;
        private bool m_useSeconds;
        private bool m_useMilliseconds;

        #endregion

        #region Public

        public bool UseHours { get { return m_useHours; } }

        public bool UseMinutes { get { return m_useMinutes; } }

        public bool UseSeconds { get { return m_useSeconds; } }

        public bool UseMilliseconds { get { return m_useMilliseconds; } }

        #endregion

        #region Internal

        internal IntegerTimerWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 1)
            {
                if (settings["use_hours"] != null)
                {
                    // Convert.ToBoolean accepts JSON booleans, the strings "true" and "false" in
                    // any case, and numbers, where nonzero gives true. Other text such as "yes"
                    // throws FormatException.
                    m_useHours = Convert.ToBoolean(((JValue)settings["use_hours"]).Value);
                }
                if (settings["use_minutes"] != null)
                {
                    m_useMinutes = Convert.ToBoolean(((JValue)settings["use_minutes"]).Value);
                }
                if (settings["use_seconds"] != null)
                {
                    m_useSeconds = Convert.ToBoolean(((JValue)settings["use_seconds"]).Value);
                }
                if (settings["use_milliseconds"] != null)
                {
                    m_useMilliseconds = Convert.ToBoolean(((JValue)settings["use_milliseconds"]).Value);
                }
            }
        }

        #endregion
    }
}
