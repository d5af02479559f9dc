using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Mobile.DataTypes;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;

namespace LANVINOR.Mobile.Droid.Fragments.Reports
{
    /// <summary>
    /// Lists all reports and filters them by header as the user types in the toolbar search.
    /// </summary>
    public class ReportsMain : Android.Support.V4.App.Fragment
    {
        View m_view;
        AutofitRecyclerView m_recyclerView;
        FloatingActionButton m_fab;
        CoordinatorLayout m_coord;
        ReportAdapter m_adapter;

        bool m_isGridLayout;

        IMenuItem searchItem;
        Android.Support.V7.Widget.SearchView searchView;

        /// <summary>
        /// Stays null until the first successful load, and no filter runs before then.
        /// </summary>
        List<ReportContainer> allReports;

        /// <summary>
        /// Set while a filter runs; the last query typed meanwhile is kept in lastQuery and
        /// filtered when it finishes.
        /// </summary>
        bool isRunning = false;

        string lastQuery;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.reports_main, container, false);
            this.HasOptionsMenu = true;
            m_recyclerView = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.autofitRecyclerView);

            //Setup the layout properties of the list
            LinearLayoutManager layoutManager = new LinearLayoutManager(Activity);
            m_recyclerView.SetLayoutManager(layoutManager);

            //Instantinate an instance of the adapter and set it on the list
            m_adapter = new ReportAdapter(Activity, new List<ReportContainer>(), Resource.Layout.reports_item);
            m_adapter.ItemClick += ReportClick;
            m_recyclerView.SetAdapter(m_adapter);

            //Get a list of all the reports
            LoadReports();

            // Assumes the host activity is a MainActivity; any other host makes these casts null.
            m_fab = (Activity as MainActivity).Fab;
            m_coord = (Activity as MainActivity).Coord;

            m_isGridLayout = true;

            return m_view;
        }

        void ReportClick(object sender, int e)
        {
            // The position indexes the adapter's current, possibly filtered, list rather than
            // allReports.
            ReportContainer container = m_adapter.Items[e];
            Intent intent = new Intent(Activity, typeof(ReportViewActivity));
            intent.PutExtra("url", container.Report.StreamUrl);
            intent.PutExtra("title", container.Report.Header);
            intent.PutExtra("id", container.Report.ID);
            intent.PutExtra("header", container.ReportType.Header);
            intent.PutExtra("type", container.ReportType.Type);
            StartActivity(intent);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Clears entries from other fragments so only this menu is shown.
            menu.Clear();
            inflater.Inflate(Resource.Menu.menu_reports, menu);

            searchItem = menu.FindItem(Resource.Id.menu_search);

            //Set the expand action listener
            searchItem.SetOnActionExpandListener(new SearchActionExpandListener(this, m_fab));

            //Get the SearchManager
            SearchManager searchManager = (SearchManager)Activity.GetSystemService(Context.SearchService);

            searchView = (Android.Support.V7.Widget.SearchView)searchItem.ActionView;

            //Change the hint on the searchbox
            searchView.QueryHint = "Search Reports";

            //Set the manager on the Search View
            searchView.SetSearchableInfo(searchManager.GetSearchableInfo(Activity.ComponentName));

            //Set the Query Submit event listener
            searchView.QueryTextSubmit += (s, e) => {
                // Clearing focus hides the keyboard once the user submits.
                searchView.ClearFocus();
                UpdateAdapterFromSearchQuery(e.Query);
                e.Handled = true;
            };

            //Set the query text change event
            searchView.QueryTextChange += (s, e) =>
            {
                //Dynamic search, search in realtime as the user starts to type
                UpdateAdapterFromSearchQuery(e.NewText);

                e.Handled = true;
            };
        }

        /// <summary>
        /// Keeps reports whose header contains the query, ignoring case, along with header rows,
        /// which have a null Report, and then drops empty groups. For example, H1 R1 H2 H3 R3 H4 is
        /// filtered to H1 R1 H3 R3, because H2 is followed by another header and H4 comes last.
        /// </summary>
        private void UpdateAdapterFromSearchQuery(string query)
        {
            lastQuery = query;
            if (!isRunning && allReports != null)
            {
                isRunning = true;
                //Search from within the general search action - This will run for all searches within this fragment except the actual real search speing performed

                List<ReportContainer> filtered = new List<ReportContainer>();
                List<ReportContainer> refined = new List<ReportContainer>();

                Task.Factory.StartNew(() => {
                    // Reports with a null Header would throw here; an empty query keeps every
                    // item.
                    filtered = allReports.FindAll(o => o.Report == null || (o.Report != null && o.Report.Header.ToLowerInvariant().Contains(query.ToLowerInvariant())));
                    for (int i = 0; i < filtered.Count; i++)
                    {
                        // A header followed directly by another header has no matching children,
                        // so it is skipped.
                        if (i + 1 < filtered.Count)
                            if (filtered[i].Report == null && filtered[i + 1].Report == null)
                                continue;

                        // A header left in the last position has no children after it.
                        if (i == filtered.Count - 1 && filtered[i].Report == null)
                            continue;

                        refined.Add(filtered[i]);
                    }
                }).ContinueWith((task) => {
                    Activity.RunOnUiThread(() => { m_adapter.Items = refined; m_adapter.NotifyDataSetChanged(); isRunning = false; if (lastQuery != query) UpdateAdapterFromSearchQuery(lastQuery); });
                });
            }
        }

        /// <summary>
        /// Each call adds one more pair of handlers, so a single text change then runs the filter
        /// several times.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            //Set the Query Submit event listener
            searchView.QueryTextSubmit += (s, e) => {
                searchView.ClearFocus();
                UpdateAdapterFromSearchQuery(e.Query);
            };

            //Set the query text change event
            searchView.QueryTextChange += (s, e) =>
            {
                //Dynamic search, search in realtime as the user starts to type
                UpdateAdapterFromSearchQuery(e.NewText);
            };

            switch (item.ItemId)
            {
                // Returning true consumes the tap; the expand listener handles expanding the
                // search view.
                case Resource.Id.menu_search:
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private class SearchActionExpandListener : Java.Lang.Object, IMenuItemOnActionExpandListener
        {
            ReportsMain context;
            Android.Support.Design.Widget.FloatingActionButton fab;

            public SearchActionExpandListener(ReportsMain context, Android.Support.Design.Widget.FloatingActionButton fab)
            {
                this.fab = fab;
                this.context = context;
            }

            /// <summary>
            /// Reloads the full list when search closes, which clears any filter.
            /// </summary>
            public bool OnMenuItemActionCollapse(IMenuItem item)
            {
                context.LoadReports();
                return true;
            }

            /// <summary>
            /// Returning true lets the search view expand.
            /// </summary>
            public bool OnMenuItemActionExpand(IMenuItem item)
            {
                return true;
            }
        }

        /// <summary>
        /// Fetches reports on a background thread and applies them on the UI thread. On failure the
        /// current list and allReports stay unchanged and an error dialog appears if one exists for
        /// the result.
        /// </summary>
        public void LoadReports()
        {
            Helpers.HelperMethods.ShowLoading(m_view);

            List<ReportContainer> reports = new List<ReportContainer>();

            Task.Factory
                .StartNew(() => SharedBackend.Instance.GetReportsDroid(out reports))
                .ContinueWith((Task<enResult> task) => {
                    Activity?.RunOnUiThread(() =>
                    {
                        // Reading Result inside ContinueWith does not block, because the task has
                        // already finished.
                        if (task.Result == enResult.Success) //If the api call is successful
                        {
                            //Set the all reports field
                            allReports = reports;
                            //Update the adapter to show all the new items
                            (m_recyclerView.GetAdapter() as ReportAdapter).Items = reports;
                            m_recyclerView.GetAdapter().NotifyDataSetChanged();
                            Helpers.HelperMethods.DismissLoading(m_view);
                        }
                        else
                        {
                            Helpers.HelperMethods.DismissLoading(m_view);
                            var dialog = Helpers.HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                            if (dialog != null)
                                dialog.Show();
                        }
                    });
                });
        }

        void ActionButtonClicked(object sender, EventArgs e)
        {
            Snackbar.Make(m_coord, "Floating Action Button Clicked", Snackbar.LengthShort).Show();
        }
    }

}
