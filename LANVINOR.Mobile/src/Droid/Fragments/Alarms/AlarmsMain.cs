/*
 * Lists alarm events in a recycler view. The view starts with an empty adapter, then LoadAlarms
 * fetches alarms from the shared backend on a worker task and, back on the UI thread, swaps in the
 * results or shows an error dialog, with a loading indicator shown meanwhile. Tapping an item
 * opens the show-more activity for the alarm event type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using LANVINOR.Backend;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;

namespace LANVINOR.Mobile.Droid.Fragments.Alarms
{
    public class AlarmsMain : Android.Support.V4.App.Fragment
    {
        private View                    m_view;
        private AutofitRecyclerView     m_recyclerView;
        private AlarmHomeAdapter        m_adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.alarmsLas, container, false);
            m_recyclerView = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.NotificationRecView);

            // The adapter starts with an empty list so the recycler view can be bound before the
            // load finishes.
            m_adapter = new AlarmHomeAdapter(Activity, new List<DataTypes.EventItem>());
            m_recyclerView.SetAdapter(m_adapter);

            m_adapter.ItemClick += OnDoneClick;
            m_adapter.MoreClick += OnMoreClick;

            LoadAlarms();

            return m_view;
        }

        /// <summary>
        /// The clicked position e is not used; every click opens the same full alarm list.
        /// </summary>
        private void OnDoneClick(object sender, int e)
        {
            Intent inMore = new Intent(Activity, typeof(HomeShowMoreActivity));
            inMore.PutExtra("type", DataTypes.PublicEnums.EventType.Alarm.Type);
            StartActivity(inMore);
        }

        private void OnMoreClick(object sender, int e)
        {

        }

        private void LoadAlarms()
        {
            m_view.ShowLoading();
            List<DataTypes.EventItem> items = new List<DataTypes.EventItem>();

            // GetEvents writes its out parameter into the captured items variable, so the
            // continuation reads the fetched list after the task has returned.
            Task.Factory.StartNew(() =>
            {
                return SharedBackend.Instance.GetEvents(DataTypes.PublicEnums.EventType.Alarm, out items);
            }).ContinueWith((task) =>
            {
                // Adapter and loading views may only be touched on the UI thread, hence the hop
                // from the continuation's thread.
                Activity.RunOnUiThread(() =>
                {
                    if (task.Result == enResult.Success)
                    {
                        m_adapter.Items = items;
                        m_adapter.NotifyDataSetChanged();

                        m_view.DismissLoading();
                        return;
                    }

                    m_view.DismissLoading();
                    Activity.RunOnUiThread(() =>
                    {
                        AlertDialog dialog = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                        dialog?.Show();
                    });
                });
            });
        }
    }
}
