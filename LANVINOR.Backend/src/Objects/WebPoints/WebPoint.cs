/*
 * Defines the base point type holding id, type and color, plus the parser that turns one JSON
 * object into a typed point. FromJSON checks the id and type and maps the type string to an enum
 * through GetWebPointTypeFromTypeString. It then reads an optional color, and CreateWebPoint picks
 * the subclass whose constructor reads its own value from the same JSON. Invalid input yields
 * null, except where a conversion itself throws.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    public class WebPoint
    {
        #region Private

        private int m_id;
        private enWebPointType m_type;
        private string m_color;

        #endregion

        #region Public

        public int ID { get { return m_id; } }

        public enWebPointType Type { get { return m_type; } }

        public string Color { get { return m_color; } }

        /// <summary>
        /// True only for a non-empty color. Both null, which happens when there is no "color" key,
        /// and "" give false.
        /// </summary>
        public bool HasColor { get { return m_color != null && m_color.Length > 0; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so points are built only through subclasses; FromJSON is the path that
        /// chooses which one.
        /// </summary>
        protected WebPoint(int id, enWebPointType type, string color)
        {
            m_id = id;
            m_type = type;
            m_color = color;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns null when json is null, has fewer than two properties, lacks "id" or "type", has
        /// an id of zero or below, or names an unknown type. For example,
        /// {"id":5,"type":"integer","value":"12"} gives an IntegerWebPoint with Value 12, while
        /// {"id":0,"type":"integer"} gives null.
        /// </summary>
        public static WebPoint FromJSON(JObject json)
        {
            if (json != null)
            {
                if (json.Count >= 2)
                {
                    if (json["id"] != null && json["type"] != null)
                    {
                        // The JValue cast throws when "id" is an object or array. Convert.ToInt32
                        // throws on non-numeric text or on ids beyond the Int32 range, so such
                        // input raises an exception instead of returning null. An id of 2.5 rounds
                        // to 2.
                        int id = Convert.ToInt32(((JValue)json["id"]).Value);
                        enWebPointType type = GetWebPointTypeFromTypeString(Convert.ToString(((JValue)json["type"]).Value));

                        if (id > 0 && type != enWebPointType.Unknown)
                        {
                            string color = null;

                            // Only a scalar color is taken. A color given as an object or array is
                            // ignored, and the point then has no color.
                            if (json["color"] != null && json["color"] is JValue)
                            {
                                color = Convert.ToString(((JValue)json["color"]).Value);
                            }

                            return CreateWebPoint(id, type, color, json);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches exact, case-sensitive strings, so "Integer" or " integer" map to Unknown, as do
        /// null and empty input. The sixteen names recognised here line up one-to-one with the
        /// cases in CreateWebPoint, so a new type needs an entry in both.
        /// </summary>
        internal static enWebPointType GetWebPointTypeFromTypeString(string type)
        {
            if (type != null && type.Length >  0)
            {
                if (type == "boolean")
                {
                    return enWebPointType.Boolean;
                }
                else if (type == "integer")
                {
                    return enWebPointType.Integer;
                }
                else if (type == "float")
                {
                    return enWebPointType.Float;
                }
                else if (type == "integer_list")
                {
                    return enWebPointType.IntegerList;
                }
                else if (type == "set_button")
                {
                    return enWebPointType.SetButton;
                }
                else if (type == "reset_button")
                {
                    return enWebPointType.ResetButton;
                }
                else if (type == "integer_button")
                {
                    return enWebPointType.IntegerButton;
                }
                else if (type == "time_string")
                {
                    return enWebPointType.TimeString;
                }
                else if (type == "date_string")
                {
                    return enWebPointType.DateString;
                }
                else if (type == "integer_timer")
                {
                    return enWebPointType.IntegerTimer;
                }
                else if (type == "json_data_table")
                {
                    return enWebPointType.JSONDataTable;
                }
                else if (type == "integer_bar_graph")
                {
                    return enWebPointType.IntegerBarGraph;
                }
                else if (type == "float_bar_graph")
                {
                    return enWebPointType.FloatBarGraph;
                }
                else if (type == "integer_image_list")
                {
                    return enWebPointType.IntegerImageList;
                }
                else if (type == "string_image_list")
                {
                    return enWebPointType.StringImageList;
                }
                else if (type == "string")
                {
                    return enWebPointType.String;
                }
            }
            return enWebPointType.Unknown;
        }

        /// <summary>
        /// Passes the same JSON object on, so each subclass constructor reads its own "value" shape
        /// from it.
        /// </summary>
        internal static WebPoint CreateWebPoint(int id, enWebPointType type, string color, JObject json)
        {
            switch (type)
            {
                case enWebPointType.Boolean:
                    return new BooleanWebPoint(id, type, color, json);
                case enWebPointType.Integer:
                    return new IntegerWebPoint(id, type, color, json);
                case enWebPointType.Float:
                    return new FloatWebPoint(id, type, color, json);
                case enWebPointType.IntegerList:
                    return new IntegerListWebPoint(id, type, color, json);
                case enWebPointType.SetButton:
                    return new SetButtonWebPoint(id, type, color, json);
                case enWebPointType.ResetButton:
                    return new ResetButtonWebPoint(id, type, color, json);
                case enWebPointType.IntegerButton:
                    return new IntegerButtonWebPoint(id, type, color, json);
                case enWebPointType.TimeString:
                    return new TimeStringWebPoint(id, type, color, json);
                case enWebPointType.DateString:
                    return new DateStringWebPoint(id, type, color, json);
                case enWebPointType.IntegerTimer:
                    return new IntegerTimerWebPoint(id, type, color, json);
                case enWebPointType.JSONDataTable:
                    return new JSONDataTableWebPoint(id, type, color, json);
                case enWebPointType.IntegerBarGraph:
                    return new IntegerBarGraphWebPoint(id, type, color, json);
                case enWebPointType.FloatBarGraph:
                    return new FloatBarGraphWebPoint(id, type, color, json);
                case enWebPointType.IntegerImageList:
                    return new IntegerImageListWebPoint(id, type, color, json);
                case enWebPointType.StringImageList:
                    return new StringImageListWebPoint(id, type, color, json);
                case enWebPointType.String:
                    return new StringWebPoint(id, type, color, json);
                // Unknown and any enum member without a case land here, and FromJSON then returns
                // this null to its caller.
                default:
                    return null;
            }
        }

        #endregion
    }
}
