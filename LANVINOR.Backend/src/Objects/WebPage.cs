/*
 * Describes one portal page by identifier, category, display name and navigation position, and is
 * built from JSON by the static FromJSON. Only Identifier has an internal setter; Category, Name
 * and NavigationOrder can be changed by any caller after parsing.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects
{
    public class WebPage
    {
        #region Properties

        private string m_identifier;
        /// <summary>
        /// Unique identifier of Web Page
        /// </summary>
        public string Identifier { get { return m_identifier; } internal set { m_identifier = value; } }

        private string m_category;
        /// <summary>
        /// Category of Web Page
        /// </summary>
        public string Category { get { return m_category; } set { m_category = value; } }

        private string m_name;
        /// <summary>
        /// Name of Web Page
        /// </summary>
        public string Name { get { return m_name; } set { m_name = value; } }

        /// <summary>
        /// NavigationOrder is a plain integer with no range check, so zero, negative values and
        /// duplicates across pages are all kept as given. This class does not sort or compare pages
        /// by it.
        /// </summary>
        private int m_navigationOrder;
        /// <summary>
        /// Order of Navigation of Web Page
        /// </summary>
        public int NavigationOrder { get { return m_navigationOrder; } set { m_navigationOrder = value; } }

        #endregion

        #region Methods

        public JObject ToJSON()
        {
            JObject json = new JObject();

            return json;
        }

        public static WebPage FromJSON(JObject json)
        {
            // Four properties are needed to parse. Missing keys leave the strings null and
            // NavigationOrder 0, and Convert.ToInt32 accepts a numeric string such as "3".
            if ((json != null) && (json.Count >= 4))
            {
                WebPage webPage = new WebPage();

                if (json["identifier"] != null)
                {
                    webPage.Identifier = Convert.ToString(((JValue)json["identifier"]).Value);
                }

                if (json["category"] != null)
                {
                    webPage.Category = Convert.ToString(((JValue)json["category"]).Value);
                }

                if (json["name"] != null)
                {
                    webPage.Name = Convert.ToString(((JValue)json["name"]).Value);
                }

                if (json["navigation_order"] != null)
                {
                    webPage.NavigationOrder = Convert.ToInt32(((JValue)json["navigation_order"]).Value);
                }

                return webPage;
            }

            return null;
        }

        #endregion

    }
}
