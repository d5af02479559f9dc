using System.Collections.Generic;
using System.Threading;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using LANVINOR.Mobile.Droid.Helpers;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using LANVINOR.Mobile.Droid.Activities;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Graphics;
using Android.Util;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using System.Threading.Tasks;
using System;
using Android.Support.V4.App;
using Android.Support.Design.Chip;

namespace LANVINOR.Mobile.Droid.Fragments.Notifications
{
    /// <summary>
    /// Fragment showing the notification inbox: a vertical list that appends a loading row and more
    /// items near the bottom, swipe-to-archive with undo, a filter dialog, pull-to-refresh and an
    /// unread count pushed to MainActivity.
    /// </summary>
    public class NotificationList : Fragment
    {
        View view;
        AutofitRecyclerView m_recyclerView;
        SwipeRefreshLayout m_swipeRefresh;
        NotificationAdapter m_adapter;
        Thread m_refreshThread;
        string[] filterOptions = {"Archived", "Inbox"};
        /// <summary>
        /// Parallel to filterOptions: index 0 is "Archived", index 1 is "Inbox". oldCheckedOptions
        /// keeps a copy taken when the dialog opens so Cancel can restore it.
        /// </summary>
        bool[] checkedOptions = { false, true};
        bool[] oldCheckedOptions = { false, true};
        List<NotificationAdapter.NotificationItem> items;
        LinearLayoutManager layoutManager;
        NotificationRecyclerViewListener listener;
        Android.OS.Handler m_updateTimelineHandler;
        Action m_updateTimelineAction;
        
        /// <summary>
        /// Pending load-more callbacks and the refresh thread both touch the view and Activity, so
        /// they are cancelled here once the view is gone.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
        
            if (m_updateTimelineHandler != null && m_updateTimelineAction != null)
            {
                m_updateTimelineHandler.RemoveCallbacks(m_updateTimelineAction);
            }
        
            if (m_refreshThread != null)
            {
                // Interrupt wakes the thread sleeping in RefreshList, which then returns before it
                // posts back to a torn-down Activity.
                m_refreshThread.Interrupt();
            }
        }
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        
        int CalculateUnreadNumber()
        {
            // Counts items with Read == false; a null entry (the loading row or the empty-list
            // row) is not an item and is left out.
            return m_adapter.Items.FindAll(o => o != null && o.Read == false).Count;
        }
        
        /// <summary>
        /// Casts Activity to MainActivity, so this fragment can only be hosted there.
        /// </summary>
        void UpdateUnreadCounter()
        {
            ((MainActivity)Activity).UpdateNotificationUnreadCounter(CalculateUnreadNumber());
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.FragmentNotificationList, container, false);
        
            HasOptionsMenu = true;
        
            m_recyclerView = view.FindViewById<AutofitRecyclerView>(Resource.Id.RecyclerView);
        
            items = new List<NotificationAdapter.NotificationItem>();
        
            Random rnd = new Random();
            
            //fill a list with 20 notifications for dev purpose
            for (int i = 0; i < 20; i++)
            {
                // Read is random with roughly even odds, so the initial unread count differs on
                // every launch.
                items.Add(new NotificationAdapter.NotificationItem()
                {
                    Read = rnd.Next(100) < 50, Header = "Notification " + (i+1), Description = "This is a short description of the notification", TimeReceived= DateTime.Now
                });
            }
        
            layoutManager = new LinearLayoutManager(Activity);
            listener = new NotificationRecyclerViewListener(layoutManager);
        
