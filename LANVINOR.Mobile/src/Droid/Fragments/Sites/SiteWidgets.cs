/*
 * Shows one site page as a scrolling list of widgets and keeps the list's live values fresh while
 * the page is on screen. LoadWidgets first fetches, on a background task, the page, its widgets
 * and the point, transformed-value and quick-graph data from the backend. It then hands the
 * widgets to the adapter and starts a 3-second timer. Each tick re-downloads points, and
 * transformed values if the page has any, then re-binds the live rows on the UI thread; dragging
 * the list pauses these refreshes. Camera and real-view rows raise click events that open
 * full-screen activities built from the widget's URLs, and the lifecycle overrides stop or restart
 * the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using Java.Net;
using System.Timers;
using System.Threading.Tasks;
using System.Net;
using LANVINOR.Backend.Objects.WebTransformedValues;
using Android.Support.V4.View;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    /// <summary>
    /// This fragment is responsible for the list of widgets in a single page
    /// </summary>
    public class SiteWidgets : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Root view inflated in OnCreateView; the loading overlay is shown and dismissed on it.
        /// </summary>
        View m_view;
        AutofitRecyclerView m_recyclerView;
        /// <summary>
        /// Adapter built in OnCreateView; its Items list is indexed by the adapter positions passed
        /// to the click handlers and walked on each refresh tick.
        /// </summary>
        SiteWidgetAdapter m_adapter;
        /// <summary>
        /// The public data dictionaries below are replaced wholesale by the backend calls' out
        /// parameters, both in LoadWidgets and on every timer tick, rather than being edited in
        /// place.
        /// </summary>
        public ConcurrentDictionary<int, WebPointSettings> webPointSettings;
        public ConcurrentDictionary<int, WebPoint> webPoints;
        /// <summary>
        /// Decided once per successful load; when false, ticks skip the transformed-value download
        /// and reset that dictionary to empty.
        /// </summary>
        public bool hasWebTransformedValues;
        public ConcurrentDictionary<int, WebTransformedValueSettings> webTransformedValueSettings;
        public ConcurrentDictionary<int, WebTransformedValue> webTransformedValues;
        public ConcurrentDictionary<int, WebQuickGraphSettings> webQuickGraphSettings;
        public WebPage Page;
        /// <summary>
        /// Gate read by each timer tick. LoadWidgets clears it while loading, its continuation sets
        /// it again, and UpdateScrollListener toggles it while the user drags.
        /// </summary>
        public bool ShouldUpdate;
        /// <summary>
        /// Runs on a thread-pool thread; it is created, restarted and nulled only on the UI thread,
        /// and a null value means polling is off.
        /// </summary>
        private System.Timers.Timer updateTimer;
        /// <summary>
        /// Set once a snapshot activity has been opened; from then on every OnResume re-binds the
        /// camera rows so their images reload.
        /// </summary>
        private bool hasReturned;
        /// <summary>
        /// Menu kept from OnCreateOptionsMenu so background callbacks can show or hide the
        /// update-failed and site-offline items.
        /// </summary>
        private IMenu menu;
        /// <summary>
        /// Consecutive failed refresh ticks; a successful tick resets it to zero.
        /// </summary>
        private int errorCount;
        /// <summary>
        /// Time of the last successful load or refresh. It keeps DateTime.MinValue until the first
        /// load succeeds, which OnOptionsItemSelected treats specially.
        /// </summary>
        private DateTime lastUpdate;

        /// <summary>
        /// Disposes the timer, not just stops it, so a paused fragment holds no timer, and OnResume
        /// builds a fresh one.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (updateTimer != null)
            {
                // Unhooking before disposal stops a late Elapsed from reaching this fragment; a
                // tick already running sees the null field and does not restart.
                updateTimer.Elapsed -= UpdateTimer_Elapsed;
                updateTimer.Stop();
                updateTimer.Dispose();
                updateTimer = null;
            }
        }

        /// <summary>
        /// After a pause the field is null, so the else branch normally runs. On the first resume
        /// LoadWidgets may still be loading; ticks then do nothing because ShouldUpdate is false,
        /// and the load's continuation replaces this timer.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (updateTimer != null)
            {
                updateTimer.Start();
            }
            else
            {
                updateTimer = new System.Timers.Timer();
                updateTimer.Interval = 3000; //3 second tick
                updateTimer.Elapsed += UpdateTimer_Elapsed;
                updateTimer.Start();
            }

            // Refreshes camera snapshots after returning from UbiquitiCameraActivity, since the
            // image shown before leaving may be stale.
            if(hasReturned)
            {
                UpdateUbiquitiCameras();
            }
        }

        /// <summary>
        /// These three strings are all OnCreateView and LoadWidgets need to rebuild the page after
        /// the fragment is recreated.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("category", Page.Category);
            outState.PutString("identifier", Page.Identifier);
            outState.PutString("name", Page.Name);
        }

        /// <summary>
        /// Without HasOptionsMenu, OnCreateOptionsMenu is not called and the menu field stays null.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        /// <summary>
        /// When there is no saved state, Page must already have been assigned by whoever created
        /// the fragment, because its Name is read here and its Category and Identifier are read by
        /// LoadWidgets.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.recyclerview_layout, container, false);
            m_recyclerView = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.recyclerview);
            m_recyclerView.HasFixedSize = true;
            m_recyclerView.VerticalScrollBarEnabled = false;
            m_recyclerView.HorizontalScrollBarEnabled = false;
            m_recyclerView.SetBackgroundColor(Color.Rgb(250,250,250));

            // The fragment subscribes to the adapter's four camera and real-view click events,
            // each carrying the clicked adapter position.
            m_adapter = new SiteWidgetAdapter(Activity, this, m_recyclerView.GetLayoutManager());
            m_adapter.UbiquitiCameraClick += UbiquitiCameraClicked;
            m_adapter.RealViewGeneralClick += RealViewGeneralClick;
            m_adapter.DahuaFixedCameraClick += DahuaFixedCameraClick;
            m_adapter.DahuaPTZCameraClick += DahuaPTZCameraClick;
            m_recyclerView.SetAdapter(m_adapter);
            m_recyclerView.NestedScrollingEnabled = false;
            // Lets scrolling pause and resume the refresh ticks through ShouldUpdate.
            UpdateScrollListener updateScrollListener = new UpdateScrollListener(this);
            m_recyclerView.AddOnScrollListener(updateScrollListener);
            
            ((SimpleItemAnimator)m_recyclerView.GetItemAnimator()).SupportsChangeAnimations = false;

            if (savedInstanceState != null)
            {
                string name = savedInstanceState.GetString("name");
                // The title is page name then site name, for example "Barn - North Farm".
                Activity.Title = name + " - " + (Activity as SiteActivity).SiteName;
                // Stands in for the page until LoadWidgets has loaded it, so a save meanwhile keeps
                // the same values.
                Page = new WebPage { Category = savedInstanceState.GetString("category"), Identifier = savedInstanceState.GetString("identifier"), Name = name };
            }
            else
            {
                Activity.Title = Page.Name + " - " + (Activity as SiteActivity).SiteName;
            }

            LoadWidgets(savedInstanceState);

            return m_view;
        }

        /// <summary>
        /// The int argument is the adapter position. The type check guards against an Items entry
        /// that is a different widget.
        /// </summary>
        private void DahuaPTZCameraClick(object sender, int e)
        {
            Widget widget = m_adapter.Items[e];
            if (widget.Type == LANVINOR.Backend.enWidgetType.CamerasDahuaPTZCamera)
            {
                var dahuaPTZWidget = widget as LANVINOR.Backend.Objects.Widgets.CamerasDahuaPTZCameraWidget;

                var intent = new Intent(Activity, typeof(DahuaFixedCameraActivity));
                intent.PutExtra("dahuaURL", dahuaPTZWidget.MJPEGVideoSource);
                // The float cast keeps the division from being an integer division. A 1920 by 1080
                // stream gives about 1.78, where integer division would give 1.
                intent.PutExtra("aspectRatio", (float)dahuaPTZWidget.FullMJPEGVideoWidth / dahuaPTZWidget.FullMJPEGVideoHeight);
                intent.PutExtra("title", dahuaPTZWidget.Title);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Same flow as the PTZ handler, and it opens the same DahuaFixedCameraActivity with the
        /// same three extras.
        /// </summary>
        private void DahuaFixedCameraClick(object sender, int e)
        {
            Widget widget = m_adapter.Items[e];
            if (widget.Type == LANVINOR.Backend.enWidgetType.CamerasDahuaFixedCamera)
            {
                var dahuaWidget = widget as LANVINOR.Backend.Objects.Widgets.CamerasDahuaFixedCameraWidget;

                var intent = new Intent(Activity, typeof(DahuaFixedCameraActivity));
                intent.PutExtra("dahuaURL", dahuaWidget.MJPEGVideoSource);
                intent.PutExtra("aspectRatio", (float)dahuaWidget.FullMJPEGVideoWidth / dahuaWidget.FullMJPEGVideoHeight);
                intent.PutExtra("title", dahuaWidget.Title);
                StartActivity(intent);
            }
        }

        private void RealViewGeneralClick(object sender, int e)
        {
            Widget widget = m_adapter.Items[e];
            if (widget.Type == LANVINOR.Backend.enWidgetType.GeneralRealView)
            {
                var realWidget = widget as LANVINOR.Backend.Objects.Widgets.GeneralRealViewWidget;
                // The site ID comes from the hosting SiteActivity, which every handler here casts
                // Activity to.
                string realViewURL = realWidget.BuildWebViewURL((Activity as SiteActivity).SiteID);

                var intent = new Intent(Activity, typeof(RealViewGeneralActivity));
                intent.PutExtra("title", widget.Title);
                intent.PutExtra("realViewURL", realViewURL);
                // Width and height are passed as they are so the opened activity can size the web
                // view.
                intent.PutExtra("realViewWidth", realWidget.Width);
                intent.PutExtra("realViewHeight", realWidget.Height);
                StartActivity(intent);
            }
        }

        private void UbiquitiCameraClicked(object sender, int e)
        {
            Widget widget = m_adapter.Items[e];
            if (widget.Type == LANVINOR.Backend.enWidgetType.DairyFarmUbiquitiCamera)
            {
                var w = widget as DairyFarmUbiquitiCameraWidget;
                // Takes the longer screen side as the snapshot size so the image fills the screen
                // in either orientation; a 1080 by 2340 display asks for 2340.
                int maxSize = Resources.DisplayMetrics.WidthPixels > Resources.DisplayMetrics.HeightPixels ? Resources.DisplayMetrics.WidthPixels : Resources.DisplayMetrics.HeightPixels;
                var URL = w.BuildSnapshotURL((Activity as SiteActivity).SiteID, maxSize);
                var intent = new Intent(Activity, typeof(UbiquitiCameraActivity));
                intent.PutExtra("imageURL", URL);
                StartActivity(intent);

                // Marks that a snapshot was viewed, so OnResume refreshes the camera rows when the
                // user comes back.
                hasReturned = true;
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Clearing first keeps the items from appearing twice if the host or this fragment has
            // already added them.
            menu.Clear();
            inflater.Inflate(Resource.Menu.fragment_menu, menu);
            this.menu = menu;
        }

        /// <summary>
        /// Both menu items are hidden until a refresh fails repeatedly or the site reports offline;
        /// tapping either only explains its state in a dialog.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_list_update)
            {

                    AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                    DateTime current = DateTime.Now;
                    int inSeconds = 0;
                    // Before any successful load, lastUpdate is DateTime.MinValue and the year gap
                    // is far above 2. The elapsed time is shown as 0 seconds rather than a huge
                    // value that could overflow the int cast.
                    if (current.Year - lastUpdate.Year >= 2)
                        inSeconds = 0;
                    else
                        inSeconds = (int)(current - lastUpdate).TotalSeconds;
                    alert.SetTitle("Unable to Update Points");
                    alert.SetMessage("We are currently unable to retrieve the most updated data points.\n\nLast Updated: " + FormatLastUpdateTimeStamp(inSeconds));
                    alert.SetPositiveButton("Ok", (s, arg) =>
                    {
                        return;
                    });
                    alert.Create().Show();

                return true;
            }
            if (item.ItemId == Resource.Id.action_site_connection_down)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                alert.SetTitle("Site Offline");
                alert.SetMessage("The Site is currently Offline. Any changes made will be sent when the site is back Online");
                alert.SetPositiveButton("Ok", (s, arg) =>
                {
                    return;
                });
                alert.Create().Show();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Downloads all Web data for the page
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state that holds the page category and identifier.</param>
        private void LoadWidgets(Bundle savedInstanceState)
        {
            // Filled through the GetWebPage out parameter on the background task and read by the
            // continuation once that task ends.
            List<Widget> widgets = new List<Widget>();
            webPointSettings = new ConcurrentDictionary<int, WebPointSettings>();
            webPoints = new ConcurrentDictionary<int, WebPoint>();
            webTransformedValueSettings = new ConcurrentDictionary<int, WebTransformedValueSettings>();
            webTransformedValues = new ConcurrentDictionary<int, WebTransformedValue>();
            webQuickGraphSettings = new ConcurrentDictionary<int, WebQuickGraphSettings>();
            // The loading overlay stays up until the continuation runs, whether the load succeeds
            // or fails.
            HelperMethods.ShowLoading(m_view);
            // Stops refreshes, and the timer is discarded, so no tick downloads points for a page
            // whose data is still being replaced.
            ShouldUpdate = false;
            if (updateTimer != null)
            {
                updateTimer.Elapsed -= UpdateTimer_Elapsed;
                updateTimer.Stop();
                updateTimer.Dispose();
                updateTimer = null;
            }

            // All backend calls run in this order on a background task. The first result that is
            // not Success is returned as it is, and the later calls are skipped.
            Task.Factory.StartNew(() =>
            {
                int siteID = (Activity as SiteActivity).SiteID;

                string category;
                string identifier;
                // With saved state, the keys come from the bundle; otherwise they come from the
                // Page set before the view was created.
                if (savedInstanceState != null)
                {
                    category = savedInstanceState.GetString("category");
                    identifier = savedInstanceState.GetString("identifier");
                }
                else
                {
                    category = Page.Category;
                    identifier = Page.Identifier;
                }

                // This also fills the local widget list that the continuation reads; Page is
                // replaced only once the page has loaded, so it is never null meanwhile.
                var resultSiteWidgets = SharedBackend.Instance.GetWebPage(siteID, category, identifier, out WebPage page, out widgets);

                if (resultSiteWidgets != enResult.Success)
                    return resultSiteWidgets;
                Page = page;

                var resultPointSettings = SharedBackend.Instance.GetWebPointSettings(siteID, out webPointSettings);

                if (resultPointSettings != enResult.Success)
                    return resultPointSettings;

                var resultWebPoints = SharedBackend.Instance.GetWebPoints(siteID, category, identifier, false, out webPoints);

                if (resultWebPoints != enResult.Success)
                    return resultWebPoints;

                var resultWebTransformedValues = SharedBackend.Instance.GetWebTransformedValues(siteID, category, identifier, false, out webTransformedValues);

                if (resultWebTransformedValues != enResult.Success)
                    return resultWebTransformedValues;

                var resultWebTransformedValueSettings = SharedBackend.Instance.GetWebTransformedValueSettings(siteID, out webTransformedValueSettings);

                if (resultWebTransformedValueSettings != enResult.Success)
                    return resultWebTransformedValueSettings;

                // This call fills a plain Dictionary, which is copied into a ConcurrentDictionary
                // only when it succeeds.
                var resultWebQuickGraphSettings = Controller.GetWebQuickGraphSettings(siteID, out Dictionary<int, WebQuickGraphSettings> settings);

                if (resultWebQuickGraphSettings != enResult.Success)
                    return resultWebQuickGraphSettings;
                else
                    webQuickGraphSettings = new ConcurrentDictionary<int, WebQuickGraphSettings>(settings);

                SiteConnectionStatus siteConnectionStatus = null;
                // Its result is not checked; only a non-null status changes the menu, and it never
                // makes the load fail.
                var resultSiteConnectionStatus = Controller.GetSiteConnectionStatus(siteID, out siteConnectionStatus);
                // Menu items may only be touched on the UI thread, so the offline indicator is set
                // there. Status false shows it and true hides it.
                Activity.RunOnUiThread(() =>
                {
                    if (siteConnectionStatus != null)
                    {
                        if (!siteConnectionStatus.Status)
                            menu.FindItem(Resource.Id.action_site_connection_down).SetVisible(true);
                        else
                            menu.FindItem(Resource.Id.action_site_connection_down).SetVisible(false);
                    }
                });

                // Any failure has already returned above, so at this point every result equals
                // Success and the first branch returns Success.
                if (resultSiteWidgets == enResult.Success && resultPointSettings == enResult.Success && resultWebPoints == enResult.Success && resultWebTransformedValues == enResult.Success && resultWebTransformedValueSettings == enResult.Success && resultWebQuickGraphSettings == enResult.Success)
                    return enResult.Success;
                else if (resultSiteWidgets != enResult.Success)
                    return resultSiteWidgets;
                else if (resultPointSettings != enResult.Success)
                    return resultPointSettings;
                else if (resultWebPoints != enResult.Success)
                    return resultWebPoints;
                else if (resultWebTransformedValues != enResult.Success)
                    return resultWebTransformedValues;
                else if (resultWebTransformedValueSettings != enResult.Success)
                    return resultWebTransformedValueSettings;
                else
                    return resultWebQuickGraphSettings;
            })
            .ContinueWith((task) =>
            {
                // The continuation runs whether the task succeeded or returned an error code;
                // either way the overlay is dismissed on the UI thread.
                Activity.RunOnUiThread(() =>
                {
                    HelperMethods.DismissLoading(m_view);
                    if (task.Result == enResult.Success)
                    {
                        SiteWidgetAdapter adapter = m_recyclerView.GetAdapter() as SiteWidgetAdapter;
                        adapter.Page = Page;
                        // An empty list, or one holding just a null, becomes a single null item in
                        // a linear layout. Null items are skipped by the refresh loop and by
                        // UpdateUbiquitiCameras.
                        if (widgets.Count == 0 || (widgets[0] == null && widgets.Count == 1))
                        {
                            Console.WriteLine("No supported widgets on this page");
                            widgets.Clear();
                            widgets.Add(null);
                            m_recyclerView.SetLayoutManager(new LinearLayoutManager(m_view.Context)); //RecyclerView does not support animating a layout manager change. Set animations to false or you'll get a crash
                        }
                        
                        // Records whether this page has transformed values so that timer ticks
                        // download them only when there are some.
                        if (webTransformedValues.IsEmpty || webTransformedValues.Keys.Count == 0)
                            hasWebTransformedValues = false;
                        else
                            hasWebTransformedValues = true;

                        adapter.SetItems(widgets);
                        m_recyclerView.GetAdapter().NotifyDataSetChanged();

                        // Any timer OnResume created during the load is disposed, and one fresh
                        // timer with refreshes enabled replaces it.
                        if (updateTimer != null)
                        {
                            updateTimer.Elapsed -= UpdateTimer_Elapsed;
                            updateTimer.Stop();
                            updateTimer.Dispose();
                            updateTimer = null;
                        }
                        updateTimer = new System.Timers.Timer();
                        updateTimer.Interval = 3000; //3 second tick
                        updateTimer.Elapsed += UpdateTimer_Elapsed;
                        ShouldUpdate = true;
                        updateTimer.Start();
                        lastUpdate = DateTime.Now;
                    }
                    else
                    {
                        // The error code is turned into a dialog by a helper, which can return
                        // null; in that case nothing is shown and the timer stays off.
                        AlertDialog dialog = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                        if (dialog != null)
                            dialog.Show();
                    }
                });
            });
        }

        /// <summary>
        /// Blocks the calling thread for the whole download, so it must not be called on the UI
        /// thread. Only the view changes are posted to the UI thread.
        /// </summary>
        public void DownloadImage(string url, SiteWidgetAdapter.CameraViewHolder holder, int position)
        {
            try
            {
                WebClient client = new WebClient();
                var imageByte = client.DownloadData(url);

                // DecodeByteArray yields null when the bytes are not a decodable image, and then
                // the placeholder image is shown.
                Bitmap bmp = BitmapFactory.DecodeByteArray(imageByte, 0, imageByte.Length);
                Activity.RunOnUiThread(() =>
                {
                    // A holder rebound to another item meanwhile is left to that item's download.
                    if (holder.AdapterPosition != position)
                        return;
                    if (bmp != null)
                    {
                        //scale the image up to the width of the view
                        int current = holder.View.MeasuredWidth;
                        if (bmp.Width < current)
                        {
                            // Keeps the aspect ratio while matching the view width. A 640 by 480
                            // image in a 1080-wide view gives ratio 1.333 and height 810, so it
                            // becomes 1080 by 810. Images already as wide as the view are left
                            // unscaled.
                            int height = (int)(current / ((float)bmp.Width / bmp.Height));
                            bmp = Bitmap.CreateScaledBitmap(bmp, current, height, true);
                        }

                        holder.Image.SetImageBitmap(bmp);
                        holder.Image.RequestLayout();
                    }
                    else
                    {
                        holder.Image.SetImageResource(Resource.Drawable.camera_no_image);
                    }
                    // The loading indicator is hidden on both the image and the placeholder paths.
                    holder.LoadingLayout.Visibility = ViewStates.Gone;
                    holder.LoadingProgress.Visibility = ViewStates.Gone;
                });
            }
            catch(System.Exception e)
            {
                // A failed download or decode also ends with the placeholder, unless the holder
                // has moved to another position in the meantime.
                Console.WriteLine(e.Message);
                Activity.RunOnUiThread(() =>
                {
                    if (holder.AdapterPosition != position)
                        return;
                    holder.Image.SetImageResource(Resource.Drawable.camera_no_image);
                    holder.LoadingLayout.Visibility = ViewStates.Gone;
                    holder.LoadingProgress.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Callable from any thread, since the loop runs on the UI thread. It re-binds only
        /// Ubiquiti camera rows, so the adapter reloads their snapshots.
        /// </summary>
        public void UpdateUbiquitiCameras()
        {
            Console.WriteLine("Updating the Ubiquiti Cameras");
            Activity.RunOnUiThread(() =>
            {
                for (int i = 0; i < m_adapter.Items.Count; i++)
                {
                    if (m_adapter.Items[i] != null && m_adapter.Items[i].Type == LANVINOR.Backend.enWidgetType.DairyFarmUbiquitiCamera)
                        m_adapter.NotifyItemChanged(i);
                }
            });
        }

        /// <summary>
        /// Raised on a thread-pool thread. The timer is stopped first so a slow download never
        /// overlaps the next tick, and the finally block restarts it.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (updateTimer != null)
                updateTimer.Stop();
            try
            {
                if (ShouldUpdate)
                {
                    Console.WriteLine("*************UPDATING RECYCLERVIEW ITEMS*************");
                    // The download runs here, off the UI thread, and replaces webPoints before the
                    // rows are re-bound below.
                    var resultWebPoints = SharedBackend.Instance.GetWebPoints((Activity as SiteActivity).SiteID, Page.Category, Page.Identifier, false, out webPoints);
                    var resultWebTransformedValue = enResult.Success;

                    if (hasWebTransformedValues)
                    {
                        resultWebTransformedValue = SharedBackend.Instance.GetWebTransformedValues((Activity as SiteActivity).SiteID, Page.Category, Page.Identifier, false, out webTransformedValues);
                        Console.WriteLine("Updating Web Transformed Values");
                    }
                    else
                    {
                        webTransformedValues = new ConcurrentDictionary<int, WebTransformedValue>();
                        Console.WriteLine("NOT Updating Web Transformed Values");

                    }

                    SiteConnectionStatus siteConnectionStatus = null;
                    var resultSiteConnectionStatus = Controller.GetSiteConnectionStatus((Activity as SiteActivity).SiteID, out siteConnectionStatus);

                    // The site connection result is not part of this test; only points and
                    // transformed values decide whether the tick counts as a success.
                    if (resultWebPoints == enResult.Success && resultWebTransformedValue == enResult.Success)
                    {
                        errorCount = 0;
                        Activity.RunOnUiThread(() =>
                        {
                            // A success hides the update-failed item again, even if earlier
                            // failures showed it.
                            menu.FindItem(Resource.Id.action_list_update).SetVisible(false);
                            if (siteConnectionStatus != null)
                            {
                                if (!siteConnectionStatus.Status)
                                    menu.FindItem(Resource.Id.action_site_connection_down).SetVisible(true);
                                else
                                    menu.FindItem(Resource.Id.action_site_connection_down).SetVisible(false);
                            }
                            for (int i = 0; i < m_adapter.Items.Count; i++)
                            {
                                // Camera, real-view and quick-graph rows are left alone on each
                                // tick. The three list types are updated through
                                // UpdateSettingsListHorizontal, and every other non-null row is
                                // re-bound.
                                if (m_adapter.Items[i] != null && m_adapter.Items[i].Type != LANVINOR.Backend.enWidgetType.DairyFarmUbiquitiCamera && m_adapter.Items[i].Type != LANVINOR.Backend.enWidgetType.CamerasDahuaFixedCamera &&
                                m_adapter.Items[i].Type != LANVINOR.Backend.enWidgetType.GeneralRealView && m_adapter.Items[i].Type != LANVINOR.Backend.enWidgetType.CamerasDahuaPTZCamera && m_adapter.Items[i].Type != LANVINOR.Backend.enWidgetType.GeneralQuickGraph)
                                {
                                    if (m_adapter.Items[i].Type == LANVINOR.Backend.enWidgetType.GeneralSettingsList || m_adapter.Items[i].Type == LANVINOR.Backend.enWidgetType.GeneralConfigurationList || m_adapter.Items[i].Type == LANVINOR.Backend.enWidgetType.GeneralCustomList)
                                        m_adapter.UpdateSettingsListHorizontal(i);
                                    else
                                        m_adapter.NotifyItemChanged(i);
                                }
                            }
                            lastUpdate = DateTime.Now;
                        });
                    }
                    else
                    {
                        errorCount++;
                        // The update-failed item appears on the third failure in a row; later
                        // failures leave it shown until a tick succeeds.
                        if (errorCount == 3)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                menu.FindItem(Resource.Id.action_list_update).SetVisible(true);
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // OnPause or LoadWidgets may have disposed and nulled the timer while this tick
                // was running; the check and restart run on the UI thread, where those two change
                // it, and restarting only when it is still set keeps a paused fragment from polling
                // again.
                Activity?.RunOnUiThread(() =>
                {
                    if (updateTimer != null)
                        updateTimer.Start();
                    else
                        Console.WriteLine("Timer has been cleaned up while this Thread is still active. Do not restart Timer.");
                });
            }
        }

        /// <summary>
        /// Turns elapsed seconds into the dialog's text. For example 1 gives "1 second ago.", 75
        /// gives "1 min 15 secs ago.", 150 gives "~ 2 mins ago." and 3725 gives "~ 1 hr 2 mins
        /// ago.".
        /// </summary>
        private string FormatLastUpdateTimeStamp(int seconds)
        {
            int hours = seconds / 3600;
            int minutes = (seconds % 3600) / 60;
            int secs = (seconds % 3600) % 60;
            if (seconds < 60)
            {
                if (seconds == 1)
                    return seconds.ToString() + " second ago.";
                else
                    return seconds.ToString() + " seconds ago.";
            }
            else if (hours == 0)
            {
                // Within the hour, this branch is reached only when minutes is exactly 1, so
                // seconds are shown just for times from 60 to 119 seconds.
                if (minutes < 2)
                    return (minutes == 1 ? minutes.ToString() + " min " : minutes.ToString() + " mins ") + (secs == 1 ? secs.ToString() + " sec ago." : secs.ToString() + " secs ago.");
                else
                    return "~ " + (minutes == 1 ? minutes.ToString() + " min ago." : minutes.ToString() + " mins ago.");
            }
            // From an hour on, seconds are dropped and only hours and minutes are shown.
            return "~ " + (hours == 1 ? hours.ToString() + " hr " : hours.ToString() + " hrs ") + (minutes == 1 ? minutes.ToString() + " min ago." : minutes.ToString() + " mins ago.");
        }

        /// <summary>
        /// Pauses refreshes while the user drags the list and resumes them once it stops, so rows
        /// are not re-bound under the finger.
        /// </summary>
        public class UpdateScrollListener : RecyclerView.OnScrollListener
        {
            private SiteWidgets siteWidgets;

            public UpdateScrollListener(SiteWidgets widgets)
            {
                siteWidgets = widgets;
            }

            public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
                base.OnScrollStateChanged(recyclerView, newState);
                // Only the dragging and idle states change the flag; settling after a fling leaves
                // it as it was.
                if (newState == RecyclerView.ScrollStateDragging && siteWidgets.ShouldUpdate)
                {
                    siteWidgets.ShouldUpdate = false;
                }
                else if (newState == RecyclerView.ScrollStateIdle && !siteWidgets.ShouldUpdate)
                {
                    // Returning to idle turns refreshes on again, and the next timer tick re-binds
                    // the rows.
                    siteWidgets.ShouldUpdate = true;
                }
            }
        }
    }
}
