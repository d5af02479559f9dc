/*
 * Widget that stores a camera's string identifier, an API key, and default and image sizes read
 * once from settings JSON, and builds snapshot image URLs from them. The constructor fills private
 * fields that have no setters afterward. BuildSnapshotURL combines the stored identifier and key
 * with a site and width given by the caller into one request URL.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class DairyFarmUbiquitiCameraWidget : Widget
    {
        #region Properties

        /// <summary>
        /// Holds the camera_guid value when present, else camera_id; any scalar is converted to
        /// text.
        /// </summary>
        private string m_cameraId;
        public string CameraID { get { return m_cameraId; } }

        /// <summary>
        /// Sent as the apiKey query parameter of each snapshot URL built by this widget.
        /// </summary>
        private string m_apiKey;

        public string APIKey { get { return m_apiKey; } }

        private int m_defaultWidth;
        /// <summary>
        /// Percentage Width for default View
        /// </summary>
        public int DefaultWidth { get { return m_defaultWidth; } }

        private int m_defaultHeight;
        /// <summary>
        /// Percentage Height for default View
        /// </summary>
        public int DefaultHeight { get { return m_defaultHeight; } }

        /// <summary>
        /// The compact and full image sizes are only stored. BuildSnapshotURL takes its width from
        /// its caller, not from these fields.
        /// </summary>
        private int m_compactImageWidth;
        /// <summary>
        /// Width of Compact Image
        /// </summary>
        public int CompactImageWidth { get { return m_compactImageWidth; } }

        private int m_compactImageHeight;
        /// <summary>
        /// Height of Compact Image
        /// </summary>
        public int CompactImageHeight { get { return m_compactImageHeight; } }

        private int m_fullImageWidth;
        /// <summary>
        /// Width of Full Image
        /// </summary>
        public int FullImageWidth { get { return m_fullImageWidth; } }

        private int m_fullImageHeight;
        /// <summary>
        /// Height of Full Image
        /// </summary>
        public int FullImageHeight { get { return m_fullImageHeight; } }

        #endregion

        #region Constructor

        internal DairyFarmUbiquitiCameraWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            if ((settings != null) && (settings.Count >= 2))
            {
                // camera_guid wins when both keys are present, and camera_id is read only if
                // camera_guid is absent. A JSON null camera_guid still counts as present.
                if (settings["camera_guid"] != null)
                {
                    m_cameraId = Convert.ToString(((JValue)settings["camera_guid"]).Value);
                }
                else if (settings["camera_id"] != null)
                {
                    m_cameraId = Convert.ToString(((JValue)settings["camera_id"]).Value);
                }
                if (settings["api_key"] != null)
                {
                    m_apiKey = Convert.ToString(((JValue)settings["api_key"]).Value);
                }
                if (settings["default_width"] != null)
                {
                    m_defaultWidth = Convert.ToInt32(((JValue)settings["default_width"]).Value);
                }
                if (settings["default_height"] != null)
                {
                    m_defaultHeight = Convert.ToInt32(((JValue)settings["default_height"]).Value);
                }
                if (settings["compact_image_width"] != null)
                {
                    m_compactImageWidth = Convert.ToInt32(((JValue)settings["compact_image_width"]).Value);
                }
                if (settings["compact_image_height"] != null)
                {
                    m_compactImageHeight = Convert.ToInt32(((JValue)settings["compact_image_height"]).Value);
                }
                if (settings["full_image_width"] != null)
                {
                    m_fullImageWidth = Convert.ToInt32(((JValue)settings["full_image_width"]).Value);
                }
                if (settings["full_image_height"] != null)
                {
                    m_fullImageHeight = Convert.ToInt32(((JValue)settings["full_image_height"]).Value);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null unless siteid is positive. The host name is built from the site id, so site
        /// 12 gives host "rtu12", unless the LANVINOR_CAMERA_URL environment variable gives another
        /// address.
        /// </summary>
        public string BuildSnapshotURL(int siteid, int width)
        {
            if (siteid > 0)
            {
                // A configured address replaces only the scheme and authority; its path is
                // dropped. A setting with a non-default port such as 9000 and a path keeps the
                // host and port 9000 but not the path.
                Uri address = API.RestAPIBase.AddressSetting("LANVINOR_CAMERA_URL");
                // The ct value is the seconds from DateTime.MinValue to local now, including a
                // fraction, so two calls almost never yield the same URL. Its text form follows
                // the current culture. Width is inserted unchecked, so 0 or a negative number is
                // sent as is.
                return (address != null ? address.Scheme + "://" + address.Authority : "http://rtu" + siteid.ToString() + @".remote-units.example:7080") + @"/api/2.0/snapshot/camera/" + m_cameraId.ToString() + "?force=true&width=" + width.ToString() + "&apiKey=" + m_apiKey + "&ct=" + (DateTime.Now - DateTime.MinValue).TotalSeconds.ToString();
            }

            return null;
        }

        #endregion

    }
}
