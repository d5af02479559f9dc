/*
 * Reads a realview's instance id, width and height from the "realview" object of the JSON
 * settings. It turns them into a web view URL for a given site. Each number stays 0 when its key
 * is missing, and so do all three when the realview object or the settings are absent.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralRealViewWidget : Widget
    {
        #region Member Variables

        private int m_instanceId;
        private int m_width;
        private int m_height;

        #endregion

        #region Properties
        public int InstanceID
        {
            get { return this.m_instanceId; }
        }

        public int Width
        {
            get { return this.m_width; }
        }

        public int Height
        {
            get { return this.m_height; }
        }

        #endregion

        #region Constructors
        internal GeneralRealViewWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if (settings != null && settings.Count >= 1)
            {
                if (settings["realview"] != null && settings["realview"] is JObject)
                {
                    JObject realview = (settings["realview"] as JObject);

                    // Convert.ToInt32 accepts both JSON numbers and numeric strings, so 640 and
                    // "640" both give 640. A fractional number is rounded to the nearest integer.
                    if (realview["instance_id"] != null)
                    {
                        this.m_instanceId = Convert.ToInt32(((JValue)realview["instance_id"]).Value);
                    }
                    if (realview["width"] != null)
                    {
                        this.m_width = Convert.ToInt32(((JValue)realview["width"]).Value);
                    }
                    if (realview["height"] != null)
                    {
                        this.m_height = Convert.ToInt32(((JValue)realview["height"]).Value);
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds a relative path and passes it to RestAPIBase.BuildUrl. For site 12, instance 3
        /// and size 640 by 480, the path is "/site/12/realview/3/webview/640/480?session_id="
        /// followed by the current Controller.SessionID. A site id of zero or below returns null.
        /// </summary>
        public string BuildWebViewURL(int siteid)
        {
            if (siteid > 0)
            {
                return API.RestAPIBase.BuildUrl("/site/" + siteid.ToString() + "/realview/" + this.InstanceID.ToString() + "/webview/" + this.Width.ToString() + "/" + this.Height.ToString() + "?session_id=" + Controller.SessionID);
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
