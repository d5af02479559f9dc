// Stand-in for Syncfusion's SfChart for Android (cannot run here): the chart keeps its axes and its
// series with their points; the phone's screen shows each series. No drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Com.Syncfusion.Charts
{
    /// <summary>
    /// The chart holds its axes and a series collection. Each series reads its points by reflection
    /// from ItemsSource through its binding paths, and both Describe and the value axis's
    /// VisibleRange read those points afresh on every call. Only SecondaryAxis is linked back to
    /// the chart, so a NumericalAxis shows its series' range only in that slot.
    /// </summary>
    public enum Visibility { Visible, Gone }
    public enum ChartDock { Bottom, Top, Left, Right }
    public enum ChartLegendIcon { SeriesType }
    public enum DateTimeRangePadding { Auto, Round }
    public enum AxisLabelsIntersectAction { None, MultipleRows }
    public enum AxisElementPosition { Outside, Inside }
    public enum DateTimeIntervalType { Auto, Minutes, Hours, Days, Months, Years }
    public enum ZoomMode { X, Y, XY }

    public class SfChart : global::Android.Views.ViewGroup
    {
        ChartAxis secondary;
        public SfChart(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get => secondary; set { secondary = value; if (value != null) value.Chart = this; } }
        public ChartLegend Legend { get; } = new ChartLegend();
        public ChartBehaviorCollection Behaviors { get; } = new ChartBehaviorCollection();
        public ChartAnnotationCollection Annotations { get; } = new ChartAnnotationCollection();
        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();

        /// <summary>The phone's screen: the value axis's visible range, then each series' label, point count, first and last point.</summary>
        internal IEnumerable<string> Describe() => (SecondaryAxis is NumericalAxis y
            ? new[] { "value axis " + y.VisibleRange.Start.ToString(System.Globalization.CultureInfo.InvariantCulture) + " .. " + y.VisibleRange.End.ToString(System.Globalization.CultureInfo.InvariantCulture) }
            : new string[0]).Concat(Series.Select(s =>
        {
            var p = s.Points().ToList();
            string At((DateTime x, double y) q) => q.x.ToString("yyyy-MM-dd HH:mm") + "=" + q.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return "series \"" + s.Label + "\" " + p.Count + " points" + (p.Count > 0 ? " " + At(p[0]) + " .. " + At(p[^1]) : "");
        }));
    }

    public class ChartAxis : Java.Lang.Object
    {
        internal SfChart Chart;
        public ChartAxisTitle Title { get; } = new ChartAxisTitle();
        public ChartAxisLabelStyle LabelStyle { get; } = new ChartAxisLabelStyle();
        public AxisElementPosition TickPosition { get; set; }
        public bool ShowMajorGridLines { get; set; } = true;
        public AxisLabelsIntersectAction LabelsIntersectAction { get; set; }
        /// <summary>
        /// Never raised here, as no labels are made; SfChart raises it for each axis label it
        /// creates.
        /// </summary>
        public event EventHandler<LabelCreatedEventArgs> LabelCreated;

        public class LabelCreatedEventArgs : EventArgs
        {
            public ChartAxisLabel AxisLabel { get; set; }
        }
    }

    public class ChartAxisLabel : Java.Lang.Object { public Java.Lang.Object LabelContent { get; set; } }
    public class ChartAxisTitle : Java.Lang.Object { public string Text { get; set; } }
    public class ChartAxisLabelStyle : Java.Lang.Object
    {
        public string LabelFormat { get; set; }
        public AxisElementPosition LabelsPosition { get; set; }
    }

    public class DoubleRange : Java.Lang.Object
    {
        public DoubleRange(double start, double end) { Start = start; End = end; }
        public double Start { get; }
        public double End { get; }
    }

    public class NumericalAxis : ChartAxis
    {
        public double? Maximum { get; set; }
        public double? Minimum { get; set; }

        /// <summary>The range shown: Minimum and Maximum where set, else the range of the series' values.</summary>
        public DoubleRange VisibleRange
        {
            get
            {
                var ys = Chart?.Series.SelectMany(s => s.Points()).Select(p => p.y).ToList() ?? new List<double>();
                return new DoubleRange(Minimum ?? (ys.Count > 0 ? ys.Min() : 0), Maximum ?? (ys.Count > 0 ? ys.Max() : 1));
            }
        }
    }

    public class DateTimeAxis : ChartAxis
    {
        public DateTimeIntervalType IntervalType { get; set; }
        public double Interval { get; set; }
        public DateTimeRangePadding RangePadding { get; set; }
    }

    public class ChartLegend : Java.Lang.Object
    {
        public Visibility Visibility { get; set; }
        public ChartDock DockPosition { get; set; }
        public double ItemMarginTop { get; set; }
    }

    public class ChartBehavior : Java.Lang.Object { }

    public class ChartBehaviorCollection : Java.Lang.Object
    {
        readonly List<ChartBehavior> items = new List<ChartBehavior>();
        public void Add(ChartBehavior b) => items.Add(b);
        public ChartBehavior this[int i] => items[i];
    }

    public class ChartTrackballBehavior : ChartBehavior
    {
        public bool ShowLabel { get; set; }
        public bool ShowLine { get; set; }
        /// <summary>
        /// Show and Hide do nothing here; SfChart moves or removes the trackball on the chart.
        /// </summary>
        public void Show(float x, float y) { }
        public void Hide() { }
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool SelectionZoomingEnabled { get; set; }
        public bool ZoomingEnabled { get; set; }
        public ZoomMode ZoomMode { get; set; }
        public bool DoubleTapEnabled { get; set; }
        public bool ScrollingEnabled { get; set; }
    }

    public class ChartAnnotation : Java.Lang.Object { }

    public class ChartAnnotationCollection : Java.Lang.Object
    {
        readonly List<ChartAnnotation> items = new List<ChartAnnotation>();
        public void Add(ChartAnnotation a) => items.Add(a);
    }

    public class ChartAnnotationLabelStyle : Java.Lang.Object { public Color TextColor { get; set; } }

    public class HorizontalLineAnnotation : ChartAnnotation
    {
        public double Y1 { get; set; }
        public string Text { get; set; }
        public Color FillColor { get; set; }
        public Color StrokeColor { get; set; }
        public PathEffect StrokeDashArray { get; set; }
        public ChartAnnotationLabelStyle LabelStyle { get; } = new ChartAnnotationLabelStyle();
    }

    public abstract class ChartSeries : Java.Lang.Object
    {
        public IEnumerable ItemsSource { get; set; }
        public Color Color { get; set; }
        public string Label { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }

        /// <summary>The points, read from ItemsSource through the binding paths.</summary>
        internal IEnumerable<(DateTime x, double y)> Points() =>
            (ItemsSource ?? new object[0]).Cast<object>().Select(o =>
                ((DateTime)o.GetType().GetProperty(XBindingPath).GetValue(o), Convert.ToDouble(o.GetType().GetProperty(YBindingPath).GetValue(o))));
    }

    public class ColumnSeries : ChartSeries { }
    public class FastLineSeries : ChartSeries { public float StrokeWidth { get; set; } }

    public class ChartSeriesCollection : Java.Lang.Object, IEnumerable<ChartSeries>
    {
        readonly List<ChartSeries> items = new List<ChartSeries>();
        public void Add(ChartSeries s) => items.Add(s);
        public void Clear() => items.Clear();
        public IEnumerator<ChartSeries> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
