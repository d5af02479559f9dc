using AndroidDevice;
using LANVINOR.Backend;
using LANVINOR.Tests;
using Xunit;

namespace LANVINOR.Mobile.Tests
{
    /// <summary>
    /// Riverside Dairy's cameras page through the phone against the API stand-in: the Ubiquiti
    /// camera's snapshots, the Dahua cameras' and the real view's URLs, in the widgets and full screen.
    /// </summary>
    [Collection(ApiServerFixture.Collection)]
    public class CamerasTests
    {
        private const string VatRoom = "url=http://rtu1.remote-units.example:8081/cgi-bin/mjpg/video.cgi?channel=1&subtype=1";
        private const string Yard = "url=http://rtu1.remote-units.example:8082/cgi-bin/mjpg/video.cgi?channel=1&subtype=1";

        private readonly ApiServerFixture m_server;

        public CamerasTests(ApiServerFixture server)
        {
            m_server = server;
        }

        private static Phone OpenCameras() => SitesTests.OpenPage(1, 9, "\"Calf Shed\"");

        [Fact]
        public void UbiquitiCamera_ShowsASnapshotOfTheWidthAsked_InTheWidgetAndFullScreen()
        {
            using (Phone phone = OpenCameras())
            {
                // The card's width (the screen's, 1080) in the camera's 1280x720 proportions.
                Assert.True(phone.WaitFor("site_widget_camera_image ImageView bitmap 1080x607"));

                // Full screen asks for the longer side of the 1080x1920 screen.
                phone.Tap("camera_layout");
                Assert.True(phone.WaitFor("imageView1 ImageView bitmap 1920x1080"));
                phone.Back();
                Assert.True(phone.WaitFor("site_widget_camera_image ImageView bitmap 1080x607"));
            }
        }

        [Fact]
        public void DahuaCamerasAndRealView_LoadTheirURLs_InTheWidgetsAndFullScreen()
        {
            using (Phone phone = OpenCameras())
            {
                // The real view's page stays loaded after its zoom script runs.
                string realView = "url=" + m_server.Url + "/api/3.0/site/1/realview/1/webview/800/600?session_id=" + Controller.SessionID;
                Assert.True(phone.WaitFor("RealViewWebView WebView " + realView));
                string screen = phone.Screen();
                Assert.Contains("RealViewWebView WebView " + VatRoom, screen);
                Assert.Contains("RealViewWebView WebView " + Yard, screen);

                (int row, string activity, string url)[] cases =
                {
                    (0, "[RealViewGeneralActivity] Shed Layout", "webview WebView " + realView),
                    (1, "[DahuaFixedCameraActivity] Vat Room", "webView WebView " + VatRoom),
                    (2, "[DahuaFixedCameraActivity] Yard", "webView WebView " + Yard),
                };
                foreach (var c in cases)
                {
                    phone.Tap("RealViewWebView", c.row);
                    Assert.True(phone.WaitFor(c.activity));
                    Assert.True(phone.WaitFor(c.url));
                    if (c.row > 0)
                    {
                        // A finger lift on a camera hides the action bar, the next shows it again.
                        Assert.Contains("toolbar Toolbar", phone.Screen());
                        phone.Tap("webView");
                        Assert.DoesNotContain("toolbar", phone.Screen());
                        phone.Tap("webView");
                        Assert.Contains("toolbar Toolbar", phone.Screen());
                    }
                    phone.Back();
                    Assert.True(phone.WaitFor("\"Calf Shed\""));
                }
            }
        }

        [Fact]
        public void RealView_ZoomsItsPageToTheCard_AndOpensOnceAfterTheCardIsBoundAgain()
        {
            using (Phone phone = OpenCameras())
            {
                // The 1080 px card shows the real view's 800 px page.
                Assert.True(phone.WaitFor("script=document.body.style.zoom = 1.35;"));

                // Back from the Ubiquiti camera, the list binds its cards again.
                phone.Tap("camera_layout");
                Assert.True(phone.WaitFor("imageView1 ImageView bitmap"));
                phone.Back();
                Assert.True(phone.WaitFor("\"Calf Shed\""));
                phone.Tap("RealViewWebView", 0);
                Assert.True(phone.WaitFor("[RealViewGeneralActivity] Shed Layout"));
                phone.Back();
                Assert.True(phone.WaitFor("\"Calf Shed\""));
            }
        }
    }
}
