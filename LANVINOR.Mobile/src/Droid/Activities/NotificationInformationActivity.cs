/*
 * Shows only a styled toolbar with an up button in the settingsActivity layout. It reads no extras
 * and adds no fragment, and tapping up finishes the activity.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// Opened by a tap on a notification, which passes nothing: the toolbar with an up button.
    /// </summary>
    [Activity(Label = "Notification", Theme = "@style/AppTheme")]
    public class NotificationInformationActivity : AppCompatActivity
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
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Android.Resource.Id.Home is the up button; Finish closes the screen, and the base
            // result is still returned.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
