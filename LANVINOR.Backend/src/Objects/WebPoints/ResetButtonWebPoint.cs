/*
 * Builds a reset button point whose value is kept as text. When the JSON has "value", it is stored
 * through Convert.ToString, so true becomes "True" and 0 becomes "0"; otherwise Value stays null.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class ResetButtonWebPoint : WebPoint
    {
        #region Private

        private string m_value;

        #endregion

        #region Public

        public string Value { get { return m_value; } }

        #endregion

        #region Internal

        internal ResetButtonWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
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
