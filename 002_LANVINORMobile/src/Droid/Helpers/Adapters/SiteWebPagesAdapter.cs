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
    /// Lists a site's web pages by category: an item with a null WebPage is the header of its
    /// WebPageCategory, and the pages of that category follow it.
    /// </summary>
    class SiteWebPagesAdapter : RecyclerView.Adapter
    {
        public List<SiteWebPageItem> Items;

        /// <summary>
        /// Raised with the position of the tapped page in Items. Header rows have no click
        /// handler, so the subscriber always finds a WebPage at that position.
        /// </summary>
        public event EventHandler<int> ItemClick;

        const int VIEW_HEADER = 0;
        const int VIEW_PAGE = 1;

        /// <summary>
        /// Shows a category name; it is not clickable.
        /// </summary>
        class HeaderViewHolder : RecyclerView.ViewHolder
        {
            public TextView CategoryName;

            public HeaderViewHolder(View view) : base(view)
            {
                CategoryName = view.FindViewById<TextView>(Resource.Id.web_page_category_name);
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView PageName;

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                PageName = view.FindViewById<TextView>(Resource.Id.web_page_name);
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

        public SiteWebPagesAdapter(Activity context, List<SiteWebPageItem> items)
        {
            m_context = context;
            Items = items;
        }

        public override int GetItemViewType(int position)
        {
            return Items[position].WebPage == null ? VIEW_HEADER : VIEW_PAGE;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is HeaderViewHolder)
            {
                (holder as HeaderViewHolder).CategoryName.Text = Items[position].WebPageCategory.Name;
            }
            else
            {
                (holder as ViewHolder).PageName.Text = Items[position].WebPage.Name;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_HEADER)
            {
                return new HeaderViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_web_page_header, parent, false));
            }
            else
            {
                return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_web_page_item, parent, false), OnClick);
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
