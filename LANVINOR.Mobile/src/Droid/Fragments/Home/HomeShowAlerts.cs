/*
 * Shows a list of events of the type in ShowType and lets the user act on each card. OnCreateView
 * binds an empty adapter, starts LoadEvents, which fetches events from the shared backend on a
 * worker task and fills the adapter on the UI thread, then attaches a swipe helper. Acknowledge
 * and the per-card options dialog open the site or report viewer, share the event as text, or drop
 * the card; swiping hides a card with an undo snackbar. Whenever a removal empties the list, a
 * single null entry is added, and undo takes that entry out again before restoring.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;

using Color = Android.Graphics.Color;

namespace LANVINOR.Mobile.Droid.Fragments.Home
{
    public class HomeShowAlerts : Fragment
    {
        private View                     m_view;
        private AutofitRecyclerView      m_recyclerView;
        private HomeShowMoreAdapter      m_adapter;

        /// <summary>
        /// Must be set before the fragment's view is created, because OnCreateView passes it to
        /// LoadEvents; it also picks the dialog wording and the acknowledge action.
        /// </summary>
        public DataTypes.PublicEnums.EventType ShowType;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view          = inflater.Inflate(Resource.Layout.alertsLayout, container, false);
            m_recyclerView  = m_view.FindViewById<AutofitRecyclerView>(Resource.Id.NotificationRecView);

            // The adapter starts empty with the alert card layout and is filled once LoadEvents
            // completes.
            m_adapter = new HomeShowMoreAdapter(Activity, new List<DataTypes.EventItem>(), Resource.Layout.alertsCardLayout);
            m_adapter.AcknowledgeClick += Adapter_AcknowledgeClick;
            m_adapter.ItemClick        += Adapter_ItemClick;
            m_adapter.MoreClick        += Adapter_MoreClick;

            // The adapter must be set before CallBack is built, since its constructor reads the
            // adapter from the recycler view.
            m_recyclerView.SetAdapter(m_adapter);
            LoadEvents(ShowType);

            ItemTouchHelper helper = new ItemTouchHelper(new CallBack(m_recyclerView));
            helper.AttachToRecyclerView(m_recyclerView);
            return m_view;
        }

        private void LoadEvents(DataTypes.PublicEnums.EventType type)
        {
            m_view.ShowLoading();

            enResult result;
            List<DataTypes.EventItem> items = new List<DataTypes.EventItem>();
            // GetEvents fills items through its out parameter; as items is a captured variable,
            // the continuation sees the fetched list.
            Task.Factory.StartNew<enResult>(() =>
            {
                result = SharedBackend.Instance.GetEvents(type, out items);
                return result;
            }).ContinueWith((task) => 
            {
                // A load that threw counts as a ClientError. Activity is null once the fragment is
                // detached, so a load finishing after that is dropped.
                enResult loaded = task.IsFaulted ? enResult.ClientError : task.Result;
                Activity?.RunOnUiThread(() =>
                {
                    // On success the fetched list replaces the adapter's items and a full refresh
                    // redraws the cards; any other result hides the loader and shows the error
                    // dialog built for that result, if one is returned.
                    if (loaded == enResult.Success)
                    {
                        (m_recyclerView.GetAdapter() as HomeShowMoreAdapter).Items = items;
                        m_recyclerView.GetAdapter().NotifyDataSetChanged();

                        m_view.DismissLoading();
                        return;
                    }   

                    m_view.DismissLoading();
                    var dialog = HelperMethods.CreateEnResultErrorDialog(Activity, loaded);
                    dialog?.Show();
                });
            });
        }

        /// <summary>
        /// Opens a three-option dialog for the card at position e: the first option acknowledges an
        /// alarm or finishes a notification, the second shares it, the third cancels.
        /// </summary>
        private void Adapter_MoreClick(object sender, int e)
        {
            var builder = new AlertDialog.Builder(Activity);
            // alert is assigned only after the click handler is attached; the handler reads it
            // later, when an option is tapped, by which time Create has run.
            AlertDialog alert = null;

            View content = Activity.LayoutInflater.Inflate(Resource.Layout.simple_dialog_listview, null);
            var options = new List<HomeCardDialogListAdapter.DialogItem>
            {
                new HomeCardDialogListAdapter.DialogItem {Title = ShowType == DataTypes.PublicEnums.EventType.Alarm ? "Acknowledge this Alarm" : "Done with this notification", Icon = Resource.Drawable.icon_done_blue},
                new HomeCardDialogListAdapter.DialogItem {Title = "Share this notification", Icon = Resource.Drawable.icon_share},
                new HomeCardDialogListAdapter.DialogItem {Title = "Cancel", Icon = Resource.Drawable.icon_cancel}
            };
            var adapter = new HomeCardDialogListAdapter(Activity, options, Resource.Layout.divider_list_adapter);
            content.FindViewById<ListView>(Resource.Id.optionsListView).Adapter = adapter;
            content.FindViewById<ListView>(Resource.Id.optionsListView).ItemClick += (s, ee) =>
            {
                // ee.Position follows the order of the options list above: 0 act, 1 share, 2
                // cancel.
                switch (ee.Position)
                {
                    case 0:
                        {
                            // Action part... Acknowledge, Done, etc.
                            alert.Dismiss();
                            // For alarms the site screen opens with the event's site ID and name;
                            // for other types the card is removed and, if that leaves no items, a
                            // null placeholder is inserted at position 0 so the list is not empty.
                            if(ShowType == DataTypes.PublicEnums.EventType.Alarm)
                            {
                                Intent intent = new Intent(Activity, typeof(SiteActivity));
                                intent.PutExtra("siteID", m_adapter.Items[e].Site.ID);
                                intent.PutExtra("siteName", m_adapter.Items[e].Site.Name);
                                StartActivity(intent);
                            }
                            else
                            {
                                m_adapter.Remove(e);
                                if (m_adapter.Items.Count == 0)
                                {
                                    m_adapter.Items.Add(null);
                                    m_adapter.NotifyItemInserted(0);
                                }
                            }
                            break;
                        }
                    case 1:
                        {
                            // This is the share option...
                            var intent = new Intent(Intent.ActionSend);
                            var item = m_adapter.Items[e];
                            // With Title "Pump stop", site "Depot" and Description "restarted",
                            // the text reads "Pump stop happened on Depot and restarted at "
                            // followed by Time in the current culture's short date pattern.
                            var sharedText = item.Title + " happened on " + item.Site.Name + " and " + item.Description + " at " + item.Time.ToString("d");
                            intent.PutExtra(Intent.ExtraText, sharedText);
                            intent.SetType("text/plain");
                            // The chooser lets the user pick the app that receives the plain-text
                            // share.
                            StartActivity(Intent.CreateChooser(intent, "Share Notification via..."));
                            alert.Dismiss();
                            break;
                        }
                    case 2:
                        {
                            // Cancels dialog
                            alert.Dismiss();
                            break;
                        }
                }
            };

            builder.SetView(content);
            alert = builder.Create();
            alert.Show();
        }

        private void Adapter_ItemClick(object sender, int e)
        {
        }

        /// <summary>
        /// Acts on the card's acknowledge button according to ShowType: alarms open their site,
        /// reports open the report viewer, and any other type removes the card the same way the
        /// dialog's first option does.
        /// </summary>
        private void Adapter_AcknowledgeClick(object sender, int e)
        {
            if(ShowType == DataTypes.PublicEnums.EventType.Alarm)
            {
                Intent intent = new Intent(Activity, typeof(SiteActivity));
                intent.PutExtra("siteID", m_adapter.Items[e].Site.ID);
                intent.PutExtra("siteName", m_adapter.Items[e].Site.Name);
                StartActivity(intent);
            }
            else if(ShowType == DataTypes.PublicEnums.EventType.Report)
            {
                var report = new DataTypes.ReportContainer
                {
                    Report = new DataTypes.Report("2", "Sample PDF", "http://www.sample-docs.example/mobile/sample.pdf"),
                    ReportType = new DataTypes.ReportType
                    {
                        Header = "Not Approved",
                        Type = (int)DataTypes.PublicEnums.ReportStatus.NOT_APPROVED
                    }
                };

                // The viewer reads the stream URL, title, ID, status header and numeric status
                // type from these extras.
                Intent intent = new Intent(Activity, typeof(ReportViewActivity));
                intent.PutExtra("url", report.Report.StreamUrl);
                intent.PutExtra("title", report.Report.Header);
                intent.PutExtra("id", report.Report.ID);
                intent.PutExtra("header", report.ReportType.Header);
                intent.PutExtra("type", report.ReportType.Type);
                StartActivity(intent);
            }
            else
            {
                m_adapter.Remove(e);
                if(m_adapter.Items.Count == 0)
                {
                    m_adapter.Items.Add(null);
                    m_adapter.NotifyItemInserted(0);
                }
            }
        }

        /// <summary>
        /// Delegates clearing all cards to the adapter.
        /// </summary>
        public void RemoveAll()
        {
            m_adapter.RemoveAll();
        }

        /// <summary>
        /// Swipe handler for the event list: cards can be swiped left or right to hide them, with a
        /// snackbar offering undo; the movement flags disable dragging.
        /// </summary>
        private class CallBack : ItemTouchHelper.Callback
        {
            private AutofitRecyclerView recyclerView;
            private HomeShowMoreAdapter adapter;

            public CallBack(AutofitRecyclerView recyclerView)
            {
                this.recyclerView = recyclerView;
                // The adapter is read once here, so the callback keeps acting on this adapter even
                // if the recycler view later gets another.
                this.adapter = recyclerView.GetAdapter() as HomeShowMoreAdapter;
            }

            public override bool OnMove(Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, Android.Support.V7.Widget.RecyclerView.ViewHolder target)
            {
                // Never reached for a drag, since GetMovementFlags allows no drag directions.
                return true;
            }

            public override void OnSwiped(Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, int direction)
            {
                // This method is called upon swiping a view holder...
                int position = viewHolder.AdapterPosition;

                // Item and position are captured at swipe time, so each snackbar's undo restores
                // its own item; at the end of the list if the list has shrunk since.
                DataTypes.EventItem backUpItem = adapter.Items[position];
                // Removing from the list directly and then notifying lets the recycler view
                // animate just this card out.
                adapter.Items.RemoveAt(position);
                adapter.NotifyItemRemoved(position);

                if (adapter.Items.Count == 0)
                {
                    adapter.Items.Add(null);
                    adapter.NotifyItemInserted(0);
                }

                Snackbar snackbar = Snackbar.Make(recyclerView, "Event Hidden", Snackbar.LengthLong);
                snackbar.SetAction("UNDO", (e) => 
                {
                    // If the swipe had emptied the list, the null placeholder is removed first so
                    // the restored item is not listed next to it.
                    if (adapter.Items[0] == null)
                    {
                        adapter.Items.RemoveAt(0);
                        adapter.NotifyItemRemoved(0);
                    }

                    // Example: with three items, swipe position 2, then swipe position 0; one item
                    // remains, so undoing the first swipe gives Math.Min(2, 1) = 1 and reinserts
                    // at the end.
                    position = Math.Min(position, adapter.Items.Count);
                    adapter.Items.Insert(position, backUpItem);
                    adapter.NotifyItemInserted(position);
                });
                snackbar.SetActionTextColor(Color.Rgb(14, 181, 126));
                snackbar.Show();
            }

            public override int GetMovementFlags(Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder)
            {
                // Start and End are the horizontal directions relative to layout direction; the
                // drag flags passed are 0.
                int swipeFlags = ItemTouchHelper.Start | ItemTouchHelper.End;
                return MakeMovementFlags(0, swipeFlags);
            }

            private class SnackCallBack : Snackbar.Callback
            {
                private HomeShowMoreAdapter adapter;
                private int position;
                public SnackCallBack(HomeShowMoreAdapter adapter, int position)
                {
                    this.adapter = adapter;
                    this.position = position;
                }

                /// <summary>
                /// Only writes a console line when the snackbar is dismissed, whatever the event
                /// code evt.
                /// </summary>
                public override void OnDismissed(Snackbar snackbar, int evt)
                {
                    Console.WriteLine("Snackbar has been dismissed");
                }
            }
        }
    }
}
