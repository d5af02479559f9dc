/*
 * Phone UI tests that write web-point values through dialogs on pages opened with
 * SitesTests.OpenPage, in the shared API server fixture collection. Each test drives the phone
 * with taps, typing and dialog buttons, then confirms the outcome either on the screen or by
 * reading the point back through Controller. Some steps change values on the server side with
 * Controller.SetWebPointValue, to show that the open page keeps picking up new values. The tests
 * also cover failures: rejected input, out-of-range numbers, an offline site and a session that
 * ends mid-write.
 */
using System;
using System.Threading.Tasks;
using AndroidDevice;
using LANVINOR.Backend;
using LANVINOR.Backend.API;
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// Changing a widget's value through the phone against the API stand-in: each write goes to
    /// the server, and its result shows on the widget.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class WritesTests
    {
        [Fact]
        public void NumberDialog_WritesTheTypedValue_AndRefusesAnEmptyOrOutOfRangeOne()
        {
            using (Phone phone = SitesTests.OpenPage(1, 6, "\"4°C\""))
            {
                phone.Tap("valueSingle");
                // An empty entry is the first rejected case; the validation message must appear
                // before anything is sent.
                phone.Type("WriteValue", "");
                phone.Dialog("SAVE");
                Assert.Contains("The input must be a number.", phone.Screen());
                phone.Dialog("OK");
                // Once the message is dismissed, a server-side write of 4.5 still has to reach the
                // page, so the rejected input did not stop updates.
                Assert.Equal(enResult.Success, Controller.SetWebPointValue(1, 119, "4.5", out Guid request));
                // The explicit 10000 passed to WaitFor gives the server-side change longer to
                // arrive than the phone-driven writes below, which use WaitFor's default.
                Assert.True(phone.WaitFor("valueSingle TextView \"4.5°C\"", 10000));

                phone.Tap("valueSingle");
                phone.Type("WriteValue", "5.5");
                phone.Dialog("SAVE");
                Assert.True(phone.WaitFor("valueSingle TextView \"5.5°C\""));

                // A number the controller refuses shows its message, and the value stays.
                phone.Tap("valueSingle", 1);
                // 99999999999 passes the number check on the phone, so the refusal comes from the
                // controller as a write result error.
                phone.Type("WriteValue", "99999999999");
                phone.Dialog("SAVE");
                Assert.True(phone.WaitFor("Write Result Error | The value is out of range for this point."));
                Assert.Contains("valueSingle TextView \"12h\"", phone.Screen());
            }
        }

        [Fact]
        public void ButtonChoiceTimeDateAndTimer_AreWrittenAndShown()
        {
            using (Phone phone = SitesTests.OpenPage(1, 6, "\"Siren off\""))
            {
                phone.Tap("web_point_button", 1);
                Assert.True(phone.WaitFor("web_point_button Button \"Siren on\""));

                phone.Tap("web_point_value", 1);
                phone.Dialog("Rinsing");
                phone.Dialog("SAVE");
                Assert.True(phone.WaitFor("web_point_value TextView \"Rinsing\""));

                phone.Tap("web_point_value", 2);
                // The time picker must open on the stored 05:30 before a new time is picked.
                Assert.Contains("05:30", phone.Screen());
                phone.Pick("06:45");
                phone.Dialog("OK");
                Assert.True(phone.WaitFor("web_point_value TextView \"06:45\""));

                // The stored day 31 of April opens the picker on the month's last day.
                phone.Tap("web_point_value", 3);
                Assert.Contains("DatePicker 2025-04-30", phone.Screen());
                phone.Pick("2025-04-01");
                phone.Dialog("OK");
                Assert.True(phone.WaitFor("web_point_value TextView \"01/04/2025\""));

                // The timer's 5 ms are written back as 5 ms.
                phone.Tap("value1Tv");
                Assert.Contains("MillisecondsWheel EditText \"05\"", phone.Screen());
                phone.Dialog("SAVE");
                // Waiting until "Setting Value" is gone lets the write finish before the point is
                // read back from the server.
                Assert.True(phone.WaitFor(() => !phone.Screen().Contains("Setting Value")));
                Assert.Equal(enResult.Success, Controller.GetWebPoints(1, "settings", "main", true, out var points));
                // Points are read back from the server, and entry 110 is cast to
                // IntegerTimerWebPoint to check that 5 ms survived the round trip.
                Assert.Equal(5, ((IntegerTimerWebPoint)points[110]).Milliseconds);
            }
        }

        [Fact]
        public void DialogsClosedWithBack_LeaveThePageUpdating()
        {
            using (Phone phone = SitesTests.OpenPage(1, 7, "\"Yard gate\""))
            {
                phone.Tap("web_point_value");
                // This widget opens only a "Coming Soon!" notice, and Back closes it.
                Assert.Contains("Coming Soon!", phone.Screen());
                phone.Back();
                Assert.Equal(enResult.Success, Controller.SetWebPointValue(1, 120, "13", out Guid request));
                // The server-side write to point 120 must show as "13h", proving the page kept
                // updating after Back.
                Assert.True(phone.WaitFor("SingleValue TextView \"13h\"", 10000));

                phone.Tap("SingleValue", 1);
                phone.Type("WriteValue", "abc");
                phone.Dialog("SAVE");
                Assert.Contains("The input must be a number.", phone.Screen());
                // Back closes the rejected-input message instead of OK, and the later write to
                // point 120 must still appear as "12h".
                phone.Back();
                Assert.Equal(enResult.Success, Controller.SetWebPointValue(1, 120, "12", out request));
                Assert.True(phone.WaitFor("SingleValue TextView \"12h\"", 10000));
            }
        }

        [Fact]
        public void WriteToTheOfflineSite_StaysPendingAndEndsInItsErrorDialog()
        {
            using (Phone phone = SitesTests.OpenPage(5, 1, "\"0.5°C\""))
            {
                phone.Tap("web_point_value");
                phone.Type("WriteValue", "2");
                phone.Dialog("SAVE");
                Assert.True(phone.WaitFor("Write Result Error", 15000));
                // After the failed write the widget still shows its old value.
                Assert.Contains("\"0.5°C\"", phone.Screen());

                // A poll that fails while the write is pending (the session ends a second in)
                // also ends in the error dialog.
                phone.Dialog("Close");
                phone.Tap("web_point_value");
                phone.Type("WriteValue", "3");
                // The session is read into a local before the delayed task is scheduled, so the
                // task destroys this session after 1000 ms while the write is pending.
                string session = Controller.SessionID;
                Task.Delay(1000).ContinueWith(t => HTTP.Get(RestAPIBase.BuildUrl("authentication/session/destroy?session_id=" + session), out enResult ended));
                phone.Dialog("SAVE");
                Assert.True(phone.WaitFor("Write Result Error", 15000));
            }
        }

        [Fact]
        public void ValuesPastATablesHeadings_OpenTheirWriteUnderTheRowsName()
        {
            using (Phone phone = SitesTests.OpenPage(1, 7, "\"Wash Steps\""))
            {
                phone.Tap("value1Tv");
                // The first value's write title joins the column heading and the row name, as
                // "Rate - Rinse".
                Assert.Contains("WriteTitle TextView \"Rate - Rinse\"", phone.Screen());
                phone.Dialog("CANCEL");
                phone.Tap("value2Tv");
                // The second value's write title is only the row name.
                Assert.Contains("WriteTitle TextView \"Rinse\"", phone.Screen());
                phone.Dialog("CANCEL");
                phone.TapRow("multivalueRecyclerView", 2, "value");
                Assert.Contains("WriteTitle TextView \"Main wash\"", phone.Screen());
            }
        }
    }
}
