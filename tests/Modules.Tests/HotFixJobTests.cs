/*
 * Drives the updater's startup jobs from end to end. Each test copies the server data and changes
 * what the CDN or the hall info offers. It then starts a StandInServer on that data and a
 * HostRunner pointed at the server's HTTP base, and clicks through the dialogs. Results are read
 * from the screen text, the app's log, the files under persistent data and the requests the server
 * recorded. The assembly attribute in HostRunner.cs turns off parallel runs, so the tests run one
 * after another, each with its own server and app folder.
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
    /// <summary>The updater's jobs, driven as a user drives the app, against the server stand-in.</summary>
    public class HotFixJobTests
    {
        /// <summary>
        /// The confirm button of the updater dialog. The same path is clicked for the update
        /// question, the restart tip, the store dialog, the MD5 error dialog and the repair
        /// question.
        /// </summary>
        const string Confirm = "UIHotFix/content/btns/confirmBtn";

        /// <summary>
        /// A fixed seed gives the same bytes on every run, and different seeds give different
        /// bytes. That is how the MD5 test serves Bytes(3000, 4) where the manifest expects
        /// Bytes(3000, 3).
        /// </summary>
        static byte[] Bytes(int length, int seed)
        {
            var bytes = new byte[length];
            new Random(seed).NextBytes(bytes);
            return bytes;
        }

        /// <summary>Confirms the dialog and lets it close.</summary>
        static void ClickConfirm(HostRunner app)
        {
            app.Click(Confirm);
            // The short wait runs frames so the confirmed dialog can close before the next check
            // reads the screen.
            app.Wait(0.3);
        }

        /// <summary>
        /// The lobby module's name in the log shows that the updater finished and handed on; the
        /// wait is bounded at 30 s.
        /// </summary>
        static void WaitForLobby(HostRunner app) => app.WaitUntil(() => app.Log.Contains("Modules_Lobby"), 30, "the lobby module to be entered");

        [Fact]
        public void With_the_CDN_at_the_shipped_version_nothing_is_downloaded_and_the_lobby_follows()
        {
            // The copy is used unchanged, so the CDN offers only the version the app ships with.
            using var server = StandInServer.Start(ServerData.Copy());
            using var app = new HostRunner(server.HttpBase + "/");
            WaitForLobby(app);
            Assert.Contains("Hotfix noneed", app.Log);
            // The bundle folder under persistent data exists only after something was stored.
            Assert.False(Directory.Exists(Path.Combine(app.Persistent, "AssetBundles")));
        }

        [Fact]
        public void An_update_on_the_CDN_is_asked_for_downloaded_checked_and_stored_then_the_lobby_follows()
        {
            var data = ServerData.Copy();
            var bundle = Bytes(3000, 1);
            // Version 1.0.1 changes one bundle of 3000 bytes, which the dialog shows as 2.93KB:
            // 3000 / 1024 = 2.93 with two decimals.
            ServerData.Offer(data, "1.0.1", ("lobby/lobby.ab", bundle));
            using var server = StandInServer.Start(data);
            using var app = new HostRunner(server.HttpBase + "/");
            app.WaitFor("An update of 2.93KB is ready");
            app.Click(Confirm);
            WaitForLobby(app);
            // The stored file must match byte for byte. The log shows the new bundle version, and
            // PlayerPrefs.json keeps 1.0.1 for the next start.
            Assert.Equal(bundle, File.ReadAllBytes(Path.Combine(app.Persistent, ServerData.Bundles, "lobby/lobby.ab")));
            Assert.Contains("GameGlobal.hotfixVersion _localAbmd5.BundleVersion = 1.0.1", app.Log);
            Assert.Contains("\"VersionCode\":\"1.0.1\"", File.ReadAllText(Path.Combine(app.Persistent, "PlayerPrefs.json")));
        }

        [Fact]
        public void An_update_of_the_updater_itself_asks_for_a_restart()
        {
            var data = ServerData.Copy();
            // The changed bundle belongs to the updater's own folder, so confirming leads to the
            // restart tip instead of the lobby.
            ServerData.Offer(data, "1.0.1", ("modules_hotfix/hotfixui.ab", Bytes(2000, 2)));
            using var server = StandInServer.Start(data);
            using var app = new HostRunner(server.HttpBase + "/");
            app.WaitFor("An update of");
            app.Click(Confirm);
            var screen = app.WaitFor("\"HotFix.RestartTips\"");
            // The restart tip has no cancel, so its confirm is the only way on, and the lobby must
            // never be entered.
            Assert.DoesNotContain("cancelBtn", screen);
            app.Click(Confirm);
            app.WaitUntil(() => app.Log.Contains("[AndroidNative] RestartAPP"), 10, "the restart");
            Assert.DoesNotContain("Modules_Lobby", app.Log);
        }

        [Fact]
        public void An_app_version_listed_for_a_store_update_gets_the_store_dialog_with_no_cancel()
        {
            var data = ServerData.Copy();
            // "5,7-9" lists code 5 and the inclusive range 7 to 9. The app starts with versionCode
            // 8, inside 7-9, so the store dialog is shown.
            ServerData.Info(data, info => { info["forceUpdateStore"] = "5,7-9"; info["storeLink"] = "https://store.example/app"; });
            using var server = StandInServer.Start(data);
            using var app = new HostRunner(server.HttpBase + "/", s => s["versionCode"] = 8);
            var screen = app.WaitFor("\"Setting.notTheLatestVersion\"");
            // The confirm label carries the store key, and with no cancel the user can only go to
            // the store.
            Assert.Contains(Confirm + "/Text \"HotFix.GotoStore\"", screen);
            Assert.DoesNotContain("cancelBtn", screen);
            app.Click(Confirm);
            app.WaitUntil(() => app.Log.Contains("[Application] OpenURL https://store.example/app"), 10, "the store link to open");
            Assert.DoesNotContain("Modules_Lobby", app.Log);
        }

        [Fact]
        public void A_file_with_a_wrong_MD5_gives_the_error_dialog_retry_runs_again_and_repair_clears_the_hot_fix_files()
        {
            var data = ServerData.Copy();
            var bundle = Bytes(3000, 3);
            // Offer returns the offered version's folder. The served file is then overwritten with
            // other bytes of the same length, so its MD5 no longer matches what was offered.
            var served = Path.Combine(ServerData.Offer(data, "1.0.1", ("lobby/lobby.ab", bundle)), ServerData.Bundles, "lobby/lobby.ab");
            File.WriteAllBytes(served, Bytes(3000, 4));
            using var server = StandInServer.Start(data);
            using var app = new HostRunner(server.HttpBase + "/");
            var installed = Path.Combine(app.Persistent, ServerData.Bundles, "lobby/lobby.ab");
            string screen;
            // Confirms each update question until the MD5 error dialog appears; each wait accepts
            // whichever of the two shows first.
            while (!(screen = app.WaitUntil(() => Regex.IsMatch(app.Screen(), "An update of|HotFix.cleanCacheTips"), 60, "a dialog")).Contains("HotFix.cleanCacheTips"))
                ClickConfirm(app);
            // Unlike the restart and store dialogs, the error dialog can be cancelled.
            Assert.Contains("cancelBtn", screen);

            // Confirm on the error dialog retries. The update question comes back, and confirming
            // it fails the same way.
            ClickConfirm(app);
            app.WaitFor("An update of");
            ClickConfirm(app);
            app.WaitFor("HotFix.cleanCacheTips");
            // The bad file stays installed after the failure; the repair must remove it.
            Assert.True(File.Exists(installed));
            // The repair button sits outside the dialog's button row. It asks first, and
            // confirming clears the hot fix files before the update question returns.
            app.Click("UIHotFix/clearHotFixBtn");
            app.WaitFor("\"HotFix.autoRepairTip\"");
            ClickConfirm(app);
            app.WaitFor("An update of");
            Assert.False(File.Exists(installed));

            // With the right bytes served again, the next confirm downloads, passes the check and
            // reaches the lobby.
            File.WriteAllBytes(served, bundle);
            ClickConfirm(app);
            WaitForLobby(app);
            Assert.Equal(bundle, File.ReadAllBytes(installed));
            // After a repair, the install puts back the module manifests as well as the changed
            // bundle.
            Assert.True(File.Exists(Path.Combine(app.Persistent, ServerData.Bundles, "assets/subpackages/dummy/ABMD5.bytes")), "the module manifests are installed too");
        }

        [Fact]
        public void Cancelling_the_repair_question_after_an_MD5_error_closes_it_and_does_not_quit()
        {
            var data = ServerData.Copy();
            var served = Path.Combine(ServerData.Offer(data, "1.0.1", ("lobby/lobby.ab", Bytes(3000, 3))), ServerData.Bundles, "lobby/lobby.ab");
            File.WriteAllBytes(served, Bytes(3000, 4));
            using var server = StandInServer.Start(data);
            using var app = new HostRunner(server.HttpBase + "/");
            while (!app.WaitUntil(() => Regex.IsMatch(app.Screen(), "An update of|HotFix.cleanCacheTips"), 60, "a dialog").Contains("HotFix.cleanCacheTips"))
                ClickConfirm(app);
            app.Click("UIHotFix/clearHotFixBtn");
            app.WaitFor("\"HotFix.autoRepairTip\"");
            // Cancel only closes the repair question: the log must show no quit, and the
            // question's key must leave the screen.
            app.Click("UIHotFix/content/btns/cancelBtn");
            app.Wait(1);
            Assert.DoesNotContain("[Application] Quit", app.Log);
            Assert.DoesNotContain("HotFix.autoRepairTip", app.Screen());
        }

        [Fact]
        public void Failures_are_reported_with_hall_upload_once_per_kind()
        {
            var data = ServerData.Copy();
            ServerData.Info(data, info => info["version"] = "1.0.9"); // the CDN has no 1.0.9
            // With the hall/download reply removed, the first round fails at the request. Putting
            // the reply back moves later failures to the download, since the CDN has no 1.0.9.
            var download = Path.Combine(data, "http/hall/download.json");
            var reply = File.ReadAllText(download);
            File.Delete(download);
            using var server = StandInServer.Start(data);
            using var app = new HostRunner(server.HttpBase + "/");
            app.WaitFor("\"HotFix.RequestFail\"");
            File.WriteAllText(download, reply);
            // Rounds 2 and 3 are started by retrying. The log's count of "error over time" must
            // reach the round number, so each wait ends only after its own round failed.
            for (int round = 2; round <= 3; round++)
            {
                ClickConfirm(app);
                app.WaitUntil(() => Regex.Matches(app.Log, "error over time").Count == round, 60, "failed round " + round);
            }
            var uploads = server.HttpRequests.Where(r => r.Path == "hall/upload").ToList();
            Assert.All(uploads, r => Assert.Equal("hotfix", r.Form["type"]));
            // Three failed rounds of two kinds give exactly two uploads, request then download;
            // the third round repeats a kind already sent. The strings match the app's own
            // spelling.
            Assert.Equal(new[] { "RequestFalied", "DownloadFalied" }, uploads.Select(r => (string)JsonNode.Parse(r.Form["content"])["failReason"]));
        }
    }
}
