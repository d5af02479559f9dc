using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Widget;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Mobile.Droid.Fragments.Sites;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// Base of the inner adapters of the site widgets, whose rows show widget values read from
    /// the page's SiteWidgets.
    /// </summary>
    abstract class SiteWidgetItemsAdapter : RecyclerView.Adapter
    {
        protected Activity m_context;
        protected SiteWidgetAdapter m_adapter;
        protected SiteWidgets siteWidgets;

        protected SiteWidgetItemsAdapter(Activity context, SiteWidgetAdapter adapter, SiteWidgets siteWidgets)
        {
            m_context = context;
            m_adapter = adapter;
            this.siteWidgets = siteWidgets;
        }

        /// <summary>
        /// Shows the element's value after the label, in the value's colour, and returns whether
        /// the value can be written.
        /// </summary>
        protected bool ShowValue(TextView textView, WidgetElement element, string label)
        {
            ShapeDrawable valueBG;
            string valueStr;
            bool clickableValue;
            Color valueColor;

            WidgetHelper.GetWidgetValueItem(element, m_context, m_adapter, siteWidgets, out valueStr, out clickableValue, out valueColor, out valueBG);
            textView.SetTextColor(valueColor);
            SetHtmlText(textView, label + valueStr);
            return clickableValue;
        }

        protected void SetHtmlText(TextView textView, string html)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                textView.TextFormatted = Html.FromHtml(html, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                textView.TextFormatted = Html.FromHtml(html);
            }
        }
    }
}
