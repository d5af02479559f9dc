using System.Collections.Generic;

using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using LANVINOR.Mobile.DataTypes;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Lists search results by group: an item whose SearchType.Type is 0 is the header of its
    /// group, and the items of Type 1 that follow it are the results of that group.
    /// </summary>
    class SearchResultsAdapter : HeaderItemsAdapter<SearchItem>
    {
        public SearchResultsAdapter(Activity context, List<SearchItem> items) : base(context, items)
        {
        }

        protected override bool IsHeader(SearchItem item)
        {
            return item.SearchType.Type == 0;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as TextViewHolder).Text.Text = Items[position].Header;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_HEADER)
            {
                return new TextViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.search_results_header, parent, false), Resource.Id.search_header, null);
            }
            else
            {
                return new TextViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.search_results_item, parent, false), Resource.Id.search_item, OnClick);
            }
        }
    }
}
