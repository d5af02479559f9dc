/*
 * A RecyclerView adapter over a list of timeline items, in which a null entry stands for a loading
 * row. GetItemViewType maps null to the loader layout and every other entry to the item layout,
 * and OnBindViewHolder fills each kind. Items is a public list that callers change or replace
 * directly, sending their own notifications. Taps on a row, and on its comments area, are raised
 * as ItemClick and CommentsClick with the adapter position.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    class UnlimitedAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> CommentsClick;
        /// <summary>
        /// ItemCount follows this list directly, including any null loader entry.
        /// </summary>
        public List<DataTypes.TimelineItem> Items;
        bool loading;
        const int VIEW_ITEM = 0;
        const int VIEW_LOAD = 1;
        Activity context;

        void OnCommentsClick(int position)
        {
            CommentsClick?.Invoke(this, position);
        }
        Random m_randomNum = new Random();
        public UnlimitedAdapter(Activity context, List<DataTypes.TimelineItem> listItems)
        {
            this.context = context;
            Items = listItems;
        }

        public override int ItemCount => Items.Count;

        public override int GetItemViewType(int position)
        {
            // A null entry gets the loader layout; every other entry gets the item layout.
            return (Items[position] == null) ? VIEW_LOAD : VIEW_ITEM;
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_ITEM)
            {
                var view = context.LayoutInflater.Inflate(Resource.Layout.item_timeline, parent, false);
                // OnClick and OnCommentsClick are passed in as callbacks, so holders raise the
                // adapter's events without knowing about the subscribers.
                return new MainItemViewHolder(context, view, OnClick, OnCommentsClick, this);
            } else {
                var view = context.LayoutInflater.Inflate(Resource.Layout.loader, parent, false);
                return new LoadingViewHolder(context, view);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The view type ensures only non-null items reach a MainItemViewHolder, so the item
            // fields can be read here.
            if (holder is MainItemViewHolder) {
                MainItemViewHolder MainHolder = holder as MainItemViewHolder;
                var item = Items[position];
                // The title joins the site with a relative time built by GetTimeAgo from the
                // item's time.
                MainHolder.Title.Text = item.Site + " - " + GlobalHelperMethods.GetTimeAgo(item.Time);
                MainHolder.TimelineItemId = item.Id;

                DataTypes.PublicEnums.TimelineType timelineType = Items[position].TimelineType;
                // "Efficiency" and "Report" each get their own icon, while "Alarm" and every other
                // type share the alarms icon.
                switch (timelineType.Type)
                {
                    case ("Efficiency"):
                        MainHolder.ImageAlert.SetImageResource(Resource.Drawable.ic_efficiency_status);
                        break;
                    case ("Report"):
                        MainHolder.ImageAlert.SetImageResource(Resource.Drawable.ic_device_status);
                        break;
                    case ("Alarm"):
                        MainHolder.ImageAlert.SetImageResource(Resource.Drawable.ic_alarms_status);
                        break;
                    default:
                        MainHolder.ImageAlert.SetImageResource(Resource.Drawable.ic_alarms_status);
                        break;
                }

               
                MainHolder.TextHeader.Text = item.Title;
                MainHolder.TextDescription.Text = item.Description;
                // The singular is used only for exactly one: 0 gives "0 Comments", 1 gives "1
                // Comment", 3 gives "3 Comments".
                MainHolder.TextNumComments.Text = (item.NumberOfComments != 1) ? item.NumberOfComments + " Comments" : item.NumberOfComments + " Comment";
            } else {
                (holder as LoadingViewHolder).Progress.Indeterminate = true;
            }
        }

        /// <summary>
        /// Click handlers are attached once when the holder is created and read AdapterPosition at
        /// tap time, so a recycled holder reports the row it currently shows.
        /// </summary>
        private class MainItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public ImageView ImageAlert;
            public TextView TextHeader;
            public TextView TextDescription;
            public int TimelineItemId;
            public TextView TextNumComments;
            RelativeLayout CommentsOpen;
            View view;
            Activity context;
            UnlimitedAdapter adapter;
            RelativeLayout mCommentsContent;
            private View mViewToAdd;


            public MainItemViewHolder(Activity context, View view, Action<int> listener, Action<int> commentListener, UnlimitedAdapter adapter) : base(view)
            {
                this.context = context;
                this.view = view;
                CommentsOpen = view.FindViewById<RelativeLayout>(Resource.Id.commentOpenDialog);
                // A tap on the comments area reports the row's current position through the
                // comments callback.
                CommentsOpen.Click += (sender, e) => commentListener(this.AdapterPosition);
                // A tap elsewhere on the row goes to the row itself.
                view.Click += (sender, e) => listener(this.AdapterPosition);
                Title = view.FindViewById<TextView>(Resource.Id.title);
                ImageAlert = view.FindViewById<ImageView>(Resource.Id.imageAlert);
                TextHeader = view.FindViewById<TextView>(Resource.Id.textHeader);
                TextDescription = view.FindViewById<TextView>(Resource.Id.textDescription);
                TextNumComments = view.FindViewById<TextView>(Resource.Id.textNumComments);
                this.adapter = adapter;
                mCommentsContent = view.FindViewById<RelativeLayout>(Resource.Id.commentsContent);
            }
        }

        /// <summary>
        /// Holds the progress bar of the loader row, which OnBindViewHolder sets to indeterminate.
        /// </summary>
        private class LoadingViewHolder : RecyclerView.ViewHolder
        {
            public ProgressBar Progress;
            View view;
            Activity context;

            public LoadingViewHolder(Activity context, View view) : base(view)
            {
                this.context = context;
                this.view = view;
                Progress = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            }
        }
    }
}
