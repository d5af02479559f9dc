using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Inner adapter of the status list and control list widgets: one row per status or control,
    /// with its name and its value. The constructor used decides which of StatusItems and
    /// ControlItems the rows come from; the other list stays null. Button-type web points get a
    /// button row, other values a text row, and a web point without settings an empty row.
    /// </summary>
    class SiteWidgetBasicItemsAdapter : SiteWidgetItemsAdapter
    {
        public List<GeneralStatusListWidget.StatusSettings> StatusItems;
        public List<GeneralControlListWidget.ControlSettings> ControlItems;

        /// <summary>
        /// Raised with the position of the tapped value, which is also its index into StatusItems
        /// or ControlItems.
        /// </summary>
        public event EventHandler<int> ItemClick;

        const int VIEW_TEXT = 0;
        const int VIEW_BUTTON = 1;
        const int VIEW_EMPTY = 2;

        private void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        /// <summary>
        /// Removes every subscriber, so a recycled adapter does not also write to the points of
        /// the widget it showed before.
        /// </summary>
        public void ClearDelegates()
        {
            ItemClick = null;
        }

        public SiteWidgetBasicItemsAdapter(SiteWidgetAdapter adapter, Activity context, List<GeneralStatusListWidget.StatusSettings> items, SiteWidgets siteWidgets) : base(context, adapter, siteWidgets)
        {
            StatusItems = items;
        }

        public SiteWidgetBasicItemsAdapter(SiteWidgetAdapter adapter, Activity context, List<GeneralControlListWidget.ControlSettings> items, SiteWidgets siteWidgets) : base(context, adapter, siteWidgets)
        {
            ControlItems = items;
        }

        /// <summary>
        /// The list is kept as given, not copied; the caller notifies the adapter.
        /// </summary>
        public void SetStatusItems(List<GeneralStatusListWidget.StatusSettings> items)
        {
            StatusItems = items;
        }

        public void SetControlItems(List<GeneralControlListWidget.ControlSettings> items)
        {
            ControlItems = items;
        }

        private string GetItemName(int position)
        {
            if (StatusItems != null)
            {
                return StatusItems[position].Name;
            }
            return ControlItems[position].Name;
        }

        private WidgetElement GetItemElement(int position)
        {
            if (StatusItems != null)
            {
                return StatusItems[position].Status;
            }
            return ControlItems[position].Control;
        }

        public override int ItemCount
        {
            get
            {
                if (StatusItems != null)
                {
                    return StatusItems.Count;
                }
                return ControlItems.Count;
            }
        }

        public override int GetItemViewType(int position)
        {
            WidgetElement element = GetItemElement(position);
            switch (element.Type)
            {
                case enWidgetElementType.WebPoint:
                    WebPointWidgetElement wpElement = element as WebPointWidgetElement;
                    // A web point with no entry in webPointSettings cannot be shown yet, so it
                    // gets the empty row.
                    if (siteWidgets.webPointSettings.ContainsKey(wpElement.WebPointID))
                    {
                        switch (siteWidgets.webPointSettings[wpElement.WebPointID].Type)
                        {
                            case enWebPointType.SetButton:
                            case enWebPointType.ResetButton:
                            case enWebPointType.IntegerButton:
                                return VIEW_BUTTON;
                            default:
                                return VIEW_TEXT;
                        }
                    }
                    return VIEW_EMPTY;
                case enWidgetElementType.WebTransformedValue:
                    return VIEW_TEXT;
                default:
                    return VIEW_EMPTY;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case VIEW_BUTTON:
                    return new ButtonViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_basic_items_button, parent, false), OnClick);
                case VIEW_TEXT:
                    return new TextViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_basic_items_text, parent, false), OnClick);
                default:
                    return new EmptyWebPointViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_basic_items_empty, parent, false));
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ButtonViewHolder)
            {
                ButtonViewHolder button = holder as ButtonViewHolder;
                button.Title.Text = GetItemName(position);

                // A button whose point cannot be written is shown but disabled.
                button.ButtonValue.Enabled = ShowValue(button.ButtonValue, GetItemElement(position), "");
            }
            else if (holder is TextViewHolder)
            {
                TextViewHolder text = holder as TextViewHolder;
                text.Title.Text = GetItemName(position);

                ShapeDrawable valueBG;
                string valueStr;
                bool clickableValue;
                Color valueColor;

                WidgetHelper.GetWidgetValueItem(GetItemElement(position), m_context, m_adapter, siteWidgets, out valueStr, out clickableValue, out valueColor, out valueBG);

                // Every background and the clickable flag are set on both branches, because
                // recycled views keep what they had from their last item.
                if (clickableValue)
                {
                    if (valueBG != null)
                    {
                        text.ValueBG.Background = valueBG;
                    }
                    else
                    {
                        text.ValueBG.Background = null;
                    }
                    TypedValue outValue = new TypedValue();
                    m_context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                    text.Value.SetBackgroundResource(outValue.ResourceId);
                    text.Value.Clickable = true;
                }
                else
                {
                    text.Value.Background = null;
                    text.ValueBG.Background = null;
                    text.Value.Clickable = false;
                }
                text.Value.SetTextColor(valueColor);
                SetHtmlText(text.ValueBG, valueStr);
                SetHtmlText(text.Value, valueStr);
                SetHtmlText(text.White, valueStr);
            }
        }

        /// <summary>
        /// A name and a button showing the value. Also used by GeneralCustomListAdapter and
        /// GeneralConfigurationListAdapter2 with their own layouts, which must hold the same ids.
        /// </summary>
        public class ButtonViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public Button ButtonValue;

            public ButtonViewHolder(View view, Action<int> listener) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.web_point_title);
                ButtonValue = view.FindViewById<Button>(Resource.Id.web_point_button);
                // AdapterPosition is read at click time, so a recycled holder reports the item it
                // shows now.
                ButtonValue.Click += (s, e) => listener(AdapterPosition);
            }
        }

        /// <summary>
        /// A name and a value. Value, ValueBG and White hold the same text and are layered:
        /// ValueBG draws the editable underline behind the text, Value is the visible, clickable
        /// text, and White keeps the space the text needs.
        /// </summary>
        public class TextViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public TextView Value;
            public TextView ValueBG;
            public TextView White;

            public TextViewHolder(View view, Action<int> listener) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.web_point_title);
                Value = view.FindViewById<TextView>(Resource.Id.web_point_value);
                ValueBG = view.FindViewById<TextView>(Resource.Id.web_point_value_bg);
                White = view.FindViewById<TextView>(Resource.Id.web_point_white);
                Value.Click += (s, e) => listener(AdapterPosition);
            }
        }

        /// <summary>
        /// Holds the row of a web point that has no settings; it binds nothing.
        /// </summary>
        public class EmptyWebPointViewHolder : RecyclerView.ViewHolder
        {
            public EmptyWebPointViewHolder(View view) : base(view)
            {
            }
        }
    }
}
