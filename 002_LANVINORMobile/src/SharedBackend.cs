using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LANVINOR.Backend.Objects;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Backend.Objects.WebTransformedValues;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Mobile.DataTypes;

namespace LANVINOR.Backend
{
    /// <summary>
    /// The app's one way into the Controller, shared by every screen. Each call is made from a
    /// worker thread and counts as activity, so an idle session can be timed out.
    /// </summary>
    public class SharedBackend
    {
        /// <summary>
        /// How long the app may stay idle before HasTimedOut locks the session.
        /// </summary>
        private static readonly TimeSpan m_timeout = TimeSpan.FromMinutes(10);

        private static readonly SharedBackend m_instance = new SharedBackend();
        public static SharedBackend Instance { get { return m_instance; } }

        private DateTime m_lastActivity = DateTime.Now;
        private object m_lastActivityLock = new object();

        /// <summary>
        /// The axis range the user last set for each site's quick graph, by (site, graph).
        /// </summary>
        private readonly ConcurrentDictionary<(int, int), (double, double)> m_graphScales = new ConcurrentDictionary<(int, int), (double, double)>();

        private SharedBackend() { }

        /// <summary>
        /// Controller.Authenticate stores the ids and marks the session active itself.
        /// </summary>
        public enResult LoginUser(string email, string password)
        {
            Touch();
            return Controller.Authenticate(email, password, out string userid, out string sessionid);
        }

        /// <summary>
        /// Returns null when the two entries differ, else the result of creating the PIN.
        /// </summary>
        public enResult? CreatePIN(string first, string second)
        {
            Touch();
            if (first != second)
            {
                return null;
            }

            return Controller.CreateNewPinCode(first);
        }

        public enResult Unlock(string pin)
        {
            Touch();
            return Controller.ActivateSession(pin);
        }

        /// <summary>
        /// Ends the session on the server; the local state is cleared whatever the result.
        /// </summary>
        public enResult Logout()
        {
            return Controller.DestroySession();
        }

        /// <summary>
        /// The sites grouped by type: a header row (Type only) before the sites of each type.
        /// </summary>
        public enResult GetSitesDroid(out List<SiteListItem> items)
        {
            Touch();
            items = new List<SiteListItem>();
            enResult result = Controller.GetSites(out Dictionary<int, Site> sites, out Dictionary<int, SiteType> types);
            if (result != enResult.Success)
            {
                return result;
            }

            foreach (var group in sites.Values.GroupBy(site => site.TypeID).OrderBy(group => group.Key))
            {
                types.TryGetValue(group.Key, out SiteType type);
                items.Add(new SiteListItem { Type = type });
                items.AddRange(group.OrderBy(site => site.Name).Select(site => new SiteListItem { Type = type, Site = site }));
            }

            return result;
        }

        /// <summary>
        /// The site's pages by category, in navigation order: a header row (WebPageCategory only)
        /// before the pages of each category.
        /// </summary>
        public enResult GetSiteControlsDroid(int siteID, out List<SiteWebPageItem> items)
        {
            Touch();
            items = new List<SiteWebPageItem>();
            enResult result = Controller.GetWebPages(siteID, out Dictionary<string, WebPage> pages, out Dictionary<string, WebPageCategory> categories);
            if (result != enResult.Success)
            {
                return result;
            }

            foreach (WebPageCategory category in categories.Values.OrderBy(category => category.NavigationOrder))
            {
                items.Add(new SiteWebPageItem { WebPageCategory = category });
                items.AddRange(pages.Values.Where(page => page.Category == category.Identifier).OrderBy(page => page.NavigationOrder)
                    .Select(page => new SiteWebPageItem { WebPageCategory = category, WebPage = page }));
            }

            return result;
        }

        public enResult GetWebPage(int siteID, string category, string identifier, out WebPage page, out List<Widget> widgets)
        {
            Touch();
            return Controller.GetWebPage(siteID, category, identifier, out page, out widgets);
        }

        public enResult GetWebPointSettings(int siteID, out ConcurrentDictionary<int, WebPointSettings> settings)
        {
            Touch();
            enResult result = Controller.GetWebPointSettings(siteID, out Dictionary<int, WebPointSettings> found);
            settings = new ConcurrentDictionary<int, WebPointSettings>(found ?? new Dictionary<int, WebPointSettings>());
            return result;
        }

        public enResult GetWebPoints(int siteID, string category, string identifier, bool force, out ConcurrentDictionary<int, WebPoint> points)
        {
            Touch();
            enResult result = Controller.GetWebPoints(siteID, category, identifier, force, out Dictionary<int, WebPoint> found);
            points = new ConcurrentDictionary<int, WebPoint>(found ?? new Dictionary<int, WebPoint>());
            return result;
        }

        public enResult GetWebTransformedValues(int siteID, string category, string identifier, bool force, out ConcurrentDictionary<int, WebTransformedValue> values)
        {
            Touch();
            enResult result = Controller.GetWebTransformedValues(siteID, category, identifier, force, out Dictionary<int, WebTransformedValue> found);
            values = new ConcurrentDictionary<int, WebTransformedValue>(found ?? new Dictionary<int, WebTransformedValue>());
            return result;
        }

        public enResult GetWebTransformedValueSettings(int siteID, out ConcurrentDictionary<int, WebTransformedValueSettings> settings)
        {
            Touch();
            enResult result = Controller.GetWebTransformedValueSettings(siteID, out Dictionary<int, WebTransformedValueSettings> found);
            settings = new ConcurrentDictionary<int, WebTransformedValueSettings>(found ?? new Dictionary<int, WebTransformedValueSettings>());
            return result;
        }

        /// <summary>
        /// Keeps the axis range the user set for a site's quick graph; the server holds no scale.
        /// </summary>
        public void SetGraphScale(int siteID, int graphID, double upper, double lower)
        {
            Touch();
            m_graphScales[(siteID, graphID)] = (upper, lower);
        }

        /// <summary>
        /// True once the app has been idle for longer than the timeout. The session is then locked
        /// on the server and keeps its ids, so the PIN unlocks it again.
        /// </summary>
        public bool HasTimedOut()
        {
            lock (m_lastActivityLock)
            {
                if (DateTime.Now - m_lastActivity > m_timeout)
                {
                    Controller.DeactivateSession();
                    return true;
                }

                m_lastActivity = DateTime.Now;
                return false;
            }
        }

        private void Touch()
        {
            lock (m_lastActivityLock)
            {
                m_lastActivity = DateTime.Now;
            }
        }
    }
}
