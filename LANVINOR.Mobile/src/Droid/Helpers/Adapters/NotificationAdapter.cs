using System;
using System.Collections.Generic;

using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Lists the notifications, unread ones marked. A null entry in Items stands for the loading
    /// row at the end of the list; every other entry is a notification.
    /// </summary>
    class NotificationAdapter : RecyclerView.Adapter
    {
        public class NotificationItem
        {
            public bool Read;
            public string Header;
            public string Description;
            public DateTime TimeReceived;
        }

        /// <summary>
        /// Public: the fragment adds and removes entries (and the null loader entry) itself, so it
        /// raises the matching Notify call after each change.
        /// </summary>
        public List<NotificationItem> Items;

        /// <summary>
        /// Raised with the position of the tapped notification in Items. The loading row has no
        /// click handler.
        /// </summary>
        public event EventHandler<int> ItemClick;

        const int VIEW_ITEM = 0;
        const int VIEW_LOAD = 1;

        class ViewHolder : RecyclerView.ViewHolder
        {
            public View Unread;
            public TextView Header;
            public TextView Description;
            public TextView TimeReceived;

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Unread = view.FindViewById<View>(Resource.Id.notification_unread);
                Header = view.FindViewById<TextView>(Resource.Id.notification_header);
                Description = view.FindViewById<TextView>(Resource.Id.notification_description);
                TimeReceived = view.FindViewById<TextView>(Resource.Id.notification_time);
                // AdapterPosition is read at click time, so the position stays right after rows
                // are swiped away or loaded.
                view.Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
            }
        }

        class LoadingViewHolder : RecyclerView.ViewHolder
        {
            public ProgressBar Progress;

            public LoadingViewHolder(View view) : base(view)
            {
                Progress = view.FindViewById<ProgressBar>(Resource.Id.notification_progress);
            }
        }

        private void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        private Activity m_context;

        public NotificationAdapter(Activity context, List<NotificationItem> items)
        {
            m_context = context;
            Items = items;
        }

        public override int GetItemViewType(int position)
        {
            return Items[position] == null ? VIEW_LOAD : VIEW_ITEM;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ViewHolder)
            {
                ViewHolder viewHolder = holder as ViewHolder;
                NotificationItem item = Items[position];
                viewHolder.Unread.Visibility = item.Read ? ViewStates.Gone : ViewStates.Visible;
                viewHolder.Header.Text = item.Header;
                viewHolder.Description.Text = item.Description;
                viewHolder.TimeReceived.Text = GlobalHelperMethods.GetTimeAgo(item.TimeReceived);
            }
            else
            {
                (holder as LoadingViewHolder).Progress.Indeterminate = true;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_ITEM)
            {
                return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.notification_item, parent, false), OnClick);
            }
            else
            {
                return new LoadingViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.notification_loader, parent, false));
            }
        }

        public override int ItemCount
        {
            get
            {
                return Items.Count;
            }
        }
    }
}
