/*
 * Describes a group of portal pages by identifier, name and navigation position. The static
 * FromJSON builds it from JSON in the same way as WebPage, but with no category key. Identifier
 * has an internal setter; Name and NavigationOrder are publicly writable.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects
{
    public class WebPageCategory
    {
        #region Properties

        private string m_identifier;
        /// <summary>
        /// Unique identifier of Web Page Category
        /// </summary>
        public string Identifier { get { return m_identifier; } internal set { m_identifier = value; } }

        private string m_name;
        /// <summary>
        /// Name of Web Page Category
        /// </summary>
        public string Name { get { return m_name; } set { m_name = value; } }

        private int m_navigationOrder;
        /// <summary>
        /// Order of Navigation of Web Page Category
        /// </summary>
        public int NavigationOrder { get { return m_navigationOrder; } set { m_navigationOrder = value; } }

        #endregion

        #region Methods

        public JObject ToJSON()
        {
            JObject json = new JObject();

            return json;
        }

        public static WebPageCategory FromJSON(JObject json)
        {
            // At least three properties are needed, otherwise the result is null. Convert.ToInt32
            // rounds a fractional navigation_order to the nearest even integer, so 2.5 gives 2 and
            // 3.5 gives 4. A value beyond the Int32 range throws OverflowException.
            if ((json != null) && (json.Count >= 3))
            {
                WebPageCategory webPageCategory = new WebPageCategory();

                if (json["identifier"] != null)
                {
                    webPageCategory.Identifier = Convert.ToString(((JValue)json["identifier"]).Value);
                }

                if (json["name"] != null)
                {
                    webPageCategory.Name = Convert.ToString(((JValue)json["name"]).Value);
                }

                if (json["navigation_order"] != null)
                {
                    webPageCategory.NavigationOrder = Convert.ToInt32(((JValue)json["navigation_order"]).Value);
                }

                return webPageCategory;
            }

            return null;
        }

        #endregion

    }
}
