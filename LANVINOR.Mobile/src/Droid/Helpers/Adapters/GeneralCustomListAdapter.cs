/*
 * Turns a custom list widget into rows of a RecyclerView. The rows come in a fixed order: the
 * widget's single points first, then one row for each row of each of its tables, then one bottom
 * row for the widget's buttons if it has any. UpdateItems must run before the RecyclerView asks
 * for ItemCount or view types, because every list it reads is set there. GetItemViewType gives
 * each position a code, OnCreateViewHolder inflates a layout for that code, and OnBindViewHolder
 * fills the holder from WidgetHelper.GetWidgetValueItem. Table holders are cached by table-row
 * index, so UpdateHorizontalItems can refresh inner horizontal lists in place and rebind the other
 * rows.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Mobile.Droid.Fragments.Sites;
using Object = Java.Lang.Object;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Support.V7.Widget;
using static Android.Views.View;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.App;
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using Android.Text;
using LANVINOR.Mobile.Droid.Fragments;
using static LANVINOR.Backend.Objects.Widgets.GeneralCustomListWidget;
using static Android.Support.V4.Widget.SwipeRefreshLayout;
using LANVINOR.Backend;
using LANVINOR.Backend.Objects;
using LANVINOR.Backend.Objects.WebPoints;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    class GeneralCustomListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Used to inflate layouts, resolve theme attributes and read display metrics; also handed
        /// to every holder and to WidgetHelper.
        /// </summary>
        Activity m_context;
        /// <summary>
        /// Handed to WidgetHelper and to the table holders; value clicks write through its
        /// WriteValue, and horizontal scroll offsets are stored in its
        /// SavedCustomWidgetScrollPositions.
        /// </summary>
        SiteWidgetAdapter m_adapter;
        /// <summary>
        /// Holds webPointSettings, keyed by web point ID, which decides the view type of each
        /// single point. Its ShouldUpdate flag is switched by the horizontal touch listener.
        /// </summary>
        SiteWidgets siteWidgets;

        public GeneralCustomListWidget widget;
        public List<GeneralCustomListWidget.ButtonItem> Buttons;
        public List<GeneralCustomListWidget.SinglePointItem> SinglePoints;
        /// <summary>
        /// Flattened table rows in table order, then row order. Index i here is adapter position i
        /// + SinglePoints.Count.
        /// </summary>
        public List<CustomListItem> CustomTableItems;

        /// <summary>
        /// Raised with the index of the clicked button in Buttons, read from the button's Tag.
        /// </summary>
        public event EventHandler<int> ButtonItemClick;
        /// <summary>
        /// The single-point holders get OnSinglePointItemClick as their click callback, so
        /// subscribers receive the position that holder passes in.
        /// </summary>
        public event EventHandler<int> SinglePointItemClick;
        public event EventHandler<int> TableItemClick;

        /// <summary>
        /// Index of this widget among the site widgets. Together with a table-row index, it is the
        /// key under which a horizontal list's scroll offset is saved.
        /// </summary>
        private int widgetIndex;

        /// <summary>
        /// One slot per flattened table row, filled in OnBindViewHolder. A null slot means no
        /// holder is bound there yet, and UpdateHorizontalItems then falls back to
        /// NotifyItemChanged.
        /// </summary>
        private CustomListTableViewHolder[] cachedForUpdate;

        void OnTableItemClick(int position)
        {
            if (TableItemClick != null)
                TableItemClick(this, position);
        }

        void OnSinglePointItemClick(int position)
        {
            if (SinglePointItemClick != null)
                SinglePointItemClick(this, position);
        }

        void OnButtonItemClick(int position)
        {
            if (ButtonItemClick != null)
                ButtonItemClick(this, position);
        }

        /// <summary>
        /// Drops every subscriber of the three click events at once, so an adapter that is kept no
        /// longer calls into handlers that were attached earlier.
        /// </summary>
        public void ClearDelegates()
        {
            ButtonItemClick = null;
            SinglePointItemClick = null;
            TableItemClick = null;
        }

        public GeneralCustomListAdapter(Activity activity, SiteWidgetAdapter adapter, SiteWidgets siteWidgets)
        {
            this.siteWidgets = siteWidgets;
            m_context = activity;
            m_adapter = adapter;
        }

        /// <summary>
        /// Replaces all data of the adapter. It does not notify the RecyclerView, so the caller
        /// must do that after this returns.
        /// </summary>
        public void UpdateItems(GeneralCustomListWidget widget, int widgetIndex)
        {
            this.widget = widget;
            this.widgetIndex = widgetIndex;

            Buttons = widget.Buttons;
            SinglePoints = widget.SinglePoints;

            // Each table row becomes a CustomListItem that shares the row's column list and the
            // heading list of its table. Example: tables with 2 and 3 rows give 5 items, and
            // SizeCount is 5.
            CustomTableItems = new List<CustomListItem>();

            int SizeCount = 0;

            for (int i = 0; i < widget.Tables.Count; i++)
            {
                SizeCount += widget.Tables[i].Rows.Count;

                for (int j = 0; j < widget.Tables[i].Rows.Count; j++)
                {
                    CustomTableItems.Add(new CustomListItem(widget.Tables[i].Rows[j].Name, widget.Tables[i].Rows[j].Columns, widget.Tables[i].Headings));
                }
            }
            // A new, empty cache on every update, so holders bound for the old data are never
            // refreshed through it.
            cachedForUpdate = new CustomListTableViewHolder[SizeCount];
        }

        public enum CustomListTableViewType
        {
            TableHeader = -1,
            TableValue = -2
        }

        public class CustomListTableItem
        {
            public CustomListTableViewType ViewType;
            public string ColumnHeader;
            public GeneralCustomListWidget.ColumnItem ColumnItem;

            public CustomListTableItem(CustomListTableViewType viewType, GeneralCustomListWidget.ColumnItem columnItem, string columnHeader)
            {
                ColumnHeader = columnHeader;
                ViewType = viewType;
                ColumnItem = columnItem;
            }
        }

        /// <summary>
        /// One flattened table row: its row name, its column values and the headings of the table
        /// it came from. The number of columns decides its layout.
        /// </summary>
        public class CustomListItem
        {
            public string ColumnHeader;
            public List<GeneralCustomListWidget.ColumnItem> ColumnItems;
            public List<string> HeadingNames;

            public CustomListItem(string columnHeader, List<GeneralCustomListWidget.ColumnItem> items, List<string> headingNames)
            {
                ColumnHeader = columnHeader;
                ColumnItems = items;
                HeadingNames = headingNames;
            }
        }

        /// <summary>
        /// Example: 2 single points, 5 table rows and any buttons give 2 + 1 + 5 = 8 rows. All
        /// buttons share one row, so the count grows by only 1.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return SinglePoints.Count + (Buttons.Count > 0 ? 1 : 0) + CustomTableItems.Count;
            }
        }

        /// <summary>
        /// The codes are: -5 for the button row, -4 for a single point that has no web point
        /// setting, the web point type as an int for other single points, and -1, -2 or -3 for
        /// table rows with 1, 2 or more columns.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // The button row is the last position. With 2 points, 5 table rows and buttons
            // present, position 7 returns -5.
            if (Buttons.Count > 0 && position >= SinglePoints.Count + CustomTableItems.Count)
            {
                return -5;
            }
            else if (SinglePoints.Count > 0 && position < SinglePoints.Count)
            {
                var point = SinglePoints[position].Point;
                switch (point.Type)
                {
                    case enWidgetElementType.WebPoint:
                        var webPointElement = point as WebPointWidgetElement;
                        // Only web points with an entry in webPointSettings get their own type as
                        // the view type. Every other point falls back to the empty layout code -4.
                        if (siteWidgets.webPointSettings.ContainsKey(webPointElement.WebPointID))
                        {
                            return (int)siteWidgets.webPointSettings[webPointElement.WebPointID].Type;
                        }
                        else
                        {
                            return -4;
                        }
                    default:
                        return -4;
                }
            }
            // Positions past the single points index the table rows. Example: with 2 points,
            // position 4 is table row 2. A row with 3 or more columns gives -3. A row with 0
            // columns gives 0, which OnCreateViewHolder maps to the empty layout.
            var table = CustomTableItems[position - SinglePoints.Count];
            return table.ColumnItems.Count > 2 ? -3 : -1 * table.ColumnItems.Count;
        }

        /// <summary>
        /// Picks what to fill by the holder's class, not by the view type. A holder of any other
        /// class, such as the empty web point holder, is left unbound.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if(holder is CustomListTableViewHolder)
            {
                CustomListTableViewHolder tableHolder = holder as CustomListTableViewHolder;
                CustomListItem itemHelper = CustomTableItems[position - SinglePoints.Count];

                var viewType = GetItemViewType(position);

                // In the one-column layout the row name goes into its own title view. In the other
                // layouts SettingsName is hidden when the row has no name, and shown again when a
                // later row has one, because holders are reused.
                if (viewType == -1)
                {
                    tableHolder.SingleItemSettingsName.Text = itemHelper.ColumnHeader;
                }
                else
                {
                    if (itemHelper.ColumnHeader != null)
                    {
                        tableHolder.SettingsName.Visibility = ViewStates.Visible;
                        tableHolder.SettingsName.Text = itemHelper.ColumnHeader;
                    }
                    else
                    {
                        tableHolder.SettingsName.Text = itemHelper.ColumnHeader;
                        tableHolder.SettingsName.Visibility = ViewStates.Gone;
                    }
                }
                // The holder gets the table-row index, not the adapter position. Its horizontal
                // listener stores scroll offsets under that index.
                tableHolder.UpdateViewHolder(itemHelper, m_context, m_adapter, siteWidgets, position - SinglePoints.Count, widgetIndex, this);
                // Remembers which holder now shows this table row, for UpdateHorizontalItems.
                cachedForUpdate[position - SinglePoints.Count] = tableHolder;
            }
            else if (holder is BottomButtonViewHolder)
            {
                BottomButtonViewHolder buttonHolder = holder as BottomButtonViewHolder;
                // Buttons are placed by their Position; Left and Right are the only positions
                // handled. If two buttons share a side, the later one in the list wins. A side
                // that no button fills is hidden, so a recycled row does not keep an old button.
                bool leftSet = false, rightSet = false;
                for(int i = 0; i < Buttons.Count; i++)
                {
                    switch(Buttons[i].Position)
                    {
                        case GeneralCustomListWidget.enButtonPosition.Right:
                            buttonHolder.ButtonRight.Visibility = ViewStates.Visible;
                            // Passes i so that the button's Tag holds its index in Buttons. That
                            // index is what ButtonItemClick reports.
                            UpdateButtonWithWidgetElement(buttonHolder.ButtonRight, Buttons[i].Button, i);
                            rightSet = true;
                            break;
                        case GeneralCustomListWidget.enButtonPosition.Left:
                            buttonHolder.ButtonLeft.Visibility = ViewStates.Visible;
                            UpdateButtonWithWidgetElement(buttonHolder.ButtonLeft, Buttons[i].Button, i);
                            leftSet = true;
                            break;
                    }
                }
                if (!leftSet)
                {
                    buttonHolder.ButtonLeft.Visibility = ViewStates.Gone;
                }

                if(!rightSet)
                {
                    buttonHolder.ButtonRight.Visibility = ViewStates.Gone;
                }
            }
            else if(holder is SiteWidgetBasicItemsAdapter.ButtonViewHolder)
            {
                var model = SinglePoints[position];
                var buttonHolder = holder as SiteWidgetBasicItemsAdapter.ButtonViewHolder;
                buttonHolder.Title.Text = model.Name;

                ShapeDrawable flagDrawable;
                string value;
                Color color;
                bool isClickable;

                // Fills the value text, its color, whether it can be clicked, and an optional
                // background drawable for the point.
                WidgetHelper.GetWidgetValueItem(model.Point, m_context, m_adapter, siteWidgets, out value, out isClickable, out color, out flagDrawable);
                buttonHolder.ButtonValue.SetTextColor(color);

                // From Android N on, the overload that takes flags is used with legacy mode. Older
                // versions only have the one-argument form.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    buttonHolder.ButtonValue.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
                }
                else
                {
                    buttonHolder.ButtonValue.TextFormatted = Html.FromHtml(value);
                }
                // Enabled is set on every bind, because a recycled holder may still carry the
                // state of another point.
                if (isClickable)
                {
                    buttonHolder.ButtonValue.Enabled = true;
                }
                else
                {
                    buttonHolder.ButtonValue.Enabled = false;
                }
            }
            else if(holder is SiteWidgetBasicItemsAdapter.TextViewHolder)
            {
                var model = SinglePoints[position];
                var textHolder = holder as SiteWidgetBasicItemsAdapter.TextViewHolder;
                textHolder.Title.Text = model.Name;

                ShapeDrawable flagDrawable;
                string value;
                Color color;
                bool isClickable;

                WidgetHelper.GetWidgetValueItem(model.Point, m_context, m_adapter, siteWidgets, out value, out isClickable, out color, out flagDrawable);


                // Clickable values get the theme's selectable background as press feedback on
                // Value. ValueBG underneath keeps the point's own flag drawable, if it has one.
                if (isClickable)
                {
                    //Checking if this widget has set any custom background color, if so we want to keep it
                    if (flagDrawable != null)
                    {
                        textHolder.ValueBG.Background = flagDrawable;
                    }
                    else
                    {
                        textHolder.ValueBG.Background = null;
                    }

                    TypedValue outValue = new TypedValue();
                    m_context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                    textHolder.Value.SetBackgroundResource(outValue.ResourceId);
                    textHolder.Value.Clickable = true;
                }
                else
                {
                    //Setting all backgrounds to null to avoid recycled views to retain the selectable backgruond 
                    textHolder.Value.Background = null;
                    textHolder.ValueBG.Background = null;
                    textHolder.Value.Clickable = false;
                }
                textHolder.Value.SetTextColor(color);

                // The same HTML text is set on all three stacked views, so they match in size and
                // wording. They differ only in color and background.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    textHolder.ValueBG.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
                    textHolder.Value.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
                    textHolder.White.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
                }
                else
                {
                    textHolder.ValueBG.TextFormatted = Html.FromHtml(value);
                    textHolder.Value.TextFormatted = Html.FromHtml(value);
                    textHolder.White.TextFormatted = Html.FromHtml(value);
                }
            }
        }

        /// <summary>
        /// Fills a bottom button from its widget element the same way single points are filled, and
        /// stores position in Tag for the click handler of BottomButtonViewHolder.
        /// </summary>
        void UpdateButtonWithWidgetElement(Button button, WidgetElement element, int position)
        {
            ShapeDrawable flagDrawable;
            string value;
            bool isClickable;
            Color color;

            WidgetHelper.GetWidgetValueItem(element, m_context, m_adapter, siteWidgets, out value, out isClickable, out color, out flagDrawable);

            button.SetTextColor(color);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                button.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                button.TextFormatted = Html.FromHtml(value);
            }


            if (isClickable)
            {
                button.Enabled = true;
            }
            else
            {
                button.Enabled = false;
            }
            button.Tag = position;
        }

        /// <summary>
        /// Matches the codes from GetItemViewType. Every web point type not named here falls to the
        /// default text layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case -1:
                    View view = m_context.LayoutInflater.Inflate(Resource.Layout.single_setting_list_item, parent, false);
                    return new CustomListTableViewHolder(m_context, m_adapter, this, view, siteWidgets);
                case -2:
                    View doubleView = m_context.LayoutInflater.Inflate(Resource.Layout.dual_setting_list_item, parent, false);
                    return new CustomListTableViewHolder(m_context, m_adapter, this, doubleView, siteWidgets);
                case -3:
                    View multivalueView = m_context.LayoutInflater.Inflate(Resource.Layout.multivalue_setting_list_item, parent, false);
                    return new CustomListTableViewHolder(m_context, m_adapter, this, multivalueView, siteWidgets);
                case -5:
                    View bottomButtonView = m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_dual_bottom_button, parent, false);
                    return new BottomButtonViewHolder(bottomButtonView, OnButtonItemClick);
                // -4 and 0 share the empty layout. A 0 comes from a table row with no columns, and
                // also from a web point whose type converts to 0.
                case -4:
                case 0:
                    View emptyWeb = m_context.LayoutInflater.Inflate(Resource.Layout.row_site_widget_webpoint_single_empty_layout, parent, false);
                    return new SiteWidgetBasicItemsAdapter.EmptyWebPointViewHolder(emptyWeb);
                case (int)enWebPointType.SetButton:
                case (int)enWebPointType.ResetButton:
                case (int)enWebPointType.IntegerButton:
                    View buttonView = m_context.LayoutInflater.Inflate(Resource.Layout.row_site_action_list_items, parent, false);
                    return new SiteWidgetBasicItemsAdapter.ButtonViewHolder(buttonView, OnSinglePointItemClick);
                default:
                    View textView = m_context.LayoutInflater.Inflate(Resource.Layout.site_widget_single_text_item, parent, false);
                    return new SiteWidgetBasicItemsAdapter.TextViewHolder(textView, OnSinglePointItemClick);
            }
        }

        /// <summary>
        /// Table rows whose holder has a horizontal list are refreshed through that inner adapter
        /// only. Every other cached or uncached table row is rebound with NotifyItemChanged at i +
        /// SinglePoints.Count. All single points are always rebound. The button row is not touched.
        /// </summary>
        public void UpdateHorizontalItems()
        {
            for (int i = 0; i < cachedForUpdate.Length; i++)
            {
                bool updated = false;
                if (cachedForUpdate[i] != null)
                {
                    updated = cachedForUpdate[i].UpdateHorizontalItems();
                }
                if (!updated)
                {
                    NotifyItemChanged(i + SinglePoints.Count);
                }
            }

            for (int i = 0; i < SinglePoints.Count; i++)
            {
                NotifyItemChanged(i);
            }
        }

        /// <summary>
        /// One holder class serves the one-, two- and multi-column layouts. FindViewById returns
        /// null for ids the inflated layout lacks, so only the fields of the current layout are
        /// set, and UpdateViewHolder uses just those.
        /// </summary>
        public class CustomListTableViewHolder : RecyclerView.ViewHolder
        {
            View m_view;
            GeneralCustomListAdapter adapter;
            Activity context;
            SiteWidgets siteWidgets;
            /// <summary>
            /// Declared, but the row's columns are read from attributedItemHelper instead.
            /// </summary>
            List<GeneralCustomListWidget.ColumnItem> ColumnItems;

            public TextView SettingsName;
            public TextView SingleItemSettingsName;
            public TextView ValueSingle;
            public TextView ValueSingleBG;

            HorizontalTouchListener hozListener;

            public TextView DoubleValue1;
            public TextView DoubleValue2;
            public TextView DoubleValue1BG;
            public TextView DoubleValue2BG;
            public TextView DoubleHeader1;
            public TextView DoubleHeader2;
            public TextView White1;
            public TextView White2;
            public FrameLayout DoubleValue1Container;
            public FrameLayout DoubleValue2Container;
            public RecyclerView RecyclerView;

            /// <summary>
            /// Returns true only for a multi-column holder whose inner list already has an adapter.
            /// The caller then skips rebinding the whole row.
            /// </summary>
            public bool UpdateHorizontalItems()
            {
                if(RecyclerView != null)
                {
                    var mvAdapter = RecyclerView.GetAdapter() as MultipleCustomItemAdapter;
                    if (mvAdapter != null)
                    {
                        mvAdapter.NotifyDataSetChanged();
                        return true;
                    }
                }
                return false;
            }

            SiteWidgetAdapter attributedAdapter;
            /// <summary>
            /// The row bound most recently. The click handlers read it when they run, so after a
            /// rebind they act on the new row.
            /// </summary>
            CustomListItem attributedItemHelper;

            public CustomListTableViewHolder(Activity context, SiteWidgetAdapter siteAdapter, GeneralCustomListAdapter adapter, View view, SiteWidgets siteWidgets) : base(view)
            {
                this.adapter = adapter;
                attributedAdapter = siteAdapter;
                m_view = view;
                this.context = context;
                this.siteWidgets = siteWidgets;

                //Single Settings Items

                SingleItemSettingsName = view.FindViewById<TextView>(Resource.Id.SingeSettingsName);

                //Generic Settings Items

                SettingsName = view.FindViewById<TextView>(Resource.Id.SettingsName);

                //Single Value Items

                ValueSingle = view.FindViewById<TextView>(Resource.Id.valueTv);
                ValueSingleBG = view.FindViewById<TextView>(Resource.Id.ValueBG);

                //Double Value Items

                DoubleValue1 = view.FindViewById<TextView>(Resource.Id.value1Tv);
                DoubleValue2 = view.FindViewById<TextView>(Resource.Id.value2Tv);
                DoubleValue1BG = view.FindViewById<TextView>(Resource.Id.value1BG);
                DoubleValue2BG = view.FindViewById<TextView>(Resource.Id.value2BG);
                DoubleHeader1 = view.FindViewById<TextView>(Resource.Id.header1Tv);
                DoubleHeader2 = view.FindViewById<TextView>(Resource.Id.header2Tv);
                DoubleValue1Container = view.FindViewById<FrameLayout>(Resource.Id.value1Container);
                DoubleValue2Container = view.FindViewById<FrameLayout>(Resource.Id.value2Container);
                White1 = view.FindViewById<TextView>(Resource.Id.valueTv1);
                White2 = view.FindViewById<TextView>(Resource.Id.valueTv2);

                //Multi Value Items

                RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.multivalueRecyclerView);
                // Created for every holder, but attached only when the layout has the horizontal
                // list. Its keys are set again on each bind.
                hozListener = new HorizontalTouchListener(siteWidgets, attributedAdapter);
                if (RecyclerView != null)
                {
                    ((SimpleItemAnimator)RecyclerView.GetItemAnimator()).SupportsChangeAnimations = false;
                    // The inner list scrolls horizontally, one item per column.
                    RecyclerView.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                    RecyclerView.SetOnTouchListener(hozListener);
                }
                
            }

            void ValueItem_Click(object sender, EventArgs e)
            {
                // Uses the first heading, when the table has one, and the first column of the row
                // bound most recently.
                attributedAdapter.WriteValue(attributedItemHelper.ColumnItems[0].Point, (attributedItemHelper.HeadingNames.Count > 0 ? attributedItemHelper.HeadingNames[0] + " - " : "") + attributedItemHelper.ColumnHeader);
            }

            /// <summary>
            /// Like ValueItem_Click, for the second column: it uses the second heading when there
            /// are at least two.
            /// </summary>
            void ValueItem2_Click(object sender, EventArgs e)
            {
                attributedAdapter.WriteValue(attributedItemHelper.ColumnItems[1].Point, (attributedItemHelper.HeadingNames.Count > 1 ? attributedItemHelper.HeadingNames[1] + " - " : "") + attributedItemHelper.ColumnHeader);
            }

            /// <summary>
            /// Re-stores the given references on each bind and then fills the views for the row's
            /// column count. A row with 0 columns never gets here, because it uses the empty
            /// holder.
            /// </summary>
            public void UpdateViewHolder(CustomListItem itemHelper, Activity context, SiteWidgetAdapter siteAdapter, SiteWidgets siteWidgets, int index, int widgetIndex, GeneralCustomListAdapter adapter)
            {
                attributedItemHelper = itemHelper;
                this.adapter = adapter;
                this.siteWidgets = siteWidgets;
                attributedAdapter = siteAdapter;

                switch (itemHelper.ColumnItems.Count)
                {
                    case 1:
                        PopulateValueTextViews(context, siteAdapter, itemHelper.ColumnItems[0], ValueSingle, ValueSingleBG, White1);

                        // Removing the handler before adding it keeps exactly one subscription,
                        // however often the holder is rebound.
                        ValueSingle.Click -= ValueItem_Click;
                        ValueSingle.Click += ValueItem_Click;
                        break;
                    case 2:
                        PopulateValueTextViews(context, siteAdapter, itemHelper.ColumnItems[0], DoubleValue1, DoubleValue1BG, White1);
                        PopulateValueTextViews(context, siteAdapter, itemHelper.ColumnItems[1], DoubleValue2, DoubleValue2BG, White2);

                        // When a column heading is shown, the value container sits right under it
                        // with no bottom margin. When the heading is hidden, a 16 dp bottom margin
                        // is added instead, converted to pixels for the screen's density.
                        if (itemHelper.HeadingNames.Count > 0)
                        {
                            DoubleHeader1.Visibility = ViewStates.Visible;
                            DoubleHeader1.Text = itemHelper.HeadingNames[0];
                            LinearLayout.LayoutParams layoutParams = DoubleValue1Container.LayoutParameters as LinearLayout.LayoutParams;
                            layoutParams.BottomMargin = 0;
                            DoubleValue1Container.LayoutParameters = layoutParams;
                        }
                        else
                        {
                            DoubleHeader1.Visibility = ViewStates.Gone;
                            LinearLayout.LayoutParams layoutParams = DoubleValue1Container.LayoutParameters as LinearLayout.LayoutParams;
                            layoutParams.BottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, context.Resources.DisplayMetrics);
                            DoubleValue1Container.LayoutParameters = layoutParams;
                        }

                        if (itemHelper.HeadingNames.Count > 1)
                        {
                            DoubleHeader2.Visibility = ViewStates.Visible;
                            DoubleHeader2.Text = itemHelper.HeadingNames[1];
                            LinearLayout.LayoutParams layoutParams = DoubleValue2Container.LayoutParameters as LinearLayout.LayoutParams;
                            layoutParams.BottomMargin = 0;
                            DoubleValue2Container.LayoutParameters = layoutParams;
                        }
                        else
                        {
                            DoubleHeader2.Visibility = ViewStates.Gone;
                            LinearLayout.LayoutParams layoutParams = DoubleValue2Container.LayoutParameters as LinearLayout.LayoutParams;
                            layoutParams.BottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, context.Resources.DisplayMetrics);
                            DoubleValue2Container.LayoutParameters = layoutParams;
                        }


                        DoubleValue1.Click -= ValueItem_Click;
                        DoubleValue1.Click += ValueItem_Click;
                        DoubleValue2.Click -= ValueItem2_Click;
                        DoubleValue2.Click += ValueItem2_Click;
                        break;


                    // Three or more columns: the listener gets this row's keys, and a new inner
                    // adapter is made for each bind. Its click handler receives the column index
                    // e, writes that column's point, and prefixes the heading at e when one
                    // exists.
                    default:
                        hozListener.index = index;
                        hozListener.widgetIndex = widgetIndex;
                        var multivalueAdapter = new MultipleCustomItemAdapter(context, siteAdapter, itemHelper.ColumnItems, itemHelper.HeadingNames, siteWidgets);
                        // The lambda captures this bind's itemHelper. The old inner adapter and
                        // its handler are dropped when SetAdapter replaces it.
                        multivalueAdapter.ValueClick += (s, e) =>
                        {
                            siteAdapter.WriteValue(itemHelper.ColumnItems[e].Point, (e < itemHelper.HeadingNames.Count ? itemHelper.HeadingNames[e] + " - " : "") + itemHelper.ColumnHeader);
                        };
                        RecyclerView.SetAdapter(multivalueAdapter);
                        break;
                }

            }

            /// <summary>
            /// Fills one value cell: a main, clickable text view, a background view that may carry
            /// a flag drawable, and a third view that gets the same text.
            /// </summary>
            void PopulateValueTextViews(Activity context, SiteWidgetAdapter adapter, GeneralCustomListWidget.ColumnItem item, TextView mainTextView, TextView bgTextView, TextView white)
            {
                ShapeDrawable flagDrawable;
                string value;
                Color valueColor;
                bool isClickable;

                // A null column shows the placeholder "- -" in grey and cannot be clicked.
                if (item != null)
                {
                    WidgetHelper.GetWidgetValueItem(item.Point, context, adapter, siteWidgets, out value, out isClickable, out valueColor, out flagDrawable);

                    // Assumes each non-null column point is a web point with entries in both
                    // webPointSettings and webPoints. A missing key makes the dictionary indexer
                    // throw.
                    WebPointWidgetElement webpointElement = item.Point as WebPointWidgetElement;
                    WebPointSettings webpointSetting = siteWidgets.webPointSettings[webpointElement.WebPointID];
                    WebPoint webpoint = siteWidgets.webPoints[webpointElement.WebPointID];

                    // Boolean (alarm/event) points show in bold capitals. Every branch sets the
                    // typeface and caps, because recycled views keep the previous styling.
                    if (webpointSetting.Type == enWebPointType.Boolean)
                    {
                        mainTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        mainTextView.SetAllCaps(true);
                        bgTextView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        bgTextView.SetAllCaps(true);
                        white.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Bold);
                        white.SetAllCaps(true);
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
                    flagDrawable = null;
                    isClickable = false;
                    value = "- -";
                    valueColor = Color.ParseColor("#4e4e4e");
                }
                

                // Same background handling as the single-point text rows in OnBindViewHolder,
                // applied to this cell's views.
                if (isClickable)
                {
                    //Checking if this widget has set any custom background color, if so we want to keep it
                    if (flagDrawable != null)
                    {
                        bgTextView.Background = flagDrawable;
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
                    //Setting all backgrounds to null to avoid recycled views to retain the selectable backgruond 
                    mainTextView.Background = null;
                    bgTextView.Background = null;
                    mainTextView.Clickable = false;
                }
                mainTextView.SetTextColor(valueColor);

                

                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    bgTextView.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
                    mainTextView.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
                    white.TextFormatted = Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
                }
                else
                {
                    bgTextView.TextFormatted = Html.FromHtml(value);
                    mainTextView.TextFormatted = Html.FromHtml(value);
                    white.TextFormatted = Html.FromHtml(value);
                }
            }

            /// <summary>
            /// Saves the scroll offset of a horizontal list under the widget and table-row keys set
            /// by UpdateViewHolder, and pauses updates while the list is touched.
            /// </summary>
            private class HorizontalTouchListener : Object, IOnTouchListener
            {
                private SiteWidgets siteWidgets;
                private SiteWidgetAdapter adapter;

                public int index;
                public int widgetIndex;

                public HorizontalTouchListener(SiteWidgets siteWidgets, SiteWidgetAdapter adapter)
                {
                    this.adapter = adapter;
                    this.siteWidgets = siteWidgets;
                }
                /// <summary>
                /// On finger-up, or a cancel when the outer list takes the gesture, store the
                /// horizontal offset of the inner list under [widgetIndex][index] and allow updates.
                /// During other touch phases, updates are paused so a refresh does not jump the list
                /// while it is being dragged.
                /// </summary>
                public bool OnTouch(View v, MotionEvent e)
                {
                    // Any other action, such as down or move, counts as an ongoing drag.
                    if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                    {
                        RecyclerView recyclerView = v as RecyclerView;
                        int scrollPosition = recyclerView.ComputeHorizontalScrollOffset();

                        // Relies on the outer adapter having an entry for widgetIndex that can be
                        // indexed by this row's index.
                        adapter.SavedCustomWidgetScrollPositions[widgetIndex][index] = scrollPosition;
                        siteWidgets.ShouldUpdate = true;

                    }
                    else
                    {
                        siteWidgets.ShouldUpdate = false;
                    }
                    
                    // Returning false leaves the event unconsumed, so the RecyclerView still
                    // scrolls.
                    return false;
                }
            }
        }

        public class TableHeaderViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;

            public TableHeaderViewHolder(View view) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.titleTV);
            }
        }

        /// <summary>
        /// Holds a title and a value over a background view. Clicks on Value report the holder's
        /// current adapter position to listener.
        /// </summary>
        public class TableValueViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public TextView Value;
            public TextView ValueBG;

            public TableValueViewHolder(View view, Action<int> listener) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.textTv);
                Value = view.FindViewById<TextView>(Resource.Id.valueTv);
                ValueBG = view.FindViewById<TextView>(Resource.Id.ValueBG);

                // AdapterPosition is read when the click happens, not when the holder is built, so
                // it stays right after the holder is moved.
                Value.Click += (s, e) => listener(base.AdapterPosition);

            }
        }

        /// <summary>
        /// Holds the pair of bottom buttons. Each click reports the index that
        /// UpdateButtonWithWidgetElement stored in that button's Tag.
        /// </summary>
        public class BottomButtonViewHolder : RecyclerView.ViewHolder
        {
            public Button ButtonLeft;
            public Button ButtonRight;

            public BottomButtonViewHolder(View view, Action<int> listener):base (view)
            {
                ButtonLeft = view.FindViewById<Button>(Resource.Id.ButtonLeft);
                ButtonRight = view.FindViewById<Button>(Resource.Id.WindowButtonRight);


                // Tag is read when the click happens, so it reflects the latest bind. A hidden
                // button cannot be clicked.
                ButtonLeft.Click += (s, e) => listener((int)ButtonLeft.Tag);
                ButtonRight.Click += (s, e) => listener((int)ButtonRight.Tag);
            }
        }
    }
}
