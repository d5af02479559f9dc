/*
 * Helpers that turn a site page's widget elements and quick-graph data into Android display values
 * and Syncfusion charts. GetBarGraphInformation and GetWidgetValueItem look up an element's ID in
 * the lookup tables held by a SiteWidgets page and return display values through out parameters,
 * falling back to defaults when the ID is absent. CreateChart picks a line or column builder from
 * the graph settings. Each builder configures the axes, copies each data row's values into one
 * SeriesDataItem list per configured line or column, and adds one series per list. On time-series
 * axes, ticks are first formatted as "dd/MM/yyyy HH:mm" so the LabelCreated handlers can parse
 * each label back into a date and replace it with a shorter form chosen by the axis interval.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Media;
using Android.Util;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using LANVINOR.Backend.Objects.WebTransformedValues;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Runtime;
using static Com.Syncfusion.Charts.ChartAxis;
using Com.Syncfusion.Charts;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    /// <summary>
    /// Stateless except for the three public colour fields below, which are read by the bar graph
    /// methods.
    /// </summary>
    public static class WidgetHelper
    {
        /// <summary>
        /// Returns the fill colour, current value and scale bounds for a bar-graph widget. The
        /// element is resolved through widgetsPage, whose settings and point tables must both
        /// contain its WebPoint ID. Only integer and float bar-graph points fill the outputs. Any
        /// other element, point type or missing ID leaves value, min and max at 0 and the colour
        /// green.
        /// </summary>
        public static void GetBarGraphInformation(WidgetElement element, Activity context, SiteWidgetAdapter adapter, SiteWidgets widgetsPage, out double value, out double min, out double max, out Color barColor)
        {
            // Every out parameter is assigned before any branching, so each early exit still
            // returns these defaults.
            barColor = ValueGreen;
            value = 0;
            min = 0;
            max = 0;
            //get the value associated with the webpoint
            if (element != null)
            {
                // Only WebPoint elements are handled; other element types fall through with the
                // defaults.
                switch (element.Type)
                {
                    case enWidgetElementType.WebPoint:
                        WebPointWidgetElement webPointElem = element as WebPointWidgetElement;
                        // Both tables are checked because settings and the live point are stored
                        // separately. A point with only one of the two gives the defaults.
                        if (widgetsPage.webPointSettings.ContainsKey(webPointElem.WebPointID) && widgetsPage.webPoints.ContainsKey(webPointElem.WebPointID))
                        {
                            WebPointSettings settings = widgetsPage.webPointSettings[webPointElem.WebPointID];
                            WebPoint webPoint = widgetsPage.webPoints[webPointElem.WebPointID];

                            // The `as` casts below rely on webPoint.Type matching the concrete
                            // classes of both the point and its settings object.
                            switch (webPoint.Type)
                            {
                                case enWebPointType.IntegerBarGraph:

                                    // Integer bounds and value widen to double, so both bar-graph
                                    // kinds return the same output types.
                                    IntegerBarGraphWebPointSettings intBarGraphSettings = settings as IntegerBarGraphWebPointSettings;
                                    IntegerBarGraphWebPoint intBarGraphWebPoint = webPoint as IntegerBarGraphWebPoint;

                                    //get bar color
                                    if (intBarGraphWebPoint.HasColor)
                                    {
                                        // A point colour is reduced to one of three fixed colours
                                        // by substring match, not parsed as a colour value.
                                        barColor = GetBarGraphValueColor(intBarGraphWebPoint.Color);
                                    }
                                    else
                                    {
                                        barColor = ValueGreen;
                                    }

                                    // Bounds come from the settings, not the point, so the scale
                                    // stays fixed while the value changes.
                                    max = intBarGraphSettings.MaxValue;
                                    min = intBarGraphSettings.MinValue;
                                    // A point with no current value is shown as 0 rather than left
                                    // empty.
                                    if (intBarGraphWebPoint.Value.HasValue)
                                    {
                                        value = intBarGraphWebPoint.Value.Value;
                                    }
                                    else
                                    {
                                        value = 0;
                                    }
                                    break;
                                case enWebPointType.FloatBarGraph:

                                    FloatBarGraphWebPointSettings floatBarGraphSettings = settings as FloatBarGraphWebPointSettings;
                                    FloatBarGraphWebPoint floatBarGraphWebPoint = webPoint as FloatBarGraphWebPoint;

                                    //get bar color
                                    if (floatBarGraphWebPoint.HasColor)
                                    {
                                        barColor = GetBarGraphValueColor(floatBarGraphWebPoint.Color);
                                    }
                                    else
                                    {
                                        barColor = ValueGreen;
                                    }

                                    max = floatBarGraphSettings.MaxValue;
                                    min = floatBarGraphSettings.MinValue;
                                    if (floatBarGraphWebPoint.Value.HasValue)
                                    {
                                        value = floatBarGraphWebPoint.Value.Value;
                                    }
                                    else
                                    {
                                        value = 0;
                                    }
                                    break;
                            }

                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a colour description to one of the three fixed colours by case-sensitive substring
        /// search, with green as the fallback. The checks run in order: "green" wins over "red",
        /// which wins over "yellow". So "darkred" gives ValueRed, "Red" gives ValueGreen, and a
        /// string holding both "red" and "green" gives ValueGreen.
        /// </summary>
        private static Color GetBarGraphValueColor(string colorString)
        {
            if (colorString.Contains("green"))
            {
                return ValueGreen;
            }
            else if (colorString.Contains("red"))
            {
                return ValueRed;
            }
            else if (colorString.Contains("yellow"))
            {
                return ValueYellow;
            }
            else
            {
                return ValueGreen;
            }
        }

        /// <summary>
        /// Palette returned by GetBarGraphValueColor and used as the default bar colour. These are
        /// public static fields, so any assignment elsewhere changes every later result.
        /// </summary>
        public static Color ValueRed = Color.ParseColor("#DC0006");
        public static Color ValueYellow = Color.ParseColor("#FFE812");
        public static Color ValueGreen = Color.ParseColor("#0DB47E");

        /// <summary>
        /// Builds a chart for a RelativeLayout host by choosing the line or column builder from
        /// quickGraphSettings.Type. The passed-in chart is not reused, because each builder creates
        /// a new SfChart. Any other graph type returns null.
        /// </summary>
        public static SfChart CreateChart(Activity context, RelativeLayout graphContent, SfChart chart, WebQuickGraphSettings quickGraphSettings, WebQuickGraphData graphData, int spanType)
        {
            // Resetting the parameter makes the fallthrough return null for unhandled graph types.
            chart = null;

            // The `as` casts assume the Type value matches the settings subclass. A mismatch
            // passes null to the builder.
            switch (quickGraphSettings.Type)
            {
                case enWebQuickGraphType.Line:
                    LineWebQuickGraphSettings lineSettings = quickGraphSettings as LineWebQuickGraphSettings;
                    return CreateLineGraph(context, lineSettings, chart, graphData, spanType);
                case enWebQuickGraphType.Column:
                    ColumnWebQuickGraphSettings columnSettings = quickGraphSettings as ColumnWebQuickGraphSettings;
                    return CreateColumnGraph(context, columnSettings, chart, graphData, spanType);
            }
            // Only reached when Type is neither Line nor Column.
            return chart;
        }

        /// <summary>
        /// Same dispatch as the RelativeLayout overload, for a LinearLayout host.
        /// </summary>
        public static SfChart CreateChart(Activity context, LinearLayout graphContent, SfChart chart, WebQuickGraphSettings quickGraphSettings, WebQuickGraphData graphData, int spanType)
        {
            chart = null;

            switch (quickGraphSettings.Type)
            {
                case enWebQuickGraphType.Line:
                    LineWebQuickGraphSettings lineSettings = quickGraphSettings as LineWebQuickGraphSettings;
                    return CreateLineGraph(context, lineSettings, chart, graphData, spanType);
                case enWebQuickGraphType.Column:
                    ColumnWebQuickGraphSettings columnSettings = quickGraphSettings as ColumnWebQuickGraphSettings;
                    return CreateColumnGraph(context, columnSettings, chart, graphData, spanType);
            }
            return chart;
        }

        /// <summary>
        /// Creates column graph from saved info
        /// </summary>
        private static SfChart CreateColumnGraph(Activity context, ColumnWebQuickGraphSettings columnSettings, SfChart m_chart, WebQuickGraphData graphData, int spanType)
        {
            // A fresh chart is built on every call, so nothing from an earlier chart carries over.
            m_chart = new SfChart(context);

            // Only a time-series x axis gets date ticks and custom labels. Every other axis type
            // gets a plain numeric axis titled from the settings.
            switch (columnSettings.XAxisType)
            {
                case ColumnWebQuickGraphSettings.enXAxisType.TimeSeries:
                    //create primary axis
                    DateTimeAxis xAxis = new DateTimeAxis();

                    // spanType picks the tick spacing: 1 gives 2-hour ticks, 2 and 3 give daily
                    // ticks, 4 gives 2-day ticks, 5 gives 4-day ticks and 6 gives monthly ticks.
                    // Any other value leaves IntervalType and Interval at the library defaults.
                    switch (spanType)
                    {
                        case 1:
                            xAxis.IntervalType = DateTimeIntervalType.Hours;
                            xAxis.Interval = 2;
                            break;
                        case 2:
                            xAxis.IntervalType = DateTimeIntervalType.Days;
                            xAxis.Interval = 1;
                            break;
                        case 3:
                            xAxis.IntervalType = DateTimeIntervalType.Days;
                            xAxis.Interval = 1;
                            break;
                        case 4:
                            xAxis.IntervalType = DateTimeIntervalType.Days;
                            xAxis.Interval = 2;
                            break;
                        case 5:
                            xAxis.IntervalType = DateTimeIntervalType.Days;
                            xAxis.Interval = 4;
                            break;
                        case 6:
                            xAxis.IntervalType = DateTimeIntervalType.Months;
                            xAxis.Interval = 1;
                            break;
                    }


                    //set x axis label
                    xAxis.ShowMajorGridLines = false;
                    xAxis.LabelsIntersectAction = AxisLabelsIntersectAction.MultipleRows;
                    // This exact pattern is what columnXAxisLabelCreated parses with ParseExact.
                    // Changing one without the other makes every label fail to parse and stay in
                    // this long form.
                    xAxis.LabelStyle.LabelFormat = "dd/MM/yyyy HH:mm";
                    // The handler is subscribed on this axis only, and it reads the sender's
                    // IntervalType and Interval to choose each label's format.
                    xAxis.LabelCreated += columnXAxisLabelCreated;

                    // Rounds the axis ends outward to whole interval steps.
                    xAxis.RangePadding = DateTimeRangePadding.Round;
                    m_chart.PrimaryAxis = xAxis;
                    break;
                default:
                    // A numeric x axis gets no LabelCreated handler, so its labels stay as the
                    // library formats them.
                    m_chart.PrimaryAxis = new NumericalAxis();

                    m_chart.PrimaryAxis.Title.Text = columnSettings.XAxisTitle;
                    break;
            }

            //create second axis
            NumericalAxis secondaryAxis = new NumericalAxis();

            secondaryAxis.Title.Text = columnSettings.YAxisTitle;
            // Value labels and ticks sit inside the plot area instead of taking space beside it.
            secondaryAxis.LabelStyle.LabelsPosition = AxisElementPosition.Inside;
            secondaryAxis.TickPosition = AxisElementPosition.Inside;

            m_chart.SecondaryAxis = secondaryAxis;

            m_chart.Legend.Visibility = Visibility.Visible;
            m_chart.Legend.DockPosition = ChartDock.Bottom;
            m_chart.Legend.ItemMarginTop = 9;

            // Adding the trackball is posted to the UI thread. When this method runs off the UI
            // thread, the chart may be returned before the behaviour is attached. On the UI
            // thread, Android runs the action immediately.
            context.RunOnUiThread(() =>
            {
                ChartTrackballBehavior trackBallBehavior = new ChartTrackballBehavior();
                trackBallBehavior.ShowLabel = true;
                trackBallBehavior.ShowLine = true;
                m_chart.Behaviors.Add(trackBallBehavior);
            });

            // Three parallel lists indexed by column position: colour, legend title and data
            // points for each series.
            List<Color> lColors = new List<Color>();
            List<string> lTitles = new List<string>();
            List<List<SeriesDataItem>> lSeriesDataItem = new List<List<SeriesDataItem>>();

            //parse columns and add to lists accordingly
            for (int c = 0; c < columnSettings.Columns.Count; c++)
            {
                ColumnWebQuickGraphSettings.ColumnSettings curColumn = columnSettings.Columns[c];

                // Color.ParseColor throws on a colour string it cannot read, which aborts the
                // whole chart build.
                lColors.Add(Android.Graphics.Color.ParseColor(curColumn.Color));
                lTitles.Add(curColumn.Title);

                //add empty datasets datalist
                List<SeriesDataItem> datalist = new List<SeriesDataItem>();
                // One list per column is created even if it receives no data, so every configured
                // column gets a series and a legend entry.
                lSeriesDataItem.Add(datalist);
            }

            //save the data
            for (int d = 0; d < graphData.Data.Count; d++)
            {
                // Each data row holds one timestamp and a list of values whose index matches the
                // column order in the settings.
                WebQuickGraphData.DataItem dataItem = graphData.Data[d];

                //parse data and add to lists accordingly
                for (int l = 0; l < lSeriesDataItem.Count; l++)
                {
                    // Values[l] is read for every column index, so each row needs at least as many
                    // values as there are columns. Null values are skipped, so series can end up
                    // with different lengths.
                    if (dataItem.Values[l].HasValue)
                    {
                        // The stored timestamp is treated as time in the system zone with ID "NZ"
                        // and converted to UTC. That result is then shifted to the device's local
                        // time zone, which gives the time placed on the x axis.
                        DateTime newTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dataItem.Timestamp, "NZ", "UTC");
                        // The conversion runs per value here. The line builder does it once per
                        // row instead, with the same result.
                        DateTime localTime = newTime.ToLocalTime();

                        //add datahere
                        lSeriesDataItem[l].Add(new SeriesDataItem(localTime, dataItem.Values[l].Value));
                    }
                }
            }

            //add series
            for (int s = 0; s < lSeriesDataItem.Count; s++)
            {
                //add series
                AddColumnSeries(m_chart, lColors[s], lSeriesDataItem[s], lTitles[s]);
            }


            // Series are added in column order, so the legend follows the order of the settings.
            return m_chart;
        }

        /// <summary>
        /// Rewrites each time-axis label of a column chart into a short form that depends on the
        /// axis interval. The label arrives formatted as "dd/MM/yyyy HH:mm". It is parsed back into
        /// a date, and its content is replaced with the year, "MMM d", "MMM" or "H:mm".
        /// </summary>
        private static void columnXAxisLabelCreated(object sender, LabelCreatedEventArgs e)
        {
            // LabelContent is converted back to text because the replacement format depends on the
            // tick's date and time.
            string existingLabel = e.AxisLabel.LabelContent.ToString();
            DateTime date = DateTime.Now;

            try
            {
                // ParseExact with the invariant culture must use the same pattern set on the axis.
                // A mismatch throws and drops to the catch below.
                date = DateTime.ParseExact(existingLabel, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
                // The `as` cast assumes the handler is attached only to DateTimeAxis instances,
                // which the column builder ensures.
                switch ((sender as DateTimeAxis).IntervalType)
                {
                    case DateTimeIntervalType.Hours:
                        // With 2-hour ticks, the first tick of a day falls at hour 0 or 1. That
                        // tick shows the year on the first of January, the day ("Mar 5") on other
                        // days, and the time ("14:00") on all later ticks.
                        if (date.Hour < 2 && date.Month == 1 && date.Day == 1)
                        {
                            e.AxisLabel.LabelContent = date.ToString("yyyy", CultureInfo.InvariantCulture);
                        }
                        else if (date.Hour < 2)
                        {
                            e.AxisLabel.LabelContent = date.ToString("MMM d", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            e.AxisLabel.LabelContent = date.ToString("H:mm", CultureInfo.InvariantCulture);
                        }
                        break;
                    case DateTimeIntervalType.Days:
                        // With a 4-day step, the first January tick can fall anywhere from day 1
                        // to day 4, with a 2-day step on day 1 or 2, and with a 1-day step on day
                        // 1. Either way only that first tick is labelled with the year.
                        if (date.Month == 1 && date.Day <= (sender as DateTimeAxis).Interval)
                        {
                            e.AxisLabel.LabelContent = date.ToString("yyyy", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            e.AxisLabel.LabelContent = date.ToString("MMM d", CultureInfo.InvariantCulture);
                        }
                        break;
                    case DateTimeIntervalType.Months:
                        // Monthly ticks show the year in January and a short month name otherwise.
                        if (date.Month == 1)
                        {
                            e.AxisLabel.LabelContent = date.ToString("yyyy", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            e.AxisLabel.LabelContent = date.ToString("MMM", CultureInfo.InvariantCulture);
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                // Any exception leaves the label in its long "dd/MM/yyyy HH:mm" form and only
                // writes a message to the console.
                Console.WriteLine("LABEL CREATED EXCEPTION: The Label Content was unable to be converted to a DateTime object. Please check label content and/or format.");
            }
        }

        /// <summary>
        /// Creates line graph from saved info
        /// </summary>
        private static SfChart CreateLineGraph(Activity context, LineWebQuickGraphSettings lineSettings, SfChart m_chart, WebQuickGraphData graphData, int spanType)
        {
            // Same structure as the column builder, but with finer tick spacing, optional fixed
            // value-axis bounds and horizontal guide lines.
            m_chart = new SfChart(context);

            switch (lineSettings.XAxisType)
            {
                case LineWebQuickGraphSettings.enXAxisType.TimeSeries:
                    //create primary axis
                    DateTimeAxis xAxis = new DateTimeAxis();
                    // spanType picks the tick spacing: 1 gives 5-minute ticks, 2 gives hourly
                    // ticks, 3 gives 3-hour ticks, 4 gives 24-hour ticks, 5 gives 2-day ticks and
                    // 6 gives monthly ticks. XAxis_LabelCreated checks these intervals, so its
                    // rules must change with them.
                    switch (spanType)
                    {
                        case 1:
                            xAxis.IntervalType = DateTimeIntervalType.Minutes;
                            xAxis.Interval = 5;
                            break;
                        case 2:
                            xAxis.IntervalType = DateTimeIntervalType.Hours;
                            xAxis.Interval = 1;
                            break;
                        case 3:
                            xAxis.IntervalType = DateTimeIntervalType.Hours;
                            xAxis.Interval = 3;
                            break;
                        case 4:
                            xAxis.IntervalType = DateTimeIntervalType.Hours;
                            xAxis.Interval = 24;
                            break;
                        case 5:
                            xAxis.IntervalType = DateTimeIntervalType.Days;
                            xAxis.Interval = 2;
                            break;
                        case 6:
                            xAxis.IntervalType = DateTimeIntervalType.Months;
                            xAxis.Interval = 1;
                            break;
                    }
                    // Overlapping labels wrap onto extra rows instead of being hidden.
                    xAxis.LabelsIntersectAction = AxisLabelsIntersectAction.MultipleRows;


                    // Must match the pattern parsed in XAxis_LabelCreated.
                    xAxis.LabelStyle.LabelFormat = "dd/MM/yyyy HH:mm";
                    // This handler differs from the column chart's because the line spans use
                    // different interval values.
                    xAxis.LabelCreated += XAxis_LabelCreated;



                    xAxis.RangePadding = DateTimeRangePadding.Round;
                    m_chart.PrimaryAxis = xAxis;
                    break;
                default:
                    m_chart.PrimaryAxis = new NumericalAxis();
                    m_chart.PrimaryAxis.Title.Text = lineSettings.XAxisTitle;
                    break;
            }


            //create second axis
            NumericalAxis secondaryAxis = new NumericalAxis();

            secondaryAxis.Title.Text = lineSettings.YAxisTitle;
            if (lineSettings != null)
            {
                // Bounds are fixed only when both minimum and maximum are given. With only one of
                // them, the axis keeps its automatic range.
                if (lineSettings.ValueAxisMaximum.HasValue && lineSettings.ValueAxisMinimum.HasValue)
                {
                    secondaryAxis.Maximum = lineSettings.ValueAxisMaximum.Value;
                    secondaryAxis.Minimum = lineSettings.ValueAxisMinimum.Value;
                }
            }

            secondaryAxis.LabelStyle.LabelsPosition = AxisElementPosition.Inside;
            secondaryAxis.TickPosition = AxisElementPosition.Inside;

            m_chart.SecondaryAxis = secondaryAxis;

            // Guides come from the settings. The loop reads Count, so the list must not be null.
            List<LineWebQuickGraphSettings.GuideSettings> lGuides = lineSettings.Guides;
            //loop through guides to add each guideline onto the graph
            for (int g = 0; g < lGuides.Count; g++)
            {
                LineWebQuickGraphSettings.GuideSettings curSetting = lGuides[g];
                // A guide without a value is skipped entirely, since it has no height to draw at.
                if (curSetting.Value.HasValue)
                {
                    HorizontalLineAnnotation horizAnnotation = new HorizontalLineAnnotation
                    {
                        Y1 = curSetting.Value.Value
                    };

                    if (curSetting.Label != null)
                    {
                        horizAnnotation.Text = curSetting.Label;
                    }

                    if (curSetting.LineColor != null)
                    {
                        horizAnnotation.FillColor = Android.Graphics.Color.ParseColor(curSetting.LineColor);
                    }

                    // Guides are drawn dashed, with 8-pixel dashes and 8-pixel gaps.
                    horizAnnotation.StrokeDashArray = new DashPathEffect(new[] { 8f, 8f }, 0f);

                    // Line, fill and label text share one colour: the guide's own colour, or black
                    // when it has none.
                    if (curSetting.LineColor != null)
                    {
                        horizAnnotation.FillColor = Android.Graphics.Color.ParseColor(curSetting.LineColor);
                        horizAnnotation.StrokeColor = Android.Graphics.Color.ParseColor(curSetting.LineColor);
                        horizAnnotation.LabelStyle.TextColor = Android.Graphics.Color.ParseColor(curSetting.LineColor);
                    }
                    else
                    {
                        horizAnnotation.FillColor = Android.Graphics.Color.ParseColor("#000000");
                        horizAnnotation.StrokeColor = Android.Graphics.Color.ParseColor("#000000");
                        horizAnnotation.LabelStyle.TextColor = Android.Graphics.Color.ParseColor("#000000");
                    }


                    // Each guide becomes a separate horizontal annotation at its Y value.
                    m_chart.Annotations.Add(horizAnnotation);
                }
            }



            // Legend sits below the plot, with a 9-unit top margin on each item.
            m_chart.Legend.Visibility = Visibility.Visible;
            m_chart.Legend.DockPosition = ChartDock.Bottom;
            m_chart.Legend.ItemMarginTop = 9;

            // Same UI-thread posting as in the column builder, so the trackball may be attached
            // after the chart is returned.
            context.RunOnUiThread(() =>
            {
                ChartTrackballBehavior trackBallBehavior = new ChartTrackballBehavior();
                trackBallBehavior.ShowLabel = true;
                trackBallBehavior.ShowLine = true;
                m_chart.Behaviors.Add(trackBallBehavior);
            });

            //assign variables
            List<Color> lColors = new List<Color>();
            List<string> lTitles = new List<string>();
            List<List<SeriesDataItem>> lSeriesDataItem = new List<List<SeriesDataItem>>();


            for (int i = 0; i < lineSettings.Lines.Count; i++)
            {
                LineWebQuickGraphSettings.LineSettings curLine = lineSettings.Lines[i];

                // Invalid colour strings make ParseColor throw, which aborts the chart build.
                lColors.Add(Android.Graphics.Color.ParseColor(curLine.Color));
                lTitles.Add(curLine.Title);

                //add empty datasets datalist
                List<SeriesDataItem> datalist = new List<SeriesDataItem>();
                lSeriesDataItem.Add(datalist);

            }

            //iterate through data; the inner loop only runs to lSeriesDataItem.Count so every series has a line setting
            for (int d = 0; d < graphData.Data.Count; d++)
            {
                WebQuickGraphData.DataItem dataItem = graphData.Data[d];

                // The timestamp is read as time in the system zone "NZ", converted to UTC and then
                // to device local time. This is done once per row, because every value in the row
                // shares it.
                DateTime newTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dataItem.Timestamp, "NZ", "UTC");
                DateTime localTime = newTime.ToLocalTime();

                //adds series value if it has a valid value
                for (int l = 0; l < lSeriesDataItem.Count; l++)
                {
                    // A null value leaves a gap in that line's series only. The other lines still
                    // get their point for this row.
                    if (dataItem.Values[l].HasValue)
                    {
                        lSeriesDataItem[l].Add(new SeriesDataItem(localTime, dataItem.Values[l].Value));
                    }
                }
            }

            //send off to be rendered onto graph
            for (int s = 0; s < lSeriesDataItem.Count; s++)
            {
                // FastLineSeries is used for each line, in the order of the settings.
                AddLineSeries(m_chart, lColors[s], lSeriesDataItem[s], lTitles[s]);
            }

            return m_chart;
        }

        /// <summary>
        /// Rewrites each time-axis label of a line chart according to the axis interval, as in the
        /// column handler. It also covers 5-minute ticks and treats the 24-hour step of span 4
        /// specially. Labels must arrive in "dd/MM/yyyy HH:mm" format.
        /// </summary>
        private static void XAxis_LabelCreated(object sender, LabelCreatedEventArgs e)
        {
            DateTime date = new DateTime();
            string existingLabel;

            try
            {
                existingLabel = e.AxisLabel.LabelContent.ToString();
                // A mismatch with the axis LabelFormat throws here, which sends control to the
                // catch and leaves the label unchanged.
                date = DateTime.ParseExact(existingLabel, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
                switch ((sender as DateTimeAxis).IntervalType)
                {
                    case DateTimeIntervalType.Minutes:
                        // With 5-minute ticks, the first tick after midnight falls in minutes 0 to
                        // 4. That tick shows the year on the first of January and the day
                        // elsewhere. Every other tick shows the time.
                        if (date.Month == 1 && date.Day == 1 && date.Hour == 0 && date.Minute < 5)
                        {
                            e.AxisLabel.LabelContent = date.ToString("yyyy", CultureInfo.InvariantCulture);
                        }
                        else if (date.Hour == 0 && date.Minute < 5)
                        {
                            e.AxisLabel.LabelContent = date.ToString("MMM d", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            e.AxisLabel.LabelContent = date.ToString("H:mm", CultureInfo.InvariantCulture);
                        }
                        break;
                    case DateTimeIntervalType.Hours:

                        // A midnight tick, or any tick on a 24-hour axis, shows only the year when
                        // it falls on the first of January. The `break` exits the whole switch, so
                        // none of the rules below apply.
                        if (date.Hour == 0 || (sender as DateTimeAxis).Interval == 24)
                        {
                            if (date.Month == 1 && date.Day == 1)
                            {
                                e.AxisLabel.LabelContent = date.ToString("yyyy", CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                        // 24-hour ticks always show date and time on two lines. On the 3-hour
                        // axis, ticks at hour 1 or 2 do the same, so a day change is still marked
                        // when no tick lands on midnight. For example, a 02:00 tick becomes "Mar
                        // 5" with " 2:00" on the next line.
                        if ((sender as DateTimeAxis).Interval == 24 ||
                            ((sender as DateTimeAxis).Interval != 1 && (date.Hour == 1 || date.Hour == 2)))
                        {
                            e.AxisLabel.LabelContent = date.ToString("MMM d\n H:mm", CultureInfo.InvariantCulture);
                        }
                        else if (date.Hour == 0)
                        {
                            // A midnight tick on an hourly or 3-hour axis shows just the day;
                            // every other tick shows the time.
                            e.AxisLabel.LabelContent = date.ToString("MMM d", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            e.AxisLabel.LabelContent = date.ToString("H:mm", CultureInfo.InvariantCulture);
                        }
                        break;
                    case DateTimeIntervalType.Days:
                        // With 2-day ticks, the first January tick lands on day 1 or 2, and only
                        // that tick shows the year.
                        if ((date.Month == 1 && date.Day < 3))
                        {
                            e.AxisLabel.LabelContent = date.ToString("yyyy", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            e.AxisLabel.LabelContent = date.ToString("MMM d", CultureInfo.InvariantCulture);
                        }
                        break;
                    case DateTimeIntervalType.Months:
                        // Monthly ticks show the year in January and a short month name otherwise.
                        if (date.Month == 1)
                        {
                            e.AxisLabel.LabelContent = date.ToString("yyyy", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            e.AxisLabel.LabelContent = date.ToString("MMM", CultureInfo.InvariantCulture);
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                // Parse failures and other exceptions are only logged, so the label keeps its
                // unmodified text.
                Console.WriteLine("LABEL CREATED EXCEPTION: The Label Content was unable to be converted to a DateTime object. Please check label content and/or format.");
            }

        }

        /// <summary>
        /// Adds/appends a new column series to the chart
        /// </summary>
        private static void AddColumnSeries(Com.Syncfusion.Charts.SfChart chart, Android.Graphics.Color color, List<SeriesDataItem> data, string legendLabel)
        {
            // Builds one column series bound to the given points and appends it, so calling order
            // sets legend order.
            ChartSeriesCollection chartSeriesCollection = chart.Series;

            ColumnSeries series = new ColumnSeries();
            series.ItemsSource = data;
            series.Color = color;
            series.Label = legendLabel;
            series.LegendIcon = ChartLegendIcon.SeriesType;
            // Binding paths name the SeriesDataItem properties by string. Renaming Time or Value
            // without changing these strings leaves the series with no points.
            series.XBindingPath = "Time";
            series.YBindingPath = "Value";

            chartSeriesCollection.Add(series);
        }

        /// <summary>
        /// Adds/appends new line series to chart
        /// </summary>
        private static void AddLineSeries(Com.Syncfusion.Charts.SfChart chart, Android.Graphics.Color color, List<SeriesDataItem> data, string legendLabel)
        {
            // Line counterpart of AddColumnSeries. It uses FastLineSeries with a 1-unit stroke and
            // the same property bindings.
            FastLineSeries series = new FastLineSeries();
            series.ItemsSource = data;
            series.Color = color;
            series.Label = legendLabel;
            series.LegendIcon = ChartLegendIcon.SeriesType;
            series.StrokeWidth = 1;
            series.XBindingPath = "Time";
            series.YBindingPath = "Value";

            chart.Series.Add(series);
        }

        /// <summary>
        /// Point type bound by the chart series through the property names "Time" and "Value".
        /// </summary>
        public class SeriesDataItem
        {
            /// <summary>
            /// For time-series charts this holds the device-local time produced by the builders.
            /// </summary>
            public DateTime Time { get; set; }
            public double Value { get; set; }

            public SeriesDataItem(DateTime time, double value)
            {
                Time = time;
                Value = value;
            }
        }








        /// <summary>
        /// Returns the text, colour, edit flag and optional dashed underline for a value widget.
        /// The element is resolved through widgetsPage's lookup tables by WebPoint ID or
        /// transformed-value ID. If the ID is missing from either table, the defaults stay: grey
        /// text, "--", not editable, no underline.
        /// </summary>
        public static void GetWidgetValueItem(WidgetElement element, Activity context, SiteWidgetAdapter adapter, SiteWidgets widgetsPage, out string HTMLValue, out bool canEdit, out Color textColor, out ShapeDrawable underlineDraw)
        {
            // Every out parameter is assigned first, so each path returns at least these defaults.
            underlineDraw = null;

            textColor = Color.ParseColor("#4e4e4e");
            canEdit = false;
            // "--" is the placeholder shown when no value is found. It still passes through
            // ShrinkSuperScripts, which returns it unchanged.
            HTMLValue = "--";


            //get the value associated with the webpoint
            if (element != null)
            {
                switch (element.Type)
                {
                    case Backend.enWidgetElementType.WebPoint:
                        WebPointWidgetElement webPointElem = element as WebPointWidgetElement;
                        // Both the settings and the live point must be present, as in
                        // GetBarGraphInformation.
                        if (widgetsPage.webPointSettings.ContainsKey(webPointElem.WebPointID) && widgetsPage.webPoints.ContainsKey(webPointElem.WebPointID))
                        {
                            WebPointSettings settings = widgetsPage.webPointSettings[webPointElem.WebPointID];
                            WebPoint webPoint = widgetsPage.webPoints[webPointElem.WebPointID];

                            //check the colour too
                            if (webPoint.HasColor)
                            {
                                try
                                {
                                    // A point colour that ParseColor rejects falls back to a fixed
                                    // colour instead of failing the widget.
                                    textColor = Color.ParseColor(webPoint.Color);
                                }
                                catch (Exception exp)
                                {
                                    // This fallback only applies when a colour was given but could
                                    // not be parsed. A point with no colour keeps the default
                                    // grey.
                                    textColor = Color.ParseColor("#0db47e");
                                }
                            }

                            // Write-enabled points get a dashed outline of 3-pixel dashes and
                            // 3-pixel gaps, drawn in the text colour chosen above. The order
                            // matters: the colour must be resolved before it is copied into the
                            // paint.
                            if (settings.WriteEnabled)
                            {
                                //check if it is write enabled and get the drawable to underline the value
                                float[] dash = new float[] { 3, 3 };

                                // Converts 2 dp to whole pixels for the current screen. At a
                                // density of 2.0 that is 4 pixels, and the cast drops any
                                // fraction.
                                int padding_2 = (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 2, context.Resources.DisplayMetrics);

                                underlineDraw = new ShapeDrawable(new RectShape());
                                underlineDraw.Paint.SetStyle(Paint.Style.Stroke);
                                underlineDraw.Paint.StrokeWidth = padding_2;
                                // The dash lengths are in pixels and are not scaled by density,
                                // unlike the stroke width.
                                underlineDraw.Paint.SetPathEffect(new DashPathEffect(dash, 0));
                                underlineDraw.Paint.Color = textColor;

                                //data table values don't get the write enabled underline
                                if (webPoint.Type == enWebPointType.JSONDataTable)
                                {
                                    // Data-table points keep canEdit true but are shown without
                                    // the underline. After this, HTMLValue is set to whatever
                                    // GlobalHelperMethods.GetWebPointValue outputs for the point
                                    // and its settings, replacing the "--" default.
                                    underlineDraw = null;
                                }

                                canEdit = true;
                            }

                            //convert to displayable value
                            GlobalHelperMethods.GetWebPointValue(webPoint, settings, out HTMLValue);
                        }
                        break;
                    case Backend.enWidgetElementType.WebTransformedValue:

                        WebTransformedValueWidgetElement webTVElem = element as WebTransformedValueWidgetElement;
                        if (widgetsPage.webTransformedValues.ContainsKey(webTVElem.WebTransformedValueID)
                            && widgetsPage.webTransformedValueSettings.ContainsKey(webTVElem.WebTransformedValueID))
                        {
                            WebTransformedValue webTV = widgetsPage.webTransformedValues[webTVElem.WebTransformedValueID];
                            WebTransformedValueSettings settings = widgetsPage.webTransformedValueSettings[webTVElem.WebTransformedValueID];

                            // Only the alarm-last-set-timestamp kind is handled. Other
                            // transformed-value types keep the "--" text and the default colour.
                            switch (webTV.Type)
                            {
                                case enWebTransformedValueType.AlarmLastSetTimestamp:

                                    AlarmLastSetTimestampWebTV ALSTWebTV = webTV as AlarmLastSetTimestampWebTV;
                                    AlarmLastSetTimestampWebTVSettings ALSTWebTVSettings = settings as AlarmLastSetTimestampWebTVSettings;

                                    //check the colour too
                                    if (ALSTWebTV.HasColor)
                                    {
                                        // Unlike the WebPoint branch, this parse has no fallback,
                                        // so an unreadable colour string throws out of the method.
                                        textColor = Color.ParseColor(ALSTWebTV.Color);
                                    }

                                    // The value is shown as stored, with no formatting step. After
                                    // the switch, ShrinkSuperScripts runs on the text whenever an
                                    // element was given.
                                    HTMLValue = ALSTWebTV.Value;
                                    break;
                            }
                        }

                        break;
                }
                //shrink superscripts and subscripts
                HTMLValue = ShrinkSuperScripts(HTMLValue);
            }
        }

        /// <summary>
        /// Wraps the contents of the first subscript, or else the first superscript, in
        /// &lt;small&gt; tags so it renders smaller. Only one pair is changed. If a &lt;sub&gt;
        /// pair exists, superscripts are left untouched, and null input is returned as null.
        /// Example: "m&lt;sup&gt;3&lt;/sup&gt;" becomes
        /// "m&lt;sup&gt;&lt;small&gt;3&lt;/small&gt;&lt;/sup&gt;".
        /// </summary>
        private static string ShrinkSuperScripts(string previous)
        {
            if (previous != null)
            {
                // Both tags must be present. A string with only an opening or only a closing tag
                // is returned unchanged.
                if (previous.Contains("<sub>") && previous.Contains("</sub>"))
                {
                    string replacement = previous;
                    // Adding 5, the length of "<sub>", places the opening tag right after it. In
                    // "H<sub>2</sub>", that is index 6.
                    int startIndex = replacement.IndexOf("<sub>") + 5;
                    replacement = replacement.Insert(startIndex, "<small>");
                    // The closing index is found after the first insertion, so it already includes
                    // the 7 added characters.
                    int endIndex = replacement.IndexOf("</sub>");
                    replacement = replacement.Insert(endIndex, "</small>");
                    return replacement;
                }
                else if (previous.Contains("<sup>") && previous.Contains("</sup>"))
                {
                    string replacement = previous;
                    // Same steps as the subscript branch. In "m<sup>3</sup>", "<small>" goes in at
                    // index 6, and "</sup>" then sits at index 14, where "</small>" is inserted.
                    int startIndex = replacement.IndexOf("<sup>") + 5;
                    replacement = replacement.Insert(startIndex, "<small>");
                    int endIndex = replacement.IndexOf("</sup>");
                    replacement = replacement.Insert(endIndex, "</small>");
                    return replacement;
                }
            }

            // Reached for null input and for text without a complete sub or sup pair.
            return previous;
        }
    }
}
