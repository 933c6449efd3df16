/*
 * Tests the in-room mini slot and the lucky-card room task at Dummy and Pokdeng tables. At wraps
 * GameTable.At and adds the layer path that holds these panels; Write rewrites a data file from
 * JSON written with single quotes. OpenSlot opens the slot and waits for the pot of 1,200,000.
 * Tests spin, toggle auto, switch tables or push task progress, then check labels, tips and the
 * recorded HTTP requests. Files written after the slot is open show up once the table is switched
 * or a task is claimed.
 */
using System;
using System.Linq;
using System.Text;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The lobby's in-room mini slot and lucky-card task at a Dummy and a Pokdeng table, with the server stand-in's
    /// data of slotroom/ and focatask/.</summary>
    public class RoomSlotTests
    {
        const string Task = "UIRoomLuckyCardTask/content/";
        /// <summary>
        /// WaitFor is given Extend paths without the layer, like other partial paths in these
        /// tests, while the click on taskBg adds the layer.
        /// </summary>
        const string Extend = Task + "taskPanel/extendPanel/";

        /// <summary>A guest at a table of the game, seated (Dummy's Play Now seats; at Pokdeng "sit down" at seat 0) or not;
        /// returns the run, its app, server, data copy and the table's layer that holds the lobby's panels.</summary>
        static (IDisposable Run, HostRunner App, StandInServer Server, string Data, string Layer) At(string game, bool seated = true)
        {
            var (run, app, server, data) = GameTable.At(game, seated);
            // The two games spell their layer differently, operate_layer and operateLayer.
            return (run, app, server, data, game == "Dummy" ? "UIDummy/operate_layer/" : "UIPokdeng/operateLayer/");
        }

        /// <summary>
        /// Every single quote becomes a double quote before writing, so the JSON given here cannot
        /// hold a literal apostrophe.
        /// </summary>
        static void Write(string data, string file, string json) => ServerData.Write(data, file, Encoding.UTF8.GetBytes(json.Replace('\'', '"')));

        /// <summary>Opens the slot from its entrance (made when the table's slot info has come) and waits for its own slot
        /// info; returns the path of its main node.</summary>
        static string OpenSlot(HostRunner app, string layer)
        {
            // The entrance exists only once the table's slot info has come, so it is waited for
            // first.
            app.WaitFor(layer + "UIRoomSlot/Content/Entrance [button]");
            app.Click(layer + "UIRoomSlot/Content/Entrance");
            // The pot of 1,200,000 shows that the slot's own info reply has arrived.
            app.WaitFor(layer + "UIRoomSlot/Content/MainNode/PotNode/PotNum \"1,200,000\"", 10);
            return layer + "UIRoomSlot/Content/MainNode/";
        }

        [Theory]
        [InlineData("Dummy")]
        [InlineData("Pokdeng")]
        public void The_slot_spins_at_the_chosen_bet_and_shows_the_odds_and_the_jackpot_history(string game)
        {
            var (run, app, server, _, layer) = At(game);
            // A using declaration on the run tuple element ends the table with the test.
            using var _ = run;
            var slot = OpenSlot(app, layer);
            Assert.Contains(slot + "ButtonNode/BetBtn3/Label \"10K\"", app.Screen());
            // The test expects toggle to print nothing; choosing BetBtn2 turns BetBtn1 off.
            Assert.Equal("", app.Run("toggle " + slot + "ButtonNode/BetBtn2"));
            Assert.Contains(slot + "ButtonNode/BetBtn1 [toggle off]", app.Screen());
            app.Click(slot + "Rocker");
            app.WaitFor(slot + "WinAnim/BoneFollower/Text \"5,000\"", 10);
            var spin = server.HttpRequests.Single(r => r.Path == "slotroom/start");
            // BetBtn2 spins with betBlind 5000 and betType 0, and the win animation shows 5,000.
            Assert.Equal(("5000", "0"), (spin.Form["betBlind"], spin.Form["betType"]));
            // The pot then reads 1,200,600, 600 above the 1,200,000 seen on opening.
            app.WaitFor(slot + "PotNode/PotNum \"1,200,600\"", 10);

            app.Click(slot + "HelpBtn");
            var screen = app.WaitFor("RoomSlotOddTableItem(Clone)#1/OddLabel \"*10\"", 10);
            // No odds row may show *0.
            Assert.DoesNotContain("\"*0\"", screen);
            app.Click("UIRoomSlotOddsTable/WinBg/CloseBtn");
            app.Click(slot + "PotNode/JackpotDetailBtn");
            screen = app.WaitFor("HitSlotPotPlayerListItem/Name \"Somchai\"", 10);
            Assert.Contains("UIRoomSlotJackpot/Content/ConfigNode/BigPercentage \"50%\"", screen);
            Assert.Contains("UIRoomSlotJackpot/Content/Text \"1,200,000\"", screen);
        }

        [Fact]
        public void At_the_next_dummy_table_the_slot_shows_that_table_s_pot_and_bets()
        {
            var (run, app, _, data, layer) = At("Dummy");
            using var _ = run;
            var slot = OpenSlot(app, layer);
            // New info with a 5,600,000 pot and bets up to 40000 is written at the first table;
            // after switching, the slot must show 5,600,000 and 40K, with no UILogWin.
            Write(data, "http/slotroom/info.json", "{'ret':0,'info':{'betLv':[4000,16000,40000],'maxJackpotWin':5000000,'pot':5600000,'minJackpotBet':16000}}");
            app.Click("UIDummy/operate_layer/room_menu_btn");
            app.Click(DummyRun.Menu + "switch_btn");
            var screen = app.WaitFor(slot + "PotNode/PotNum \"5,600,000\"", 10);
            Assert.Contains(slot + "ButtonNode/BetBtn3/Label \"40K\"", screen);
            Assert.DoesNotContain("== UILogWin ==", screen);
        }

        [Fact]
        public void A_pull_at_a_pokdeng_table_without_a_seat_shows_its_tip_and_turns_auto_off()
        {
            var (run, app, server, _, layer) = At("Pokdeng", seated: false);
            using var _ = run;
            var slot = OpenSlot(app, layer);
            // Turning auto on starts a pull; unseated at Pokdeng this shows slotNotSit, turns auto
            // off, and never calls slotroom/start.
            Assert.Equal("", app.Run("toggle " + slot + "ButtonNode/AutoToggle"));
            var screen = app.WaitFor("UITopTip/Text \"Nineke.slotNotSit\"", 10);
            Assert.Contains(slot + "ButtonNode/AutoToggle [toggle off]", screen);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "slotroom/start");
        }

        [Fact]
        public void A_spin_refused_for_chips_shows_its_tip_and_turns_auto_off()
        {
            var (run, app, _, data, layer) = At("Dummy");
            using var _ = run;
            // start.json is set to ret 10008 before the slot opens, so the first auto spin is
            // refused with notEnoughChipsOutOfSeat.
            Write(data, "http/slotroom/start.json", "{'ret':10008}");
            var slot = OpenSlot(app, layer);
            Assert.Equal("", app.Run("toggle " + slot + "ButtonNode/AutoToggle"));
            var screen = app.WaitFor("UITopTip/Text \"Nineke.notEnoughChipsOutOfSeat\"", 10);
            Assert.Contains(slot + "ButtonNode/AutoToggle [toggle off]", screen);
        }

        [Theory]
        [InlineData("Dummy")]
        [InlineData("Pokdeng")]
        public void The_room_task_shows_its_progress_and_a_claim_flies_the_cards_and_shows_the_next_task(string game)
        {
            var (run, app, server, data, layer) = At(game);
            using var _ = run;
            app.WaitFor(Extend + "processText \"1/3\"");
            // Builds a 0x600A push whose string field is task JSON at 3 of 3; the reward is nested
            // JSON whose \' become \" escaped quotes after the first Replace.
            Write(data, "push/test.json", PokdengRun.Packet("0x600A", "str",
                "{'type':24,'info':{'taskId':'1','taskName':'Play 3 rounds','reward':'{\\'foca\\':{\\'id\\':3,\\'count\\':5}}','totalProcess':3,'currentProcess':3}}".Replace('\'', '"')));
            server.Push("test");
            app.WaitFor(Extend + "processText \"3/3\"", 10);
            // After 3/3 the finish animation hides the progress text, so the test waits for it to
            // disappear.
            app.WaitUntil(() => !app.Screen().Contains(Extend + "processText"), 10, "the finish animation's vanish to hide the progress");

            // The next task, 0 of 5 with no reward, is written before the claim so the claim's
            // reply shows it.
            Write(data, "http/focatask/userTask.json", "{'ret':0,'info':{'taskId':'2','taskName':'Play 5 rounds','reward':'','totalProcess':5,'currentProcess':0}}");
            app.Click(layer + Extend + "taskBg");
            app.WaitFor(Task + "rewardTips/reward/luckyCard \"5\"", 10);
            var screen = app.WaitFor(Extend + "taskName \"Play 5 rounds\"", 10);
            Assert.Contains(Extend + "processText \"0/5\"", screen);
            // Exactly one focatask/taskReward request may have been sent for the claim.
            Assert.Single(server.HttpRequests, r => r.Path == "focatask/taskReward");
        }
    }
}
