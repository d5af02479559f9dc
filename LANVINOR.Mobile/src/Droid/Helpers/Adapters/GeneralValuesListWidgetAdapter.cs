using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Inner adapter of the values list widget: one row per value with its name, its value, a bar
    /// when the value has a bar graph point, and a graph button when it has a quick graph.
    /// </summary>
    class GeneralValuesListWidgetAdapter : SiteWidgetItemsAdapter
    {
        public List<GeneralValuesListWidget.ValueSettings> ValueItems;

        /// <summary>
        /// Raised with the position of the tapped value, which is also its index into ValueItems.
        /// </summary>
        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Raised with the position of the value whose graph button was tapped.
        /// </summary>
        public event EventHandler<int> ShowGraphClick;

        private void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        private void OnShowGraphClick(int position)
        {
            ShowGraphClick?.Invoke(this, position);
        }

        /// <summary>
        /// Removes every subscriber, so a recycled adapter does not keep the handlers of the
        /// widget it showed before.
        /// </summary>
        public void ClearDelegates()
        {
            ItemClick = null;
            ShowGraphClick = null;
        }

        public GeneralValuesListWidgetAdapter(SiteWidgetAdapter adapter, Activity context, List<GeneralValuesListWidget.ValueSettings> items, SiteWidgets siteWidgets) : base(context, adapter, siteWidgets)
        {
            ValueItems = items;
        }

        public override int ItemCount
        {
            get
            {
                return ValueItems.Count;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.general_values_list_widget_item, parent, false), OnClick, OnShowGraphClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;
            GeneralValuesListWidget.ValueSettings item = ValueItems[position];

            viewHolder.Name.Text = item.Name;
            ShowValue(viewHolder.Value, item.Value, "");

            // The bar and the graph button are optional per value, so a recycled row hides them
            // again when the value has neither.
            if (item.BarGraph != null)
            {
                double barValue;
                double barMin;
                double barMax;
                Color barColor;

                WidgetHelper.GetBarGraphInformation(item.BarGraph, m_context, m_adapter, siteWidgets, out barValue, out barMin, out barMax, out barColor);

                viewHolder.Bar.Visibility = ViewStates.Visible;
                viewHolder.Bar.ProgressTintList = ColorStateList.ValueOf(barColor);
                // The bar shows where the value sits between min and max, in percent; with no
                // range (both 0 before the point has loaded) it stays empty.
                if (barMax > barMin)
                {
                    viewHolder.Bar.Progress = (int)((barValue - barMin) / (barMax - barMin) * 100);
                }
                else
                {
                    viewHolder.Bar.Progress = 0;
                }
            }
            else
            {
                viewHolder.Bar.Visibility = ViewStates.Gone;
            }

            if (item.GraphID.HasValue)
            {
                viewHolder.ShowGraph.Visibility = ViewStates.Visible;
            }
            else
            {
                viewHolder.ShowGraph.Visibility = ViewStates.Gone;
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Name;
            public TextView Value;
            public ProgressBar Bar;
            public Button ShowGraph;

            public ViewHolder(View view, Action<int> listener, Action<int> showGraphListener) : base(view)
            {
                Name = view.FindViewById<TextView>(Resource.Id.values_list_name);
                Value = view.FindViewById<TextView>(Resource.Id.values_list_value);
                Bar = view.FindViewById<ProgressBar>(Resource.Id.values_list_bar);
                ShowGraph = view.FindViewById<Button>(Resource.Id.values_list_show_graph);

                // AdapterPosition is read at click time, so a recycled holder reports the item it
                // shows now.
                Value.Click += (s, e) => listener(AdapterPosition);
                ShowGraph.Click += (s, e) => showGraphListener(AdapterPosition);
            }
        }
    }
}
