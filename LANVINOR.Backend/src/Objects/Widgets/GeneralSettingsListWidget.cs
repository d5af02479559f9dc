/*
 * Parses column headings and rows of settings from a JSON settings object into a table with one
 * cell per heading in every row. Headings are read first because each row's width is the heading
 * count. A row needs a non-empty name and at least one value. Each cell's "setting" text is turned
 * into an element by WidgetElement.CreateWidgetElement. Unusable cells become null entries, so
 * cell indexes keep matching heading indexes.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class GeneralSettingsListWidget : Widget
    {
        #region Defining Classes

        /// <summary>
        /// For rows built by the constructor, Items always has Headings.Count entries. An entry is
        /// null where that column had no usable setting.
        /// </summary>
        public class SettingsRow
        {
            public string Name;
            public List<SettingItem> Items = new List<SettingItem>();
        }

        /// <summary>
        /// A non-null SettingItem always has a non-null Setting. Missing cells are represented by a
        /// null SettingItem instead.
        /// </summary>
        public class SettingItem
        {
            public WidgetElement Setting;
        }

        #endregion

        #region Member Variables

        private List<string> m_headings = new List<string>();
        private List<SettingsRow> m_settings = new List<SettingsRow>();

        #endregion

        #region Properties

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

        internal GeneralSettingsListWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if (settings != null && settings.Count >= 1)
            {
                // This block must run before the settings block, because both row loops take their
                // length from m_headings.Count.
                if (settings["headings"] != null && settings["headings"] is JArray)
                {
                    // Only primitive entries are taken. A JSON null becomes an empty heading
                    // through Convert.ToString, and objects or arrays are skipped.
                    foreach (var headingToken in (settings["headings"] as JArray).Children<JValue>())
                    {
                        this.m_headings.Add(Convert.ToString(headingToken.Value));
                    }
                }

                if (settings["settings"] != null && settings["settings"] is JArray)
                {
                    foreach (var settingToken in (settings["settings"] as JArray).Children<JObject>())
                    {
                        // Non-object rows are skipped. So are rows lacking "name" or "values", and
                        // rows whose name converts to an empty string.
                        if (settingToken["name"] != null && settingToken["values"] != null)
                        {
                            string name = Convert.ToString(((JValue)settingToken["name"]).Value);

                            // valueCount only gates creation of the row. Empty values, or values
                            // of any other token type, skip it.
                            int valueCount = 0;
                            if (settingToken["values"] is JArray)
                            {
                                valueCount = (settingToken["values"] as JArray).Count;
                            }
                            else if (settingToken["values"] is JObject)
                            {
                                valueCount = (settingToken["values"] as JObject).Count;
                            }

                            if (name != null && name.Length > 0 && valueCount > 0)
                            {
                                SettingsRow row = new SettingsRow() { Name = name, Items = new List<SettingItem>() };

                                // In array form, cell i is read from position i. With headings A,
                                // B, C and values [{"setting":"x"}], cell 0 gets an item if
                                // CreateWidgetElement accepts "x", and cells 1 and 2 are null.
                                if (settingToken["values"] is JArray)
                                {
                                    #region Parsing Setting Row Values as JArray

                                    JArray settingRow = settingToken["values"] as JArray;
                                    for (int i = 0; i < this.m_headings.Count; i++)
                                    {
                                        SettingItem item = null;
                                        // The i < Count test keeps the indexer in range for short
                                        // arrays. Values beyond the heading count are never read.
                                        if (i < settingRow.Count && settingRow[i] != null && settingRow[i] is JObject)
                                        {
                                            JObject setting = settingRow[i] as JObject;
                                            // The "setting" value must be a primitive. An object
                                            // or array there leaves the cell null instead of being
                                            // converted.
                                            if (setting["setting"] != null && setting["setting"] is JValue)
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
                                else if (settingToken["values"] is JObject)
                                {
                                    #region Parsing Setting Row Values as JObject

                                    // In object form, cell i is looked up by the key i.ToString().
                                    // So {"2":{"setting":"z"}} with three headings gives null,
                                    // null, an item. A missing key returns null from the indexer
                                    // rather than throwing.
                                    JObject settingRow = settingToken["values"] as JObject;
                                    for (int i = 0; i < this.m_headings.Count; i++)
                                    {
                                        SettingItem item = null;
                                        if (settingRow[i.ToString()] != null && settingRow[i.ToString()] is JObject)
                                        {
                                            JObject setting = settingRow[i.ToString()] as JObject;
                                            if (setting["setting"] != null && setting["setting"] is JValue)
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

                                // With no headings, the row is still added with an empty Items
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
