using System;
using System.Buffers.Binary;
using System.Linq;
using System.Text;
using System.Text.Json;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>A guest in the Pokdeng room list, entered from the lobby tile, with a server stand-in on its own data copy.</summary>
    sealed class PokdengRun : IDisposable
    {
        public const string Rooms = "UIPokdengRoomList/content/list/Viewport/Content/RoomItem(Clone)#";
        public const string Start = "UIPokdengRoomList/content/bottomNode/startBtn";
        public readonly string Data = ServerData.Copy();
        public readonly StandInServer Server;
        public readonly HostRunner App;

        /// <param name="login">The scripted answer to 0x8000, if not the default one.</param>
        public PokdengRun(string login = null)
        {
            if (login != null) ServerData.Write(Data, "tcp/0x8000.json", Encoding.UTF8.GetBytes(login));
            Server = StandInServer.Start(Data);
            App = new HostRunner(Server.HttpBase + "/");
            App.WaitFor("login_guest_btn [button]");
            App.Wait(1); // the login steps are still running: a click in their first frame logs in twice
            App.Click("UILogin/login_bg/LoginButtonPanel/login_guest_btn");
            App.WaitFor("LobbyEnterGameItem(Clone) [button]");
            App.Click("UILobby/content/CenterNode/EnterGameList/Viewport/Content/LobbyEnterGameItem(Clone)");
            App.WaitFor(Rooms + "2");
        }

        /// <summary>A script of one packet: the command and its fields as type, value, type, value…</summary>
        public static string Packet(string cmd, params object[] f) =>
            JsonSerializer.Serialize(new[] { new { cmd, fields = Enumerable.Range(0, f.Length / 2).Select(i => new[] { f[2 * i], f[2 * i + 1] }) } });

        public void Push(string script) => Server.Push(ServerData.Write(Data, "push/test.json", Encoding.UTF8.GetBytes(script)));

        /// <summary>The bodies of the packets the server got with that command so far.</summary>
        public byte[][] Sent(ushort cmd) => Server.Packets.Where(p => p.Cmd == cmd).Select(p => p.Body).ToArray();

        /// <summary>Enters the table by Start and, if asked, sits down by "sit down" (seat 0).</summary>
        public PokdengRun Enter(bool seated = false)
        {
            App.Click(Start);
            App.WaitFor("== UIPokdeng ==");
            if (!seated) return this;
            App.Click("UIPokdeng/operateLayer/ControlPanel/sitDownTips/sitDownBtn");
            App.WaitFor("UIPokdeng/seatLayer/SelfPokdengSeat/infoNode/userInfo/userName \"Guest 10001\"");
            return this;
        }

        public void Dispose()
        {
            App.Dispose();
            Server.Dispose();
        }
    }

    /// <summary>The guest at a table of the game: a Dummy table (seated by Play Now) or a Pokdeng table, seated or not.</summary>
    static class GameTable
    {
        public static (IDisposable Run, HostRunner App, StandInServer Server, string Data) At(string game, bool seated = true)
        {
            if (game == "Dummy")
            {
                var dummy = new DummyRun();
                return (dummy, dummy.App, dummy.Server, dummy.Data);
            }
            var run = new PokdengRun().Enter(seated);
            return (run, run.App, run.Server, run.Data);
        }
    }

    /// <summary>Pokdeng's jobs as a guest does them from the lobby: browse the rooms, enter a table.</summary>
    public class PokdengTests
    {
        const string Dialog = "UIDialogNormal/content/";

        /// <summary>The class asked for by a 0x8000: after uid, loginKey, version, appKey, tid, password, systemSelect 1 and two zero bytes.</summary>
        static uint ClassId(byte[] body)
        {
            int pos = 4;
            pos += 2 + BinaryPrimitives.ReadInt16BigEndian(body.AsSpan(pos));
            pos += 2 + BinaryPrimitives.ReadInt16BigEndian(body.AsSpan(pos)) + 8;
            pos += 2 + BinaryPrimitives.ReadInt16BigEndian(body.AsSpan(pos));
            Assert.Equal(1, body[pos]);
            return BinaryPrimitives.ReadUInt32BigEndian(body.AsSpan(pos + 3));
        }

        [Fact]
        public void The_lobby_tile_lists_the_rooms_of_type_9_and_a_room_card_checks_the_chips_before_entering()
        {
            using var run = new PokdengRun();
            var screen = run.App.Screen();
            Assert.Equal("9", run.Server.HttpRequests.Last(r => r.Path == "table/lobby").Form["type"]);
            Assert.Contains(PokdengRun.Rooms + "0/buyinNode/buyinRange \"5K - 200K\"", screen);
            Assert.Contains(PokdengRun.Rooms + "0/online/onlineCount \"35\"", screen);
            Assert.Contains(PokdengRun.Rooms + "1/buyinNode/buyinRange \"50K - 2M\"", screen);
            Assert.Contains(PokdengRun.Rooms + "2/buyinNode/buyinRange \"1M - +∞\"", screen);

            // 500K chips: under the minimum of the third room, over the cap of the first one
            run.App.Click(PokdengRun.Rooms + "2");
            Assert.Contains(Dialog + "dialogText \"Common.notEnoughChipsTip\"", run.App.WaitFor("== UIDialogNormal =="));
            run.App.Click(Dialog + "btns/cancelBtn");
            run.App.Click(PokdengRun.Rooms + "0");
            Assert.Contains(Dialog + "dialogText \"Pokdeng.tableLimit\"", run.App.WaitFor("== UIDialogNormal =="));
            Assert.Empty(run.Sent(0x8000));
            run.App.Click(Dialog + "btns/confirmBtn");
            run.App.WaitFor("== UIPokdeng ==");
            Assert.Equal(902u, ClassId(run.Sent(0x8000).Single()));
        }

        [Fact]
        public void Start_connects_through_the_proxy_and_the_login_reply_opens_the_table_with_its_banker_and_players()
        {
            using var run = new PokdengRun();
            run.App.Click(PokdengRun.Start);
            var screen = run.App.WaitFor("== UIPokdeng ==");
            Assert.Equal(2, run.Sent(0x3000).Length);
            var login = run.Server.Packets.Single(p => p.Cmd == 0x8000);
            Assert.Equal(3, login.GameApp);
            Assert.Equal(10001u, BinaryPrimitives.ReadUInt32BigEndian(login.Body));
            Assert.Equal(0u, ClassId(login.Body));
            Assert.Contains("UIPokdeng/infoLayer/roomInfo \"Pokdeng.roominfoTips\"", screen);
            Assert.Contains("UIPokdeng/seatLayer/BankerPokdengSeat/dealerNode/dealer [button]", screen);
            Assert.Contains("UIPokdeng/seatLayer/PokdengSeat3/infoNode/userInfo/userName \"Somchai\"", screen);
            Assert.Contains("UIPokdeng/seatLayer/PokdengSeat3/infoNode/userInfo/userChips \"820K\"", screen);
            Assert.Contains("UIPokdeng/seatLayer/PokdengSeat6/infoNode/userInfo/userName \"Malee\"", screen);
            Assert.Contains("UIPokdeng/seatLayer/PokdengSeat1/emptyNode [button]", screen);
            run.App.WaitUntil(() => !run.App.Screen().Contains("== UIPokdengRoomList =="), 10, "the room list to close");
        }

        [Theory]
        [InlineData(10016, "\"Common.fullError\"")]
        [InlineData(10017, "\"Common.notEnoughChipsTip\"")]
        [InlineData(1, "\"Common.loginTableFail\"")]
        public void A_refused_login_shows_the_tip_of_its_error_code_over_the_room_list(int code, string tip)
        {
            using var run = new PokdengRun(PokdengRun.Packet("0x9001", "u16", code, "str", "refused"));
            run.App.Click(PokdengRun.Start);
            var screen = run.App.WaitFor(tip);
            Assert.Contains("== UIPokdengRoomList ==", screen);
            Assert.DoesNotContain("== UIPokdeng ==", screen);
        }
    }
}
