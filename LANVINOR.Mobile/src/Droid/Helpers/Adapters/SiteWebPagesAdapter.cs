using System.Collections.Generic;

using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using LANVINOR.Mobile.DataTypes;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Lists a site's web pages by category: an item with a null WebPage is the header of its
    /// WebPageCategory, and the pages of that category follow it.
    /// </summary>
    class SiteWebPagesAdapter : HeaderItemsAdapter<SiteWebPageItem>
    {
        public SiteWebPagesAdapter(Activity context, List<SiteWebPageItem> items) : base(context, items)
        {
        }

        protected override bool IsHeader(SiteWebPageItem item)
        {
            return item.WebPage == null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            SiteWebPageItem item = Items[position];
            (holder as TextViewHolder).Text.Text = IsHeader(item) ? item.WebPageCategory.Name : item.WebPage.Name;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_HEADER)
            {
                return new TextViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_web_page_header, parent, false), Resource.Id.web_page_category_name, null);
            }
            else
            {
                return new TextViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_web_page_item, parent, false), Resource.Id.web_page_name, OnClick);
            }
        }
    }
}
