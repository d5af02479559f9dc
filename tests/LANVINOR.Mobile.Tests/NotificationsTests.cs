/*
 * Checks the Notifications tab and the main screen's search by reading the phone's screen dump
 * with regular expressions. Counter reads the number on the unread badge, and UnreadRows counts
 * the unread markers in the listed rows. The tests compare the two after opening one item, after
 * loading a second page, and after archiving the whole first page. One test leaves the tab while a
 * pull-to-refresh is running and then checks that the list shows again.
 */
using System.Text.RegularExpressions;
using AndroidDevice;
using LANVINOR.Mobile.Droid.Activities;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// The Notifications tab and the search action of the main screen, through the phone.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class NotificationsTests
    {
        /// <summary>
        /// Takes the digits quoted after the counter's view id; if the counter is missing,
        /// Groups[1].Value is empty and int.Parse throws, so the badge must be on screen when this
        /// is called.
        /// </summary>
        private static int Counter(Phone phone) =>
            int.Parse(Regex.Match(phone.Screen(), "notification_unread_counter TextView \"(\\d+)\"").Groups[1].Value);

        /// <summary>
        /// Only rows that show the unread marker are counted; read rows add nothing.
        /// </summary>
        private static int UnreadRows(string screen) => Regex.Matches(screen, "notification_unread View").Count;

        [Fact]
        public void Notifications_CounterShowsTheUnread_TapReadsAndOpensOne_ScrollLoadsMore()
        {
            using (Phone phone = LoginTests.LoggedIn())
            {
                phone.Tap("tab_notifications");
                // Items come in pages of 20, so seeing item 20 means the first page has loaded
                // before anything is counted.
                Assert.True(phone.WaitFor("\"Notification 20\""));
                int unread = Counter(phone);
                Assert.Equal(UnreadRows(phone.Screen()), unread);

                string[] rows = Regex.Split(phone.Screen(), "row \\d+:");
                // Splitting on each "row N:" label leaves the text before row 0 at index 0, so
                // every row sits one index higher than its number. If row 2 is the first unread
                // row, FindIndex gives 3, and - 1 taps row 2.
                int firstUnread = System.Array.FindIndex(rows, r => r.Contains("notification_unread View")) - 1;
                phone.TapRow("RecyclerView", firstUnread);
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is NotificationInformationActivity));
                // Home returns to MainActivity, where the badge should be exactly one lower for
                // the item just opened.
                phone.Menu("home");
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is MainActivity));
                Assert.Equal(unread - 1, Counter(phone));

                // Scrolling to the end loads one more page: items up to 40 show, 41 does not, and
                // the badge still equals the unread rows shown.
                phone.ScrollToEnd("RecyclerView");
                Assert.True(phone.WaitFor("\"Notification 40\""));
                Assert.DoesNotContain("\"Notification 41\"", phone.Screen());
                Assert.Equal(UnreadRows(phone.Screen()), Counter(phone));
            }
        }

        [Fact]
        public void ArchivingEveryNotification_ThenLoadingMore_CountsTheNewUnread()
        {
            using (Phone phone = LoginTests.LoggedIn())
            {
                phone.Tap("tab_notifications");
                Assert.True(phone.WaitFor("\"Notification 20\""));
                // Each swipe archives row 0 and moves the next item up into row 0, so twenty
                // swipes clear the whole first page and its header.
                for (int i = 0; i < 20; i++) phone.Swipe("RecyclerView", 0);
                Assert.DoesNotContain("notification_header", phone.Screen());

                // With the list empty, scrolling to the end still loads the next page, starting at
                // item 21, and the badge counts only its unread rows.
                phone.ScrollToEnd("RecyclerView");
                Assert.True(phone.WaitFor("\"Notification 21\""));
                Assert.Equal(UnreadRows(phone.Screen()), Counter(phone));
            }
        }

        [Fact]
        public void LeavingNotificationsWhileARefreshSleeps_KeepsTheAppRunning()
        {
            using (Phone phone = LoginTests.LoggedIn())
            {
                phone.Tap("tab_notifications");
                Assert.True(phone.WaitFor("\"Notification 20\""));
                // Starts a pull-to-refresh and switches to the Sites tab at once, then waits 3.5 s
                // before coming back. The test passes if the app is still running and the tab
                // shows its first page again.
                phone.Refresh("SwipeRefresh");
                phone.Tap("tab_sites");
                phone.Wait(3500);

                phone.Tap("tab_notifications");
                Assert.True(phone.WaitFor("\"Notification 20\""));
            }
        }

        [Fact]
        public void Search_ShowsTheStart_ThenTheResultsUnderTheirHeaders_AndCloses()
        {
            using (Phone phone = LoginTests.LoggedIn())
            {
                // An empty query shows the search start hint; the query "farm" then lists its
                // results.
                phone.Search("");
                Assert.True(phone.WaitFor("Search sites, reports and alarms"));

                phone.Search("farm", true);
                Assert.True(phone.WaitFor("\"Catastrophic Failure\""));
                // The pattern puts [^\"]* between quoted texts, so each quoted text must be the
                // next one after the previous, with no other quoted text in between. The three
                // headers must therefore come in the order Sites, Reports, Alarms, each followed
                // directly by its results in this order.
                Assert.Matches("search_header TextView \"Sites\"[^\"]*\"Sample Vineyard\"[^\"]*\"Example Orchard Ltd\"[^\"]*\"Hillside Farm\""
                    + "[^\"]*search_header TextView \"Reports\"[^\"]*\"Council Resource Consent 2\""
                    + "[^\"]*search_header TextView \"Alarms\"[^\"]*\"Low Flow Bore Alarm\"[^\"]*\"Catastrophic Failure\"", phone.Screen());

                // Back closes the search results and stays on MainActivity.
                phone.Back();
                Assert.DoesNotContain("search_header", phone.Screen());
                Assert.True(phone.CurrentActivity is MainActivity);
            }
        }
    }
}
