/*
 * Base for quick-graph settings, holding id, type and title, plus the factory that turns a graph's
 * JSON description into the matching subclass. FromJSON checks the envelope,
 * GetWebQuickGraphTypeFromTypeString maps the type text, and CreateWebQuickGraphFromSettings picks
 * the subclass constructor, which parses the inner "settings" token. A failed check returns null.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebQuickGraphs
{
    public abstract class WebQuickGraphSettings
    {
        protected WebQuickGraphSettings(int id, enWebQuickGraphType type, string title)
        {
            m_id = id;
            m_type = type;
            m_title = title;
        }

        private int m_id = 0;
        public int ID
        {
            get
            {
                return m_id;
            }
        }


        private enWebQuickGraphType m_type = enWebQuickGraphType.Unknown;
        public enWebQuickGraphType Type
        {
            get
            {
                return m_type;
            }
        }


        private string m_title = null;
        /// <summary>
        /// Unlike ID and Type, Title has a public setter, so it can change after construction.
        /// </summary>
        public String Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
            }
        }


        /// <summary>
        /// Requires "id", "type", "title" and "settings". It returns null unless id is positive,
        /// the type is known and the title is non-empty, so {"id":0,...} or a title of "" gives
        /// null.
        /// </summary>
        public static WebQuickGraphSettings FromJSON(JObject json)
        {
            if (json != null && json.Count >= 2)
            {
                if (json["id"] != null && json["type"] != null && json["title"] != null && json["settings"] != null)
                {
                    int id = Convert.ToInt32(((JValue)json["id"]).Value);
                    enWebQuickGraphType type = GetWebQuickGraphTypeFromTypeString(Convert.ToString(((JValue)json["type"]).Value));
                    string title = Convert.ToString(((JValue)json["title"]).Value);
                    JToken settings = json["settings"];

                    if (id > 0 && type != enWebQuickGraphType.Unknown && title != null && title.Length > 0 && settings != null)
                    {
                        return CreateWebQuickGraphFromSettings(id, type, title, settings);
                    }
                }
            }
            return null;
        }


        internal static enWebQuickGraphType GetWebQuickGraphTypeFromTypeString(string type)
        {
            if (type != null && type.Length > 0)
            {
                // The comparison is exact and case-sensitive, so "Line" maps to Unknown, and
                // FromJSON then returns null for it.
                switch (type)
                {
                    case "line":
                        return enWebQuickGraphType.Line;

                    case "column":
                        return enWebQuickGraphType.Column;
                }
            }
            return enWebQuickGraphType.Unknown;
        }


        internal static WebQuickGraphSettings CreateWebQuickGraphFromSettings(int id, enWebQuickGraphType type, string title, JToken settings)
        {
            switch (type)
            {
                case enWebQuickGraphType.Line:
                    return new LineWebQuickGraphSettings(id, type, title, settings);

                case enWebQuickGraphType.Column:
                    return new ColumnWebQuickGraphSettings(id, type, title, settings);

                // Unknown, or any type without a case here, yields null.
                default:
                    return null;
            }
        }
    }
}
