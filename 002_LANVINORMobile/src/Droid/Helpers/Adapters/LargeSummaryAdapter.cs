using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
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
    class LargeSummaryAdapter : RecyclerView.Adapter
    {
        public List<GeneralLargeSummaryWidget.ValueSettings> Items;

        private Activity m_context;
        private SiteWidgetAdapter m_adapter;
        private SiteWidgets siteWidgets;

        public LargeSummaryAdapter(Activity context, SiteWidgetAdapter adapter, List<GeneralLargeSummaryWidget.ValueSettings> items, SiteWidgets siteWidgets)
        {
            m_context = context;
            m_adapter = adapter;
            Items = items;
            this.siteWidgets = siteWidgets;
        }

        public override int ItemCount
        {
            get
            {
                return Items.Count;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.large_summary_item, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;
            GeneralLargeSummaryWidget.ValueSettings item = Items[position];

            viewHolder.Name.Text = item.Name;

            ShapeDrawable valueBG;
            string valueStr;
            bool clickableValue;
            Color valueColor;

            WidgetHelper.GetWidgetValueItem(item.Value, m_context, m_adapter, siteWidgets, out valueStr, out clickableValue, out valueColor, out valueBG);
            viewHolder.Value.SetTextColor(valueColor);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                viewHolder.Value.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                viewHolder.Value.TextFormatted = Html.FromHtml(valueStr);
            }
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
