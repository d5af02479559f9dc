using System;
using AndroidDevice;
using LANVINOR.Backend;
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
        public void NumberDialog_WritesTheTypedValue_AndRefusesAnEmptyOne()
        {
            using (Phone phone = SitesTests.OpenPage(1, 6, "\"4°C\""))
            {
                phone.Tap("valueSingle");
                phone.Type("WriteValue", "");
                phone.Dialog("SAVE");
                Assert.Contains("The input must be a number.", phone.Screen());
                phone.Dialog("OK");
                Assert.Equal(enResult.Success, Controller.SetWebPointValue(1, 119, "4.5", out Guid request));
                Assert.True(phone.WaitFor("valueSingle TextView \"4.5°C\"", 10000));

                phone.Tap("valueSingle");
                phone.Type("WriteValue", "5.5");
                phone.Dialog("SAVE");
                Assert.True(phone.WaitFor("valueSingle TextView \"5.5°C\""));
            }
        }

        [Fact]
        public void ButtonChoiceTimeAndDate_AreWrittenAndShown()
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
                Assert.Contains("05:30", phone.Screen());
                phone.Pick("06:45");
                phone.Dialog("OK");
                Assert.True(phone.WaitFor("web_point_value TextView \"06:45\""));

                phone.Tap("web_point_value", 3);
                phone.Pick("2025-04-01");
                phone.Dialog("OK");
                Assert.True(phone.WaitFor("web_point_value TextView \"01/04/2025\""));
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
                Assert.Contains("\"0.5°C\"", phone.Screen());
            }
        }

        [Fact]
        public void ValuesPastATablesHeadings_OpenTheirWriteUnderTheRowsName()
        {
            using (Phone phone = SitesTests.OpenPage(1, 7, "\"Wash Steps\""))
            {
                phone.Tap("value1Tv");
                Assert.Contains("WriteTitle TextView \"Rate - Rinse\"", phone.Screen());
                phone.Dialog("CANCEL");
                phone.Tap("value2Tv");
                Assert.Contains("WriteTitle TextView \"Rinse\"", phone.Screen());
                phone.Dialog("CANCEL");
                phone.TapRow("multivalueRecyclerView", 2, "value");
                Assert.Contains("WriteTitle TextView \"Main wash\"", phone.Screen());
            }
        }
    }
}
