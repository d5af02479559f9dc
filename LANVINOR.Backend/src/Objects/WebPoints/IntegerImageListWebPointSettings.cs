/*
 * Turns a settings token into a map from integer value to image URL. The constructor accepts two
 * shapes: an object whose property names are integers, or an array whose element positions become
 * the keys. Entries that are not objects, or that lack "image_url", are skipped. A token of any
 * other shape leaves Values empty.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerImageListWebPointSettings : WebPointSettings
    {
        #region Private

        private Dictionary<int, ValueSettings> m_values = new Dictionary<int, ValueSettings>();

        #endregion

        #region Public

        public Dictionary<int, ValueSettings> Values { get { return m_values; } }

        public class ValueSettings
        {
            public string ImageURL;
        }

        #endregion

        #region Internal

        internal IntegerImageListWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null)
            {
                if (settings is JObject)
                {
                    foreach (KeyValuePair<string, JToken> keypair in settings as JObject)
                    {
                        int key;
                        // int.TryParse filters the keys: {"3":{...}} maps to 3 and "-1" maps to
                        // -1, while "x" or "1.5" are dropped. When two property names parse to the
                        // same number, the first one read wins because of the ContainsKey check
                        // that follows.
                        if (keypair.Key != null && keypair.Key.Length > 0 && keypair.Value != null && keypair.Value is JObject && int.TryParse(keypair.Key, out key))
                        {
                            JObject jObj = keypair.Value as JObject;

                            if (jObj["image_url"] != null && !m_values.ContainsKey(key))
                            {
                                ValueSettings value = new ValueSettings
                                {
                                    ImageURL = Convert.ToString(((JValue)jObj["image_url"]).Value)
                                };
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

                            if (jObj["image_url"] != null && !m_values.ContainsKey(index))
                            {
                                ValueSettings value = new ValueSettings
                                {
                                    ImageURL = Convert.ToString(((JValue)jObj["image_url"]).Value)
                                };
                                m_values.Add(index, value);
                            }
                        }

                        // The index advances for every element, skipped or not. So
                        // [{"image_url":"a"}, 7, {"image_url":"b"}] yields keys 0 and 2, which
                        // keeps each key equal to its array position.
                        index++;
                    }
                }
            }
        }

        #endregion
    }
}
