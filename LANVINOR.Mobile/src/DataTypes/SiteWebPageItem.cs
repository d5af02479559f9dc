namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Helper object to hold a websites details, and a websites category for use in adapters
    /// </summary>
    public class SiteWebPageItem
    {
        /// <summary>
        /// Both fields start null; an adapter reading them must expect unset values.
        /// </summary>
        public LANVINOR.Backend.Objects.WebPageCategory WebPageCategory;
        public LANVINOR.Backend.Objects.WebPage WebPage;
    }
}
