/*
 * Reads a "controls" array from the JSON settings into a list of named controls. Each entry's
 * "point" text is turned into an element by WidgetElement.CreateWidgetElement. Missing or empty
 * settings leave the list empty, and the internal setter lets only this assembly replace the list.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralControlListWidget : Widget
    {
        #region Defining Classes

        public class ControlSettings
        {
            public string Name;
            public WidgetElement Control;
        }

        #endregion

        #region Member Variables

        private List<ControlSettings> m_controls = new List<ControlSettings>();

        #endregion

        #region Properties

        public List<ControlSettings> Controls
        {
            get { return this.m_controls; }
            internal set { this.m_controls = value; }
        }

        #endregion

        #region Constructors

        internal GeneralControlListWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if(settings != null && settings.Count >= 1)
            {
                if(settings["controls"] != null && settings["controls"] is JArray)
                {
                    // Only object entries are visited. An entry is skipped if it lacks "name" or
                    // "point", if its name converts to an empty string (as a JSON null does), or
                    // if the point yields a null element. Kept entries stay in array order.
                    foreach(var controlToken in (settings["controls"] as JArray).Children<JObject>())
                    {
                        if (controlToken["name"] != null && controlToken["point"] != null)
                        {
                            string name = Convert.ToString(((JValue)controlToken["name"]).Value);
                            WidgetElement control = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)controlToken["point"]).Value));

                            if (name != null && name.Length > 0 && control != null)
                            {
                                this.m_controls.Add(new ControlSettings() { Name = name, Control = control });
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
