/*
 * Shows the settings of a GeneralSettingsListWidget as a vertical list, one row per setting, with
 * the row layout chosen by how many values the setting has. Rows with one or two values fill fixed
 * text views. Any other count, including none, gets a nested horizontal RecyclerView driven by a
 * new MultipleItemAdapter. A tap on a clickable value calls SiteWidgetAdapter.WriteValue with the
 * point and a "heading - setting" label. UpdateItems must run before the list asks for ItemCount,
 * since Items is created only there. Bound holders are kept per position so UpdateHorizontalItems
 * can refresh nested lists in place, while each nested list's touch listener stores its horizontal
 * offset in the SiteWidgetAdapter and toggles SiteWidgets.ShouldUpdate.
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
using LANVINOR.Backend;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Mobile.Droid.Fragments.Sites;
using System.Collections.Generic;
using System.Linq;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    public class GeneralSettingsListAdapter2 : RecyclerView.Adapter
    {
        /// <summary>
        /// One entry per setting of the current widget, rebuilt from scratch on every UpdateItems
        /// call.
        /// </summary>
        public List<SettingsList2ItemHelper> Items;
        SiteWidgetAdapter m_adapter;
        
        Activity m_context;
        SiteWidgets siteWidgets;
        /// <summary>
        /// Position of the current widget, handed to each multi-value row so its saved scroll
        /// offset is stored under this widget.
        /// </summary>
        int widgetIndex;

        /// <summary>
        /// The holder last bound at each row position, sized to the setting count; a position stays
        /// null until a holder is bound there.
        /// </summary>
        private SettingsListSettingsValueViewHolder[] cachedForUpdate;

        public GeneralSettingsListAdapter2(Activity context, SiteWidgetAdapter adapter, SiteWidgets siteWidgets)
        {
            this.siteWidgets = siteWidgets;
            m_adapter = adapter;
            m_context = context;
        }

        /// <summary>
        /// Builds one helper per setting, each given the widget's shared Headings list, then
        /// redraws the whole list.
        /// </summary>
        public void UpdateItems(GeneralSettingsListWidget widget, int widgetIndex)
        {
            Items = new List<SettingsList2ItemHelper>();

            this.widgetIndex = widgetIndex;

            for (int i = 0; i < widget.Settings.Count; i++)
            {
                Items.Add(new SettingsList2ItemHelper(widget.Settings[i].Name, widget.Settings[i].Items, widget.Headings));
            }

            // The cache is replaced because holders bound for the previous widget no longer match
            // these rows; its length equals Items.Count so positions index it directly.
            cachedForUpdate = new SettingsListSettingsValueViewHolder[widget.Settings.Count];
            NotifyDataSetChanged();
        }

        public override int ItemCount
        {
            get
            {
                return Items.Count;
            }
        }


        /// <summary>
        /// Ids follow the position, not the content, so an id changes when rows move.
        /// </summary>
        public override long GetItemId(int position) {
           return position;
        }
        /// <summary>
        /// The setting count is the view type for one or two values and 3 otherwise; e.g. 1 gives
        /// 1, 2 gives 2, 5 gives 3, and 0 gives 0, which OnCreateViewHolder sends to the
        /// multi-value layout like 3.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (Items[position].SettingItems.Count <= 2) {

                return Items[position].SettingItems.Count;
            } else {
                return 3;
            }
        }

        /// <summary>
        /// All three layouts share one holder class; its constructor looks up every id, so views
        /// missing from the inflated layout stay null.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            SettingsListSettingsValueViewHolder settingsViewHolder;

            switch (viewType)
            {
                case 1:
                    settingsViewHolder = new SettingsListSettingsValueViewHolder(m_context, m_adapter,this, m_context.LayoutInflater.Inflate(Resource.Layout.list_settings2_value_single, parent, false), siteWidgets);
                    break;
                case 2:
                    settingsViewHolder = new SettingsListSettingsValueViewHolder(m_context, m_adapter,this, m_context.LayoutInflater.Inflate(Resource.Layout.list_settings2_value, parent, false), siteWidgets);
                    break;
                default:
                    settingsViewHolder = new SettingsListSettingsValueViewHolder(m_context, m_adapter,this, m_context.LayoutInflater.Inflate(Resource.Layout.list_settings2_value_multiple, parent, false), siteWidgets);
                    break;
            }

            return settingsViewHolder;
        }

        /// <summary>
        /// Single-value layouts carry their name in nameSingle and the others in name, so the title
        /// goes to whichever exists for this count.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            SettingsListSettingsValueViewHolder viewHolder = holder as SettingsListSettingsValueViewHolder;
          
            SettingsList2ItemHelper item = Items[position];

            int itemCount = item.SettingItems.Count;
            if (itemCount == 1)
            {
                viewHolder.SingleItemSettingsName.Text = item.SettingsName;
            }
            else
            {
                viewHolder.SettingsName.Text = item.SettingsName;
            }
           
            // The holder is re-pointed to this row's data on every bind, because a recycled holder
            // still refers to the row it showed before.
            viewHolder.UpdateViewHolder(item, m_context, m_adapter, position, widgetIndex,this,siteWidgets);
            // Remembered so UpdateHorizontalItems can reach this holder's nested list later.
            cachedForUpdate[position] = viewHolder;
        }

        /// <summary>
        /// For a cached row with a MultipleItemAdapter only the inner list is told to redraw, so
        /// the row isn't rebound and no new inner adapter replaces the current one. Positions with
        /// no cached holder, and one- or two-value rows, fall back to NotifyItemChanged, which
        /// rebinds the row through OnBindViewHolder.
        /// </summary>
        public void UpdateHorizontalItems()
        {

            for (int i = 0; i < cachedForUpdate.Length; i++)
            {
                bool changedItem = false;
                // Prevent attempt to read from null array
                if (cachedForUpdate[i] != null)
                {
                    changedItem = cachedForUpdate[i].UpdateHorizontalItems();

                }

                if (!changedItem)
                {
                    NotifyItemChanged(i);
                }
                
            
            }
        }

        public enum SettingsListViewType
        {
            SettingsName,
            SettingsValue
        }

        /// <summary>
        /// Serves all three row layouts; which fields are non-null depends on the layout inflated
        /// for its view type.
        /// </summary>
        public class SettingsListSettingsValueViewHolder : RecyclerView.ViewHolder
        {
            View m_view;

            GeneralSettingsListAdapter2 adapter;

            Activity context;

            SiteWidgets siteWidgets;

            List<GeneralSettingsListWidget.SettingItem> SettingsItems;

            public TextView SettingsName;
            public TextView SingleItemSettingsName;
           

            /// <summary>
            /// Created once per holder and attached to the nested list; its row and widget indexes
            /// are refreshed on each multi-value bind.
            /// </summary>
            HorizontalTouchListener hozListener;
           
            /// <summary>
            /// Each value is written to a main view, a BG view that carries the value's background
            /// drawable, and a White view, all with the same text.
            /// </summary>
            public TextView ValueSingle, ValueSingleBG;
       
            public TextView DoubleValue1, DoubleValue2, DoubleValue1BG, DoubleValue2BG;
            public TextView DoubleHeader1, DoubleHeader2;
            public TextView White1, White2;

            public RecyclerView RecyclerView;

            SiteWidgetAdapter attributedAdapter;

            /// <summary>
            /// Row bound most recently; the click handlers read it at tap time, so they follow
            /// rebinding without being re-subscribed.
            /// </summary>
            SettingsList2ItemHelper attributedItemHelper;

            /// <summary>
            /// Returns true only when this row has a nested list whose adapter is a
            /// MultipleItemAdapter, after asking that adapter to redraw.
            /// </summary>
            public bool UpdateHorizontalItems()
            {
              
                if (RecyclerView != null)
                {
                    var horizontalAdapter = RecyclerView.GetAdapter() as MultipleItemAdapter;

                    if (horizontalAdapter != null)
                    {
                        horizontalAdapter.NotifyDataSetChanged();
                        return true;
                    }
                }

                return false;
               
            }

            /// <summary>
            /// Runs once per created holder, finding the views of whichever layout was inflated and
            /// setting up the nested list if present.
            /// </summary>
            public SettingsListSettingsValueViewHolder(Activity context, SiteWidgetAdapter siteAdapter,GeneralSettingsListAdapter2 adapter, View view, SiteWidgets siteWidgets) : base(view)
            {
                this.adapter = adapter;
                attributedAdapter = siteAdapter;
                m_view = view;
                this.context = context;
                this.siteWidgets = siteWidgets;

                SingleItemSettingsName = view.FindViewById<TextView>(Resource.Id.nameSingle);
                SettingsName = view.FindViewById<TextView>(Resource.Id.name);
               

                ValueSingle = view.FindViewById<TextView>(Resource.Id.valueSingle);
                ValueSingleBG = view.FindViewById<TextView>(Resource.Id.valueSingleBG);

                DoubleValue1 = view.FindViewById<TextView>(Resource.Id.value1);
                DoubleValue2 = view.FindViewById<TextView>(Resource.Id.value2);
                DoubleValue1BG = view.FindViewById<TextView>(Resource.Id.value1BG);
                DoubleValue2BG = view.FindViewById<TextView>(Resource.Id.value2BG);

                DoubleHeader1 = view.FindViewById<TextView>(Resource.Id.header1);
                DoubleHeader2 = view.FindViewById<TextView>(Resource.Id.header2);

                White1 = view.FindViewById<TextView>(Resource.Id.white1);
                White2 = view.FindViewById<TextView>(Resource.Id.white2);

                RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);


                hozListener = new HorizontalTouchListener(siteWidgets,attributedAdapter);

                // Only the multi-value layout has recyclerView; change animations are turned off
                // so redrawing its items doesn't cross-fade them.
                if (RecyclerView != null)
                {
                    (RecyclerView.GetItemAnimator() as SimpleItemAnimator).SupportsChangeAnimations = false;
                    RecyclerView.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));

                    // The listener is attached once here, while the row and widget it reports are
                    // updated in UpdateViewHolder.
                    RecyclerView.SetOnTouchListener(hozListener);
                }
            }

            /// <summary>
            /// Chooses the filling by the number of values, matching the layout picked by
            /// GetItemViewType; a count of 0 takes the default branch and gets an empty horizontal
            /// list.
            /// </summary>
            public void UpdateViewHolder(SettingsList2ItemHelper itemHelper, Activity context, SiteWidgetAdapter siteAdapter, int index, int widgetIndex, GeneralSettingsListAdapter2 adapter, SiteWidgets siteWidgets)
            {
                attributedItemHelper = itemHelper;
                this.adapter = adapter;
                this.siteWidgets = siteWidgets;
                attributedAdapter = siteAdapter;

                switch (itemHelper.SettingItems.Count)
                {
                    case 1:


                        populateValueTextViews(context, siteAdapter, itemHelper.SettingItems[0], ValueSingle, ValueSingleBG, White1);

                        // Removing before adding keeps exactly one subscription on a rebound
                        // holder; without it every bind would add another handler and one tap
                        // would write several times.
                        ValueSingle.Click -= ValueItem_Click;

                        ValueSingle.Click += ValueItem_Click;

                        break;
                    case 2:
                        populateValueTextViews(context, siteAdapter, itemHelper.SettingItems[0], DoubleValue1, DoubleValue1BG, White1);
                        populateValueTextViews(context, siteAdapter, itemHelper.SettingItems[1], DoubleValue2, DoubleValue2BG, White2);


                        // Two-value rows read the first two headings, so the widget's heading list
                        // needs at least two entries.
                        DoubleHeader1.Text = itemHelper.HeadingNames[0];
                        DoubleHeader2.Text = itemHelper.HeadingNames[1];

                        DoubleValue1.Click -= ValueItem_Click;
                        DoubleValue1.Click += ValueItem_Click;

                        DoubleValue2.Click -= ValueItem2_Click;
                        DoubleValue2.Click += ValueItem2_Click;
                        break;
                    default:
                        // Tells the touch listener where to store the offset:
                        // SavedSettingsWidgetScrollPositions[widgetIndex][index].
                        hozListener.index = index;
                        hozListener.widgetIndex = widgetIndex;

                        // A fresh inner adapter is made on every bind; its click handler captures
                        // this row's helper, so the written label uses this row's data.
                        MultipleItemAdapter multipleItemAdapter = new MultipleItemAdapter(context, siteAdapter, itemHelper.SettingItems,itemHelper.HeadingNames,siteWidgets);
                        multipleItemAdapter.ValueClick += (s, e) => {
                            // Should not be null, but for sanity checks
                            if(itemHelper.SettingItems[e] != null) { 
                                // The handler gets the tapped cell's position e, which selects
                                // both the point and its heading; e.g. heading "Mode" in setting
                                // "Pump" gives the label "Mode - Pump".
                                siteAdapter.WriteValue(itemHelper.SettingItems[e].Setting, itemHelper.HeadingNames[e] + " - " + itemHelper.SettingsName);
                            }
                        };

                        RecyclerView.SetAdapter(multipleItemAdapter);
                        break;
                }
            }

            /// <summary>
            /// Writes the first value of the current row, labelled with the first heading and the
            /// setting name.
            /// </summary>
            private void ValueItem_Click(object sender, System.EventArgs e)
            {
                if(attributedItemHelper.SettingItems[0] != null)
                {
                    attributedAdapter.WriteValue(attributedItemHelper.SettingItems[0].Setting, attributedItemHelper.HeadingNames[0] + " - " + attributedItemHelper.SettingsName);
                }
            }

            /// <summary>
            /// Same as ValueItem_Click but for the second value and heading.
            /// </summary>
            private void ValueItem2_Click(object sender, System.EventArgs e)
            {
                if (attributedItemHelper.SettingItems[1] != null)
                {
                    attributedAdapter.WriteValue(attributedItemHelper.SettingItems[1].Setting, attributedItemHelper.HeadingNames[1] + " - " + attributedItemHelper.SettingsName);
                }
            }

            /// <summary>
            /// Fills one value slot: WidgetHelper supplies the text, clickability, colour and
            /// background, and the point's type sets weight and capitals. A null item shows "- -"
            /// in grey and cannot be clicked.
            /// </summary>
            private void populateValueTextViews(Activity context, SiteWidgetAdapter adapter, GeneralSettingsListWidget.SettingItem item, TextView mainTextView, TextView bgTextView, TextView white)
            {

                string Value;
                bool Clickable;
                Color TextColor;
                ShapeDrawable BGDrawable;

                if (item != null)
                {
                    WidgetHelper.GetWidgetValueItem(item.Setting, context, adapter, siteWidgets, out Value, out Clickable, out TextColor, out BGDrawable);
                    // The point is used as a WebPointWidgetElement; its WebPointID is the key into
                    // both SiteWidgets lookups.
                    WebPointWidgetElement webPointWidgetElement = item.Setting as WebPointWidgetElement;

                    var webPointSettings = siteWidgets.webPointSettings[webPointWidgetElement.WebPointID];
                    var webPoint = siteWidgets.webPoints[webPointWidgetElement.WebPointID];

                    // These three point types are shown bold in capitals, and every other type is
                    // set back to normal, since a recycled holder still carries the style of its
                    // previous value.
                    if(webPointSettings.Type == Backend.enWebPointType.Boolean ||
                      webPointSettings.Type == Backend.enWebPointType.String ||
                    webPointSettings.Type == Backend.enWebPointType.IntegerList)
                    {
                        mainTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        mainTextView.SetAllCaps(true);
                        bgTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        bgTextView.SetAllCaps(true);
                        white.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        white.SetAllCaps(true);
                    } else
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
                    BGDrawable = null;
                    Clickable = false;
                    Value = "- -";
                    TextColor = Color.ParseColor("#4e4e4e");
                }

                // A clickable value gets its drawable on the BG view and the theme's selectable
                // background on the main view, so taps give feedback over the coloured background.
                if (Clickable)
                {
                    if (BGDrawable != null)
                    {
                        bgTextView.Background = BGDrawable;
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
                    // Both backgrounds are cleared so a recycled view doesn't keep the drawable or
                    // touch feedback of a clickable value.
                    mainTextView.Background = null;
                    bgTextView.Background = null;
                    mainTextView.Clickable = false;
                }

                // Only the main view gets the colour; the BG and White views keep the colours set
                // by their layout.
                mainTextView.SetTextColor(TextColor);

                // The overload taking FromHtmlOptions exists from API 24 (N); older versions use
                // the one-argument form.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    bgTextView.TextFormatted = Html.FromHtml(Value, FromHtmlOptions.ModeLegacy);
                    mainTextView.TextFormatted = Html.FromHtml(Value, FromHtmlOptions.ModeLegacy);
                    white.TextFormatted = Html.FromHtml(Value, FromHtmlOptions.ModeLegacy);
                }
                else
                {
                    bgTextView.TextFormatted = Html.FromHtml(Value);
                    mainTextView.TextFormatted = Html.FromHtml(Value);
                    white.TextFormatted = Html.FromHtml(Value);
                }
            }
      

        /// <summary>
        /// Watches touches on a row's nested horizontal list; it returns false, so the list still
        /// receives and scrolls with every event.
        /// </summary>
        private class HorizontalTouchListener : Java.Lang.Object, View.IOnTouchListener
            {
                private SiteWidgets siteWidgets;
                private SiteWidgetAdapter adapter;

                /// <summary>
                /// Row position and widget index of the row currently bound, set by
                /// UpdateViewHolder before any touch.
                /// </summary>
                public int index;
                public int widgetIndex;

                public HorizontalTouchListener(SiteWidgets siteWidgets, SiteWidgetAdapter adapter)
                {

                    this.adapter = adapter;
                    this.siteWidgets = siteWidgets;
                }

                /// <summary>
                /// On finger up, or a cancel when the parent list takes the gesture, the horizontal
                /// offset of the nested list is saved per widget and row so it can be restored
                /// later. ShouldUpdate is set to true only then and cleared during any other touch
                /// action, so refreshes wait until the gesture ends.
                /// </summary>
                public bool OnTouch(View v, MotionEvent e)
                {
                    if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                    {
                        RecyclerView recyclerView = v as RecyclerView;

                        // Horizontal scroll distance in pixels at the moment the gesture ends.
                        int positionFinal = recyclerView.ComputeHorizontalScrollOffset();

                        adapter.SavedSettingsWidgetScrollPositions[widgetIndex][index] = positionFinal;

                        siteWidgets.ShouldUpdate = true;
                    } else {

                     
                        siteWidgets.ShouldUpdate = false;
                    }
                    return false;
                }

            }
           
            
        }
       
      
        /// <summary>
        /// Data for one row: the setting's name, its values, and the widget's headings, where
        /// heading i labels value i. The lists are the ones passed in, not copies.
        /// </summary>
        public class SettingsList2ItemHelper
        {
            public string SettingsName;
            public List<GeneralSettingsListWidget.SettingItem> SettingItems;
            public List<string> HeadingNames;

            public SettingsList2ItemHelper(string settingsName, List<GeneralSettingsListWidget.SettingItem> settingItems, List<string> headingItems)
            {
                SettingItems = settingItems;
                SettingsName = settingsName;
                HeadingNames = headingItems;
            }
        }
    }

}
