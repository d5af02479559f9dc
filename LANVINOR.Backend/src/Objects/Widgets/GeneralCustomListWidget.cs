/*
 * Turns a JSON settings object into the three lists that a custom list widget shows: named single
 * points, tables of points laid out by row and column, and buttons placed left or right. All the
 * work happens once, in the constructor. It reads the optional sections "single_points", "tables"
 * and "buttons" in that order and fills private lists, which the properties expose. Each point
 * string goes through WidgetElement.CreateWidgetElement. A null result drops single points and
 * buttons, but in a table cell it becomes a null placeholder so that column positions stay
 * aligned.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.Objects.Widgets
{
    /// <summary>
    /// Adds only the parsed content to the base Widget; type, title and the new-line flag go
    /// straight to the base constructor.
    /// </summary>
    public class GeneralCustomListWidget : Widget
    {
        #region Defining Classes

        /// <summary>
        /// Name may be null because the "name" key is optional, while Point is never null for items
        /// built by the constructor.
        /// </summary>
        public class SinglePointItem
        {
            public string Name;
            public WidgetElement Point;
        }

        /// <summary>
        /// NamesHeading labels the column of row names and may be null; every row parsed from an
        /// array or object of columns has at least Headings.Count cells.
        /// </summary>
        public class Table
        {
            public string NamesHeading;
            public List<string> Headings;
            public List<TableRow> Rows;
        }

        /// <summary>
        /// Name may be null, and Columns may contain null entries that stand for empty cells at
        /// that index.
        /// </summary>
        public class TableRow
        {
            public string Name;
            /// <summary>
            /// The constructor replaces this list with its own empty list, so the initializer only
            /// matters for rows made elsewhere.
            /// </summary>
            public List<ColumnItem> Columns = new List<ColumnItem>();
        }

        /// <summary>
        /// A cell with no usable point is stored as a null ColumnItem in the row, not as a
        /// ColumnItem with a null Point.
        /// </summary>
        public class ColumnItem
        {
            public WidgetElement Point;
        }

        /// <summary>
        /// The constructor falls back to Right whenever the JSON does not ask for Left.
        /// </summary>
        public enum enButtonPosition
        {
            Right,
            Left
        }

        public class ButtonItem
        {
            public enButtonPosition Position;
            public WidgetElement Button;
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// These lists start empty and are filled only in the constructor, in the order their JSON
        /// entries appear.
        /// </summary>
        private List<SinglePointItem> m_singlePoints = new List<SinglePointItem>();
        private List<Table> m_tables = new List<Table>();
        private List<ButtonItem> m_buttons = new List<ButtonItem>();

        #endregion

        #region Properties

        /// <summary>
        /// The getter hands out the live list, so a caller that changes it changes the widget; the
        /// internal setter replaces the whole list.
        /// </summary>
        public List<SinglePointItem> SinglePoints
        {
            get { return this.m_singlePoints; }
            internal set { this.m_singlePoints = value; }
        }

        public List<Table> Tables
        {
            get { return this.m_tables; }
            internal set { this.m_tables = value; }
        }

        public List<ButtonItem> Buttons
        {
            get { return this.m_buttons; }
            internal set { this.m_buttons = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds single points, tables and buttons from their sections; each section is optional
        /// and a missing one leaves its list empty.
        /// </summary>
        internal GeneralCustomListWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            // A null or empty settings object leaves all three lists empty without error.
            if (settings != null && settings.Count >= 1)
            {
                // A section of any other JSON type is ignored, as if it were absent.
                if (settings["single_points"] != null && settings["single_points"] is JArray)
                {
                    // Children<JObject> skips array entries that are not objects, such as strings
                    // or numbers.
                    foreach (var pointToken in (settings["single_points"] as JArray).Children<JObject>())
                    {
                        // Entries with no "point" key are dropped silently.
                        if(pointToken["point"] != null)
                        {
                            // Name is optional here, unlike the other list widgets, so a single
                            // point may carry a null name.
                            string name = null;
                            if(pointToken["name"] != null)
                            {
                                // Throws if "name" is an object or array; a JSON null name becomes
                                // an empty string, because Convert.ToString turns a null value
                                // into "".
                                name = Convert.ToString(((JValue)pointToken["name"]).Value);
                            }
                            // The cast throws if "point" is an object or array, ending
                            // construction of the widget.
                            WidgetElement point = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)pointToken["point"]).Value));

                            // A null element drops the entry, so SinglePoints can be shorter than
                            // the JSON array.
                            if (point != null)
                            {
                                this.m_singlePoints.Add(new SinglePointItem() { Name = name, Point = point});
                            }
                        }
                    }
                }

                if (settings["tables"] != null && settings["tables"] is JArray)
                {
                    foreach (var tableToken in (settings["tables"] as JArray).Children<JObject>())
                    {
                        // A table is added even with no headings or rows, so empty tables can
                        // appear in the list.
                        Table table = new Table() { Headings = new List<string>(), NamesHeading = null, Rows = new List<TableRow>() };

                        // A names heading that is an object or array is ignored and stays null,
                        // whereas a non-scalar single point name would throw.
                        if (tableToken["names_heading"] != null && tableToken["names_heading"] is JValue)
                        {
                            table.NamesHeading = Convert.ToString(((JValue)tableToken["names_heading"]).Value);
                        }

                        if (tableToken["headings"] != null && tableToken["headings"] is JArray)
                        {
                            // Only scalar heading entries are kept.
                            foreach (var headingToken in (tableToken["headings"] as JArray).Children<JValue>())
                            {
                                // A JSON null heading comes through as a JValue and becomes an
                                // empty string here.
                                table.Headings.Add(Convert.ToString(headingToken.Value));
                            }
                        }

                        // Headings are read before rows because each row's column count depends on
                        // Headings.Count.
                        if (tableToken["rows"] != null && tableToken["rows"] is JArray)
                        {
                            foreach (var rowToken in (tableToken["rows"] as JArray).Children<JObject>())
                            {
                                // Rows are kept without a name or columns; a row with no "columns"
                                // has an empty column list.
                                TableRow row = new TableRow() { Name = null, Columns = new List<ColumnItem>()};

                                // A non-scalar row name is ignored, leaving Name null.
                                if (rowToken["name"] != null && rowToken["name"] is JValue)
                                {
                                    row.Name = Convert.ToString(((JValue)rowToken["name"]).Value);
                                }

                                // A scalar "columns" value matches neither branch below, so the
                                // row keeps no columns at all, even when the table has headings.
                                if (rowToken["columns"] != null)
                                {
                                    if (rowToken["columns"] is JArray)
                                    {
                                        #region Parsing Columns as JArray

                                        JArray columns = rowToken["columns"] as JArray;

                                        // The column count is the larger of the heading count and
                                        // the given columns, so no columns are lost. Example: 3
                                        // headings and 5 columns give 5 items; 3 headings and 1
                                        // column give 3 items, the last two null.
                                        int columnCount = columns.Count;
                                        if (table.Headings.Count > columnCount)
                                        {
                                            columnCount = table.Headings.Count;
                                        }

                                        // Cells past the end of the JSON array get null, and so do
                                        // entries that are JSON null, scalars or arrays.
                                        for (int i = 0; i < columnCount; i++)
                                        {
                                            ColumnItem column = null;
                                            // A null column is added for each missing or unusable
                                            // entry so positions stay aligned with the headings.
                                            if (i < columns.Count && columns[i] != null && columns[i] is JObject)
                                            {
                                                JObject columnToken = columns[i] as JObject;
                                                // A point that is missing or not a scalar leaves
                                                // this cell null.
                                                if (columnToken["point"] != null && columnToken["point"] is JValue)
                                                {
                                                    // The point value is passed on as text, so a numeric
                                                    // point arrives in its string form.
                                                    WidgetElement point = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)columnToken["point"]).Value));

                                                    if(point != null)
                                                    {
                                                        column = new ColumnItem() { Point = point};
                                                    }
                                                }
                                            }

                                            // The cell is added even when it is null, so
                                            // row.Columns.Count always equals columnCount.
                                            row.Columns.Add(column);
                                        }

                                        #endregion
                                    }
                                    else if (rowToken["columns"] is JObject)
                                    {
                                        #region Parsing Columns as JObject

                                        JObject columns = rowToken["columns"] as JObject;

                                        // For the object form the count reaches the highest index
                                        // key, so keys "0" and "5" give a count of 6 and indices 1
                                        // to 4 get null columns; the "5" entry is read.
                                        int columnCount = columns.Count;
                                        // Only keys that parse as integers can raise the count,
                                        // and a key raises it only when it is at or past the
                                        // current count.
                                        foreach (JProperty property in columns.Properties())
                                        {
                                            if (int.TryParse(property.Name, out int index) && index >= columnCount)
                                            {
                                                columnCount = index + 1;
                                            }
                                        }
                                        // Padding to the headings then works as in the array form:
                                        // keys "0" and "1" with 4 headings give 4 cells, the last
                                        // two null.
                                        if (table.Headings.Count > columnCount)
                                        {
                                            columnCount = table.Headings.Count;
                                        }

                                        // Only keys written exactly as i.ToString() are looked up,
                                        // so other keys never yield a cell.
                                        for (int i = 0; i < columnCount; i++)
                                        {
                                            ColumnItem column = null;
                                            // Object form is keyed by the column index as text,
                                            // e.g. "0", "1".
                                            if (columns[i.ToString()] != null && columns[i.ToString()] is JObject)
                                            {
                                                JObject columnToken = columns[i.ToString()] as JObject;
                                                if (columnToken["point"] != null && columnToken["point"] is JValue)
                                                {
                                                    WidgetElement point = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)columnToken["point"]).Value));

                                                    if (point != null)
                                                    {
                                                        column = new ColumnItem() { Point = point };
                                                    }
                                                }
                                            }

                                            // Null placeholders keep each position equal to its
                                            // key, so the cell under key "3" lands at index 3.
                                            row.Columns.Add(column);
                                        }

                                        #endregion
                                    }
                                }

                                // Every object row is kept, even one whose cells are all null.
                                table.Rows.Add(row);
                            }
                        }

                        // The table is added only once fully built; an exception from a later cast
                        // ends the constructor, so no widget is returned half-filled.
                        this.m_tables.Add(table);
                    }
                }

                if (settings["buttons"] != null && settings["buttons"] is JArray)
                {
                    // As above, non-object entries are skipped.
                    foreach (var buttonToken in (settings["buttons"] as JArray).Children<JObject>())
                    {
                        // A button needs a "point" key; a "position" alone is not enough.
                        if(buttonToken["point"] != null)
                        {
                            string position = null;
                            if(buttonToken["position"] != null)
                            {
                                // The cast throws if "position" is not a scalar.
                                position = Convert.ToString(((JValue)buttonToken["position"]).Value);
                            }
                            // Throws if "point" is an object or array, like the single point cast.
                            WidgetElement point = WidgetElement.CreateWidgetElement(Convert.ToString(((JValue)buttonToken["point"]).Value));

                            if (point != null)
                            {
                                // Any position other than "left", in any letter case, including a
                                // missing one, means Right.
                                enButtonPosition ePosition = enButtonPosition.Right;
                                // Example: "LEFT" or "Left" gives Left, while "center" gives
                                // Right; a JSON null position arrives as an empty string and also
                                // gives Right.
                                if(position != null && position.ToLower() == "left")
                                {
                                    ePosition = enButtonPosition.Left;
                                }
                                
                                // Buttons keep their JSON order, so on the same side an earlier
                                // entry comes first in the list.
                                this.m_buttons.Add(new ButtonItem() { Position = ePosition, Button = point });
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
