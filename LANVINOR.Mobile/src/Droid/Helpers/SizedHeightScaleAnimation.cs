/*
 * Animates a view's real height rather than only its drawing. The base ScaleAnimation scales only
 * vertically, and each frame also sets the view's layout height to a value between two heights
 * worked out once from its measured height. This makes the surrounding layout move with the view.
 * The fromY and toY factors therefore act as fractions of the view's natural height.
 */
using Android.Views.Animations;
using Android.Views;

namespace LANVINOR.Mobile.Droid.Helpers
{
    public class SizedHeightScaleAnimation : ScaleAnimation
    {
        private float m_fromheight;
        private float m_toHeight;
        private View m_viewToScale;

        public SizedHeightScaleAnimation(View viewToScale, float fromY, float toY) : base(1.0f, 1.0f, fromY, toY)
        {
            init(viewToScale, fromY, toY);
        }
        public SizedHeightScaleAnimation(View viewToScale, float fromY, float toY, float pivotX, float pivotY) : base(1.0f, 1.0f, fromY, toY, pivotX, pivotY)
        {
            init(viewToScale, fromY, toY);
        }

        public SizedHeightScaleAnimation(View viewToScale, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) : base(1.0f, 1.0f, fromY, toY, pivotXType, pivotXValue, pivotYType, pivotYValue)
        {
            init(viewToScale, fromY, toY);
        }

        private void init(View viewToScale, float fromY, float toY)
        {
            m_viewToScale = viewToScale;
            // Measured once at construction, so later content changes do not alter the start and
            // end heights.
            viewToScale.Measure(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            m_fromheight = viewToScale.MeasuredHeight * fromY;
            m_toHeight = viewToScale.MeasuredHeight * toY;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            base.ApplyTransformation(interpolatedTime, t);

            // A linear blend of the two heights by interpolated time, truncated to whole pixels.
            // For example, a 200 px view animated from 0 to 1 is 50 px tall at time 0.25.
            int newHeight = (int)((m_fromheight * (1.0f - interpolatedTime)) + (m_toHeight * interpolatedTime));
            var layoutParmas = m_viewToScale.LayoutParameters;
            layoutParmas.Height = newHeight;
            m_viewToScale.LayoutParameters = layoutParmas;
            // RequestLayout makes the parent lay out again with the new height.
            m_viewToScale.RequestLayout();
        }
    }
}
