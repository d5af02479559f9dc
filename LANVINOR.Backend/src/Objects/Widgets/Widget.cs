/*
 * Turns one widget JSON object into a Widget: FromJSON reads the shared fields, maps the "type"
 * text to an enWidgetType through GetWidgetTypeFromTypeString, and passes type, title, placement
 * flag and the "settings" object to the subclass constructor chosen by a switch on that type.
 * Types with no case of their own, Unknown included, become a plain Widget that keeps only the
 * shared fields. No setters exist, so each instance stays as FromJSON built it.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LANVINOR.Backend.Objects.Widgets
{
    /// <summary>
    /// Base for the typed widgets; instances come from FromJSON, which picks the subclass from the
    /// "type" string. A known type with no class of its own gives a plain Widget.
    /// </summary>
    public class Widget
    {
        #region Properties

        private enWidgetType m_type;
        public enWidgetType Type { get { return m_type; } }

        private string m_title;
        public string Title { get { return m_title; } }

        private bool m_placeOnNewLine;
        public bool PlaceOnNewLine { get { return m_placeOnNewLine; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so a plain Widget is only made by FromJSON's default case or as the base of a
        /// subclass.
        /// </summary>
        protected Widget(enWidgetType type, string title, bool placeonnewline)
        {
            m_type = type;
            m_title = title;
            m_placeOnNewLine = placeonnewline;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads "type", "title", "place_on_new_line" and "settings". Returns null without a
        /// "type"; an unrecognised type string gives a Widget of type Unknown.
        /// </summary>
        public static Widget FromJSON(JObject json)
        {
            // A null json also gives null. A JSON null "type" is not C# null: its Value is null,
            // Convert.ToString gives "" and the result is a Widget of type Unknown.
            if (json != null && json["type"] != null)
            {
                // An object or array under "type" throws here on the JValue cast rather than
                // returning null.
                enWidgetType type = GetWidgetTypeFromTypeString(Convert.ToString(((JValue)json["type"]).Value));

                string title = null;
                if (json["title"] != null)
                {
                    title = Convert.ToString(((JValue)json["title"]).Value);
                }

                bool placeOnNewLine = false;
                if (json["place_on_new_line"] != null)
                {
                    // Convert.ToBoolean takes a JSON bool or the text "true"/"false" in any case;
                    // a JSON null gives false, and other text throws.
                    placeOnNewLine = Convert.ToBoolean(((JValue)json["place_on_new_line"]).Value);
                }

                // A missing or non-object "settings" becomes null here, so every subclass
                // constructor must accept a null settings object.
                JObject settings = json["settings"] as JObject;

                switch (type)
                {
                    case enWidgetType.GeneralAlarmsList:
                        return new GeneralAlarmsListWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralConfigurationList:
                        return new GeneralConfigurationListWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralControlList:
                        return new GeneralControlListWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralCustomList:
                        return new GeneralCustomListWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralLargeSummary:
                        return new GeneralLargeSummaryWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralQuickGraph:
                        return new GeneralQuickGraphWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralRealView:
                        return new GeneralRealViewWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralSettingsList:
                        return new GeneralSettingsListWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralStatusList:
                        return new GeneralStatusListWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralValuesList:
                        return new GeneralValuesListWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.GeneralTemperatureSummary:
                        return new GeneralTemperatureSummaryWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.CamerasDahuaFixedCamera:
                        return new CamerasDahuaFixedCameraWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.CamerasDahuaPTZCamera:
                        return new CamerasDahuaPTZCameraWidget(type, title, placeOnNewLine, settings);
                    case enWidgetType.DairyFarmUbiquitiCamera:
                        return new DairyFarmUbiquitiCameraWidget(type, title, placeOnNewLine, settings);
                    // The settings object is dropped on this path.
                    default:
                        return new Widget(type, title, placeOnNewLine);
                }
            }

            return null;
        }

        /// <summary>
        /// The type string is the snake_case of the enWidgetType name ("general_alarms_list");
        /// underscores and case are ignored. Anything else maps to Unknown.
        /// </summary>
        internal static enWidgetType GetWidgetTypeFromTypeString(string type)
        {
            // An empty string skips the search and returns Unknown.
            if (type != null && type.Length > 0)
            {
                // The first enum member whose name matches is returned, so a type string of
                // "unknown" also yields Unknown.
                foreach (enWidgetType widgetType in Enum.GetValues(typeof(enWidgetType)))
                {
                    // Only underscores are stripped from the input. "General_Alarms_List" becomes
                    // "GeneralAlarmsList" and matches, while "general-alarms-list" keeps its
                    // hyphens, matches nothing and falls through to Unknown.
                    if (string.Equals(widgetType.ToString(), type.Replace("_", ""), StringComparison.OrdinalIgnoreCase))
                    {
                        return widgetType;
                    }
                }
            }

            return enWidgetType.Unknown;
        }

        #endregion
    }
}
