/*
 * Builds a temperature summary widget from its JSON settings. Each object in the "temperatures"
 * array becomes a TemperatureSettings entry whose value and optional minimum, maximum, average and
 * trend strings are turned into WidgetElement objects by WidgetElement.CreateWidgetElement.
 * Entries keep array order. Parsing happens only in the constructor, after the base class stores
 * type, title and line placement.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralTemperatureSummaryWidget : Widget
    {
        public List<TemperatureSettings> Temperatures
        {
            get
            {
                return m_temperatures;
            }
            internal set
            {
                m_temperatures = value;
            }
        }

        private List<TemperatureSettings> m_temperatures = new List<TemperatureSettings>();

        internal GeneralTemperatureSummaryWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            // A null or empty settings object, or a missing or non-array "temperatures" key,
            // leaves the list empty.
            if (settings != null && settings.Count >= 1)
            {
                if (settings["temperatures"] != null && settings["temperatures"] is JArray)
                {
                    // Non-object array entries are skipped by Children<JObject>, and an object
                    // lacking "name" or "value" is skipped as well.
                    foreach (JObject jobject in (settings["temperatures"] as JArray).Children<JObject>())
                    {
                        if (jobject["name"] != null && jobject["value"] != null)
                        {
                            string name = Convert.ToString(((JValue)jobject["name"]).Value);
                            
                            // Every element string is converted here, before the name check below,
                            // so an entry later dropped for an empty name has still passed through
                            // CreateWidgetElement.
                            WidgetElement value = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jobject["value"]).Value));

                            // An absent optional key leaves its element null; a present key
                            // holding JSON null converts to an empty string before it reaches
                            // CreateWidgetElement.
                            WidgetElement minimum = null;
                            if (jobject["minimum"] != null)
                            {
                                minimum = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jobject["minimum"]).Value));
                            }
                            WidgetElement maximum = null;
                            if (jobject["maximum"] != null)
                            {
                                maximum = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jobject["maximum"]).Value));
                            }
                            WidgetElement average = null;
                            if (jobject["average"] != null)
                            {
                                average = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jobject["average"]).Value));
                            }
                            WidgetElement trend = null;
                            if (jobject["trend"] != null)
                            {
                                trend = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jobject["trend"]).Value));
                            }

                            // An entry is kept only with a non-empty name and a non-null value
                            // element; for example {"name":"","value":"x"} is dropped, while null
                            // optional elements are allowed.
                            if (name != null && name.Length > 0 && value != null)
                            {
                                m_temperatures.Add(new TemperatureSettings
                                {
                                    Name = name,
                                    Value = value,
                                    Minimum = minimum,
                                    Maximum = maximum,
                                    Average = average,
                                    Trend = trend
                                });
                            }
                        }
                    }
                }
            }
        }

        public class TemperatureSettings
        {
            public string Name;

            public WidgetElement Value;
            public WidgetElement Minimum;
            public WidgetElement Maximum;
            public WidgetElement Average;
            public WidgetElement Trend;
        }

    }
}
