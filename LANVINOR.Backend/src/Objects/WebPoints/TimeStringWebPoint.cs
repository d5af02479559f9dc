/*
 * Reads a time point from a nested "value" object that holds a display string under "formatted"
 * and numeric parts under "standard". The text and the numbers are read independently, so a
 * reading may carry only one of them. Any part left out of the JSON stays null.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class TimeStringWebPoint : WebPoint
    {
        #region Private

        private string m_formatted;
        private int? m_hour;
        private int? m_minute;
        private int? m_second;

        #endregion

        #region Public

        public string FormattedValue { get { return m_formatted; } }

        public int? Hour { get { return m_hour; } }

        public int? Minute { get { return m_minute; } }

        public int? Second { get { return m_second; } }

        #endregion

        #region Internal

        internal TimeStringWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            if (json != null)
            {
                if (json.Count > 0)
                {
                    // For {"value":{"formatted":"07:05 PM","standard":{"hour":19,"minute":5}}}
                    // this gives FormattedValue "07:05 PM", Hour 19, Minute 5 and Second null. A
                    // non-object "value" sets nothing.
                    if (json["value"] != null && json["value"] is JObject)
                    {
                        JObject jVal = json["value"] as JObject;

                        if (jVal["formatted"] != null)
                        {
                            m_formatted = Convert.ToString(((JValue)jVal["formatted"]).Value);
                        }
                        if (jVal["standard"] != null && jVal["standard"] is JObject)
                        {
                            JObject jStandard = jVal["standard"] as JObject;

                            if (jStandard["hour"] != null)
                            {
                                // Convert.ToInt32 takes numbers or numeric strings. Other text
                                // throws FormatException and stops construction.
                                m_hour = Convert.ToInt32(((JValue)jStandard["hour"]).Value);
                            }
                            if (jStandard["minute"] != null)
                            {
                                m_minute = Convert.ToInt32(((JValue)jStandard["minute"]).Value);
                            }
                            if (jStandard["second"] != null)
                            {
                                m_second = Convert.ToInt32(((JValue)jStandard["second"]).Value);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
