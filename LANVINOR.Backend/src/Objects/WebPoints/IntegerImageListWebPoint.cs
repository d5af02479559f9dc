/*
 * Builds a point whose current value is held as text. The constructor hands id, type and color to
 * the base class. When the JSON has a "value" entry, it stores that entry through
 * Convert.ToString, so 4 becomes "4"; otherwise Value stays null.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerImageListWebPoint : WebPoint
    {
        #region Private

        private string m_value;

        #endregion

        #region Public

        public string Value { get { return m_value; } }

        #endregion

        #region Internal

        internal IntegerImageListWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            if (json != null)
            {
                if (json.Count > 0)
                {
                    if (json["value"] != null)
                    {
                        m_value = Convert.ToString(((JValue)json["value"]).Value);
                    }
                }
            }
        }

        #endregion
    }
}
