/*
 * Builds a list widget from the "values" array of its JSON settings, one ValueSettings per object
 * entry in array order. Each entry pairs a name with a WidgetElement value, an optional bar graph
 * element and an optional graph id. Entries that lack a name or value key, have an empty name or
 * have a null value element are dropped.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralValuesListWidget : Widget
    {
        public List<ValueSettings> Values
        {
            get
            {
                return m_values;
            }
            internal set
            {
                m_values = value;
            }
        }

        /// <summary>
        /// Starts empty, so a widget whose settings hold no usable values still exposes an empty
        /// list rather than null, unless the internal setter replaces it.
        /// </summary>
        private List<ValueSettings> m_values = new List<ValueSettings>();

        internal GeneralValuesListWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if (settings != null && settings.Count >= 1)
            {
                if (settings["values"] != null && settings["values"] is JArray)
                {
                    foreach (JObject jobject in (settings["values"] as JArray).Children<JObject>())
                    {
                        if (jobject["name"] != null && jobject["value"] != null)
                        {
                            string name = Convert.ToString(((JValue)jobject["name"]).Value);

                            WidgetElement value = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jobject["value"]).Value));

                            WidgetElement bargraph = null;
                            // Nullable so that an absent "graph_id" stays distinguishable from an
                            // id of 0.
                            int? graphid = null;

                            if (jobject["bar_graph"] != null)
                            {
                                bargraph = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jobject["bar_graph"]).Value));
                            }
                            // A present key holding JSON null converts to 0, not null; a numeric
                            // string such as "4" becomes 4, and non-numeric text throws
                            // FormatException out of the constructor.
                            if (jobject["graph_id"] != null)
                            {
                                graphid = Convert.ToInt32(((JValue)jobject["graph_id"]).Value);
                            }

                            if (name != null && name.Length > 0 && value != null)
                            {
                                m_values.Add(new ValueSettings
                                {
                                    Name = name,
                                    Value = value,
                                    BarGraph = bargraph,
                                    GraphID = graphid
                                });
                            }
                        }
                    }
                }
            }
        }

        public class ValueSettings
        {
            public string Name;
            public WidgetElement Value;
            public WidgetElement BarGraph;
            public int? GraphID;
        }

    }
}
