/*
 * Brings the app to a settled lobby with Lobby, then checks the two ways back to the login window:
 * a server push that forces logout, and the Back key's confirm question. Results are read from the
 * dialog's screen paths, and the forced case also waits for the 0x3004 packet the tests take as
 * the broadcast link closing.
 */
using System.Linq;
using Xunit;

namespace Modules.Tests
{
    /// <summary>Leaving the lobby for the login window: forced by a broadcast notice, or asked for with the Back key.</summary>
    public class LogoutTests
    {
        const string Dialog = "UIDialogNormal/content/";

        /// <summary>
        /// Waits for the chip balance and the 0x5000 packet, then one more second so the lobby is
        /// idle before Back or a push.
        /// </summary>
        static HostRunner Lobby(GameServer.StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("TopLeftBtns/ChipNode/Text \"500K\"");
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            app.Wait(1);
            return app;
        }

        [Theory]
        [InlineData("duplicated")] // 0x6002 LOGOUT_DUPLICATED
        [InlineData("disabled")]   // 0x6001 Disabled
        public void A_duplicate_login_or_disabled_account_notice_shows_its_dialog_that_Back_cannot_dismiss_and_returns_to_login(string push)
        {
            using var server = LoginTests.Server();
            using var app = Lobby(server);
            // Both named pushes are expected to show the same loginDublicated text with only a
            // logout button.
            server.Push(push);
            var screen = app.WaitFor(Dialog + "dialogText \"Common.loginDublicated\"", 10);
            Assert.Contains(Dialog + "btns/confirmBtn [button] \"Common.logout\"", screen);
            Assert.DoesNotContain("cancelBtn", screen);
            // Back is tried on the forced dialog, and the confirm button must still be there to
            // click half a second later.
            app.Run("back");
            app.Wait(0.5);
            app.Click(Dialog + "btns/confirmBtn");
            screen = app.WaitFor(LoginTests.Buttons + "login_guest_btn [button]");
            Assert.DoesNotContain(LoginTests.Lobby, screen);
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x3004), 5, "the broadcast link to close");
        }

        [Fact]
        public void Back_in_an_empty_lobby_asks_to_log_out_Back_again_closes_the_question_and_confirming_returns_to_login()
        {
            using var server = LoginTests.Server();
            using var app = Lobby(server);
            Assert.Equal("", app.Run("back"));
            app.WaitFor(Dialog + "dialogText \"Common.logoutConfirmTip\"", 5);
            // A second Back closes the question and leaves the lobby showing.
            app.Run("back");
            app.WaitUntil(() => !app.Screen().Contains("== UIDialogNormal =="), 5, "the question to close");
            Assert.Contains(LoginTests.Lobby, app.Screen());

            app.Run("back");
            app.WaitFor(Dialog + "dialogText \"Common.logoutConfirmTip\"", 5);
            app.Click(Dialog + "btns/confirmBtn");
            Assert.DoesNotContain(LoginTests.Lobby, app.WaitFor(LoginTests.Buttons + "login_guest_btn [button]"));
        }
    }
}
