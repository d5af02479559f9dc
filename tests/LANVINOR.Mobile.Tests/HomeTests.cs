using System.Linq;
using System.Text.RegularExpressions;
using AndroidDevice;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// The Home and Alarms tabs through the phone against the API stand-in: the event cards, the
    /// alerts list of a card and what acknowledging an event opens, and the alarms list.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class HomeTests
    {
        /// <summary>
        /// Waits for a card title, so each test starts only once the Home cards have loaded.
        /// </summary>
        private static Phone OpenHome()
        {
            Phone phone = LoginTests.LoggedIn();
            Assert.True(phone.WaitFor("card_title"));
            return phone;
        }

        /// <summary>
        /// Pulls the quoted text of every alert_title on screen, top to bottom, so whole lists can
        /// be compared in one assert.
        /// </summary>
        private static string[] Titles(Phone phone) =>
            Regex.Matches(phone.Screen(), "alert_title TextView \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void Home_ShowsACardPerKindWithItsCount_DoneRemovesACardAndAPullBringsItBack()
        {
            using (Phone phone = OpenHome())
            {
                string screen = phone.Screen();
                // The regex ties each card's title to the count in the same row: row 0 is Reports
                // with 4, and row 1 is Alarms with 7.
                Assert.Matches("row 0:\\s*card_layout[^\\n]*\\n\\s*card_title TextView \"Reports\"\\s*card_count TextView \"4\"", screen);
                Assert.Matches("row 1:\\s*card_layout[^\\n]*\\n\\s*card_title TextView \"Alarms\"\\s*card_count TextView \"7\"", screen);
                // The store page cannot be reached, which counts as up to date: no update card.
                Assert.DoesNotContain("update_card_text", screen);
                // No unread counter is expected either.
                Assert.DoesNotContain("home_unread_counter", screen);

                // Taps the more button inside card 0 and then the first menu entry. This removes
                // the Reports card while Alarms stays.
                phone.TapRow("cardsRecylerView", 0, "card_more");
                phone.TapRow("moreList", 0);
                Assert.True(phone.WaitFor(() => !phone.Screen().Contains("card_title TextView \"Reports\"")));
                Assert.Contains("card_title TextView \"Alarms\"", phone.Screen());

                // A pull to refresh reloads the cards, and Reports shows again.
                phone.Refresh("swiperefresh");
                Assert.True(phone.WaitFor("card_title TextView \"Reports\""));
            }
        }

        [Fact]
        public void Card_OpensItsAlerts_AnAlarmOpensItsSiteAndAReportTheReportView()
        {
            using (Phone phone = OpenHome())
            {
                // Card 1 opens seven alerts, the same number its card showed.
                phone.TapRow("cardsRecylerView", 1);
                Assert.True(phone.WaitFor("alert_title"));
                Assert.Equal(7, Regex.Matches(phone.Screen(), "alert_title").Count);
                // The second alert's site and title are matched within the same row.
                Assert.Matches("row 1:\\s*alert_card[^\\n]*\\n\\s*alert_site TextView \"Te Puke Packhouse\"\\s*alert_title TextView \"Line 1 stopped\"", phone.Screen());

                // Acknowledging, or the options' first item, opens the card's own site (2) with its pages.
                foreach (string via in new[] { "alert_acknowledge", "alert_more" })
                {
                    phone.TapRow("NotificationRecView", 1, via);
                    // The more route needs the extra tap on the first option; acknowledge opens
                    // the site directly.
                    if (via == "alert_more") phone.TapRow("optionsListView", 0);
                    Assert.True(phone.WaitFor("web_page_name TextView \"Line 1\""));
                    Assert.StartsWith("[SiteActivity] Te Puke Packhouse", phone.Screen());
                    Assert.DoesNotContain("Farm Overview", phone.Screen());
                    // Back returns to the alerts list for the next route.
                    phone.Back();
                }

                // Two cards hidden, then both undone: each comes back in its place.
                string[] alarms = Titles(phone);
                // After the first swipe hides row 1, the next alert moves up into row 1, and the
                // second swipe hides that one.
                phone.Swipe("NotificationRecView", 1);
                Assert.True(phone.WaitFor(() => !phone.Screen().Contains("Line 1 stopped")));
                phone.Swipe("NotificationRecView", 1);
                // Each UNDO restores one hidden alert, and afterwards the order must match the
                // saved titles exactly.
                phone.Dialog("UNDO");
                phone.Dialog("UNDO");
                Assert.True(phone.WaitFor("Line 1 stopped"));
                Assert.Equal(alarms, Titles(phone));
                // Back to Home to open the Reports card.
                phone.Menu("home");

                phone.TapRow("cardsRecylerView", 0);
                Assert.True(phone.WaitFor("alert_title"));
                Assert.Equal(4, Regex.Matches(phone.Screen(), "alert_title").Count);
                Assert.Contains("\"Daily packhouse summary\"", phone.Screen());
                // The last card hidden, the first one done, then undo: the hidden card comes back last.
                string[] reports = Titles(phone);
                phone.Swipe("NotificationRecView", 3);
                phone.TapRow("NotificationRecView", 0, "alert_more");
                phone.TapRow("optionsListView", 0);
                phone.Dialog("UNDO");
                // With titles a, b, c, d: d is hidden, a is done, and the undo brings d back,
                // leaving b, c, d.
                Assert.True(phone.WaitFor(() => Titles(phone).Length == 3));
                Assert.Equal(reports.Skip(1), Titles(phone));
                // Acknowledging a report opens the report view, which is recognised by its url and
                // its floating action button.
                phone.TapRow("NotificationRecView", 0, "alert_acknowledge");
                Assert.True(phone.WaitFor("url="));
                Assert.StartsWith("[ReportViewActivity]", phone.Screen());
                Assert.Contains("fab FloatingActionButton", phone.Screen());
            }
        }

        [Fact]
        public void AlarmsTab_ListsTheAlarmsOfTheDataFile_AndOpensTheAlarmsList()
        {
            using (Phone phone = OpenHome())
            {
                phone.Tap("tab_alarms");
                Assert.True(phone.WaitFor("text_site_name"));
                string screen = phone.Screen();
                // The tab lists seven entries with one text_site_name each, and one shows a
                // most-recent line joining an alarm's title and description. No entry mentions a
                // packrun.
                Assert.Equal(7, Regex.Matches(screen, "text_site_name").Count);
                Assert.Contains("\"Most Recent: Room 1 door open\\nRoom 1 door was open for 14 minutes.\"", screen);
                Assert.DoesNotContain("Packrun", screen);

                // Row 4 opens the show-more activity with all seven alerts.
                phone.TapRow("NotificationRecView", 4);
                Assert.True(phone.WaitFor("alert_title"));
                Assert.IsType<LANVINOR.Mobile.Droid.Activities.HomeShowMoreActivity>(phone.CurrentActivity);
                Assert.Equal(7, Regex.Matches(phone.Screen(), "alert_title").Count);
            }
        }
    }
}
