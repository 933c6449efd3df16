using System.IO;
using System.Linq;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The lobby's settings window, and the developer tools of a non-production host.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Prefix of the controls inside the settings window. Screen lines are matched as this
        /// prefix plus the rest of the path, so a change in the window's hierarchy means a change
        /// here.
        /// </summary>
        const string Setting = "UISetting/content/";

        /// <summary>Opens the settings once setting/options (the links and the latest version) has come.</summary>
        static void OpenSettings(HostRunner app)
        {
            // The options reply carries the links and the latest version shown in the window. Its
            // log line is awaited for up to 10 seconds so the window never opens before the reply
            // has come.
            app.WaitUntil(() => app.Log.Contains("/setting/options:"), 10, "the options to come");
            app.WaitFor("Layout/SettingBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/SettingBtn");
            // The user name is filled in after the window opens, so waiting for it makes sure the
            // content is in place before a test reads the screen.
            app.WaitFor(Setting + "userInfo/userName \"Guest 10001\"");
        }

        [Fact]
        public void Music_sound_and_vibrate_are_kept_for_the_next_start_the_fan_page_and_rating_go_to_the_app_and_the_language_switches()
        {
            // One server serves both logins below, so both runs answer from the same data.
            using var server = LoginTests.Server();
            // Both hosts get this directory, so the second start reads back whatever the first one
            // stored.
            var dir = Directory.CreateTempSubdirectory("host-").FullName;
            using (var app = LoginTests.LogIn(server, dir: dir))
            {
                OpenSettings(app);
                var screen = app.Screen();
                // Defaults are music at 0.80 and sound on. The second run expects 0.30 and both
                // switches closed, which shows the three changes below were kept.
                Assert.Contains(Setting + "musicNode/Slider [slider 0.80]", screen);
                Assert.Contains(Setting + "soundNode/soundSwitchBtn/open", screen);
                // Run returns an empty string on success and an error text otherwise, so this
                // equality also checks that the slider was found.
                Assert.Equal("", app.Run("input " + Setting + "musicNode/Slider 0.3"));
                app.Click(Setting + "soundNode/soundSwitchBtn");
                app.Click(Setting + "vibrateNode/vibrateSwitchBtn");

                app.Click(Setting + "fbNode");
                app.Click(Setting + "evaluateNode");
                // Both links show only in the host's log, the fan page through the native
                // interface and the rating through OpenURL, so the log is where they are checked.
                Assert.Contains("[NativeInterface] open Facebook page https://www.facebook.com/cardgames.example (app link fb://page/100000000000002)", app.Log);
                Assert.Contains("[Application] OpenURL https://play.google.com/store/apps/details?id=com.example.cardgames", app.Log);

                Assert.Contains(Setting + "switchLanguageBtn/text \"Thai\"", app.Screen());
                app.Click(Setting + "switchLanguageBtn");
                // The language button swaps between two texts, so a second click returns to the
                // first.
                Assert.Contains(Setting + "switchLanguageBtn/text \"Chinese\"", app.Screen());
                app.Click(Setting + "switchLanguageBtn");
                Assert.Contains(Setting + "switchLanguageBtn/text \"Thai\"", app.Screen());
            }
            // A fresh host on the same directory stands for the next start.
            using (var app = LoginTests.LogIn(server, dir: dir))
            {
                OpenSettings(app);
                var screen = app.Screen();
                Assert.Contains(Setting + "musicNode/Slider [slider 0.30]", screen);
                Assert.Contains(Setting + "soundNode/soundSwitchBtn/close", screen);
                Assert.Contains(Setting + "vibrateNode/vibrateSwitchBtn/close", screen);
            }
        }

        [Theory]
        [InlineData("10", "Setting.alreadyTheLatestVersion", false)]
        [InlineData("11", "Setting.notTheLatestVersion", true)]
        public void Update_offers_the_store_only_when_the_version_code_is_below_the_latest(string latestVersion, string text, bool offered)
        {
            using var server = LoginTests.Server();
            var options = Path.Combine(server.DataDir, "http/setting/options.json");
            // The latest version is rewritten in the server's data before login, so the options
            // reply carries it. The host's version code is 10, so 10 means up to date and 11 means
            // an update is offered.
            File.WriteAllText(options, File.ReadAllText(options).Replace("\"latestVersion\":\"10\"", "\"latestVersion\":\"" + latestVersion + "\""));
            using var app = LoginTests.LogIn(server);
            OpenSettings(app); // version code 10
            Assert.Equal(offered, app.Screen().Contains(Setting + "updateNode/redDot"));
            app.Click(Setting + "updateNode");
            app.WaitFor("UIDialogNormal/content/dialogText \"" + text + "\"");
            app.Click("UIDialogNormal/content/btns/confirmBtn");
            // This gives a confirmed store link half a second to open. Without it, the absent log
            // line in the not-offered case would prove nothing.
            app.Wait(0.5);
            Assert.Equal(offered, app.Log.Contains("[Application] OpenURL https://play.google.com/store"));
        }

        [Theory]
        [InlineData("login_guest_btn", true)]
        [InlineData("login_google_btn", false)] // a production host
        public void A_logged_error_opens_the_error_log_which_ErrLogBtn_shows_again_off_the_production_host(string button, bool shown)
        {
            using var server = LoginTests.Server();
            // A single activity without its entity makes the activity center's tab throw a
            // NullReferenceException, which is the logged error this test needs.
            File.WriteAllText(Path.Combine(server.DataDir, "http/activity/list.json"), "{\"ret\":0,\"activities\":[{\"hasRedDot\":false}],\"placards\":[]}");
            // Per the inline data, the guest button gives a non-production host and the Google
            // button a production one. Only the former shows the error button.
            using var app = LoginTests.LogIn(server, button);
            app.WaitFor("Layout/ActCenterBtn [button]");
            Assert.Equal(shown, app.Screen().Contains("CenterNode/ErrLogBtn [button]"));
            app.Click("UILobby/content/BottomNode/Layout/ActCenterBtn"); // an activity without its entity: the tab throws
            // Prefix of the error log's text up to the escaped newline it starts with. WaitFor
            // returns the screen, so the text can be searched for the exception.
            const string Error = "UILogWin/Content/Scroll/Viewport/Content/Text \"\\n";
            if (!shown)
            {
                // On a production host the error is only logged, and no log window opens.
                app.WaitUntil(() => app.Log.Contains("NullReferenceException"), 5, "the error");
                Assert.DoesNotContain("== UILogWin ==", app.Screen());
                return;
            }
            Assert.Contains("Error：System.NullReferenceException", app.WaitFor(Error));
            app.Click("UILogWin/Content/Button");
            app.WaitUntil(() => !app.Screen().Contains("== UILogWin =="), 5, "the error log to close");
            // Once the log is closed, the lobby's error button reopens it with the same error,
            // identified here by its stack frame.
            app.Click("UILobby/content/CenterNode/ErrLogBtn");
            Assert.Contains("at Modules_Lobby.UIActivityCenter.UpdateLeftTab", app.WaitFor(Error));
        }

        [Theory]
        [InlineData(12, "DEBUGON@RALLARO", "debug log was on")]
        [InlineData(12, "INNER@RALLARO", "Switch to inner env")]
        [InlineData(12, "debugon@rallaro", "Command Error")]
        [InlineData(11, null, null)]
        public void More_than_ten_quick_taps_open_the_login_debug_console_which_runs_a_known_command(int taps, string command, string tip)
        {
            using var server = LoginTests.Server();
            // The host is not logged in, so it stays on the login screen, where the debug button
            // and console live.
            using var app = new HostRunner(server.HttpBase + "/");
            const string Console = "UILogin/login_bg/InputField";
            // Waiting for the guest button makes sure the login screen is up before the console is
            // checked absent.
            Assert.DoesNotContain(Console, app.WaitFor(LoginTests.Button("login_guest_btn") + " [button]"));
            // The inline data uses 12 taps, which open the console, and 11, which do not. The
            // lower-case command gives the error tip, so commands are matched by case.
            for (int i = 0; i < taps; i++) app.Click("UILogin/login_bg/DebugBtn");
            if (command == null)
            {
                Assert.DoesNotContain(Console, app.Screen());
                return;
            }
            Assert.Equal("", app.Run("input " + Console + " " + command));
            app.Click(Console + "/Button");
            var screen = app.WaitFor("UITopTip/Text \"" + tip + "\"");
            Assert.DoesNotContain(Console, screen);
            // A console command must not log in, so the server must have no user/login request.
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "user/login");
        }
    }
}
