using System;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold the Type ID and corresponding header for a report category's short description
    /// </summary>
    public class ReportType
    {
        /// <summary>
        /// Plain public fields, default zero and null until assigned.
        /// </summary>
        public int Type;
        public string Header;
    }
}
