/*
 * Parses a date point whose JSON "value" is an object holding a display string under "formatted"
 * and numeric parts under "standard". The constructor fills FormattedValue, Day, Month and Year
 * independently. Any part missing from the JSON stays null rather than defaulting to zero.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class DateStringWebPoint : WebPoint
    {
        private string m_formatted = null;
        public string FormattedValue
        {
            get
            {
                return m_formatted;
            }
        }


        private int? m_day = null;
        public int? Day
        {
            get
            {
                return m_day;
            }
        }


        private int? m_month = null;
        public int? Month
        {
            get
            {
                return m_month;
            }
        }


        private int? m_year = null;
        public int? Year
        {
            get
            {
                return m_year;
            }
        }


        internal DateStringWebPoint(int id, enWebPointType type, string color, JObject json) : base(id, type, color)
        {
            // A scalar "value" is ignored entirely, leaving every property null.
            if (json != null && json.Count > 0 && json["value"] != null && json["value"] is JObject)
            {
                JObject temp = json["value"] as JObject;

                if (temp["formatted"] != null)
                {
                    m_formatted = Convert.ToString(((JValue)temp["formatted"]).Value);
                }

                // A "standard" that is not an object is skipped, so Day, Month and Year stay null
                // while FormattedValue may still be set.
                if (temp["standard"] != null && temp["standard"] is JObject)
                {
                    JObject standard = temp["standard"] as JObject;

                    if (standard["day"] != null)
                    {
                        // Convert.ToInt32 rounds a fractional number to the nearest even integer,
                        // so 4.5 gives 4. It throws FormatException for non-numeric text.
                        m_day = Convert.ToInt32(((JValue)standard["day"]).Value);
                    }

                    if (standard["month"] != null)
                    {
                        m_month = Convert.ToInt32(((JValue)standard["month"]).Value);
                    }

                    if (standard["year"] != null)
                    {
                        m_year = Convert.ToInt32(((JValue)standard["year"]).Value);
                    }
                }
            }
        }
    }
}
