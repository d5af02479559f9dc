using System;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold a Report's parameters
    /// </summary>
    public class Report
    {
        /// <summary>
        /// Fields are written only by the constructor and exposed through getters, so a Report is
        /// read-only after creation.
        /// </summary>
        private string m_header;
        private string m_streamUrl;
        private string m_ID;
        public string ID
        {
            get
            {
                return m_ID;
            }
        }
        public string Header
        {
            get
            {
                return m_header;
            }
        }
        public string StreamUrl
        {
            get
            {
                return m_streamUrl;
            }
        }
        /// <summary>
        /// Create an object to hold a Report's parameters
        /// </summary>
        public Report(string id, string header, string url)
        {
            // Values are stored as given, with no null or format check on the id or url.
            m_ID = id;
            m_header = header;
            m_streamUrl = url;
        }
    }
}
