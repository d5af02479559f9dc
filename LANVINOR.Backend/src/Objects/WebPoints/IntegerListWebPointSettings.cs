/*
 * Maps integer values to a display message and an optional color. The settings token is either an
 * object keyed by integer strings or an array indexed by position. An entry is kept only when it
 * is an object with a "message"; "color" is added when present, otherwise Color stays null. A
 * token of any other shape leaves Values empty.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerListWebPointSettings : WebPointSettings
    {
        #region Private

        private Dictionary<int, ValueSettings> m_values = new Dictionary<int, ValueSettings>();

        #endregion

        #region Public

        public Dictionary<int, ValueSettings> Values { get { return m_values; } }

        public class ValueSettings
        {
            public string Message;
            public string Color;
        }

        #endregion

        #region Internal

        internal IntegerListWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null)
            {
                if (settings is JObject)
                {
                    foreach (KeyValuePair<string, JToken> keypair in settings as JObject)
                    {
                        int key;
                        // Keys must parse as int: {"2":{"message":"Open"}} maps to 2, while "two"
                        // is skipped. If two property names parse to the same number, the first
                        // one read is kept through the ContainsKey check.
                        if (keypair.Key != null && keypair.Key.Length > 0 && keypair.Value != null && keypair.Value is JObject && int.TryParse(keypair.Key, out key))
                        {
                            JObject jObj = keypair.Value as JObject;

                            if (jObj["message"] != null && !m_values.ContainsKey(key))
                            {
                                ValueSettings value = new ValueSettings
                                {
                                    Message = Convert.ToString(((JValue)jObj["message"]).Value)
                                };
                                // Color is optional, so readers of Values must handle a null Color
                                // on entries whose JSON gave only a message.
                                if (jObj["color"] != null)
                                {
                                    value.Color = Convert.ToString(((JValue)jObj["color"]).Value);
                                }
                                m_values.Add(key, value);
                            }
                        }
                    }
                }
                else if (settings is JArray)
                {
                    int index = 0;
                    foreach (JToken token in settings as JArray)
                    {
                        if (token != null && token is JObject)
                        {
                            JObject jObj = token as JObject;

                            if (jObj["message"] != null && !m_values.ContainsKey(index))
                            {
                                ValueSettings value = new ValueSettings
                                {
                                    Message = Convert.ToString(((JValue)jObj["message"]).Value)
                                };
                                if (jObj["color"] != null)
                                {
                                    value.Color = Convert.ToString(((JValue)jObj["color"]).Value);
                                }
                                m_values.Add(index, value);
                            }
                        }

                        // The index is incremented for every element, including skipped ones, so
                        // keys match array positions: [{"message":"a"}, null, {"message":"c"}]
                        // gives keys 0 and 2.
                        index++;
                    }
                }
            }
        }

        #endregion
    }
}
