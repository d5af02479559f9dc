using System;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold a search category and the header to display for the category
    /// </summary>
    public class SearchItem
    {
        /// <summary>
        /// Both fields start null and are set by whoever builds the item.
        /// </summary>
        public SearchType SearchType;
        public string Header;
    }
}
