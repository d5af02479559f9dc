using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.Syncfusion.Charts;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Fragments.Sites;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Recycler view adapter for widget elements.
    /// </summary>
    public class SiteWidgetAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Event to handle events that occur when Ubiquiti Cameras are clicked.
        /// </summary>
        public event EventHandler<int> UbiquitiCameraClick;

        /// <summary>
        /// Called when Ubiquiti Cameras are clicked.
        /// </summary>
        /// <param name="position">Position of the item clicked.</param>
        private void OnUbiquitiCameraClick(int position)
        {
            UbiquitiCameraClick?.Invoke(this, position);
        }

        public event EventHandler<int> DahuaFixedCameraClick;

        private void OnDahuaFixedCameraClick(int position)
        {
            DahuaFixedCameraClick?.Invoke(this, position);
        }

        public event EventHandler<int> RealViewGeneralClick;

        private void OnRealViewGeneralClick(int position)
        {
            RealViewGeneralClick?.Invoke(this, position);
        }

        public event EventHandler<int> DahuaPTZCameraClick;

        private void OnDahuaPTZCameraClick(int position)
        {
            DahuaPTZCameraClick?.Invoke(this, position);
        }

        /// <summary>
        /// Public array for the heights of the widget recycler views.
        /// </summary>
        public int[] WidgetRecyclerViewHeights;

        /// <summary>
        /// Sets the items of the widget adapter. This method will also reset all of the scroll position caches
        /// for each widget.
        /// </summary>
        /// <param name="items">The items to set.</param>
        public void SetItems(List<Widget> items)
        {
            Items = items;

            // One scroll array per widget, in the same order as Items. Each starts empty and is
            // sized on first bind once the row count is known.
            SavedSettingsWidgetScrollPositions = new List<int[]>();
            SavedConfigWidgetScrollPositions = new List<int[]>();
            SavedCustomWidgetScrollPositions = new List<int[]>();
            for (int a = 0; a < items.Count; a++)
            {
                SavedSettingsWidgetScrollPositions.Add(new int[0]);
                SavedConfigWidgetScrollPositions.Add(new int[0]);
                SavedCustomWidgetScrollPositions.Add(new int[0]);
            }

            // cachedForUpdate has one slot per widget and is only filled when a settings,
            // configuration or custom list is bound. Items must be set through SetItems so these
            // arrays match its length.
            cachedForUpdate = new Android.Support.V7.Widget.RecyclerView.Adapter[Items.Count];
        }

        /// <summary>
        /// Gets the widget items of the adapter.
        /// </summary>
        public List<Widget> Items { get; internal set; }
        private Activity m_context;
        SiteWidgets widgetsPage;
        public WebPage Page;
        RecyclerView.LayoutManager layoutManager;

        public SiteWidgetAdapter(Activity context, SiteWidgets widgetPage, RecyclerView.LayoutManager layoutManager)
        {
            m_context = context;
            this.layoutManager = layoutManager;
            widgetsPage = widgetPage;
            Items = new List<Widget>();
        }

        /// <summary>
        /// Variable which saves the widget adapter of the cached RecyclerView that has an update call. This is mainly only used to update
        /// views which are horizontal. Allows for horizontal to have all items rather than only 8.
        /// </summary>
        private Android.Support.V7.Widget.RecyclerView.Adapter[] cachedForUpdate;

        /// <summary>
        /// Gets the item count.
        /// </summary>
        /// <value>The item count.</value>
        public override int ItemCount
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// Saved scroll positions of the settings widgets. The index of which widget the scroll list is for is
        /// held within the parent list.
        /// </summary>
        public List<int[]> SavedSettingsWidgetScrollPositions;

        /// <summary>
        /// Saved scroll positions of the configuration widgets. The index of which widget the scroll list is for is
        /// held within the parent list.
        /// </summary>
        public List<int[]> SavedConfigWidgetScrollPositions;

        /// <summary>
        /// Saved scroll positions of the custom widgets. The index of which widget the scroll list is for is
        /// held within the parent list.
        /// </summary>
        public List<int[]> SavedCustomWidgetScrollPositions;

        /// <summary>
        /// Gets the item view type.
        /// </summary>
        /// <returns>The item view type.</returns>
        /// <param name="position">Position.</param>
        public override int GetItemViewType(int position)
        {
            // Null entries get view type -1, which OnCreateViewHolder maps to the empty card.
            if (Items[position] == null)
            {
                return -1;
            }
            else
            {
                return (int)Items[position].Type;
            }

        }

        /// <summary>
        /// Creates the view holder.
        /// </summary>
        /// <returns>The view holder.</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="viewType">View type.</param>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == -1)
            {
                return new EmptyViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_empty, parent, false));
            }

            switch ((enWidgetType)viewType)
            {
                case enWidgetType.GeneralStatusList:
                    // Inner lists start empty and are filled in OnBindViewHolder. HasFixedSize
                    // lets the inner list skip re-measuring itself when its contents change.
                    ViewHolder svh = new ViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new SiteWidgetBasicItemsAdapter(this, m_context, new List<GeneralStatusListWidget.StatusSettings>(), widgetsPage));
                    svh.RecyclerView.HasFixedSize = true;
                    return svh;
                case enWidgetType.GeneralControlList:
                    ViewHolder svh2 = new ViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new SiteWidgetBasicItemsAdapter(this, m_context, new List<GeneralControlListWidget.ControlSettings>(), widgetsPage));
                    svh2.RecyclerView.HasFixedSize = true;
                    return svh2;
                case enWidgetType.GeneralValuesList:
                    ViewHolder svh3 = new ViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new GeneralValuesListWidgetAdapter(this, m_context, new List<GeneralValuesListWidget.ValueSettings>(), widgetsPage));
                    svh3.RecyclerView.HasFixedSize = true;
                    return svh3;
                case enWidgetType.GeneralAlarmsList:
                    ViewHolder svh4 = new ViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new SiteWidgetAlarmItemsAdapter(this, m_context, new List<GeneralAlarmsListWidget.AlarmSettings>(), widgetsPage));

                    return svh4;
                case enWidgetType.DairyFarmUbiquitiCamera:
                    CameraViewHolder svh6 = new CameraViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_camera_card, parent, false), OnUbiquitiCameraClick);
                    svh6.HasStarted = false;
                    return svh6;
                case enWidgetType.CamerasDahuaFixedCamera:
                    DahuaFixedCameraViewHolder svh7 = new DahuaFixedCameraViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_dahua_fixed_camera, parent, false), OnDahuaFixedCameraClick);
                    return svh7;
                case enWidgetType.GeneralRealView:
                    RealViewGeneralViewHolder svh8 = new RealViewGeneralViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_general_realview, parent, false), OnRealViewGeneralClick);
                    return svh8;
                case enWidgetType.CamerasDahuaPTZCamera:
                    DahuaFixedCameraViewHolder svh9 = new DahuaFixedCameraViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_dahua_fixed_camera, parent, false), OnDahuaPTZCameraClick);
                    return svh9;
                case enWidgetType.GeneralQuickGraph:
                    GeneralQuickGraphViewHolder svh10 = new GeneralQuickGraphViewHolder(m_context, layoutManager, m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_quickgraph_card, parent, false));
                    return svh10;
                case enWidgetType.GeneralSettingsList:
                    GeneralSettingsListViewHolder svh11 = new GeneralSettingsListViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new GeneralSettingsListAdapter2(m_context, this, widgetsPage));

                    return svh11;
                case enWidgetType.GeneralCustomList:
                    GeneralCustomListViewHolder svh13 = new GeneralCustomListViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new GeneralCustomListAdapter(m_context, this, widgetsPage));

                    return svh13;
                case enWidgetType.GeneralConfigurationList:
                    GeneralConfigurationListViewHolder svh12 = new GeneralConfigurationListViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new GeneralConfigurationListAdapter2(m_context, this, widgetsPage));

                    return svh12;
                case enWidgetType.GeneralLargeSummary:
                    ViewHolder svh14 = new ViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new LargeSummaryAdapter(m_context, this, new List<GeneralLargeSummaryWidget.ValueSettings>(), widgetsPage));
                    svh14.RecyclerView.HasFixedSize = true;
                    return svh14;
                case enWidgetType.GeneralTemperatureSummary:
                    ViewHolder svh15 = new ViewHolder(m_context, m_context.LayoutInflater.Inflate(Resource.Layout.card_widget_recyclerview, parent, false), new GeneralTemperatureSummaryAdapter(m_context, this, new List<GeneralTemperatureSummaryWidget.TemperatureSettings>(), widgetsPage));
                    svh15.RecyclerView.HasFixedSize = true;
                    return svh15;
                default:
                    // Unknown widget types get a bare view, so the Coming Soon branch in bind is
                    // skipped because holders of that type are EmptyViewHolder.
                    EmptyViewHolder evh = new EmptyViewHolder(new View(m_context));
                    return evh;
            }

        }

        /// <summary>
        /// Updates any horizontal views if updates arrive. This is required because horizontals only show
        /// the first 8 items form the list in horizontal mode, which is the default. When the vertical items are
        /// needed, the list must be updated.
        /// </summary>
        /// <param name="widgetIndex">Widget index.</param>
        public void UpdateSettingsListHorizontal(int widgetIndex)
        {
            // A slot stays null until its widget has been bound, and then nothing is refreshed.
            if (cachedForUpdate[widgetIndex] != null)
            {
                if (cachedForUpdate[widgetIndex] is GeneralSettingsListAdapter2)
                {
                    ((GeneralSettingsListAdapter2)cachedForUpdate[widgetIndex]).UpdateHorizontalItems();
                    return;
                }
                if (cachedForUpdate[widgetIndex] is GeneralConfigurationListAdapter2)
                {
                    ((GeneralConfigurationListAdapter2)cachedForUpdate[widgetIndex]).UpdateHorizontalItems();
                    return;
                }
                if (cachedForUpdate[widgetIndex] is GeneralCustomListAdapter)
                {
                    ((GeneralCustomListAdapter)cachedForUpdate[widgetIndex]).UpdateHorizontalItems();
                    return;
                }
            }
        }

        /// <summary>
        /// Called to display the data at the specified position.
        /// </summary>
        /// <param name="holder">Holder.</param>
        /// <param name="position">Position.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            var vh = holder as ViewHolder;
            // Empty holders and null items are left unbound.
            if ((Items[position] != null) && !(holder is EmptyViewHolder))
            {
                if (layoutManager is StaggeredGridLayoutManager)
                {
                    StaggeredGridLayoutManager.LayoutParams p = holder.ItemView.LayoutParameters as StaggeredGridLayoutManager.LayoutParams;
                    if (p != null)
                    {
                        // Holders are reused across widget types, so span is reset here. Only real
                        // view and quick graph cards set it back to full span.
                        p.FullSpan = false;
                    }
                }

                switch (Items[position].Type)
                {
                    case enWidgetType.GeneralStatusList:
                        GeneralStatusListWidget tsw = (GeneralStatusListWidget)Items[position];
                        SiteWidgetBasicItemsAdapter statusAdapter = vh.Adapter as SiteWidgetBasicItemsAdapter;

                        vh.Header.Text = tsw.Title;

                        // Clearing delegates before subscribing stops a recycled inner adapter
                        // from also writing to the previous widget's points.
                        statusAdapter.ClearDelegates();
                        statusAdapter.SetStatusItems(tsw.Statuses);
                        statusAdapter.NotifyDataSetChanged();
                        // The index e refers to StatusItems as set just above.
                        statusAdapter.ItemClick += (object s, int e) =>
                        {
                            WriteValue(statusAdapter.StatusItems[e].Status, statusAdapter.StatusItems[e].Name);
                        };
                        break;
                    case enWidgetType.GeneralControlList:
                        GeneralControlListWidget ocw = (GeneralControlListWidget)Items[position];

                        vh.Header.Text = ocw.Title;
                        (vh.Adapter as SiteWidgetBasicItemsAdapter).ClearDelegates();
                        (vh.Adapter as SiteWidgetBasicItemsAdapter).SetControlItems(ocw.Controls);
                        vh.Adapter.NotifyDataSetChanged();
                        (vh.Adapter as SiteWidgetBasicItemsAdapter).ItemClick += (object s, int e) =>
                        {
                            WriteValue((vh.Adapter as SiteWidgetBasicItemsAdapter).ControlItems[e].Control, (vh.Adapter as SiteWidgetBasicItemsAdapter).ControlItems[e].Name);
                        };
                        break;
                    case enWidgetType.GeneralValuesList:
                        GeneralValuesListWidget vlw = (GeneralValuesListWidget)Items[position];

                        vh.Header.Text = vlw.Title;
                        (vh.Adapter as GeneralValuesListWidgetAdapter).ClearDelegates();
                        (vh.Adapter as GeneralValuesListWidgetAdapter).ValueItems = vlw.Values;
                        vh.Adapter.NotifyDataSetChanged();
                        (vh.Adapter as GeneralValuesListWidgetAdapter).ItemClick += (object s, int e) =>
                        {
                        };

                        (vh.Adapter as GeneralValuesListWidgetAdapter).ShowGraphClick += (object s, int e) =>
                        {
                            // A value without a graph id opens the full-screen graph with -1.
                            int graphID = (vh.Adapter as GeneralValuesListWidgetAdapter).ValueItems[e].GraphID.HasValue ? (vh.Adapter as GeneralValuesListWidgetAdapter).ValueItems[e].GraphID.Value : -1;

                            Intent intent = new Intent(m_context, typeof(QuickGraphFullscreenActivity));
                            intent.PutExtra("title", (vh.Adapter as GeneralValuesListWidgetAdapter).ValueItems[e].Name + " - " + Page.Name);
                            // m_context must be a SiteActivity, here and wherever SiteID is read,
                            // otherwise the cast returns null and the access throws.
                            intent.PutExtra("siteID", (m_context as SiteActivity).SiteID);
                            intent.PutExtra("graphID", graphID);
                            m_context.StartActivity(intent);
                        };

                        break;
                    case enWidgetType.GeneralAlarmsList:
                        GeneralAlarmsListWidget al = (GeneralAlarmsListWidget)Items[position];

                        vh.Header.Text = al.Title;
                        (vh.Adapter as SiteWidgetAlarmItemsAdapter).Items = al.Alarms;
                        (vh.Adapter as SiteWidgetAlarmItemsAdapter).ResetButton = al.ResetButton;

                        (vh.Adapter as SiteWidgetAlarmItemsAdapter).ClearDelegates();

                        (vh.Adapter as SiteWidgetAlarmItemsAdapter).ResetButtonClick += (object s, int e) =>
                        {
                            WriteValue((vh.Adapter as SiteWidgetAlarmItemsAdapter).ResetButton, "Reset Alarms");
                        };

                        vh.Adapter.NotifyDataSetChanged();
                        break;
                    case enWidgetType.DairyFarmUbiquitiCamera:
                        CameraViewHolder camHolder = (CameraViewHolder)holder;
                        DairyFarmUbiquitiCameraWidget cameraWidget = (DairyFarmUbiquitiCameraWidget)Items[position];

                        camHolder.Title.Text = cameraWidget.Title;

                        camHolder.LoadingLayout.Visibility = ViewStates.Visible;
                        camHolder.LoadingProgress.Visibility = ViewStates.Visible;

                        // The snapshot URL uses the card's measured width, which can still be 0 on
                        // a first bind.
                        Task.Factory.StartNew(() =>
                        {
                            widgetsPage.DownloadImage(cameraWidget.BuildSnapshotURL((m_context as SiteActivity).SiteID, camHolder.View.MeasuredWidth), camHolder, position);
                        });

                        // A full collection is forced after each camera bind, since snapshot
                        // bitmaps are large.
                        GC.Collect();

                        break;
                    case enWidgetType.CamerasDahuaFixedCamera:
                        DahuaFixedCameraViewHolder daHolder = (DahuaFixedCameraViewHolder)holder;
                        CamerasDahuaFixedCameraWidget dahuaFixedWidget = (CamerasDahuaFixedCameraWidget)Items[position];

                        daHolder.Title.Text = dahuaFixedWidget.Title;

                        var aspectRatio = ((float)dahuaFixedWidget.FullMJPEGVideoWidth / (float)dahuaFixedWidget.FullMJPEGVideoHeight);

                        daHolder.WebView.Settings.LoadWithOverviewMode = true;
                        daHolder.WebView.Settings.UseWideViewPort = true;

                        // Only the finger-up action counts as a click, so a single tap opens the
                        // camera once. AdapterPosition is read at touch time, so it follows moved
                        // items. The previous bind's handler is removed, so a rebound holder
                        // keeps one.
                        daHolder.WebView.Touch -= daHolder.TouchHandler;
                        daHolder.TouchHandler = (object s, View.TouchEventArgs e) =>
                        {
                            var motionEvent = e.Event;
                            if (motionEvent.Action == MotionEventActions.Up)
                            {
                                OnDahuaFixedCameraClick(daHolder.AdapterPosition);
                            }
                        };
                        daHolder.WebView.Touch += daHolder.TouchHandler;

                        // MeasuredWidth is read after a 200 ms pause so the view has gone through
                        // layout. Reading it at bind time can give 0.
                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(200);
                            float width = daHolder.WebView.MeasuredWidth;

                            m_context.RunOnUiThread(() =>
                            {
                                FrameLayout.LayoutParams lp = daHolder.WebView.LayoutParameters as FrameLayout.LayoutParams;
                                // Height is width divided by the stream's aspect ratio. For
                                // example, 1000 px wide with a 1920x1080 source gives 1000 / 1.778
                                // = 562 px.
                                lp.Height = (int)(width / aspectRatio);
                                daHolder.WebView.LayoutParameters = lp;
                                daHolder.WebView.RequestLayout();

                                daHolder.WebView.LoadUrl(dahuaFixedWidget.MJPEGVideoSource);
                            });
                        });

                        break;
                    case enWidgetType.CamerasDahuaPTZCamera:
                        DahuaFixedCameraViewHolder ptzHolder = (DahuaFixedCameraViewHolder)holder;
                        CamerasDahuaPTZCameraWidget ptzWidget = (CamerasDahuaPTZCameraWidget)Items[position];

                        ptzHolder.Title.Text = ptzWidget.Title;

                        var PTZaspectRatio = ((float)ptzWidget.FullMJPEGVideoWidth / (float)ptzWidget.FullMJPEGVideoHeight);

                        ptzHolder.WebView.Settings.LoadWithOverviewMode = true;
                        ptzHolder.WebView.Settings.UseWideViewPort = true;

                        ptzHolder.WebView.Touch -= ptzHolder.TouchHandler;
                        ptzHolder.TouchHandler = (object s, View.TouchEventArgs e) =>
                        {
                            var motionEvent = e.Event;
                            if (motionEvent.Action == MotionEventActions.Up)
                            {
                                OnDahuaPTZCameraClick(ptzHolder.AdapterPosition);
                            }
                        };
                        ptzHolder.WebView.Touch += ptzHolder.TouchHandler;

                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(200);
                            float width = ptzHolder.WebView.MeasuredWidth;

                            m_context.RunOnUiThread(() =>
                            {
                                FrameLayout.LayoutParams lp = ptzHolder.WebView.LayoutParameters as FrameLayout.LayoutParams;
                                lp.Height = (int)(width / PTZaspectRatio);
                                ptzHolder.WebView.LayoutParameters = lp;
                                ptzHolder.WebView.RequestLayout();

                                ptzHolder.WebView.LoadUrl(ptzWidget.MJPEGVideoSource);
                            });
                        });

                        break;

                    case enWidgetType.GeneralRealView:

                        if (layoutManager is StaggeredGridLayoutManager)
                        {
                            StaggeredGridLayoutManager.LayoutParams p = holder.ItemView.LayoutParameters as StaggeredGridLayoutManager.LayoutParams;
                            if (p != null)
                            {
                                // Real views take the full row of a staggered grid.
                                p.FullSpan = true;
                            }
                        }

                        RealViewGeneralViewHolder realHolder = (RealViewGeneralViewHolder)holder;
                        GeneralRealViewWidget realWidget = (GeneralRealViewWidget)Items[position];

                        realHolder.Title.Text = realWidget.Title;

                        var realAspectRatio = ((float)realWidget.Width / (float)realWidget.Height);

                        realHolder.WebView.Settings.LoadWithOverviewMode = true;
                        realHolder.WebView.Settings.UseWideViewPort = true;

                        realHolder.LoadingLayout.Visibility = ViewStates.Visible;
                        realHolder.LoadingProgress.Visibility = ViewStates.Visible;

                        realHolder.WebView.Settings.JavaScriptEnabled = true;
                        // The cache is turned off so each load fetches the current real view page.
                        realHolder.WebView.Settings.CacheMode = CacheModes.NoCache;

                        realHolder.WebView.Touch -= realHolder.TouchHandler;
                        realHolder.TouchHandler = (object s, View.TouchEventArgs e) =>
                        {
                            var motionEvent = e.Event;
                            if (motionEvent.Action == MotionEventActions.Up)
                            {
                                OnRealViewGeneralClick(realHolder.AdapterPosition);
                            }
                        };
                        realHolder.WebView.Touch += realHolder.TouchHandler;

                        Task.Factory.StartNew(() =>
                        {
                            // The real view waits only 50 ms before reading the width, then sizes
                            // the view the same way as the cameras.
                            Thread.Sleep(50);
                            float width = realHolder.WebView.MeasuredWidth;

                            m_context.RunOnUiThread(() =>
                            {
                                FrameLayout.LayoutParams lp = realHolder.WebView.LayoutParameters as FrameLayout.LayoutParams;
                                lp.Height = (int)(width / realAspectRatio);
                                realHolder.WebView.LayoutParameters = lp;
                                realHolder.WebView.RequestLayout();

                                // The overlay is brought to the front again after the relayout so
                                // it covers the page until the client hides it in OnPageFinished.
                                realHolder.LoadingLayout.Visibility = ViewStates.Visible;
                                realHolder.LoadingProgress.Visibility = ViewStates.Visible;
                                realHolder.LoadingLayout.BringToFront();
                                // The client gets the view width and the widget's own width, and
                                // computes the zoom from them once the page has loaded.
                                realHolder.WebView.SetWebViewClient(new CustomWebViewClient(width / m_context.Resources.DisplayMetrics.WidthPixels, realHolder.LoadingLayout, realHolder.LoadingProgress, width, realWidget.Width, m_context.Resources.DisplayMetrics));
                                realHolder.WebView.LoadUrl(realWidget.BuildWebViewURL((m_context as SiteActivity).SiteID));
                            });
                        });

                        break;

                    case enWidgetType.GeneralQuickGraph:

                        if (layoutManager is StaggeredGridLayoutManager)
                        {
                            StaggeredGridLayoutManager.LayoutParams p = holder.ItemView.LayoutParameters as StaggeredGridLayoutManager.LayoutParams;
                            if (p != null)
                            {
                                // Graphs take the full row of a staggered grid.
                                p.FullSpan = true;
                            }
                        }

                        GeneralQuickGraphViewHolder quickHolder = (GeneralQuickGraphViewHolder)holder;
                        GeneralQuickGraphWidget quickWidget = (GeneralQuickGraphWidget)Items[position];

                        quickHolder.Header.Text = quickWidget.Title;

                        WebQuickGraphWidgetElement graph = (WebQuickGraphWidgetElement)quickWidget.Graph;

                        // Graphs not set to auto-display are collapsed and have their chart
                        // dropped. The break skips every download for this bind.
                        if (!(CheckQuickGraphShouldAutoDisplay(graph)))
                        {
                            quickHolder.Hide();
                            quickHolder.RemoveGraph();
                            break;
                        }
                        else
                        {
                            quickHolder.Show();
                        }

                        // The settings lookup throws if the graph id is missing from the page's
                        // settings dictionary.
                        WebQuickGraphSettings quickGraphSettings = widgetsPage.webQuickGraphSettings[graph.WebQuickGraphID];
                        quickHolder.GraphTitle.Text = quickGraphSettings.Title;

                        string backArrow = "◀";
                        string forwardArrow = "▶";

                        // The menu item is reset on every bind, so the popup checks the default
                        // for the graph's type.
                        quickHolder.timelineMenuID = -1;
                        // One day is the labels' default; the switch sets each type's own.
                        quickHolder.Previous.Text = backArrow + " Back 1 Day";
                        quickHolder.Next.Text = "Forward 1 Day " + forwardArrow;
                        switch (quickGraphSettings.Type)
                        {
                            // SpanType is a span code that GlobalHelperMethods turns into a time
                            // window. Line graphs start on 3 and column graphs on 2. Other types
                            // keep the holder's current value.
                            case enWebQuickGraphType.Line:
                                quickHolder.SpanType = 3;
                                quickHolder.Previous.Text = backArrow + " Back 1 Day";
                                quickHolder.Next.Text = "Forward 1 Day " + forwardArrow;

                                break;
                            case enWebQuickGraphType.Column:
                                quickHolder.SpanType = 2;
                                quickHolder.Previous.Text = backArrow + " Back 1 Week";
                                quickHolder.Next.Text = "Forward 1 Week " + forwardArrow;
                                break;
                            default:
                                break;
                        }

                        DateTime now = DateTime.Now;
                        DateTime then = GlobalHelperMethods.DecrementDateTime(now, quickHolder.SpanType, quickGraphSettings);

                        // The first window ends now, so Next stays disabled after this load.
                        quickHolder.nextShouldStayDisabled = true;
                        LoadDataChart(quickHolder, quickGraphSettings, then, now);

                        // Old handlers are removed before new ones are added. A recycled holder
                        // would otherwise fire the previous widget's handlers as well.
                        quickHolder.ClearButtonDelegates();
                        quickHolder.QuickGraphNextClick += (object s, int e) =>
                        {
                            DateTime n = DateTime.Now;
                            // Next will load the window ending one span after the current end. If
                            // the window after that would reach now, Next is kept disabled once
                            // the load completes.
                            if (GlobalHelperMethods.IncrementDateTime(
                                                                GlobalHelperMethods.IncrementDateTime(quickHolder.EndTimeSpan,
                                                                quickHolder.SpanType, quickGraphSettings), quickHolder.SpanType, quickGraphSettings) >= n)
                            {
                                quickHolder.nextShouldStayDisabled = true;
                            }

                            LoadDataChart(
                                quickHolder,
                                quickGraphSettings,
                                quickHolder.EndTimeSpan,
                                GlobalHelperMethods.IncrementDateTime(quickHolder.EndTimeSpan, quickHolder.SpanType, quickGraphSettings));
                        };
                        quickHolder.QuickGraphPreviousClick += (object s, int e) =>
                        {
                            // Stepping back always leaves room to move forward again, so Previous
                            // clears the flag.
                            quickHolder.nextShouldStayDisabled = false;
                            LoadDataChart(quickHolder,
                                quickGraphSettings,
                                GlobalHelperMethods.DecrementDateTime(quickHolder.StartTimeSpan, quickHolder.SpanType, quickGraphSettings),
                                quickHolder.StartTimeSpan);
                        };
                        quickHolder.QuickGraphMoreClick += (object s, int e) =>
                        {
                            Android.Support.V7.Widget.PopupMenu menu = new Android.Support.V7.Widget.PopupMenu(m_context, quickHolder.ButtonMore);
                            switch (quickGraphSettings.Type)
                            {
                                case enWebQuickGraphType.Line:
                                    menu.Inflate(Resource.Menu.menu_quickgraph_settings_line);
                                    break;
                                case enWebQuickGraphType.Column:
                                    menu.Inflate(Resource.Menu.menu_quickgraph_settings_column);
                                    break;
                            }

                            // This fallback runs until a range is chosen after the bind. It picks
                            // the same default as the first load.
                            if (quickHolder.timelineMenuID == -1)
                            {
                                if (quickGraphSettings.Type == enWebQuickGraphType.Line)
                                {
                                    quickHolder.timelineMenuID = Resource.Id.quick_graph_last_24_hours;
                                }
                                else
                                {
                                    quickHolder.timelineMenuID = Resource.Id.quick_graph_last_7_days;
                                }
                            }

                            menu.Menu.FindItem(quickHolder.timelineMenuID).SetChecked(true);

                            menu.MenuItemClick += (object ss, Android.Support.V7.Widget.PopupMenu.MenuItemClickEventArgs ee) =>
                            {
                                // The chosen item is remembered even for Scale and Fullscreen, so
                                // the next popup shows that item as checked.
                                quickHolder.timelineMenuID = ee.Item.ItemId;

                                DateTime n = DateTime.Now;
                                // Every range choice ends at now, so Next is disabled for the new
                                // window.
                                quickHolder.nextShouldStayDisabled = true;
                                switch (ee.Item.ItemId)
                                {
                                    case Resource.Id.quick_graph_scale:
                                        AlertDialog.Builder scaleAlert = new AlertDialog.Builder(m_context);
                                        scaleAlert.SetTitle("Change Scale");

                                        View scaleView = m_context.LayoutInflater.Inflate(Resource.Layout.dialog_quickgraph_setscale, null, false);

                                        EditText upperValue = scaleView.FindViewById<EditText>(Resource.Id.ScaleUpperValue);
                                        EditText lowerValue = scaleView.FindViewById<EditText>(Resource.Id.ScaleLowerValue);
                                        // The dialog opens with the chart's current visible range.
                                        // This assumes a chart and a numerical secondary axis
                                        // already exist.
                                        upperValue.Text = (quickHolder.Chart.SecondaryAxis as NumericalAxis).VisibleRange.End.ToString();
                                        lowerValue.Text = (quickHolder.Chart.SecondaryAxis as NumericalAxis).VisibleRange.Start.ToString();

                                        scaleAlert.SetView(scaleView);

                                        scaleAlert.SetPositiveButton("OK", (sss, eee) =>
                                        {
                                            // The new scale is applied only if both fields parse.
                                            // It is also kept on the holder so later loads reuse
                                            // it.
                                            if (Double.TryParse(upperValue.Text, out double upper) && Double.TryParse(lowerValue.Text, out double lower))
                                            {
                                                (quickHolder.Chart.SecondaryAxis as NumericalAxis).Maximum = upper;
                                                (quickHolder.Chart.SecondaryAxis as NumericalAxis).Minimum = lower;

                                                quickHolder.UpperValue = upper;
                                                quickHolder.LowerValue = lower;
                                            }

                                        });

                                        scaleAlert.SetNegativeButton("Cancel", (sss, eee) =>
                                        {

                                        });

                                        scaleAlert.Create().Show();
                                        break;
                                    case Resource.Id.quick_graph_fullscreen:
                                        WebQuickGraphWidgetElement graphInfo = (WebQuickGraphWidgetElement)quickWidget.Graph;

                                        int graphID = graphInfo.WebQuickGraphID;

                                        Intent intent = new Intent(m_context, typeof(QuickGraphFullscreenActivity));
                                        intent.PutExtra("title", quickWidget.Title + " - " + Page.Name);
                                        intent.PutExtra("siteID", (m_context as SiteActivity).SiteID);
                                        intent.PutExtra("graphID", graphID);
                                        m_context.StartActivity(intent);
                                        break;
                                    case Resource.Id.quick_graph_last_hour:
                                        quickHolder.SpanType = 1;
                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 1 Hour";
                                        quickHolder.Next.Text = "Forward 1 Hour " + forwardArrow;

                                        break;
                                    case Resource.Id.quick_graph_last_12_hours:
                                        quickHolder.SpanType = 2;
                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 12 Hours";
                                        quickHolder.Next.Text = "Forward 12 Hours " + forwardArrow;
                                        break;
                                    case Resource.Id.quick_graph_last_24_hours:
                                        // The same menu item maps to different span codes for line
                                        // and column graphs, because the two types use different
                                        // code tables.
                                        if (quickGraphSettings.Type == enWebQuickGraphType.Column)
                                        {
                                            quickHolder.SpanType = 1;
                                        }
                                        else
                                        {
                                            quickHolder.SpanType = 3;
                                        }

                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 1 Day";
                                        quickHolder.Next.Text = "Forward 1 Day " + forwardArrow;
                                        break;
                                    case Resource.Id.quick_graph_last_7_days:
                                        if (quickGraphSettings.Type == enWebQuickGraphType.Column)
                                        {
                                            quickHolder.SpanType = 2;
                                        }
                                        else
                                        {
                                            quickHolder.SpanType = 4;
                                        }

                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 1 Week";
                                        quickHolder.Next.Text = "Forward 1 Week " + forwardArrow;
                                        break;
                                    case Resource.Id.quick_graph_last_14_days:
                                        quickHolder.SpanType = 3;
                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 2 Weeks";
                                        quickHolder.Next.Text = "Forward 2 Weeks " + forwardArrow;
                                        break;
                                    case Resource.Id.quick_graph_last_30_days:
                                        if (quickGraphSettings.Type == enWebQuickGraphType.Column)
                                        {
                                            quickHolder.SpanType = 4;
                                        }
                                        else
                                        {
                                            quickHolder.SpanType = 5;
                                        }

                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 1 Month";
                                        quickHolder.Next.Text = "Forward 1 Month " + forwardArrow;
                                        break;
                                    case Resource.Id.quick_graph_last_60_days:
                                        quickHolder.SpanType = 5;
                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 2 Months";
                                        quickHolder.Next.Text = "Forward 2 Months " + forwardArrow;
                                        break;
                                    case Resource.Id.quick_graph_last_year:
                                        quickHolder.SpanType = 6;
                                        then = GlobalHelperMethods.DecrementDateTime(n, quickHolder.SpanType, quickGraphSettings);
                                        LoadDataChart(quickHolder, quickGraphSettings, then, n);
                                        quickHolder.Previous.Text = backArrow + " Back 1 Year";
                                        quickHolder.Next.Text = "Forward 1 Year " + forwardArrow;
                                        break;
                                    default:
                                        break;
                                }
                            };

                            menu.Show();
                        };


                        break;

                    case enWidgetType.GeneralSettingsList:
                        GeneralSettingsListViewHolder csvh = (GeneralSettingsListViewHolder)holder;
                        GeneralSettingsListWidget gswdg = (GeneralSettingsListWidget)Items[position];
                        GeneralSettingsListAdapter2 adapter = csvh.Adapter as GeneralSettingsListAdapter2;

                        // The saved scroll array is resized only when the number of settings
                        // changes. A rebind with the same count keeps the saved positions.
                        if (SavedSettingsWidgetScrollPositions[position].Length != gswdg.Settings.Count)
                        {
                            SavedSettingsWidgetScrollPositions[position] = new int[gswdg.Settings.Count];
                        }

                        adapter.UpdateItems(gswdg, position);

                        csvh.Header.Text = Items[position].Title;

                        // Caching the inner adapter lets UpdateSettingsListHorizontal refresh this
                        // card's rows after a write without rebinding it.
                        cachedForUpdate[position] = adapter;

                        break;

                    case enWidgetType.GeneralCustomList:
                        GeneralCustomListViewHolder cusvh = (GeneralCustomListViewHolder)holder;
                        GeneralCustomListWidget customWidget = (GeneralCustomListWidget)Items[position];
                        GeneralCustomListAdapter customAdapter = cusvh.Adapter as GeneralCustomListAdapter;

                        // Custom lists keep one scroll slot per row summed across all tables. For
                        // example, tables of 3 and 4 rows give 7 slots.
                        int totalRows = 0;
                        for (int a = 0; a < customWidget.Tables.Count; a++)
                        {
                            totalRows += customWidget.Tables[a].Rows.Count;
                        }

                        if (SavedCustomWidgetScrollPositions[position].Length != totalRows)
                        {
                            SavedCustomWidgetScrollPositions[position] = new int[totalRows];
                        }

                        customAdapter.UpdateItems(customWidget, position);

                        cusvh.Header.Text = customWidget.Title;

                        customAdapter.ClearDelegates();

                        cachedForUpdate[position] = customAdapter;

                        customAdapter.SinglePointItemClick += (object s, int e) =>
                        {
                            WriteValue(customAdapter.SinglePoints[e].Point, customAdapter.SinglePoints[e].Name);
                        };

                        customAdapter.ButtonItemClick += (object s, int e) =>
                        {
                            // Buttons are written with the widget's title, not a per-button name.
                            WriteValue(customAdapter.Buttons[e].Button, customWidget.Title);
                        };

                        break;

                    case enWidgetType.GeneralConfigurationList:
                        GeneralConfigurationListViewHolder configHolder = (GeneralConfigurationListViewHolder)holder;
                        GeneralConfigurationListWidget configWidget = (GeneralConfigurationListWidget)Items[position];
                        GeneralConfigurationListAdapter2 configurationAdapter = configHolder.Adapter as GeneralConfigurationListAdapter2;

                        if (SavedConfigWidgetScrollPositions[position].Length != configWidget.Settings.Count)
                        {
                            SavedConfigWidgetScrollPositions[position] = new int[configWidget.Settings.Count];
                        }

                        configurationAdapter.UpdateItems(configWidget, position);
                        configHolder.Header.Text = configWidget.Title;
                        configurationAdapter.ClearDelegates();

                        configurationAdapter.ControlItemClick += (object s, int e) =>
                        {
                            WriteValue(configurationAdapter.Controls[e].Control, configurationAdapter.Controls[e].Name);
                        };

                        cachedForUpdate[position] = configurationAdapter;

                        break;

                    case enWidgetType.GeneralLargeSummary:
                        GeneralLargeSummaryWidget sw = (GeneralLargeSummaryWidget)Items[position];

                        vh.Header.Text = sw.Title;
                        (vh.Adapter as LargeSummaryAdapter).Items = sw.Values;
                        vh.Adapter.NotifyDataSetChanged();
                        break;

                    case enWidgetType.GeneralTemperatureSummary:
                        GeneralTemperatureSummaryWidget tsw1 = (GeneralTemperatureSummaryWidget)Items[position];

                        vh.Header.Text = tsw1.Title;
                        (vh.Adapter as GeneralTemperatureSummaryAdapter).Items = tsw1.Temperatures;
                        vh.Adapter.NotifyDataSetChanged();
                        break;

                    default:
                        ComingSoonViewHolder cvh = holder as ComingSoonViewHolder;
                        cvh.Message.Text = Items[position].Title + " is Coming Soon...";
                        break;
                }
            }
        }

        /// <summary>
        /// Callback for when a quickgraph needs to load new data and recreate the graph. This is a task thread, as it
        /// downloads data from the server.
        /// </summary>
        /// <param name="quickHolder">The holder whose graph needs updating.</param>
        /// <param name="quickGraphSettings">The settings of the graph.</param>
        /// <param name="startTimeStamp">The starting timestamp the graph must show.</param>
        /// <param name="endTimeStamp">The last timestamp the graph must show</param>
        public void LoadDataChart(GeneralQuickGraphViewHolder quickHolder, WebQuickGraphSettings quickGraphSettings, DateTime startTimeStamp, DateTime endTimeStamp)
        {
            Task.Factory.StartNew(() =>
            {
                // The loading state is shown and the old chart removed before the fetch, so the
                // buttons cannot start a second load while this one is running.
                m_context.RunOnUiThread(() =>
                {
                    quickHolder.showLoading();
                    quickHolder.DisableButtons();
                    quickHolder.LayoutContent.RemoveAllViews();
                });

                enResult result = enResult.Success;

                // The request covers the given time window. The fetch blocks, which is why
                // LoadDataChart runs it inside a task.
                result = Controller.GetWebQuickGraphData((m_context as SiteActivity).SiteID, quickGraphSettings.ID, 500, startTimeStamp, endTimeStamp, out WebQuickGraphData outGraphData);

                if (result == enResult.Success)
                {
                    // The holder's window is taken from the server's returned timestamps, not the
                    // requested ones. Next and Previous step from what was actually shown.
                    quickHolder.StartTimeSpan = outGraphData.StartTimestamp;
                    quickHolder.EndTimeSpan = outGraphData.EndTimestamp;

                    SfChart chart = WidgetHelper.CreateChart(m_context, quickHolder.LayoutContent, quickHolder.Chart, quickGraphSettings, outGraphData, quickHolder.SpanType);

                    m_context.RunOnUiThread(() =>
                    {

                        // A scale chosen in the Change Scale dialog is reapplied to every newly
                        // created chart, so paging keeps the same axis range.
                        if (quickHolder.UpperValue.HasValue && quickHolder.LowerValue.HasValue)
                        {
                            (chart.SecondaryAxis as NumericalAxis).Maximum = quickHolder.UpperValue.Value;
                            (chart.SecondaryAxis as NumericalAxis).Minimum = quickHolder.LowerValue.Value;
                        }

                        quickHolder.hideLoading();
                        quickHolder.EnableButtons();
                        quickHolder.LayoutContent.AddView(chart);
                        // The new chart is stored in the holder so the scale dialog and
                        // ClearSeries act on the chart currently shown.
                        quickHolder.Chart = chart;
                    });
                }
                else
                {
                    m_context.RunOnUiThread(() =>
                    {
                        quickHolder.hideLoading();
                        quickHolder.EnableButtons();
                        AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(m_context, result);
                        if (alert != null)
                        {
                            alert.Show();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Checks if the quickgraph should preload data and display the chart... This is for data saving rationale. Data size can be quite large
        /// and users have downloaded amounts,...
        /// </summary>
        /// <returns><c>true</c>, if quick graph should display was checked, <c>false</c> otherwise.</returns>
        /// <param name="graph">Graph.</param>
        private bool CheckQuickGraphShouldAutoDisplay(WebQuickGraphWidgetElement graph)
        {
            WebQuickGraphSettings quickGraphSettings = widgetsPage.webQuickGraphSettings[graph.WebQuickGraphID];
            switch (quickGraphSettings.Type)
            {
                case enWebQuickGraphType.Line:
                    LineWebQuickGraphSettings lineGraphSettings = (LineWebQuickGraphSettings)quickGraphSettings;
                    return lineGraphSettings.AutoDisplay;
                case enWebQuickGraphType.Column:
                    ColumnWebQuickGraphSettings colGraphSettings = (ColumnWebQuickGraphSettings)quickGraphSettings;
                    return colGraphSettings.AutoDisplay;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Opens the matching write dialog for the element and writes the chosen value to the server.
        /// </summary>
        /// <param name="element">Object that holds the web point ID.</param>
        /// <param name="title">Title of the web point. Displayed where needed.</param>
        public void WriteValue(WidgetElement element, string title)
        {
            // Updates are paused for the whole write. Every exit must call StartUpdateTimer,
            // including save, cancel, back/outside cancel, errors and the write-disabled paths.
            // Otherwise the page stops refreshing.
            StopUpdateTimer();
            switch (element.Type)
            {
                case enWidgetElementType.WebPoint:
                    WebPointWidgetElement pointWidget = (WebPointWidgetElement)element;

                    WebPointSettings webPointSettings = widgetsPage.webPointSettings[pointWidget.WebPointID];

                    WebPoint webPoint = widgetsPage.webPoints[pointWidget.WebPointID];

                    if (webPointSettings.WriteEnabled)
                    {
                        switch (webPoint.Type)
                        {
                            case enWebPointType.Float:

                                FloatWebPointSettings floatPointSettings = (FloatWebPointSettings)webPointSettings;
                                FloatWebPoint floatPoint = (FloatWebPoint)webPoint;

                                // Float and integer defaults are read with .Value, so the point
                                // must already hold a value when writing is enabled.
                                CreateNumberWrite((m_context as SiteActivity).SiteID, pointWidget.WebPointID, title, floatPoint.Value.Value.ToString(), true, floatPointSettings.HasUnits ? floatPointSettings.Units : "");
                                break;
                            case enWebPointType.Integer:
                                IntegerWebPointSettings integerPointSettings = (IntegerWebPointSettings)webPointSettings;
                                IntegerWebPoint integerPoint = (IntegerWebPoint)webPoint;

                                CreateNumberWrite((m_context as SiteActivity).SiteID, pointWidget.WebPointID, title, integerPoint.Value.Value.ToString(), false, integerPointSettings.HasUnits ? integerPointSettings.Units : "");
                                break;
                            case enWebPointType.IntegerList:
                                IntegerListWebPointSettings integerListPointSettings = (IntegerListWebPointSettings)webPointSettings;
                                IntegerListWebPoint intListPoint = (IntegerListWebPoint)webPoint;

                                // The choice list follows the order of the settings dictionary's
                                // values. The chosen message text, not its index, is what gets
                                // written.
                                List<string> items = integerListPointSettings.Values.Values.ToList().Select(o => o.Message).ToList();
                                int defaultOption = 0;
                                // The option index is found by matching the option message text
                                // against the point's current value. If there is no match, the
                                // first option is used.
                                defaultOption = items.FindIndex(o => o.Equals(intListPoint.Value));
                                if (defaultOption == -1)
                                {
                                    defaultOption = 0;
                                }

                                CreateSingleSelectWrite((m_context as SiteActivity).SiteID, pointWidget.WebPointID, title, defaultOption, items.ToArray());
                                break;
                            case enWebPointType.IntegerTimer:
                                IntegerTimerWebPointSettings integerTimerPointSettings = (IntegerTimerWebPointSettings)webPointSettings;
                                IntegerTimerWebPoint intTimerPoint = (IntegerTimerWebPoint)webPoint;

                                // Timer units that are disabled or null default to 0. The dialog
                                // hides those fields anyway.
                                int hours = 0;
                                int minutes = 0;
                                int seconds = 0;
                                int milliseconds = 0;

                                if (integerTimerPointSettings.UseHours)
                                {
                                    if (intTimerPoint.Hours.HasValue)
                                    {
                                        hours = intTimerPoint.Hours.Value;
                                    }
                                }

                                if (integerTimerPointSettings.UseMinutes)
                                {
                                    if (intTimerPoint.Minutes.HasValue)
                                    {
                                        minutes = intTimerPoint.Minutes.Value;
                                    }
                                }

                                if (integerTimerPointSettings.UseSeconds)
                                {
                                    if (intTimerPoint.Seconds.HasValue)
                                    {
                                        seconds = intTimerPoint.Seconds.Value;
                                    }
                                }

                                if (integerTimerPointSettings.UseMilliseconds)
                                {
                                    if (intTimerPoint.Milliseconds.HasValue)
                                    {
                                        milliseconds = intTimerPoint.Milliseconds.Value;
                                    }
                                }

                                CreateTimerWrite((m_context as SiteActivity).SiteID, pointWidget.WebPointID, title, integerTimerPointSettings.UseHours, integerTimerPointSettings.UseMinutes, integerTimerPointSettings.UseSeconds, integerTimerPointSettings.UseMilliseconds, hours, minutes, seconds, milliseconds);

                                break;
                            case enWebPointType.Boolean:
                                BooleanWebPointSettings booleanPointSettings = (BooleanWebPointSettings)webPointSettings;
                                BooleanWebPoint booleanPoint = (BooleanWebPoint)webPoint;

                                // Boolean points always offer the on message at index 0 and the
                                // off message at index 1, with "on" preselected whatever the
                                // current state is.
                                string[] items2 = {booleanPointSettings.WriteOnMessage, booleanPointSettings.WriteOffMessage };
                                int defaultOption2 = 0;

                                CreateSingleSelectWrite((m_context as SiteActivity).SiteID, pointWidget.WebPointID, title, defaultOption2, items2);

                                break;
                            case enWebPointType.SetButton:
                                SetButtonWebPointSettings setPointSettings = (SetButtonWebPointSettings)webPointSettings;
                                SetButtonWebPoint setPoint = (SetButtonWebPoint)webPoint;                                

                                // Button points write a fixed word and open no dialog.
                                // SetPointValue resumes updates once the write finishes.
                                SetPointValue((m_context as SiteActivity).SiteID, pointWidget.WebPointID, "set");
                                break;
                            case enWebPointType.ResetButton:
                                ResetButtonWebPointSettings resetPointSettings = (ResetButtonWebPointSettings)webPointSettings;
                                ResetButtonWebPoint resetPoint = (ResetButtonWebPoint)webPoint;

                                SetPointValue((m_context as SiteActivity).SiteID, pointWidget.WebPointID, "reset");
                                break;
                            case enWebPointType.IntegerButton:
                                IntegerButtonWebPointSettings intButtonPointSettings = (IntegerButtonWebPointSettings)webPointSettings;
                                IntegerButtonWebPoint intButtonPoint = (IntegerButtonWebPoint)webPoint;

                                SetPointValue((m_context as SiteActivity).SiteID, pointWidget.WebPointID, "clicked");
                                break;
                            
                            case enWebPointType.DateString:
                                DateStringWebPointSettings dateStringPointSettings = (DateStringWebPointSettings)webPointSettings;
                                DateStringWebPoint dateStringPoint = (DateStringWebPoint)webPoint;

                                int year;
                                // Date parts that are disabled or have no value fall back to
                                // today's. For example, a point with only months set, Month 3, on
                                // 15 June 2024 gives 2024-03-15.
                                if (dateStringPointSettings.UseYears)
                                {
                                    if (dateStringPoint.Year.HasValue)
                                    {
                                        year = dateStringPoint.Year.Value;
                                    }
                                    else
                                    {
                                        year = DateTime.Now.Year;
                                    }
                                }
                                else
                                {
                                    year = DateTime.Now.Year;
                                }

                                int month;
                                if (dateStringPointSettings.UseMonths)
                                {
                                    if (dateStringPoint.Month.HasValue)
                                    {
                                        month = dateStringPoint.Month.Value;
                                    }
                                    else
                                    {
                                        month = DateTime.Now.Month;
                                    }
                                }
                                else
                                {
                                    month = DateTime.Now.Month;
                                }

                                int day;
                                if (dateStringPointSettings.UseDays)
                                {
                                    if (dateStringPoint.Day.HasValue)
                                    {
                                        day = dateStringPoint.Day.Value;
                                    }
                                    else
                                    {
                                        day = DateTime.Now.Day;
                                    }
                                }
                                else
                                {
                                    day = DateTime.Now.Day;
                                }

                                // The day is kept within the month, so a stored Day 31 with a month
                                // that has 30 days gives the 30th.
                                CreateDateWrite((m_context as SiteActivity).SiteID, pointWidget.WebPointID, title, new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month))));
                                break;
                            case enWebPointType.TimeString:
                                TimeStringWebPointSettings timeStringPointSettings = (TimeStringWebPointSettings)webPointSettings;
                                TimeStringWebPoint timeStringPoint = (TimeStringWebPoint)webPoint;

                                int hour;
                                if (timeStringPointSettings.UseHours)
                                {
                                    if (timeStringPoint.Hour.HasValue)
                                    {
                                        hour = timeStringPoint.Hour.Value;
                                    }
                                    else
                                    {
                                        hour = DateTime.Now.Hour;
                                    }
                                }
                                else
                                {
                                    hour = DateTime.Now.Hour;
                                }

                                int minute;
                                if (timeStringPointSettings.UseMinutes)
                                {
                                    if (timeStringPoint.Minute.HasValue)
                                    {
                                        minute = timeStringPoint.Minute.Value;
                                    }
                                    else
                                    {
                                        minute = DateTime.Now.Minute;
                                    }
                                }
                                else
                                {
                                    minute = DateTime.Now.Minute;
                                }

                                // Only hour and minute come from the point. The date is today's
                                // and seconds are always 0, because only the time part is sent.
                                CreateTimeWrite((m_context as SiteActivity).SiteID, pointWidget.WebPointID, title, new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 0));
                                break;
                            

                            default:
                                AlertDialog.Builder alert = new AlertDialog.Builder(m_context);
                                alert.SetTitle("Coming Soon!");
                                alert.SetMessage("The ability to write to this value is still in development. Stay tuned.");
                                alert.SetPositiveButton("OK", (s, e) =>
                                {
                                    (s as AlertDialog).Dismiss();
                                    StartUpdateTimer();
                                });

                                AlertDialog alertSet = alert.Create();
                                alertSet.CancelEvent += (s, e) =>
                                {
                                    StartUpdateTimer();
                                };
                                alertSet.Show();
                                break;
                        }
                    }
                    else
                    {
                        // A point that cannot be written opens no dialog, so updates resume at
                        // once.
                        StartUpdateTimer();
                    }

                    break;

                default:
                    // Only web point elements can be written, so any other element type resumes
                    // updates and does nothing else.
                    StartUpdateTimer();
                    break;
            }

        }

        /// <summary>
        /// Allows for updates to site to resume.
        /// </summary>
        private void StartUpdateTimer()
        {
            Console.WriteLine("UPDATE RESUMED AGAIN");
            widgetsPage.ShouldUpdate = true;
        }

        /// <summary>
        /// Prevents any updates to site to resume. This should occur when any dialog picker or similar is called.
        /// Ensures the values are untouched when calling the site update timer.
        /// </summary>
        private void StopUpdateTimer()
        {
            Console.WriteLine("STOPPED RESUMED AGAIN");
            widgetsPage.ShouldUpdate = false;
        }

        /// <summary>
        /// Displays the time picker dialog fragment.
        /// </summary>
        /// <param name="siteID">Site ID.</param>
        /// <param name="pointID">Point ID.</param>
        /// <param name="title">Title.</param>
        /// <param name="defaultTime">Default time.</param>
        private void CreateTimeWrite(int siteID, int pointID, string title, DateTime defaultTime)
        {
            TimePickerFragment timeFragment = TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                string hoursString = time.Hour.ToString().PadLeft(2, '0');
                string minString = time.Minute.ToString().PadLeft(2, '0');

                // Time is sent as zero-padded HH:mm with ":00" appended. For example, 7:05 is sent
                // as "07:05:00".
                string timeString = hoursString + ":" + minString + ":00";
                System.Console.WriteLine(timeString);

                SetPointValue(siteID, pointID, timeString);
            },
            title,
            widgetsPage,
            defaultTime);

            timeFragment.Show((m_context as SiteActivity).SupportFragmentManager, TimePickerFragment.TAG);
        }

        /// <summary>
        /// Displays the date picker dialog fragment.
        /// </summary>
        /// <param name="siteID">Site ID.</param>
        /// <param name="pointID">Point ID.</param>
        /// <param name="title">Site title.</param>
        /// <param name="defaultDate">Default date.</param>
        private void CreateDateWrite(int siteID, int pointID, string title, DateTime defaultDate)
        {
            DatePickerFragment dateFragment = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                string yearString = time.Year.ToString().PadLeft(4, '0');
                string monthString = time.Month.ToString().PadLeft(2, '0');
                string dayString = time.Day.ToString().PadLeft(2, '0');

                // Date is sent as yyyy-MM-dd. The year is padded to four digits, so year 987
                // becomes "0987".
                string dateString = String.Format("{0}-{1}-{2}", yearString, monthString, dayString);
                System.Console.WriteLine(dateString);

                SetPointValue(siteID, pointID, dateString);
            },
            title,
            widgetsPage,
            defaultDate);

            dateFragment.Show((m_context as SiteActivity).SupportFragmentManager, DatePickerFragment.TAG);
        }

        

        /// <summary>
        /// Displays the timer picker dialog.
        /// </summary>
        /// <param name="siteID">Site ID.</param>
        /// <param name="pointID">Point ID.</param>
        /// <param name="title">Title.</param>
        /// <param name="useHours">If set to <c>true</c> use hours.</param>
        /// <param name="useMinutes">If set to <c>true</c> use minutes.</param>
        /// <param name="useSeconds">If set to <c>true</c> use seconds.</param>
        /// <param name="useMilliseconds">If set to <c>true</c> use milliseconds.</param>
        /// <param name="defaultHours">Default hours.</param>
        /// <param name="defaultMin">Default minutes.</param>
        /// <param name="defaultSec">Default seconds.</param>
        /// <param name="defaultMs">Default milliseconds.</param>
        private void CreateTimerWrite(int siteID, int pointID, string title, bool useHours, bool useMinutes, bool useSeconds, bool useMilliseconds, int defaultHours, int defaultMin, int defaultSec, int defaultMs)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(m_context);

            View view = m_context.LayoutInflater.Inflate(Resource.Layout.dialog_site_write_timer, null);

            TextView titleView = view.FindViewById<TextView>(Resource.Id.WriteTitle);
            titleView.Text = title;

            EditText hours = view.FindViewById<EditText>(Resource.Id.HoursWheel);
            EditText minutes = view.FindViewById<EditText>(Resource.Id.MinutesWheel);
            EditText seconds = view.FindViewById<EditText>(Resource.Id.SecondsWheel);
            EditText milliseconds = view.FindViewById<EditText>(Resource.Id.MillisecondsWheel);

            // Each default is padded to two digits so that TimeTextChanged's length rules start
            // from a two-character value. For example, 7 shows as "07".
            hours.Text = defaultHours.ToString().PadLeft(2, '0');
            minutes.Text = defaultMin.ToString().PadLeft(2, '0');
            seconds.Text = defaultSec.ToString().PadLeft(2, '0');
            milliseconds.Text = defaultMs.ToString().PadLeft(2, '0');

            TextView hSplit = view.FindViewById<TextView>(Resource.Id.TimeFirstSplit);
            TextView mSplit = view.FindViewById<TextView>(Resource.Id.TimeSecondSplit);
            TextView sSplit = view.FindViewById<TextView>(Resource.Id.TimeThirdSplit);
            TextView msSplit = view.FindViewById<TextView>(Resource.Id.TimeFourthSplit);

            // A disabled unit is hidden together with its separator and gets no handlers, so its
            // text is never read or reformatted.
            if (useHours)
            {
                hours.Touch += TouchSelection;
                hours.TextChanged += TimeTextChanged; 
            }

            else
            {
                hours.Visibility = ViewStates.Gone;
                hSplit.Visibility = ViewStates.Gone;
            }

            if (useMinutes)
            {
                minutes.Touch += TouchSelection;
                minutes.TextChanged += TimeTextChanged; 
            }

            else
            {
                minutes.Visibility = ViewStates.Gone;
                mSplit.Visibility = ViewStates.Gone;
            }

            if (useSeconds)
            {
                seconds.Touch += TouchSelection;
                seconds.TextChanged += TimeTextChanged; 
            }

            else
            {
                seconds.Visibility = ViewStates.Gone;
                sSplit.Visibility = ViewStates.Gone;
            }

            if (useMilliseconds)
            {
                milliseconds.Touch += TouchSelection;
                milliseconds.TextChanged += TimeTextChanged; 
            }

            else
            {
                milliseconds.Visibility = ViewStates.Gone;
                msSplit.Visibility = ViewStates.Gone;
            }

            alert.SetView(view);

            alert.SetPositiveButton("SAVE", (ss, ee) =>
            {
                (ss as AlertDialog).Dismiss();

                // The defaults cover disabled units, so the value always has four parts whatever
                // fields were shown.
                string hourString = "00";
                string minString = "00";
                string secString = "00";
                string msString = "00";

                if (useHours)
                {
                    hourString = hours.Text;
                }

                if (useMinutes)
                {
                    minString = minutes.Text;
                }

                if (useSeconds)
                {
                    secString = seconds.Text;
                }

                if (useMilliseconds)
                {
                    msString = milliseconds.Text;
                }

                // Builds H:M:S.ms with the milliseconds text padded to three digits. For example,
                // hours "01", minutes "30", seconds "05" and ms "12" give "01:30:05.012".
                // Units that are switched off stay "00".
                string val = String.Format("{0}:{1}:{2}.{3}", hourString, minString, secString, msString.PadLeft(3, '0'));
                SetPointValue(siteID, pointID, val);
            });

            alert.SetNegativeButton("CANCEL", (ss, ee) =>
            {
                StartUpdateTimer();
                (ss as AlertDialog).Dismiss();
            });

            AlertDialog alertSet = alert.Create();
            // CancelEvent covers back or an outside tap, which bypass the CANCEL button and would
            // otherwise leave updates paused.
            alertSet.CancelEvent += (s, e) =>
            {
                StartUpdateTimer();
            };
            alertSet.Show();
        }

        /// <summary>
        /// Called when the time texts are touched for selection.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void TouchSelection(object sender, View.TouchEventArgs e)
        {
            System.Console.WriteLine("Touched");
            EditText tempText = sender as EditText;
            // The caret is moved to the start so the next digit is inserted in front of the
            // existing two, which produces the three-character case TimeTextChanged rearranges.
            tempText.SetSelection(0);
            tempText.RequestFocus();
            Android.Views.InputMethods.InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)m_context.GetSystemService(Context.InputMethodService);
            // The keyboard is requested explicitly because the touch handler takes over the
            // field's default touch handling.
            imm.ShowSoftInput(tempText, Android.Views.InputMethods.ShowFlags.Implicit);
        }

        /// <summary>
        /// Called when time text view responds with a text change.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void TimeTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            EditText tempText = (EditText)sender;
            // Both branches below set Text, which raises TextChanged again. The recursion stops
            // because a two-character value matches neither length check. A single digit is
            // left-padded, so "5" becomes "05".
            if (tempText.Text.Length == 1)
            {
                tempText.Text = "0" + tempText.Text;
            }
            // Three characters appear when a digit is typed into a two-digit field. The result
            // keeps character 0 and character 2 and swaps their order, dropping the middle one.
            // For example, typing 7 at the start of "05" gives "705", which becomes "57".
            if (tempText.Text.Length == 3)
            {
                string fPart = tempText.Text.Substring(0, 1);
                string sPart = tempText.Text.Substring(2);

                // Fields tagged "m" or "s" have their leading digit capped at 5, so "905" becomes
                // "59" rather than "59"+ digits above 59. The Tag must be set in the layout,
                // otherwise ToString throws.
                if (tempText.Tag.ToString() == "m" || tempText.Tag.ToString() == "s")
                {
                    // Int32.Parse throws if either character is not a digit.
                    int second = Int32.Parse(sPart);
                    int first = Int32.Parse(fPart);
                    if (second > 5)
                    {
                        sPart = "5";
                    }
                }

                // sPart becomes the tens digit and fPart the units digit of the new value.
                string fixedValue = sPart + fPart;

                tempText.Text = fixedValue;
            }

            System.Console.WriteLine("Time Length " + tempText.Text.Length);
        }

        /// <summary>
        /// Creates a single select alert for write.
        /// </summary>
        /// <param name="siteID">Site ID.</param>
        /// <param name="pointID">Point ID.</param>
        /// <param name="title">Title.</param>
        /// <param name="defaultOption">Default option.</param>
        /// <param name="theItems">The items.</param>
        private void CreateSingleSelectWrite(int siteID, int pointID, string title, int defaultOption, string[] theItems)
        {
            // The captured local tracks the latest radio choice. SAVE reads it, so an untouched
            // dialog writes the default option.
            int selectedItem = defaultOption;

            AlertDialog.Builder alert = new AlertDialog.Builder(m_context);
            alert.SetTitle(title);
            string[] items = theItems;
            alert.SetSingleChoiceItems(items, selectedItem, (ss, ee) =>
            {
                selectedItem = ee.Which;
            });
            alert.SetPositiveButton("SAVE", (ss, ee) =>
            {
                (ss as AlertDialog).Dismiss();
                // The option's text is written, so the server must accept the displayed message as
                // the value.
                SetPointValue(siteID, pointID, items[selectedItem].ToString());
            });

            alert.SetNegativeButton("CANCEL", (ss, ee) =>
            {
                StartUpdateTimer();
                (ss as AlertDialog).Dismiss();
            });

            AlertDialog alertSet = alert.Create();
            alertSet.CancelEvent += (s, e) =>
            {
                StartUpdateTimer();
            };
            alertSet.Show();
        }

        /// <summary>
        /// Creates a number write dialog.
        /// </summary>
        /// <param name="siteID">Site ID.</param>
        /// <param name="pointID">Point ID.</param>
        /// <param name="title">Title.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="isDecimal">If set to <c>true</c> is decimal.</param>
        /// <param name="units">Units.</param>
        private void CreateNumberWrite(int siteID, int pointID, string title, string defaultValue, bool isDecimal, string units)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(m_context);
            View view;
            if (isDecimal)
            {
                view = m_context.LayoutInflater.Inflate(Resource.Layout.dialog_site_write_float, null);
            }
            else
            {
                view = m_context.LayoutInflater.Inflate(Resource.Layout.dialog_site_write_integer, null);
            }

            TextView titleView = view.FindViewById<TextView>(Resource.Id.WriteTitle);

            TextView unitsView = view.FindViewById<TextView>(Resource.Id.WriteUnits);
            // Units go through Html.FromHtml, so markup or entities in the unit text are rendered
            // rather than shown raw.
            unitsView.TextFormatted = Html.FromHtml(units);
            // With no units, the units view's margins are cleared so the empty label takes up no
            // space beside the input.
            if (units == "")
            {
                RelativeLayout.LayoutParams unitsParams = unitsView.LayoutParameters as RelativeLayout.LayoutParams;
                unitsParams.SetMargins(0, 0, 0, 0);
                unitsView.LayoutParameters = unitsParams;
                unitsView.RequestLayout();
            }

            EditText numberInput = view.FindViewById<EditText>(Resource.Id.WriteValue);
            numberInput.Text = defaultValue;

            titleView.Text = title;
            alert.SetView(view);

            alert.SetPositiveButton("SAVE", (ss, ee) =>
            {
                float value;
                // Only text that parses as a float is written. The written value is the parsed
                // float's ToString, not the raw input, so "007" is sent as "7".
                if (float.TryParse(numberInput.Text, out value))
                {
                    (ss as AlertDialog).Dismiss();
                    SetPointValue(siteID, pointID, value.ToString());
                }
                else
                {
                    // Invalid input shows a second alert. The write dialog has already been closed
                    // by its button at this point.
                    AlertDialog.Builder inValidAlert = new AlertDialog.Builder(m_context);
                    inValidAlert.SetTitle("Invalide Input");
                    inValidAlert.SetMessage("The input must be a number.");

                    inValidAlert.SetPositiveButton("OK", (s, e) =>
                    {
                        (s as AlertDialog).Dismiss();
                        StartUpdateTimer();
                    });

                    AlertDialog alert2 = inValidAlert.Create();
                    alert2.CancelEvent += (s, e) =>
                    {
                        StartUpdateTimer();
                    };
                    alert2.Show();
                }
            });

            alert.SetNegativeButton("CANCEL", (ss, ee) =>
            {
                StartUpdateTimer();
                (ss as AlertDialog).Dismiss();
            });

            AlertDialog alertSet = alert.Create();
            alertSet.CancelEvent += (s, e) =>
            {
                StartUpdateTimer();
            };
            alertSet.Show();
        }

        /// <summary>
        /// Sets the point value.
        /// </summary>
        /// <param name="siteID">Site ID.</param>
        /// <param name="pointID">Point ID.</param>
        /// <param name="value">Value.</param>
        private void SetPointValue(int siteID, int pointID, string value)
        {
            ProgressDialog progress = new ProgressDialog(m_context);
            progress.SetMessage("Setting Value. Please Wait...");
            // HIDE only dismisses the progress dialog. The background write and its later UI
            // updates still run.
            progress.SetButton("HIDE", (s, e) => {
                (s as ProgressDialog).Dismiss();
            });
            progress.Show();

            // The network calls and the polling loop block, so they run on a worker thread. Every
            // view and dialog change is sent back through RunOnUiThread.
            Task.Factory.StartNew(() =>
            {
                System.Guid requestID = new System.Guid();
                enResult setPointResult = Controller.SetWebPointValue(siteID, pointID, value, out requestID);

                // requestID starts as Guid.Empty, since new Guid() is all zeros, and only the out
                // call fills it in. An empty id after a 200 result is treated like a failed write.
                if (setPointResult == enResult.Success && requestID != System.Guid.Empty)
                {
                    enResult pointWriteResult = Controller.GetWebPointWriteResult(siteID, pointID, requestID, out WebPointWriteResult outWriteResult);

                    // A write-result reply only counts when it echoes the same request id. Any
                    // other reply falls through to the error branch.
                    if (pointWriteResult == enResult.Success && outWriteResult != null && outWriteResult.RequestID == requestID)
                    {
                        // A pending write is polled until it completes or until 10 seconds have
                        // passed. A completed write whose result is not true has failed.
                        if (outWriteResult.Status == WebPointWriteResult.enWriteStatus.Pending || outWriteResult.Result != true)
                        {
                            bool success = false;
                            string errorMessage = null;
                            DateTime start = DateTime.Now;
                            while (true)
                            {
                                Controller.GetWebPointWriteResult(siteID, pointID, requestID, out WebPointWriteResult response);

                                // A failed poll gives no response and counts as still pending.
                                if (response?.Status == WebPointWriteResult.enWriteStatus.Completed)
                                {
                                    success = response.Result == true;
                                    errorMessage = response.ErrorMessage;
                                    break;
                                }
                                else
                                {
                                    success = false;
                                }

                                // Each poll waits 250 ms, so at most about 40 polls fit into the
                                // 10-second window before the loop gives up.
                                Task.Delay(250).Wait();

                                TimeSpan diff = DateTime.Now - start;

                                // The timeout is measured from the start of polling, so slow
                                // server calls reduce the number of polls instead of extending the
                                // wait.
                                if (diff.TotalSeconds >= 10)
                                {
                                    break;
                                }
                            }

                            // Running out of time is reported as a write failure, even though the
                            // server may still apply the value later; a failed write gives its message.
                            if (!success)
                            {
                                m_context.RunOnUiThread(() =>
                                {
                                    progress.Dismiss();
                                    StartUpdateTimer();

                                    AlertDialog.Builder alert = new AlertDialog.Builder(m_context);
                                    alert.SetTitle("Write Result Error");
                                    alert.SetMessage(string.IsNullOrEmpty(errorMessage) ? "Failed to get Write result to complete." : errorMessage);

                                    alert.SetPositiveButton("Close", (s, e) =>
                                    {
                                        ((AlertDialog)s).Dismiss();
                                    });

                                    AlertDialog alertSet = alert.Create();
                                    alertSet.Show();
                                });

                            }
                            else
                            {
                                // After a confirmed write, the page's point values are reloaded
                                // straight into widgetsPage's fields, so the rebinds below read
                                // the new values.
                                enResult pointResult = SharedBackend.Instance.GetWebPoints((m_context as SiteActivity).SiteID, Page.Category, Page.Identifier, true, out widgetsPage.webPoints);
                                enResult webTransformedValueResult = enResult.Success;
                                // Transformed values are refetched only for pages that use them.
                                // Otherwise their result stays Success, so the check below depends
                                // only on the points.
                                if (widgetsPage.hasWebTransformedValues)
                                {
                                    webTransformedValueResult = SharedBackend.Instance.GetWebTransformedValues((m_context as SiteActivity).SiteID, Page.Category, Page.Identifier, true, out widgetsPage.webTransformedValues);
                                }

                                // The progress dialog is dismissed and updates are resumed before
                                // the outcome is checked, so the periodic update runs again even
                                // when the reload failed.
                                m_context.RunOnUiThread(() =>
                                {
                                    progress.Dismiss();
                                    StartUpdateTimer();
                                });

                                if (pointResult == enResult.Success && webTransformedValueResult == enResult.Success)
                                {
                                    m_context.RunOnUiThread(() =>
                                    {
                                        // Camera, real view and graph widgets are skipped because
                                        // rebinding them would restart streams, page loads or
                                        // chart downloads that do not depend on point values.
                                        for (int a = 0; a < Items.Count; a++)
                                        {
                                            //Skip camera, real view and graph widgets.
                                            if (Items[a].Type == enWidgetType.DairyFarmUbiquitiCamera ||
                                            Items[a].Type == enWidgetType.CamerasDahuaFixedCamera ||
                                            Items[a].Type == enWidgetType.GeneralRealView ||
                                            Items[a].Type == enWidgetType.CamerasDahuaPTZCamera ||
                                            Items[a].Type == enWidgetType.GeneralQuickGraph)
                                                continue;

                                            // List widgets are refreshed through their cached
                                            // inner adapter rather than NotifyItemChanged.
                                            // Rebinding would replace the whole card rather than
                                            // just its rows.
                                            if (Items[a].Type == enWidgetType.GeneralSettingsList || Items[a].Type == enWidgetType.GeneralConfigurationList || Items[a].Type == enWidgetType.GeneralCustomList)
                                            {
                                                UpdateSettingsListHorizontal(a);
                                            }
                                            else
                                            {
                                                NotifyItemChanged(a);
                                            }
                                        }
                                    });
                                }
                                else
                                {
                                    m_context.RunOnUiThread(() =>
                                    {
                                        // The first non-success result is reported, and the point
                                        // reload takes precedence over the transformed-value
                                        // reload.
                                        AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(m_context, pointResult != enResult.Success ? pointResult : webTransformedValueResult);
                                        if (alert != null)
                                        {
                                            alert.Show();
                                        }
                                    });
                                }
                            }
                        }
                        else
                        {
                            enResult pointResult = SharedBackend.Instance.GetWebPoints((m_context as SiteActivity).SiteID, Page.Category, Page.Identifier, true, out widgetsPage.webPoints);
                            enResult webTransformedValueResult = enResult.Success;
                            if (widgetsPage.hasWebTransformedValues)
                            {
                                webTransformedValueResult = SharedBackend.Instance.GetWebTransformedValues((m_context as SiteActivity).SiteID, Page.Category, Page.Identifier, true, out widgetsPage.webTransformedValues);
                            }

                            m_context.RunOnUiThread(() =>
                            {
                                progress.Dismiss();
                                StartUpdateTimer();
                            });

                            if (pointResult == enResult.Success && webTransformedValueResult == enResult.Success)
                            {
                                m_context.RunOnUiThread(() =>
                                {
                                    for (int a = 0; a < Items.Count; a++)
                                    {
                                        //Skip camera, real view and graph widgets.
                                        if (Items[a].Type == enWidgetType.DairyFarmUbiquitiCamera ||
                                        Items[a].Type == enWidgetType.CamerasDahuaFixedCamera ||
                                        Items[a].Type == enWidgetType.GeneralRealView ||
                                        Items[a].Type == enWidgetType.CamerasDahuaPTZCamera ||
                                        Items[a].Type == enWidgetType.GeneralQuickGraph)
                                            continue;

                                        if (Items[a].Type == enWidgetType.GeneralSettingsList || Items[a].Type == enWidgetType.GeneralConfigurationList || Items[a].Type == enWidgetType.GeneralCustomList)
                                        {
                                            UpdateSettingsListHorizontal(a);
                                        }
                                        else
                                        {
                                            NotifyItemChanged(a);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                m_context.RunOnUiThread(() =>
                                {
                                    AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(m_context, pointResult != enResult.Success ? pointResult : webTransformedValueResult);
                                    if (alert != null)
                                    {
                                        alert.Show();
                                    }
                                });
                            }
                        }

                        // This runs after both branches above, so the dismiss and resume can
                        // happen twice. Both calls only hide the dialog and set a flag, so
                        // repeating them has no further effect.
                        m_context.RunOnUiThread(() =>
                        {
                            progress.Dismiss();
                            StartUpdateTimer();
                        });

                        // The stored write result is deleted once it has been read, whatever its
                        // outcome. A failed delete is shown as its own error after the main
                        // outcome.
                        enResult deletePointResult = Controller.DeleteWebPointWriteResult(siteID, pointID, requestID);
                        if (deletePointResult != enResult.Success)
                        {
                            m_context.RunOnUiThread(() =>
                            {
                                AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(m_context, deletePointResult);
                                if (alert != null)
                                {
                                    alert.Show();
                                }
                            });
                        }
                    }
                    else
                    {
                        m_context.RunOnUiThread(() =>
                        {
                            progress.Dismiss();
                            StartUpdateTimer();
                            AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(m_context, pointWriteResult);
                            if (alert != null)
                            {
                                alert.Show();
                            }
                        });
                    }
                }
                else
                {
                    m_context.RunOnUiThread(() =>
                    {
                        progress.Dismiss();
                        StartUpdateTimer();
                        AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(m_context, setPointResult);
                        if (alert != null)
                        {
                            alert.Show();
                        }
                    });
                }
            });
        }

        

        /// <summary>
        /// Custom web view client for displaying any real views. This client renders the webpage and renders it again, but scaled for the appropriate device.
        /// </summary>
        private class CustomWebViewClient : WebViewClient
        {
            private LinearLayout layout;
            private ProgressBar bar;
            private float scale;
            private float x;
            private float y;
            private Android.Util.DisplayMetrics metrics;
            /// <summary>
            /// Holds the most recent scale reported by OnScaleChanged, and OnPageFinished reads it.
            /// It is the scale passed in until the first scale change arrives.
            /// </summary>
            private float latestScale;

            public CustomWebViewClient(float scale, LinearLayout loading, ProgressBar loadingBar, float x, float y, Android.Util.DisplayMetrics displayMetrics)
            {
                metrics = displayMetrics;
                this.x = x;
                this.y = y;
                this.scale = scale;
                latestScale = scale;
                layout = loading;
                bar = loadingBar;
            }

            /// <summary>
            /// Called when the page has been scaled. Saves the latest scale.
            /// </summary>
            /// <param name="view">View.</param>
            /// <param name="oldScale">Old scale.</param>
            /// <param name="newScale">New scale.</param>
            public override void OnScaleChanged(WebView view, float oldScale, float newScale)
            {
                base.OnScaleChanged(view, oldScale, newScale);

                latestScale = newScale;
            }

            /// <summary>
            /// Called when the page finished loading.
            /// </summary>
            /// <param name="view">View.</param>
            /// <param name="url">URL.</param>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                // The minimum font sizes are lowered to 1 so that a body zoomed below 1.0 is not
                // held back by the WebView's minimum text size.
                view.Settings.MinimumFontSize = 1;
                view.Settings.MinimumLogicalFontSize = 1;

                // The zoom is the measured WebView width divided by the page's current scale, then
                // divided by the widget's own width. For example, a 1080 px view at scale 1.0
                // showing a 1920-wide widget gives 1080 / 1 / 1920 = 0.5625, which shrinks the
                // page body to fit the card. If OnScaleChanged has not fired yet, latestScale is
                // still the scale passed in.
                float zoom = this.x / latestScale / this.y;
                // Applying zoom through injected script only has an effect because
                // JavaScriptEnabled is turned on before this client is attached in the real view
                // bind.
                view.LoadUrl("javascript:document.body.style.zoom = " + zoom+ ";");
                
                // The loading overlay is hidden only after the zoom script has been sent, so the
                // unscaled first render stays covered.
                layout.Visibility = Android.Views.ViewStates.Gone;
                bar.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// Custom time picker fragment to display the time picker dialog.
        /// </summary>
        private class TimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
        {
            /// <summary>
            /// Method which returns a news instance of the TimePickerFragment.
            /// </summary>
            /// <param name="onTimeSelected">Delegate to which returns the time of the user selected time.</param>
            /// <param name="title">Title of the widget which has a web point that has a time and will display this fragment.</param>
            /// <param name="page">Current widget page used for when the widget page is not in view this fragment can grab the parent fragment.</param>
            /// <param name="defaultTime">Default time to display in the fragment.</param>
            public static TimePickerFragment NewInstance(Action<DateTime> onTimeSelected, string title, SiteWidgets page, DateTime defaultTime)
            {
                TimePickerFragment frag = new TimePickerFragment();
                frag.m_timeSelectedHandler = onTimeSelected;
                frag.title = title;
                frag.defaultTime = defaultTime;
                frag.siteWidgetPage = page;
                return frag;
            }

            /// <summary>
            /// Global variable which holds the title of the time option.
            /// </summary>
            private string title;

            /// <summary>
            /// Grand parent of this class. The widget page that for when the widget page is destroyed and recreated, this is the dialog
            /// which has the time created.
            /// </summary>
            private SiteWidgets siteWidgetPage;

            /// <summary>
            /// The default time to show in the fragment widget.
            /// </summary>
            private DateTime defaultTime;

            /// <summary>
            /// Called when the fragment requires a dialog to show. Called OnRequest. The method will display a time picker dialog.
            /// </summary>
            /// <param name="savedInstanceState">Saved instance state.</param>
            public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                // Use the default time as the initial values for the picker
                int hour = defaultTime.Hour;
                int minute = defaultTime.Minute;

                // Create a new instance of TimePickerDialog and return it

                TimePickerDialog timeDialog = new TimePickerDialog(Activity, this, hour, minute, false);
                timeDialog.SetTitle(title);
                // CANCEL is the dialog's negative button. The fragment resumes updates on the page
                // itself because it can outlive the adapter's dialog methods.
                timeDialog.SetButton((int)DialogButtonType.Negative, "CANCEL", (s, e) =>
                {
                    Console.WriteLine("UPDATE RESUMED AGAIN");
                    siteWidgetPage.ShouldUpdate = true;
                });
                // Back or an outside tap cancels without pressing CANCEL, and updates must resume
                // in that case too.
                timeDialog.CancelEvent += (s, e) =>
                {
                    Console.WriteLine("UPDATE RESUMED AGAIN");
                    siteWidgetPage.ShouldUpdate = true;
                };
                return timeDialog;
            }

            /// <summary>
            /// This is the default handler for the time fragment. Will be used if no delegate is set.
            /// </summary>
            Action<DateTime> m_timeSelectedHandler = delegate { };

            /// <summary>
            /// Method which is called when the user finishes setting the time. This method will invoke the delegate handler.
            /// </summary>
            /// <param name="picker">Picker.</param>
            /// <param name="hour">Hour.</param>
            /// <param name="minute">Minute.</param>
            public void OnTimeSet(TimePicker picker, int hour, int minute)
            {
                // Only the hour and minute from the picker are used. The date part is today's and
                // is dropped by the time formatter.
                DateTime timeSelected = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 0, 0);
                m_timeSelectedHandler(timeSelected);
            }

            /// <summary>
            /// Tag to identify the tiem picker fragment.
            /// </summary>
            public static readonly string TAG = "timePicker";

        }


        /// <summary>
        /// Custom date selection fragment. This will be created when the user selects a date point that they need to interact with.
        /// </summary>
        private class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
        {
            /// <summary>
            /// Returns a new instance of this fragment.
            /// </summary>
            /// <param name="onDateSelected">Delegate method handler for when the user selects a new date.</param>
            /// <param name="title">Title of the fragment. This will not be visible until we target the fragment theme below IceCreamSandwhich.</param>
            /// <param name="siteWidgetPage">Our parent widget page. This is used for when our fragment calls an OnPause, and will therefore reset the widget page list.</param>
            /// <param name="defaultDate">The default date to display on this fragment.</param>
            public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected, string title, SiteWidgets siteWidgetPage, DateTime defaultDate)
            {
                DatePickerFragment frag = new DatePickerFragment();
                frag.m_dateSelectedHandler = onDateSelected;
                frag.title = title;
                frag.defaultDate = defaultDate;
                frag.siteWidgetPage = siteWidgetPage;
                return frag;
            }

            /// <summary>
            /// Global variable which holds the title of the fragment.
            /// </summary>
            private string title;

            /// <summary>
            /// Our parent widget page. This is used for when our fragment calls an OnPause, and will therefore reset the widget page list.
            /// </summary>
            private SiteWidgets siteWidgetPage;

            /// <summary>
            /// The default date to display on this fragment.
            /// </summary>
            private DateTime defaultDate;

            /// <summary>
            /// Called when the fragment requires a dialog to show. Called OnRequest.
            /// </summary>
            /// <param name="savedInstanceState">Saved instance state.</param>
            public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                // Use the default date as the initial values for the picker
                int year = defaultDate.Year;
                // DatePickerDialog uses zero-based months, so 1 is subtracted here and added back
                // in OnDateSet. For example, March (3) is passed as 2.
                int month = defaultDate.Month - 1;
                int day = defaultDate.Day;

                // Create a new instance of DatePickerDialog and return it
                DatePickerDialog dateDialog = new DatePickerDialog(Activity, this, year, month, day);
                dateDialog.SetTitle(title);
                dateDialog.SetButton((int)DialogButtonType.Negative, "CANCEL", (s, e) =>
                {
                    Console.WriteLine("UPDATE RESUMED AGAIN");
                    siteWidgetPage.ShouldUpdate = true;
                });
                dateDialog.CancelEvent += (s, e) =>
                {
                    Console.WriteLine("UPDATE RESUMED AGAIN");
                    siteWidgetPage.ShouldUpdate = true;
                };
                return dateDialog;
            }

            /// <summary>
            /// Default handler for the callback for the class. This will not do anything.
            /// </summary>
            Action<DateTime> m_dateSelectedHandler = delegate { };

            /// <summary>
            /// Our calback method to handle the event once the user selects a new date and confirms it.
            /// This is passed up to the loading widget page.
            /// </summary>
            /// <param name="view">View.</param>
            /// <param name="year">Year.</param>
            /// <param name="month">Month.</param>
            /// <param name="day">Day.</param>
            public void OnDateSet(DatePicker view, int year, int month, int day)
            {
                // The picker's month is zero-based, so 1 is added back. For example, 2 becomes
                // March.
                DateTime timeSelected = new DateTime(year, month + 1, day);
                m_dateSelectedHandler(timeSelected);
            }

            /// <summary>
            /// Tag to identify the date picker fragment.
            /// </summary>
            public static readonly string TAG = "datePicker";
        }

        /// <summary>
        /// General Custom View Holder for custom list.
        /// </summary>
        public class GeneralCustomListViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The recycler view for this holder.
            /// </summary>
            public AutofitRecyclerView RecyclerView;

            /// <summary>
            /// The header of this holder.
            /// </summary>
            public TextView Header;

            /// <summary>
            /// The adapter of this holder.
            /// </summary>
            public RecyclerView.Adapter Adapter;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+GeneralCustomListViewHolder"/> class.
            /// </summary>
            /// <param name="act">Act.</param>
            /// <param name="view">View.</param>
            /// <param name="adapter">The adapter to use for the vertical/horizontal recyclerview.</param>
            public GeneralCustomListViewHolder(Activity act, View view, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(view)
            {
                Adapter = adapter;
                RecyclerView = view.FindViewById<AutofitRecyclerView>(Resource.Id.recyclerViewItems);
                Header = view.FindViewById<TextView>(Resource.Id.widget_header);
                RecyclerView.HorizontalScrollBarEnabled = false;
                RecyclerView.VerticalScrollBarEnabled = false;

                RecyclerView.SetLayoutManager(new LinearLayoutManager(act));
                RecyclerView.SetAdapter(Adapter);
            }
        }

        /// <summary>
        /// General Configuration View Holder for configuration list.
        /// </summary>
        public class GeneralConfigurationListViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The recycler view of this holder.
            /// </summary>
            public AutofitRecyclerView RecyclerView;

            /// <summary>
            /// The header of this holder.
            /// </summary>
            public TextView Header;

            /// <summary>
            /// The adapter of this holder.
            /// </summary>
            public RecyclerView.Adapter Adapter;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+GeneralConfigurationListViewHolder"/> class.
            /// </summary>
            /// <param name="act">Act.</param>
            /// <param name="view">View.</param>
            /// <param name="adapter">The adapter to use for the vertical/horizontal recyclerview.</param>
            public GeneralConfigurationListViewHolder(Activity act, View view, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base(view)
            {
                Adapter = adapter;
                RecyclerView = view.FindViewById<AutofitRecyclerView>(Resource.Id.recyclerViewItems);
                Header = view.FindViewById<TextView>(Resource.Id.widget_header);
                RecyclerView.VerticalScrollBarEnabled = false;
                RecyclerView.HorizontalScrollBarEnabled = false;

                RecyclerView.SetLayoutManager(new LinearLayoutManager(act));
                RecyclerView.SetAdapter(Adapter);
            }
        }

        /// <summary>
        /// General Settings View Holder for settings list.
        /// </summary>
        public class GeneralSettingsListViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The activity holding the recycler view.
            /// </summary>
            Activity activity;

            /// <summary>
            /// The view of this holder.
            /// </summary>
            View m_view;

            /// <summary>
            /// The recycler view of this holder.
            /// </summary>
            public AutofitRecyclerView RecyclerView;

            /// <summary>
            /// The header of this holder.
            /// </summary>
            public TextView Header;

            /// <summary>
            /// The adapter of this holder.
            /// </summary>
            public RecyclerView.Adapter Adapter;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+GeneralSettingsListViewHolder"/> class.
            /// </summary>
            /// <param name="act">The activity
            /// .</param>
            /// <param name="view">View.</param>
            /// <param name="adapter">The adapter to use for the vertical/horizontal recyclerview.</param>
            public GeneralSettingsListViewHolder(Activity act, View view, Android.Support.V7.Widget.RecyclerView.Adapter adapter) : base (view)
            {
                activity = act;
                m_view = view;
                Adapter = adapter;
                RecyclerView = view.FindViewById<AutofitRecyclerView>(Resource.Id.recyclerViewItems);
                Header = view.FindViewById<TextView>(Resource.Id.widget_header);
                
                RecyclerView.VerticalScrollBarEnabled = false;
                RecyclerView.HorizontalScrollBarEnabled = false;

                RecyclerView.SetLayoutManager(new LinearLayoutManager(act));
                RecyclerView.SetAdapter(Adapter);
            }
        }

        /// <summary>
        /// General Quick Graph View Holder for quick graph widget.
        /// </summary>
        public class GeneralQuickGraphViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The layout manager of this holder.
            /// </summary>
            private RecyclerView.LayoutManager layoutManager;

            /// <summary>
            /// The activity of the widget.
            /// </summary>
            Activity activity;

            /// <summary>
            /// The view of this holder.
            /// </summary>
            View m_view;

            /// <summary>
            /// The loading layout of the widget.
            /// </summary>
            LinearLayout loadingLayout;

            /// <summary>
            /// The content layout of the widget.
            /// </summary>
            public RelativeLayout LayoutContent;

            /// <summary>
            /// The header of the widget.
            /// </summary>
            public TextView Header;

            /// <summary>
            /// The graph title of the widget.
            /// </summary>
            public TextView GraphTitle;

            /// <summary>
            /// The more button of the widget.
            /// </summary>
            public ImageButton ButtonMore;

            /// <summary>
            /// The previous button of the widget.
            /// </summary>
            public TextView Previous;

            /// <summary>
            /// The Next button of the widget.
            /// </summary>
            public TextView Next;

            /// <summary>
            /// The chart of the widget.
            /// </summary>
            public SfChart Chart;

            /// <summary>
            /// The upper value of the chart.
            /// </summary>
            public Double? UpperValue;

            /// <summary>
            /// The lower value of the chart.
            /// </summary>
            public Double? LowerValue;

            /// <summary>
            /// The type of time span the widget shows.
            /// </summary>
            public int SpanType = 3;

            /// <summary>
            /// The timeline menu ID.
            /// </summary>
            public int timelineMenuID = -1;

            /// <summary>
            /// Event for when the more button is clicked.
            /// </summary>
            public event EventHandler<int> QuickGraphMoreClick;

            /// <summary>
            /// Called when the more button is clicked.
            /// </summary>
            /// <param name="position">Position.</param>
            private void OnQuickGraphMoreClick(int position)
            {
                QuickGraphMoreClick?.Invoke(this, position);
            }

            /// <summary>
            /// Event for when the previous button is clicked.
            /// </summary>
            public event EventHandler<int> QuickGraphPreviousClick;

            /// <summary>
            /// Called when the previous button is clicked.
            /// </summary>
            /// <param name="position">Position.</param>
            private void OnQuickGraphPreviousClick(int position)
            {
                QuickGraphPreviousClick?.Invoke(this, position);
            }

            /// <summary>
            /// Event for when the next button is clicked.
            /// </summary>
            public event EventHandler<int> QuickGraphNextClick;

            /// <summary>
            /// Called when the next button is clicked.
            /// </summary>
            /// <param name="position">Position.</param>
            private void OnQuickGraphNextClick(int position)
            {
                QuickGraphNextClick?.Invoke(this, position);
            }

            /// <summary>
            /// Clears the more, previous, and next button delegates.
            /// </summary>
            public void ClearButtonDelegates()
            {
                // Setting the events to null drops every subscriber, including ones added outside
                // this adapter.
                QuickGraphMoreClick = null;
                QuickGraphNextClick = null;
                QuickGraphPreviousClick = null;
            }

            /// <summary>
            /// Enables the buttons for interaction.
            /// </summary>
            public void EnableButtons()
            {
                // Next stays disabled while the shown window already reaches the present.
                if (!nextShouldStayDisabled)
                {
                    Next.Enabled = true;
                    Next.Alpha = 1;
                }
                Previous.Enabled = true;
                Previous.Alpha = 1;
            }

            /// <summary>
            /// If the next button should not be interactive this is checked.
            /// </summary>
            public bool nextShouldStayDisabled;

            /// <summary>
            /// Disables the buttons from interaction.
            /// </summary>
            public void DisableButtons()
            {
                Next.Enabled = false;
                Next.Alpha = 0.4f;
                Previous.Enabled = false;
                Previous.Alpha = 0.4f;
            }

            /// <summary>
            /// The starting time span of the widget.
            /// </summary>
            public DateTime StartTimeSpan;

            /// <summary>
            /// The ending time span of the widget.
            /// </summary>
            public DateTime EndTimeSpan;

            /// <summary>
            /// Whether the widget is hidden or not.
            /// </summary>
            private bool isHidden;

            /// <summary>
            /// The backup height of the widget used for when the widget has been hidden, to restore the height.
            /// </summary>
            private int backupHeight;

            /// <summary>
            /// Shows this holder.
            /// </summary>
            public void Show()
            {
                ClearSeries();

                // The height is restored only if this holder was hidden, so a visible card keeps
                // its own size.
                if (isHidden)
                {
                    base.ItemView.LayoutParameters.Height = backupHeight;
                    base.ItemView.RequestLayout();
                }

                LayoutContent.Visibility = ViewStates.Visible;
                Header.Visibility = ViewStates.Visible;
                base.ItemView.Visibility = ViewStates.Visible;

                isHidden = false;
            }

            /// <summary>
            /// Hides this holder.
            /// </summary>
            public void Hide()
            {
                ClearSeries();

                // The current height is saved before it is set to 0, so Show can restore it on a
                // later bind of the same holder. A holder already hidden keeps the height it saved.
                if (!isHidden)
                {
                    backupHeight = base.ItemView.LayoutParameters.Height;
                }

                base.ItemView.LayoutParameters.Height = 0;
                base.ItemView.RequestLayout();
                LayoutContent.Visibility = ViewStates.Gone;
                Header.Visibility = ViewStates.Gone;
                base.ItemView.Visibility = ViewStates.Gone;
                isHidden = true;
            }

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+GeneralQuickGraphViewHolder"/> class.
            /// </summary>
            /// <param name="act">Act.</param>
            /// <param name="layoutManager">Layout manager.</param>
            /// <param name="view">View.</param>
            public GeneralQuickGraphViewHolder(Activity act, RecyclerView.LayoutManager layoutManager, View view) : base(view)
            {
                this.layoutManager = layoutManager;
                m_view = view;
                activity = act;

                LayoutContent = view.FindViewById<RelativeLayout>(Resource.Id.content_relative_layout);
                Header = view.FindViewById<TextView>(Resource.Id.widget_header);
                loadingLayout = view.FindViewById<LinearLayout>(Resource.Id.quickgraph_loading);
                GraphTitle = view.FindViewById<TextView>(Resource.Id.widget_title);
                ButtonMore = view.FindViewById<ImageButton>(Resource.Id.widget_button_more);
                Previous = view.FindViewById<TextView>(Resource.Id.button_previous);
                Next = view.FindViewById<TextView>(Resource.Id.button_next);

                ButtonMore.Click += (s, e) =>
                {
                    OnQuickGraphMoreClick(this.AdapterPosition);
                };

                Previous.Click += (s, e) =>
                {
                    OnQuickGraphPreviousClick(this.AdapterPosition);
                };

                Next.Click += (s, e) =>
                {
                    OnQuickGraphNextClick(this.AdapterPosition);
                };

                // The quick graph holder requires a StaggeredGridLayoutManager, otherwise the cast
                // gives null and this line throws.
                var spanCount = (layoutManager as StaggeredGridLayoutManager).SpanCount;
                // The content height is screen width per span at a 4:3 ratio. For example, 1080 px
                // with 2 spans gives 1080 / 2 / 1.333 = 405 px.
                LayoutContent.LayoutParameters.Height = (int)(m_view.Context.Resources.DisplayMetrics.WidthPixels / spanCount / ((float)4 / (float)3));
                LayoutContent.RequestLayout();

                LowerValue = null;
                UpperValue = null;
            }

            /// <summary>
            /// Shows the loading layout over the widget.
            /// </summary>
            public void showLoading()
            {
                loadingLayout.Visibility = ViewStates.Visible;
                loadingLayout.BringToFront();
            }

            /// <summary>
            /// Hides the loading layout.
            /// </summary>
            public void hideLoading()
            {
                loadingLayout.Visibility = ViewStates.Gone;
            }

            /// <summary>
            /// Removes the graph from this widget.
            /// </summary>
            public void RemoveGraph()
            {
                LayoutContent.RemoveAllViews();
                Chart = null;
            }

            /// <summary>
            /// Clears any series in the chart.
            /// </summary>
            public void ClearSeries()
            {
                if (Chart != null)
                {
                    Chart.Series.Clear();
                }
            }
        }

        /// <summary>
        /// Coming soon view holder.
        /// </summary>
        private class ComingSoonViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The message of this widget.
            /// </summary>
            public TextView Message;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+ComingSoonViewHolder"/> class.
            /// </summary>
            /// <param name="view">View.</param>
            public ComingSoonViewHolder(View view) : base(view)
            {
                Message = view.FindViewById<TextView>(Resource.Id.message);
            }
        }

        /// <summary>
        /// Real view general view holder.
        /// </summary>
        public class RealViewGeneralViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The view of this holder.
            /// </summary>
            public View View;

            /// <summary>
            /// The web view of the holder.
            /// </summary>
            public WebView WebView;

            /// <summary>
            /// The title of this holder.
            /// </summary>
            public TextView Title;

            /// <summary>
            /// The touch handler of the web view, kept so the next bind can remove it.
            /// </summary>
            public EventHandler<View.TouchEventArgs> TouchHandler;

            /// <summary>
            /// The loading layout of this holder.
            /// </summary>
            public LinearLayout LoadingLayout;

            /// <summary>
            /// The loading progress of this holder.
            /// </summary>
            public ProgressBar LoadingProgress;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+RealViewGeneralViewHolder"/> class.
            /// </summary>
            /// <param name="view">View.</param>
            /// <param name="listener">Event handler for when the web view is clicked.</param>
            public RealViewGeneralViewHolder(View view, Action<int> listener) : base(view)
            {
                View = view;
                Title = view.FindViewById<TextView>(Resource.Id.widget_header);
                WebView = view.FindViewById<WebView>(Resource.Id.RealViewWebView);
                LoadingLayout = view.FindViewById<LinearLayout>(Resource.Id.content_loading);
                LoadingProgress = view.FindViewById<ProgressBar>(Resource.Id.content_loading_spinner);
            }
        }

        /// <summary>
        /// Dahua fixed camera view holder.
        /// </summary>
        public class DahuaFixedCameraViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The view of this holder.
            /// </summary>
            public View View;

            /// <summary>
            /// The web view of the holder.
            /// </summary>
            public WebView WebView;

            /// <summary>
            /// The title of this holder.
            /// </summary>
            public TextView Title;

            /// <summary>
            /// The touch handler of the web view, kept so the next bind can remove it.
            /// </summary>
            public EventHandler<View.TouchEventArgs> TouchHandler;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+DahuaFixedCameraViewHolder"/> class.
            /// </summary>
            /// <param name="view">View.</param>
            /// <param name="listener">Event handler for when the web view is clicked.</param>
            public DahuaFixedCameraViewHolder(View view, Action<int> listener) : base(view)
            {
                View = view;
                WebView = view.FindViewById<WebView>(Resource.Id.RealViewWebView);
                Title = view.FindViewById<TextView>(Resource.Id.widget_header);
            }
        }

        /// <summary>
        /// Camera view holder.
        /// </summary>
        public class CameraViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Whether the camera has started or not.
            /// </summary>
            public bool HasStarted;

            /// <summary>
            /// The image of this holder.
            /// </summary>
            public ImageView Image;

            /// <summary>
            /// The loading layout of this holder.
            /// </summary>
            public LinearLayout LoadingLayout;

            /// <summary>
            /// The loading progress of this holder.
            /// </summary>
            public ProgressBar LoadingProgress;

            /// <summary>
            /// The title of this holder.
            /// </summary>
            public TextView Title;

            /// <summary>
            /// The view of this holder.
            /// </summary>
            public View View;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+CameraViewHolder"/> class.
            /// </summary>
            /// <param name="view">View.</param>
            /// <param name="listener">Event handler for when the image is clicked.</param>
            public CameraViewHolder(View view, Action<int> listener) : base(view)
            {
                View = view;
                Title = view.FindViewById<TextView>(Resource.Id.widget_header);
                Image = view.FindViewById<ImageView>(Resource.Id.site_widget_camera_image);
                LoadingLayout = view.FindViewById<LinearLayout>(Resource.Id.content_loading);
                LoadingProgress = view.FindViewById<ProgressBar>(Resource.Id.content_loading_spinner);

                LinearLayout layout = view.FindViewById<LinearLayout>(Resource.Id.camera_layout);
                layout.Click += (s, e) =>
                {
                    // AdapterPosition is read at click time, so the event reports the item's
                    // current position.
                    listener(AdapterPosition);
                };

                HasStarted = false;
            }

        }

        /// <summary>
        /// Empty view holder.
        /// </summary>
        private class EmptyViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+EmptyViewHolder"/> class.
            /// </summary>
            /// <param name="view">View.</param>
            public EmptyViewHolder(View view) : base(view)
            {
            }
        }



        /// <summary>
        /// General View Holder for any widget gets inflated with the expanding recyclerview view.
        /// </summary>
        private class ViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The view of this holder.
            /// </summary>
            public View View;

            /// <summary>
            /// The header of the site.
            /// </summary>
            public TextView Header;

            /// <summary>
            /// The recycler view of this holder.
            /// </summary>
            public AutofitRecyclerView RecyclerView;

            /// <summary>
            /// The adapter of this holder.
            /// </summary>
            public RecyclerView.Adapter Adapter;

            /// <summary>
            /// Initializes a new instance of <see cref="T:LANVINOR.Mobile.Droid.Helpers.Adapters.SiteWidgetAdapter+ViewHolder"/> class.
            /// </summary>
            /// <param name="context">The activity that has the recycler view and the widgets.</param>
            /// <param name="view">View.</param>
            /// <param name="adapter">The adapter to use for the vertical/horizontal recyclerview.</param>
            public ViewHolder(Activity context, View view, RecyclerView.Adapter adapter) : base(view)
            {
                View = view;
                Header = view.FindViewById<TextView>(Resource.Id.widget_header);
                RecyclerView = view.FindViewById<AutofitRecyclerView>(Resource.Id.recyclerViewItems);
                RecyclerView.VerticalScrollBarEnabled = false;
                RecyclerView.HorizontalScrollBarEnabled = false;

                RecyclerView.SetLayoutManager(new LinearLayoutManager(context));
                Adapter = adapter;
                RecyclerView.SetAdapter(Adapter);
            }
        }
    }
}
