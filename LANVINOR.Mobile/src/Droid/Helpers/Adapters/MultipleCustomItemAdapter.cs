/*
 * Feeds one horizontal row of a custom list widget, one cell per ColumnItem with an optional
 * header taken from Headings by position. Each cell's text, colour, clickability and background
 * come from WidgetHelper for the item's point, and its weight and capitals from the point's type.
 * A null item shows a grey "- -" that cannot be clicked. Taps on a cell's value are passed up
 * through ValueClick as the cell's position, so the owner decides what to write.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend.Objects.Widgets;
using static LANVINOR.Backend.Objects.Widgets.GeneralCustomListWidget;
using LANVINOR.Mobile.Droid.Fragments.Sites;
using System;
using System.Collections.Generic;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// The list and heading references are held as given; the owner must call NotifyDataSetChanged
    /// after changing them.
    /// </summary>
    class MultipleCustomItemAdapter : RecyclerView.Adapter
    {
        List<string> Headings;
        List<ColumnItem> Items;
        Activity context;
        SiteWidgetAdapter adapter;
        /// <summary>
        /// Raised with the adapter position of the tapped value; subscribers use it to index their
        /// own item and heading lists.
        /// </summary>
        public event EventHandler<int> ValueClick;
        SiteWidgets siteWidgets;

        /// <summary>
        /// Passed to every holder as its click callback, so holders raise the event without keeping
        /// a reference to the adapter.
        /// </summary>
        void OnValueClick(int position)
        {
            ValueClick?.Invoke(this, position);
        }

        public MultipleCustomItemAdapter(Activity context, SiteWidgetAdapter adapter, List<ColumnItem> items, List<string> headings, SiteWidgets siteWidgets)
        {
            Headings = headings;
            this.adapter = adapter;
            this.context = context;
            Items = items;
            this.siteWidgets = siteWidgets;

        }

        /// <summary>
        /// Only Items decides the count; a cell past the last heading shows an empty heading.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return Items.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ViewHolder;

            var item = Items[position];

            // Headings is treated as all-or-nothing: any heading at all means every cell shows
            // one (empty past the last heading), and an empty list hides them all.
            if (Headings.Count > 0)
            {
                viewHolder.Header.Visibility = ViewStates.Visible;
                viewHolder.Header.Text = position < Headings.Count ? Headings[position] : "";

                // The cast assumes the value container sits in a LinearLayout; its margin is set
                // explicitly in both branches because recycled holders keep the old value.
                var parmas = viewHolder.ValueContainer.LayoutParameters as LinearLayout.LayoutParams;

                parmas.BottomMargin = 0;

                viewHolder.ValueContainer.LayoutParameters = parmas;



            }
            else
            {
                viewHolder.Header.Visibility = ViewStates.Gone;

                var parmas = viewHolder.ValueContainer.LayoutParameters as LinearLayout.LayoutParams;

                // Without a header the cell gets a 16 dp bottom margin converted to pixels with
                // the screen density, truncated to int; e.g. density 1.5 gives 24 px.
                parmas.BottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, context.Resources.DisplayMetrics);

                viewHolder.ValueContainer.LayoutParameters = parmas;

            }
            string Value;
            bool Clickable;
            Color TextColor;
            ShapeDrawable BGDrawable;



            // WidgetHelper fills the four display values for a real item; a null item gets fixed
            // placeholder values instead.
            if (item != null)
            {
                WidgetHelper.GetWidgetValueItem(item.Point, context, adapter, siteWidgets, out Value, out Clickable, out TextColor, out BGDrawable);
                // The point is treated as a WebPointWidgetElement, and its WebPointID keys both
                // SiteWidgets lookups.
                WebPointWidgetElement webPointWidgetElement = item.Point as WebPointWidgetElement;

                var webPointSettings = siteWidgets.webPointSettings[webPointWidgetElement.WebPointID];
                var webPoint = siteWidgets.webPoints[webPointWidgetElement.WebPointID];

                // Boolean, String and IntegerList points are shown bold and in capitals; every other
                // type is reset to normal weight, because recycled views keep the style from their
                // previous binding.
                if (webPointSettings.Type == Backend.enWebPointType.Boolean ||
                  webPointSettings.Type == Backend.enWebPointType.String ||
                webPointSettings.Type == Backend.enWebPointType.IntegerList)
                {
                    viewHolder.Value.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                    viewHolder.Value.SetAllCaps(true);
                    viewHolder.ValueBG.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                    viewHolder.ValueBG.SetAllCaps(true);
                    viewHolder.White.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                    viewHolder.White.SetAllCaps(true);

                }
                else
                {
                    viewHolder.Value.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                    viewHolder.Value.SetAllCaps(false);
                    viewHolder.ValueBG.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                    viewHolder.ValueBG.SetAllCaps(false);
                    viewHolder.White.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                    viewHolder.White.SetAllCaps(false);
                }

            }
            else
            {
                BGDrawable = null;
                Clickable = false;
                Value = "- -";
                TextColor = Color.ParseColor("#4e4e4e");
            }

            // Clickable cells get the value's drawable behind the text and the theme's selectable
            // background on the value itself, so a tap gives feedback.
            if (Clickable)
            {
                if (BGDrawable != null)
                {
                    viewHolder.ValueBG.Background = BGDrawable;
                }
                else
                {
                    viewHolder.ValueBG.Background = null;
                }

                TypedValue outValue = new TypedValue();
                context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                viewHolder.Value.SetBackgroundResource(outValue.ResourceId);

                viewHolder.Value.Clickable = true;
            }
            else
            {
                // Both backgrounds are cleared so a recycled cell doesn't keep the look of a
                // clickable value.
                viewHolder.Value.Background = null;
                viewHolder.ValueBG.Background = null;
                viewHolder.Value.Clickable = false;
            }

            viewHolder.Value.SetTextColor(TextColor);

            // Html.FromHtml with options exists from API 24 (N); older versions use the
            // one-argument form, and all three views get the same text.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                viewHolder.ValueBG.TextFormatted = Html.FromHtml(Value, FromHtmlOptions.ModeLegacy);
                viewHolder.Value.TextFormatted = Html.FromHtml(Value, FromHtmlOptions.ModeLegacy);
                viewHolder.White.TextFormatted = Html.FromHtml(Value, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                viewHolder.ValueBG.TextFormatted = Html.FromHtml(Value);
                viewHolder.Value.TextFormatted = Html.FromHtml(Value);
                viewHolder.White.TextFormatted = Html.FromHtml(Value);
            }
      
        }

        /// <summary>
        /// A single cell layout serves every position; its click wiring is done once here rather
        /// than on each bind.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(context.LayoutInflater.Inflate(Resource.Layout.list_widget_custom_issue_value_style, parent, false), OnValueClick);
        }

        /// <summary>
        /// Holds the views of one cell; ValueContainer is the frame whose bottom margin depends on
        /// whether headers are shown.
        /// </summary>
        private class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView Value, ValueBG, Header, White;

            public FrameLayout ValueContainer;

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Value = view.FindViewById<TextView>(Resource.Id.value);
                // AdapterPosition is read when the tap happens, so a recycled holder reports the
                // position it is bound to now, not the one it was created for.
                Value.Click += (s, e) =>
                {
                    listener(AdapterPosition);
                };
                ValueBG = view.FindViewById<TextView>(Resource.Id.valueBG);
                Header = view.FindViewById<TextView>(Resource.Id.header);
                White = view.FindViewById<TextView>(Resource.Id.white);
                ValueContainer = view.FindViewById<FrameLayout>(Resource.Id.valueContainer);
            }

        }
    }
}