            // Runs at most once per load, because the listener sets its loading flag after raising
            // the event and clears it only through SetLoadingState(false) below.
            listener.LoadMoreEvent += (s, e) =>
            {
                //adds loading view
                m_adapter.Items.Add(null);
                // A null item marks the loading row at the end of the list; it must be taken out
                // again before real items are appended.
                m_adapter.NotifyItemInserted(m_adapter.Items.Count - 1);
        
                //waits two seconds bc there isnt an actual web service implemented at the current time.
                m_updateTimelineHandler = new Android.OS.Handler();
                // Each load replaces the handler and action fields, so OnDestroyView can only
                // cancel the latest pending load.
                m_updateTimelineAction = () =>
                {
                    Random number = new Random();
                    var newItems = new List<NotificationAdapter.NotificationItem>();
                    // Read here on the UI thread, as swipes and undos change the list there while
                    // the items are generated off it.
                    int count = m_adapter.Items.Count;
        
                    Task.Factory.StartNew(() =>
                    {
                        // Count - 1 leaves out the loading row, so headers carry on from the
                        // previous last item: with 20 real items plus the loading row, i runs from
                        // 20 to 39 and headers read "Notification 21" to "Notification 40".
                        for (int i = count - 1; i < count - 1 + 20; i++)
                        {
                            newItems.Add(new NotificationAdapter.NotificationItem()
                            {
                                Read = number.Next(100) < 50, Header = "Notification " + (i + 1), Description = "This is a short description of the notification", TimeReceived = DateTime.Now
                            });
                        }
                    }).ContinueWith(task =>
                    {
        
                        // Adapter changes and notifications have to happen on the UI thread.
                        Activity.RunOnUiThread(() =>
                        {
                            //remove loading view
                            m_adapter.Items.RemoveAt(m_adapter.Items.Count - 1);
                            // After RemoveAt, Count equals the index the loading row had: with 21
                            // entries, it was at position 20 and Count is now 20.
                            m_adapter.NotifyItemRemoved(m_adapter.Items.Count);
                            
                            //get start position
                            int startPosition = m_recyclerView.GetAdapter().ItemCount;
        
                            //add range of items (more efficient than adding each one individualy)
                            m_adapter.Items.AddRange(newItems);
        
                            //notify all those items were added
                            m_adapter.NotifyItemRangeInserted(startPosition, newItems.Count);
        
                            // Runs after the new items are added, so the count
                            // includes them.
                            UpdateUnreadCounter();
        
                            //set loading to false in order to keep listening for more events
                            listener.SetLoadingState(false);
                        });
                    });
                };
                // Fires 2000 ms later on the thread that created the handler, here the UI thread.
                m_updateTimelineHandler.PostDelayed(m_updateTimelineAction, 2000);
        
            };
        
            //add listener of recyclerview
            m_recyclerView.AddOnScrollListener(listener);
        
            // The same LinearLayoutManager is given to the scroll listener, which needs it to find
            // the first visible position.
            m_recyclerView.SetLayoutManager(layoutManager);
        
            m_adapter = new NotificationAdapter(Activity, items);
        
            m_adapter.ItemClick += ItemClick;
        
            m_recyclerView.SetAdapter(m_adapter);
        
            // CallBack reads the adapter from the RecyclerView in its constructor, so it must be
            // created after SetAdapter above.
            var callBack = new CallBack(m_recyclerView, this);
        
            ItemTouchHelper itemTouchHelper = new ItemTouchHelper(callBack);
        
            itemTouchHelper.AttachToRecyclerView(m_recyclerView);
        
