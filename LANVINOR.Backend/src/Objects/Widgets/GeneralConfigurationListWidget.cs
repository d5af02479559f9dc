/*
 * Builds a configuration table from a JSON settings object: a list of named controls, a list of
 * column headings, and rows of settings with one cell per heading. The constructor reads headings
 * before the settings rows, because each row's width is the heading count. The text of each
 * control and each setting cell goes to WidgetElement.CreateWidgetElement. Entries with an empty
 * name or a null element are dropped. The three lists are exposed through properties with internal
 * setters, so only this assembly can replace a whole list.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralConfigurationListWidget : Widget
    {
        #region Defining Classes

        public class ControlItem
        {
            public string Name;
            public WidgetElement Control;
        }

        /// <summary>
        /// One table row. For rows built by the constructor, Items holds exactly one entry per
        /// heading, in heading order.
        /// </summary>
        public class SettingsRow
        {
            public string Name;
            public List<SettingItem> Items = new List<SettingItem>();
        }

        /// <summary>
        /// A null SettingItem in a row marks a cell with no usable setting. A non-null one always
        /// carries a non-null Setting.
        /// </summary>
        public class SettingItem
        {
            public WidgetElement Setting;
        }

        #endregion
        
        #region Member Variables

        private List<ControlItem> m_controls = new List<ControlItem>();
        private List<string> m_headings = new List<string>();
        private List<SettingsRow> m_settings = new List<SettingsRow>();

        #endregion

        #region Properties

        public List<ControlItem> Controls
        {
            get { return this.m_controls; }
            internal set { this.m_controls = value; }
        }

        public List<string> Headings
        {
            get { return this.m_headings; }
            internal set { this.m_headings = value; }
        }

        public List<SettingsRow> Settings
        {
            get { return this.m_settings; }
            internal set { this.m_settings = value; }
        }

        #endregion
        
        #region Constructors

        internal GeneralConfigurationListWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if (settings != null && settings.Count >= 1)
            {
                // This block must run before the settings block. The row loops use
                // m_headings.Count, whatever order the keys have in the JSON.
                if(settings["headings"] != null && settings["headings"] is JArray)
                {
                    // Children<JValue>() yields only primitive entries, so objects and arrays are
                    // skipped. A JSON null is a JValue whose Value is null, and Convert.ToString
                    // turns it into an empty heading.
                    foreach (var headingToken in (settings["headings"] as JArray).Children<JValue>())
                    {
                        this.m_headings.Add(Convert.ToString(headingToken.Value));
                    }
                }

                if (settings["controls"] != null && settings["controls"] is JArray)
                {
                    // Only object entries are visited. An entry is dropped without error if it
                    // lacks "name" or "point", if its name converts to an empty string (as a JSON
                    // null does), or if CreateWidgetElement returns null.
                    foreach (var controlToken in (settings["controls"] as JArray).Children<JObject>())
                    {
                        if (controlToken["name"] != null && controlToken["point"] != null)
                        {
                            string name = Convert.ToString(((JValue)controlToken["name"]).Value);
                            WidgetElement control = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)controlToken["point"]).Value));

                            if (name != null && name.Length > 0 && control != null)
                            {
                                this.m_controls.Add(new ControlItem() { Name = name, Control = control});
                            }
                        }
                    }
                }

                if (settings["settings"] != null && settings["settings"] is JArray)
                {
                    foreach (var settingToken in (settings["settings"] as JArray).Children<JObject>())
                    {
                        if (settingToken["name"] != null && settingToken["values"] != null)
                        {
                            string name = Convert.ToString(((JValue)settingToken["name"]).Value);
                            
                            // valueCount only decides whether the row is created. Empty values, or
                            // values that are neither an array nor an object, skip the row. The
                            // row's width still comes from the heading count.
                            int valueCount = 0;
                            if (settingToken["values"] is JArray)
                            {
                                valueCount = (settingToken["values"] as JArray).Count;
                            }
                            else if(settingToken["values"] is JObject)
                            {
                                valueCount = (settingToken["values"] as JObject).Count;
                            }

                            if (name != null && name.Length > 0 && valueCount > 0)
                            {
                                SettingsRow row = new SettingsRow() { Name = name, Items = new List<SettingItem>()};

                                // In array form, cell i is read from position i. Example with
                                // headings A, B, C and values [{"setting":"x"}, 5]: cell 0 gets an
                                // item if CreateWidgetElement accepts "x". Cell 1 is null because
                                // 5 is not an object. Cell 2 is null because the array is too
                                // short.
                                if (settingToken["values"] is JArray)
                                {
                                    #region Parsing Setting Row Values as JArray

                                    JArray settingRow = settingToken["values"] as JArray;
                                    for (int i = 0; i < this.m_headings.Count; i++)
                                    {
                                        SettingItem item = null;
                                        // The i < Count test keeps the indexer in range when there
                                        // are fewer values than headings. Values past the heading
                                        // count are never read.
                                        if(i < settingRow.Count && settingRow[i] != null && settingRow[i] is JObject)
                                        {
                                            JObject setting = settingRow[i] as JObject;
                                            if(setting["setting"] != null)
                                            {
                                                WidgetElement settingValue = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)setting["setting"]).Value));
                                                if (settingValue != null)
                                                {
                                                    item = new SettingItem() { Setting = settingValue };
                                                }
                                            }
                                        }

                                        // A null is added for an unusable cell, so Items stays
                                        // aligned with Headings by index.
                                        row.Items.Add(item);
                                    }
                                    #endregion
                                }
                                else if (settingToken["values"] is JObject)
                                {
                                    #region Parsing Setting Row Values as JObject

                                    // In object form, cell i is looked up by its index as a string
                                    // key. So {"1":{"setting":"y"}} with three headings gives
                                    // null, an item, null. A missing key returns null from the
                                    // indexer, and keys outside "0" to Count-1 are ignored.
                                    JObject settingRow = settingToken["values"] as JObject;
                                    for (int i = 0; i < this.m_headings.Count; i++)
                                    {
                                        SettingItem item = null;
                                        if (settingRow[i.ToString()] != null && settingRow[i.ToString()] is JObject)
                                        {
                                            JObject setting = settingRow[i.ToString()] as JObject;
                                            if (setting["setting"] != null)
                                            {
                                                WidgetElement settingValue = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)setting["setting"]).Value));
                                                if (settingValue != null)
                                                {
                                                    item = new SettingItem() { Setting = settingValue };
                                                }
                                            }
                                        }

                                        row.Items.Add(item);
                                    }
                                    #endregion
                                }

                                // With no headings the row is still added, with an empty Items
                                // list.
                                this.m_settings.Add(row);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
