using System;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold a Report and other miscellaneous parameters
    /// </summary>
    public class ReportContainer
    {
        //Report Information
        public Report Report;
        /// <summary>
        /// Public fields with no constructor; both stay null until a caller assigns them.
        /// </summary>
        public ReportType ReportType;
    }
}
