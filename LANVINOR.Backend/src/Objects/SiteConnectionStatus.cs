/*
 * Records whether one site was online at its latest check, and builds that record from JSON
 * through the static FromJSON. Its keys are camelCase, unlike the snake_case keys of the other
 * parsers here. All three properties have internal setters, so outside the assembly the record is
 * read-only.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects
{
    public class SiteConnectionStatus
    {
        #region Properties

        private int m_siteId;
        /// <summary>
        /// Unique identifier of Site
        /// </summary>
        public int SiteID { get { return m_siteId; } internal set { m_siteId = value; } }

        private bool m_status;
        /// <summary>
        /// Current Online status of Site
        /// </summary>
        public bool Status { get { return m_status; } internal set { m_status = value; } }

        private DateTime m_timestamp;
        /// <summary>
        /// Timestamp of latest check of Site
        /// </summary>
        public DateTime Timestamp {  get { return m_timestamp; } internal set { m_timestamp = value; } }

        #endregion

        #region Methods

        public JObject ToJSON()
        {
            JObject json = new JObject();

            return json;
        }

        public static SiteConnectionStatus FromJSON(JObject json)
        {
            // At least three properties are required, else null. Missing keys leave SiteID 0,
            // Status false and Timestamp DateTime.MinValue.
            if ((json != null) && (json.Count >= 3))
            {
                SiteConnectionStatus siteConnectionStatus = new SiteConnectionStatus();

                if (json["siteId"] != null)
                {
                    siteConnectionStatus.SiteID = Convert.ToInt32(((JValue)json["siteId"]).Value);
                }

                if (json["status"] != null)
                {
                    // Convert.ToBoolean accepts a JSON boolean, a number (nonzero is true) or the
                    // strings "true" and "false" in any case. Other strings throw FormatException.
                    siteConnectionStatus.Status = Convert.ToBoolean(((JValue)json["status"]).Value);
                }

                if (json["timestamp"] != null)
                {
                    siteConnectionStatus.Timestamp = Convert.ToDateTime(((JValue)json["timestamp"]).Value);
                }

                return siteConnectionStatus;
            }

            return null;
        }

        #endregion

    }
}
