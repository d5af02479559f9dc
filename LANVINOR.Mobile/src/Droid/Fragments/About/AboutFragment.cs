/*
 * Shows the about screen, filling a version TextView with the app name and the version name read
 * from the package manifest.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace LANVINOR.Mobile.Droid.Fragments.About
{
    public class AboutFragment : Fragment
    {
        private View m_view;

        private TextView VersionNumber;
        /// <summary>
        /// The short and long description views are looked up but not given text here, so they keep
        /// whatever the layout defines.
        /// </summary>
        private TextView ShortDescription;
        private TextView LongDescription;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself; passing the container still supplies its layout parameters.
            m_view = inflater.Inflate(Resource.Layout.aboutFragment, container, false);

            VersionNumber = m_view.FindViewById<TextView>(Resource.Id.AboutVersionNumber);
            ShortDescription = m_view.FindViewById<TextView>(Resource.Id.AboutShortDescription);
            LongDescription = m_view.FindViewById<TextView>(Resource.Id.AboutLongDescription);

            // VersionName comes from the package manifest. Flags 0 requests no extra package info.
            // With version name 2.1 the text reads "LANVINOR Online, Android v2.1".
            VersionNumber.Text = String.Format("LANVINOR Online, Android v{0}", Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName);
            
            return m_view;
        }
    }
}
