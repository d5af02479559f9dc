/*
 * Backs a ListView with a list of icon-and-title entries. The ListView asks Count for the number
 * of rows and GetView for each one, and GetView inflates the row layout only when it has no view
 * to reuse.
 */
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// The rows of a card's options dialog, an icon and a title each, for a ListView. The row
    /// layout given to the constructor holds dialog_item_icon and dialog_item_title.
    /// </summary>
    class HomeCardDialogListAdapter : BaseAdapter<HomeCardDialogListAdapter.DialogItem>
    {
        public class DialogItem
        {
            public string Title;
            /// <summary>
            /// A drawable resource id, handed straight to SetImageResource.
            /// </summary>
            public int Icon;
        }

        private Activity m_context;
        private List<DialogItem> m_items;
        private int m_rowLayoutResId;

        public HomeCardDialogListAdapter(Activity context, List<DialogItem> items, int rowLayoutResId)
        {
            m_context = context;
            m_items = items;
            m_rowLayoutResId = rowLayoutResId;
        }

        public override DialogItem this[int position]
        {
            get
            {
                return m_items[position];
            }
        }

        public override int Count
        {
            get
            {
                return m_items.Count;
            }
        }

        /// <summary>
        /// The position doubles as the id, so an id names a row position rather than a particular
        /// entry.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled convertView is reused as it is; both the icon and the title are set on
            // every call, so a reused row never keeps the previous entry's content.
            View view = convertView ?? m_context.LayoutInflater.Inflate(m_rowLayoutResId, parent, false);
            view.FindViewById<ImageView>(Resource.Id.dialog_item_icon).SetImageResource(m_items[position].Icon);
            view.FindViewById<TextView>(Resource.Id.dialog_item_title).Text = m_items[position].Title;
            return view;
        }
    }
}
