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
    /// Shows one card per kind of event with its count and latest time. A null item is the update
    /// card, which has no buttons and so raises neither ItemClick nor MoreClick.
    /// </summary>
    class HomeCardAdapter : RecyclerView.Adapter
    {
        public List<HomeEventItem> EventItems;
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> MoreClick;

        /// <summary>
        /// Holds the update card; it binds nothing.
        /// </summary>
        class UpdateViewHolder : RecyclerView.ViewHolder
        {
            public UpdateViewHolder(View view) : base(view)
            {
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public TextView Count;
            public TextView Latest;

            public ViewHolder(View view, Action<int> listener, Action<int> moreListener) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.card_title);
                Count = view.FindViewById<TextView>(Resource.Id.card_count);
                Latest = view.FindViewById<TextView>(Resource.Id.card_latest);
                // AdapterPosition is read at click time, so the position stays right after a card
                // is removed.
                view.FindViewById<LinearLayout>(Resource.Id.card_layout).Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
                view.FindViewById<ImageButton>(Resource.Id.card_more).Click += (object sender, EventArgs e) => { moreListener(AdapterPosition); };
            }
        }

        private void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        private void OnMoreClick(int position)
        {
            if (MoreClick != null)
                MoreClick(this, position);
        }

        private Activity m_context;

        public HomeCardAdapter(Activity context, List<HomeEventItem> items)
        {
            m_context = context;
            EventItems = items;
        }

        /// <summary>
        /// Takes the card at position off the list.
        /// </summary>
        public void Remove(int position)
        {
            EventItems.RemoveAt(position);
            NotifyItemRemoved(position);
        }

        public override int GetItemViewType(int position)
        {
            // 0 for the update card, 1 for an event card.
            return EventItems[position] == null ? 0 : 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (GetItemViewType(position) == 1)
            {
                ViewHolder viewHolder = holder as ViewHolder;
                HomeEventItem item = EventItems[position];
                viewHolder.Title.Text = item.EventType == PublicEnums.EventType.Alarm ? "Alarms" : "Reports";
                viewHolder.Count.Text = item.NumberOfEvents.ToString();
                viewHolder.Latest.Text = "Latest: " + item.LatestEvent.ToString("dd MMM hh:mm tt");
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 1)
            {
                return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.home_card_item, parent, false), OnClick, OnMoreClick);
            }
            else
            {
                return new UpdateViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.home_update_card, parent, false));
            }
        }

        public override int ItemCount
        {
            get
            {
                return EventItems.Count;
            }
        }
    }
}
