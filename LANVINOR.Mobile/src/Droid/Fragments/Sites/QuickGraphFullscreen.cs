/*
 * Shows one quick graph full screen for the site and graph IDs it is given, reading its settings
 * from the hosting activity and fetching data for a window one chosen span long. Back and Forward
 * step the window by one span, and the options menu changes the span or fixes the value axis
 * range. Every fetch runs on a background task, and view changes are posted to the UI thread.
 * LoadData replaces the chart behind a full overlay. UpdateData is driven by a one-minute timer
 * that starts after the first successful load; it refreshes the latest window while the old chart
 * stays shown. The window, span index and axis range are fields shared by all these paths, and on
 * success both fetch paths take the window from the returned data.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Syncfusion.Charts;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Webkit;
using Android.Support.V7.App;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    /// <summary>
    /// Must be hosted by QuickGraphFullscreenActivity, because OnCreateView casts Activity to it.
    /// </summary>
    public class QuickGraphFullscreen : Android.Support.V4.App.Fragment
    {
        private string title;
        private int graphID;
        private int siteID;
        private View view;
        /// <summary>
        /// Container the chart is added to; OnCreateView sets its height to a 4:3 ratio of the
        /// screen width.
        /// </summary>
        private LinearLayout graphContent;

        private SiteWidgets siteWidgets;

        /// <summary>
        /// Current chart, null until the first successful load; each load passes it to CreateChart
        /// and keeps the chart that call returns.
        /// </summary>
        private SfChart m_chart;

        /// <summary>
        /// Settings of this graph, taken from the hosting activity; its Type picks which label
        /// array is used.
        /// </summary>
        private WebQuickGraphSettings webQuickGraphSettings;

        private string backArrow = "◀";
        private string forwardArrow = "▶";
        /// <summary>
        /// Labels for line graphs. selectedItem indexes this array, columnTimelineChoices and
        /// spanTypes alike, so all three must keep the same length and order.
        /// </summary>
        private string[] lineTimelineChoices = { "1 Hour", "12 Hours", "1 Day", "1 Week", "1 Month", "1 Year" };
        private string[] columnTimelineChoices = { "1 Day", "1 Week", "2 Weeks", "1 Month", "2 Months", "1 Year" };
        /// <summary>
        /// Span type passed to the date helpers for each label index; for example, index 2 passes
        /// 3.
        /// </summary>
        private int[] spanTypes = {1,2,3,4,5,6};
        /// <summary>
        /// Index of the chosen span. Unless it is restored from saved state, OnCreateView replaces
        /// it with 2 for line graphs or 1 for column graphs.
        /// </summary>
        private int selectedItem = 2;

        /// <summary>
        /// Start and end of the window the chart shows; Back steps from the start, while Forward,
        /// the timer and the saved state use the end.
        /// </summary>
        private DateTime startTimeSpan;
        private DateTime endTimeSpan;

        /// <summary>
        /// Keeps Forward disabled through EnableButtons once one more step would reach the current
        /// time.
        /// </summary>
        private bool nextShouldStayDisabled = false;
        /// <summary>
        /// Created on the first successful LoadData of a view; stopped in OnPause and started again
        /// in OnResume.
        /// </summary>
        private System.Timers.Timer graphUpdateTimer;

        private TextView backTextView;
        private TextView nextTextView;
        private TextView graphTitleTextView;

        /// <summary>
        /// Value axis range chosen in the scale dialog; reapplied after every reload only when both
        /// values are set, and cleared each time the view is created.
        /// </summary>
        private double? upper = null;
        private double? lower = null;

        /// <summary>
        /// True from view creation until the first successful LoadData, which then creates the
        /// refresh timer.
        /// </summary>
        private bool initialLoad = false;

        public QuickGraphFullscreen() { } // empty constructor crashed trhough device rotation and gave sup exception if omitted

        /// <summary>
        /// Saves the IDs, the span index and the end of the window, the end only down to the
        /// minute: an end of 14:37:52 is restored as 14:37:00. The start is recomputed from it.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("title", title);
            outState.PutInt("graphID", graphID);
            outState.PutInt("siteID", siteID);
            outState.PutInt("selectedItem", selectedItem);
            outState.PutInt("endTimeYear", endTimeSpan.Year);
            outState.PutInt("endTimeMonth", endTimeSpan.Month);
            outState.PutInt("endTimeDay", endTimeSpan.Day);
            outState.PutInt("endTimeHour", endTimeSpan.Hour);
            outState.PutInt("endTimeMinute", endTimeSpan.Minute);
        }

        /// <summary>
        /// The timer pauses with the fragment, so no refresh runs while it is paused.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (graphUpdateTimer != null)
            {
                graphUpdateTimer.Stop();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            if (graphUpdateTimer != null)
            {
                graphUpdateTimer.Start();
            }
        }

        /// <summary>
        /// Arguments are kept only in fields; after recreation through the empty constructor they
        /// come back from the saved state read in OnCreateView.
        /// </summary>
        public QuickGraphFullscreen(string title, int graphID, int siteID)
        {
            this.siteID = siteID;
            this.title = title;
            this.graphID = graphID;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Lets this fragment add the scale and timeline items through OnCreateOptionsMenu.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_quick_graph_fullscreen, container, false);
            
            graphContent = view.FindViewById<LinearLayout>(Resource.Id.graphContent);
            // Marks the next successful load as the first for this view, so that load starts the
            // refresh timer.
            initialLoad = true;

            backTextView = view.FindViewById<TextView>(Resource.Id.backTextView);
            nextTextView = view.FindViewById<TextView>(Resource.Id.nextTextView);
            graphTitleTextView = view.FindViewById<TextView>(Resource.Id.graphTitle);

            // The height is the width divided by 1.333, giving a 4:3 area; a 1080 px wide screen
            // gives 810 px.
            graphContent.LayoutParameters.Height = (int)(Activity.Resources.DisplayMetrics.WidthPixels/1.3333333f);
            graphContent.RequestLayout();

            var endTimeStamp = System.DateTime.Now;

            // On restore, the saved span index and end replace the defaults, and the end gets zero
            // seconds.
            if(savedInstanceState != null)
            {
                selectedItem = savedInstanceState.GetInt("selectedItem");
                title = savedInstanceState.GetString("title");
                graphID = savedInstanceState.GetInt("graphID");
                siteID = savedInstanceState.GetInt("siteID");
                endTimeStamp = new DateTime(
                    savedInstanceState.GetInt("endTimeYear"),
                    savedInstanceState.GetInt("endTimeMonth"),
                    savedInstanceState.GetInt("endTimeDay"),
                    savedInstanceState.GetInt("endTimeHour"),
                    savedInstanceState.GetInt("endTimeMinute"),0
                    );
            }

            // graphID indexes the activity's settings, so the activity must hold them before this
            // view is created.
            webQuickGraphSettings = ((QuickGraphFullscreenActivity)Activity).WebQuickGraphSettings[graphID];
            // Fresh views start at 1 Day for line graphs and 1 Week for column graphs; other types
            // keep index 2.
            if(savedInstanceState == null)
            {
                if (webQuickGraphSettings.Type == enWebQuickGraphType.Line) { selectedItem = 2; }
                else if (webQuickGraphSettings.Type == enWebQuickGraphType.Column) { selectedItem = 1; }
            }

            graphTitleTextView.Text = webQuickGraphSettings.Title;

            // The buttons name the span they step by, such as Back 1 Day; types other than line
            // and column keep the layout's labels.
            switch (webQuickGraphSettings.Type)
            {
                case enWebQuickGraphType.Line:
                    backTextView.Text = backArrow + " Back " + lineTimelineChoices[selectedItem];
                    nextTextView.Text = "Forward " + lineTimelineChoices[selectedItem] + " " + forwardArrow;
                    break;
                case enWebQuickGraphType.Column:
                    backTextView.Text = backArrow + " Back " + columnTimelineChoices[selectedItem];
                    nextTextView.Text = "Forward " + columnTimelineChoices[selectedItem] + " " + forwardArrow;
                    break;
            }

            // Forward starts disabled when one step past the end would reach or pass the current
            // time.
            if(GlobalHelperMethods.IncrementDateTime(endTimeStamp,spanTypes[selectedItem],webQuickGraphSettings) >= System.DateTime.Now) { nextShouldStayDisabled = true; }
            
            DateTime startTimeStamp = GlobalHelperMethods.DecrementDateTime(endTimeStamp, spanTypes[selectedItem],webQuickGraphSettings);
            // The asked window stands until the data comes, so a save or a Back before then (or
            // after a failed load) steps from it.
            startTimeSpan = startTimeStamp;
            endTimeSpan = endTimeStamp;
            LoadData(webQuickGraphSettings, startTimeStamp, endTimeStamp);

            backTextView.Click += BackTextView_Click;
            nextTextView.Click += NextTextView_Click;
            // The axis range is not restored with the view, so the first chart keeps the range
            // CreateChart gives it.
            upper = null;
            lower = null;

            return view;
        }

        /// <summary>
        /// Dims both buttons to 40% alpha while a fetch runs, so no new step starts from a window
        /// that is about to change.
        /// </summary>
        private void DisableButtons()
        {
            nextTextView.Enabled = false;
            nextTextView.Alpha = 0.4f;
            backTextView.Enabled = false;
            backTextView.Alpha = 0.4f;
        }

        /// <summary>
        /// Back is always enabled again; Forward is enabled only while nextShouldStayDisabled is
        /// false.
        /// </summary>
        private void EnableButtons()
        {
            if (!nextShouldStayDisabled)
            {
                nextTextView.Enabled = true;
                nextTextView.Alpha = 1.0f;
            }
            backTextView.Enabled = true;
            backTextView.Alpha = 1.0f;
        }

        /// <summary>
        /// Shows the trackball at the finger while it is down or moving, and hides it on any other
        /// action, such as lifting the finger.
        /// </summary>
        void M_chart_Touch(object sender, View.TouchEventArgs e)
        {
            try
            {
                if (e.Event.Action == MotionEventActions.Down || e.Event.Action == MotionEventActions.Move)
                {
                    // Behaviors[0] is taken to be the trackball; if it is anything else, the cast
                    // gives null and the catch below swallows the error.
                    float x = e.Event.GetX();
                    float y = e.Event.GetY();

                    (m_chart.Behaviors[0] as ChartTrackballBehavior).Show(x, y);

                    // On a move, the scroll view scrolls by 1.5 times the vertical distance from
                    // the first historical sample. A finger going up from 300 to 280 scrolls down
                    // by 30, so a vertical drag on the chart still scrolls the page.
                    if (e.Event.Action == MotionEventActions.Move && e.Event.HistorySize > 0)
                    {
                        float historicalY = e.Event.GetHistoricalY(0);

                        ScrollView scroll = view.FindViewById<ScrollView>(Resource.Id.scrollView);
                        scroll.SmoothScrollBy(0, (int)((historicalY - y) * 1.5));
                    }
                }
                else
                    (m_chart.Behaviors[0] as ChartTrackballBehavior).Hide();

                // Leaving Handled false lets the chart process the touch as well, so zoom and pan
                // keep working.
                e.Handled = false;
            }
            catch (Exception ex)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Loads the window that starts at the current end and is one step long.
        /// </summary>
        private void NextTextView_Click(object sender, EventArgs e)
        {

            var endTimeStamp = System.DateTime.Now;
            // Looks two steps ahead because after this load the end will be one step later. With
            // one-day steps, an end of yesterday 10:00 and a current time of today 12:00 give
            // tomorrow 10:00, which is past now, so Forward stays disabled once the new window is
            // shown.
            if (GlobalHelperMethods.IncrementDateTime(GlobalHelperMethods.IncrementDateTime(endTimeSpan, spanTypes[selectedItem], webQuickGraphSettings),
                spanTypes[selectedItem], webQuickGraphSettings) >= endTimeStamp) { nextShouldStayDisabled = true; }

            // endTimeSpan itself changes only when the fetch succeeds, and then from the returned
            // data.
            var startTimeStamp = endTimeSpan;
            var endTimeSpanTemp = GlobalHelperMethods.IncrementDateTime(endTimeSpan, spanTypes[selectedItem], webQuickGraphSettings);
            LoadData(webQuickGraphSettings, startTimeStamp, endTimeSpanTemp);
        }

        private void BackTextView_Click(object sender, EventArgs e)
        {
            // Stepping back always leaves a later window, so Forward can be enabled again when
            // this load finishes.
            nextShouldStayDisabled = false;

            // The new window ends where the shown one starts and is one step long.
            var startTimeStamp = GlobalHelperMethods.DecrementDateTime(startTimeSpan, spanTypes[selectedItem], webQuickGraphSettings);
            LoadData(webQuickGraphSettings, startTimeStamp, startTimeSpan);
        }

        /// <summary>
        /// Fetches the given window and rebuilds the chart. The old chart is removed and the
        /// overlay shown first, so on failure the area stays empty while the window fields keep
        /// their old values.
        /// </summary>
        private void LoadData(WebQuickGraphSettings quickGraphSettings, DateTime startTimeStamp, DateTime endTimeStamp)
        {
            Task.Factory.StartNew(() =>
            {
                Activity.RunOnUiThread(() =>
                {
                    DisableButtons();
                    ShowLoading();
                    graphContent.RemoveAllViews();
                });

                enResult result = enResult.GeneralFailure;

                WebQuickGraphData webQuickGraphData;
                // A synchronous call, made on the task's thread so the UI thread does not wait for
                // it.
                result = Controller.GetWebQuickGraphData(siteID, quickGraphSettings.ID, 500, startTimeStamp, endTimeStamp, out webQuickGraphData);

                if (result == enResult.Success)
                {
                    // The server's timestamps, not the requested ones, become the shown window
                    // that later steps start from.
                    startTimeSpan = webQuickGraphData.StartTimestamp;
                    endTimeSpan = webQuickGraphData.EndTimestamp;

                    m_chart = WidgetHelper.CreateChart(Activity, graphContent, m_chart, quickGraphSettings, webQuickGraphData, spanTypes[selectedItem]);
                    // On every reload, a range set in the scale dialog overrides the axis range
                    // CreateChart gives.
                    if(upper.HasValue && lower.HasValue)
                    {
                        (m_chart.SecondaryAxis as NumericalAxis).Maximum = upper.Value;
                        (m_chart.SecondaryAxis as NumericalAxis).Minimum = lower.Value;
                    }

                    //dont ask why, but without this bizzare chart behaviour happens and/or crash
                    m_chart.Touch -= M_chart_Touch;
                    // Adding right after the removal keeps a single subscription when CreateChart
                    // returns the same chart object again.
                    m_chart.Touch += M_chart_Touch;

                    Activity.RunOnUiThread(() =>
                    {
                        // A new zoom-pan behavior is added on each successful load, while the
                        // touch handler still looks up the trackball at index 0.
                        ChartZoomPanBehavior zoomingBehavior = new ChartZoomPanBehavior()
                        {
                            SelectionZoomingEnabled = false,
                            ZoomingEnabled = true,
                            ZoomMode = ZoomMode.XY,
                            DoubleTapEnabled = true,
                            ScrollingEnabled = true
                        };

                        m_chart.Behaviors.Add(zoomingBehavior);

                        // The buttons come back only once the chart is ready, with Forward still
                        // subject to nextShouldStayDisabled.
                        EnableButtons();
                        HideLoading();
                        graphContent.AddView(m_chart);

                        // Only the first successful load of a view creates the timer; if that load
                        // fails, a later successful Back, Forward or span change creates it.
                        if (initialLoad)
                        {
                            graphUpdateTimer = new System.Timers.Timer();

                            // 60000 ms, so the refresh check runs once a minute.
                            graphUpdateTimer.Interval = 60000;
                            graphUpdateTimer.Elapsed += GraphUpdateTimer_Elapsed;
                            graphUpdateTimer.Start();

                            initialLoad = false;
                        }
                    });
                }
                else
                {
                    // On failure the buttons are re-enabled so a step can be tried again; the
                    // dialog is shown only when the helper returns one for this result.
                    Activity.RunOnUiThread(() =>
                    {
                        EnableButtons();
                        HideLoading();
                        AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(Activity, result);

                        if(alert != null)
                        {
                            alert.Show();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Refreshes only when the graph shows the latest window, meaning one more step would pass
        /// now, and no load runs (Back is disabled while one does); older windows are left as they
        /// are. The timer is stopped while this runs and always restarted in finally, so ticks do
        /// not overlap.
        /// </summary>
        private void GraphUpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            graphUpdateTimer.Stop();
            try
            {
                if (backTextView.Enabled && GlobalHelperMethods.IncrementDateTime(endTimeSpan,spanTypes[selectedItem],webQuickGraphSettings) >= System.DateTime.Now)
                {
                    nextShouldStayDisabled = true;
                    // The window is rolled forward to end now, and Forward stays disabled because
                    // no later window exists.
                    endTimeSpan = System.DateTime.Now;

                    // The new start is one span before now.
                    var startTimeStamp =  GlobalHelperMethods.DecrementDateTime(endTimeSpan, spanTypes[selectedItem], webQuickGraphSettings);
                    UpdateData(webQuickGraphSettings, startTimeStamp, endTimeSpan);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                graphUpdateTimer.Start();
            }
        }

        /// <summary>
        /// Same fetch as LoadData, but the old chart stays visible under a small progress bar and
        /// is swapped only when the new one is ready. It never starts the timer, and on failure it
        /// leaves the old chart in place.
        /// </summary>
        private void UpdateData(WebQuickGraphSettings quickGraphSettings, DateTime startTimeStamp, DateTime endTimeStamp)
        {
            Task.Factory.StartNew(() =>
            {
                Activity.RunOnUiThread(() =>
                {
                    DisableButtons();
                    ShowUpdateLoading();
                });

                enResult result = enResult.GeneralFailure;

                WebQuickGraphData webQuickGraphData;
                result = Controller.GetWebQuickGraphData(siteID, quickGraphSettings.ID, 500, startTimeStamp, endTimeStamp, out webQuickGraphData);

                if (result == enResult.Success)
                {
                    startTimeSpan = webQuickGraphData.StartTimestamp;
                    endTimeSpan = webQuickGraphData.EndTimestamp;

                    m_chart = WidgetHelper.CreateChart(Activity, graphContent, m_chart, quickGraphSettings, webQuickGraphData, spanTypes[selectedItem]);
                    if (upper.HasValue && lower.HasValue)
                    {
                        (m_chart.SecondaryAxis as NumericalAxis).Maximum = upper.Value;
                        (m_chart.SecondaryAxis as NumericalAxis).Minimum = lower.Value;
                    }

                    m_chart.Touch -= M_chart_Touch;
                    m_chart.Touch += M_chart_Touch;

                    Activity.RunOnUiThread(() =>
                    {
                        ChartZoomPanBehavior zoomingBehavior = new ChartZoomPanBehavior()
                        {
                            SelectionZoomingEnabled = false,
                            ZoomingEnabled = true,
                            ZoomMode = ZoomMode.XY,
                            DoubleTapEnabled = true,
                            ScrollingEnabled = true
                        };

                        m_chart.Behaviors.Add(zoomingBehavior);

                        EnableButtons();
                        HideUpdateLoading();
                        // Removing just before adding swaps the charts with no empty gap in
                        // between.
                        graphContent.RemoveAllViews();
                        graphContent.AddView(m_chart);
                    });
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {
                        EnableButtons();
                        HideUpdateLoading();
                        AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(Activity, result);

                        if (alert != null)
                        {
                            alert.Show();
                        }
                    });
                }
            });
        }

        private void ShowUpdateLoading()
        {
            view.FindViewById<ProgressBar>(Resource.Id.updateProgress).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Invisible keeps the bar's space in the layout, unlike HideLoading, which uses Gone.
        /// </summary>
        private void HideUpdateLoading()
        {
            view.FindViewById<ProgressBar>(Resource.Id.updateProgress).Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// The full overlay is brought to the front so it covers the chart area during a LoadData
        /// fetch.
        /// </summary>
        private void ShowLoading()
        {
            view.FindViewById<LinearLayout>(Resource.Id.progressContent).Visibility = ViewStates.Visible;
            view.FindViewById<LinearLayout>(Resource.Id.progressContent).BringToFront();
        }

        private void HideLoading()
        {
            view.FindViewById<LinearLayout>(Resource.Id.progressContent).Visibility = ViewStates.Gone;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first removes any items already in the menu before this fragment's items
            // are inflated.
            menu.Clear();
            inflater.Inflate(Resource.Menu.menu_quick_graph, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch(item.ItemId)
            {
                case Resource.Id.destructive_scaling:
                    // No chart to scale until a load has succeeded.
                    if (m_chart == null) break;
                    // Builds the scale dialog and fills it with the axis's visible range.
                    AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                    builder.SetTitle("Change Scale");

                    View contentView = Activity.LayoutInflater.Inflate(Resource.Layout.destructive_scaling_dialog, null, false);
                    EditText upperValue = contentView.FindViewById<EditText>(Resource.Id.upperValue);
                    EditText lowerValue = contentView.FindViewById<EditText>(Resource.Id.lowerValue);

                    // The fields are filled before the TextChanged handlers are attached, so the
                    // handlers first run after Show, when the dialog's buttons exist.
                    upperValue.Text = (m_chart.SecondaryAxis as NumericalAxis).VisibleRange.End.ToString();
                    lowerValue.Text = (m_chart.SecondaryAxis as NumericalAxis).VisibleRange.Start.ToString();

                    builder.SetView(contentView);
                    // The new range is applied only if both fields parse (in the current culture);
                    // the OK button is only disabled for empty fields. The range is kept for later
                    // reloads and also stored with SetGraphScale.
                    builder.SetPositiveButton("OK", (s, e) =>
                    {
                        if (Double.TryParse(upperValue.Text, out double upperScale) && Double.TryParse(lowerValue.Text, out double lowerScale))
                        {
                            (m_chart.SecondaryAxis as NumericalAxis).Maximum = upperScale;
                            (m_chart.SecondaryAxis as NumericalAxis).Minimum = lowerScale;
                            upper = upperScale;
                            lower = lowerScale;
                            SharedBackend.Instance.SetGraphScale(siteID, graphID, upperScale, lowerScale);
                        }
                    });

                    builder.SetNegativeButton("Cancel", (s, e) => { });
                    // The dialog is created before the handlers so they can reach its positive
                    // button.
                    AlertDialog dialog = builder.Create();

                    // Each field re-checks both fields, so OK is enabled only while neither is
                    // empty; clearing either one dims OK to 40% alpha.
                    upperValue.TextChanged += (s, e) =>
                    {
                        if (upperValue.Text.Length > 0 && lowerValue.Text.Length > 0)
                        {
                            dialog.GetButton((int)DialogButtonType.Positive).Enabled = true;
                            dialog.GetButton((int)DialogButtonType.Positive).Alpha = 1.0f;
                        }
                        else
                        {
                            dialog.GetButton((int)DialogButtonType.Positive).Enabled = false;
                            dialog.GetButton((int)DialogButtonType.Positive).Alpha = 0.4f;
                        }
                    };

                    lowerValue.TextChanged += (s, e) =>
                    {
                        if (upperValue.Text.Length > 0 && lowerValue.Text.Length > 0)
                        {
                            dialog.GetButton((int)DialogButtonType.Positive).Enabled = true;
                            dialog.GetButton((int)DialogButtonType.Positive).Alpha = 1.0f;
                        }
                        else
                        {
                             dialog.GetButton((int)DialogButtonType.Positive).Enabled = false;
                             dialog.GetButton((int)DialogButtonType.Positive).Alpha = 0.4f;
                        }
                    };

                    dialog.Show();
                    break;
                case Resource.Id.timeline_settings:
                    // Builds a single-choice list of the labels for this graph type, with the
                    // current index checked.
                    AlertDialog.Builder builderTimeline = new AlertDialog.Builder(Activity);

                    switch (webQuickGraphSettings.Type)
                    {
                        case enWebQuickGraphType.Line:
                            builderTimeline.SetSingleChoiceItems(lineTimelineChoices, selectedItem, (s, e) =>
                            {
                                // A new span always restarts at the current time, so Forward
                                // begins disabled.
                                nextShouldStayDisabled = true;
                                selectedItem = e.Which;
                                
                                backTextView.Text = backArrow + " Back " + lineTimelineChoices[selectedItem];
                                nextTextView.Text = "Forward " + lineTimelineChoices[selectedItem] + " " + forwardArrow;

                                ((AlertDialog)s).Dismiss();

                                // The new window is one new span long and ends now.
                                var endTimeStamp = System.DateTime.Now;

                                DateTime startTimeStamp = GlobalHelperMethods.DecrementDateTime(endTimeStamp, spanTypes[selectedItem], webQuickGraphSettings);
                                LoadData(webQuickGraphSettings, startTimeStamp, endTimeStamp);
                            });
                            break;
                        case enWebQuickGraphType.Column:
                            builderTimeline.SetSingleChoiceItems(columnTimelineChoices, selectedItem, (s, e) =>
                            {
                                nextShouldStayDisabled = true;
                                selectedItem = e.Which;

                                backTextView.Text = backArrow + " Back " + columnTimelineChoices[selectedItem];
                                nextTextView.Text = "Forward " + columnTimelineChoices[selectedItem] + " " + forwardArrow;

                                ((AlertDialog)s).Dismiss();

                                var endTimeStamp = System.DateTime.Now;

                                DateTime startTimeStamp = GlobalHelperMethods.DecrementDateTime(endTimeStamp, spanTypes[selectedItem], webQuickGraphSettings);
                                LoadData(webQuickGraphSettings, startTimeStamp, endTimeStamp);
                            });
                            break;
                    }

                    builderTimeline.SetTitle("Change Graph Timeline:");
                    builderTimeline.SetNegativeButton("Cancel", (s, e) => { });
                    builderTimeline.Create().Show();
                    break;
            }
            // Returns true for every item, including ones not matched above.
            return true;
        }
    }
}
