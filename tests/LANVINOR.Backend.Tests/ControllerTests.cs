using System;
using System.Collections.Generic;
using System.Linq;
using LANVINOR.Backend.API;
using LANVINOR.Backend.Objects.Packhouse;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using LANVINOR.Backend.Objects.WebTransformedValues;
using LANVINOR.Tests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LANVINOR.Backend.Tests
{
    /// <summary>
    /// The library's jobs through Controller against the stand-in server. Each test starts from
    /// empty caches with a new session of its own.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class ControllerTests
    {
        /// <summary>
        /// Credentials of the first seeded user. AnnaPin is the PIN that user already has, and the
        /// PIN tests rely on it staying unchanged.
        /// </summary>
        private const string Anna = "anna.walker@example.com", AnnaPassword = "Milking-2025", AnnaPin = "12345";
        /// <summary>
        /// Site IDs in the seeded data. They are the site argument of every per-site job and the
        /// keys into the dictionaries the site jobs return.
        /// </summary>
        private const int Dairy = 1, Packhouse = 2, Coolstore = 4;

        /// <summary>
        /// Controller is global, so it is initialized again before every login. The Authenticate
        /// result is returned so the failure tests can assert on it, and the two outputs no test
        /// here needs are discarded.
        /// </summary>
        private static enResult LogIn(string email = Anna, string password = AnnaPassword)
        {
            Controller.Initialize(null, null, enPlatform.TestApp);
            return Controller.Authenticate(email, password, out _, out _);
        }

        [Fact]
        public void Authenticate_OpensASessionAndLoadsTheUser()
        {
            Assert.Equal(enResult.Success, LogIn());

            Assert.True(Controller.HasSessionID && Controller.IsSessionActive);
            Assert.Equal("Anna Walker", Controller.User.FullName);
            Assert.True(Controller.User.HasPinCode);
        }

        [Fact]
        public void PinCode_CreateLockUnlockChangeAndLogOut()
        {
            // Uses a second user, so changing a PIN here leaves AnnaPin valid for the tests that
            // unlock with it.
            Assert.Equal(enResult.Success, LogIn("ben.taylor@example.com", "Kiwifruit-2025"));

            // The order matters: the PIN is created, then changed, and only the new one, 22222,
            // unlocks the deactivated session before it is destroyed.
            Assert.Equal(enResult.Success, Controller.CreateNewPinCode("11111"));
            Assert.True(Controller.User.HasPinCode);
            Assert.Equal(enResult.Success, Controller.ChangePinCode("11111", "22222"));
            Assert.Equal(enResult.Success, Controller.DeactivateSession());
            Assert.False(Controller.IsSessionActive);
            Assert.Equal(enResult.Success, Controller.ActivateSession("22222"));
            Assert.Equal(enResult.Success, Controller.DestroySession());
            Assert.False(Controller.HasSessionID);
        }

        [Fact]
        public void Sites_WithTypesAndConnectionStatus()
        {
            LogIn();

            // Both outputs are dictionaries, sites by site ID and types by type ID, so finding a
            // site's type name takes two lookups.
            Assert.Equal(enResult.Success, Controller.GetSites(out var sites, out var types));
            Assert.Equal("Kiwifruit Packhouse", types[sites[Packhouse].TypeID].Name);
            // In the seeded data site 4 reports disconnected and site 1 connected; the list call
            // and the single-site call are each checked on one of them.
            Assert.Equal(enResult.Success, Controller.GetSitesConnectionStatus(out var statuses));
            Assert.False(statuses[Coolstore].Status);
            Assert.Equal(enResult.Success, Controller.GetSiteConnectionStatus(Dairy, out var status));
            Assert.True(status.Status);
        }

        [Fact]
        public void WebPages_AndTheirWidgets()
        {
            LogIn();

            Assert.Equal(enResult.Success, Controller.GetWebPages(Dairy, out var pages, out var categories));
            Assert.Equal("Cameras", categories["cameras"].Name);
            // Collects the distinct widget types across every page of site 1. Each page is loaded
            // again by its category and identifier, and its name must match the list entry.
            var types = new HashSet<enWidgetType>();
            foreach (var page in pages.Values)
            {
                Assert.Equal(enResult.Success, Controller.GetWebPage(Dairy, page.Category, page.Identifier, out var loaded, out var widgets));
                Assert.Equal(page.Name, loaded.Name);
                types.UnionWith(widgets.Select(w => w.Type));
            }
            // Together the site's pages use 14 distinct widget types.
            Assert.Equal(14, types.Count);
        }

        [Fact]
        public void WebPoints_SettingsAndValues()
        {
            LogIn();

            Assert.Equal(enResult.Success, Controller.GetWebPointSettings(Dairy, out var settings));
            // The settings hold 16 distinct point types.
            Assert.Equal(16, settings.Values.Select(s => s.Type).Distinct().Count());
            // Point 103 of page overview/main is a float point, so the cast must hold before its
            // value, 3.8, is compared.
            Assert.Equal(enResult.Success, Controller.GetWebPoints(Dairy, "overview", "main", false, out var points));
            Assert.Equal(3.8, ((FloatWebPoint)points[103]).Value);
        }

        [Fact]
        public void SetWebPointValue_IsStoredAndItsResultCompleted()
        {
            LogIn();

            // The value is written as text and answered with a request ID. That ID reads the
            // write's result and then deletes it, so the result is read before it is removed.
            Assert.Equal(enResult.Success, Controller.SetWebPointValue(Dairy, 120, "8", out Guid request));
            Assert.Equal(enResult.Success, Controller.GetWebPointWriteResult(Dairy, 120, request, out var result));
            Assert.Equal(WebPointWriteResult.enWriteStatus.Completed, result.Status);
            Assert.True(result.Result);
            Assert.Equal(enResult.Success, Controller.DeleteWebPointWriteResult(Dairy, 120, request));
            // Reading the settings page back shows the write stored as the integer 8.
            Assert.Equal(enResult.Success, Controller.GetWebPoints(Dairy, "settings", "main", true, out var points));
            Assert.Equal(8, ((IntegerWebPoint)points[120]).Value);
        }

        [Fact]
        public void WebTransformedValues_SettingsAndValues()
        {
            LogIn();

            Assert.Equal(enResult.Success, Controller.GetWebTransformedValueSettings(Dairy, out var settings));
            // Value 202 arrives already as text, in the same day/month/year hour:minute pattern as
            // the Format of setting 201.
            Assert.Equal("dd/MM/yyyy HH:mm", ((AlarmLastSetTimestampWebTVSettings)settings[201]).Format);
            Assert.Equal(enResult.Success, Controller.GetWebTransformedValues(Dairy, "alarms", "main", false, out var values));
            Assert.Equal("14/03/2025 05:58", ((AlarmLastSetTimestampWebTV)values[202]).Value);
        }

        [Fact]
        public void WebQuickGraphs_SettingsAndDataForTheAskedRange()
        {
            LogIn();
            // The range runs three days, from midnight UTC on 1 March to midnight UTC on 4 March.
            DateTime start = new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc);

            Assert.Equal(enResult.Success, Controller.GetWebQuickGraphSettings(Dairy, out var graphs));
            Assert.IsType<ColumnWebQuickGraphSettings>(graphs[2]);
            // Graph 2 is asked for over that range and is answered at day resolution.
            Assert.Equal(enResult.Success, Controller.GetWebQuickGraphData(Dairy, 2, 50, start, start.AddDays(3), out var data));
            Assert.Equal(WebQuickGraphData.enResolution.Day, data.Resolution);
            // The three-day span gives four points. The first is stamped 13:00 on 1 March, which
            // is 13 hours after the UTC start.
            Assert.Equal(4, data.Data.Count);
            // The points' times are the sites' New Zealand time, with no zone.
            Assert.Equal(new DateTime(2025, 3, 1, 13, 0, 0), data.Data[0].Timestamp);
            Assert.Equal(2, data.Data[0].Values.Count);

            // A bound given as null stays unset, so the axis scales itself.
            var line = (LineWebQuickGraphSettings)WebQuickGraphSettings.FromJSON(JObject.Parse(
                "{\"id\":1,\"type\":\"line\",\"title\":\"T\",\"settings\":{\"value_axes\":[{\"minimum\":null,\"maximum\":40}]}}"));
            // The null minimum becomes a null ValueAxisMinimum rather than 0, while the maximum is
            // read from the first entry of value_axes.
            Assert.Null(line.ValueAxisMinimum);
            Assert.Equal(40, line.ValueAxisMaximum);
        }

        [Fact]
        public void ReadPoints_OneAndSeveral()
        {
            LogIn();

            // Several points are read in one call and keyed by ID. Each value keeps its own type:
            // a number for 417 and text for 424.
            Assert.Equal(enResult.Success, Controller.GetReadPoints(Packhouse, new List<int> { 417, 424 }, false, out var points));
            Assert.Equal(2, points[417].Value);
            Assert.Equal("Smith Orchards", points[424].Value);
            // A single point comes back on its own rather than in a dictionary.
            Assert.Equal(enResult.Success, Controller.GetReadPoint(Packhouse, 405, false, out var point));
            Assert.Equal(81.4, point.Value);
        }

        [Fact]
        public void Packhouse_LinesAndTheCurrentPackrunReport()
        {
            LogIn();

            Assert.Equal(enResult.Success, Controller.GetPackhousePackingLines(Packhouse, out var lines));
            Assert.Equal(enResult.Success, Controller.GetReadPoint(Packhouse, lines[1].CurrentPackrunIdPoint.Value, false, out var packrun));
            Assert.Equal(enResult.Success, Controller.GetPackhousePackrunReport(Packhouse, (string)packrun.Value, out var report));
            Assert.Equal("PR-0042", report.PackrunCode);
            Assert.Equal(PackrunReport.enPackrunState.Started, report.State);
            Assert.Equal(48210.5, report.Class1.TotalWeight);

            // A root holding only the report's envelope is read as well.
            var only = PackrunReport.FromJSON(JObject.Parse(
                "{\"packrun_report\":{\"id\":\"" + report.ID + "\",\"season_id\":1,\"line_id\":1,\"packrun_code\":\"PR-0042\",\"variety_id\":1}}"));
            // The ?. keeps a null result from FromJSON from throwing, so a null fails the Equal
            // instead.
            Assert.Equal("PR-0042", only?.PackrunCode);
        }

        [Fact]
        public void Authenticate_WrongPassword_IsAnIncorrectLogin()
        {
            // A wrong password comes back as a result value, not an exception.
            Assert.Equal(enResult.UnauthorizedIncorrectLogin, LogIn(Anna, "wrong"));
        }

        [Fact]
        public void ActivateSession_WrongPin_IsAnIncorrectPin()
        {
            LogIn();
            Controller.DeactivateSession();

            // One wrong PIN does not block the session: the correct PIN still unlocks it right
            // after.
            Assert.Equal(enResult.UnauthorizedIncorrectPinCode, Controller.ActivateSession("99999"));
            Assert.Equal(enResult.Success, Controller.ActivateSession(AnnaPin));
        }

        [Fact]
        public void SessionLockedOnTheServer_RefusesDataCalls()
        {
            LogIn();
            // Locked elsewhere (e.g. by another app of the user), so the Controller still holds it active.
            HTTP.Get(RestAPIBase.BuildUrl("authentication/session/deactivate?session_id=" + Controller.SessionID), out _);

            // The refusal comes from the server's answer, because the Controller's own flag still
            // reads active.
            Assert.Equal(enResult.UnauthorizedSessionLocked, Controller.GetSites(out _, out _));
        }

        [Fact]
        public void AfterLogOut_JobsNeedANewSession()
        {
            LogIn();
            Controller.DestroySession();

            // After DestroySession the Controller holds no session ID, so a data job returns
            // SessionNotReadyOrActive.
            Assert.Equal(enResult.SessionNotReadyOrActive, Controller.GetSites(out _, out _));
        }

        [Fact]
        public void ServerDown_IsAConnectivityError()
        {
            // The fixture's URL is saved so the finally block can restore it. Environment
            // variables are process-wide, so without this every later test in the collection would
            // point at a dead port.
            string url = Environment.GetEnvironmentVariable("LANVINOR_API_URL");
            try
            {
                // FreePort gives a port that nothing listens on, so the login cannot connect and
                // ends in ConnectivityError.
                Environment.SetEnvironmentVariable("LANVINOR_API_URL", "http://127.0.0.1:" + ApiServerFixture.FreePort());
                Assert.Equal(enResult.ConnectivityError, LogIn());
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANVINOR_API_URL", url);
            }
        }
    }
}
