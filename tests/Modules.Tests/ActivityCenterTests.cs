using System.IO;
using System.Linq;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The activity centre and its notices after a guest login, against the server stand-in's default data.</summary>
    public class ActivityCenterTests
    {
        /// <summary>
        /// Prefix of the tab list. Tabs are addressed as ActTab(Clone)#n. In these assertions the
        /// first tab shows its label as OnText and the second as OffText.
        /// </summary>
        const string Tabs = "UIActivityCenter/Content/LeftTabGroup/Viewport/Content/";

        [Fact]
        public void The_activities_are_tabs_by_local_name_a_first_open_is_reported_and_the_action_button_jumps()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("Layout/ActCenterBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/ActCenterBtn");
            var screen = app.WaitFor(Tabs + "ActTab(Clone)#0/OnText \"Daily sign-in\"");
            Assert.Contains(Tabs + "ActTab(Clone)#1/OffText \"Weekly ranking\"", screen);
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "cdn/activity/signin.png"), 5, "the picture from the CDN");
            var click = server.HttpRequests.Single(r => r.Path == "activity/click").Form;
            Assert.Equal(("11", "0", "3"), (click["id"], click["type"], click["periodId"]));

            // Each toggle command is expected to print nothing. Switching tab #1 on loads its own
            // picture.
            Assert.Equal("", app.Run("toggle " + Tabs + "ActTab(Clone)#0"));
            Assert.Equal("", app.Run("toggle " + Tabs + "ActTab(Clone)#1"));
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "cdn/activity/rank.png"), 5, "the second picture");
            Assert.Single(server.HttpRequests, r => r.Path == "activity/click"); // the second had no red dot: seen before

            // The content button jumps: UIRankList appears and the activity centre is no longer on
            // screen.
            app.Click("UIActivityCenter/Content/Button");
            screen = app.WaitFor("== UIRankList ==");
            Assert.DoesNotContain("== UIActivityCenter ==", screen);
        }

        [Fact]
        public void A_notice_is_named_by_its_name_reported_once_and_its_button_does_nothing()
        {
            using var server = LoginTests.Server();
            ServerData.NoPopups(server.DataDir);
            using var app = LoginTests.LogIn(server);
            app.WaitFor("Layout/ActCenterBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/ActCenterBtn");
            app.WaitFor(Tabs + "ActTab(Clone)#1/OffText");
            // The toggles below are only used after the activity's click report has been answered.
            app.WaitUntil(() => app.Log.Contains("/activity/click:"), 5, "the activity's report to be answered"); // one request of a path at a time
            // Switching from the activity toggle to the notice toggle refills the tab list with
            // notices. The single notice tab carries no #n index.
            Assert.Equal("", app.Run("toggle UIActivityCenter/TopGroup/ActToggle"));
            Assert.Equal("", app.Run("toggle UIActivityCenter/TopGroup/NoticeToggle"));
            app.WaitFor(Tabs + "ActTab(Clone)/OnText \"Server maintenance\"");
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "activity/click" && r.Form["type"] == "1"), 5, "the notice's first open");
            // The latest click report, the notice's, carries id 21.
            Assert.Equal("21", server.HttpRequests.Last(r => r.Path == "activity/click").Form["id"]);

            app.Click("UIActivityCenter/Content/Button");
            // Waits a second and then reads the screen once, because any jump would have replaced
            // the centre or opened the welfare centre by then.
            app.Wait(1);
            var screen = app.Screen();
            Assert.Contains("== UIActivityCenter ==", screen);
            Assert.DoesNotContain("== UIWelfareCenter ==", screen);
        }

        [Fact]
        public void The_activity_centre_opens_by_itself_when_the_login_lists_it_among_the_pop_ups()
        {
            using var server = LoginTests.Server();
            var login = Path.Combine(server.DataDir, "http/user/login.json");
            // Rewrites popupSort in this server's own copy of login.json from [0,5] to [1] before
            // login. The test then passes only if the first tab appears without any click.
            File.WriteAllText(login, File.ReadAllText(login).Replace("\"popupSort\":\"[0,5]\"", "\"popupSort\":\"[1]\""));
            using var app = LoginTests.LogIn(server);
            app.WaitFor(Tabs + "ActTab(Clone)#0/OnText \"Daily sign-in\"");
        }
    }
}