            m_swipeRefresh = view.FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeRefresh);
        
            m_swipeRefresh.SetColorSchemeResources(Resource.Color.melon, Resource.Color.atlantis, Resource.Color.robinsEgg);
        
            m_swipeRefresh.Refresh += RefreshList;
        
            // The unread count is pushed once when the view is built and again after every
            // load-more and every tap.
            UpdateUnreadCounter();
        
            return view;
        }
        
        void ItemClick(object sender, int e)
        {
            // e is the adapter position of the tapped item.
            var item = m_adapter.Items[e];
        
            //set item as read
            item.Read = true;
        
            m_adapter.NotifyItemChanged(e);

            UpdateUnreadCounter();
        
            //start notification information activity
            Activity.StartActivity(typeof(NotificationInformationActivity));
        }
        
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
        
            // Cleared first so menu items added by the host or another fragment do not sit
            // alongside this fragment's menu.
            menu.Clear();
        
            inflater.Inflate(Resource.Menu.MenuNotificationList, menu);
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
        
            int id = item.ItemId;
        
            if (id == Resource.Id.action_filter)
            {
                var alertDialog = new AlertDialog.Builder(Activity);
        
                alertDialog.SetTitle("Filter Notifications.");
        
                for (int i = 0; i < checkedOptions.Length; i++)
                {
                    // Snapshot taken before the dialog edits checkedOptions in place, so Cancel
                    // can roll the changes back.
                    oldCheckedOptions[i] = checkedOptions[i];
                }
        
                // The dialog writes into checkedOptions directly as boxes are ticked; this handler
                // keeps the array in step.
                alertDialog.SetMultiChoiceItems(filterOptions, checkedOptions, (s, e) =>
                {
                    checkedOptions[e.Which] = e.IsChecked;
                });
        
                alertDialog.SetPositiveButton("Filter", (s, e) =>
                {
        
                });
        
                alertDialog.SetNegativeButton("Cancel", (s, e) =>
                {
                    for (int i = 0; i < checkedOptions.Length; i++)
                    {
                        checkedOptions[i] = oldCheckedOptions[i];
                    }
                });
        
                alertDialog.Create().Show();
        
                return true;
            }
        
            return base.OnOptionsItemSelected(item);
        }
        
        /// <summary>
        /// Simulated refresh: waits three seconds on a background thread, then stops the spinner on
        /// the UI thread. The list itself is not changed.
        /// </summary>
        void RefreshList(object sender, EventArgs e)
        {
            m_refreshThread = new Thread(() =>
            {
                try { Thread.Sleep(3000); } catch (ThreadInterruptedException) { return; }
        
                Activity.RunOnUiThread(() =>
                {
                    m_swipeRefresh.Refreshing = false;
                });
            });
        
            m_refreshThread.Start();
        
        }
        
        /// <summary>
        /// Raises LoadMoreEvent once the last adapter position is visible. The loading flag stops
        /// repeat events until the owner calls SetLoadingState(false).
        /// </summary>
        class NotificationRecyclerViewListener : RecyclerView.OnScrollListener
        {
            bool loading = false;
            LinearLayoutManager layoutManager;
            public delegate void LoadMoreNotificationEventHandler(object sender, EventArgs e);
            public event LoadMoreNotificationEventHandler LoadMoreEvent;
        
            public void SetLoadingState(bool loadingState)
            {
                loading = loadingState;
            }
        
            public NotificationRecyclerViewListener(LinearLayoutManager manager)
            {
                layoutManager = manager;
            }
        
            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                //When scrolling recyclerview check the childs.
                base.OnScrolled(recyclerView, dx, dy);
        
                var visibleItemCount = recyclerView.ChildCount;
                var totalItemCount = recyclerView.GetAdapter().ItemCount;
                var pastVisiblesItems = layoutManager.FindFirstVisibleItemPosition();
        
                //if total amount of items currently loaded is equal to the last one and loading is false
                //it means the user is at the bottom so it should load more items.
                if (!loading)
                {
                    // Example: with 21 items, first visible position 15 and 6 rows attached, 15 +
                    // 6 = 21 ≥ 21, so the bottom has been reached.
                    if ((visibleItemCount + pastVisiblesItems) >= totalItemCount)
                    {
                        //call evetn so it can fetch more data
                        LoadMoreEvent(this, null);
        
                        // Set only after the event is raised; the handler has to clear it again or
                        // scrolling never loads more.
                        loading = true;
                    }
                }
            }
        }
        
        //To support swipe events on items on the recyclerview
        class CallBack : ItemTouchHelper.Callback
        {
            AutofitRecyclerView recyclerView;
            NotificationAdapter adapter;
            NotificationList fragment;
            Bitmap greaterIcon, lessIcon;
        
            public CallBack(AutofitRecyclerView recyclerView, NotificationList fragment)
            {
                this.recyclerView = recyclerView;
                this.fragment = fragment;
                adapter = recyclerView.GetAdapter() as NotificationAdapter;
            }
        
            public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                var itemView = viewHolder.ItemView;
                Paint paint = new Paint();
        
                // dX > 0 is a swipe toward the right: the background is painted from the left edge
                // across the revealed width.
                if (dX > 0)
                {
                    if (greaterIcon == null)
                    {
                        //left to right
                        greaterIcon = BitmapFactory.DecodeResource(recyclerView.Context.Resources, Resource.Drawable.ChevronRight);
                    }
        
        
                    paint.SetARGB(255, 27, 55, 82);
        
                    c.DrawRect(itemView.Left, itemView.Top, dX, itemView.Bottom, paint);
        
                    // The icon sits 16 dp in from the left edge and is centred vertically: (height
                    // − icon height) / 2 below the top.
                    c.DrawBitmap(greaterIcon, itemView.Left + TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, recyclerView.Context.Resources.DisplayMetrics), itemView.Top + (itemView.Bottom - itemView.Top - greaterIcon.Height) / 2, paint);
                }
                else
                {
                    if (lessIcon == null)
                    {
                        //right to left
                        lessIcon = BitmapFactory.DecodeResource(recyclerView.Context.Resources, Resource.Drawable.ChevronRight);
                    }
        
                    paint.SetARGB(255, 27, 55, 82);
        
                    // dX is negative here, so Right + dX is where the revealed strip starts.
                    c.DrawRect(itemView.Right + dX, itemView.Top, itemView.Right, itemView.Bottom, paint);
        
                    c.DrawBitmap(lessIcon, itemView.Right - TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, recyclerView.Context.Resources.DisplayMetrics) - lessIcon.Width, itemView.Top + (itemView.Bottom - itemView.Top - lessIcon.Height) / 2, paint);
                }
        
                base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
            }
        
            public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
            {
                return true;
            }
        
            /// <summary>
            /// Removes the swiped item and keeps it for undo. position is read before the removal
            /// because it is also the place the undo puts the item back.
            /// </summary>
            public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
            {
                //retrieves posistion item was clicked
                int position = viewHolder.AdapterPosition;
        
                //save to a temporary variable in case user wants to undo this action; each
                //snackbar's undo keeps its own item
                var backUpItem = adapter.Items[position];
        
                if(direction == ItemTouchHelper.Start)
                {
                    Console.WriteLine("Swiped Start");
                }
        
                if (direction == ItemTouchHelper.End)
                {
                    Console.WriteLine("Swiped End");
                }
        
                adapter.Items.RemoveAt(position);
        
                //notify adapter one item was swiped out
                adapter.NotifyItemRemoved(position);
        
                //prevent notification inbox from being empty partially.
                //index zero is bc its the last position left on the list inbox wise
                if(adapter.Items.Count == 0)
                {
                    // When the last item is removed, a null placeholder row is added so the list
                    // is never empty.
                    adapter.Items.Add(null);
                    adapter.NotifyItemInserted(0);
                }
                fragment.UpdateUnreadCounter();
        
                //alert user of notification being archived
                if(backUpItem != null)
                {
                    Snackbar snack = Snackbar.Make(recyclerView, "Notification Archived", Snackbar.LengthLong);
        
                    snack.SetAction("UNDO", (e) =>
                    {
                        //remove loading dummy/list is empty notification item
                        if(adapter.Items[0] == null)
                        {
                            // Removes the placeholder before re-inserting, so the restored item
                            // lands at its old index rather than beside a null row.
                            adapter.Items.RemoveAt(0);
                            adapter.NotifyItemRemoved(0);
                        }
        
                        //if user wants to undo the action
                        adapter.Items.Insert(position, backUpItem);
                        adapter.NotifyItemInserted(position);
                        fragment.UpdateUnreadCounter();
                    });
        
                    snack.SetActionTextColor(Color.Rgb(14, 181, 126));
                    snack.Show();
                }
            }
        
            //Defines swipe directions - Start and End to call OnSwipe Method
            public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                // Swipes toward the start or the end both archive; drag flags are 0, so OnMove is
                // never used to reorder.
                var swipeFlagsLR = ItemTouchHelper.Start | ItemTouchHelper.End;
        
                return MakeMovementFlags(0, swipeFlagsLR);
            }
        }
    }
}
