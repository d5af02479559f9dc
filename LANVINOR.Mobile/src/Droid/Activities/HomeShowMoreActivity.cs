/*
 * Lists events of a single kind. OnCreate builds the toolbar with an up button and reads the
 * "type" extra to choose between Report and Alarm, then puts a HomeShowAlerts set to that kind
 * into fragmentContent. Tapping up finishes the activity.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using LANVINOR.Mobile.DataTypes;
using LANVINOR.Mobile.Droid.Fragments.Home;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// The events of one kind: hosts HomeShowAlerts under a toolbar with an up button, for the
    /// EventType whose Type the opener put in the "type" extra.
    /// </summary>
    [Activity(Label = "Alerts", Theme = "@style/AppTheme")]
    public class HomeShowMoreActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.settingsActivity);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.SetTitleTextAppearance(this, Resource.Style.ToolbarTexTAppearance);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            // ShowType is set before the transaction commits, so the fragment already has its kind
            // when its view is made.
            HomeShowAlerts alerts = new HomeShowAlerts();
            // Only Report's Type (1) selects Report; any other number, including the 0 that GetInt
            // returns for a missing key, selects Alarm.
            alerts.ShowType = Intent.Extras.GetInt("type") == PublicEnums.EventType.Report.Type ? PublicEnums.EventType.Report : PublicEnums.EventType.Alarm;

            FragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragmentContent, alerts)
                .Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up button finishes the activity.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
