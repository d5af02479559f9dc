/*
 * A RecyclerView whose column count follows its width. An optional columnWidth attribute is read
 * from the layout at construction, and each measure pass divides the measured width by it to set
 * the span count of a staggered or plain grid layout manager. It starts with a vertical staggered
 * grid of one span.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Support.V7.Widget;
using Android.Runtime;

namespace LANVINOR.Mobile.Droid.Helpers
{
	public class AutofitRecyclerView : RecyclerView
	{
		private StaggeredGridLayoutManager m_manager;
		/// <summary>
		/// -1 means no column width was given, and in that case OnMeasure leaves the span count
		/// untouched.
		/// </summary>
		private int m_columnWidth = -1;

		public AutofitRecyclerView(Context context) : base(context)
		{
			init(context, null);
		}

		public AutofitRecyclerView(Context context, IAttributeSet set) : base(context, set)
		{
			init(context, set);
		}

		public AutofitRecyclerView(Context context, IAttributeSet set, int defStyle) : base(context, set, defStyle)
		{
			init(context, set);
		}

		private void init(Context context, IAttributeSet set)
		{
			if (set != null)
			{
				int[] attrs = new int[] { Android.Resource.Attribute.ColumnWidth };
				Android.Content.Res.TypedArray ta = context.ObtainStyledAttributes(set, attrs);
				m_columnWidth = ta.GetDimensionPixelSize(0, -1);
				ta.Recycle();
			}

			m_manager = new StaggeredGridLayoutManager(1, 1);            
			SetLayoutManager(m_manager);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			if (m_columnWidth > 0)
			{
				// For example, a 1080 px wide view with 300 px columns gets 3 spans, and a view
				// narrower than one column still gets 1.
				int spanCount = Math.Max(1, MeasuredWidth / m_columnWidth);

				var layoutManager = GetLayoutManager() as StaggeredGridLayoutManager;
				if (layoutManager == null)
				{
					var manager = GetLayoutManager() as GridLayoutManager;
					if (manager != null)
						manager.SpanCount = spanCount;
				}
				else
				{
					layoutManager.SpanCount = spanCount;
				}
			}
		}
	}
}
