/*
 * Checks the Reports tab through the screen dump. It covers the reports grouped under their type
 * headers, filtering by search, a report's view, and the dialogs shown when the server deactivates
 * or destroys the session. Every test starts from OpenReports, which logs in, opens the tab and
 * waits for the list. The session test calls the server's session endpoints directly with
 * Controller's session id, then taps the tab so the app calls the server again.
 */
using AndroidDevice;
using LANVINOR.Backend;
using LANVINOR.Backend.API;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// The Reports tab through the phone against the API stand-in: the reports by type and their
    /// search, a report's view, and the error dialogs of a session the server locked or ended.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class ReportsTests
    {
        /// <summary>
        /// The wait text ends with a quote, so it only matches a quoted title that ends with that
        /// name.
        /// </summary>
        private static Phone OpenReports() => LoginTests.OpenTab("tab_reports", "Harbour Coolstore\"");

        [Fact]
        public void ReportsList_ShowsEachTypeWithItsReports_AndSearchFiltersIt()
        {
            using (Phone phone = OpenReports())
            {
                Assert.Matches("\"Ready to Approve\"[^\"]*\"Packrun PR-0041 Hayward - Te Puke Packhouse\"[^\"]*\"February Milk Production - Riverside Dairy\"[^\"]*"
                    + "\"Approved\"[^\"]*\"Packrun PR-0040 SunGold - Te Puke Packhouse\"[^\"]*\"Weekly Weather Summary - Hillcrest Orchard\"[^\"]*\"February Room Temperatures - Harbour Coolstore\"", phone.Screen());

                // The upper-case query still finds the title with the word in mixed case, and the
                // type with no match loses its header.
                phone.Search("WEATHER");
                Assert.True(phone.WaitFor(() => !phone.Screen().Contains("Packrun")));
                Assert.Matches("\"Approved\"[^\"]*\"Weekly Weather Summary - Hillcrest Orchard\"", phone.Screen());
                Assert.DoesNotContain("Ready to Approve", phone.Screen());

                // A query that matches nothing removes every type header as well.
                phone.Search("no such report");
                Assert.True(phone.WaitFor(() => !phone.Screen().Contains("Weekly Weather")));
                Assert.DoesNotContain("report_type_header", phone.Screen());

                phone.Search("milk", true);
                Assert.True(phone.WaitFor("\"February Milk Production - Riverside Dairy\""));
                Assert.DoesNotContain("Approved\"", phone.Screen());
            }
        }

        [Fact]
        public void Report_OpensWithItsUrlAndTheButtonItsTypeGives()
        {
            using (Phone phone = OpenReports())
            {
                // Row 0 is the first type header, so row 1 is the first report. Row 4 is the first
                // report under the second type, after that type's header in row 3.
                phone.TapRow("autofitRecyclerView", 1);
                Assert.True(phone.WaitFor("url="));
                Assert.StartsWith("[ReportViewActivity] Packrun PR-0041 Hayward - Te Puke Packhouse", phone.Screen());
                // The report's address appears percent-encoded as the url parameter of the view.
                Assert.Contains("url=https%3A%2F%2Freports.service.example%2Fte-puke-packhouse%2Fpackrun-pr-0041.pdf", phone.Screen());
                // The report that is ready to approve shows a floating button, which asks for
                // confirmation; No closes the dialog.
                phone.Tap("fab");
                Assert.Contains("dialog: Confirmation | Are you sure wish to Approve this Report?", phone.Screen());
                phone.Dialog("No");
                phone.Back();

                phone.TapRow("autofitRecyclerView", 4);
                Assert.True(phone.WaitFor("packrun-pr-0040.pdf"));
                // The approved report's view shows no such button.
                Assert.DoesNotContain("fab", phone.Screen());
                phone.Back();
                Assert.True(phone.WaitFor("Harbour Coolstore\""));
            }
        }

        [Fact]
        public void SessionLockedOrEndedOnTheServer_ShowsTheErrorDialog()
        {
            using (Phone phone = OpenReports())
            {
                // Deactivating the session makes the app's next call show the timed-out dialog,
                // which asks to unlock. Destroying the session then makes the next call show the
                // login-expired dialog.
                HTTP.Get(RestAPIBase.BuildUrl("authentication/session/deactivate?session_id=" + Controller.SessionID), out enResult result);
                Assert.Equal(enResult.Success, result);
                phone.Tap("tab_reports");
                Assert.True(phone.WaitFor("For security reasons your session has been timed out. Please unlock the application again."));

                HTTP.Get(RestAPIBase.BuildUrl("authentication/session/destroy?session_id=" + Controller.SessionID), out result);
                phone.Tap("tab_reports");
                Assert.True(phone.WaitFor("Your Login has expired. You will now be taken back to the Login screen."));
            }
        }
    }
}
