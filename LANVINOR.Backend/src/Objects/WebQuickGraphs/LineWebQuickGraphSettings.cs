/*
 * Parses a line chart's settings JSON into axis descriptions, per-line styles, guide values and an
 * auto-display flag. The constructor reads five independent sections: x_axis, y_axis, value_axes,
 * points and auto_display. Any section that is missing or has the wrong JSON shape is skipped, and
 * its properties keep their defaults. The Lines and Guides lists are filled in JSON order and
 * returned directly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.WebQuickGraphs
{
    public class LineWebQuickGraphSettings : WebQuickGraphSettings
    {
        /// <summary>
        /// The constructor assigns only TimeSeries, and only when the x-axis type text contains
        /// "timestamp"; any other text leaves Unknown.
        /// </summary>
        public enum enXAxisType
        {
            Unknown,
            TimeSeries
        }


        /// <summary>
        /// Chosen by a substring match on the y-axis type text; Unknown means there was no type, or
        /// the text contained neither keyword.
        /// </summary>
        public enum enYAxisType
        {
            Unknown,
            IntegerValue,
            FloatValue
        }


        /// <summary>
        /// Style for one plotted series, taken from one entry of the "points" array; absent keys
        /// stay null.
        /// </summary>
        public class LineSettings
        {
            public string Title = null;
            public string Units = null;
            public string Color = null;
        }


        /// <summary>
        /// A labelled value on the y axis. Value is nullable, so a missing or JSON-null value stays
        /// distinct from 0.
        /// </summary>
        public class GuideSettings
        {
            public string Label = null;
            public double? Value = null;
            public string LineColor = null;
        }


        private string m_xAxisTitle = null;
        public string XAxisTitle
        {
            get
            {
                return m_xAxisTitle;
            }
        }


        private enXAxisType m_xAxisType = enXAxisType.Unknown;
        public enXAxisType XAxisType
        {
            get
            {
                return m_xAxisType;
            }
        }


        private string m_yAxisTitle = null;
        public string YAxisTitle
        {
            get
            {
                return m_yAxisTitle;
            }
        }


        private enYAxisType m_yAxisType = enYAxisType.Unknown;
        public enYAxisType YAxisType
        {
            get
            {
                return m_yAxisType;
            }
        }


        private string m_yAxisUnits = null;
        public string YAxisUnits
        {
            get
            {
                return m_yAxisUnits;
            }
        }


        /// <summary>
        /// Filled from the "value_axes" array, not from "y_axis"; null means no entry gave a usable
        /// minimum.
        /// </summary>
        private double? m_valueAxisMinimum = null;
        public double? ValueAxisMinimum
        {
            get
            {
                return m_valueAxisMinimum;
            }
        }


        private double? m_valueAxisMaximum = null;
        public double? ValueAxisMaximum
        {
            get
            {
                return m_valueAxisMaximum;
            }
        }


        private List<LineSettings> m_lines = new List<LineSettings>();
        public List<LineSettings> Lines
        {
            get
            {
                return m_lines;
            }
        }


        private List<GuideSettings> m_guides = new List<GuideSettings>();
        public List<GuideSettings> Guides
        {
            get
            {
                return m_guides;
            }
        }


        private bool m_autoDisplay = false;
        public bool AutoDisplay
        {
            get
            {
                return m_autoDisplay;
            }
        }

        /// <summary>
        /// Settings must be a JObject with at least one key, or every property keeps its default.
        /// The id, type and title go to the base constructor in either case.
        /// </summary>
        internal LineWebQuickGraphSettings(int id, enWebQuickGraphType type, string title, JToken settings) : base (id, type, title)
        {
            if (settings != null && settings is JObject && (settings as JObject).Count >= 1)
            {
                if (settings["x_axis"] != null && settings["x_axis"] is JObject)
                {
                    JObject xaxis = settings["x_axis"] as JObject;

                    // The match ignores case and works on substrings, so "Timestamp" and
                    // "unix_timestamp" both give TimeSeries.
                    if (xaxis["type"] != null && Convert.ToString(((JValue)xaxis["type"]).Value).ToLower().Contains("timestamp"))
                    {
                        m_xAxisType = enXAxisType.TimeSeries;
                    }

                    if (xaxis["title"] != null)
                    {
                        m_xAxisTitle = Convert.ToString(((JValue)xaxis["title"]).Value);
                    }
                }

                if (settings["y_axis"] != null && settings["y_axis"] is JObject)
                {
                    JObject yaxis = settings["y_axis"] as JObject;

                    if (yaxis["type"] != null)
                    {
                        string tempType = Convert.ToString(((JValue)yaxis["type"]).Value);

                        // "integer" is tested first, so a type text containing both words, such as
                        // "integer_or_float", ends up as IntegerValue.
                        if (tempType.ToLower().Contains("integer"))
                        {
                            m_yAxisType = enYAxisType.IntegerValue;
                        }
                        else if (tempType.ToLower().Contains("float"))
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

                    if (yaxis["guides"] != null && yaxis["guides"] is JArray)
                    {
                        // Non-object entries in "guides" are skipped. Each object entry adds one
                        // guide, even when it has none of the three keys.
                        foreach (JObject item in (yaxis["guides"] as JArray).Children<JObject>())
                        {
                            GuideSettings guide = new GuideSettings();

                            if (item["label"] != null)
                            {
                                guide.Label = Convert.ToString(((JValue)item["label"]).Value);
                            }

                            if (item["value"] != null && item["value"].Type != JTokenType.Null)
                            {
                                guide.Value = Convert.ToDouble(((JValue)item["value"]).Value);
                            }

                            if (item["line_color"] != null)
                            {
                                guide.LineColor = Convert.ToString(((JValue)item["line_color"]).Value);
                            }

                            m_guides.Add(guide);
                        }
                    }
                }

                if (settings["value_axes"] != null && settings["value_axes"] is JArray)
                {
                    // Each entry overwrites the previous one's bounds, so the last entry with a
                    // non-null value wins. For example,
                    // [{"minimum":0},{"minimum":10,"maximum":null}] gives a minimum of 10 and no
                    // maximum.
                    foreach (JObject item in (settings["value_axes"] as JArray).Children<JObject>())
                    {
                        if (item["minimum"] != null && item["minimum"].Type != JTokenType.Null)
                        {
                            m_valueAxisMinimum = Convert.ToDouble(((JValue)item["minimum"]).Value);
                        }
                        if (item["maximum"] != null && item["maximum"].Type != JTokenType.Null)
                        {
                            m_valueAxisMaximum = Convert.ToDouble(((JValue)item["maximum"]).Value);
                        }
                    }
                }

                if (settings["points"] != null && settings["points"] is JArray)
                {
                    // One LineSettings is added per object in "points", in array order, even when
                    // the entry has none of the three keys.
                    foreach (JObject item in (settings["points"] as JArray).Children<JObject>())
                    {
                        LineSettings line = new LineSettings();

                        if (item["title"] != null)
                        {
                            line.Title = Convert.ToString(((JValue)item["title"]).Value);
                        }

                        if (item["units"] != null)
                        {
                            line.Units = Convert.ToString(((JValue)item["units"]).Value);
                        }

                        if (item["color"] != null)
                        {
                            line.Color = Convert.ToString(((JValue)item["color"]).Value);
                        }

                        m_lines.Add(line);
                    }
                }

                // Convert.ToBoolean reads JSON true and false directly, as well as the strings
                // "true" and "false". A JSON null gives false, and other text throws
                // FormatException.
                if (settings["auto_display"] != null && settings["auto_display"] is JValue)
                {
                    m_autoDisplay = Convert.ToBoolean(((JValue)settings["auto_display"]).Value);
                }
            }
        }
    }
}
