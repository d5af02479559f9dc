/*
 * Holds one site's identifier, name, type identifier, state and last-update time, and builds it
 * from a JSON object through the static FromJSON. FromJSON creates a fresh Site and copies each
 * recognised key into its property. Any key that is absent leaves its property at the type
 * default, so callers get a Site that may be only partly filled, or null.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects
{
    public class Site
    {
        #region Properties

        /// <summary>
        /// ID, State and LastUpdate have internal setters, so they are read-only outside this
        /// assembly; Name and TypeID can be written by any caller.
        /// </summary>
        private int m_id;
        /// <summary>
        /// Unique identifier of the Site
        /// </summary>
        public int ID { get { return m_id; } internal set { m_id = value; } }

        private string m_name;
        /// <summary>
        /// Name of Site
        /// </summary>
        public string Name { get { return m_name; } set { m_name = value; } }

        private int m_typeId;
        /// <summary>
        /// Identifier for the Type of Site
        /// </summary>
        public int TypeID { get { return m_typeId; } set { m_typeId = value; } }

        private string m_state;
        /// <summary>
        /// Current state of the Site
        /// </summary>
        public string State { get { return m_state; } internal set { m_state = value; } }

        private DateTime m_lastUpdate;
        /// <summary>
        /// Timestamp of the latest update to Site
        /// </summary>
        public DateTime LastUpdate { get { return m_lastUpdate; } internal set { m_lastUpdate = value; } }

        #endregion

        #region Methods

        public JObject ToJSON()
        {
            JObject json = new JObject();

            return json;
        }

        public static Site FromJSON(JObject json)
        {
            // The guard needs at least five properties, of any names, before parsing; a smaller
            // object, or null, returns null. Passing it does not ensure that the five expected
            // keys exist, so each one is still checked on its own.
            if ((json != null) && (json.Count >= 5))
            {
                Site site = new Site();

                if (json["id"] != null)
                {
                    // A JSON null gives a JValue whose Value is null, which Convert turns into 0
                    // here. A non-numeric string throws FormatException, and a nested object or
                    // array under the key fails the JValue cast.
                    site.ID = Convert.ToInt32(((JValue)json["id"]).Value);
                }

                if (json["name"] != null)
                {
                    site.Name = Convert.ToString(((JValue)json["name"]).Value);
                }

                if (json["type_id"] != null)
                {
                    site.TypeID = Convert.ToInt32(((JValue)json["type_id"]).Value);
                }

                if (json["state"] != null)
                {
                    site.State = Convert.ToString(((JValue)json["state"]).Value);
                }

                if (json["last_update"] != null)
                {
                    site.LastUpdate = Convert.ToDateTime(((JValue)json["last_update"]).Value);
                }

                return site;
            }

            return null;
        }

        #endregion

    }
}
