using System;
using System.Collections.Generic;

using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend.Objects;
using LANVINOR.Mobile.DataTypes;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Lists the sites grouped by site type: an item with a null Site is the header of its Type,
    /// and the sites of that type follow it. Every row uses the one item layout given to the
    /// constructor, which holds both the header view and the site view; a row shows one of them.
    /// </summary>
    class SitesMainListAdapter : HeaderItemsAdapter<SiteListItem>
    {
        /// <summary>
        /// Connection status of each site, keyed by site ID. It is loaded apart from Items, so a
        /// site can be shown before its status has arrived; such a site shows no status.
        /// </summary>
        public Dictionary<int, SiteConnectionStatus> SiteConnectionItems = new Dictionary<int, SiteConnectionStatus>();

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Header;
            public LinearLayout SiteLayout;
            public TextView SiteName;
            public TextView ConnectionStatus;

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Header = view.FindViewById<TextView>(Resource.Id.site_type_header);
                SiteLayout = view.FindViewById<LinearLayout>(Resource.Id.site_layout);
                SiteName = view.FindViewById<TextView>(Resource.Id.site_name);
                ConnectionStatus = view.FindViewById<TextView>(Resource.Id.site_connection_status);
                // Only the site part of the row is clickable, so a header never raises ItemClick.
                // AdapterPosition is read at click time, so it stays right after the list is
                // filtered.
                SiteLayout.Click += (object sender, EventArgs e) => { listener(AdapterPosition); };
            }
        }

        private int m_itemLayoutResId;

        public SitesMainListAdapter(Activity context, List<SiteListItem> items, int itemLayoutResId) : base(context, items)
        {
            m_itemLayoutResId = itemLayoutResId;
        }

        protected override bool IsHeader(SiteListItem item)
        {
            return item.Site == null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;
            SiteListItem item = Items[position];

            if (IsHeader(item))
            {
                viewHolder.Header.Visibility = ViewStates.Visible;
                viewHolder.SiteLayout.Visibility = ViewStates.Gone;
                viewHolder.Header.Text = item.Type.Name;
            }
            else
            {
                viewHolder.Header.Visibility = ViewStates.Gone;
                viewHolder.SiteLayout.Visibility = ViewStates.Visible;
                viewHolder.SiteName.Text = item.Site.Name;

                // Recycled rows keep the last status they showed, so every branch sets it.
                if (SiteConnectionItems.ContainsKey(item.Site.ID))
                {
                    viewHolder.ConnectionStatus.Visibility = ViewStates.Visible;
                    if (SiteConnectionItems[item.Site.ID].Status)
                    {
                        viewHolder.ConnectionStatus.Text = "Online";
                        viewHolder.ConnectionStatus.SetTextColor(WidgetHelper.ValueGreen);
                    }
                    else
                    {
                        viewHolder.ConnectionStatus.Text = "Offline";
                        viewHolder.ConnectionStatus.SetTextColor(WidgetHelper.ValueRed);
                    }
                }
                else
                {
                    viewHolder.ConnectionStatus.Text = "";
                    viewHolder.ConnectionStatus.Visibility = ViewStates.Gone;
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(m_context.LayoutInflater.Inflate(m_itemLayoutResId, parent, false), OnClick);
        }
    }
}
