using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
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
