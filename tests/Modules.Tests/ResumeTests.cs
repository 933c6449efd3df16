/*
 * Checks that a login reply naming an unfinished table sends the guest straight back to that table
 * instead of the lobby. Server builds a test server whose login.json has its empty reconnect array
 * filled with the given entries. TableLogins picks the recorded packets of command 0x8400, which
 * these tests count as table logins. One test expects one such login for table 5001; the theory
 * expects the lobby after a refused login or a game whose table is never entered.
 */
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>A login whose reply names an unfinished table: that table is entered again instead of the lobby.</summary>
    public class ResumeTests
    {
        const string DummyTable = "{\"type\":\"dummy\",\"tid\":5001,\"ip\":\"${HOST}\",\"port\":${TCP_PORT}}";

        static StandInServer Server(string reconnect)
        {
            var login = File.ReadAllText(Path.Combine(StandInServer.DefaultDataDir, "http/user/login.json"));
            // Replace only takes effect if the stored login.json holds "reconnect":[] exactly;
            // otherwise the reply goes out unchanged.
            return LoginTests.Server(login.Replace("\"reconnect\":[]", "\"reconnect\":[" + reconnect + "]"));
        }

        static PacketRecord[] TableLogins(StandInServer server) => server.Packets.Where(p => p.Cmd == 0x8400).ToArray();

        [Fact]
        public void A_login_naming_a_Dummy_table_enters_that_table_through_the_proxy_instead_of_the_lobby()
        {
            using var server = Server(DummyTable);
            using var app = LoginTests.LogIn(server);
            app.WaitFor("/player_info_bg/name_label \"Somchai\"");
            app.Wait(1);
            var screen = app.Screen();
            Assert.DoesNotContain(LoginTests.Lobby, screen);
            Assert.DoesNotContain("== UILogin ==", screen);
            // Single fails unless exactly one table login went out; only the last eight bytes of
            // its body are compared.
            var body = TableLogins(server).Single().Body;
            Assert.Equal(new byte[] { 0, 0, 0x13, 0x89, 0, 1, 0, 0 }, body.Skip(body.Length - 8)); // table 5001, no password, no system pick
        }

        [Theory]
        [InlineData(DummyTable, "UITopTip/Text \"Common.notFoundTable\"", 1)]
        [InlineData("{\"type\":\"nineke\",\"tid\":7,\"ip\":\"${HOST}\",\"port\":${TCP_PORT}}", "", 0)]
        public void A_refused_table_or_a_game_not_installed_leaves_the_player_in_the_lobby(string reconnect, string tip, int tableLogins)
        {
            using var server = Server(reconnect);
            // Every 0x8400 is answered with a 0x9401 carrying 10014, so the Dummy row shows
            // notFoundTable, while the nineke row expects no table login.
            File.WriteAllText(Path.Combine(server.DataDir, "tcp/0x8400.json"), "[{\"cmd\":\"0x9401\",\"fields\":[[\"i16\",10014],[\"str\",\"gone\"]]}]");
            using var app = LoginTests.LogIn(server);
            // The wait needs both the lobby and the row's tip on screen, with a limit of 30.
            app.WaitUntil(() => app.Screen().Contains(LoginTests.Lobby) && app.Screen().Contains(tip), 30, "the lobby");
            app.Wait(1);
            var screen = app.Screen();
            Assert.DoesNotContain("== UILogin ==", screen);
            Assert.DoesNotContain("== UIDummy ==", screen);
            Assert.Equal(tableLogins, TableLogins(server).Length);
        }
    }
}
