/*
 * Reads the timestamp format string of an alarm-last-set-timestamp transformed value from the
 * "timestamp_format" key of its settings token. A null, non-object or empty token, or a missing
 * key, leaves Format null.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebTransformedValues
{
    public class AlarmLastSetTimestampWebTVSettings : WebTransformedValueSettings
    {
        public string Format
        {
            get
            {
                return m_format;
            }
        }
        private string m_format;

        internal AlarmLastSetTimestampWebTVSettings(int id, enWebTransformedValueType type, JToken settings) : base(id, type)
        {
            if(settings != null && settings is JObject && (settings as JObject).Count >= 1)
            {
                if(settings["timestamp_format"] != null)
                {
                    m_format = Convert.ToString(((JValue)settings["timestamp_format"]).Value);
                }
            }
        }
    }
}
