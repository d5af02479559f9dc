/*
 * Shows sites in a RecyclerView: the site list and their connection statuses are fetched on
 * background tasks and handed to the adapter on the UI thread. A System.Timers.Timer refreshes the
 * statuses every five seconds while the fragment is resumed; OnPause disposes it, OnResume creates
 * it, and LoadSites replaces it once the sites arrive. Timer ticks skip the fetch while the shared
 * ShouldUpdate flag is off, which the scroll listener does during drags. The search action filters
 * the loaded list off the UI thread, and collapsing search reloads through LoadSites. Tapping a
 * site opens SiteActivity or explains its state in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Support.Design.Widget;
using LANVINOR.Backend;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Backend.Objects;
using LANVINOR.Mobile.DataTypes;
using Android.App;
using System.Threading;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Database;
using Android.Support.V7.App;
using Android.Support.V7.View.Menu;
using System.Timers;
using Android.Widget;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    public class SitesMainList : Android.Support.V4.App.Fragment
    {
        private View m_view;
        private AutofitRecyclerView m_recyclerView;
        private SitesMainListAdapter m_adapter;

        /// <summary>
        /// Created in OnResume or after a successful LoadSites, and disposed and nulled in OnPause
        /// and at the start of LoadSites; all of these run on the UI thread, so null here means no
        /// refresh is scheduled.
        /// </summary>
        private System.Timers.Timer m_updateConnectionStatusTimer;

        /// <summary>
        /// Read by every timer tick: when false the tick fetches nothing but still rearms the
        /// timer. Set true when the site list loads and when scrolling goes idle, false while the
        /// user drags the list.
        /// </summary>
        public bool ShouldUpdate;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override void OnPause()
        {
            base.OnPause();
            // The timer is detached, stopped and discarded so nothing polls while the fragment is
            // not in the foreground; OnResume builds a fresh one.
            if(m_updateConnectionStatusTimer != null)
            {
                m_updateConnectionStatusTimer.Elapsed -= UpdateConnectionTimer_Elapsed;
                m_updateConnectionStatusTimer.Stop();
                m_updateConnectionStatusTimer.Dispose();
                m_updateConnectionStatusTimer = null;
            }
            
        }
        public override void OnResume()
        {
            base.OnResume();
            // The non-null branch restarts an existing timer; otherwise a new one is built with a
            // 5000 ms (five second) interval.
            if (m_updateConnectionStatusTimer != null)
            {
                m_updateConnectionStatusTimer.Start();
            }
            else
            {
                m_updateConnectionStatusTimer = new System.Timers.Timer();
                m_updateConnectionStatusTimer.Interval = 5000;
                m_updateConnectionStatusTimer.Elapsed += UpdateConnectionTimer_Elapsed;
                m_updateConnectionStatusTimer.Start();
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.recycler_list, container, false);

            m_recyclerView = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.rvSitesMain);
            LinearLayoutManager layoutManager = new LinearLayoutManager(this.Activity);
            m_recyclerView.SetLayoutManager(layoutManager);

            // The adapter starts empty; LoadSites fills Items and SiteConnectionItems later, and
            // Adapter_ItemClick indexes into Items by the clicked position.
            m_adapter = new SitesMainListAdapter(this.Activity, new List<SiteListItem>(), Resource.Layout.expandable_site_list_item);
            m_adapter.ItemClick += Adapter_ItemClick;
            m_recyclerView.SetAdapter(m_adapter);

            // The listener gets the fragment itself so it can toggle ShouldUpdate while the list
            // scrolls.
            UpdateScrollListener listener = new UpdateScrollListener(this);
            m_recyclerView.AddOnScrollListener(listener);
            
            // Needed for OnCreateOptionsMenu to be called, which sets up the search box.
            HasOptionsMenu = true;
            LoadSites();
            return m_view;
        }

        
        private void LoadSites()
        {
            // The loading indicator stays until the site list task finishes, on success or
            // failure; the connection status task does not touch it.
            HelperMethods.ShowLoading(m_view);
            // Polling stops while the list reloads; the site list continuation builds a new timer
            // when it succeeds.
            if(m_updateConnectionStatusTimer != null)
            {
                m_updateConnectionStatusTimer.Elapsed -= UpdateConnectionTimer_Elapsed;
                m_updateConnectionStatusTimer.Stop();
                m_updateConnectionStatusTimer.Dispose();
                m_updateConnectionStatusTimer = null;
            }
            List<SiteListItem> items = new List<SiteListItem>();
            Dictionary<int, SiteConnectionStatus> sitesConnectionStatus = new Dictionary<int, SiteConnectionStatus>();

            // The dictionary is filled through out inside the task, so it is read only in the
            // continuation, after the call has returned.
            Task.Factory.StartNew(() => Controller.GetSitesConnectionStatus(out sitesConnectionStatus)).ContinueWith(task =>
            {
                // Activity is null once the fragment is detached, and the null-conditional then
                // drops the result. The two tasks run in parallel and may finish in either order,
                // each updating only its own part of the adapter.
                Activity?.RunOnUiThread(() =>
                {
                    if (task.Result == enResult.Success)
                    {
                        m_adapter.SiteConnectionItems = sitesConnectionStatus;
                        m_adapter.NotifyDataSetChanged();

                    }
                    else
                    {
                        // A null dialog from CreateEnResultErrorDialog shows nothing.
                        var dialog = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                        if (dialog != null)
                        {
                            dialog.Show();
                        }
                    }
                });
            });
            Task.Factory.StartNew(() => SharedBackend.Instance.GetSitesDroid(out items)).ContinueWith(task =>
            {
                Activity?.RunOnUiThread(() =>
                {
                    if (task.Result == enResult.Success)
                    {
                        // allSites keeps the full list as the source for search filtering; the
                        // adapter gets the same list object, which search later replaces with
                        // filtered copies.
                        allSites = items;
                        m_adapter.Items = items;
                        m_adapter.NotifyDataSetChanged();
                        HelperMethods.DismissLoading(m_view);
                        
                        // Any timer OnResume created while the load ran is discarded, so only the
                        // one created below polls.
                        if (m_updateConnectionStatusTimer != null)
                        {
                            m_updateConnectionStatusTimer.Elapsed -= UpdateConnectionTimer_Elapsed;
                            m_updateConnectionStatusTimer.Stop();
                            m_updateConnectionStatusTimer.Dispose();
                            m_updateConnectionStatusTimer = null;
                        }
                     
                        // A fragment paused meanwhile gets its timer from OnResume instead.
                        if (IsResumed)
                        {
                            m_updateConnectionStatusTimer = new System.Timers.Timer();
                            m_updateConnectionStatusTimer.Interval = 5000;
                            m_updateConnectionStatusTimer.Elapsed += UpdateConnectionTimer_Elapsed;
                        }
                        // ShouldUpdate is forced on so the first tick refreshes statuses; with no
                        // timer (fragment not resumed) Start is skipped by the null-conditional.
                        ShouldUpdate = true;
                        m_updateConnectionStatusTimer?.Start();
                    }
                    else
                    {
                        HelperMethods.DismissLoading(m_view);
                        var dialog = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                        if (dialog != null)
                        {
                            dialog.Show();
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Runs on a thread pool thread each time the timer elapses. The timer is stopped first so
        /// a slow GetSitesConnectionStatus call cannot overlap the next tick; it is rearmed in
        /// finally. Example: a 5000 ms interval with a 2 s fetch gives about 7 s between fetch
        /// starts.
        /// </summary>
        private void UpdateConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if(m_updateConnectionStatusTimer != null)
            {
                m_updateConnectionStatusTimer.Stop();
            }
            // Any exception from the fetch or from posting to the UI thread is written to the
            // console and swallowed, and the timer is still rearmed.
            try
            {
                if (ShouldUpdate)
                {
                    Console.WriteLine("Updating Site Connection Status");
                    Dictionary<int, SiteConnectionStatus> sitesConnectionStatus = new Dictionary<int, SiteConnectionStatus>();
                    enResult result = Controller.GetSitesConnectionStatus(out sitesConnectionStatus);
                    Activity.RunOnUiThread(() =>
                    {
                        if (result == enResult.Success)
                        {
                            m_adapter.SiteConnectionItems = sitesConnectionStatus;
                            m_adapter.NotifyDataSetChanged();
                        }

                    });
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // The check and restart run on the UI thread, where OnPause and LoadSites dispose
                // and null the timer.
                Activity?.RunOnUiThread(() =>
                {
                    if(m_updateConnectionStatusTimer != null)
                    {
                        m_updateConnectionStatusTimer.Start();
                    }
                });
            }
        }

   
        /// <summary>
        /// e is the clicked adapter position, and Site.State is compared against exact lowercase
        /// strings. Only "normal" opens SiteActivity, passing siteID and siteName as extras;
        /// "decommissioned", "notinitialized" and "pendingmigration" each get a titled dialog, and
        /// any other value, including null, falls to the "Unknown Site State" dialog.
        /// </summary>
        private void Adapter_ItemClick(object sender, int e)
        {
            string siteState = m_adapter.Items[e].Site.State;

            // One builder serves every non-normal branch; each dialog's Ok button only dismisses
            // it.
            Android.Support.V7.App.AlertDialog.Builder dialog = new Android.Support.V7.App.AlertDialog.Builder(Activity);

            if (siteState == "normal")
            {
                Intent siteIntent = new Intent(Activity, typeof(SiteActivity));
                siteIntent.PutExtra("siteID", m_adapter.Items[e].Site.ID);
                siteIntent.PutExtra("siteName", m_adapter.Items[e].Site.Name);
                StartActivity(siteIntent);
            }
            else if (siteState == "decommissioned")
            {
                dialog.SetTitle("Site Decommissioned");
                dialog.SetMessage("If you believe this is in error, please report the above message to the LANVINOR Support Team.");
                dialog.SetPositiveButton("Ok", (sender2, args) => { });
                dialog.Create().Show();
            }
            else if (siteState == "notinitialized")
            {
                dialog.SetTitle("Site Not Initialized");
                dialog.SetMessage("If you believe this is in error, please report the above message to the LANVINOR Support Team.");
                dialog.SetPositiveButton("Ok", (sender2, args) => { });
                dialog.Create().Show();
            }
            else if (siteState == "pendingmigration")
            {
                dialog.SetTitle("Site Pending Migration");
                dialog.SetMessage("If you believe this is in error, please report the above message to the LANVINOR Support Team.");
                dialog.SetPositiveButton("Ok", (sender2, args) => { });
                dialog.Create().Show();
            }
            else
            {

                dialog.SetTitle("Unknown Site State");
                dialog.SetMessage("Please Report this Error to the LANVINOR Support Team.");
                dialog.SetPositiveButton("Ok", (sender2, args) => { });
                dialog.Create().Show();
            }
        }

        /// <summary>
        /// Turns the fragment's ShouldUpdate off when the user starts dragging and back on when
        /// scrolling goes idle, so timer ticks do not swap adapter data mid-gesture. The settling
        /// state of a fling changes nothing, so the flag stays off until the list stops.
        /// </summary>
        public class UpdateScrollListener : RecyclerView.OnScrollListener
        {
            private SitesMainList sitesMainList;

            public UpdateScrollListener(SitesMainList mainList)
            {
                sitesMainList = mainList;

            }

            public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
                base.OnScrollStateChanged(recyclerView, newState);

                if (newState == RecyclerView.ScrollStateDragging)
                {
                    if (sitesMainList.ShouldUpdate)
                    {
                        sitesMainList.ShouldUpdate = false;

                    }
                }
                else if (newState == RecyclerView.ScrollStateIdle)
                {
                    if (!sitesMainList.ShouldUpdate)
                    {
                        sitesMainList.ShouldUpdate = true;
                    }
                }
            }
        }
        #region Search

        private Android.Support.V7.Widget.SearchView searchView;

        private IMenuItem searchItem;

        /// <summary>
        /// Full site list from the last successful LoadSites, null until then; search filters this
        /// list and does not change it.
        /// </summary>
        private List<SiteListItem> allSites;

        /// <summary>
        /// Guards against overlapping filter tasks; the last query typed while one runs is kept in
        /// lastQuery and filtered when it finishes.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// Latest query received; compared with the query a finished filter ran on to decide
        /// whether to filter again.
        /// </summary>
        private string lastQuery;

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Clearing first keeps a rebuilt menu from holding two search items.
            menu.Clear();

            inflater.Inflate(Resource.Menu.search, menu);
            searchItem = menu.FindItem(Resource.Id.action_search);
            // The expand listener reloads the full list when search collapses.
            searchItem.SetOnActionExpandListener(new SearchActionExpandListener(this));
            var searchManager = (SearchManager)Activity.GetSystemService(Context.SearchService);


            searchView = searchItem.ActionView as Android.Support.V7.Widget.SearchView;
            searchView.QueryHint = "Search Sites";
            searchView.SetSearchableInfo(searchManager.GetSearchableInfo(Activity.ComponentName));
            // Submit and each text change both filter; Handled = true marks the event as consumed.
            searchView.QueryTextSubmit += (s, e) =>
            {
                searchView.ClearFocus();
                UpdateAdapterFromSearchQuery(e.Query);
                e.Handled = true;

            };
            searchView.QueryTextChange += (s, e) =>
            {
                UpdateAdapterFromSearchQuery(e.NewText);
                e.Handled = true;
            };
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            searchView.QueryTextSubmit += (s, e) =>
            {
                searchView.ClearFocus();
                UpdateAdapterFromSearchQuery(e.Query);

            };
            searchView.QueryTextChange += (s, e) =>
            {
                UpdateAdapterFromSearchQuery(e.NewText);
            };

            int id = item.ItemId;

            // Taps on the search item are reported handled here; other items go to the base class.
            if (id == Resource.Id.action_search)
            {
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Called on the UI thread from the SearchView events and from its own continuation, so
        /// isRunning and lastQuery are touched only there. Queries arriving before allSites is
        /// loaded only update lastQuery. Names match case-insensitively; for IDs the query is
        /// lowercased and looked for in the ID's digits. Entries whose Site is null pass the match
        /// whatever the query.
        /// </summary>
        private void UpdateAdapterFromSearchQuery(string query)
        {
            lastQuery = query;
            if (!isRunning && allSites != null)
            {
                isRunning = true;
                List<SiteListItem> filtered = new List<SiteListItem>();
                List<SiteListItem> refined = new List<SiteListItem>();
                Task.Factory.StartNew(() =>
                {
                    filtered = allSites.FindAll(o => (o.Site == null || (o.Site != null && o.Site.Name.ToLowerInvariant().Contains(query.ToLowerInvariant())) || (o.Site != null && o.Site.ID.ToString().Contains(query.ToLowerInvariant()))));
                    // Entries with a Site are always kept, and a Site-less entry is kept only when
                    // the next entry has a Site. Example: [null A, site 1, null B, null C] keeps A
                    // and site 1, drops B because C follows it, and drops C because it is last and
                    // Site-less.
                    for (int i = 0; i < filtered.Count; i++)
                    {
                        if (!(i + 1 < filtered.Count) || (filtered[i].Site != null || filtered[i + 1].Site != null))
                        {
                            if (!(i == (filtered.Count - 1)) || (filtered[i].Site != null))
                            {
                                refined.Add(filtered[i]);
                            }


                        }
                    }

                }).ContinueWith(task =>
                 {
                     Activity.RunOnUiThread(() =>
                     {
                         // refined is a new list, so allSites stays the unfiltered source.
                         m_adapter.Items = refined;
                         m_adapter.NotifyDataSetChanged();
                         isRunning = false;
                         // If the text changed while this filter ran, only the newest query runs
                         // next. Example: typing "a", "ab", "abc" during one run filters "a", then
                         // "abc"; "ab" is skipped.
                         if (lastQuery != query)
                             UpdateAdapterFromSearchQuery(lastQuery);
                     });
                 });

            }

        }

        private class SearchActionExpandListener : Java.Lang.Object, IMenuItemOnActionExpandListener
        {
            private SitesMainList context;

            public SearchActionExpandListener(SitesMainList context)
            {
                this.context = context;
            }
            /// <summary>
            /// Collapsing search refetches sites and statuses through LoadSites rather than
            /// reapplying allSites, which also replaces the timer.
            /// </summary>
            public bool OnMenuItemActionCollapse(IMenuItem item)
            {
                context.LoadSites();
                return true; // Return true to collapse action view.
            }

            public bool OnMenuItemActionExpand(IMenuItem item)
            {
                return true; // Return true to expand action view.
            }
        }

        #endregion
    }
}
