using System;
using System.Collections.Generic;

using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Base of the lists that show a header row followed by its items: Items holds both kinds of
    /// row in order, IsHeader tells them apart, and only item rows raise ItemClick.
    /// </summary>
    abstract class HeaderItemsAdapter<T> : RecyclerView.Adapter
    {
        public List<T> Items;

        /// <summary>
        /// Raised with the position of the tapped item row in Items. Header rows have no click
        /// handler, so the subscriber always finds an item at that position.
        /// </summary>
        public event EventHandler<int> ItemClick;

        protected const int VIEW_HEADER = 0;
        protected const int VIEW_ITEM = 1;

        /// <summary>
        /// A row that shows one text. Given a listener, the whole row is clickable; a header gets
        /// none.
        /// </summary>
        protected class TextViewHolder : RecyclerView.ViewHolder
        {
            public TextView Text;

            public TextViewHolder(View view, int textViewId, Action<int> listener) : base(view)
            {
                Text = view.FindViewById<TextView>(textViewId);
                // AdapterPosition is read at click time, so the position stays right after the
                // items change.
                if (listener != null)
                    view.Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
            }
        }

        protected void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        protected Activity m_context;

        protected HeaderItemsAdapter(Activity context, List<T> items)
        {
            m_context = context;
            Items = items;
        }

        protected abstract bool IsHeader(T item);

        public override int GetItemViewType(int position)
        {
            return IsHeader(Items[position]) ? VIEW_HEADER : VIEW_ITEM;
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
