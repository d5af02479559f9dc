/*
 * Reads a "statuses" array from the JSON settings into named status entries. Each entry's "status"
 * text is turned into an element by WidgetElement.CreateWidgetElement. Missing or empty settings
 * leave Statuses as an empty list, and the internal setter limits wholesale replacement to this
 * assembly.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralStatusListWidget : Widget
    {
        #region Defining Classes

        public class StatusSettings
        {
            public string Name;
            public WidgetElement Status;
        }

        #endregion

        #region Member Variables

        private List<StatusSettings> m_statuses = new List<StatusSettings>();

        #endregion

        #region Properties

        public List<StatusSettings> Statuses
        {
            get { return this.m_statuses; }
            internal set { this.m_statuses = value; }
        }

        #endregion
        #region Constructors

        internal GeneralStatusListWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if(settings != null && settings.Count >= 1)
            {
                if(settings["statuses"] != null && settings["statuses"] is JArray)
                {
                    // Only object entries are visited, and both "name" and "status" must be
                    // present. An entry whose name converts to an empty string, as a JSON null
                    // does, or whose status yields a null element is dropped. The rest keep array
                    // order.
                    foreach(var statusToken in (settings["statuses"] as JArray).Children<JObject>())
                    {
                        if (statusToken["name"] != null && statusToken["status"] != null)
                        {
                            string name = Convert.ToString(((JValue)statusToken["name"]).Value);
                            WidgetElement status = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)statusToken["status"]).Value));

                            if(name != null && name.Length > 0 && status != null)
                            {
                                this.m_statuses.Add(new StatusSettings() { Name = name, Status = status });
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
