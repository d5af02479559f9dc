/*
 * Reads a date point's read format and the flags that say which date parts (days, months, years)
 * are written. Nothing is read unless the settings object has both "read_format" and a
 * "write_settings" object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class DateStringWebPointSettings : WebPointSettings
    {
        private string m_format = null;
        private bool m_useDays = false;
        private bool m_useMonths = false;
        private bool m_useYears = false;

        public bool UseDays
        {
            get
            {
                return m_useDays;
            }
        }
        public bool UseMonths
        {
            get
            {
                return m_useMonths;
            }
        }
        public bool UseYears
        {
            get
            {
                return m_useYears;
            }
        }

        internal DateStringWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 2)
            {
                // Both keys must be present together; with either missing, the format stays null
                // and all three Use flags stay false.
                if (settings["read_format"] != null && settings["write_settings"] != null && settings["write_settings"] is JObject)
                {
                    JObject write = settings["write_settings"] as JObject;

                    m_format = Convert.ToString(((JValue)settings["read_format"]).Value);

                    // Each flag is optional and defaults to false. Convert.ToBoolean accepts JSON
                    // booleans, numbers (0 is false, any other number true) and the strings "true"
                    // or "false", and throws FormatException for other text.
                    if (write["use_days"] != null)
                    {
                        m_useDays = Convert.ToBoolean(((JValue)write["use_days"]).Value);
                    }

                    if (write["use_months"] != null)
                    {
                        m_useMonths = Convert.ToBoolean(((JValue)write["use_months"]).Value);
                    }

                    if (write["use_years"] != null)
                    {
                        m_useYears = Convert.ToBoolean(((JValue)write["use_years"]).Value);
                    }
                }
            }
        }
    }
}
