/*
 * Shows the help screen by inflating its layout and writing a fixed assistance message into the
 * help content TextView.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using LANVINOR.Mobile.Droid.Activities;

namespace LANVINOR.Mobile.Droid.Fragments.Help
{
    public class HelpMain : Fragment
    {
        private View m_view;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated without attaching to the container, since the fragment manager
            // attaches the returned view.
            m_view = inflater.Inflate(Resource.Layout.helpLayout, container, false);
            TextView text = m_view.FindViewById<TextView>(Resource.Id.HelpContentText);
            text.Text = "If you require any assistance please call Sam Carter on 000 000 0000.";
            return m_view;
        }
    }
}
