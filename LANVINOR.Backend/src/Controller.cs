/*
 * Keeps the login session and per-site caches for a REST service in one static class, turning each
 * public call into an HTTP request through HTTP and RestAPIBase and parsing the JSON reply with
 * Newtonsoft.Json. Callers run Initialize first, then Authenticate, and then ActivateSession with
 * a pin whenever the session is not active, before calling for data. Public Get methods need
 * IsSessionReady, while the private fetchers they call need IsSessionReadyAndActive. A typical
 * public Get checks a timestamp for the site or page, calls its private fetcher when the cached
 * copy is stale or forced, stores the fresh result, and on failure returns whatever is cached
 * together with the failure code. Each shared field has its own lock object, outcomes come back as
 * enResult codes, and caught exceptions become ClientError. initializeVariables empties all
 * caches; both Initialize and DestroySession call it, so a new login starts with nothing cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANVINOR.Backend.API;
using LANVINOR.Backend.Objects;
using LANVINOR.Backend.Objects.Packhouse;
using LANVINOR.Backend.Objects.Points;
using LANVINOR.Backend.Objects.Widgets;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using LANVINOR.Backend.Objects.WebTransformedValues;

namespace LANVINOR.Backend
{
	public static class Controller
	{
		//Class fields

		private static bool m_initialized = false;
		private static object m_initializedLock = new object();

		/// <summary>
		/// Set by Initialize when non-empty, or by a successful Authenticate from the user record;
		/// cleared by Destroy and DestroySession. HasUserID needs it to be non-empty.
		/// </summary>
		private static string m_userId;
		private static object m_userIdLock = new object();

		/// <summary>
		/// Sent as the session_id query parameter on every request after login. Initialize stores
		/// only values of 32 or more characters.
		/// </summary>
		private static string m_sessionId;
		private static object m_sessionIdLock = new object();

		private static enPlatform m_platform;
		private static object m_platformLock = new object();

		/// <summary>
		/// The last User parsed by getUserAccount. CreateNewPinCode and ChangePinCode read its
		/// HasPinCode flag to pick which of the two may run. DestroySession clears it, but Destroy
		/// does not.
		/// </summary>
		private static User m_user;
		private static object m_userLock = new object();

		/// <summary>
		/// Set true by Authenticate and ActivateSession, and false by DeactivateSession,
		/// DestroySession and Destroy. The private fetchers check it through
		/// IsSessionReadyAndActive, so while it is false the public Get methods can only return
		/// cached data.
		/// </summary>
		private static bool m_sessionActive = false;
		private static object m_sessionActiveLock = new object();

		private static Dictionary<int, Objects.Site> m_sites;
		private static object m_sitesLock = new object();

		private static Dictionary<int, SiteType> m_siteTypes;
		private static object m_siteTypesLock = new object();

		/// <summary>
		/// initializeVariables sets this to DateTime.MinValue rather than null, so the two-hour
		/// test in GetSites passes on the first call and the sites are fetched.
		/// </summary>
		private static DateTime? m_lastSitesUpdate;
		private static object m_lastSitesUpdateLock = new object();

		/// <summary>
		/// Holds the last successful result of GetSitesConnectionStatus. initializeVariables does
		/// not reset it, so it stays null until the first success and survives DestroySession.
		/// </summary>
		private static Dictionary<int, SiteConnectionStatus> m_sitesConnectionStatus;
		private static object m_sitesConnectionStatusLock = new object();

		/// <summary>
		/// One value shared by all site ids. GetSiteConnectionStatus falls back to it on failure,
		/// so the fallback is the status of whichever site last succeeded, or null before any
		/// success.
		/// </summary>
		private static SiteConnectionStatus m_siteConnectionStatus;
		private static object m_siteConnectionStatusLock = new object();

		/// <summary>
		/// Pages use the key category + "-" + identifier, so category "A" with identifier "B" gives
		/// "A-B". Categories are keyed by the category's own Identifier, as filled in by
		/// getWebPages.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<string/*Category-Identifier*/, WebPage>> m_webPages;
		private static Dictionary<int/*SiteID*/, Dictionary<string/*Category*/, WebPageCategory>> m_webPageCategories;
		private static object m_webPagesLock = new object();
		private static object m_webPageCategoriesLock = new object();

		/// <summary>
		/// One timestamp per site. Its keys are added the first time each site is asked for, seeded
		/// with DateTime.MinValue.
		/// </summary>
		private static Dictionary<int/*SiteID*/, DateTime?> m_lastWebPagesUpdate;
		private static object m_lastWebPagesUpdateLock = new object();

		/// <summary>
		/// Widget lists per site and page, filled only by GetWebPage. The inner map for a site is
		/// created before the first fetch, so later stores find it.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<string/*Category-Identifier*/, List<Widget>>> m_webPageWidgets;
		private static object m_webPageWidgetsLock = new object();

		/// <summary>
		/// Per page, under the same "category-identifier" key as m_webPages. GetWebPage compares it
		/// against a two-hour limit.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<string/*Category-Identifier*/, DateTime?>> m_lastWebPageWidgetsUpdate;
		private static object m_lastWebPageWidgetsUpdateLock = new object();

		private static Dictionary<int/*SiteID*/, Dictionary<int/*WebPointID*/, WebPointSettings>> m_webPointSettings;
		private static object m_webPointSettingsLock = new object();

		private static Dictionary<int/*SiteID*/, DateTime?> m_lastWebPointSettingsUpdate;
		private static object m_lastWebPointSettingsUpdateLock = new object();

		/// <summary>
		/// Web points are merged per site by point id, across every page fetched. Their freshness,
		/// though, is tracked per page in m_lastWebPointsUpdate. A cache hit therefore returns the
		/// points of all pages seen so far for the site.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<int/*WebPointID*/, WebPoint>> m_webPoints;
		private static object m_webPointsLock = new object();

		private static Dictionary<int/*SiteID*/, Dictionary<string/*Category-Identifier*/, DateTime?>> m_lastWebPointsUpdate;
		private static object m_lastWebPointsUpdateLock = new object();

		private static Dictionary<int/*SiteID*/, Dictionary<int/*WebTransformedValueID*/, WebTransformedValueSettings>> m_webTransformedValueSettings;
		private static object m_webTransformedValueSettingsLock = new object();

		private static Dictionary<int/*SiteID*/, DateTime?> m_lastWebTransformedValueSettingsUpdate;
		private static object m_lastWebTransformedValueSettingsUpdateLock = new object();

		/// <summary>
		/// Merged by value id per site, the same way as m_webPoints, with freshness tracked per
		/// page in m_lastWebTransformedValuesUpdate.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<int/*WebTransformedValueID*/, WebTransformedValue>> m_webTransformedValues;
		private static object m_webTransformedValuesLock = new object();

		private static Dictionary<int/*SiteID*/, Dictionary<string/*Category-Identifier*/, DateTime?>> m_lastWebTransformedValuesUpdate;
		private static object m_lastWebTransformedValuesUpdateLock = new object();

		private static Dictionary<int/*SiteID*/, Dictionary<int/*WebQuickGraphID*/, WebQuickGraphSettings>> m_webQuickGraphSettings;
		private static object m_webQuickGraphSettingsLock = new object();

		private static Dictionary<int/*SiteID*/, DateTime?> m_lastWebQuickGraphSettingsUpdate;
		private static object m_lastWebQuickGraphSettingsUpdateLock = new object();

		/// <summary>
		/// Guards no data. getWebQuickGraphData holds it for its whole run, so only one graph-data
		/// request is in flight at a time.
		/// </summary>
		private static object m_webQuickGraphDataLock = new object();

		/// <summary>
		/// Read points are merged per site by point id. GetReadPoints adds to and overwrites this
		/// map but never removes entries.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<int/*PointID*/, ReadPoint>> m_readPoints;
		private static object m_readPointsLock = new object();

		/// <summary>
		/// One timestamp per point. A point is seeded with DateTime.MinValue the first time it is
		/// named in GetReadPoints, and updated only for the points a fetch actually returns.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<int/*PointID*/, DateTime?>> m_lastReadPointsUpdate;
		private static object m_lastReadPointsUpdateLock = new object();

		/// <summary>
		/// Replaced wholesale per site on each successful fetch. GetPackhousePackingLines refreshes
		/// it after 30 minutes.
		/// </summary>
		private static Dictionary<int/*SiteID*/, Dictionary<int/*PackingLineID*/, PackingLine>> m_packhousePackingLines;
		private static object m_packhousePackingLinesLock = new object();

		private static Dictionary<int/*SiteID*/, DateTime?> m_lastPackhousePackingLinesUpdate;
		private static object m_lastPackhousePackingLinesUpdateLock = new object();


		//Properties

		internal static bool IsSessionReady => IsInitialized && HasUserID && HasSessionID;
		/// <summary>
		/// IsSessionReady means Initialize has succeeded and both ids are present. The active flag
		/// is added on top of that: it is lost on DeactivateSession and regained through
		/// ActivateSession with the pin.
		/// </summary>
		internal static bool IsSessionReadyAndActive => IsSessionActive && IsSessionReady;

		/// <summary>
		/// Each of these getters returns the live map, not a copy. Entries added later by the Get
		/// methods therefore show up through a reference obtained earlier.
		/// </summary>
		internal static DateTime? LastSitesUpdate { get { lock (m_lastSitesUpdateLock) { return m_lastSitesUpdate; } } }

		internal static Dictionary<int, DateTime?> LastWebPagesUpdate { get { lock (m_lastWebPagesUpdateLock) { return m_lastWebPagesUpdate; } } }
		internal static Dictionary<int, Dictionary<string, DateTime?>> LastWebPageWidgetsUpdate { get { lock (m_lastWebPageWidgetsUpdateLock) { return m_lastWebPageWidgetsUpdate; } } }

		internal static Dictionary<int, DateTime?> LastWebPointSettingsUpdate { get { lock (m_lastWebPointSettingsUpdateLock) { return m_lastWebPointSettingsUpdate; } } }
		internal static Dictionary<int, Dictionary<string, DateTime?>> LastWebPointsUpdate { get { lock (m_lastWebPointsUpdateLock) { return m_lastWebPointsUpdate; } } }

		internal static Dictionary<int, DateTime?> LastWebTransformedValueSettingsUpdate { get { lock (m_lastWebTransformedValueSettingsUpdateLock) { return m_lastWebTransformedValueSettingsUpdate; } } }
		internal static Dictionary<int, Dictionary<string, DateTime?>> LastWebTransformedValuesUpdate { get { lock (m_lastWebTransformedValuesUpdateLock) { return m_lastWebTransformedValuesUpdate; } } }

		internal static Dictionary<int, DateTime?> LastWebQuickGraphSettingsUpdate { get { lock (m_lastWebQuickGraphSettingsUpdateLock) { return m_lastWebQuickGraphSettingsUpdate; } } }

		internal static Dictionary<int, Dictionary<int, DateTime?>> LastReadPointsUpdate { get { lock (m_lastReadPointsUpdateLock) { return m_lastReadPointsUpdate; } } }

		internal static Dictionary<int, DateTime?> LastPackhousePackingLinesUpdate { get { lock (m_lastPackhousePackingLinesUpdateLock) { return m_lastPackhousePackingLinesUpdate; } } }

		public static bool IsInitialized { get { lock (m_initializedLock) { return m_initialized; } } }
		public static string UserID { get { lock (m_userIdLock) { return m_userId; } } }
		/// <summary>
		/// Reads UserID twice, and each read takes the lock separately.
		/// </summary>
		public static bool HasUserID => UserID != null && UserID.Length > 0;
		public static string SessionID { get { lock (m_sessionIdLock) { return m_sessionId; } } }
		/// <summary>
		/// Only an id of exactly 32 characters counts. Initialize stores ids of 32 or more
		/// characters, so a longer stored id leaves IsSessionReady false.
		/// </summary>
		public static bool HasSessionID => SessionID != null && SessionID.Length == 32;
		public static enPlatform Platform { get { lock (m_platformLock) { return m_platform; } } }
		public static User User { get { lock (m_userLock) { return m_user; } } }
		public static bool IsSessionActive { get { lock (m_sessionActiveLock) { return m_sessionActive; } } }


		//Methods

		public static bool Initialize(string userid, string sessionid, enPlatform platform)
		{
			// A null or empty userid leaves any earlier id in place rather than clearing it. The
			// sessionid check below works the same way.
			if (userid != null && userid.Length > 0)
			{
				lock (m_userIdLock)
				{
					m_userId = userid;
				}
			}

			if (sessionid != null && sessionid.Length >= 32)
			{
				lock (m_sessionIdLock)
				{
					m_sessionId = sessionid;
				}
			}

			lock (m_platformLock)
			{
				m_platform = platform;
			}

			// Replaces every cache with a new empty map before the HTTP layer is set up. A failed
			// Initialize still leaves the caches empty.
			initializeVariables();

			try
			{
				// m_initialized becomes true only when HTTP.Initialize returns true and the parse
				// below does not throw. Any exception lands in the empty catch, and the method
				// returns false.
				if (HTTP.Initialize())
				{
					// Parses an empty JSON object and discards the result. An exception here keeps
					// m_initialized false.
					JObject.Parse("{}");

					lock (m_initializedLock)
					{
						m_initialized = true;
					}

					return true;
				}
			}
			catch(Exception ex) { }

			return false;
		}

		public static bool Destroy()
		{
            // Resets only the session flags and ids. The caches and m_user stay as they are until
            // the next Initialize or DestroySession, and no request is sent to the server.
            lock (m_sessionActiveLock)
            {
                m_sessionActive = false;
            }

            lock (m_userIdLock)
            {
                m_userId = null;
            }

            lock (m_sessionIdLock)
            {
                m_sessionId = null;
            }

            lock (m_initializedLock)
            {
                m_initialized = false;
            }

            return true;
		}

		public static enResult Authenticate(string email, string password, out string userid, out string sessionid)
		{
			// The out ids stay null unless every step succeeds. The login takes four requests in a
			// fixed order: get a request token, validate it with the email and password, exchange
			// it for a session id, then load the account. Each step runs only if the previous one
			// set result to Success.
			userid = null;
			sessionid = null;
			enResult result = enResult.GeneralFailure;

			try
			{
				//Get a request token
				string temp = HTTP.Get(RestAPIBase.BuildUrl("authentication/token/new" + "?api_key=" + RestAPIBase.APIToken), out result);
				string requestToken = null;

				// After a transport Success, result is reset to GeneralFailure. Only a reply with
				// at least two members and a true "success" flag restores Success, so a reply such
				// as {"success":true} alone counts as failure.
				if (result == enResult.Success)
				{
					result = enResult.GeneralFailure;

					JObject obj_Response = JObject.Parse(temp);
					if (obj_Response != null && obj_Response.Count >= 2 && obj_Response["success"] != null)
					{
						if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
						{
							requestToken = Convert.ToString(((JValue)obj_Response["request_token"]).Value);
							result = enResult.Success;
						}
					}
				}

				//Authenticate the request token
				if (requestToken != null && result == enResult.Success)
				{
					JObject obj_Request = new JObject();
					obj_Request.Add("email", JToken.FromObject(email));
					obj_Request.Add("password", JToken.FromObject(password));

					// The email and password go in the JSON body, and the token from step one goes
					// in the query string. requestToken is nulled at once, so step three runs only
					// with the token that validation returns.
					temp = HTTP.Post(RestAPIBase.BuildUrl("authentication/token/validate" + "?request_token=" + requestToken), obj_Request.ToString(), out result);
					requestToken = null;

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count >= 2 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								requestToken = Convert.ToString(((JValue)obj_Response["request_token"]).Value);
								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						// Only this step maps an Unauthorized reply to a specific code, such as
						// UnauthorizedIncorrectLogin. An Unauthorized result from steps one and
						// three stays plain Unauthorized.
						handleUnauthorizedReason(temp, ref result);
					}
				}

				//Get a session id
				string sessionId = null;

				if (requestToken != null && result == enResult.Success)
				{
					// The session id comes from the "session_id" member of the reply and is kept
					// only in a local until the account loads.
					temp = HTTP.Get(RestAPIBase.BuildUrl("authentication/session/new" + "?request_token=" + requestToken), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count >= 2 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								sessionId = Convert.ToString(((JValue)obj_Response["session_id"]).Value);
								result = enResult.Success;
							}
						}
					}
				}

				//Get a user account
				if (sessionId != null && result == enResult.Success)
				{
					// The explicit-id overload of getUserAccount is used because the session
					// fields are not set yet, so the IsSessionReady checks would fail. It stores
					// the parsed user in m_user as a side effect.
					result = getUserAccount(sessionId, out User temp_user);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						if (temp_user != null)
						{
							// The user id is taken from the account record, not from the login
							// reply. Both ids are published, and the session is marked active only
							// after the account has loaded.
							userid = temp_user.ID;
							lock (m_userIdLock)
							{
								m_userId = temp_user.ID;
							}

							sessionid = sessionId;
							lock (m_sessionIdLock)
							{
								m_sessionId = sessionId;
							}

							lock (m_sessionActiveLock)
							{
								m_sessionActive = true;
							}

							result = enResult.Success;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Parse and cast errors in any step end here. Any m_user stored by getUserAccount
				// before the error stays in place.
				result = enResult.ClientError;
			}

			return result;
		}

		public static enResult CreateNewPinCode(string pincode)
		{
			enResult result = enResult.GeneralFailure;

			// The pin must be exactly five characters that Int32.TryParse accepts, so "01234"
			// passes and "12a45" fails with GeneralFailure before any request.
			if (pincode != null && pincode.Length == 5 && Int32.TryParse(pincode, out int res))
			{
				// Only IsSessionReady is needed here, not an active session. The request is sent
				// only when the loaded user has no pin yet.
				result = enResult.SessionNotReadyOrActive;

				if (IsSessionReady)
				{
					result = enResult.GeneralFailure;

					if (User != null && User.HasPinCode == false)
					{
						try
						{
							JObject obj_Request = new JObject();
							obj_Request.Add("pin_code", JToken.FromObject(pincode));

							string temp = HTTP.Post(RestAPIBase.BuildUrl("account/create_pin_code" + "?session_id=" + SessionID), obj_Request.ToString(), out result);

							if (result == enResult.Success)
							{
								result = enResult.GeneralFailure;

								JObject obj_Response = JObject.Parse(temp);
								if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
								{
									// Success also needs the server to echo back the same pin_code
									// that was sent.
									if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value) && Convert.ToString(((JValue)obj_Response["pin_code"]).Value) == pincode)
									{
										// updateUserAccount needs an active session. On an
										// inactive session the pin is created on the server, yet
										// this returns SessionNotReadyOrActive and User keeps
										// HasPinCode false.
										result = updateUserAccount();
									}
								}
							}
							else if (result == enResult.Unauthorized)
							{
								handleUnauthorizedReason(temp, ref result);
							}
						}
						catch (Exception ex)
						{
							result = enResult.ClientError;
						}
					}
				}
			}

			return result;
		}

		public static enResult ChangePinCode(string currentpincode, string newpincode)
		{
			enResult result = enResult.GeneralFailure;

			// Both pins must pass the same five-character numeric check, and the reused res
			// variable only receives the parsed numbers.
			if (currentpincode != null && currentpincode.Length == 5 && Int32.TryParse(currentpincode, out int res) && newpincode != null && newpincode.Length == 5 && Int32.TryParse(newpincode, out res))
			{
				result = enResult.SessionNotReadyOrActive;

				// Unlike CreateNewPinCode, this needs an active session and a user who already has
				// a pin.
				if (IsSessionReadyAndActive)
				{
					result = enResult.GeneralFailure;

					if (User != null && User.HasPinCode == true)
					{
						try
						{
							JObject obj_Request = new JObject();
							obj_Request.Add("current_pin_code", JToken.FromObject(currentpincode));
							obj_Request.Add("new_pin_code", JToken.FromObject(newpincode));

							string temp = HTTP.Post(RestAPIBase.BuildUrl("account/change_pin_code" + "?session_id=" + SessionID), obj_Request.ToString(), out result);

							if (result == enResult.Success)
							{
								result = enResult.GeneralFailure;

								JObject obj_Response = JObject.Parse(temp);
								if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
								{
									// The reply must echo new_pin_code. The user record is then
									// reloaded so that User reflects the change.
									if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value) && Convert.ToString(((JValue)obj_Response["new_pin_code"]).Value) == newpincode)
									{
										result = updateUserAccount();
									}
								}
							}
							else if (result == enResult.Unauthorized)
							{
								handleUnauthorizedReason(temp, ref result);
							}
						}
						catch (Exception ex)
						{
							result = enResult.ClientError;
						}
					}
				}
			}

			return result;
		}

		public static enResult ActivateSession(string pincode)
		{
			// No format check is made on pincode here. The server's echo of pin_code has to match
			// it exactly for the activation to count.
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				try
				{
					JObject obj_Request = new JObject();
					obj_Request.Add("pin_code", JToken.FromObject(pincode));

					string temp = HTTP.Post(RestAPIBase.BuildUrl("authentication/session/activate" + "?session_id=" + SessionID), obj_Request.ToString(), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value) && Convert.ToString(((JValue)obj_Response["pin_code"]).Value) == pincode)
							{
								// The flag is set before updateUserAccount because that call needs
								// IsSessionReadyAndActive. In the other order, the account reload
								// would always return SessionNotReadyOrActive.
								lock (m_sessionActiveLock)
								{
									m_sessionActive = true;
								}

								result = updateUserAccount();
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		public static enResult DeactivateSession()
		{
			// Needs only IsSessionReady, so an already inactive session can still send the
			// deactivate request.
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("authentication/session/deactivate" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
						{
							// Clears only the active flag. The ids, the user and the caches stay,
							// so ActivateSession can resume the session with the pin.
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								lock (m_sessionActiveLock)
								{
									m_sessionActive = false;
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		public static enResult DestroySession()
		{
			// Starts at Success, so a session that was never ready returns Success with no request
			// sent. The local state below is cleared in every case.
			enResult result = enResult.Success;

			if (IsSessionReady)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("authentication/session/destroy" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								lock (m_sessionActiveLock)
								{
									m_sessionActive = false;
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			// Runs whatever the server replied, so a failed destroy still logs the client out
			// locally and returns the failure code.
			lock(m_userIdLock)
			{
				m_userId = null;
			}
			lock (m_sessionIdLock)
			{
				m_sessionId = null;
			}
			lock (m_userLock)
			{
				m_user = null;
			}
            lock (m_sessionActiveLock)
            {
                m_sessionActive = false;
            }

			// Empties every data cache so the next login does not see this session's data.
			// m_siteConnectionStatus and m_sitesConnectionStatus are not reset here.
			initializeVariables();

			return result;
		}

		public static enResult GetSiteConnectionStatus(int siteid, out SiteConnectionStatus siteConnectionStatus)
		{
			siteConnectionStatus = null;
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				// No time limit applies here: every call with a ready session sends a request.
				// getSiteConnectionStatus itself needs an active session.
				result = getSiteConnectionStatus(siteid, out siteConnectionStatus);

				if (result == enResult.Success)
				{
					lock (m_siteConnectionStatusLock)
					{
						m_siteConnectionStatus = siteConnectionStatus;
					}
				}
				else
				{
					// On failure, the out value becomes the last stored status, which may belong
					// to another site id or be null.
					lock (m_siteConnectionStatusLock)
					{
						siteConnectionStatus = m_siteConnectionStatus;
					}
				}
			}

			return result;
		}

		public static enResult GetSitesConnectionStatus(out Dictionary<int, SiteConnectionStatus> sitesConnectionStatus)
		{
			// On failure the stored map replaces the empty one. Before any success that map is
			// null, so callers can receive null.
			sitesConnectionStatus = new Dictionary<int, SiteConnectionStatus>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = getSitesConnectionStatus(out sitesConnectionStatus);

				if (result == enResult.Success)
				{
					lock (m_sitesConnectionStatusLock)
					{
						m_sitesConnectionStatus = sitesConnectionStatus;
					}
				}
				else
				{
					lock (m_sitesConnectionStatusLock)
					{
						sitesConnectionStatus = m_sitesConnectionStatus;
					}
				}
			}

			return result;
		}

		public static enResult GetSites(out Dictionary<int, Objects.Site> sites, out Dictionary<int, SiteType> types)
		{
			sites = new Dictionary<int, Objects.Site>();
			types = new Dictionary<int, SiteType>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

				// The cache lasts two hours. For example, a fetch 90 minutes ago gives 1.5
				// TotalHours, so the cached maps are returned with Success, while at 120 minutes a
				// new request is made.
				if(LastSitesUpdate == null || (DateTime.Now - LastSitesUpdate.Value).TotalHours >= 2)
				{
					result = getSites(out sites, out types);

					if (result == enResult.Success)
					{
						lock (m_lastSitesUpdateLock)
						{
							m_lastSitesUpdate = DateTime.Now;
						}

						lock (m_sitesLock)
						{
							m_sites = sites;
						}

						lock (m_siteTypesLock)
						{
							m_siteTypes = types;
						}
					}
					else
					{
						// The timestamp is not moved on failure, so the next call retries. The
						// returned maps are the ones from the last success, or the empty ones set
						// by initializeVariables.
						lock (m_sitesLock)
						{
							sites = m_sites;
						}

						lock (m_siteTypesLock)
						{
							types = m_siteTypes;
						}
					}
				}
				else
				{
					// A cache hit returns the shared dictionaries themselves. Changes a caller
					// makes to them change the cache.
					lock (m_sitesLock)
					{
						sites = m_sites;
					}

					lock (m_siteTypesLock)
					{
						types = m_siteTypes;
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetWebPages(int siteid, out Dictionary<string /*Category-Identifier*/, WebPage> pages, out Dictionary<string /*Category*/, WebPageCategory> categories)
		{
			pages = new Dictionary<string, WebPage>(); 
			categories = new Dictionary<string, WebPageCategory>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

				// Seeding the site with DateTime.MinValue makes the staleness test below true on
				// first use, so a new site is always fetched. The key is tested again under the
				// lock, as another thread may have seeded the same site since the first test.
				if(LastWebPagesUpdate.ContainsKey(siteid) == false)
				{
					lock (m_lastWebPagesUpdateLock)
					{
						if (m_lastWebPagesUpdate.ContainsKey(siteid) == false)
						{
							m_lastWebPagesUpdate.Add(siteid, DateTime.MinValue);
						}
					}
				}

				// With the MinValue seed, DateTime.Now minus MinValue is thousands of years' worth
				// of hours, far over 2, so a first call always fetches. After that the same
				// two-hour limit as GetSites applies.
				if (LastWebPagesUpdate[siteid] == null || (DateTime.Now - LastWebPagesUpdate[siteid].Value).TotalHours >= 2)
				{
					result = getWebPages(siteid, out pages, out categories);

					if (result == enResult.Success)
					{
						lock (m_lastWebPagesUpdateLock)
						{
							m_lastWebPagesUpdate[siteid] = DateTime.Now;
						}

						// Both maps for the site are replaced, not merged, so pages removed on the
						// server drop out of the cache.
						lock (m_webPagesLock)
						{
							if (m_webPages.ContainsKey(siteid))
							{
								m_webPages[siteid] = pages;
							}
							else
							{
								m_webPages.Add(siteid, pages);
							}
						}

						lock (m_webPageCategoriesLock)
						{
							if (m_webPageCategories.ContainsKey(siteid))
							{
								m_webPageCategories[siteid] = categories;
							}
							else
							{
								m_webPageCategories.Add(siteid, categories);
							}
						}
					}
					else
					{
						// On failure a site never fetched keeps the empty dictionaries created at
						// the top, and result holds the failure code.
						lock (m_webPagesLock)
						{
							if (m_webPages.ContainsKey(siteid))
							{
								pages = m_webPages[siteid];
							}
						}

						lock (m_webPageCategoriesLock)
						{
							if (m_webPageCategories.ContainsKey(siteid))
							{
								categories = m_webPageCategories[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_webPagesLock)
					{
						if (m_webPages.ContainsKey(siteid))
						{
							pages = m_webPages[siteid];
						}
					}

					lock (m_webPageCategoriesLock)
					{
						if (m_webPageCategories.ContainsKey(siteid))
						{
							categories = m_webPageCategories[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetWebPage(int siteid, string category, string identifier, out WebPage page, out List<Widget> widgets)
		{
			page = null;
			widgets = new List<Widget>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

				if (LastWebPageWidgetsUpdate.ContainsKey(siteid) == false)
				{
					lock (m_lastWebPageWidgetsUpdateLock)
					{
						if (m_lastWebPageWidgetsUpdate.ContainsKey(siteid) == false)
						{
							m_lastWebPageWidgetsUpdate.Add(siteid, new Dictionary<string, DateTime?>());
						}
					}
				}

				// The timestamp key is category + "-" + identifier. It is seeded the same way as
				// the per-site key above, one level deeper.
				if (LastWebPageWidgetsUpdate[siteid].ContainsKey(category + "-" + identifier) == false)
				{
					lock (m_lastWebPageWidgetsUpdateLock)
					{
						if (m_lastWebPageWidgetsUpdate[siteid].ContainsKey(category + "-" + identifier) == false)
						{
							m_lastWebPageWidgetsUpdate[siteid].Add(category + "-" + identifier, DateTime.MinValue);
						}
					}
				}

				// The site's widget map is created up front, so the store after a successful fetch
				// below always finds it.
				lock (m_webPageWidgetsLock)
				{
					if (m_webPageWidgets.ContainsKey(siteid) == false)
					{
						m_webPageWidgets.Add(siteid, new Dictionary<string, List<Widget>>());
					}
				}

				// Pages and their widgets go stale after two hours, measured per page and not per
				// site.
				if (LastWebPageWidgetsUpdate[siteid][category + "-" + identifier] == null || (DateTime.Now - LastWebPageWidgetsUpdate[siteid][category + "-" + identifier].Value).TotalHours >= 2)
				{
					result = getWebPage(siteid, category, identifier, out page, out widgets);

					if (result == enResult.Success)
					{
						lock (m_lastWebPageWidgetsUpdateLock)
						{
							m_lastWebPageWidgetsUpdate[siteid][category + "-" + identifier] = DateTime.Now;
						}

						// The page object is refreshed only if GetWebPages has already cached that
						// key. Otherwise only the widgets are stored.
						lock (m_webPagesLock)
						{
							if (m_webPages.ContainsKey(siteid) && m_webPages[siteid].ContainsKey(category + "-" + identifier))
							{
								m_webPages[siteid][category + "-" + identifier] = page;
							}
						}

						lock (m_webPageWidgetsLock)
						{
							if (m_webPageWidgets.ContainsKey(siteid))
							{
								if (m_webPageWidgets[siteid].ContainsKey(category + "-" + identifier))
								{
									m_webPageWidgets[siteid][category + "-" + identifier] = widgets;
								}
								else
								{
									m_webPageWidgets[siteid].Add(category + "-" + identifier, widgets);
								}
							}
						}
					}
					else
					{
						lock (m_webPagesLock)
						{
							if (m_webPages.ContainsKey(siteid) && m_webPages[siteid].ContainsKey(category + "-" + identifier))
							{
								page = m_webPages[siteid][category + "-" + identifier];
							}
						}

						// On failure this returns the cached widgets for the page if any, else the
						// empty list, and page stays null when GetWebPages never cached it.
						lock (m_webPageWidgetsLock)
						{
							if (m_webPageWidgets.ContainsKey(siteid) && m_webPageWidgets[siteid].ContainsKey(category + "-" + identifier))
							{
								widgets = m_webPageWidgets[siteid][category + "-" + identifier];
							}
						}
					}
				}
				else
				{
					lock (m_webPagesLock)
					{
						if (m_webPages.ContainsKey(siteid) && m_webPages[siteid].ContainsKey(category + "-" + identifier))
						{
							page = m_webPages[siteid][category + "-" + identifier];
						}
					}

					lock (m_webPageWidgetsLock)
					{
						if (m_webPageWidgets.ContainsKey(siteid) && m_webPageWidgets[siteid].ContainsKey(category + "-" + identifier))
						{
							widgets = m_webPageWidgets[siteid][category + "-" + identifier];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetWebPointSettings(int siteid, out Dictionary<int, WebPointSettings> webpoints)
		{
			webpoints = new Dictionary<int, WebPointSettings>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

                // Same seeding as in GetWebPages, so the first call for a site fetches. After that
                // a two-hour limit applies.
                if (LastWebPointSettingsUpdate.ContainsKey(siteid) == false)
                {
                    lock (m_lastWebPointSettingsUpdateLock)
                    {
                        if (m_lastWebPointSettingsUpdate.ContainsKey(siteid) == false)
                        {
                            m_lastWebPointSettingsUpdate.Add(siteid, DateTime.MinValue);
                        }
                    }
                }

                if (LastWebPointSettingsUpdate[siteid] == null || (DateTime.Now - LastWebPointSettingsUpdate[siteid].Value).TotalHours >= 2)
				{
					result = getWebPointSettings(siteid, out webpoints);

					if (result == enResult.Success)
					{
                        lock (m_lastWebPointSettingsUpdateLock)
                        {
                            m_lastWebPointSettingsUpdate[siteid] = DateTime.Now;
                        }

                        lock (m_webPointSettingsLock)
						{
							if (m_webPointSettings.ContainsKey(siteid))
							{
								m_webPointSettings[siteid] = webpoints;
							}
							else
							{
								m_webPointSettings.Add(siteid, webpoints);
							}
						}
					}
					else
					{
						// The fallback returns the last successful settings map for the site, if
						// one exists.
						lock (m_webPointSettingsLock)
						{
							if (m_webPointSettings.ContainsKey(siteid))
							{
								webpoints = m_webPointSettings[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_webPointSettingsLock)
					{
						if (m_webPointSettings.ContainsKey(siteid))
						{
							webpoints = m_webPointSettings[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetWebPoints(int siteid, string category, string identifier, bool force, out Dictionary<int, WebPoint> webpoints)
		{
			webpoints = new Dictionary<int, WebPoint>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

                if (LastWebPointsUpdate.ContainsKey(siteid) == false)
                {
                    lock (m_lastWebPointsUpdateLock)
                    {
                        if (m_lastWebPointsUpdate.ContainsKey(siteid) == false)
                        {
                            m_lastWebPointsUpdate.Add(siteid, new Dictionary<string, DateTime?>());
                        }
                    }
                }

                // Each page's freshness is tracked separately under its "category-identifier" key,
                // while the points themselves are merged into one map per site.
                if (LastWebPointsUpdate[siteid].ContainsKey(category + "-" + identifier) == false)
                {
                    lock (m_lastWebPointsUpdateLock)
                    {
                        if (m_lastWebPointsUpdate[siteid].ContainsKey(category + "-" + identifier) == false)
                        {
                            m_lastWebPointsUpdate[siteid].Add(category + "-" + identifier, DateTime.MinValue);
                        }
                    }
                }

                lock (m_webPointsLock)
				{
					if (m_webPoints.ContainsKey(siteid) == false)
					{
						m_webPoints.Add(siteid, new Dictionary<int, WebPoint>());
					}
				}

				// The window is only 2 seconds. force skips the check: force true, or a fetch 1.5
				// seconds ago on a false force, lead to a new request and a cached result
				// respectively.
				if(force || (LastWebPointsUpdate[siteid][category + "-" + identifier] == null || (DateTime.Now - LastWebPointsUpdate[siteid][category + "-" + identifier].Value).TotalSeconds >= 2))
				{
					result = getWebPoints(siteid, category, identifier, out webpoints);

					if (result == enResult.Success)
					{
						lock (m_lastWebPointsUpdateLock)
						{
							m_lastWebPointsUpdate[siteid][category + "-" + identifier] = DateTime.Now;
						}

						// Fetched points are written over cached ones by id, and the rest stay.
						// The out value on success holds only this page's points, while a cache
						// hit returns the whole site map.
						lock (m_webPointsLock)
						{
							if (m_webPoints.ContainsKey(siteid))
							{
								foreach(WebPoint wp in webpoints.Values)
								{
									if (m_webPoints[siteid].ContainsKey(wp.ID))
									{
										m_webPoints[siteid][wp.ID] = wp;
									}
									else
									{
										m_webPoints[siteid].Add(wp.ID, wp);
									}
								}
							}
						}
					}
					else
					{
						// The fallback returns the whole site map, which can hold points of other
						// pages and is empty if nothing was ever merged.
						lock (m_webPointsLock)
						{
							if (m_webPoints.ContainsKey(siteid))
							{
								webpoints = m_webPoints[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_webPointsLock)
					{
						if (m_webPoints.ContainsKey(siteid))
						{
							webpoints = m_webPoints[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult SetWebPointValue(int siteid, int pointid, string value, out Guid requestid)
		{
			requestid = Guid.Empty;
			enResult result = enResult.GeneralFailure;

			// A zero or negative id, or a null or empty value, returns GeneralFailure without a
			// request. The value is sent as a string whatever the point's type.
			if (siteid > 0 && pointid > 0 && value != null && value.Length > 0)
			{
				result = enResult.SessionNotReadyOrActive;

				if (IsSessionReady)
				{
					try
					{
						JObject obj_Request = new JObject();
						obj_Request.Add("point_id", JToken.FromObject(pointid));
						obj_Request.Add("value", JToken.FromObject(value));

						// Starts a write on the server and does not touch m_webPoints, so the
						// cached value changes only after a later GetWebPoints fetch.
						string temp = HTTP.Post(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_points/writepoints" + "?session_id=" + SessionID), obj_Request.ToString(), out result);

						if (result == enResult.Success)
						{
							result = enResult.GeneralFailure;

							JObject obj_Response = JObject.Parse(temp);
							if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
							{
								// Success needs "success" true and a "write_request_id" that
								// parses as a Guid. That id is the one GetWebPointWriteResult and
								// DeleteWebPointWriteResult take.
								if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value) && Guid.TryParse(Convert.ToString(((JValue)obj_Response["write_request_id"]).Value), out requestid))
								{
									result = enResult.Success;
								}
							}
						}
						else if (result == enResult.Unauthorized)
						{
							handleUnauthorizedReason(temp, ref result);
						}
					}
					catch (Exception ex)
					{
						result = enResult.ClientError;
					}
				}
			}

			return result;
		}

		public static enResult GetWebPointWriteResult(int siteid, int pointid, Guid requestid, out WebPointWriteResult writeresult)
		{
			writeresult = null;
			enResult result = enResult.GeneralFailure;

			// Guid.Empty is refused before any request, together with non-positive site and point
			// ids.
			if(siteid > 0 && pointid > 0 && requestid != Guid.Empty)
			{
				result = enResult.SessionNotReadyOrActive;

				if (IsSessionReady)
				{
					try
					{
						string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_points/writeresults/" + pointid.ToString() + "/" + requestid.ToString() + "?session_id=" + SessionID), out result);

						if(result == enResult.Success)
						{
							result = enResult.GeneralFailure;

							JObject obj_Response = JObject.Parse(temp);
							if(obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
							{
								if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
								{
									// The request id is passed into FromJSON, and the result is
									// accepted only if it reports that same id. A mismatch leaves
									// writeresult null and GeneralFailure.
									WebPointWriteResult wr = WebPointWriteResult.FromJSON(requestid, obj_Response);
									if (wr != null && wr.RequestID == requestid)
									{
										writeresult = wr;
										result = enResult.Success;
									}
								}
							}
						}
						else if (result == enResult.Unauthorized)
						{
							handleUnauthorizedReason(temp, ref result);
						}
					}
					catch (Exception ex)
					{
						result = enResult.ClientError;
					}
				}
			}

			return result;
		}

		public static enResult DeleteWebPointWriteResult(int siteid, int pointid, Guid requestid)
		{
			enResult result = enResult.GeneralFailure;

			if (siteid > 0 && pointid > 0 && requestid != Guid.Empty)
			{
				result = enResult.SessionNotReadyOrActive;

				if (IsSessionReady)
				{
					try
					{
						// Uses the same writeresults URL as GetWebPointWriteResult, but with an
						// HTTP DELETE. Only the success flag of the reply is checked.
						string temp = HTTP.Delete(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_points/writeresults/" + pointid.ToString() + "/" + requestid.ToString() + "?session_id=" + SessionID), out result);

						if (result == enResult.Success)
						{
							result = enResult.GeneralFailure;

							JObject obj_Response = JObject.Parse(temp);
							if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["success"] != null)
							{
								if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
								{
									result = enResult.Success;
								}
							}
						}
						else if (result == enResult.Unauthorized)
						{
							handleUnauthorizedReason(temp, ref result);
						}
					}
					catch (Exception ex)
					{
						result = enResult.ClientError;
					}
				}
			}

			return result;
		}

		public static enResult GetWebTransformedValueSettings(int siteid, out Dictionary<int, WebTransformedValueSettings> webtransformedvalues)
		{
			webtransformedvalues = new Dictionary<int, WebTransformedValueSettings>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

                if (LastWebTransformedValueSettingsUpdate.ContainsKey(siteid) == false)
                {
                    lock (m_lastWebTransformedValueSettingsUpdateLock)
                    {
                        if (m_lastWebTransformedValueSettingsUpdate.ContainsKey(siteid) == false)
                        {
                            m_lastWebTransformedValueSettingsUpdate.Add(siteid, DateTime.MinValue);
                        }
                    }
                }

                // Same two-hour settings cache as GetWebPointSettings, keyed per site.
                if (LastWebTransformedValueSettingsUpdate[siteid] == null || (DateTime.Now - LastWebTransformedValueSettingsUpdate[siteid].Value).TotalHours >= 2)
				{
					result = getWebTransformedValueSettings(siteid, out webtransformedvalues);

					if (result == enResult.Success)
					{
                        lock (m_lastWebTransformedValueSettingsUpdateLock)
                        {
                            m_lastWebTransformedValueSettingsUpdate[siteid] = DateTime.Now;
                        }

                        lock (m_webTransformedValueSettingsLock)
						{
							if (m_webTransformedValueSettings.ContainsKey(siteid))
							{
								m_webTransformedValueSettings[siteid] = webtransformedvalues;
							}
							else
							{
								m_webTransformedValueSettings.Add(siteid, webtransformedvalues);
							}
						}
					}
					else
					{
						lock (m_webTransformedValueSettingsLock)
						{
							if (m_webTransformedValueSettings.ContainsKey(siteid))
							{
								webtransformedvalues = m_webTransformedValueSettings[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_webTransformedValueSettingsLock)
					{
						if (m_webTransformedValueSettings.ContainsKey(siteid))
						{
							webtransformedvalues = m_webTransformedValueSettings[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetWebTransformedValues(int siteid, string category, string identifier, bool force, out Dictionary<int, WebTransformedValue> webtransformedvalues)
		{
			webtransformedvalues = new Dictionary<int, WebTransformedValue>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

				if (LastWebTransformedValuesUpdate.ContainsKey(siteid) == false)
				{
					lock (m_lastWebTransformedValuesUpdateLock)
					{
						if (m_lastWebTransformedValuesUpdate.ContainsKey(siteid) == false)
						{
							m_lastWebTransformedValuesUpdate.Add(siteid, new Dictionary<string, DateTime?>());
						}
					}
				}

				if (LastWebTransformedValuesUpdate[siteid].ContainsKey(category + "-" + identifier) == false)
				{
					lock (m_lastWebTransformedValuesUpdateLock)
					{
						if (m_lastWebTransformedValuesUpdate[siteid].ContainsKey(category + "-" + identifier) == false)
						{
							m_lastWebTransformedValuesUpdate[siteid].Add(category + "-" + identifier, DateTime.MinValue);
						}
					}
				}

				lock (m_webTransformedValuesLock)
				{
					if (m_webTransformedValues.ContainsKey(siteid) == false)
					{
						m_webTransformedValues.Add(siteid, new Dictionary<int, WebTransformedValue>());
					}
				}

				// Values go stale after 5 seconds, compared with 2 seconds for web points. The
				// merge and fallback below match GetWebPoints.
				if (force || (LastWebTransformedValuesUpdate[siteid][category + "-" + identifier] == null || (DateTime.Now - LastWebTransformedValuesUpdate[siteid][category + "-" + identifier].Value).TotalSeconds >= 5))
				{
					result = getWebTransformedValues(siteid, category, identifier, out webtransformedvalues);

					if (result == enResult.Success)
					{
						lock (m_lastWebTransformedValuesUpdateLock)
						{
							m_lastWebTransformedValuesUpdate[siteid][category + "-" + identifier] = DateTime.Now;
						}

						lock (m_webTransformedValuesLock)
						{
							if (m_webTransformedValues.ContainsKey(siteid))
							{
								foreach (WebTransformedValue wp in webtransformedvalues.Values)
								{
									if (m_webTransformedValues[siteid].ContainsKey(wp.ID))
									{
										m_webTransformedValues[siteid][wp.ID] = wp;
									}
									else
									{
										m_webTransformedValues[siteid].Add(wp.ID, wp);
									}
								}
							}
						}
					}
					else
					{
						lock (m_webTransformedValuesLock)
						{
							if (m_webTransformedValues.ContainsKey(siteid))
							{
								webtransformedvalues = m_webTransformedValues[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_webTransformedValuesLock)
					{
						if (m_webTransformedValues.ContainsKey(siteid))
						{
							webtransformedvalues = m_webTransformedValues[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetWebQuickGraphSettings(int siteid, out Dictionary<int, WebQuickGraphSettings> webquickgraphs)
		{
			webquickgraphs = new Dictionary<int, WebQuickGraphSettings>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

                if (LastWebQuickGraphSettingsUpdate.ContainsKey(siteid) == false)
                {
                    lock (m_lastWebQuickGraphSettingsUpdateLock)
                    {
                        if (m_lastWebQuickGraphSettingsUpdate.ContainsKey(siteid) == false)
                        {
                            m_lastWebQuickGraphSettingsUpdate.Add(siteid, DateTime.MinValue);
                        }
                    }
                }

                // Graph settings are cached per site for two hours. The graph data methods below
                // never cache.
                if (LastWebQuickGraphSettingsUpdate[siteid] == null || (DateTime.Now - LastWebQuickGraphSettingsUpdate[siteid].Value).TotalHours >= 2)
				{
					result = getWebQuickGraphSettings(siteid, out webquickgraphs);

					if (result == enResult.Success)
					{
						lock (m_lastWebQuickGraphSettingsUpdateLock)
						{
							m_lastWebQuickGraphSettingsUpdate[siteid] = DateTime.Now;
						}

						lock (m_webQuickGraphSettingsLock)
						{
							if (m_webQuickGraphSettings.ContainsKey(siteid))
							{
								m_webQuickGraphSettings[siteid] = webquickgraphs;
							}
							else
							{
								m_webQuickGraphSettings.Add(siteid, webquickgraphs);
							}
						}
					}
					else
					{
						lock (m_webQuickGraphSettingsLock)
						{
							if (m_webQuickGraphSettings.ContainsKey(siteid))
							{
								webquickgraphs = m_webQuickGraphSettings[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_webQuickGraphSettingsLock)
					{
						if (m_webQuickGraphSettings.ContainsKey(siteid))
						{
							webquickgraphs = m_webQuickGraphSettings[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetWebQuickGraphData(int siteid, int graphid, int? maximumpoints, out WebQuickGraphData webquickgraph)
		{
			webquickgraph = null;
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				// Null start and end make the fetcher request the graph's data without a time
				// range.
				result = getWebQuickGraphData(siteid, graphid, maximumpoints, null, null, out webquickgraph);
			}

			return result;
		}

		public static enResult GetWebQuickGraphData(int siteid, int graphid, int? maximumpoints, DateTime start, DateTime end, out WebQuickGraphData webquickgraph)
		{
			webquickgraph = null;
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				// The DateTime values convert to DateTime? and only take effect when both are
				// later than DateTime.MinValue.
				result = getWebQuickGraphData(siteid, graphid, maximumpoints, start, end, out webquickgraph);
			}

			return result;
		}

		public static enResult GetReadPoints(int siteid, List<int> pointids, bool force, out Dictionary<int, ReadPoint> readpoints)
		{
			readpoints = new Dictionary<int, ReadPoint>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

                if (LastReadPointsUpdate.ContainsKey(siteid) == false)
                {
                    lock (m_lastReadPointsUpdateLock)
                    {
                        if (m_lastReadPointsUpdate.ContainsKey(siteid) == false)
                        {
                            m_lastReadPointsUpdate.Add(siteid, new Dictionary<int, DateTime?>());
                        }
                    }
                }

                // A null list means all points of the site. That always fetches, since there are
                // no per-point timestamps to check.
                if (pointids == null)
                {
                    force = true;
                }
                else
                {
                    // Each named point gets a MinValue timestamp on first sight, so it counts as
                    // stale below.
                    foreach (int pointid in pointids)
                    {
                        if (LastReadPointsUpdate[siteid].ContainsKey(pointid) == false)
                        {
                            lock (m_lastReadPointsUpdateLock)
                            {
                                if (m_lastReadPointsUpdate[siteid].ContainsKey(pointid) == false)
                                {
                                    m_lastReadPointsUpdate[siteid].Add(pointid, DateTime.MinValue);
                                }
                            }
                        }
                    }
                }

                lock (m_readPointsLock)
				{
					if (m_readPoints.ContainsKey(siteid) == false)
					{
						m_readPoints.Add(siteid, new Dictionary<int, ReadPoint>());
					}
				}

                // One stale point forces a fetch of the whole list. With ids 5 and 7, where 5 was
                // read 1 second ago and 7 was read 3 seconds ago, both are requested again.
                if(force == false && pointids != null)
                {
                    foreach(int pointid in pointids)
                    {
                        if(LastReadPointsUpdate[siteid][pointid] == null || (DateTime.Now - LastReadPointsUpdate[siteid][pointid].Value).TotalSeconds >= 2)
                        {
                            force = true;
                        }
                    }
                }

				if(force)
				{
					result = getReadPoints(siteid, pointids, out readpoints);

					if (result == enResult.Success)
					{
                        // Timestamps are moved only for points present in the reply, so a
                        // requested point the server left out stays stale and triggers a fetch
                        // next time.
                        lock (m_lastReadPointsUpdateLock)
                        {
                            foreach (int pointid in readpoints.Keys)
                            {
                                m_lastReadPointsUpdate[siteid][pointid] = DateTime.Now;
                            }
                        }

                        lock (m_readPointsLock)
						{
							if (m_readPoints.ContainsKey(siteid))
							{
								foreach (ReadPoint wp in readpoints.Values)
								{
									if (m_readPoints[siteid].ContainsKey(wp.ID))
									{
										m_readPoints[siteid][wp.ID] = wp;
									}
									else
									{
										m_readPoints[siteid].Add(wp.ID, wp);
									}
								}
							}
						}
					}
					else
					{
						lock (m_readPointsLock)
						{
							if (m_readPoints.ContainsKey(siteid))
							{
								// The fallback and the cache hit below return the site's whole
								// point map, not just the requested ids.
								readpoints = m_readPoints[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_readPointsLock)
					{
						if (m_readPoints.ContainsKey(siteid))
						{
							readpoints = m_readPoints[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

        public static enResult GetReadPoints(int siteid, out Dictionary<int, ReadPoint> readpoints)
        {
            // Passing null for the ids means every point of the site, which always fetches.
            return GetReadPoints(siteid, null, false, out readpoints);
        }

        public static enResult GetReadPoint(int siteid, int pointid, bool force, out ReadPoint readpoint)
        {
            readpoint = null;
            // Wraps one id in a list, so GetReadPoints builds the single-point URL form.
            List<int> pointids = new List<int>() { pointid };
            Dictionary<int, ReadPoint> temppoints;

            enResult result = GetReadPoints(siteid, pointids, force, out temppoints);

            // Every path of GetReadPoints assigns a dictionary, so temppoints is not null here.
            // readpoint stays null when the point is missing, even with a Success result.
            if(temppoints.Count >= 1 && temppoints.ContainsKey(pointid))
            {
                readpoint = temppoints[pointid];
            }

            return result;
        }

		public static enResult GetPackhousePackingLines(int siteid, out Dictionary<int, PackingLine> packinglines)
		{
			packinglines = new Dictionary<int, PackingLine>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				result = enResult.GeneralFailure;

                if (LastPackhousePackingLinesUpdate.ContainsKey(siteid) == false)
                {
                    lock (m_lastPackhousePackingLinesUpdateLock)
                    {
                        if (m_lastPackhousePackingLinesUpdate.ContainsKey(siteid) == false)
                        {
                            m_lastPackhousePackingLinesUpdate.Add(siteid, DateTime.MinValue);
                        }
                    }
                }

                // Packing lines use a 30-minute limit, so a fetch 45 minutes ago is refreshed and
                // one 20 minutes ago is served from cache.
                if (LastPackhousePackingLinesUpdate[siteid] == null || (DateTime.Now - LastPackhousePackingLinesUpdate[siteid].Value).TotalMinutes >= 30)
				{
					result = getPackhousePackingLines(siteid, out packinglines);

					if (result == enResult.Success)
					{
                        lock (m_lastPackhousePackingLinesUpdateLock)
                        {
                            m_lastPackhousePackingLinesUpdate[siteid] = DateTime.Now;
                        }

                        lock (m_packhousePackingLinesLock)
						{
							if (m_packhousePackingLines.ContainsKey(siteid))
							{
								m_packhousePackingLines[siteid] = packinglines;
							}
							else
							{
								m_packhousePackingLines.Add(siteid, packinglines);
							}
						}
					}
					else
					{
						lock (m_packhousePackingLinesLock)
						{
							if (m_packhousePackingLines.ContainsKey(siteid))
							{
								packinglines = m_packhousePackingLines[siteid];
							}
						}
					}
				}
				else
				{
					lock (m_packhousePackingLinesLock)
					{
						if (m_packhousePackingLines.ContainsKey(siteid))
						{
							packinglines = m_packhousePackingLines[siteid];
						}
					}

					result = enResult.Success;
				}
			}

			return result;
		}

		public static enResult GetPackhousePackrunReport(int siteid, Guid packrunId, out PackrunReport packrunreport)
		{
			packrunreport = null;
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReady)
			{
				// No cache: each call with a ready session sends a request, and the fetcher needs
				// an active session.
				result = getPackhousePackrunReport(siteid, packrunId, out packrunreport);				
			}

			return result;
		}

		public static enResult GetPackhousePackrunReport(int siteid, string packrunId, out PackrunReport packrunreport)
		{
			Guid packrunGuid = Guid.Empty;
			// The bool from TryParse is not checked. Whatever Guid results is passed on to the
			// Guid overload.
			Guid.TryParse(packrunId, out packrunGuid);
			return GetPackhousePackrunReport(siteid, packrunGuid, out packrunreport);
		}


		//Private methods

		private static void initializeVariables()
		{
			// Each cache gets a new dictionary under its own lock, so references handed out
			// earlier keep the old contents. The session fields, m_user and both connection-status
			// fields are left alone.
			lock (m_sitesLock)
			{
				m_sites = new Dictionary<int, Objects.Site>();
			}

			lock (m_siteTypesLock)
			{
				m_siteTypes = new Dictionary<int, SiteType>();
			}

			// MinValue rather than null, so the two-hour test in GetSites passes on the next call.
			lock (m_lastSitesUpdateLock)
			{
				m_lastSitesUpdate = DateTime.MinValue;
			}

			lock (m_webPagesLock)
			{
				m_webPages = new Dictionary<int, Dictionary<string, WebPage>>();
			}

			lock (m_webPageCategoriesLock)
			{
				m_webPageCategories = new Dictionary<int, Dictionary<string, WebPageCategory>>();
			}

			lock (m_lastWebPagesUpdateLock)
			{
				m_lastWebPagesUpdate = new Dictionary<int, DateTime?>();
			}

			lock (m_webPageWidgetsLock)
			{
				m_webPageWidgets = new Dictionary<int, Dictionary<string, List<Widget>>>();
			}

			lock (m_lastWebPageWidgetsUpdateLock)
			{
				m_lastWebPageWidgetsUpdate = new Dictionary<int, Dictionary<string, DateTime?>>();
			}

			lock (m_webPointSettingsLock)
			{
				m_webPointSettings = new Dictionary<int, Dictionary<int, WebPointSettings>>();
			}

			lock (m_lastWebPointSettingsUpdateLock)
			{
				m_lastWebPointSettingsUpdate = new Dictionary<int, DateTime?>();
			}

			lock (m_webPointsLock)
			{
				m_webPoints = new Dictionary<int, Dictionary<int, WebPoint>>();
			}

			lock (m_lastWebPointsUpdateLock)
			{
				m_lastWebPointsUpdate = new Dictionary<int, Dictionary<string, DateTime?>>();
			}

			lock (m_webTransformedValueSettingsLock)
			{
				m_webTransformedValueSettings = new Dictionary<int, Dictionary<int, WebTransformedValueSettings>>();
			}

			lock (m_lastWebTransformedValueSettingsUpdateLock)
			{
				m_lastWebTransformedValueSettingsUpdate = new Dictionary<int, DateTime?>();
			}

			lock (m_webTransformedValuesLock)
			{
				m_webTransformedValues = new Dictionary<int, Dictionary<int, WebTransformedValue>>();
			}

			lock (m_lastWebTransformedValuesUpdateLock)
			{
				m_lastWebTransformedValuesUpdate = new Dictionary<int, Dictionary<string, DateTime?>>();
			}

			lock (m_webQuickGraphSettingsLock)
			{
				m_webQuickGraphSettings = new Dictionary<int, Dictionary<int, WebQuickGraphSettings>>();
			}

			lock (m_lastWebQuickGraphSettingsUpdateLock)
			{
				m_lastWebQuickGraphSettingsUpdate = new Dictionary<int, DateTime?>();
			}

			lock (m_readPointsLock)
			{
				m_readPoints = new Dictionary<int, Dictionary<int, ReadPoint>>();
			}

			lock (m_lastReadPointsUpdateLock)
			{
				m_lastReadPointsUpdate = new Dictionary<int, Dictionary<int, DateTime?>>();
			}

			lock (m_packhousePackingLinesLock)
			{
				m_packhousePackingLines = new Dictionary<int, Dictionary<int, PackingLine>>();
			}

			lock (m_lastPackhousePackingLinesUpdateLock)
			{
				m_lastPackhousePackingLinesUpdate = new Dictionary<int, DateTime?>();
			}
		}

		internal static void handleUnauthorizedReason(string response, ref enResult result)
		{
			// Runs only for a plain Unauthorized result with a body. Any other code comes back
			// unchanged.
			if (result == enResult.Unauthorized && response != null)
			{
				// A body that is not a JSON object throws here. Every caller shown calls this
				// inside its try, so the error becomes ClientError.
				JObject obj_Response = JObject.Parse(response);
				if (obj_Response != null && obj_Response.Count >= 1 && obj_Response["reason"] != null)
				{
					// The reason is lower-cased first, so "InvalidSession" and "invalidsession"
					// both map to UnauthorizedInvalidSession.
					switch (Convert.ToString(((JValue)obj_Response["reason"]).Value).ToLower())
					{
						case "invalidsession":
							result = enResult.UnauthorizedInvalidSession; break;
						case "incorrectpin":
							result = enResult.UnauthorizedIncorrectPinCode; break;
						case "incorrectlogin":
							result = enResult.UnauthorizedIncorrectLogin; break;
						case "sessionlocked":
							result = enResult.UnauthorizedSessionLocked; break;
						// Any other reason, or no reason member, leaves result as plain
						// Unauthorized.
						default:
							break;
					}
				}
			}
		}

		private static enResult getUserAccount(string sessionid, out User user)
		{
			user = null;
			enResult result = enResult.SessionNotReadyOrActive;

			// A null session id returns SessionNotReadyOrActive without a request. Any non-null id
			// is sent as given, which lets Authenticate load the account before the session fields
			// are set.
			if (sessionid != null)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("account" + "?session_id=" + sessionid), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						// This check needs more than one member, so a reply with only "success"
						// fails with GeneralFailure.
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								user = User.FromJSON(obj_Response);
								if (user != null)
								{
									// The loaded user is stored globally here, so every successful
									// call refreshes User.
									lock (m_userLock)
									{
										m_user = user;
									}

									result = enResult.Success;
								}
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}
		private static enResult getUserAccount(out User user)
		{
			user = null;
			enResult result = enResult.SessionNotReadyOrActive;

			// Unlike the overload above, this one reads the stored SessionID and needs an active
			// session.
			if (IsSessionReadyAndActive)
			{
				return getUserAccount(SessionID, out user);
			}

			return result;
		}

		private static enResult updateUserAccount()
		{
			// The user is discarded here. The useful effect is that getUserAccount stores it in
			// m_user.
			return getUserAccount(out User temp_user);
		}

		private static enResult getSiteConnectionStatus(int siteid, out SiteConnectionStatus siteConnectionStatus)
		{
			siteConnectionStatus = null;
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("sites_connection_status/" + siteid.ToString() + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						// No "success" member is required here: any reply object with more than
						// one member counts as Success.
						if (obj_Response != null && obj_Response.Count > 1)
						{
							SiteConnectionStatus newstatus = SiteConnectionStatus.FromJSON(obj_Response);
							// A status that fails to parse or has SiteID of zero or less is
							// dropped, yet result stays Success with a null status.
							if(newstatus != null && newstatus.SiteID > 0)
							{
								siteConnectionStatus = newstatus;
							}

							result = enResult.Success;
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getSitesConnectionStatus(out Dictionary<int, SiteConnectionStatus> sitesConnectionStatus)
		{
			sitesConnectionStatus = new Dictionary<int, SiteConnectionStatus>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("sites_connection_status" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						// The reply is a bare JSON array. An object reply makes JArray.Parse
						// throw, which ends in ClientError.
						JArray arr_Response = JArray.Parse(temp);
						// An empty array gives GeneralFailure instead of Success with an empty
						// map.
						if (arr_Response != null && arr_Response.Count >= 1)
						{
							foreach (JObject itm in arr_Response.Children<JObject>())
							{
								SiteConnectionStatus newstatus = SiteConnectionStatus.FromJSON(itm);
								if (newstatus != null && newstatus.SiteID > 0)
								{
									// Add throws on a repeated SiteID, and the catch below then
									// returns ClientError for the whole call.
									sitesConnectionStatus.Add(newstatus.SiteID, newstatus);
								}
							}

							result = enResult.Success;
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getSites(out Dictionary<int, Objects.Site> sites, out Dictionary<int, SiteType> types)
		{
			sites = new Dictionary<int, Objects.Site>();
			types = new Dictionary<int, SiteType>();
			enResult result = enResult.SessionNotReadyOrActive;

			if(IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl( "sites" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								// A missing or non-array "sites" member leaves the map empty, but
								// the call still succeeds. The same holds for "types" below.
								if(obj_Response["sites"] != null && obj_Response["sites"] is JArray)
								{
									foreach(JObject itm in (obj_Response["sites"].Children<JObject>()))
									{
										Objects.Site tempSite = Objects.Site.FromJSON(itm);
										if(tempSite != null && tempSite.ID > 0)
										{
											// Only sites with a positive ID are kept. A repeated
											// ID makes Add throw, which becomes ClientError.
											sites.Add(tempSite.ID, tempSite);
										}
									}
								}

								if (obj_Response["types"] != null && obj_Response["types"] is JArray)
								{
									foreach (JObject itm in (obj_Response["types"].Children<JObject>()))
									{
										SiteType tempSiteType = SiteType.FromJSON(itm);
										if (tempSiteType != null && tempSiteType.ID > 0)
										{
											types.Add(tempSiteType.ID, tempSiteType);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebPages(int siteid, out Dictionary<string /*Category-Identifier*/, WebPage> pages, out Dictionary<string /*Category*/, WebPageCategory> categories)
		{
			pages = new Dictionary<string, WebPage>();
			categories = new Dictionary<string, WebPageCategory>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_pages" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								if (obj_Response["pages"] != null && obj_Response["pages"] is JArray)
								{
									foreach (JObject itm in (obj_Response["pages"].Children<JObject>()))
									{
										WebPage tempPage = WebPage.FromJSON(itm);
										if (tempPage != null && tempPage.Category != null && tempPage.Identifier != null)
										{
											// A page needs both Category and Identifier. Its key
											// is built the same way the public methods build it
											// from their arguments.
											pages.Add(tempPage.Category + "-" + tempPage.Identifier, tempPage);
										}
									}
								}

								if (obj_Response["categories"] != null && obj_Response["categories"] is JArray)
								{
									foreach (JObject itm in (obj_Response["categories"].Children<JObject>()))
									{
										WebPageCategory tempCategory = WebPageCategory.FromJSON(itm);
										if (tempCategory != null && tempCategory.Identifier != null)
										{
											// Categories are keyed by their Identifier alone, with
											// no category prefix.
											categories.Add(tempCategory.Identifier, tempCategory);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebPage(int siteid, string category, string identifier, out WebPage page, out List<Widget> widgets)
		{
			page = null;
			widgets = new List<Widget>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					// category and identifier go into the path unencoded, as separate segments.
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_pages/" + category + "/" + identifier + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								// A missing "page" member leaves page null while result can still
								// be Success.
								if (obj_Response["page"] != null && obj_Response["page"] is JObject)
								{
									page = WebPage.FromJSON(obj_Response["page"] as JObject);
								}

								if (obj_Response["widgets"] != null && obj_Response["widgets"] is JArray)
								{
									foreach (JObject itm in (obj_Response["widgets"].Children<JObject>()))
									{
										Widget tempWidget = Widget.FromJSON(itm);
										// Widgets of type Unknown are left out.
										if (tempWidget != null && tempWidget.Type != enWidgetType.Unknown)
										{
											widgets.Add(tempWidget);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebPointSettings(int siteid, out Dictionary<int, WebPointSettings> webpoints)
		{
			webpoints = new Dictionary<int, WebPointSettings>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_points/settings" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								if (obj_Response["web_points"] != null && obj_Response["web_points"] is JArray)
								{
									foreach (JObject itm in (obj_Response["web_points"].Children<JObject>()))
									{
										WebPointSettings tempWebPoint = WebPointSettings.FromJSON(itm);
										// Settings with a non-positive ID or type Unknown are
										// skipped. Add throws on a repeated ID.
										if (tempWebPoint != null && tempWebPoint.ID > 0 && tempWebPoint.Type != enWebPointType.Unknown)
										{
											webpoints.Add(tempWebPoint.ID, tempWebPoint);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebPoints(int siteid, string category, string identifier, out Dictionary<int, WebPoint> webpoints)
		{
			webpoints = new Dictionary<int, WebPoint>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_points/data/" + category + "/" + identifier + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								if (obj_Response["web_points"] != null && obj_Response["web_points"] is JArray)
								{
									foreach (JObject itm in (obj_Response["web_points"].Children<JObject>()))
									{
										WebPoint tempWebPoint = WebPoint.FromJSON(itm);
										// Unlike the settings fetcher, this keeps the first copy
										// of a repeated ID and skips later ones instead of
										// throwing.
										if (tempWebPoint != null && tempWebPoint.ID > 0 && tempWebPoint.Type != enWebPointType.Unknown && webpoints.ContainsKey(tempWebPoint.ID) == false)
										{
											webpoints.Add(tempWebPoint.ID, tempWebPoint);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebTransformedValueSettings(int siteid, out Dictionary<int, WebTransformedValueSettings> webtransformedvalues)
		{
			webtransformedvalues = new Dictionary<int, WebTransformedValueSettings>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_transformed_values/settings" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								if (obj_Response["web_transformed_values"] != null && obj_Response["web_transformed_values"] is JArray)
								{
									foreach (JObject itm in (obj_Response["web_transformed_values"].Children<JObject>()))
									{
										WebTransformedValueSettings tempWebTransformedValue = WebTransformedValueSettings.FromJSON(itm);
										// Filters the same way as getWebPointSettings: positive
										// ID, type not Unknown.
										if (tempWebTransformedValue != null && tempWebTransformedValue.ID > 0 && tempWebTransformedValue.Type != enWebTransformedValueType.Unknown)
										{
											webtransformedvalues.Add(tempWebTransformedValue.ID, tempWebTransformedValue);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebTransformedValues(int siteid, string category, string identifier, out Dictionary<int, WebTransformedValue> webtransformedvalues)
		{
			webtransformedvalues = new Dictionary<int, WebTransformedValue>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_transformed_values/data/" + category + "/" + identifier + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								if (obj_Response["web_transformed_values"] != null && obj_Response["web_transformed_values"] is JArray)
								{
									foreach (JObject itm in (obj_Response["web_transformed_values"].Children<JObject>()))
									{
										WebTransformedValue tempWebTransformedValue = WebTransformedValue.FromJSON(itm);
										// A repeated ID keeps its first copy, as in getWebPoints.
										if (tempWebTransformedValue != null && tempWebTransformedValue.ID > 0 && tempWebTransformedValue.Type != enWebTransformedValueType.Unknown && webtransformedvalues.ContainsKey(tempWebTransformedValue.ID) == false)
										{
											webtransformedvalues.Add(tempWebTransformedValue.ID, tempWebTransformedValue);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebQuickGraphSettings(int siteid, out Dictionary<int, WebQuickGraphSettings> webquickgraphs)
		{
			webquickgraphs = new Dictionary<int, WebQuickGraphSettings>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/web_quick_graphs/settings" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								if (obj_Response["web_quick_graphs"] != null && obj_Response["web_quick_graphs"] is JArray)
								{
									foreach (JObject itm in (obj_Response["web_quick_graphs"].Children<JObject>()))
									{
										WebQuickGraphSettings tempWebQuickGraph = WebQuickGraphSettings.FromJSON(itm);
										// Graphs with type Unknown or a non-positive ID are left
										// out of the settings map.
										if (tempWebQuickGraph != null && tempWebQuickGraph.ID > 0 && tempWebQuickGraph.Type != enWebQuickGraphType.Unknown)
										{
											webquickgraphs.Add(tempWebQuickGraph.ID, tempWebQuickGraph);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getWebQuickGraphData(int siteid, int graphid, int? maximumpoints, DateTime? start, DateTime? end, out WebQuickGraphData webquickgraph)
		{
			// The whole fetch runs under this lock, so a slow graph request holds up other
			// graph-data callers.
			lock(m_webQuickGraphDataLock)
			{
				webquickgraph = null;
				enResult result = enResult.SessionNotReadyOrActive;

				if (IsSessionReadyAndActive)
				{
					try
					{
						string url = "site/" + siteid.ToString() + "/web_quick_graphs/" + graphid.ToString() + "/data";
						// A range is added only when both ends are set and later than MinValue.
						// Otherwise the path ends at "/data".
						if (start != null && start.Value > DateTime.MinValue && end != null && end.Value > DateTime.MinValue)
						{
							url += "/";
							// Each end of the range becomes whole Unix seconds in UTC, rounded
							// down. A time 90.7 seconds after the epoch becomes "90", giving a
							// path such as "site/3/web_quick_graphs/8/data/90/150".
							url += Convert.ToInt32(Math.Floor((start.Value.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds)).ToString();
							url += "/";
							url += Convert.ToInt32(Math.Floor((end.Value.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds)).ToString();
						}
						url += "?session_id=" + SessionID;
						// maximum_points is added after session_id with "&" and only when it is
						// positive. Zero or null sends no limit.
						if (maximumpoints != null && maximumpoints.Value > 0)
						{
							url += "&maximum_points=" + maximumpoints.Value.ToString();
						}

						url = API.RestAPIBase.BuildUrl(url);
						string temp = HTTP.Get(url, out result);

						if (result == enResult.Success)
						{
							result = enResult.GeneralFailure;

							JObject obj_Response = JObject.Parse(temp);
							if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
							{
								if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
								{
									webquickgraph = new WebQuickGraphData(graphid, obj_Response);
									result = enResult.Success;
								}
							}
						}
						else if (result == enResult.Unauthorized)
						{
							handleUnauthorizedReason(temp, ref result);
						}
					}
					catch (Exception ex)
					{
						result = enResult.ClientError;
					}
				}

				return result;
			}
		}

		private static enResult getReadPoints(int siteid, List<int> pointids, out Dictionary<int, ReadPoint> readpoints)
		{
			readpoints = new Dictionary<int, ReadPoint>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string url = "site/" + siteid.ToString() + "/points/";
					// Three URL forms: one id gives "site/3/points/5/data", several give
					// "site/3/points/data/5,7,9", and null or an empty list gives
					// "site/3/points/data".
					if (pointids != null && pointids.Count > 0)
					{
						if (pointids.Count == 1)
						{
							url += pointids.First().ToString() + "/data";
						}
						else
						{
							// Joins the ids with commas in list order. Repeated ids are sent as
							// they are.
							string strpointids = "";
							foreach (int pointid in pointids)
							{
								if (strpointids.Length > 0)
								{
									strpointids += ",";
								}

								strpointids += pointid.ToString();
							}

							url += "data/" + strpointids;
						}
					}
					else
					{
						url += "data";
					}

					url += "?session_id=" + SessionID;

					url = API.RestAPIBase.BuildUrl(url);
					string temp = HTTP.Get(url, out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								// A reply may carry a "points" object keyed by id, or a single
								// "point" object. Which form the server uses does not depend on
								// the branch taken above.
								if (obj_Response["points"] != null && obj_Response["points"] is JObject)
								{
									foreach (KeyValuePair<string, JToken> itm in (obj_Response["points"] as JObject))
									{
										if (itm.Value != null && itm.Value is JObject)
										{
											ReadPoint tempPoint = ReadPoint.FromJSON(itm.Value as JObject);
											if (tempPoint != null && tempPoint.ID > 0 && tempPoint.ValueType != enPointValueType.Unknown && readpoints.ContainsKey(tempPoint.ID) == false)
											{
												readpoints.Add(tempPoint.ID, tempPoint);
											}
										}
									}
								}
								else if (obj_Response["point"] != null && obj_Response["point"] is JObject)
								{
									// Same filter as the multi-point branch: positive ID and a
									// known value type.
									ReadPoint tempPoint = ReadPoint.FromJSON(obj_Response["point"] as JObject);
									if (tempPoint != null && tempPoint.ID > 0 && tempPoint.ValueType != enPointValueType.Unknown && readpoints.ContainsKey(tempPoint.ID) == false)
									{
										readpoints.Add(tempPoint.ID, tempPoint);
									}
								}

								// Success is set even when neither member is present, which leaves
								// readpoints empty.
								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getPackhousePackingLines(int siteid, out Dictionary<int, PackingLine> packinglines)
		{
			packinglines = new Dictionary<int, PackingLine>();
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/packhouse/packing_lines" + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								// Lines without a positive ID are skipped. A repeated ID makes Add
								// throw and ends in ClientError.
								if (obj_Response["lines"] != null && obj_Response["lines"] is JArray)
								{
									foreach (JObject itm in (obj_Response["lines"].Children<JObject>()))
									{
										PackingLine tempLine = PackingLine.FromJSON(itm);
										if (tempLine != null && tempLine.ID > 0)
										{
											packinglines.Add(tempLine.ID, tempLine);
										}
									}
								}

								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}

		private static enResult getPackhousePackrunReport(int siteid, Guid packrunid, out PackrunReport packrunreport)
		{
			packrunreport = null;
			enResult result = enResult.SessionNotReadyOrActive;

			if (IsSessionReadyAndActive)
			{
				try
				{
					string temp = HTTP.Get(RestAPIBase.BuildUrl("site/" + siteid.ToString() + "/packhouse/packrun_reports/" + packrunid.ToString() + "?session_id=" + SessionID), out result);

					if (result == enResult.Success)
					{
						result = enResult.GeneralFailure;

						JObject obj_Response = JObject.Parse(temp);
						if (obj_Response != null && obj_Response.Count > 1 && obj_Response["success"] != null)
						{
							if (Convert.ToBoolean(((JValue)obj_Response["success"]).Value))
							{
								// The whole reply object goes to PackrunReport.FromJSON. Success
								// does not depend on what it returns.
								packrunreport = PackrunReport.FromJSON(obj_Response);
								result = enResult.Success;
							}
						}
					}
					else if (result == enResult.Unauthorized)
					{
						handleUnauthorizedReason(temp, ref result);
					}
				}
				catch (Exception ex)
				{
					result = enResult.ClientError;
				}
			}

			return result;
		}
	}
}
