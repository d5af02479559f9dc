using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Mobile.Droid.Fragments.Notifications;
using LANVINOR.Mobile.Droid.Fragments.Search;
using LANVINOR.Mobile.Droid.Fragments.Sites;
using LANVINOR.Mobile.Droid.Fragments.Wall;
using LANVINOR.Mobile.Droid.Fragments.Reports;
using LANVINOR.Mobile.Droid.Fragments.Home;
using LANVINOR.Mobile.Droid.Fragments.Alarms;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// The screen a login opens: the main tabs in main_content, the search fragments in
    /// main_fragmentContainer, the floating action button and the unread counters.
    /// </summary>
    [Activity(Label = "LANVINOR Gen 3", Theme = "@style/AppTheme")]
    public class MainActivity : AppCompatActivity
    {
        public FloatingActionButton Fab { get; private set; }
        public CoordinatorLayout Coord { get; private set; }

        private TextView m_homeUnreadCounter;
        private TextView m_notificationUnreadCounter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.SetTitleTextAppearance(this, Resource.Style.ToolbarTexTAppearance);
            SetSupportActionBar(toolbar);

            Fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            Coord = FindViewById<CoordinatorLayout>(Resource.Id.main_coordinator);
            m_homeUnreadCounter = FindViewById<TextView>(Resource.Id.home_unread_counter);
            m_notificationUnreadCounter = FindViewById<TextView>(Resource.Id.notification_unread_counter);

            FindViewById<View>(Resource.Id.tab_sites).Click += (s, e) => ShowTab(new SitesMainList());
            FindViewById<View>(Resource.Id.tab_timeline).Click += (s, e) => ShowTab(new TimelineMain());
            FindViewById<View>(Resource.Id.tab_reports).Click += (s, e) => ShowTab(new ReportsMain());
            FindViewById<View>(Resource.Id.tab_home).Click += (s, e) => ShowTab(new HomeMain());
            FindViewById<View>(Resource.Id.tab_alarms).Click += (s, e) => ShowTab(new AlarmsMain());
            FindViewById<View>(Resource.Id.tab_notifications).Click += (s, e) => ShowTab(new NotificationList());

            ShowTab(new HomeMain());
        }

        /// <summary>
        /// Shows a tab's fragment in main_content in place of the one shown.
        /// </summary>
        private void ShowTab(Android.Support.V4.App.Fragment tab)
        {
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.main_content, tab, "tab").Commit();
        }

        /// <summary>
        /// The search action (opening it shows SearchStart, a submitted query SearchResults) and
        /// About. A tab fragment with its own menu clears these items.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main_menu, menu);

            IMenuItem searchItem = menu.FindItem(Resource.Id.action_search);
            searchItem.SetOnActionExpandListener(new SearchActionExpandListener(this));

            var searchView = (Android.Support.V7.Widget.SearchView)searchItem.ActionView;
            searchView.QueryTextSubmit += (s, e) =>
            {
                searchView.ClearFocus();
                ShowSearch(new SearchResults { Query = e.Query });
                e.Handled = true;
            };

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_about)
            {
                StartActivity(typeof(AboutActivity));
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Shows a search fragment in main_fragmentContainer, over the tabs. The search fragments
        /// are platform fragments, so the platform FragmentManager is used.
        /// </summary>
        private void ShowSearch(Fragment search)
        {
            FragmentManager.BeginTransaction().Replace(Resource.Id.main_fragmentContainer, search).Commit();
        }

        /// <summary>
        /// Takes away the search fragment shown, which SearchResults may have swapped for
        /// SearchNoResults.
        /// </summary>
        private void HideSearch()
        {
            FragmentManager.BeginTransaction().Remove(FragmentManager.FindFragmentById(Resource.Id.main_fragmentContainer)).Commit();
        }

        private class SearchActionExpandListener : Java.Lang.Object, IMenuItemOnActionExpandListener
        {
            private MainActivity context;

            public SearchActionExpandListener(MainActivity context)
            {
                this.context = context;
            }

            public bool OnMenuItemActionExpand(IMenuItem item)
            {
                context.ShowSearch(new SearchStart());
                return true;
            }

            public bool OnMenuItemActionCollapse(IMenuItem item)
            {
                context.HideSearch();
                return true;
            }
        }

        /// <summary>
        /// On a timeout the splash screen restarts as a new task, as AboutActivity does.
        /// </summary>
        protected override void OnResume()
        {
            if (SharedBackend.Instance.HasTimedOut())
            {
                Intent intent = new Intent(this, typeof(SplashActivity));
                intent.PutExtra("timedOut", true);
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);

                Finish();
            }

            base.OnResume();
        }

        /// <summary>
        /// Callers may be on a worker thread, so the counter is set on the UI thread.
        /// </summary>
        public void UpdateHomeUnreadCounter(int count)
        {
            RunOnUiThread(() => ShowCounter(m_homeUnreadCounter, count));
        }

        public void UpdateNotificationUnreadCounter(int count)
        {
            RunOnUiThread(() => ShowCounter(m_notificationUnreadCounter, count));
        }

        private static void ShowCounter(TextView counter, int count)
        {
            counter.Text = count.ToString();
            counter.Visibility = count > 0 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
