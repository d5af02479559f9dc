/*
 * Reads the integer a button writes and the HTML content shown for it from the settings JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerButtonWebPointSettings : WebPointSettings
    {
        private int m_writeValue = 0;
        public int WriteValue
        {
            get
            {
                return m_writeValue;
            }
        }


        private string m_htmlContent = null;
        public string HTMLContent
        {
            get
            {
                return m_htmlContent;
            }
        }


        internal IntegerButtonWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            // Both "write_value" and "html" must be present; if either is missing, WriteValue
            // stays 0 and HTMLContent stays null. A fractional write_value is rounded to the
            // nearest even integer.
            if (settings != null && settings is JObject && (settings as JObject).Count >= 2 && settings["write_value"] != null && settings["html"] != null)
            {
                m_writeValue = Convert.ToInt32(((JValue)settings["write_value"]).Value);
                m_htmlContent = Convert.ToString(((JValue)settings["html"]).Value);
            }
        }
    }
}
