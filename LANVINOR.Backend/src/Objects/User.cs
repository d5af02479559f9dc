/*
 * Carries a portal user's identity, contact details, PIN and administrator flags, and lifecycle
 * timestamps, and builds one from a snake_case JSON object through the static FromJSON. FromJSON
 * sets only the properties whose keys are present, so a missing timestamp stays DateTime.MinValue
 * and a missing flag stays false. Identity, flags and timestamps have internal setters, while
 * names, email and mobile are publicly writable, so code outside the assembly can edit only the
 * contact fields.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LANVINOR.Backend.Objects
{
    public class User
    {
        #region Properties

        /// <summary>
        /// The identifier is a string here, not an int as for sites. Convert.ToString keeps a
        /// numeric JSON id as its digits, so 42 becomes "42".
        /// </summary>
        private string m_id;
        /// <summary>
        /// Unique identifier for User
        /// </summary>
        public string ID { get { return m_id; } internal set { m_id = value; } }

        private string m_firstName;
        /// <summary>
        /// First Name of User
        /// </summary>
        public string FirstName { get { return m_firstName; } set { m_firstName = value; } }

        private string m_lastName;
        /// <summary>
        /// Last Name of User
        /// </summary>
        public string LastName { get { return m_lastName; } set { m_lastName = value; } }

        /// <summary>
        /// FullName is read from its own key and is not composed from FirstName and LastName, so
        /// changing those two leaves FullName as it was.
        /// </summary>
        private string m_fullName;
        /// <summary>
        /// Full Name of User
        /// </summary>
        public string FullName { get { return m_fullName; } internal set { m_fullName = value; } }

        private string m_email;
        /// <summary>
        /// Email of User
        /// </summary>
        public string Email { get { return m_email; } set { m_email = value; } }

        private string m_mobile;
        /// <summary>
        /// Mobile number of User
        /// </summary>
        public string Mobile { get { return m_mobile; } set { m_mobile = value; } }

        private bool m_hasPinCode;
        /// <summary>
        /// True if User has a PIN Code, otherwise False
        /// </summary>
        public bool HasPinCode { get { return m_hasPinCode; } internal set { m_hasPinCode = value; } }

        private bool m_isAdmin;
        /// <summary>
        /// True if User has Administration rights, otherwise False
        /// </summary>
        public bool IsAdmin { get { return m_isAdmin; } internal set { m_isAdmin = value; } }

        private DateTime m_createdTimestamp;
        /// <summary>
        /// Timestamp of when User was created
        /// </summary>
        public DateTime CreatedTimestamp { get { return m_createdTimestamp; } internal set { m_createdTimestamp = value; } }

        private DateTime m_activatedTimestamp;
        /// <summary>
        /// Timestamp of when User was activated
        /// </summary>
        public DateTime ActivatedTimestamp { get { return m_activatedTimestamp; } internal set { m_activatedTimestamp = value; } }

        private DateTime m_welcomeCompletedTimestamp;
        /// <summary>
        /// Timestamp of when User completed Portal's Welcome page
        /// </summary>
        public DateTime WelcomeCompletedTimestamp { get { return m_welcomeCompletedTimestamp; } internal set { m_welcomeCompletedTimestamp = value; } }

        private DateTime m_lastUpdate;
        /// <summary>
        /// Timestamp of latest update to User
        /// </summary>
        public DateTime LastUpdate { get { return m_lastUpdate; } internal set { m_lastUpdate = value; } }

        #endregion

        #region Methods

        public JObject ToJSON()
        {
            JObject json = new JObject();

            return json;
        }

        public static User FromJSON(JObject json)
        {
            // The other parsers here demand a minimum count equal to their number of keys, but
            // this guard accepts any object with two or more properties. An object holding only
            // "id" returns null.
            if ((json != null) && (json.Count > 1))
            {
                User user = new User();

                if (json["id"] != null)
                {
                    user.ID = Convert.ToString(((JValue)json["id"]).Value);
                }

                if (json["first_name"] != null)
                {
                    user.FirstName = Convert.ToString(((JValue)json["first_name"]).Value);
                }

                if (json["last_name"] != null)
                {
                    user.LastName = Convert.ToString(((JValue)json["last_name"]).Value);
                }

                if (json["full_name"] != null)
                {
                    user.FullName = Convert.ToString(((JValue)json["full_name"]).Value);
                }

                if (json["email"] != null)
                {
                    user.Email = Convert.ToString(((JValue)json["email"]).Value);
                }

                if (json["mobile"] != null)
                {
                    user.Mobile = Convert.ToString(((JValue)json["mobile"]).Value);
                }

                if (json["has_pin_code"] != null)
                {
                    // The flag conversions follow Convert.ToBoolean: a JSON true or false, a
                    // nonzero number as true, and the strings "true" and "false". A JSON null
                    // gives false, and other strings throw FormatException.
                    user.HasPinCode = Convert.ToBoolean(((JValue)json["has_pin_code"]).Value);
                }

                if (json["is_admin"] != null)
                {
                    user.IsAdmin = Convert.ToBoolean(((JValue)json["is_admin"]).Value);
                }

                if (json["created_timestamp"] != null)
                {
                    // Timestamp strings are parsed with the current culture's date rules. If
                    // Json.NET already read the value as a DateTime, it passes through unchanged,
                    // and a JSON null gives DateTime.MinValue.
                    user.CreatedTimestamp = Convert.ToDateTime(((JValue)json["created_timestamp"]).Value);
                }

                if (json["activated_timestamp"] != null)
                {
                    user.ActivatedTimestamp = Convert.ToDateTime(((JValue)json["activated_timestamp"]).Value);
                }

                if (json["welcome_completed_timestamp"] != null)
                {
                    user.WelcomeCompletedTimestamp = Convert.ToDateTime(((JValue)json["welcome_completed_timestamp"]).Value);
                }

                if (json["last_update"] != null)
                {
                    user.LastUpdate = Convert.ToDateTime(((JValue)json["last_update"]).Value);
                }

                // The returned User may have any subset of its properties set, and a caller cannot
                // tell a missing key from a default value such as false.
                return user;
            }

            return null;
        }

        #endregion

    }
}
