using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Activities
{
    /// <summary>
    /// One site: hosts SiteWebPages in fragment_container under a toolbar with an up button.
    /// SiteWebPages pushes SiteWidgets for a page on the back stack.
    /// </summary>
    [Activity(Label = "Site", Theme = "@style/AppTheme")]
    public class SiteActivity : AppCompatActivity
    {
        public int SiteID { get; private set; }
        public string SiteName { get; private set; }

        /// <summary>
        /// The page fragment shown last, set by SiteWebPages.
        /// </summary>
        public Android.Support.V4.App.Fragment fragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SiteID = Intent.Extras.GetInt("siteID");
            SiteName = Intent.Extras.GetString("siteName");
            SetContentView(Resource.Layout.activity_site);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragment_container, new SiteWebPages(), "pages")
                .Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
