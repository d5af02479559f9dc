/*
 * Reads a float bar graph's scale (MinValue, MaxValue) and its list of ranges from the settings
 * JSON. Everything is parsed in the constructor. The Ranges list is handed out directly, so a
 * caller that modifies it changes this object's state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class FloatBarGraphWebPointSettings : WebPointSettings
    {
        /// <summary>
        /// One band of the bar; its fields stay 0, 0 and null when the JSON item lacks them.
        /// </summary>
        public class RangeSettings
        {
            public double StartValue = 0;
            public double EndValue = 0;
            public string Gradient = null;
        }

        private double m_minValue = 0;
        public double MinValue
        {
            get
            {
                return m_minValue;
            }
        }

        private double m_maxValue = 0;
        public double MaxValue
        {
            get
            {
                return m_maxValue;
            }
        }

        private List<RangeSettings> m_ranges = new List<RangeSettings>();
        public List<RangeSettings> Ranges
        {
            get
            {
                return m_ranges;
            }
        }


        internal FloatBarGraphWebPointSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings) : base(id, type, writeenabled, units)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 2)
            {
                // Minimum and maximum are read only as a pair; if either key is absent, both stay
                // 0.
                if (settings["min_value"] != null && settings["max_value"] != null)
                {
                    m_minValue = Convert.ToDouble(((JValue)settings["min_value"]).Value);
                    m_maxValue = Convert.ToDouble(((JValue)settings["max_value"]).Value);
                }

                if (settings["ranges"] != null && settings["ranges"] is JArray)
                {
                    JArray array = settings["ranges"] as JArray;
                    // Children<JObject> skips array entries that are not objects. Every object
                    // entry adds one range in array order, even when it holds no usable keys, so
                    // [{"start_value":0,"end_value":50},{}] yields two ranges, the second being
                    // 0..0 with a null gradient.
                    foreach (JObject item in array.Children<JObject>())
                    {
                        RangeSettings range = new RangeSettings();

                        // Start and end are likewise read only together.
                        if (item["start_value"] != null && item["end_value"] != null)
                        {
                            range.StartValue = Convert.ToDouble(((JValue)item["start_value"]).Value);
                            range.EndValue = Convert.ToDouble(((JValue)item["end_value"]).Value);
                        }

                        if (item["gradient"] != null)
                        {
                            range.Gradient = Convert.ToString(((JValue)item["gradient"]).Value);
                        }

                        m_ranges.Add(range);
                    }
                }
            }
        }
    }
}
