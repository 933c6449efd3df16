/*
 * Starts the app against a loopback address where nothing listens and checks the updater's two
 * outcomes. With hotFixEnable off, it hands over to the login window. Otherwise its requests fail
 * until the RequestFail dialog shows, and the dialog's confirm button starts another round that
 * also fails. NoServer supplies the address for both tests.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The updater as the app starts it.</summary>
    public class HotFixStartTests
    {
        /// <summary>
        /// Binding port 0 lets the OS choose a free port, and stopping the listener at once leaves
        /// that port with nothing listening, so requests to the returned URL cannot connect.
        /// </summary>
        static string NoServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        [Fact]
        public void With_hot_fix_disabled_the_updater_hands_over_to_the_lobby_login()
        {
            // The settings callback turns hotFixEnable off, so reaching UILogin on an unreachable
            // address means the updater did not wait on its requests.
            using var app = new HostRunner(NoServer(), s => s["hotFixEnable"] = false);
            var screen = app.WaitFor("== UILogin ==");
            Assert.Contains("UILogin/login_bg/version_label \"V10_1.0.0\"", screen);
            Assert.Contains("UILogin/login_bg/LoginButtonPanel/login_guest_btn [button]", screen);
            // The login window can appear while UIHotFix is still on screen, so the check waits up
            // to 10 for it to leave rather than reading the screen once.
            Assert.DoesNotContain("== UIHotFix ==", app.WaitUntil(() => !app.Screen().Contains("UIHotFix"), 10, "the updater to close"));
        }

        [Fact]
        public void With_no_server_the_error_dialog_follows_the_retries_and_OK_retries()
        {
            using var app = new HostRunner(NoServer());
            var screen = app.WaitFor("\"HotFix.RequestFail\"");
            Assert.Contains("UIHotFix/content/btns/confirmBtn [button]", screen);
            // The count is read once the dialog is up: the first round logs seven failed requests
            // before showing it.
            Assert.Equal(7, Regex.Matches(app.Log, "CDN_API HttpRequestFail No Data").Count);

            app.Click("UIHotFix/content/btns/confirmBtn");
            // The end of the second round is marked by the second "error over time" line rather
            // than by the dialog, whose markers match the screen from the first round.
            app.WaitUntil(() => Regex.Matches(app.Log, "error over time").Count == 2, 30, "a second failed round");
            // The count goes from 7 to 8, so the round started by OK ends after one failed
            // request.
            Assert.Equal(8, Regex.Matches(app.Log, "CDN_API HttpRequestFail No Data").Count);
            Assert.Contains("\"HotFix.RequestFail\"", app.WaitFor("UIHotFix/content/btns/confirmBtn [button]"));
        }
    }
}
