/*
 * Reads a boolean point's on/off labels and colors from its settings JSON into private fields, of
 * which only the two write messages are exposed as properties. Parsing happens once in the
 * constructor, and every field left unset stays null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class BooleanWebPointSettings : WebPointSettings
    {
        private string m_readOnMessage = null;
        private string m_readOffMessage = null;
        private string m_readOnColor = null;
        private string m_readOffColor = null;       
        private string m_writeOnMessage = null;
        private string m_writeOffMessage = null;
        private string m_writeOnColor = null;
        private string m_writeOffColor = null;

        public string WriteOnMessage
        {
            get
            {
                return m_writeOnMessage;
            }
        }


        public string WriteOffMessage
        {
            get
            {
                return m_writeOffMessage;
            }
        }


        /// <summary>
        /// Settings must be a JObject with at least two keys, including read_on_message and
        /// read_off_message; otherwise the whole block is skipped, so write_* keys are ignored even
        /// when present.
        /// </summary>
        internal BooleanWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 2 && settings["read_on_message"] != null && settings["read_off_message"] != null)
            {
                // A JSON null under a key still passes the != null test, because the JObject
                // indexer returns a Null-typed JValue rather than C# null; only a missing key
                // fails it.
                m_readOnMessage = Convert.ToString(((JValue)settings["read_on_message"]).Value);
                m_readOffMessage = Convert.ToString(((JValue)settings["read_off_message"]).Value);

                // The colors and write messages are each optional and read independently, so
                // settings holding only the two read messages give null for all six.
                if (settings["read_on_color"] != null)
                {
                    m_readOnColor = Convert.ToString(((JValue)settings["read_on_color"]).Value);
                }

                if (settings["read_off_color"] != null)
                {
                    m_readOffColor = Convert.ToString(((JValue)settings["read_off_color"]).Value);
                }

                if (settings["write_on_message"] != null)
                {
                    m_writeOnMessage = Convert.ToString(((JValue)settings["write_on_message"]).Value);
                }

                if (settings["write_off_message"] != null)
                {
                    m_writeOffMessage = Convert.ToString(((JValue)settings["write_off_message"]).Value);
                }

                if (settings["write_on_color"] != null)
                {
                    m_writeOnColor = Convert.ToString(((JValue)settings["write_on_color"]).Value);
                }

                if (settings["write_off_color"] != null)
                {
                    m_writeOffColor = Convert.ToString(((JValue)settings["write_off_color"]).Value);
                }
            }
        }
    }
}
