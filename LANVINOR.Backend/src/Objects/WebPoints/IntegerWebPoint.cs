/*
 * Builds an integer point whose Value is null unless the JSON "value" entry parses as an Int32.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerWebPoint : WebPoint
    {
        #region Private

        private int? m_value;

        #endregion

        #region Public

        public int? Value { get { return m_value; } }

        #endregion

        #region Internal

        internal IntegerWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            if (json != null)
            {
                if (json.Count > 0)
                {
                    if (json["value"] != null)
                    {
                        int val;
                        // Going through a string lets both 12 and "12" parse to 12. Inputs such as
                        // "3.5", "abc" or 2147483648 fail TryParse and leave Value null instead of
                        // throwing.
                        if (Int32.TryParse(Convert.ToString(((JValue)json["value"]).Value), out val))
                        {
                            m_value = val;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
