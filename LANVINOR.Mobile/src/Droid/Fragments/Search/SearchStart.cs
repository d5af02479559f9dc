/*
 * Inflates only the search_start layout and keeps the inflated view in m_view. It holds no other
 * state and starts no loading or search of its own.
 */
using Android.App;
using Android.OS;
using Android.Views;

namespace LANVINOR.Mobile.Droid.Fragments.Search
{
    public class SearchStart : Fragment
    {
        View m_view;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.search_start, container, false);
            return m_view;
        }
    }
}
