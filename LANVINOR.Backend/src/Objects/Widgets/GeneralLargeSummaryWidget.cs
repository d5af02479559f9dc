/*
 * Reads a "values" array from the JSON settings into named summary values. Each entry's "point"
 * text is turned into an element by WidgetElement.CreateWidgetElement. With missing or empty
 * settings, Values stays an empty list rather than null.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralLargeSummaryWidget : Widget
    {
        #region Defining Classes

        public class ValueSettings
        {
            public string Name;
            public WidgetElement Value;
        }

        #endregion

        #region Member Variables

        private List<ValueSettings> m_values = new List<ValueSettings>();
        #endregion

        #region Properties
        public List<ValueSettings> Values
        {
            get { return this.m_values; }
            internal set { this.m_values = value; }
        }
        #endregion

        #region Constructors

        internal GeneralLargeSummaryWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if (settings != null && settings.Count >= 1)
            {
                if (settings["values"] != null && settings["values"] is JArray)
                {
                    // Non-object entries are passed over. An entry needs both "name" and "point".
                    // It is still dropped when the name converts to an empty string or
                    // CreateWidgetElement returns null, and the rest keep their array order.
                    foreach (var valueToken in (settings["values"] as JArray).Children<JObject>())
                    {
                        if (valueToken["name"] != null && valueToken["point"] != null)
                        {
                            string name = Convert.ToString(((JValue)valueToken["name"]).Value);
                            WidgetElement value = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)valueToken["point"]).Value));

                            if (name != null && name.Length > 0 && value != null)
                            {
                                this.m_values.Add(new ValueSettings() { Name = name, Value = value });
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
