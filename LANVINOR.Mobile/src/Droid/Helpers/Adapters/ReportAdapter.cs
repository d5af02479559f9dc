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
    /// Lists the reports grouped by report type: an item with a null Report is the header of its
    /// ReportType, and the reports of that type follow it. Every row uses the one item layout given
    /// to the constructor, which holds both the header view and the report view; a row shows one of
    /// them.
    /// </summary>
    class ReportAdapter : HeaderItemsAdapter<ReportContainer>
    {
        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Header;
            public LinearLayout ReportLayout;
            public TextView ReportTitle;

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Header = view.FindViewById<TextView>(Resource.Id.report_type_header);
                ReportLayout = view.FindViewById<LinearLayout>(Resource.Id.report_layout);
                ReportTitle = view.FindViewById<TextView>(Resource.Id.report_title);
                // Only the report part of the row is clickable, so a header never raises ItemClick.
                ReportLayout.Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
            }
        }

        private int m_itemLayoutResId;

        public ReportAdapter(Activity context, List<ReportContainer> items, int itemLayoutResId) : base(context, items)
        {
            m_itemLayoutResId = itemLayoutResId;
        }

        protected override bool IsHeader(ReportContainer item)
        {
            return item.Report == null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;
            ReportContainer item = Items[position];

            if (IsHeader(item))
            {
                viewHolder.Header.Visibility = ViewStates.Visible;
                viewHolder.ReportLayout.Visibility = ViewStates.Gone;
                viewHolder.Header.Text = item.ReportType.Header;
            }
            else
            {
                viewHolder.Header.Visibility = ViewStates.Gone;
                viewHolder.ReportLayout.Visibility = ViewStates.Visible;
                viewHolder.ReportTitle.Text = item.Report.Header;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(m_context.LayoutInflater.Inflate(m_itemLayoutResId, parent, false), OnClick);
        }
    }
}
