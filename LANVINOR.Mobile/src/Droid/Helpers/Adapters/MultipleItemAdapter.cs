using System.Collections.Generic;
using System.Linq;
using Android.App;
using LANVINOR.Backend.Objects.Widgets;

namespace LANVINOR.Mobile.Droid.Helpers.Adapters
{
    /// <summary>
    /// The scrolling row of a settings list: MultipleConfigItemAdapter over the row's settings,
    /// since both kinds of SettingItem hold just their Setting.
    /// </summary>
    class MultipleItemAdapter : MultipleConfigItemAdapter
    {
        public MultipleItemAdapter(Activity context, SiteWidgetAdapter adapter, List<GeneralSettingsListWidget.SettingItem> items, List<string> headings, Fragments.Sites.SiteWidgets siteWidgets)
            : base(context, adapter, items.Select(item => new GeneralConfigurationListWidget.SettingItem { Setting = item.Setting }).ToList(), headings, siteWidgets)
        {
        }
    }
}
