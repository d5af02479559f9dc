/*
 * Parses one quick graph's query result: its id, its requested and minimum resolution, the covered
 * time span, and a list of timestamped rows that each hold several nullable values. Everything is
 * read in the constructor from keys that are individually optional. Absent keys leave None, null,
 * default(DateTime) or an empty list. The internal setters let code in the same assembly replace
 * these values after parsing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.WebQuickGraphs
{
    public class WebQuickGraphData
    {
        /// <summary>
        /// None also covers any resolution text the constructor does not recognise.
        /// </summary>
        public enum enResolution
        {
            None,
            Hour,
            Day,
            Week,
            Month,
            Year
        }


        /// <summary>
        /// One row of the result: the "x" timestamp and the "g" array, with Values keeping the
        /// array's positions.
        /// </summary>
        public class DataItem
        {
            public DateTime Timestamp;
            public List<double?> Values = new List<double?>();
        }


        private int m_id = 0;
        public int ID
        {
            get
            {
                return m_id;
            }
        }


        /// <summary>
        /// Taken as-is from "min_resolution"; the constructor does not map it to enResolution.
        /// </summary>
        private int? m_minimumResolution = null;
        public int? MinimumResolution
        {
            get
            {
                return m_minimumResolution;
            }
            internal set
            {
                m_minimumResolution = value;
            }
        }


        private enResolution m_resolution = enResolution.None;
        public enResolution Resolution
        {
            get
            {
                return m_resolution;
            }
            internal set
            {
                m_resolution = value;
            }
        }


        /// <summary>
        /// Stays default(DateTime) when "start_timestamp" is absent, and EndTimestamp behaves the
        /// same way.
        /// </summary>
        private DateTime m_startTimestamp = default(DateTime);
        public DateTime StartTimestamp
        {
            get
            {
                return m_startTimestamp;
            }
            internal set
            {
                m_startTimestamp = value;
            }
        }


        private DateTime m_endTimestamp = default(DateTime);
        public DateTime EndTimestamp
        {
            get
            {
                return m_endTimestamp;
            }
            internal set
            {
                m_endTimestamp = value;
            }
        }


        private List<DataItem> m_data = new List<DataItem>();
        public List<DataItem> Data
        {
            get
            {
                return m_data;
            }
            internal set
            {
                m_data = value;
            }
        }


        public WebQuickGraphData(int id, JObject data)
        {
            m_id = id;

            if (data != null && data.Count >= 1)
            {
                if (data["min_resolution"] != null && data["min_resolution"] is JValue)
                {
                    m_minimumResolution = Convert.ToInt32(((JValue)data["min_resolution"]).Value);
                }

                if (data["resolution"] != null && data["resolution"] is JValue)
                {
                    string resolution = Convert.ToString(((JValue)data["resolution"]).Value);

                    // Matching ignores case and accepts both singular and plural, so "Weeks" and
                    // "week" both map to Week; any other text sets None.
                    switch (resolution.ToLower())
                    {
                        case "hour":
                        case "hours":
                            m_resolution = enResolution.Hour;
                            break;

                        case "days":
                        case "day":
                            m_resolution = enResolution.Day;
                            break;

                        case "week":
                        case "weeks":
                            m_resolution = enResolution.Week;
                            break;

                        case "month":
                        case "months":
                            m_resolution = enResolution.Month;
                            break;

                        case "year":
                        case "years":
                            m_resolution = enResolution.Year;
                            break;

                        default:
                            m_resolution = enResolution.None;
                            break;
                    }
                }

                if (data["start_timestamp"] != null && data["start_timestamp"] is JValue)
                {
                    // By default, Json.NET's reader turns ISO date strings into DateTime values,
                    // which Convert.ToDateTime passes through. Plain strings are parsed with the
                    // current culture and throw FormatException if unreadable.
                    m_startTimestamp = Convert.ToDateTime(((JValue)data["start_timestamp"]).Value);
                }

                if (data["end_timestamp"] != null && data["end_timestamp"] is JValue)
                {
                    m_endTimestamp = Convert.ToDateTime(((JValue)data["end_timestamp"]).Value);
                }

                if (data["data"] != null && data["data"] is JArray)
                {
                    foreach (JObject item in (data["data"] as JArray).Children<JObject>())
                    {
                        // Rows that lack a scalar "x" or an array "g" are dropped without error
                        // rather than added with defaults.
                        if (item["x"] != null && item["x"] is JValue && item["g"] != null && item["g"] is JArray)
                        {
                            DataItem point = new DataItem()
                            {
                                Timestamp = Convert.ToDateTime(((JValue)item["x"]).Value),
                                Values = new List<double?>()
                            };

                            // Only scalar entries are taken. A JSON null becomes a null entry
                            // instead of being skipped, so a "g" of [1, null, 3] gives Values
                            // [1.0, null, 3.0] with positions kept.
                            foreach (JValue val in (item["g"] as JArray).Children<JValue>())
                            {
                                if (val.Value != null)
                                {
                                    point.Values.Add(Convert.ToDouble(val.Value));
                                }
                                else
                                {
                                    point.Values.Add(null);
                                }
                            }

                            m_data.Add(point);
                        }
                    }
                }
            }
        }
    }
}
