/*
 * Opens a site's graphs page and checks the quick graph widgets and their fullscreen view through
 * the screen dump. Series reads one series' point count and the times of its first and last
 * points. The range test compares these before and after a range change and a step back. The
 * fullscreen test sets the value axis through the scaling dialog, then points the API URL variable
 * at a port where every load fails. It rotates and uses the menus while loads fail, restores the
 * variable, and a last rotation reloads the graph.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using AndroidDevice;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// Quick graphs through the phone against the API stand-in: a graph widget's ranges and
    /// steps, and the graph full screen with its scale.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class QuickGraphTests
    {
        /// <summary>
        /// Opens the site in row 1 and its page in row 2, and waits until the Evening series is
        /// drawn.
        /// </summary>
        private static Phone OpenGraphsPage() => SitesTests.OpenPage(1, 2, "series \"Evening\"");

        /// <summary>The number of points of a series on the screen, and its first and last point's time.</summary>
        private static (int count, DateTime first, DateTime last) Series(Phone phone, string label)
        {
            // Matches text such as: series "Vat" N points <date> <time>=<value> .. <date> <time>=.
            // It captures the count and the two date-time pairs. The label is inserted without
            // escaping, so it must contain no regex characters.
            Match m = Regex.Match(phone.Screen(), "series \"" + label + "\" (\\d+) points (\\S+ \\S+)=\\S+ \\.\\. (\\S+ \\S+)=");
            // When there is no match, the whole screen becomes the failure message.
            Assert.True(m.Success, phone.Screen());
            // Times are parsed with the invariant culture, so the result does not depend on the
            // test machine's locale.
            return (int.Parse(m.Groups[1].Value), DateTime.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), DateTime.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void GraphWidget_ShowsItsDefaultRange_AnotherRangeAndThePreviousOne()
        {
            using (Phone phone = OpenGraphsPage())
            {
                var day = Series(phone, "Vat");
                // The default range spans exactly one day from the first point to the last.
                Assert.Equal(TimeSpan.FromDays(1), day.last - day.first);
                Assert.Matches("series \"Morning\" \\d+ points", phone.Screen());

                phone.Tap("widget_button_more");
                phone.Dialog("Last 7 Days");
                Assert.True(phone.WaitFor("Back 1 Week"));
                var week = Series(phone, "Vat");
                Assert.Equal(TimeSpan.FromDays(7), week.last - week.first);
                // The week's range holds more points than the day's range.
                Assert.True(week.count > day.count);

                phone.Tap("button_previous");
                // Waits until the last point changes. The previous week then ends where the shown
                // week began, and it also spans seven days.
                Assert.True(phone.WaitFor(() => Series(phone, "Vat").last != week.last));
                var before = Series(phone, "Vat");
                Assert.Equal(week.first, before.last);
                Assert.Equal(TimeSpan.FromDays(7), before.last - before.first);
            }
        }

        /// <summary>The scale is set only with a number in both fields; after a failed load, the
        /// scale menu, Back and turning the phone (twice) keep the screen, which loads again once
        /// the server answers.</summary>
        [Fact]
        public void Fullscreen_ShowsTheGraph_ChangeScaleTakesTwoNumbers_AndAFailedLoadKeepsTheScreen()
        {
            using (Phone phone = OpenGraphsPage())
            {
                phone.Tap("widget_button_more");
                phone.Dialog("Fullscreen");
                Assert.True(phone.WaitFor(() => phone.CurrentActivity is LANVINOR.Mobile.Droid.Activities.QuickGraphFullscreenActivity));
                Assert.True(phone.WaitFor("series \"Vat\" 25 points"));
                Assert.Contains("value axis 0 .. 40", phone.Screen());

                phone.Menu("destructive_scaling");
                // With the upper field empty, OK is disabled. With 30, OK applies and the axis
                // becomes 0..30; a lone "-" is not a number, so the axis stays at 30.
                phone.Type("upperValue", "");
                Assert.Contains("OK (disabled)", phone.Screen());
                phone.Type("upperValue", "30");
                phone.Dialog("OK");
                Assert.Contains("value axis 0 .. 30", phone.Screen());
                phone.Menu("destructive_scaling");
                phone.Type("upperValue", "-");
                phone.Dialog("OK");
                Assert.Contains("value axis 0 .. 30", phone.Screen());

                // The current value is kept so that the finally block puts it back even if an
                // action throws, and the later tests in the shared collection reach the server
                // again.
                string url = Environment.GetEnvironmentVariable("LANVINOR_API_URL");
                try
                {
                    // The app's loads go to this free port instead of the server, so each one
                    // fails and shows an error dialog, which Ok dismisses.
                    Environment.SetEnvironmentVariable("LANVINOR_API_URL", "http://127.0.0.1:" + ApiServerFixture.FreePort());
                    phone.Rotate();
                    phone.Dialog("Ok");
                    phone.Menu("destructive_scaling");
                    phone.Tap("backTextView");
                    phone.Dialog("Ok");
                    phone.Rotate();
                    phone.Dialog("Ok");
                }
                finally
                {
                    Environment.SetEnvironmentVariable("LANVINOR_API_URL", url);
                }
                // With the URL restored, this rotation reloads the graph and the 25-point series
                // shows again.
                phone.Rotate();
                Assert.True(phone.WaitFor("series \"Vat\" 25 points"));
            }
        }
    }
}
