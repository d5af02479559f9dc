/*
 * Backs the horizontal scroller inside a multi-value setting row, with one cell per setting item
 * and its heading above. Cells are styled like single values: a placeholder for unloaded items,
 * bold capitals for button web points, and touch feedback when clickable. A tap on a value raises
 * ValueClick with that cell's position, and the parent holder turns it into a
 * SiteWidgetAdapter.WriteValue call.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Backend.Objects.WebPoints;
using System;
using System.Collections.Generic;
using static LANVINOR.Backend.Objects.Widgets.GeneralConfigurationListWidget;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    class MultipleConfigItemAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Indexed in parallel with Items, so it needs at least as many entries as Items has.
        /// </summary>
        List<String> Headings;
        List<SettingItem> Items;
        private Activity context;
        SiteWidgetAdapter adapter;
        Fragments.Sites.SiteWidgets siteWidgets;

        /// <summary>
        /// Carries the tapped cell's adapter position, which is also its index into Items and
        /// Headings.
        /// </summary>
        public event EventHandler<int> ValueClick;

        private void OnValueClick(int position)
        {
            ValueClick?.Invoke(this, position);
        }

        /// <summary>
        /// Keeps both lists by reference, so NotifyDataSetChanged shows whatever they hold at the
        /// time.
        /// </summary>
        public MultipleConfigItemAdapter(Activity context, SiteWidgetAdapter adapter, List<SettingItem> items, List<String> headings, Fragments.Sites.SiteWidgets siteWidgets)
        {
            this.siteWidgets = siteWidgets;
            this.Headings = headings;
            this.adapter = adapter;
            this.context = context;

            this.Items = items;
        }

        /// <summary>
        /// One cell per setting item, including null items that are still loading.
        /// </summary>
        public override int ItemCount { get { return Items.Count; } }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder vholder = holder as ViewHolder;

            var item = Items[position];
            vholder.Header.Text = Headings[position];

            ShapeDrawable valueBG;
            string valueStr;
            bool clickableValue;
            Color valueColor;

            // A null item renders "- -" in a fixed colour and is not clickable.
            if (item != null)
            {
                Fragments.Sites.WidgetHelper.GetWidgetValueItem(item.Setting, context, adapter, siteWidgets, out valueStr, out clickableValue, out valueColor, out valueBG);
                WebPointWidgetElement wpElement = item.Setting as WebPointWidgetElement;
                // item.Setting must be a WebPointWidgetElement whose ID is present; otherwise the
                // cast gives null and this line throws.
                WebPointSettings wpSettings = siteWidgets.webPointSettings[wpElement.WebPointID];
                WebPoint wp = siteWidgets.webPoints[wpElement.WebPointID];
                // Unlike the single and double rows, the White view here also turns bold and
                // capitalized for button web points.
                if (wpSettings.Type == enWebPointType.SetButton || wpSettings.Type == enWebPointType.ResetButton || wpSettings.Type == enWebPointType.IntegerButton)
                {
                    vholder.Value.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                    vholder.Value.SetAllCaps(true);
                    vholder.ValueBG.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                    vholder.ValueBG.SetAllCaps(true);
                    vholder.White.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                    vholder.White.SetAllCaps(true);
                }
                else
                {
                    vholder.Value.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                    vholder.Value.SetAllCaps(false);
                    vholder.ValueBG.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                    vholder.ValueBG.SetAllCaps(false);
                    vholder.White.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                    vholder.White.SetAllCaps(false);
                }
            }
            else
            {
                //Not loaded
                valueBG = null;
                clickableValue = false;
                valueStr = "- -";
                valueColor = Android.Graphics.Color.ParseColor("#4e4e4e");
            }

            // Clickable cells get the helper's drawable behind them and the theme's touch feedback
            // on Value. Non-clickable cells clear both backgrounds so recycled cells keep nothing.
            if (clickableValue)
            {
                if (valueBG != null)
                {
                    vholder.ValueBG.Background = valueBG;
                }
                else
                {
                    vholder.ValueBG.Background = null;
                }
                TypedValue outValue = new TypedValue();
                context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                vholder.Value.SetBackgroundResource(outValue.ResourceId);
                vholder.Value.Clickable = true;
            }
            else
            {
                vholder.Value.Background = null;
                vholder.ValueBG.Background = null;
                vholder.Value.Clickable = false;
            }
            vholder.Value.SetTextColor(valueColor);

            // API 24 (N) and later take the flags overload with ModeLegacy; older versions use the
            // one-argument form.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                vholder.ValueBG.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                vholder.Value.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                vholder.White.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                vholder.ValueBG.TextFormatted = Html.FromHtml(valueStr);
                vholder.Value.TextFormatted = Html.FromHtml(valueStr);
                vholder.White.TextFormatted = Html.FromHtml(valueStr);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // One layout serves every cell, so no view type override is needed.
            return new ViewHolder(context.LayoutInflater.Inflate(Resource.Layout.item_horizontal, parent, false), OnValueClick);
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Value;
            public TextView ValueBG;
            public TextView Header;
            public TextView White;
            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Value = view.FindViewById<TextView>(Resource.Id.ValueThird);
                // AdapterPosition is read at tap time, so the reported index matches the cell's
                // current position even if the cell has been recycled.
                Value.Click += delegate
                {
                    listener(AdapterPosition);
                };

                ValueBG = view.FindViewById<TextView>(Resource.Id.ValueThirdBG);
                Header = view.FindViewById<TextView>(Resource.Id.Header);
                White = view.FindViewById<TextView>(Resource.Id.WhiteValue);
            }
        }
    }
}
