/*
 * Widget that stores a camera's identifier, default view size, and compact and full MJPEG stream
 * sizes and source, all taken once from a settings JSON object at construction. Its keys, fields
 * and parsing match the fixed-camera widget key for key, so the same settings object yields
 * identical values in either class. The base Widget receives type, title and the new-line flag
 * first. Then each present key overwrites its field's default of 0 or null, and read-only
 * properties expose the results.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects.Widgets
{
    public class CamerasDahuaPTZCameraWidget : Widget
    {
        #region Properties

        private int m_cameraId;
        /// <summary>
        /// Unique identifier for the Camera
        /// </summary>
        public int CameraID { get { return m_cameraId; } }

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

        private int m_compactMJPEGVideoWidth;
        /// <summary>
        /// Width of Compact MJPEG video
        /// </summary>
        public int CompactMJPEGVideoWidth { get { return m_compactMJPEGVideoWidth; } }

        private int m_compactMJPEGVideoHeight;
        /// <summary>
        /// Height of Compact MJPEG video
        /// </summary>
        public int CompactMJPEGVideoHeight { get { return m_compactMJPEGVideoHeight; } }

        private int m_fullMJPEGVideoWidth;
        /// <summary>
        /// Width of Full MJPEG video
        /// </summary>
        public int FullMJPEGVideoWidth { get { return m_fullMJPEGVideoWidth; } }

        private int m_fullMJPEGVideoHeight;
        /// <summary>
        /// Height of Full MJPEG video
        /// </summary>
        public int FullMJPEGVideoHeight { get { return m_fullMJPEGVideoHeight; } }

        private string m_mjpegVideoSource;
        /// <summary>
        /// URL end point for the MJPEG source
        /// </summary>
        public string MJPEGVideoSource { get { return m_mjpegVideoSource; } }

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the widget.
        /// Settings may be null, which leaves every field at its default.
        /// </summary>
        internal CamerasDahuaPTZCameraWidget(enWidgetType type, string title, bool placeonnewline, JObject settings) : base(type, title, placeonnewline)
        {
            // Fewer than two settings properties skips parsing altogether, even if one of them is
            // camera_id. A settings object holding only camera_id therefore yields CameraID 0.
            if ((settings != null) && (settings.Count >= 2))
            {
                if (settings["camera_id"] != null)
                {
                    // Convert.ToInt32 takes a JSON integer or a numeric string. A value such as
                    // "cam-1" throws FormatException and aborts construction.
                    m_cameraId = Convert.ToInt32(((JValue)settings["camera_id"]).Value);
                }
                if (settings["default_width"] != null)
                {
                    m_defaultWidth = Convert.ToInt32(((JValue)settings["default_width"]).Value);
                }
                if (settings["default_height"] != null)
                {
                    m_defaultHeight = Convert.ToInt32(((JValue)settings["default_height"]).Value);
                }
                if (settings["compact_mjpeg_video_width"] != null)
                {
                    m_compactMJPEGVideoWidth = Convert.ToInt32(((JValue)settings["compact_mjpeg_video_width"]).Value);
                }
                if (settings["compact_mjpeg_video_height"] != null)
                {
                    m_compactMJPEGVideoHeight = Convert.ToInt32(((JValue)settings["compact_mjpeg_video_height"]).Value);
                }
                if (settings["full_mjpeg_video_width"] != null)
                {
                    m_fullMJPEGVideoWidth = Convert.ToInt32(((JValue)settings["full_mjpeg_video_width"]).Value);
                }
                if (settings["full_mjpeg_video_height"] != null)
                {
                    m_fullMJPEGVideoHeight = Convert.ToInt32(((JValue)settings["full_mjpeg_video_height"]).Value);
                }
                if (settings["mjpeg_video_source"] != null)
                {
                    // Any scalar is turned into text here, so a numeric source such as 8080
                    // becomes the string "8080". Nothing checks that the result is a URL.
                    m_mjpegVideoSource = Convert.ToString(((JValue)settings["mjpeg_video_source"]).Value);
                }
            }
        }

        #endregion

    }
}
