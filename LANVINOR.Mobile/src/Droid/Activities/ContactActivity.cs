/*
 * Shows the support contact screen in the settingsActivity layout. OnCreate styles the toolbar and
 * shows or hides the up button according to the "canGoBack" extra, then puts a new HelpMain into
 * fragmentContent. Tapping the up button finishes the activity.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using LANVINOR.Mobile.Droid.Fragments.Help;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// Hosts HelpMain, the support contact, under a toolbar. The login screens open it with
    /// canGoBack false, which leaves out the up button.
    /// </summary>
    [Activity(Label = "Contact", Theme = "@style/AppTheme")]
    public class ContactActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.settingsActivity);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.SetTitleTextAppearance(this, Resource.Style.ToolbarTexTAppearance);
            SetSupportActionBar(toolbar);
            // If the extra is absent the default is true, so only an explicit false hides the
            // button.
            bool canGoBack = Intent.GetBooleanExtra("canGoBack", true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(canGoBack);
            SupportActionBar.SetDisplayShowHomeEnabled(canGoBack);

            FragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragmentContent, new HelpMain())
                .Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Android.Resource.Id.Home is the up button; Finish returns to the opener, and the
            // base result is still returned.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
