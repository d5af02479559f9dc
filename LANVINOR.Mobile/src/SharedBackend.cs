using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LANVINOR.Backend.API;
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

        /// <summary>
        /// Each report type as a header row (Report null), followed by a row per report of that type.
        /// </summary>
        public enResult GetReportsDroid(out List<ReportContainer> reports)
        {
            Touch();
            List<ReportContainer> list = new List<ReportContainer>();
            reports = list;

            return getFromApi("reports?session_id=" + Controller.SessionID, response =>
            {
                foreach (JObject itm in response["report_types"].Children<JObject>())
                {
                    ReportType type = new ReportType { Type = (int)itm["type"], Header = (string)itm["header"] };
                    list.Add(new ReportContainer { ReportType = type });

                    foreach (JObject report in itm["reports"].Children<JObject>())
                    {
                        list.Add(new ReportContainer { ReportType = type, Report = new Report((string)report["id"], (string)report["header"], (string)report["url"]) });
                    }
                }
            });
        }

        /// <summary>
        /// The events of one type, newest first.
        /// </summary>
        public enResult GetEvents(PublicEnums.EventType type, out List<EventItem> items)
        {
            Touch();
            enResult result = getEvents(out List<EventItem> all);
            items = all.Where(e => e.Type == type).ToList();
            return result;
        }

        /// <summary>
        /// One card per type that has events: its latest event and how many there are.
        /// </summary>
        public enResult GetHomePageItems(out List<HomeEventItem> items)
        {
            Touch();
            enResult result = getEvents(out List<EventItem> all);
            items = all.GroupBy(e => e.Type).Select(g => new HomeEventItem(g.First().Id, g.First().Time, g.Key) { NumberOfEvents = g.Count() }).ToList();
            return result;
        }

        /// <summary>
        /// Up to maxItems timeline items from start back, newest first.
        /// </summary>
        public enResult GetTimelineItems(DateTime start, int maxItems, out List<TimelineItem> items)
        {
            Touch();
            List<TimelineItem> list = new List<TimelineItem>();
            items = list;
            PublicEnums.TimelineType[] types = { PublicEnums.TimelineType.Efficiency, PublicEnums.TimelineType.Report, PublicEnums.TimelineType.Alarm };
            // Whole seconds since the Unix epoch in UTC, rounded down, as the Controller sends times.
            long before = Convert.ToInt64(Math.Floor((start.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds));

            return getFromApi("timeline?session_id=" + Controller.SessionID + "&before=" + before.ToString() + "&max=" + maxItems.ToString(), response =>
            {
                foreach (JObject itm in response["items"].Children<JObject>())
                {
                    PublicEnums.TimelineType type = types.FirstOrDefault(t => t.Type == (string)itm["type"]);
                    if (type != null)
                    {
                        list.Add(new TimelineItem((int)itm["id"], (string)itm["site"], ((DateTime)itm["timestamp"]).ToLocalTime(), (string)itm["title"], (string)itm["description"], (int)itm["number_of_comments"], type));
                    }
                }
            });
        }

        /// <summary>
        /// The comments on a timeline item, oldest first, each as {author, text, time}.
        /// </summary>
        public enResult GetCommentsForTimelineId(int timelineId, out List<string[]> comments)
        {
            Touch();
            List<string[]> list = new List<string[]>();
            comments = list;

            return getFromApi("timeline/" + timelineId.ToString() + "/comments?session_id=" + Controller.SessionID, response =>
            {
                foreach (JObject itm in response["comments"].Children<JObject>())
                {
                    // The same time format as the comment dialog gives a new comment.
                    list.Add(new string[] { (string)itm["author"], (string)itm["text"], ((DateTime)itm["timestamp"]).ToLocalTime().ToString("dd MMM hh:mm tt") });
                }
            });
        }

        /// <summary>
        /// Every event of the sites the user has, newest first, with its Site. Events of other
        /// sites or of an unknown type are left out.
        /// </summary>
        private enResult getEvents(out List<EventItem> items)
        {
            List<EventItem> list = new List<EventItem>();
            items = list;

            enResult result = Controller.GetSites(out Dictionary<int, Site> sites, out Dictionary<int, SiteType> types);
            if (result != enResult.Success)
            {
                return result;
            }

            result = getFromApi("events?session_id=" + Controller.SessionID, response =>
            {
                foreach (JObject itm in response["events"].Children<JObject>())
                {
                    PublicEnums.EventType type = (string)itm["type"] == "alarm" ? PublicEnums.EventType.Alarm : (string)itm["type"] == "report" ? PublicEnums.EventType.Report : null;
                    if (type != null && sites.TryGetValue((int)itm["site_id"], out Site site))
                    {
                        list.Add(new EventItem((int)itm["id"], site, ((DateTime)itm["timestamp"]).ToLocalTime(), type, (string)itm["title"], (string)itm["description"]));
                    }
                }
            });

            items = list.OrderByDescending(e => e.Time).ToList();
            return result;
        }

        /// <summary>
        /// Asks the API server for url (with its session id) as the Controller does: the HTTP result
        /// is passed on, a reply counts only with "success": true, and read then takes its data. An
        /// exception, in read too, gives ClientError.
        /// </summary>
        private enResult getFromApi(string url, Action<JObject> read)
        {
            if (!Controller.IsSessionReadyAndActive)
            {
                return enResult.SessionNotReadyOrActive;
            }

            enResult result;

            try
            {
                string temp = HTTP.Get(RestAPIBase.BuildUrl(url), out result);

                if (result == enResult.Success)
                {
                    result = enResult.GeneralFailure;

                    JObject obj_Response = JObject.Parse(temp);
                    if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
                    {
                        if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
                        {
                            read(obj_Response);
                            result = enResult.Success;
                        }
                    }
                }
                else
                {
                    // Narrows Unauthorized by the reply's reason, so a locked session asks for the PIN.
                    Controller.handleUnauthorizedReason(temp, ref result);
                }
            }
            catch (Exception ex)
            {
                result = enResult.ClientError;
            }

            return result;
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
