/*
 * Shows the home screen's cards in an autofitting recycler view and fills it from the shared
 * backend. The first load in OnCreateView and each swipe-to-refresh both fetch the items on a
 * background task. The continuation then scrapes the store listing to compare the published
 * version with the installed one, and finally switches to the UI thread to swap the adapter's
 * list. When the versions differ, a null entry is put at the head of the list for the update card,
 * and the main activity's home counter is set to 1; otherwise it is set to 0. Tapping a card opens
 * a detail activity, and the card's overflow menu can drop that card from the adapter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using LANVINOR.Mobile.DataTypes;

using LANVINOR.Backend;

using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Mobile.Droid.Activities;

using Android.Support.V4.App;

namespace LANVINOR.Mobile.Droid.Fragments.Home
{
    public class HomeMain : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Root view inflated in OnCreateView; the loading overlay helpers and every FindViewById
        /// call in this class go through it, so it must be set before LoadHomeCards runs.
        /// </summary>
        View m_view;

        AutofitRecyclerView m_recyclerView;
        SwipeRefreshLayout m_swipeRefresh;

        /// <summary>
        /// Same instance the recycler view holds; the click handlers index its EventItems with the
        /// position the adapter reports, and that list includes the update card at position 0 when
        /// present.
        /// </summary>
        HomeCardAdapter m_adapter;

        Thread m_refreshThread;

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (m_refreshThread != null)
            {
                m_refreshThread.Abort();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.frag_home_main, container, false);

            // Lets this fragment add items to the host activity's options menu.
            HasOptionsMenu = true;
            
            // Initialize the recyclerview
            m_recyclerView = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.cardsRecylerView);
            // The adapter starts with an empty list so the recycler view has something to bind
            // while the first load runs; LoadHomeCards later replaces its EventItems wholesale.
            m_adapter = new HomeCardAdapter(Activity, new List<HomeEventItem>());
            m_adapter.ItemClick += OnDoneClick;
            m_adapter.MoreClick += OnMoreClick;
            m_recyclerView.SetAdapter(m_adapter);

            // Starts the first fetch; it comes after the adapter is attached because the UI-thread
            // callback reads the adapter back from the recycler view.
            LoadHomeCards();

            m_view.FindViewById<ImageView>(Resource.Id.loginLogo).SetImageResource(Resource.Drawable.GreyLogo);

            // Initialize the swipe to refresh layout
            m_swipeRefresh = m_view.FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);
            m_swipeRefresh.SetColorSchemeResources(Resource.Color.material_blue_500, Resource.Color.material_blue_600, Resource.Color.material_blue_400);
            // Pulling down calls Refresh, which repeats the LoadHomeCards fetch but shows progress
            // through the swipe layout's spinner instead of the loading overlay.
            m_swipeRefresh.Refresh += Refresh;

            return m_view;
        }

        /// <summary>
        /// Fetches the home items and applies them once. The steps are: show the overlay, run the
        /// backend call on a pool task, run the version check in the continuation (still off the UI
        /// thread, so its network request does not block the UI), then use RunOnUiThread to update
        /// the list or report the error. The overlay is dismissed on both paths.
        /// </summary>
        private void LoadHomeCards()
        {
            HelperMethods.ShowLoading(m_view);

            // The empty list is only a placeholder: the out argument inside the task lambda
            // assigns this captured variable, so the continuation sees whatever list the backend
            // produced.
            List<HomeEventItem> loadedItems = new List<HomeEventItem>();

            // Run Code on new thread
            Task.Factory.StartNew(() =>
            {
                // load the home cards
                enResult result = SharedBackend.Instance.GetHomePageItems(out loadedItems);

                return result;
            }).ContinueWith(task =>
            {

                // The version check runs even when the load failed, and it updates the activity's
                // counter as a side effect either way.
                bool isUpToDate = IsLatestVersion();

                Activity.RunOnUiThread(() =>
                {
                    if (task.Result == enResult.Success)
                    {
                        // Create update card
                        if (!isUpToDate)
                        {
                            // Position 0 puts the update card first; every real item shifts one
                            // place, so click positions from the adapter still match indices into
                            // this same list.
                            loadedItems.Insert(0, null);
                        }

                        (m_recyclerView.GetAdapter() as HomeCardAdapter).EventItems = loadedItems;
                        // A full data-set change is signalled because the whole list object was
                        // replaced rather than edited in place.
                        m_recyclerView.GetAdapter().NotifyDataSetChanged();

                        HelperMethods.DismissLoading(m_view);
                    }
                    else
                    {
                        HelperMethods.DismissLoading(m_view);

                        // Create error dialog
                        Android.Support.V7.App.AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);

                        // When the helper returns null, no dialog appears and only the overlay
                        // goes away.
                        if (alert != null)
                        {
                            alert.Show();
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Returns false only when the store page was read and parsed and its version text differs
        /// from the installed VersionName. Every other outcome returns true, including a non-OK
        /// status, a thrown exception or a version text over 10 characters. Each path also sets the
        /// main activity's home counter (1 for the outdated case, 0 otherwise), so Activity must be
        /// a MainActivity.
        /// </summary>
        private bool IsLatestVersion()
        {
            try
            {
                string packageName = "nz.co.lanvinor.online";
                string queryString = "https://play.google.com/store/apps/details?id=" + packageName;

                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(queryString);
                HttpWebResponse response = (HttpWebResponse)httpWReq.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream resStream = response.GetResponseStream();
                    StreamReader sr = null;

                    if (response.CharacterSet == null)
                        sr = new StreamReader(resStream);
                    else
                        sr = new StreamReader(resStream, Encoding.GetEncoding(response.CharacterSet));

                    string raw = sr.ReadToEnd();
                    sr.Close();
                    resStream.Close();
                    response.Close();

                    // The version snippet is the text between the first "Current Version</div>"
                    // marker and the next "</span>" after it, trimmed; when no closing tag
                    // follows, closeTag is -1, Substring throws, and the catch below reports up to
                    // date.
                    string tag = "Current Version</div>";

                    int tagLen = raw.IndexOf(tag) + tag.Length;
                    int closeTag = raw.IndexOf("</span>", tagLen);

                    string output = raw.Substring(tagLen, closeTag - tagLen);
                    output = output.Trim();

                    string openDivTag = "htlgb\">";
                    // The snippet may still start with markup, so it is split on the attribute's
                    // closing text and the last piece is kept: for <div><span class="htlgb">2.1
                    // the pieces are <div><span class=" and 2.1, giving 2.1. Without that text,
                    // the whole snippet is the single piece.
                    string[] arrtemp = output.Split(new string[] { openDivTag }, StringSplitOptions.None);

                    string storeVersion = arrtemp[arrtemp.Length - 1];

                    // A value longer than 10 characters is not compared at all, and the app counts
                    // as current.
                    if (storeVersion.Length > 10)
                    {
                        ((MainActivity)Activity).UpdateHomeUnreadCounter(0);
                        return true;
                    }
                    else
                    {
                        // This is an exact string comparison with the installed versionName, so
                        // 2.1 against 2.1.0 counts as different and returns false.
                        if (storeVersion == Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName)
                        {
                            ((MainActivity)Activity).UpdateHomeUnreadCounter(0);
                            return true;
                        }
                        else
                        {
                            ((MainActivity)Activity).UpdateHomeUnreadCounter(1);
                            return false;
                        }
                    }

                }
                else
                {
                    ((MainActivity)Activity).UpdateHomeUnreadCounter(0);
                    return true;
                }
            }
            catch (Exception)
            {
                ((MainActivity)Activity).UpdateHomeUnreadCounter(0);
                return true;
            }



        }

        /// <summary>
        /// Swipe handler doing the same fetch, version check and list swap as LoadHomeCards;
        /// progress is shown by the Refreshing flag instead, which is cleared on both outcomes so
        /// the spinner stops.
        /// </summary>
        private void Refresh(object sender, EventArgs e)
        {
            List<HomeEventItem> loadedItems = new List<HomeEventItem>();
            
            m_swipeRefresh.Refreshing = true;

            // Run Code on new thread
            Task.Factory.StartNew(() =>
            {
                // load the home cards
                enResult result = SharedBackend.Instance.GetHomePageItems(out loadedItems);

                return result;
            }).ContinueWith(task =>
            {

                bool isUpToDate = IsLatestVersion();

                Activity.RunOnUiThread(() =>
                {
                    if (task.Result == enResult.Success)
                    {
                        // Create update card
                        if (!isUpToDate)
                        {
                            loadedItems.Insert(0, null);
                        }

                        (m_recyclerView.GetAdapter() as HomeCardAdapter).EventItems = loadedItems;
                        m_recyclerView.GetAdapter().NotifyDataSetChanged();

                        m_swipeRefresh.Refreshing = false;
                    }
                    else
                    {
                        m_swipeRefresh.Refreshing = false;

                        // Create error dialog
                        Android.Support.V7.App.AlertDialog alert = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);

                        if (alert != null)
                        {
                            alert.Show();
                        }
                    }

                }
            
                );
            });
        }

        /// <summary>
        /// Item tap from the adapter: e is the list position, and that card's EventType.Type goes
        /// to HomeShowMoreActivity as the "type" extra.
        /// </summary>
        private void OnDoneClick(object sender, int e)
        {
            Intent showMore = new Intent(Activity, typeof(HomeShowMoreActivity));
            showMore.PutExtra("type", m_adapter.EventItems[e].EventType.Type);
            StartActivity(showMore);
        }

        /// <summary>
        /// Opens a two-row menu for the card at position e; row 0 removes that card from the
        /// adapter, and row 1 only closes the menu.
        /// </summary>
        private void OnMoreClick(object sender, int e)
        {
            // Create Dialog
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity);
            // Declared before the row handler so the lambda can capture it; builder.Create()
            // assigns it further down before the dialog is shown, so by the time a row is tapped
            // it holds the shown dialog.
            Android.App.AlertDialog alert = null;

            View dialog = Activity.LayoutInflater.Inflate(Resource.Layout.cardslist_moredialog, null);

            List<HomeCardDialogListAdapter.DialogItem> items = new List<HomeCardDialogListAdapter.DialogItem>() {
                new HomeCardDialogListAdapter.DialogItem() { Title = "Done with this card", Icon = Resource.Drawable.cardmore_done },
                new HomeCardDialogListAdapter.DialogItem() { Title = "Cancel", Icon = Resource.Drawable.cardmore_cancel }
            };

            HomeCardDialogListAdapter adapter = new HomeCardDialogListAdapter(Activity, items, Resource.Layout.dialog_more_cardslist_row);

            dialog.FindViewById<ListView>(Resource.Id.moreList).Adapter = adapter;

            dialog.FindViewById<ListView>(Resource.Id.moreList).ItemClick += (s, ee) =>
            {
                switch (ee.Position)
                {
                    case 0:
                        alert.Dismiss();

                        // e here is the card position captured from OnMoreClick, not the menu row.
                        m_adapter.Remove(e);

                        break;
                    case 1:
                        alert.Dismiss();
                        break;
                }

            };

            // Set dialog
            builder.SetView(dialog);

            // Show Dialog
            alert = builder.Create();
            alert.Show();
        }
    }
}
