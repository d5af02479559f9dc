/*
 * Shows one configuration-list widget as a vertical RecyclerView. Control rows (web point values
 * or buttons) come first, followed by one row per setting. UpdateItems loads the widget data and
 * must run before the list is laid out. GetItemViewType picks a layout code per row,
 * OnCreateViewHolder inflates a layout for that code, and OnBindViewHolder fills the row. Setting
 * rows hold one value, two values, or a horizontal scroller backed by MultipleConfigItemAdapter.
 * Taps on setting values call SiteWidgetAdapter.WriteValue. UpdateHorizontalItems refreshes values
 * in place through the setting holders cached at bind time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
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
using static LANVINOR.Backend.Objects.Widgets.GeneralConfigurationListWidget;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Row positions are absolute: rows 0 to Controls.Count-1 are controls, and each later row maps
    /// to SettingItems[position - Controls.Count].
    /// </summary>
    class GeneralConfigurationListAdapter2 : RecyclerView.Adapter
    {
        /// <summary>
        /// May be null, and null counts as zero control rows everywhere through the repeated
        /// "Controls == null ? 0 : Controls.Count" offset.
        /// </summary>
        public List<ControlItem> Controls;
        /// <summary>
        /// Stays null until UpdateItems runs, and ItemCount dereferences it, so binding to a
        /// RecyclerView first would throw.
        /// </summary>
        public List<ConfigurationSettingsItem> SettingItems;

        /// <summary>
        /// Passed through to holders and WidgetHelper; its WriteValue is what the setting value
        /// clicks call.
        /// </summary>
        private SiteWidgetAdapter m_adapter;
        private Activity m_context;
        private Fragments.Sites.SiteWidgets siteWidgets;

        //This is dependent on where the widget is so... 
        private int widgetIndex;

        /// <summary>
        /// Raised with the absolute row position from control row holders, which also indexes
        /// Controls because control rows come first.
        /// </summary>
        public event EventHandler<int> ControlItemClick;

        private void OnControlItemClick(int position)
        {
            ControlItemClick?.Invoke(this, position);
        }
        /// <summary>
        /// Drops every subscriber at once.
        /// </summary>
        public void ClearDelegates()
        {
            ControlItemClick = null;
        }

        //Use this to speed up any updates
        private ConfigurationListSettingsValueViewHolder[] cachedForUpdate;

        public GeneralConfigurationListAdapter2(Activity context, SiteWidgetAdapter adapter, Fragments.Sites.SiteWidgets siteWidgets)
        {
            this.siteWidgets = siteWidgets;
            m_adapter = adapter;
            m_context = context;
        }

        /// <summary>
        /// Rebuilds SettingItems so that every setting shares the widget's single Headings list,
        /// then reloads the whole list.
        /// </summary>
        public void UpdateItems(GeneralConfigurationListWidget widget, int widgetIndex)
        {
            Controls = widget.Controls;
            this.widgetIndex = widgetIndex;

            SettingItems = new List<ConfigurationSettingsItem>();
            for (int i = 0; i < widget.Settings.Count; i++)
            {
                SettingItems.Add(new ConfigurationSettingsItem(widget.Settings[i].Name, widget.Settings[i].Items, widget.Headings));
            }

            // A fresh array drops holders cached for the previous data and matches the new
            // settings count, so OnBindViewHolder's cache index stays in range.
            cachedForUpdate = new ConfigurationListSettingsValueViewHolder[widget.Settings.Count];

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Example: 2 controls and 3 settings give 5 rows, where rows 2 to 4 are settings 0 to 2.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if(Controls == null)
                {
                    return SettingItems.Count;
                }
                return Controls.Count + SettingItems.Count;
            }
        }

        /// <summary>
        /// Settings use the codes -1 to -3, and -4 marks a web point with no known settings. Any
        /// other value is an enWebPointType cast to int. OnBindViewHolder relies on web point types
        /// never falling in -4..-1.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            //Text one
            if(Controls != null && Controls.Count > 0 && position < Controls.Count)
            {
                var widgetElement = Controls[position].Control;
                switch (widgetElement.Type)
                {
                    case enWidgetElementType.WebPoint:
                        {
                            WebPointWidgetElement wpE = widgetElement as WebPointWidgetElement;
                            // A web point without an entry in webPointSettings gets the -4 empty
                            // layout.
                            if (siteWidgets.webPointSettings.ContainsKey(wpE.WebPointID))
                            {
                                //Can use the type of the webpoint to controll the values (Not fully yet but a baseline)
                                return (int)siteWidgets.webPointSettings[wpE.WebPointID].Type;
                            }
                            return -4;
                        }
                }
            }

            //Settings
            if (SettingItems[position - (Controls == null ? 0 : Controls.Count)].SettingItems.Count <= 2)
            {
                return -1 * SettingItems[position - (Controls == null ? 0 : Controls.Count)].SettingItems.Count;
            }
            return -3;
        }

        /// <summary>
        /// Recomputes the view type from position, and the holder's class must match it.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int viewType = GetItemViewType(position);
            // Rows of type -4 are left exactly as inflated.
            if (viewType != -4)
            {
                if (viewType >= -3 && viewType <= -1)
                {
                    //Code for settings 
                    ConfigurationListSettingsValueViewHolder vholder = (ConfigurationListSettingsValueViewHolder)holder;
                    ConfigurationSettingsItem hItem = SettingItems[position - (Controls == null ? 0 : Controls.Count)];

                    // The single-value layout shows the name in its ValueTitle view, while the
                    // double and multi layouts use Title.
                    switch (hItem.SettingItems.Count)
                    {
                        case 1:
                            {
                                //Code for 1 items
                                vholder.SingleItemSettingsName.Text = hItem.SettingsName;
                                break;
                            }

                        default:
                            {
                                //Code for more 1 items
                                vholder.SettingsName.Text = hItem.SettingsName;
                                break;
                            }
                    }

                    // Passes the setting index, not the row position, because the touch listener
                    // uses it as the scroll-position key.
                    vholder.UpdateViewHolder(hItem, m_context, m_adapter, siteWidgets, position - (Controls == null ? 0 : Controls.Count), widgetIndex, this);

                    //Cache it for horizontal updates
                    this.cachedForUpdate[position - (Controls == null ? 0 : Controls.Count)] = vholder;
                }
                else
                {
                    //Code for text items
                    var widgetElement = Controls[position].Control;
                    var heading = Controls[position].Name;

                    if (holder is SiteWidgetBasicItemsAdapter.ButtonViewHolder)
                    {
                        SiteWidgetBasicItemsAdapter.ButtonViewHolder button = (SiteWidgetBasicItemsAdapter.ButtonViewHolder)holder;

                        button.Title.Text = heading;

                        ShapeDrawable valueBG;
                        string valueStr;
                        bool clickableValue;
                        Color valueColor;

                        // Yields HTML value text, whether the value is clickable, its colour and a
                        // background drawable. Button rows use everything except the background.
                        Fragments.Sites.WidgetHelper.GetWidgetValueItem(widgetElement, m_context, m_adapter, siteWidgets, out valueStr, out clickableValue, out valueColor, out valueBG);
                        button.ButtonValue.SetTextColor(valueColor);

                        // API 24 (N) and later take the flags overload with ModeLegacy; older
                        // versions only have the one-argument form.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                        {
                            button.ButtonValue.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                        }
                        else
                        {
                            button.ButtonValue.TextFormatted = Html.FromHtml(valueStr);
                        }

                        if (clickableValue)
                        {
                            button.ButtonValue.Enabled = true;
                        }
                        else
                        {
                            button.ButtonValue.Enabled = false;
                        }
                    }
                    else if (holder is SiteWidgetBasicItemsAdapter.TextViewHolder)
                    {
                        SiteWidgetBasicItemsAdapter.TextViewHolder text = (SiteWidgetBasicItemsAdapter.TextViewHolder)holder;

                        text.Title.Text = heading;

                        ShapeDrawable valueBG;
                        string valueStr;
                        bool clickableValue;
                        Color valueColor;

                        Fragments.Sites.WidgetHelper.GetWidgetValueItem(widgetElement, m_context, m_adapter, siteWidgets, out valueStr, out clickableValue, out valueColor, out valueBG);
                        // A clickable value gets the helper's drawable behind it and the theme's
                        // selectableItemBackground on the text, so taps show touch feedback.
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
                            // Every field is reset on the non-clickable path, so a recycled holder
                            // keeps no clickable state from the row it showed before.
                            text.Value.Background = null;
                            text.ValueBG.Background = null;
                            text.Value.Clickable = false;
                        }
                        text.Value.SetTextColor(valueColor);

                        if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                        {
                            text.ValueBG.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                            text.Value.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                            text.White.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                        }
                        else
                        {
                            text.ValueBG.TextFormatted = Html.FromHtml(valueStr);
                            text.Value.TextFormatted = Html.FromHtml(valueStr);
                            text.White.TextFormatted = Html.FromHtml(valueStr);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Example with 2 controls and two cached settings: slot 0 is a multi-value holder, so its
        /// inner adapter refreshes in place. Slot 1 is a single-value holder that returns false, so
        /// row 1+2=3 is rebound. Rows 0 and 1 are always rebound after that. It needs UpdateItems
        /// to have run, because cachedForUpdate is read.
        /// </summary>
        public void UpdateHorizontalItems()
        {
            int controlCount = Controls == null ? 0 : Controls.Count;
            for(int i = 0; i < cachedForUpdate.Length; i++)
            {
                bool updated = false;
                if(cachedForUpdate[i] != null)
                {
                    updated = cachedForUpdate[i].UpdateHorizontalItems();
                }

                if (!updated)
                {
                    NotifyItemChanged(i + controlCount);
                }
            }
            for(int i = 0; i < controlCount; i++)
            {
                NotifyItemChanged(i);
            }
        }

        /// <summary>
        /// All three setting codes share one holder class, and only the inflated layout differs
        /// between them.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case -1:
                    {
                        //Create one settings value only
                        return new ConfigurationListSettingsValueViewHolder(m_context, m_adapter, this, m_context.LayoutInflater.Inflate(Resource.Layout.viewholder_configuration_settings_list_value_single, parent, false), siteWidgets);
                    }
                case -2:
                    {
                        //Create double settings for equal 2 widths
                        return new ConfigurationListSettingsValueViewHolder(m_context, m_adapter, this, m_context.LayoutInflater.Inflate(Resource.Layout.viewholder_configuration_settings_list_value_double_equal, parent, false), siteWidgets);
                    }
                case -3:
                    {
                        //Create multi settings two widths
                        return new ConfigurationListSettingsValueViewHolder(m_context, m_adapter, this, m_context.LayoutInflater.Inflate(Resource.Layout.viewholder_configuration_settings_list_value_multi, parent, false), siteWidgets);
                    }
                case -4:
                    {
                        //Empty element
                        return new SiteWidgetBasicItemsAdapter.EmptyWebPointViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.list_item_web_point_empty, parent, false));
                    }
                default:
                    {
                        switch (viewType)
                        {
                            // Set, reset and integer buttons get the command layout, and any other
                            // web point type gets the text layout.
                            case (int)enWebPointType.SetButton: // Has a slightly different layout...
                            case (int)enWebPointType.ResetButton:
                            case (int)enWebPointType.IntegerButton:
                                {
                                    return new SiteWidgetBasicItemsAdapter.ButtonViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.list_item_web_point_command_full, parent, false), OnControlItemClick);
                                }
                            default:
                                {
                                    return new SiteWidgetBasicItemsAdapter.TextViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.list_item_web_point_full_widdth_small, parent, false), OnControlItemClick);
                                }
                        }
                    }
            }
        }

        /// <summary>
        /// Looks up every view from all three setting layouts. FindViewById returns null for IDs
        /// missing from the inflated layout. UpdateViewHolder only touches the fields of the
        /// current layout, because both the layout and its switch are chosen by the setting's item
        /// count.
        /// </summary>
        public class ConfigurationListSettingsValueViewHolder : RecyclerView.ViewHolder
        {
            private View m_view;
            private GeneralConfigurationListAdapter2 adapter;
            private Activity context;
            private List<SettingItem> SettingsItems;

            //Normal one item setting list
            public TextView SettingsName;

            public TextView SingleItemSettingsName;
            public TextView ValueSingle;
            public TextView ValueSingleBG;

            private HorizontalTouchListener hozListener;
            private Fragments.Sites.SiteWidgets siteWidgets;

            //Multi settings double item list
            public TextView DoubleValue1;

            public TextView DoubleValue2;
            public TextView DoubleValue1BG;
            public TextView DoubleValue2BG;
            public TextView DoubleHeader1;
            public TextView DoubleHeader2;
            //Multi settings multi item with horizontal scrollbar
            public RecyclerView RecyclerView;

            public TextView White1;
            public TextView White2;

            private SiteWidgetAdapter attributedAdapter;
            private ConfigurationSettingsItem attributedItemHelper;

            //Use to return if was succesful
            public bool UpdateHorizontalItems()
            {
                if (RecyclerView != null)
                {
                    MultipleConfigItemAdapter adapter = RecyclerView.GetAdapter() as MultipleConfigItemAdapter;
                    if(adapter != null)
                    {
                        adapter.NotifyDataSetChanged();
                        return true;
                    }
                }
                return false;
            }
            public ConfigurationListSettingsValueViewHolder(Activity context, SiteWidgetAdapter siteAdapter, GeneralConfigurationListAdapter2 adapter, View view, Fragments.Sites.SiteWidgets siteWidgets) : base(view)
            {
                this.adapter = adapter;
                this.attributedAdapter = siteAdapter;
                this.m_view = view;
                this.context = context;
                this.siteWidgets = siteWidgets;

                //Setup single setting types
                this.SingleItemSettingsName = view.FindViewById<TextView>(Resource.Id.ValueTitle);
                this.SettingsName = view.FindViewById<TextView>(Resource.Id.Title);
                this.ValueSingle = view.FindViewById<TextView>(Resource.Id.SingleValue);
                this.ValueSingleBG = view.FindViewById<TextView>(Resource.Id.SingleValueBG);

                //Setup double setting types
                this.DoubleValue1 = view.FindViewById<TextView>(Resource.Id.ValueSecond);
                this.DoubleValue2 = view.FindViewById<TextView>(Resource.Id.ValueFourth);
                this.DoubleValue1BG = view.FindViewById<TextView>(Resource.Id.ValueSecondBG);
                this.DoubleValue2BG = view.FindViewById<TextView>(Resource.Id.ValueFourthBG);
                this.DoubleHeader1 = view.FindViewById<TextView>(Resource.Id.ValueA);
                this.DoubleHeader2 = view.FindViewById<TextView>(Resource.Id.ValueC);

                this.White1 = view.FindViewById<TextView>(Resource.Id.WhiteValue);
                this.White2 = view.FindViewById<TextView>(Resource.Id.White4);

                //Setup multi setting types
                this.RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.ValueRecyclerView);

                //Used for OnClick
                this.hozListener = new HorizontalTouchListener(siteWidgets, attributedAdapter);

                if (RecyclerView != null)
                {
                    //Do not use these as it flickers during a refresh
                    (RecyclerView.GetItemAnimator() as SimpleItemAnimator).SupportsChangeAnimations = false;

                    // A horizontal, non-reversed list, so the offset saved by the listener is
                    // measured from the first cell.
                    RecyclerView.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                    // OnTouch returns false, so the RecyclerView still receives and scrolls with
                    // every touch.
                    RecyclerView.SetOnTouchListener(hozListener);
                }

            }

            //Used for setting multiple type only
            public void UpdateViewHolder(ConfigurationSettingsItem itemHelper, Activity context, SiteWidgetAdapter siteAdapter, Fragments.Sites.SiteWidgets siteWidgets, int index, int widgetIndex, GeneralConfigurationListAdapter2 adapter)
            {
                this.attributedItemHelper = itemHelper;
                this.siteWidgets = siteWidgets;
                this.adapter = adapter;
                this.attributedAdapter = siteAdapter;

                switch (itemHelper.SettingItems.Count)
                {
                    case 1:
                        {
                            PopulateValueTextViews(context, siteAdapter, itemHelper.SettingItems[0], ValueSingle, ValueSingleBG, White1);
                            // Unsubscribing first keeps exactly one handler on a reused holder.
                            // Without it, each rebind would add another handler and one tap would
                            // write the value several times.
                            this.ValueSingle.Click -= ValueItem_Click;
                            this.ValueSingle.Click += ValueItem_Click;
                            break;
                        }
                    case 2:
                        {
                            PopulateValueTextViews(context, siteAdapter, itemHelper.SettingItems[0], DoubleValue1, DoubleValue1BG, White1);
                            PopulateValueTextViews(context, siteAdapter, itemHelper.SettingItems[1], DoubleValue2, DoubleValue2BG, White2);
                            // Headings 0 and 1 label the two values, so the shared heading list
                            // needs at least two entries.
                            this.DoubleHeader1.Text = itemHelper.HeadingNames[0];
                            this.DoubleHeader2.Text = itemHelper.HeadingNames[1];
                            this.DoubleValue1.Click -= ValueItem_Click;
                            this.DoubleValue1.Click += ValueItem_Click;
                            this.DoubleValue2.Click -= ValueItem2_Click;
                            this.DoubleValue2.Click += ValueItem2_Click;
                            break;
                        }
                    default:
                        {
                            //Multiple
                            hozListener.index = index;
                            hozListener.widgetIndex = widgetIndex;
                            // A new inner adapter on each bind; its click lambda captures this
                            // bind's itemHelper, and SetAdapter replaces the previous adapter.
                            var multipleConfigItemAdapter = new MultipleConfigItemAdapter(context, siteAdapter, itemHelper.SettingItems, itemHelper.HeadingNames, siteWidgets);

                            multipleConfigItemAdapter.ValueClick += (s, e) =>
                            {
                                if (itemHelper.SettingItems[e] != null && itemHelper.SettingItems[e].Setting != null)
                                {
                                    // The write label joins heading and setting name; for example,
                                    // heading "Min" and setting "Pump" give "Min - Pump".
                                    siteAdapter.WriteValue(itemHelper.SettingItems[e].Setting, itemHelper.HeadingNames[e] + " - " + itemHelper.SettingsName);
                                }
                            };
                            RecyclerView.SetAdapter(multipleConfigItemAdapter);
                            break;
                        }
                }

            }

            //Only used for the 1 - 2 item cells
            private void ValueItem_Click(object sender, EventArgs e)
            {
                // A null item or Setting means the value has not loaded, so nothing is written.
                if (attributedItemHelper.SettingItems[0] != null && attributedItemHelper.SettingItems[0].Setting != null)
                {
                    attributedAdapter.WriteValue(attributedItemHelper.SettingItems[0].Setting, attributedItemHelper.HeadingNames[0] + " - " + attributedItemHelper.SettingsName);
                }
            }
            private void ValueItem2_Click(object sender, EventArgs e)
            {
                if (attributedItemHelper.SettingItems[1] != null && attributedItemHelper.SettingItems[1].Setting != null)
                {
                    attributedAdapter.WriteValue(attributedItemHelper.SettingItems[1].Setting, attributedItemHelper.HeadingNames[1] + " - " + attributedItemHelper.SettingsName);
                }
            }

            /// <summary>
            /// Fills one value slot for the single or double layouts. A null item means not loaded
            /// and shows "- -" in a fixed colour, not clickable. Otherwise WidgetHelper supplies
            /// the text and styling.
            /// </summary>
            private void PopulateValueTextViews(Activity context, SiteWidgetAdapter adapter, SettingItem item, TextView mainTextView, TextView bgTextView, TextView white)
            {
                ShapeDrawable valueBG;
                string valueStr;
                bool clickableValue;
                Color valueColor;

                if (item != null)
                {
                    Fragments.Sites.WidgetHelper.GetWidgetValueItem(item.Setting, context, adapter, siteWidgets, out valueStr, out clickableValue, out valueColor, out valueBG);
                    WebPointWidgetElement wpElement = item.Setting as WebPointWidgetElement;
                    // item.Setting must be a WebPointWidgetElement whose ID is a key here. The
                    // "as" cast gives null for other types, and reading WebPointID would then
                    // throw.
                    var wpSettings = siteWidgets.webPointSettings[wpElement.WebPointID];
                    var wp = siteWidgets.webPoints[wpElement.WebPointID];

                    // Button web points show bold capitals in the main and background views, while
                    // the White view stays normal and mixed case.
                    if (wpSettings.Type == enWebPointType.SetButton || wpSettings.Type == enWebPointType.ResetButton || wpSettings.Type == enWebPointType.IntegerButton)
                    {
                        mainTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        mainTextView.SetAllCaps(true);
                        bgTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        bgTextView.SetAllCaps(true);
                        white.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                        white.SetAllCaps(false);
                    }
                    else
                    {
                        mainTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                        mainTextView.SetAllCaps(false);
                        bgTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                        bgTextView.SetAllCaps(false);
                        white.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
                        white.SetAllCaps(false);
                    }
                }
                else
                {
                    //Loading
                    valueBG = null;
                    clickableValue = false;
                    valueStr = "- -";
                    valueColor = Color.ParseColor("#4e4e4e");
                }

                // A clickable value gets the drawable behind it plus touch feedback on the main
                // view. Otherwise all backgrounds are cleared, so recycled views carry nothing
                // over.
                if (clickableValue)
                {
                    if (valueBG != null)
                    {
                        bgTextView.Background = valueBG;
                    }
                    else
                    {
                        bgTextView.Background = null;
                    }
                    TypedValue outValue = new TypedValue();
                    context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                    mainTextView.SetBackgroundResource(outValue.ResourceId);
                    mainTextView.Clickable = true;
                }
                else
                {
                    mainTextView.Background = null;
                    bgTextView.Background = null;
                    mainTextView.Clickable = false;
                }
                mainTextView.SetTextColor(valueColor);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    bgTextView.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                    mainTextView.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                    white.TextFormatted = Html.FromHtml(valueStr, FromHtmlOptions.ModeLegacy);
                }
                else
                {
                    bgTextView.TextFormatted = Html.FromHtml(valueStr);
                    mainTextView.TextFormatted = Html.FromHtml(valueStr);
                    white.TextFormatted = Html.FromHtml(valueStr);
                }
            }

            //Used for horizontal scrollers - will try to maintain their horizontal position
            class HorizontalTouchListener : Java.Lang.Object, View.IOnTouchListener
            {
                private Fragments.Sites.SiteWidgets siteWidgets;
                private SiteWidgetAdapter adapter;

                /// <summary>
                /// Setting index of the row, used as the second key into the saved scroll
                /// positions.
                /// </summary>
                public int index;

                //Use this to get widget index
                public int widgetIndex;

                public HorizontalTouchListener(Fragments.Sites.SiteWidgets siteWidgets, SiteWidgetAdapter adapter)
                {
                    this.adapter = adapter;
                    this.siteWidgets = siteWidgets;
                }
                /// <summary>
                /// On Up or Cancel, stores the scroller's current pixel offset under
                /// [widgetIndex][index]. Any other action, such as down or move, blocks updates.
                /// Returning false leaves the event unconsumed so scrolling proceeds.
                /// </summary>
                public bool OnTouch(View v, MotionEvent e)
                {
                    if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                    {
                        RecyclerView view = v as RecyclerView;
                        int horizontalScrollOffset = view.ComputeHorizontalScrollOffset();
                        adapter.SavedConfigWidgetScrollPositions[widgetIndex][index] = horizontalScrollOffset;
                        // Updates are blocked while a finger is down, so a refresh cannot rebind
                        // the row in the middle of a scroll. They are allowed again once the
                        // finger lifts or the outer list takes the gesture (a cancel).
                        siteWidgets.ShouldUpdate = true;
                    }
                    else
                    {
                        siteWidgets.ShouldUpdate = false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Having an embedded class under the list item.
        /// </summary>
        public class ConfigurationSettingsItem
        {
            public String SettingsName;
            public List<SettingItem> SettingItems;
            public List<String> HeadingNames;
            public ConfigurationSettingsItem(String settingsName, List<GeneralConfigurationListWidget.SettingItem> settingItems, List<String> headingItems)
            {
                SettingItems = settingItems;
                SettingsName = settingsName;
                HeadingNames = headingItems;
            }
           
        }
    }
}
