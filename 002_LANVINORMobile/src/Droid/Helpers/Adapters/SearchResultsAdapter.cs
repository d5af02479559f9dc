using System;
using System.Collections.Generic;

using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Mobile.DataTypes;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Lists search results by group: an item whose SearchType.Type is 0 is the header of its
    /// group, and the items of Type 1 that follow it are the results of that group.
    /// </summary>
    class SearchResultsAdapter : RecyclerView.Adapter
    {
        public List<SearchItem> Items;

        /// <summary>
        /// Raised with the position of the tapped result in Items. Header rows have no click
        /// handler.
        /// </summary>
        public event EventHandler<int> ItemClick;

        const int VIEW_HEADER = 0;
        const int VIEW_ITEM = 1;

        /// <summary>
        /// Shows a group name; it is not clickable.
        /// </summary>
        class HeaderViewHolder : RecyclerView.ViewHolder
        {
            public TextView Header;

            public HeaderViewHolder(View view) : base(view)
            {
                Header = view.FindViewById<TextView>(Resource.Id.search_header);
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Header;

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Header = view.FindViewById<TextView>(Resource.Id.search_item);
                // AdapterPosition is read at click time, so the position stays right after the
                // items change.
                view.Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
            }
        }

        private void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        private Activity m_context;

        public SearchResultsAdapter(Activity context, List<SearchItem> items)
        {
            m_context = context;
            Items = items;
        }

        public override int GetItemViewType(int position)
        {
            return Items[position].SearchType.Type == 0 ? VIEW_HEADER : VIEW_ITEM;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is HeaderViewHolder)
            {
                (holder as HeaderViewHolder).Header.Text = Items[position].Header;
            }
            else
            {
                (holder as ViewHolder).Header.Text = Items[position].Header;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_HEADER)
            {
                return new HeaderViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.search_results_header, parent, false));
            }
            else
            {
                return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.search_results_item, parent, false), OnClick);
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
