/*
 * Checks the Timeline tab: the first page of items, the older pages loaded by scrolling to the
 * end, the floating button, and an item's comments dialog. Headers pulls every item title from the
 * screen in order, and the tests compare these lists and counts against what the server returns.
 * The paging test points the API URL variable at a port where loads fail, to check that a failed
 * page or refresh clears its spinners. It then restores the variable before loading the next
 * pages.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidDevice;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// The Timeline tab through the phone against the API stand-in: the newest items, the older
    /// ones page by page, and an item's comments.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class TimelineTests
    {
        /// <summary>
        /// Logs in, opens the tab and waits for the newest item's title.
        /// </summary>
        private static Phone OpenTimeline() => LoginTests.OpenTab("tab_timeline", "Daily packhouse summary");

        /// <summary>
        /// Returns every textHeader's quoted text in screen order; titles can repeat, as the first
        /// page shows one title twice.
        /// </summary>
        private static string[] Headers(Phone phone) =>
            Regex.Matches(phone.Screen(), "textHeader TextView \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void Timeline_ShowsTheNewestTen_AndScrollingToTheEndLoadsTheOlderOnes()
        {
            using (Phone phone = OpenTimeline())
            {
                // The first page holds ten items, newest first.
                Assert.Equal(new[] { "Daily packhouse summary", "Morning milking complete", "Low water pressure", "Packrun PR-0042 started",
                    "No frost protection needed", "Packrun PR-0041 report ready", "Line 1 stopped", "Morning milking complete",
                    "Recovery rate 93%", "Irrigation finished" }, Headers(phone));
                Assert.Matches("\"Te Puke Packhouse - [^\"]*\"[^\"]*\"Daily packhouse summary\"", phone.Screen());
                // No floating button shows on the first page; it appears once more pages have
                // loaded and goes away when tapped.
                Assert.DoesNotContain("fab FloatingActionButton", phone.Screen());

                // A page or refresh that fails (no server) drops its loader row and spinner, so the next scroll loads it.
                string url = Environment.GetEnvironmentVariable("LANVINOR_API_URL");
                try
                {
                    Environment.SetEnvironmentVariable("LANVINOR_API_URL", "http://127.0.0.1:" + ApiServerFixture.FreePort());
                    phone.ScrollToEnd("timelineRecycler");
                    // Each failed load shows an error dialog, which Ok dismisses.
                    phone.Dialog("Ok");
                    phone.Refresh("swiperefresh");
                    phone.Dialog("Ok");
                }
                finally
                {
                    // Restored in finally, so the next loads and the later tests reach the server.
                    Environment.SetEnvironmentVariable("LANVINOR_API_URL", url);
                }
                Assert.DoesNotContain("progressBar", phone.Screen());
                Assert.DoesNotContain("(refreshing)", phone.Screen());

                // The next page starts right after the oldest item shown, even within the hour before it.
                phone.ScrollToEnd("timelineRecycler");
                // The second page brings ten more items, making 20. The third page brings four,
                // making 24, and leaves no loader row behind.
                Assert.True(phone.WaitFor(() => Headers(phone).Length == 20));
                Assert.Equal(new[] { "Wash cycle log", "Evening milking complete" }, new[] { Headers(phone)[10], Headers(phone)[19] });
                Assert.Contains("fab FloatingActionButton", phone.Screen());

                phone.ScrollToEnd("timelineRecycler");
                Assert.True(phone.WaitFor(() => Headers(phone).Length == 24));
                // Index 20 is the first item of the third page.
                Assert.Equal("Spray diary updated", Headers(phone)[20]);
                Assert.DoesNotContain("progressBar", phone.Screen());

                phone.Tap("fab");
                Assert.DoesNotContain("fab FloatingActionButton", phone.Screen());
            }
        }

        [Fact]
        public void Comments_ListsTheItemsCommentsAndAddsATypedOne_AndNoneForAnItemWithout()
        {
            using (Phone phone = OpenTimeline())
            {
                // The third argument taps that view inside the row, here the comments area of row
                // 5, which opens the comments dialog for that item.
                phone.TapRow("timelineRecycler", 5, "commentOpenDialog");
                Assert.True(phone.WaitFor("The grower had hail"));
                // Within the dialog, [^\[]* allows any text up to the next bracket, so the item's
                // title and each comment's author and text must come in this order.
                Assert.Matches("dialog: [^\\[]*\"Packrun PR-0041 report ready\"[^\\[]*\"Anna Walker\"[^\\[]*\"Class 1 is lower[^\\[]*\"Ben Taylor\"", phone.Screen());

                phone.Type("commentText", "Grower confirmed the hail");
                // Enter sends the typed comment: it appears after the existing comments under the
                // logged-in user's name, and the field is left empty.
                phone.Enter("commentText");
                Assert.Matches("\"Ben Taylor\"[^\\[]*\"Jane Sample\"[^\\[]*\"Grower confirmed the hail\"[^\\[]*commentText EditText \"\"", phone.Screen());

                phone.Tap("buttonClose");
                Assert.DoesNotContain("dialog:", phone.Screen());

                phone.TapRow("timelineRecycler", 0, "commentOpenDialog");
                // Waits until the dialog is shown and has finished loading, then searches only the
                // text after "dialog:" for the item's title, and checks the screen for any comment
                // author.
                Assert.True(phone.WaitFor(() => phone.Screen().Contains("dialog:") && !phone.Screen().Contains("loading_progress_bar")));
                string screen = phone.Screen();
                Assert.Contains("\"Daily packhouse summary\"", screen.Substring(screen.IndexOf("dialog:")));
                Assert.DoesNotContain("textCommentAuthor", screen);

                // A tap on a row outside its comments area goes to the row.
                phone.Tap("buttonClose");
                phone.TapRow("timelineRecycler", 2);
                // The snackbar names the item by its position counting from 1, so a tap on row 2
                // reports Item 3.
                Assert.True(phone.WaitFor("snackbar: Unlimited Item 3 Clicked"));
            }
        }
    }
}
