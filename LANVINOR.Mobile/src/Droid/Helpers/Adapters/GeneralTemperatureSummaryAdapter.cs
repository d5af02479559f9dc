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
    /// Inner adapter of the temperature summary widget: one row per temperature with its name and
    /// value, and below them its minimum, maximum, average and trend, each shown only when the
    /// temperature has it. The values are only shown; nothing is clickable.
    /// </summary>
    class GeneralTemperatureSummaryAdapter : SiteWidgetItemsAdapter
    {
        public List<GeneralTemperatureSummaryWidget.TemperatureSettings> Items;

        public GeneralTemperatureSummaryAdapter(Activity context, SiteWidgetAdapter adapter, List<GeneralTemperatureSummaryWidget.TemperatureSettings> items, SiteWidgets siteWidgets) : base(context, adapter, siteWidgets)
        {
            Items = items;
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
            return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.general_temperature_summary_item, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;
            GeneralTemperatureSummaryWidget.TemperatureSettings item = Items[position];

            viewHolder.Name.Text = item.Name;

            PopulateValueTextView(viewHolder.Value, item.Value, "");
            PopulateValueTextView(viewHolder.Minimum, item.Minimum, "Min ");
            PopulateValueTextView(viewHolder.Maximum, item.Maximum, "Max ");
            PopulateValueTextView(viewHolder.Average, item.Average, "Avg ");
            PopulateValueTextView(viewHolder.Trend, item.Trend, "Trend ");
        }

        /// <summary>
        /// Shows the element's value after the label, or hides the view when the temperature has
        /// no such element. Both branches set the visibility, because recycled views keep it.
        /// </summary>
        private void PopulateValueTextView(TextView textView, WidgetElement element, string label)
        {
            if (element == null)
            {
                textView.Visibility = ViewStates.Gone;
                return;
            }

            textView.Visibility = ViewStates.Visible;
            ShowValue(textView, element, label);
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Name;
            public TextView Value;
            public TextView Minimum;
            public TextView Maximum;
            public TextView Average;
            public TextView Trend;

            public ViewHolder(View view) : base(view)
            {
                Name = view.FindViewById<TextView>(Resource.Id.temperature_name);
                Value = view.FindViewById<TextView>(Resource.Id.temperature_value);
                Minimum = view.FindViewById<TextView>(Resource.Id.temperature_minimum);
                Maximum = view.FindViewById<TextView>(Resource.Id.temperature_maximum);
                Average = view.FindViewById<TextView>(Resource.Id.temperature_average);
                Trend = view.FindViewById<TextView>(Resource.Id.temperature_trend);
            }
        }
    }
}
