using System;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold the Type ID and corresponding header for a search category's short description
    /// </summary>
    public class SearchType
    {
        /// <summary>
        /// Type defaults to zero and Header to null when left unset.
        /// </summary>
        public int Type;
        public string Header;
    }
}
