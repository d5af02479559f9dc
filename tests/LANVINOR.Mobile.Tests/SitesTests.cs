/*
 * Checks the Sites tab and a site's pages through the screen dump; OpenPage is also used by the
 * quick graph tests to reach a given page. Some tests change a value on the server through
 * Controller.SetWebPointValue and wait for the page to show it, then set the value back so later
 * tests see the first one. Another test captures console output to check that screens hidden by
 * About right after opening log no connection status update while covered.
 */
using System;
using System.IO;
using AndroidDevice;
using LANVINOR.Backend;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// The Sites tab through the phone against the API stand-in: the sites list and its search,
    /// a site's pages, and a page's widgets with the server's values.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class SitesTests
    {
        /// <summary>
        /// Logs in, opens the Sites tab and waits for a site name in the list.
        /// </summary>
        private static Phone OpenSites() => LoginTests.OpenTab("tab_sites", "Te Puke Packhouse");

        /// <summary>The sites list, then the site in the given row and the page in the given row of its pages.</summary>
        internal static Phone OpenPage(int siteRow, int pageRow, string shown)
        {
            Phone phone = OpenSites();
            // Waiting for web_page_name makes sure the site's page list has loaded before a page
            // row is tapped.
            phone.TapRow("rvSitesMain", siteRow);
            Assert.True(phone.WaitFor("web_page_name"));
            phone.TapRow("RecyclerView", pageRow);
            Assert.True(phone.WaitFor(shown));
            return phone;
        }

        [Fact]
        public void SitesList_ShowsEachSiteUnderItsTypeAndSearchFiltersIt()
        {
            using (Phone phone = OpenSites())
            {
                string screen = phone.Screen();
                // Each type header must be followed by its site and that site's status as the next
                // quoted texts.
                Assert.Matches("\"Dairy Farm\"[^\"]*\"Riverside Dairy\"[^\"]*\"Online\"", screen);
                Assert.Matches("\"Kiwifruit Coolstore\"[^\"]*\"Harbour Coolstore\"[^\"]*\"Offline\"", screen);
                Assert.Contains("\"Hillcrest Orchard\"", screen);

                // A partial lower-case query keeps the matching site and drops the other sites
                // along with their type headers.
                phone.Search("dair");
                Assert.True(phone.WaitFor(() => !phone.Screen().Contains("Te Puke Packhouse")));
                screen = phone.Screen();
                Assert.Contains("\"Riverside Dairy\"", screen);
                Assert.DoesNotContain("Kiwifruit", screen);

                phone.Search("no such site");
                Assert.True(phone.WaitFor(() => !phone.Screen().Contains("Riverside Dairy")));
                Assert.DoesNotContain("site_type_header", phone.Screen());

                phone.Search("harbour", true);
                Assert.True(phone.WaitFor("\"Harbour Coolstore\""));
                Assert.DoesNotContain("Riverside Dairy", phone.Screen());
            }
        }

        [Fact]
        public void Site_ShowsItsPagesByCategory_AndTheOfflineSiteItsDialog()
        {
            using (Phone phone = OpenSites())
            {
                // Row 1 is a site whose pages come under category headers. Row 5 is the offline
                // site, whose menu action opens the Site Offline dialog.
                phone.TapRow("rvSitesMain", 1);
                Assert.True(phone.WaitFor("Farm Overview"));
                Assert.Matches("\"Overview\"[^\"]*\"Farm Overview\"[^\"]*\"Graphs\"[^\"]*\"Alarms\"", phone.Screen());
                Assert.DoesNotContain("siteOfflineAction", phone.Screen());
                phone.Back();

                phone.TapRow("rvSitesMain", 5);
                Assert.True(phone.WaitFor("menu: siteOfflineAction"));
                phone.Menu("siteOfflineAction");
                Assert.Contains("Site Offline", phone.Screen());
            }
        }

        [Fact]
        public void ScreensCoveredAsTheyOpen_NeitherCrashNorCheckTheStatusUntilShownAgain()
        {
            // Console output is redirected into log so the test can check it, and the finally
            // block restores the original writer even when an assert fails.
            TextWriter output = Console.Out;
            StringWriter log = new StringWriter();
            using (Phone phone = LoginTests.LoggedIn())
            {
                // Opens a screen and at once covers it with About, then waits past a status check's time.
                void OpenCovered(Action open)
                {
                    // With no settle wait, opening the screen and starting About happen in the
                    // same UI call, so About covers the new screen before it settles. The timeout
                    // then goes back to 15 s for the waits that follow.
                    phone.SettleTimeoutMs = 0;
                    phone.Ui(() => { open(); phone.CurrentActivity.StartActivity(typeof(AboutActivity)); return true; });
                    phone.SettleTimeoutMs = 15000;
                    phone.Settle();
                    phone.Wait(5500);
                    Assert.DoesNotContain("Updating Site Connection Status", log.ToString());
                    // Back closes About and shows the covered screen again.
                    phone.Back();
                }

                Console.SetOut(log);
                try
                {
                    OpenCovered(() => phone.Tap("tab_sites"));
                    // Once shown again, the screen loads its content as usual.
                    Assert.True(phone.WaitFor("\"Harbour Coolstore\""));
                    OpenCovered(() => phone.TapRow("rvSitesMain", 5));
                    Assert.True(phone.WaitFor("menu: siteOfflineAction"));
                }
                finally
                {
                    Console.SetOut(output);
                }
            }
        }

        [Fact]
        public void Page_ShowsTheServersValues_AndAChangedValueAfterARefresh()
        {
            using (Phone phone = OpenPage(1, 1, "\"8450L\""))
            {
                Assert.Contains("\"J. Smith\"", phone.Screen());

                // Sets a value on the server that this page shows and waits up to 10 s for the
                // page's own update to show it. The next call sets the first value back for later
                // tests.
                Assert.Equal(enResult.Success, Controller.SetWebPointValue(1, 116, "K. Lee", out Guid request));
                Assert.True(phone.WaitFor("\"K. Lee\"", 10000));
                Controller.SetWebPointValue(1, 116, "J. Smith", out request);

                phone.Back();
                // Back returns to the site's page list, which is titled with the site's name.
                Assert.True(phone.WaitFor(() => phone.CurrentActivity.Title == "Riverside Dairy"));
            }
        }

        [Fact]
        public void NestedList_ADragTheOuterListTakesOver_LetsThePageUpdateAgain()
        {
            using (Phone phone = OpenPage(1, 7, "\"Wash Steps\""))
            {
                // hours is incremented before each set, so each list waits for a new value: 13h,
                // then 14h, then 15h.
                int hours = 12;
                foreach (string list in new[] { "recyclerView", "ValueRecyclerView", "multivalueRecyclerView" })
                {
                    // Drags each nested list in turn and checks that the page still shows the next
                    // change from the server.
                    phone.Drag(list);
                    Assert.Equal(enResult.Success, Controller.SetWebPointValue(1, 120, (++hours).ToString(), out Guid request));
                    Assert.True(phone.WaitFor("\"" + hours + "h\"", 10000), list);
                }
                // Restores the starting value of 12.
                Controller.SetWebPointValue(1, 120, "12", out _);
            }
        }
    }
}
