/*
 * Widget that lists named alarms, each with a status element and an optional last-trip-time
 * element, plus an optional reset-button element, all built from settings JSON in the constructor.
 * Each element string is passed to WidgetElement.CreateWidgetElement. An alarm is kept only when
 * it has a non-empty name and a non-null status element.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralAlarmsListWidget : Widget
    {
        /// <summary>
        /// The fields are public, so callers can change an alarm entry after the widget is built.
        /// LastTripTime is null when the JSON entry had no last_trip_time.
        /// </summary>
        public class AlarmSettings
        {
            public string Name;
            public WidgetElement Status;
            public WidgetElement LastTripTime;
        }

        #region Properties

        /// <summary>
        /// The list starts empty, and the property hands out this same List instance, so callers
        /// can add or remove alarms.
        /// </summary>
        private List<AlarmSettings> m_alarms = new List<AlarmSettings>();
        /// <summary>
        /// General Alarm Settings
        /// </summary>
        public List<AlarmSettings> Alarms { get { return m_alarms; } }
        
        private WidgetElement m_resetButton;
        /// <summary>
        /// Widget Element for Reset Button
        /// </summary>
        public WidgetElement ResetButton { get { return m_resetButton; } }


        #endregion

        #region Constructor

        internal GeneralAlarmsListWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if ((settings != null) && (settings.Count >= 1))
            {
                if ((settings["alarms"] != null) && (settings["alarms"] is JArray))
                {
                    // Children<JObject> yields only object entries, so strings or numbers inside
                    // the alarms array are skipped. The order of the array is kept in m_alarms.
                    foreach (JObject jalarm in ((JArray)settings["alarms"]).Children<JObject>())
                    {
                        if ((jalarm["name"] != null) && (jalarm["status"] != null))
                        {
                            string name = Convert.ToString(((JValue)jalarm["name"]).Value);
                            WidgetElement status = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jalarm["status"]).Value));

                            WidgetElement lastTripTime = null;
                            if (jalarm["last_trip_time"] != null)
                            {
                                lastTripTime = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)jalarm["last_trip_time"]).Value));
                            }

                            if ((name != null) && (name.Length > 0) && (status != null))
                            {
                                m_alarms.Add(new AlarmSettings
                                {
                                    Name = name,
                                    Status = status,
                                    LastTripTime = lastTripTime
                                });
                            }
                        }
                    }
                }
                // The is JValue test keeps an object or array under reset_button from reaching the
                // cast; in that case ResetButton stays null.
                if ((settings["reset_button"] != null) && (settings["reset_button"] is JValue))
                {
                    m_resetButton = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)settings["reset_button"]).Value));
                }
            }
        }

        #endregion

    }
}
