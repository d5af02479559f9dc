/*
 * Describes a kind of site by identifier and name, filled from JSON by the static FromJSON. Both
 * setters are internal, so only code in this assembly can change them.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects
{
    public class SiteType
    {
        #region Properties

        private int m_id;
        /// <summary>
        /// Unique identifier of the Site Type
        /// </summary>
        public int ID { get { return m_id; } internal set { m_id = value; } }

        private string m_name;
        /// <summary>
        /// Name of the Site Type
        /// </summary>
        public string Name { get { return m_name; } internal set { m_name = value; } }

        #endregion

        #region Methods

        public JObject ToJSON()
        {
            JObject json = new JObject();

            return json;
        }

        public static SiteType FromJSON(JObject json)
        {
            // Two properties of any name are enough to pass. An object with only "id" returns
            // null, and absent keys leave ID 0 and Name null.
            if ((json != null) && (json.Count >= 2))
            {
                SiteType siteType = new SiteType();

                if (json["id"] != null)
                {
                    siteType.ID = Convert.ToInt32(((JValue)json["id"]).Value);
                }

                if (json["name"] != null)
                {
                    siteType.Name = Convert.ToString(((JValue)json["name"]).Value);
                }

                return siteType;
            }

            return null;
        }

        #endregion

    }
}
