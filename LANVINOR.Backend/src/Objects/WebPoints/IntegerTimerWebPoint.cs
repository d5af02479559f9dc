/*
 * Reads a timer reading split into hours, minutes, seconds and milliseconds from a nested "value"
 * object. Each part is read on its own, so any part missing from the JSON stays null. When "value"
 * is absent or is not an object, all four stay null.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class IntegerTimerWebPoint : WebPoint
    {
        #region Private

        private int? m_hours;
        private int? m_minutes;
        private int? m_seconds;
        private int? m_milliseconds;

        #endregion

        #region Public

        public int? Hours { get { return m_hours; } }

        public int? Minutes { get { return m_minutes; } }

        public int? Seconds { get { return m_seconds; } }

        public int? Milliseconds { get { return m_milliseconds; } }

        #endregion

        #region Internal

        internal IntegerTimerWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            if (json != null)
            {
                if (json.Count > 0)
                {
                    // For {"value":{"minutes":5,"seconds":30}} this yields Minutes 5 and Seconds
                    // 30, with Hours and Milliseconds null. A plain number such as {"value":90}
                    // fails the JObject test and sets nothing.
                    if (json["value"] != null && json["value"] is JObject)
                    {
                        JObject jVal = json["value"] as JObject;

                        if (jVal["hours"] != null)
                        {
                            // Convert.ToInt32 accepts numbers or numeric strings, so "5" gives 5.
                            // It throws FormatException on other text and OverflowException beyond
                            // the Int32 range, and either one aborts construction.
                            m_hours = Convert.ToInt32(((JValue)jVal["hours"]).Value);
                        }
                        if (jVal["minutes"] != null)
                        {
                            m_minutes = Convert.ToInt32(((JValue)jVal["minutes"]).Value);
                        }
                        if (jVal["seconds"] != null)
                        {
                            m_seconds = Convert.ToInt32(((JValue)jVal["seconds"]).Value);
                        }
                        if (jVal["milliseconds"] != null)
                        {
                            m_milliseconds = Convert.ToInt32(((JValue)jVal["milliseconds"]).Value);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
