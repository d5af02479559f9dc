/*
 * Holds one graph element built from the "graph" value of the JSON settings.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralQuickGraphWidget : Widget
    {
        #region Member Variables

        private WidgetElement m_graph;
        #endregion

        #region Properties
        public WidgetElement Graph
        {
            get { return this.m_graph; }
            internal set { this.m_graph = value; }
        }
        #endregion

        #region Constructors

        internal GeneralQuickGraphWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if (settings != null && settings.Count >= 1)
            {
                // Only a primitive "graph" value is used. A missing key, an object or array, empty
                // settings, or a null result from CreateWidgetElement all leave Graph null.
                if (settings["graph"] != null && settings["graph"] is JValue)
                {
                    this.m_graph = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)settings["graph"]).Value));
                }
            }
        }

        #endregion
    }
}
