using System;
using System.Collections.Generic;

namespace LANVINOR.Backend.API
{
    public static class RestAPIBase
    {
        public static string Scheme
        {
            get
            {
                // The scheme is returned with "://" attached so Url can join it directly to
                // Server.
                if (OverrideUri != null) { return OverrideUri.Scheme + "://"; }

                return "https://";
            }
        }

        public static string Server
        {
            get
            {
                if (OverrideUri != null) { return OverrideUri.Authority; }

                return "api.service.example";
            }
        }

        /// <summary>
        /// The address in the LANVINOR_API_URL environment variable, or null when it is not set;
        /// Scheme and Server then keep their own values.
        /// </summary>
        private static Uri OverrideUri
        {
            get
            {
                return AddressSetting("LANVINOR_API_URL");
            }
        }

        /// <summary>
        /// The address in the named environment variable (e.g. "http://127.0.0.1:5080"), or null
        /// when it is not set.
        /// </summary>
        internal static Uri AddressSetting(string name)
        {
            string url = Environment.GetEnvironmentVariable(name);

            // A non-empty value that is not an absolute URI makes the Uri constructor throw
            // UriFormatException.
            return string.IsNullOrEmpty(url) ? null : new Uri(url);
        }

        public static string APIPath
        {
            get
            {
                return "api";
            }
        }

        public static string APIVersion
        {
            get
            {
                return "3.0";
            }
        }

        public static string APIToken
        {
            get
            {
                // The token is chosen by Controller.Platform; a value outside the four listed
                // cases returns an empty string.
                switch (Controller.Platform)
                {
                    case enPlatform.Android:
                        return "<ANDROID_API_TOKEN>";

                    case enPlatform.iOS:
                        return "<IOS_API_TOKEN>";

                    case enPlatform.Windows:
                        return "<WINDOWS_API_TOKEN>";

                    case enPlatform.TestApp:
                        return "<TESTAPP_API_TOKEN>";
                }

                return "";
            }
        }

        public static string Url
        {
            get
            {
                // Url always ends in "/", which is why BuildUrl strips a leading slash from the
                // path.
                return Scheme + Server + "/" + APIPath + "/" + APIVersion + "/";
            }
        }

        public static string BuildUrl(string path)
        {
            // Only one leading slash is removed, and a null path throws NullReferenceException
            // here.
            if (path.StartsWith("/"))
            {
                path = path.Remove(0, 1);
            }

            return Url + path;
        }

        public static Uri BuildUri(string path)
        {
            Uri uri;

            // Returns null instead of throwing when the built string is not a valid absolute URI.
            if (Uri.TryCreate(BuildUrl(path), UriKind.Absolute, out uri)) { return uri; }

            return null;
        }
    }
}
