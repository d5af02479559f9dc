/*
 * Parses the JSON settings of a column graph into read-only axis descriptions, a list of
 * per-series column settings and an auto-display flag. All parsing happens once in the internal
 * constructor, after the base class stores id, type and title; the properties afterwards just
 * return what was parsed. Missing keys leave the defaults: Unknown axis types, null titles and
 * units, an empty Columns list and AutoDisplay false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.WebQuickGraphs
{
    public class ColumnWebQuickGraphSettings : WebQuickGraphSettings
    {
        public string XAxisTitle
        {
            get
            {
                return m_xAxisTitle;
            }
        }
        private string m_xAxisTitle;

        public enXAxisType XAxisType
        {
            get
            {
                return m_xAxisType;
            }
        }
        private enXAxisType m_xAxisType;

        /// <summary>
        /// Unknown is the first member, so it is the value of m_xAxisType whenever the JSON gives
        /// no type containing "timestamp".
        /// </summary>
        public enum enXAxisType
        {
            Unknown,
            TimeSeries
        }

        public string YAxisTitle
        {
            get
            {
                return m_yAxisTitle;
            }
        }
        private string m_yAxisTitle;

        public enYAxisType YAxisType
        {
            get
            {
                return m_yAxisType;
            }
        }
        private enYAxisType m_yAxisType;

        /// <summary>
        /// Unknown, as the default value, stays in place when the y-axis type names neither integer
        /// nor float.
        /// </summary>
        public enum enYAxisType
        {
            Unknown,
            IntegerValue,
            FloatValue
        }
        
        public string YAxisUnits
        {
            get
            {
                return m_yAxisUnits;
            }
        }
        private string m_yAxisUnits;

        public List<ColumnSettings> Columns
        {
            get
            {
                return m_columns;
            }
        }
        /// <summary>
        /// Created at construction and filled in JSON array order; the getter hands out this same
        /// list, so changes made by callers are seen by every reader.
        /// </summary>
        private List<ColumnSettings> m_columns = new List<ColumnSettings>();

        public bool AutoDisplay
        {
            get
            {
                return m_autoDisplay;
            }
        }
        private bool m_autoDisplay;

        internal ColumnWebQuickGraphSettings(int id, enWebQuickGraphType type, string title, JToken settings) : base(id, type, title)
        {
            // A null token, a non-object token or an empty object skips all parsing and leaves
            // every default.
            if(settings != null && settings is JObject && (settings as JObject).Count >= 1)
            {
                if (settings["x_axis"] != null && settings["x_axis"] is JObject)
                {
                    JObject xaxis = settings["x_axis"] as JObject;
                    // A key that is present makes the indexer non-null even when its JSON value is
                    // null, and that value then converts to an empty string. The match is
                    // case-insensitive and partial, so "Timestamp_ms" lowercases to "timestamp_ms"
                    // and gives TimeSeries.
                    if(xaxis["type"] != null && Convert.ToString(((JValue)xaxis["type"]).Value).ToLower().Contains("timestamp"))
                    {
                        m_xAxisType = enXAxisType.TimeSeries;
                    }
                    if(xaxis["title"] != null)
                    {
                        m_xAxisTitle = Convert.ToString(((JValue)xaxis["title"]).Value);
                    }
                }

                if (settings["y_axis"] != null && settings["y_axis"] is JObject)
                {
                    JObject yaxis = settings["y_axis"] as JObject;
                    if (yaxis["type"] != null)
                    {
                        string yaxistype = Convert.ToString(((JValue)yaxis["type"]).Value);
                        // Integer is tested first, so a type string such as "integer_or_float"
                        // becomes IntegerValue, while "Float64" lowercases to "float64" and
                        // becomes FloatValue.
                        if (yaxistype.ToLower().Contains("integer"))
                        {
                            m_yAxisType = enYAxisType.IntegerValue;
                        }
                        else if (yaxistype.ToLower().Contains("float"))
                        {
                            m_yAxisType = enYAxisType.FloatValue;
                        }
                    }
                    if (yaxis["title"] != null)
                    {
                        m_yAxisTitle = Convert.ToString(((JValue)yaxis["title"]).Value);
                    }
                    if (yaxis["units"] != null)
                    {
                        m_yAxisUnits = Convert.ToString(((JValue)yaxis["units"]).Value);
                    }
                }

                if (settings["points"] != null && settings["points"] is JArray)
                {
                    // Children<JObject> skips array entries that are not objects; every object
                    // entry adds one column, even one with none of the three keys, whose fields
                    // then stay null.
                    foreach (JObject point in (settings["points"] as JArray).Children<JObject>())
                    {
                        ColumnSettings column = new ColumnSettings();
                        if(point["title"] != null)
                        {
                            column.Title = Convert.ToString(((JValue)point["title"]).Value);
                        }
                        if (point["units"] != null)
                        {
                            column.Units = Convert.ToString(((JValue)point["units"]).Value);
                        }
                        if (point["color"] != null)
                        {
                            column.Color = Convert.ToString(((JValue)point["color"]).Value);
                        }
                        m_columns.Add(column);
                    }
                }

                if(settings["auto_display"] != null && settings["auto_display"] is JValue)
                {
                    // Convert.ToBoolean accepts a JSON boolean or a "true"/"false" string; a JSON
                    // null converts to false, and any other string throws FormatException.
                    m_autoDisplay = Convert.ToBoolean(((JValue)settings["auto_display"]).Value);
                }
            }
        }

        public class ColumnSettings
        {
            public string Title;
            public string Units;
            public string Color;
        }

    }
}
