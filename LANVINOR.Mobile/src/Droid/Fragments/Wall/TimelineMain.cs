/*
 * Shows a timeline in a RecyclerView backed by UnlimitedAdapter, filled from SharedBackend on
 * background tasks in pages of ten items. The first page and each swipe-to-refresh replace the
 * whole list. Reaching the end of the list makes the nested scroll listener raise LoadMoreEvent.
 * That appends a null loader row and requests the page starting just before the last real item,
 * and LoadTimelineItems later swaps the loader row for the results. The listener's loading flag
 * blocks further requests until SetLoaded is called. The host MainActivity's shared floating
 * button scrolls back to the top; its Click handler is attached in OnCreateView and detached in
 * OnDestroyView. Tapping a row's comments area opens a full-screen dialog that loads that item's
 * comments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Mobile.DataTypes;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Mobile.Droid.Helpers;
using LANVINOR.Mobile.Droid.Helpers.Adapters;
using static Android.Support.V7.Widget.RecyclerView;
using static Android.Support.Design.Widget.FloatingActionButton;
using static System.DateTime;

namespace LANVINOR.Mobile.Droid.Fragments.Wall
{
    public class TimelineMain : Android.Support.V4.App.Fragment
    {
        private View m_view;
        private RecyclerView m_recyclerView;
        private LinearLayoutManager m_layoutManager;
        private UnlimitedAdapter m_adapter;
        private SwipeRefreshLayout m_swipeRefresh;
        /// <summary>
        /// Handler and action are kept in fields so OnDestroyView can cancel a page request that is
        /// still queued; each LoadMoreEvent replaces both.
        /// </summary>
        private Handler m_updateTimelineHandler;
        private Action m_updateTimelineAction;
        private Android.Support.Design.Widget.FloatingActionButton m_fab;
        private CustomRecyclerListener m_onScrollListener;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Removes only the most recently posted page request, since that request would touch
            // the adapter after the views are gone.
            if (m_updateTimelineHandler != null && m_updateTimelineAction != null)
            {
                m_updateTimelineHandler.RemoveCallbacks(m_updateTimelineAction);
            }
            ((MainActivity)Activity).Fab.Click -= FabTopClick;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.fragment_wall_timeline_main, container, false);

            m_recyclerView = m_view.FindViewById<RecyclerView>(Resource.Id.timelineRecycler);

            // The button belongs to the activity and outlives this view, so the handler added here
            // must be removed in OnDestroyView; otherwise each recreated view would stack another
            // handler.
            m_fab = ((MainActivity)Activity).Fab;

            m_fab.Click += FabTopClick;
            
            m_layoutManager = new LinearLayoutManager(Activity);

            m_onScrollListener = new CustomRecyclerListener(m_layoutManager, m_fab);
            m_onScrollListener.LoadMoreEvent += (sender, e) =>
            {
                // A null entry is the loader row, because the adapter's GetItemViewType maps null
                // to the loader layout; Count - 1 is its index.
                m_adapter.Items.Add(null);
                m_adapter.NotifyItemInserted(m_adapter.Items.Count - 1);

                // Post queues the request on the looper of the thread that builds the Handler,
                // which is the UI thread during scroll callbacks, so the request runs after the
                // loader row is in place.
                m_updateTimelineHandler = new Handler();
                m_updateTimelineAction = (() =>
                {
                    // The next page starts one second before the oldest item shown. Example: an
                    // oldest item at 14:30:00 asks for up to 10 items from 14:29:59 back. An empty
                    // timeline would have no item at Count - 2.
                    LoadTimelineItems(m_adapter.Items[m_adapter.Items.Count - 2].Time.AddSeconds(-1), 10, false);
                });
                m_updateTimelineHandler.Post(m_updateTimelineAction);

                
            };
            m_recyclerView.AddOnScrollListener(m_onScrollListener);
            m_recyclerView.SetLayoutManager(m_layoutManager);

            // The LoadMoreEvent lambda reads m_adapter only when it runs, so assigning the field
            // here, after the lambda is built, is enough.
            m_adapter = new UnlimitedAdapter(Activity, new List<TimelineItem>());
            m_adapter.ItemClick += AdapterItemClicked;
            m_adapter.CommentsClick += DisplayItemComments;
            m_recyclerView.SetAdapter(m_adapter);


            HelperMethods.ShowLoading(m_view);
            // The first page asks for ten items back from the current time and replaces the empty
            // list.
            LoadTimelineItems(Now, 10, true);



            m_swipeRefresh = m_view.FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);
            m_swipeRefresh.SetColorSchemeResources(Resource.Color.lanvinor_green_semi_transparent, Resource.Color.lanvinor_green, Resource.Color.lanvinor_grey);
            m_swipeRefresh.Refresh += Refresh;
            return m_view;
        }
        /// <summary>
        /// Runs the backend query on a thread-pool task, then hops to the UI thread, because views
        /// may be touched only there. When isReplace is true the whole list is swapped (first load
        /// and refresh). When it is false the results are appended, and a null loader row is
        /// assumed to be the last entry.
        /// </summary>
        private void LoadTimelineItems(DateTime startDate, int maxItems, bool isReplace)
        {
            // The lambda captures this local as an out argument, so the continuation sees the list
            // the backend assigned.
            List<TimelineItem> items = new List<TimelineItem>();
            Task.Factory.StartNew(() => SharedBackend.Instance.GetTimelineItems(startDate, maxItems, out items))
                .ContinueWith((task) =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        HelperMethods.DismissLoading(m_view);
                        if (task.Result == enResult.Success)
                        {
                            if (isReplace)
                            {
                                ((m_recyclerView.GetAdapter() as UnlimitedAdapter)).Items = items;
                                // Replacing the list object changes every position, so the whole
                                // data set is refreshed and the pull-to-refresh spinner is
                                // stopped.
                                m_recyclerView.GetAdapter().NotifyDataSetChanged();
                                m_swipeRefresh.Refreshing = false;
                            }
                            else
                            {
                                // The loader row is removed first, and after removal Count equals
                                // its old index: with 10 items plus the loader, Count goes from 11
                                // to 10 and NotifyItemRemoved(10) is sent.
                                m_adapter.Items.RemoveAt(m_adapter.Items.Count - 1);
                                m_adapter.NotifyItemRemoved(m_adapter.Items.Count);
                                // The old size is taken before AddRange so the inserted range
                                // starts at the old end: 10 items plus 10 new ones gives
                                // NotifyItemRangeInserted(10, 10). An empty page inserts nothing.
                                var listSize = m_recyclerView.GetAdapter().ItemCount;
                                (m_recyclerView.GetAdapter() as UnlimitedAdapter).Items.AddRange(items);
                                m_recyclerView.GetAdapter().NotifyItemRangeInserted(listSize, items.Count);
                                // Re-arms the scroll listener so the next time the list reaches
                                // its end, another page is requested.
                                m_onScrollListener.SetLoaded();
                            }
                            
                        }
                        else
                        {
                            // A failed page still stops the spinner, or drops its loader row and
                            // re-arms the scroll listener, so the user can try again.
                            if (isReplace)
                            {
                                m_swipeRefresh.Refreshing = false;
                            }
                            else
                            {
                                m_adapter.Items.RemoveAt(m_adapter.Items.Count - 1);
                                m_adapter.NotifyItemRemoved(m_adapter.Items.Count);
                                m_onScrollListener.SetLoaded();
                            }
                            // The helper can return null for some results, so a dialog is shown
                            // only when one is built.
                            Android.Support.V7.App.AlertDialog enResultDialog = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                            if (enResultDialog != null)
                            {
                                enResultDialog.Show();
                            }
                        }
                    });
                });
        }

        /// <summary>
        /// e is the adapter position of the row whose comments area was tapped. The dialog starts
        /// with an empty comment list, which LoadComments fills in the background.
        /// </summary>
        private void DisplayItemComments(object sender, int e)
        {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(Activity);

            // Declared before the close handler so the lambda can capture it; it is assigned by
            // Create before the user can press close.
            AlertDialog dialog = null;
            var commentView = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_comment, null);
            var data = m_adapter.Items[e];

            AutofitRecyclerView recyclerView = commentView.FindViewById<AutofitRecyclerView>(Resource.Id.commentsRecycler);
            // Each comment is a string array of name, text and time, the same shape the send
            // handler below adds.
            CommentPopUpAdapter adapter = new CommentPopUpAdapter(Activity, data, new List<string[]>());
            adapter.CloseClick += (s, ee) =>
            {
                dialog.Dismiss();
            };
            recyclerView.SetAdapter(adapter);

            int TimelineItemId = data.Id;
            LoadComments(recyclerView, commentView, TimelineItemId);

            // Send comment
            EditText commentText = commentView.FindViewById<EditText>(Resource.Id.commentText);
            
            commentText.EditorAction += (s, ee) =>
            {
                // Adds the typed text as a new row in the dialog's list, stamped with the current
                // time.
                adapter.AddItem(new string[] {"Jane Sample", commentText.Text, Now.ToString("dd MMM hh:mm tt")});

                // Scrolls to the row just added, then clears the field for the next comment.
                recyclerView.ScrollToPosition(adapter.ItemCount - 1);
                commentText.Text = "";
            };
            dialogBuilder.SetView(commentView);

            dialog = dialogBuilder.Create();
            
            // The enter and exit animation style is set before Show so it applies when the dialog
            // opens.
            dialog.Window.Attributes.WindowAnimations = (Resource.Style.DialogAnimation);

            var layout = new WindowManagerLayoutParams();
            // Copies the current window attributes, widens them to full width and height, and
            // applies them once the dialog is showing, so it fills the screen.
            layout.CopyFrom(dialog.Window.Attributes);
            layout.Width = WindowManagerLayoutParams.MatchParent;
            layout.Height = WindowManagerLayoutParams.MatchParent;
            dialog.Show();
            dialog.Window.Attributes = layout;
        }

        /// <summary>
        /// Follows the same pattern as LoadTimelineItems, with the loading overlay on the dialog's
        /// view. On success the fetched comments replace the adapter's list; on failure an error
        /// dialog is shown and the list stays empty.
        /// </summary>
        private void LoadComments(AutofitRecyclerView recyclerView, View commentView, int TimelineItemId)
        {
            List<string[]> comments = new List<string[]>();
            HelperMethods.ShowLoading(commentView);
            Task.Factory.StartNew(() => SharedBackend.Instance.GetCommentsForTimelineId(TimelineItemId, out comments))
                .ContinueWith((task) =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        HelperMethods.DismissLoading(commentView);
                        if (task.Result == enResult.Success)
                        {
                            (recyclerView.GetAdapter() as CommentPopUpAdapter).Items = comments;
                            recyclerView.GetAdapter().NotifyDataSetChanged();
                        }
                        else
                        {
                            Android.Support.V7.App.AlertDialog enResultDialog = HelperMethods.CreateEnResultErrorDialog(Activity, task.Result);
                            if (enResultDialog != null)
                            {
                                enResultDialog.Show();
                            }
                        }
                    });
                });
        }
        private void FabTopClick(object sender, EventArgs e)
        {
            // The button is shown only after scrolling past the first row, so this always moves
            // upward.
            m_recyclerView.SmoothScrollToPosition(0);
        }
        private void Refresh(object sender, EventArgs e)
        {
            LoadTimelineItems(Now, 10, true);
        }
        private void AdapterItemClicked(object sender, int e)
        {
            // e is zero-based, so the message numbers rows from one: position 0 reads "Unlimited
            // Item 1 Clicked".
            Snackbar.Make(m_view, "Unlimited Item " + (e + 1) + " Clicked", BaseTransientBottomBar.LengthLong)
                    .SetAction("Ok", s => { })
                    .Show();
        }

        /// <summary>
        /// Shows or hides the floating button and raises LoadMoreEvent when the list reaches its
        /// end; this check runs on every scroll callback.
        /// </summary>
        private class CustomRecyclerListener : RecyclerView.OnScrollListener
        {
            public delegate void LoadMoreEventHandler(object sender, EventArgs e);
            public event LoadMoreEventHandler LoadMoreEvent;
            public void SetLoaded() {
                loading = false;
            }

            FloatingActionButton fab;

            /// <summary>
            /// Starts false, is set after LoadMoreEvent is raised, and is cleared by SetLoaded, so
            /// only one page request is in flight at a time.
            /// </summary>
            bool loading;

            LinearLayoutManager layoutManager;

            public CustomRecyclerListener(LinearLayoutManager manager, FloatingActionButton fab) {
                layoutManager = manager;
                this.fab = fab;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy) {

                base.OnScrolled(recyclerView, dx, dy);

                // Hide or Show FAB depending on scroll position (Scrolled past first item)
                if (layoutManager.FindFirstVisibleItemPosition() > 0) {
                    // The button stays visible whenever the first visible position is above 0, and
                    // its icon is set to the up arrow each time.
                    fab.Show();
                    fab.SetImageResource(Resource.Drawable.arrow_up);
                } else {
                    fab.Hide();
                }

                // Load more data logic
                var visibleItemCount = recyclerView.ChildCount;
                var totalItemCount = recyclerView.GetAdapter().ItemCount;
                var pastVisiblesItems = layoutManager.FindFirstVisibleItemPosition();

                // The end is reached when the visible child count plus the first visible position
                // reaches the total: with 11 rows, the first visible at 7 and 4 on screen, 4 + 7 =
                // 11 fires the event.
                if (!loading && (visibleItemCount + pastVisiblesItems) >= totalItemCount) {
                    // The handler only posts the request, so the flag is set before the load can
                    // finish and call SetLoaded.
                    LoadMoreEvent(this, null);
                    loading = true;
                }
            }
        }
    }
}
