/*
 * Feeds a RecyclerView with event cards from Items, choosing a full card or a placeholder row by
 * whether the entry is null. Each card holder wires three taps (card, acknowledge, more) to
 * private relays that raise the matching event with the row's position, and subscribers look the
 * event up in Items by that position. Remove and RemoveAll change Items and then send the matching
 * Notify call; a direct edit of the public Items needs its own Notify call, or the RecyclerView
 * shows stale rows.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using LANVINOR.Mobile.DataTypes;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Shows one card per event, with its site, title, description and time, an acknowledge
    /// button and a "more" button. A null item is the placeholder row, which raises nothing.
    /// </summary>
    class HomeShowMoreAdapter : RecyclerView.Adapter
    {
        public List<EventItem> Items;
        public event EventHandler<int> AcknowledgeClick;
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> MoreClick;

        class EmptyViewHolder : RecyclerView.ViewHolder
        {
            public EmptyViewHolder(View view) : base(view)
            {
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView SiteName;
            public TextView Title;
            public TextView Description;
            public TextView Time;

            public ViewHolder(View view, Action<int> listener, Action<int> acknowledgeListener, Action<int> moreListener) : base(view)
            {
                SiteName = view.FindViewById<TextView>(Resource.Id.alert_site);
                Title = view.FindViewById<TextView>(Resource.Id.alert_title);
                Description = view.FindViewById<TextView>(Resource.Id.alert_description);
                Time = view.FindViewById<TextView>(Resource.Id.alert_time);
                // AdapterPosition is read at click time, so the position stays right after cards
                // are removed or put back.
                view.FindViewById<LinearLayout>(Resource.Id.alert_card).Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
                view.FindViewById<Button>(Resource.Id.alert_acknowledge).Click += (object sender, EventArgs e) => { acknowledgeListener(AdapterPosition); };
                view.FindViewById<ImageButton>(Resource.Id.alert_more).Click += (object sender, EventArgs e) => { moreListener(AdapterPosition); };
            }
        }

        private void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        private void OnAcknowledgeClick(int position)
        {
            if (AcknowledgeClick != null)
                AcknowledgeClick(this, position);
        }

        private void OnMoreClick(int position)
        {
            if (MoreClick != null)
                MoreClick(this, position);
        }

        private Activity m_context;
        /// <summary>
        /// Layout inflated for every event card; it must contain the alert_* views the ViewHolder
        /// looks up.
        /// </summary>
        private int m_cardLayoutResId;

        public HomeShowMoreAdapter(Activity context, List<EventItem> items, int cardLayoutResId)
        {
            m_context = context;
            Items = items;
            m_cardLayoutResId = cardLayoutResId;
        }

        /// <summary>
        /// Takes the card at position off the list.
        /// </summary>
        public void Remove(int position)
        {
            // RemoveAt throws for a position outside 0 to Count-1; NotifyItemRemoved then animates
            // just that row away and shifts the positions of the rows below it.
            Items.RemoveAt(position);
            NotifyItemRemoved(position);
        }

        public void RemoveAll()
        {
            // Clear leaves no placeholder row either, so the list ends up empty.
            Items.Clear();
            // Every row is gone, so the whole data set is reported changed rather than row by row.
            NotifyDataSetChanged();
        }

        public override int GetItemViewType(int position)
        {
            // 0 for the placeholder row, 1 for an event card.
            return Items[position] == null ? 0 : 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Placeholder rows get nothing bound, since EmptyViewHolder has no views to fill.
            if (GetItemViewType(position) == 1)
            {
                ViewHolder viewHolder = holder as ViewHolder;
                EventItem item = Items[position];
                // Every event card needs a non-null Site, or this line throws.
                viewHolder.SiteName.Text = item.Site.Name;
                viewHolder.Title.Text = item.Title;
                viewHolder.Description.Text = item.Description;
                // For example, 2:05 PM on 3 March is shown as "03 Mar 02:05 PM"; hh is the 12-hour
                // clock, and month names and the AM/PM marker follow the current culture.
                viewHolder.Time.Text = item.Time.ToString("dd MMM hh:mm tt");
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 1)
            {
                // Only event cards get the three relays; the placeholder inflates empty_view and
                // wires no taps.
                return new ViewHolder(m_context.LayoutInflater.Inflate(m_cardLayoutResId, parent, false), OnClick, OnAcknowledgeClick, OnMoreClick);
            }
            else
            {
                return new EmptyViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.empty_view, parent, false));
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
