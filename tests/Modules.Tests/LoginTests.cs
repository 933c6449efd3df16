/*
 * Holds the helpers other test classes use to reach a logged-in app (Server, Button, LogIn) as
 * well as the login tests. Server copies the default data and may replace the user/login reply.
 * LogIn starts a HostRunner on that server's HTTP base with settings fitted to the chosen button,
 * waits for the button and taps it. Tests then check the screen, the recorded user/login forms and
 * the proxy packets; some reuse one app directory so a later HostRunner sees the login state saved
 * by an earlier one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The login jobs, from the start of the app to the lobby, against the server stand-in.</summary>
    public class LoginTests
    {
        /// <summary>
        /// This is the path prefix of every login button except the apple one, which lives under
        /// LoginButtonPanelApple.
        /// </summary>
        public const string Buttons = "UILogin/login_bg/LoginButtonPanel/";
        public const string Lobby = "== UILobby ==";

        /// <summary>A server on a copy of the default data, with user/login answering the given reply if any.</summary>
        public static StandInServer Server(string login = null)
        {
            // Each server gets its own copy, so tests can rewrite data files without touching the
            // default data or each other.
            var data = ServerData.Copy();
            // A null login keeps the default user/login reply.
            if (login != null) File.WriteAllText(Path.Combine(data, "http/user/login.json"), login);
            return StandInServer.Start(data);
        }

        /// <summary>The button's path; the Google button shows only on a production host, the Apple one only on iPhone.</summary>
        public static string Button(string name) => (name.Contains("apple") ? "UILogin/login_bg/LoginButtonPanelApple/" : Buttons) + name;

        /// <summary>
        /// Starts the app for the given button and taps it. productionHost is set only for a google
        /// button and platform IPhonePlayer only for an apple one, so that button is on screen; the
        /// caller's settings run afterwards and can override these. dir is passed on to HostRunner,
        /// and tests reuse one to carry saved state into a later start.
        /// </summary>
        public static HostRunner LogIn(StandInServer server, string button = "login_guest_btn", Action<JsonObject> settings = null, string dir = null)
        {
            var app = new HostRunner(server.HttpBase + "/", s =>
            {
                s["productionHost"] = button.Contains("google");
                if (button.Contains("apple")) s["platform"] = "IPhonePlayer";
                settings?.Invoke(s);
            }, dir);
            app.WaitFor(Button(button) + " [button]");
            app.Wait(0.5); // no one taps in the window's first frame, while the login steps still start (a tap then runs them twice)
            app.Click(Button(button));
            return app;
        }

        [Fact]
        public void A_guest_reaches_the_lobby_with_the_balances_of_the_reply_through_the_proxy_and_the_login_window_closes()
        {
            using var server = Server();
            using var app = LogIn(server);
            // The lobby can show before the login window has gone, so the screen is read once
            // UILogin has left, and the balances are checked in it.
            var screen = app.WaitUntil(() => !app.Screen().Contains("== UILogin =="), 30, "the login window to close");
            Assert.Contains("TopLeftBtns/ChipNode/Text \"500K\"", screen);
            Assert.Contains("TopLeftBtns/GemNode/Text \"20\"", screen);
            Assert.Contains("TopLeftBtns/LuckyCardNode/Text \"3\"", screen);
            // The guest button sends loginType 0.
            Assert.Equal("0", server.HttpRequests.Single(r => r.Path == "user/login").Form["loginType"]);
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login on the proxy");
        }

        [Theory]
        [InlineData("login_fb_btn", "1", "stand-in-facebook-token")]
        [InlineData("login_line_btn", "2", "stand-in-line-token")]
        [InlineData("login_google_btn", "3", "stand-in-google-token")]
        [InlineData("login_apple_btn", "4", "stand-in-apple-token")]
        public void A_platform_button_signs_in_with_its_token_and_reaches_the_lobby(string button, string loginType, string token)
        {
            using var server = Server();
            using var app = LogIn(server, button);
            app.WaitFor(Lobby);
            var form = server.HttpRequests.Single(r => r.Path == "user/login").Form;
            Assert.Equal(loginType, form["loginType"]);
            // Each platform button sends its own loginType, 1 to 4, and the token of its sign-in.
            Assert.Equal(token, form["accessToken"]);
        }

        [Fact]
        public void The_next_start_logs_in_again_with_the_saved_login_type()
        {
            using var server = Server();
            // One directory serves both runs, so the second start finds the login type the first
            // saved.
            var dir = Directory.CreateTempSubdirectory("host-").FullName;
            using (var app = LogIn(server, "login_line_btn", dir: dir))
                app.WaitFor(Lobby);
            // No settings and no tap: reaching the lobby means the saved login ran by itself.
            using (var app = new HostRunner(server.HttpBase + "/", null, dir))
                app.WaitFor(Lobby);
            var logins = server.HttpRequests.Where(r => r.Path == "user/login").ToList();
            Assert.Equal(2, logins.Count);
            // Both logins, tapped and automatic, carry type 2 from login_line_btn.
            Assert.Equal(new[] { "2", "2" }, logins.Select(r => r.Form["loginType"]));
        }

        [Theory]
        [InlineData("{\"ret\":10024,\"info\":{\"uid\":10077,\"lineId\":\"@help\"}}", "UILockDialog/content/content_label \"Account 10077 is locked.")]
        [InlineData("{\"ret\":10019}", "UITopTip/Text \"Common.authorizedLoginFail\"")]
        [InlineData("{\"ret\":500}", "UITopTip/Text \"Common.badNetworkForLoging\"")]
        public void A_refused_login_says_why_and_leaves_the_buttons_usable_for_another_try(string reply, string shown)
        {
            // The refusing reply is in place from the start, so the first tap fails with its
            // message.
            using var server = Server(reply);
            using var app = LogIn(server);
            var screen = app.WaitFor(shown);
            Assert.Contains(Buttons + "login_guest_btn [button]", screen);
            Assert.DoesNotContain(Lobby, screen);

            // Copying with overwrite true puts the default reply back, so the retry on the same
            // buttons succeeds.
            File.Copy(Path.Combine(StandInServer.DefaultDataDir, "http/user/login.json"), Path.Combine(server.DataDir, "http/user/login.json"), true);
            app.Click(Buttons + "login_guest_btn");
            app.WaitFor(Lobby);
        }

        [Theory]
        [InlineData("login_fb_btn", "facebookToken", "Common.fbLoginFail")]
        [InlineData("login_line_btn", "lineToken", "Common.lineFailedTips")]
        [InlineData("login_google_btn", "googleToken", "Common.googleFailedTips")]
        [InlineData("login_apple_btn", "appleToken", "")]
        public void A_failed_sign_in_sends_no_login_and_leaves_the_buttons_usable(string button, string token, string tip)
        {
            using var server = Server();
            // Blanking this button's token makes its sign-in fail before any login request is
            // sent.
            using var app = LogIn(server, button, s => s[token] = "");
            // For the apple row the tip is empty and Contains("") is always true, so only the
            // button's return is awaited.
            app.WaitUntil(() => app.Screen().Contains(Button(button) + " [button]") && app.Screen().Contains(tip), 10, "the buttons to come back");
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "user/login");
        }

        [Fact]
        public void Switching_account_in_the_settings_shows_the_login_window_clears_the_auto_login_and_a_new_login_shows_the_banners_once()
        {
            using var server = Server();
            var dir = Directory.CreateTempSubdirectory("host-").FullName;
            using (var app = LogIn(server, "login_fb_btn", dir: dir))
            {
                // Two rounds run in one app: the first follows the tap in LogIn, the second the
                // tap after switching account.
                for (int login = 1; login <= 2; login++)
                {
                    // This waits for this round's hall/info request (at least as many as the round
                    // number) and then for its answer, before the banners are read.
                    app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "hall/info") >= login, 10, "this login's hall/info");
                    app.WaitForAnswers("hall/info");
                    var banners = app.WaitFor("LobbySlideshowItem(Clone)#2 [button]");
                    // Two notifications give three distinct item indexes and two points; banners
                    // added twice by the second login would raise these counts.
                    Assert.Equal(3, Regex.Matches(banners, @"LobbySlideshowItem\(Clone\)#(\d+)").Select(m => m.Groups[1].Value).Distinct().Count()); // two and the loop's copy
                    Assert.Equal(2, Regex.Matches(banners, @"LobbySlideshowPoint\(Clone\)#(\d+)").Select(m => m.Groups[1].Value).Distinct().Count());
                    // Exactly one 0x5000 broadcast login per round so far.
                    app.WaitUntil(() => server.Packets.Count(p => p.Cmd == 0x5000) == login, 10, "the broadcast login");
                    app.Click("UILobby/content/BottomNode/Layout/SettingBtn");
                    app.WaitFor("UISetting/content/userInfo/userName \"Guest 10001\"");
                    app.Click("UISetting/content/switchAccountBtn");
                    var screen = app.WaitFor(Buttons + "login_fb_btn [button]");
                    Assert.DoesNotContain(Lobby, screen);
                    // Each switch closes the broadcast link, seen as one more 0x3004 packet per
                    // round.
                    app.WaitUntil(() => server.Packets.Count(p => p.Cmd == 0x3004) == login, 5, "the broadcast link to close");
                    // Only the first round logs in again, and the half-second pause keeps the tap
                    // out of the window's first frame, as in LogIn.
                    if (login == 1) { app.Wait(0.5); app.Click(Buttons + "login_fb_btn"); }
                }
            }
            // A new start on the same directory must stay on the login window for 3, since the
            // switch cleared the auto login.
            using (var app = new HostRunner(server.HttpBase + "/", null, dir))
            {
                app.WaitFor(Buttons + "login_fb_btn [button]");
                app.Wait(3);
                Assert.DoesNotContain(Lobby, app.Screen());
            }
            // Only the two tapped logins reached the server; the last start sent none.
            Assert.Equal(2, server.HttpRequests.Count(r => r.Path == "user/login"));
        }
    }
}
