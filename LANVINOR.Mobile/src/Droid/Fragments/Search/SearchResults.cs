/*
 * Runs a search for Query as soon as its view is created. It shows a toast and keeps the loading
 * overlay opaque, then posts a delayed action. That action builds a grouped list of items and
 * hands it to the adapter, or swaps in SearchNoResults if the list is empty. Query must be set
 * before the view is created. The handler and action are kept in fields so OnDestroyView can
 * cancel the pending action if the view goes away first.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using LANVINOR.Mobile.Droid.Helpers;
using Android.Support.V7.Widget;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Mobile.DataTypes;
using System.Collections.Generic;
using Android.Widget;

namespace LANVINOR.Mobile.Droid.Fragments.Search
{
    public class SearchResults : Fragment
    {
        /// <summary>
        /// Kept as a pair so the exact posted action can be removed from the handler that holds it.
        /// </summary>
        Handler m_tempHandler;
        Action m_tempAction;

        View m_view;

        AutofitRecyclerView recyclerView;
        SearchResultsAdapter adapter;

        /// <summary>
        /// Covers the list while results are pending. Its alpha is 1 at creation and 0 once the
        /// delayed action runs.
        /// </summary>
        LinearLayout m_loadingOverlay;

        /// <summary>
        /// Read only once, when the view is created. Changing it afterwards does not search again.
        /// </summary>
        public string Query;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // If the view is destroyed within the 3-second delay, removing the callback stops the
            // action from touching a destroyed overlay and adapter. The null checks cover
            // destruction before Search has run.
            if (m_tempHandler != null && m_tempAction != null)
                m_tempHandler.RemoveCallbacks(m_tempAction);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.search_results, container, false);

            m_loadingOverlay = m_view.FindViewById<LinearLayout>(Resource.Id.loadingOverlay);
            // Reset to 1 so a recreated view starts covered until new results arrive.
            m_loadingOverlay.Alpha = 1;

            recyclerView = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.autofitRecyclerView);

            LinearLayoutManager layoutManager = new LinearLayoutManager(Activity);
            recyclerView.SetLayoutManager(layoutManager);
            adapter = new SearchResultsAdapter(Activity, new List<SearchItem>());
            adapter.ItemClick += Adapter_ItemClick;
            recyclerView.SetAdapter(adapter);

            Search(Query);

            return m_view;
        }

        void Adapter_ItemClick(object sender, int e)
        {
            // e is the adapter position of the tapped row, so it indexes the adapter's current
            // Items list directly.
            SearchItem temp = adapter.Items[e];
            switch (temp.SearchType.Header)
            {
                case "Sites":
                    break;
                case "Reports":
                    break;
                case "Alarms":
                    break;
            }
        }

        void Search(string query)
        {
            //This called when the search action is run
            Toast.MakeText(Activity, "Searching for " + query, ToastLength.Short).Show();

            // A Handler created without a looper binds to the current thread. Here that is the UI
            // thread running OnCreateView, so the posted action runs on the UI thread.
            m_tempHandler = new Handler();
            m_tempAction = new Action(() => {
                // The overlay is hidden as soon as the action starts, before the list is filled.
                m_loadingOverlay.Alpha = 0;
                // Each group is a Type 0 entry whose Header matches its SearchType.Header,
                // followed by the Type 1 entries that share that SearchType.Header. The adapter
                // receives them in this order.
                List<SearchItem> foundItems = new List<SearchItem>();

                #region Manual SearchItem Creation

                //Parent to Group Sites
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 0, Header = "Sites" },
                    Header = "Sites",
                });

                //Child to Sites Parent Group
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 1, Header = "Sites" },
                    Header = "Sample Vineyard",
                });

                //Child to Sites Parent Group
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 1, Header = "Sites" },
                    Header = "Example Orchard Ltd",
                });

                //Child to Sites Parent Group
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 1, Header = "Sites" },
                    Header = "Hillside Farm",
                });

                //Parent to Group Reports
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 0, Header = "Reports" },
                    Header = "Reports",
                });

                //Child to Reports Parent Group
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 1, Header = "Reports" },
                    Header = "Council Resource Consent 2",
                });

                //Parent to Group Alarms
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 0, Header = "Alarms" },
                    Header = "Alarms",
                });

                //Child to Alarms Parent Group
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 1, Header = "Alarms" },
                    Header = "Low Flow Bore Alarm",
                });

                //Child to Alarms Parent Group
                foundItems.Add(new SearchItem
                {
                    SearchType = new SearchType { Type = 1, Header = "Alarms" },
                    Header = "Catastrophic Failure",
                });

                #endregion

                //If there are no results found from the search
                if (foundItems.Count == 0)
                    this.Activity.FragmentManager.BeginTransaction().Replace(Resource.Id.main_fragmentContainer, new SearchNoResults()).Commit();
                else //popuate the list
                    Activity.RunOnUiThread(() => {
                        // The whole list is replaced and then the adapter is notified, so the
                        // RecyclerView redraws every row.
                        adapter.Items = foundItems;
                        adapter.NotifyDataSetChanged();
                    });
            });
            // The action runs 3000 ms after posting, unless OnDestroyView removes it first.
            m_tempHandler.PostDelayed(m_tempAction, 3000);
        }
    }
}
