/*
 * Feeds the RecyclerView inside a summary widget with one name-and-value row per entry in Items.
 * The value text is written by the inherited ShowValue, which is given an empty string as its
 * third argument.
 */
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Inner adapter of the large summary widget: one row per value, its name above the value in
    /// large text. The values are only shown; nothing is clickable.
    /// </summary>
    class LargeSummaryAdapter : SiteWidgetItemsAdapter
    {
        public List<GeneralLargeSummaryWidget.ValueSettings> Items;

        /// <summary>
        /// The base keeps the context, the outer widget adapter and siteWidgets; m_context and
        /// ShowValue both come from it.
        /// </summary>
        public LargeSummaryAdapter(Activity context, SiteWidgetAdapter adapter, List<GeneralLargeSummaryWidget.ValueSettings> items, SiteWidgets siteWidgets) : base(context, adapter, siteWidgets)
        {
            Items = items;
        }

        /// <summary>
        /// Items must not be null, since its count is read on every layout pass.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return Items.Count;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false, so the RecyclerView adds the row to the parent itself.
            return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.large_summary_item, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;
            GeneralLargeSummaryWidget.ValueSettings item = Items[position];

            viewHolder.Name.Text = item.Name;
            // Both fields are set on every bind, so a recycled holder shows only the current
            // entry.
            ShowValue(viewHolder.Value, item.Value, "");
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Name;
            public TextView Value;

            public ViewHolder(View view) : base(view)
            {
                Name = view.FindViewById<TextView>(Resource.Id.large_summary_name);
                Value = view.FindViewById<TextView>(Resource.Id.large_summary_value);
            }
        }
    }
}
