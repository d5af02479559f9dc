/*
 * Parses the JSON description of a web point into one of sixteen concrete settings types returned
 * through this abstract base. FromJSON checks the common keys, maps the "type" string to an
 * enWebPointType, pulls an optional "units" string out of the settings object and then lets
 * CreateWebPointFromSettings pick the subclass, passing the raw settings token on for that
 * subclass to read. The base fields are set once in the protected constructor and exposed only
 * through getters.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.WebPoints
{
    /// <summary>
    /// The fields have no setters, so ID, Type, WriteEnabled and Units are fixed once a subclass
    /// constructor has called the base constructor.
    /// </summary>
    public abstract class WebPointSettings
    {
        private int m_id;
        public int ID
        {
            get
            {
                return m_id;
            }
        }

        private enWebPointType m_type;
        public enWebPointType Type
        {
            get
            {
                return m_type;
            }
        }

        private bool m_writeEnabled;
        public bool WriteEnabled
        {
            get
            {
                return m_writeEnabled;
            }
        }

        private string m_units;
        public string Units
        {
            get
            {
                return m_units;
            }
        }
        /// <summary>
        /// False for both null and empty units, so callers need not test the two cases separately.
        /// </summary>
        public bool HasUnits
        {
            get
            {
                return (m_units != null && m_units.Length > 0);
            }
        }

        protected WebPointSettings(int id, enWebPointType type, bool writeenabled, string units)
        {
            m_id = id;
            m_type = type;
            m_writeEnabled = writeenabled;
            m_units = units;
        }

        /// <summary>
        /// Returns null unless the object has id, type, write_enabled and settings, the id is
        /// positive and the type string is recognised; "id": 0 or "type": "Boolean" each yield
        /// null, because the id must exceed zero and the match is case-sensitive.
        /// </summary>
        public static WebPointSettings FromJSON(JObject json)
        {
            if (json != null && json.Count >= 3)
            {
                if (json["id"] != null && json["type"] != null && json["write_enabled"] != null && json["settings"] != null)
                {
                    int id = Convert.ToInt32(((JValue)json["id"]).Value);

                    enWebPointType type = GetWebPointTypeFromTypeString(Convert.ToString(((JValue)json["type"]).Value));

                    // Convert.ToBoolean accepts JSON true/false, the strings "true"/"false" in any
                    // case, and numbers, where any nonzero value is true; JSON null gives false.
                    bool writeEnabled = Convert.ToBoolean(((JValue)json["write_enabled"]).Value);

                    JToken settings = json["settings"];

                    // settings was only checked for presence, so a JSON null still passes here and
                    // reaches the subclass as a null-type token.
                    if (id > 0 && type != enWebPointType.Unknown && settings != null)
                    {
                        string units = null;

                        // Units are read only when settings is an object; for an array or scalar
                        // settings value units stays null and HasUnits is false.
                        if (settings is JObject && (settings as JObject)["units"] != null)
                        {
                            units = Convert.ToString(((JValue)((settings as JObject))["units"]).Value);
                        }

                        return CreateWebPointFromSettings(id, type, writeEnabled, units, settings);
                    }
                }
            }

            return null;
        }

        internal static enWebPointType GetWebPointTypeFromTypeString(string type)
        {
            // Matching is exact, case-sensitive string equality, so null, empty, differently cased
            // or unknown strings all return Unknown, which FromJSON treats as rejection.
            if (type != null && type.Length > 0)
            {
                if (type == "boolean") return enWebPointType.Boolean;
                else if (type == "integer") return enWebPointType.Integer;
                else if (type == "float") return enWebPointType.Float;
                else if (type == "integer_list") return enWebPointType.IntegerList;
                else if (type == "set_button") return enWebPointType.SetButton;
                else if (type == "reset_button") return enWebPointType.ResetButton;
                else if (type == "integer_button") return enWebPointType.IntegerButton;
                else if (type == "time_string") return enWebPointType.TimeString;
                else if (type == "date_string") return enWebPointType.DateString;
                else if (type == "integer_timer") return enWebPointType.IntegerTimer;
                else if (type == "json_data_table") return enWebPointType.JSONDataTable;
                else if (type == "integer_bar_graph") return enWebPointType.IntegerBarGraph;
                else if (type == "float_bar_graph") return enWebPointType.FloatBarGraph;
                else if (type == "integer_image_list") return enWebPointType.IntegerImageList;
                else if (type == "string_image_list") return enWebPointType.StringImageList;
                else if (type == "string") return enWebPointType.String;
            }

            return enWebPointType.Unknown;
        }

        internal static WebPointSettings CreateWebPointFromSettings(int id, enWebPointType type, bool writeenabled, string units, JToken settings)
        {
            // Each case forwards the raw settings token unchanged, leaving its interpretation to
            // the chosen subclass. Every type string recognised above has a case, so only Unknown
            // or an enum value without a case reaches default and returns null.
            switch (type)
            {
                case enWebPointType.Boolean:
                    return new BooleanWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.Integer:
                    return new IntegerWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.Float:
                    return new FloatWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.IntegerList:
                    return new IntegerListWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.SetButton:
                    return new SetButtonWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.ResetButton:
                    return new ResetButtonWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.IntegerButton:
                    return new IntegerButtonWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.TimeString:
                    return new TimeStringWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.DateString:
                    return new DateStringWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.IntegerTimer:
                    return new IntegerTimerWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.JSONDataTable:
                    return new JSONDataTableWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.IntegerBarGraph:
                    return new IntegerBarGraphWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.FloatBarGraph:
                    return new FloatBarGraphWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.IntegerImageList:
                    return new IntegerImageListWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.StringImageList:
                    return new StringImageListWebPointSettings(id, type, writeenabled, units, settings);
                case enWebPointType.String:
                    return new StringWebPointSettings(id, type, writeenabled, units, settings);
                default:
                    return null;
            }
        }
    }
}
