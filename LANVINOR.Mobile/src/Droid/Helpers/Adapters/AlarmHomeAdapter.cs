/*
 * Feeds a RecyclerView with event items, showing each item's site name and latest event text, or a
 * single placeholder row when the list is empty. Both the item count and the view type switch on
 * whether Items is empty. An empty list yields one type-0 row built from the empty layout, and a
 * non-empty list yields one type-1 row per item. Each row's click handlers pass its adapter
 * position through OnClick and OnMoreClick to the public ItemClick and MoreClick events.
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
    class AlarmHomeAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Read live on every count, type and bind call, so replacing or emptying this list changes
        /// what the adapter reports, including whether the placeholder row is shown.
        /// </summary>
        public List<EventItem> Items;
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> MoreClick;

        class EmptyViewHolder : RecyclerView.ViewHolder
        {
            private View m_view;

            public EmptyViewHolder(View view) : base(view)
            {
                m_view = view;
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            private View view;

            public TextView TextView;
            public TextView SiteName;

            /// <summary>
            /// The handlers read AdapterPosition when the click happens rather than capturing a
            /// position now, so a recycled holder reports the row it currently shows.
            /// </summary>
            public ViewHolder(View view, Action<int> listener, Action<int> moreListener) : base(view)
            {
                this.view = view;
                TextView = view.FindViewById<TextView>(Resource.Id.item_title);
                SiteName = view.FindViewById<TextView>(Resource.Id.text_site_name);
                view.FindViewById<ImageButton>(Resource.Id.rippleView).Click += (object sender, EventArgs e) => { moreListener(AdapterPosition); };
                view.FindViewById<RelativeLayout>(Resource.Id.expandLayout).Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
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

        public AlarmHomeAdapter(Activity context, List<EventItem> items)
        {
            m_context = context;
            Items = items;
        }

        public override int GetItemViewType(int position)
        {
            // The position is not used: with an empty list every position is type 0 and otherwise
            // type 1, which matches the single placeholder row that ItemCount reports.
            return this.Items.Count == 0 ? 0 : 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int itemViewType = GetItemViewType(position);
            switch (itemViewType)
            {
                case 0:
                    break;
                case 1:
                    AlarmHomeAdapter.ViewHolder viewHolder = holder as AlarmHomeAdapter.ViewHolder;
                    viewHolder.SiteName.Text = Items[position].Site.Name;
                    // For example, the title "Door open" and the description "Front gate" display
                    // as "Most Recent: Door open" on one line and "Front gate" on the next.
                    viewHolder.TextView.Text = "Most Recent: " + Items[position].Title + "\n" + Items[position].Description;
                    break;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
			if (viewType == 1)
			{
				return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.helper_item, parent, false), OnClick, OnMoreClick);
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
                // An empty list still reports one row, so the placeholder view appears.
                return this.Items.Count == 0 ? 1 : this.Items.Count;
            }
        }
    }
}
