/*
 * Feeds a RecyclerView with a header row for the TimelineItem at position 0, followed by one row
 * for each comment in Items. Positions are shifted by one for the header, so row n shows Items[n -
 * 1]. The header's close button calls OnCloseClick, which raises CloseClick. AddItem appends a
 * comment and notifies its row.
 */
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
    /// The comments dialog of a timeline item: the first row shows the item with a close button,
    /// and each further row one comment of Items, held as {author, text, time}.
    /// </summary>
    class CommentPopUpAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The constructor's list itself is kept, not a copy, so AddItem also changes the caller's
        /// list.
        /// </summary>
        public List<string[]> Items;
        /// <summary>
        /// Raised with the adapter as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler CloseClick;

        /// <summary>
        /// The view type constants tie GetItemViewType to OnCreateViewHolder.
        /// </summary>
        const int VIEW_ITEM = 0;
        const int VIEW_COMMENT = 1;

        class ItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;
            public TextView TextHeader;
            public TextView TextDescription;

            /// <summary>
            /// listener is the adapter's OnCloseClick, attached once when the holder is made.
            /// </summary>
            public ItemViewHolder(View view, Action listener) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.title);
                TextHeader = view.FindViewById<TextView>(Resource.Id.textHeader);
                TextDescription = view.FindViewById<TextView>(Resource.Id.textDescription);
                view.FindViewById<Button>(Resource.Id.buttonClose).Click += (object sender, EventArgs e) => { listener(); };
            }
        }

        class CommentViewHolder : RecyclerView.ViewHolder
        {
            public TextView Author;
            public TextView Text;
            public TextView Time;

            public CommentViewHolder(View view) : base(view)
            {
                Author = view.FindViewById<TextView>(Resource.Id.textCommentAuthor);
                Text = view.FindViewById<TextView>(Resource.Id.textComment);
                Time = view.FindViewById<TextView>(Resource.Id.textCommentTime);
            }
        }

        private void OnCloseClick()
        {
            // Does nothing when there are no subscribers.
            if (CloseClick != null)
                CloseClick(this, EventArgs.Empty);
        }

        private Activity m_context;
        private TimelineItem m_item;

        public CommentPopUpAdapter(Activity context, TimelineItem item, List<string[]> items)
        {
            m_context = context;
            m_item = item;
            Items = items;
        }

        /// <summary>
        /// Appends a comment as the last row.
        /// </summary>
        public void AddItem(string[] comment)
        {
            Items.Add(comment);
            // After Add, Count equals the new row's position because the header occupies position
            // 0. For example, with 3 comments, adding one makes Count 4, and the new row at
            // position 4 shows Items[3].
            NotifyItemInserted(Items.Count);
        }

        public override int GetItemViewType(int position)
        {
            // Only position 0 is the header; every other position is a comment.
            return position == 0 ? VIEW_ITEM : VIEW_COMMENT;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The holder's type follows the view type chosen in OnCreateViewHolder.
            if (holder is ItemViewHolder)
            {
                ItemViewHolder itemHolder = holder as ItemViewHolder;
                // Builds the header title as "site - time ago".
                itemHolder.Title.Text = m_item.Site + " - " + GlobalHelperMethods.GetTimeAgo(m_item.Time);
                itemHolder.TextHeader.Text = m_item.Title;
                itemHolder.TextDescription.Text = m_item.Description;
            }
            else
            {
                CommentViewHolder commentHolder = holder as CommentViewHolder;
                // Position 1 maps to Items[0].
                string[] comment = Items[position - 1];
                // Each comment must have at least three elements: author, text, time.
                commentHolder.Author.Text = comment[0];
                commentHolder.Text.Text = comment[1];
                commentHolder.Time.Text = comment[2];
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_ITEM)
            {
                // The close callback is passed in so the header row can raise CloseClick.
                return new ItemViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.comment_popup_header, parent, false), OnCloseClick);
            }
            else
            {
                return new CommentViewHolder(m_context.LayoutInflater.Inflate(Resource.Layout.comment_popup_item, parent, false));
            }
        }

        public override int ItemCount
        {
            get
            {
                // The item's own row comes before the comments.
                return Items.Count + 1;
            }
        }
    }
}
