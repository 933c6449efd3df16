/*
 * Drives the running client through whole Dummy rounds against a local server that answers from a
 * per-run copy of scripted data, and checks the screen text and the packets the client sent.
 * DummyRun does the setup: it copies the data, optionally overrides the login answer, starts the
 * server and the HostRunner, and logs in as a guest until the guest is seated by Play Now. Each
 * test then alternates between pushing packet scripts with Push, acting with Click, and asserting
 * on App.Screen() dumps and on Sent(cmd) bodies recorded by the server. Push counts the table's
 * logged packets before and after a push, so a test goes on only once every pushed command has
 * arrived. Each run is disposed by `using`, which closes the app and then the server even when an
 * assertion throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>
    /// A guest seated at the default Dummy table (Somchai at seat 1, self at seat 3) by Play Now, with a server stand-in on
    /// its own data copy. Scripts are written with single quotes for double ones.
    /// </summary>
    sealed class DummyRun : IDisposable
    {
        /// <summary>
        /// Screen paths are prefixes of the lines in App.Screen(). Buttons extends Panel, so both
        /// always stay under the same control panel node.
        /// </summary>
        public const string Panel = "UIDummy/poker_layer/DummyControlPanel/";
        public const string Buttons = Panel + "button_list_node/";
        /// <summary>
        /// Matches every card node of self's hand, and HandCount accepts it with or without a "#n"
        /// index after it.
        /// </summary>
        public const string Hand = "UIDummy/poker_layer/DummySeatPoker/PokerListNode/DummyPoker(Clone)";
        public const string Pile = "UIDummy/region_layer/DummyPublicCardController/";
        public const string Menu = "UIDummy/operate_layer/RoomDownMenuPanel/";
        /// <summary>
        /// Ends in '#' so that an index can be appended. A seat number n appears at index n − 1: a
        /// 0x9424 for seat 2 shows at "DummySeat(Clone)#1", and self at seat 3 is "#2".
        /// </summary>
        public const string Seat = "UIDummy/seat_layer/DummySeat(Clone)#";
        /// <summary>
        /// Each run gets a fresh copy, so Write and scripted pushes change only this run's server
        /// and never another test's.
        /// </summary>
        public readonly string Data = ServerData.Copy();
        public readonly StandInServer Server;
        public readonly HostRunner App;

        /// <param name="login">The scripted answer to 0x8400, if not the default idle table.</param>
        public DummyRun(string login = null)
        {
            // Must be written before the server starts and before the client logs in, so the very
            // first 0x8400 answer is the scripted one.
            if (login != null) Write("tcp/0x8400.json", login);
            ServerData.NoPopups(Data);
            Server = StandInServer.Start(Data);
            App = new HostRunner(Server.HttpBase + "/");
            App.WaitFor("login_guest_btn [button]");
            App.Wait(1); // the login steps are still running: a click in their first frame logs in twice
            App.Click("UILogin/login_bg/LoginButtonPanel/login_guest_btn");
            App.WaitFor("UILobby/content/CenterNode/MainGameEnter [button]");
            App.Click("UILobby/content/CenterNode/MainGameEnter");
            App.WaitFor("UIDummyTableList/PlayNowBtn [button]");
            App.Click("UIDummyTableList/PlayNowBtn");
            // The constructor returns only once the guest's name label is on screen, so every test
            // starts already seated at the table.
            App.WaitFor("name_label \"Guest 10001\"");
        }

        /// <summary>
        /// Swaps every single quote for a double quote. A script therefore cannot carry a literal
        /// apostrophe, even inside a string field.
        /// </summary>
        public static string Q(string text) => text.Replace('\'', '"');

        /// <summary>
        /// The quote swap happens before UTF-8 encoding, so files on disk hold normal double-quoted
        /// JSON.
        /// </summary>
        public void Write(string file, string script) => ServerData.Write(Data, file, Encoding.UTF8.GetBytes(Q(script)));

        /// <summary>Pushes a file of the data's push/ folder by name, or a script (starting with '['), runs frames until the
        /// table has received its packets and lets them play for half a second.</summary>
        public void Push(string nameOrScript)
        {
            // Any argument starting with '[' is treated as a script and is always saved as
            // push/test.json, replacing the previous script. Any other argument names an existing
            // push file.
            var name = nameOrScript.StartsWith("[") ? "test" : nameOrScript;
            if (name == "test") Write("push/test.json", nameOrScript);
            // Counts only entries written exactly as "cmd":"0x…" with no spaces around the colon,
            // which is the form that scripts passed through Q have.
            var cmds = Regex.Matches(File.ReadAllText(Path.Combine(Data, "push", name + ".json")), "\"cmd\":\"0x(\\w+)\"");
            // The target for each command is what has been received so far plus its occurrences in
            // this push. For example, if 0x9412 was logged twice and the push holds one, the wait
            // ends at three. Keys are upper-cased because Received matches the hex text
            // case-sensitively.
            var counts = cmds.GroupBy(m => m.Groups[1].Value.ToUpperInvariant()).ToDictionary(g => g.Key, g => Received(g.Key) + g.Count());
            // The counts are taken before pushing, so packets that arrive quickly cannot be
            // mistaken for earlier ones.
            Server.Push(name);
            // A push with no cmd entries yields an empty dictionary, so All is true at once and
            // only the half-second wait remains.
            App.WaitUntil(() => counts.All(c => Received(c.Key) >= c.Value), 10, "the table to receive the push " + name);
            App.Wait(0.5);
        }

        /// <summary>How many packets of the command (hex, e.g. "9412") the table has received: the Dummy client logs each.</summary>
        public int Received(string cmd) => Regex.Matches(App.Log, @"\[DummySocketMgr OnPacketReceived\] command = " + cmd + " ").Count;

        /// <summary>Clicks (or taps), runs frames until the screen shows the answer (a text that only it shows) or hides a
        /// text, when one is given, and lets it play for the time given.</summary>
        public string Click(string path, double wait = 0.5, string shown = null, string hidden = null)
        {
            // When both are given, `shown` is awaited before `hidden`. The returned screen is
            // captured only after `wait`, so with a wait of 0 it reflects the moment the awaited
            // text appeared.
            App.Click(path);
            if (shown != null) App.WaitFor(shown, 10);
            if (hidden != null) App.WaitUntil(() => !App.Screen().Contains(hidden), 10, "the screen to hide " + hidden);
            App.Wait(wait);
            return App.Screen();
        }

        /// <summary>
        /// Bodies are returned in the order the server recorded them. Tests use Last() for the
        /// newest, Single() to also assert that exactly one was sent, and Length for totals.
        /// </summary>
        public byte[][] Sent(ushort cmd) => Server.Packets.Where(p => p.Cmd == cmd).Select(p => p.Body).ToArray();

        /// <summary>
        /// Counts the face-up Number labels under the hand node. Cards without a
        /// FrontBg/Content/Number line, such as backs, are not counted.
        /// </summary>
        public int HandCount() => Regex.Matches(App.Screen(), Regex.Escape(Hand) + @"(#\d+)?/FrontBg/Content/Number").Count;

        /// <summary>The deal of the default data, declined 2Q: the Create panel of self's first turn.</summary>
        public void Turn()
        {
            // Starts from the default deal, so every call resets the round regardless of what was
            // played before.
            Push("dummy-deal");
            App.WaitFor(Buttons + "middle_btn [button] \"Dummy.show2Q\"");
            // The count is taken before the decline click, so the wait below ends on the 0x9412
            // that this click brings, not on an earlier one.
            var turns = Received("9412");
            App.Click(Buttons + "left_btn");
            App.WaitUntil(() => Received("9412") > turns, 10, "self's turn (0x9412)"); // 0x9410 shows the same panel before it
            // The extra second lets the turn panel's buttons settle before the caller clicks them.
            App.Wait(1);
        }

        /// <summary>From the first turn: Create with the recommended ♥5 ♥6 and the head card ♥7, confirmed.</summary>
        public void Create()
        {
            // The first click opens the Create selection with its recommendation already picked.
            // The second confirms it, and the run waits for the Lay label that follows a create.
            Click(Buttons + "left_btn");
            Click(Buttons + "middle_btn", 2.5, Buttons + "left_btn [button] \"Dummy.layCard\"");
        }

        /// <summary>A 0x9400 of the default table in play: Somchai waits with 7 cards, self holds the hand in the status,
        /// with the run ♥5-7 and the three nines down and ♣2 on the pile.</summary>
        public static string Playing(int status, params int[] hand) => "[{'cmd':'0x9400','fields':["
            + "['u32',2],['u32',5001],['u8',1],['u8',1],['u8',4],['u64',20000],['u64',1000],['u16',0],['u64',0],['u64',0],"
            + "['u8',1],['u8',10],['u8',15],['u8',3],['u8',0],['u8',55],['u8',36],['u8',1],['u8',34],['u8',2],"
            + "['u32',20002],['str','f'],['u32',0],['str','Somchai'],['u64',300000],['u64',300000],['str',''],['u16',0],['u8',1],"
            + "['u8',0],['u32',0],['u32',0],['u32',0],['u8',0],['u8',3],['u8',7],['i32',0],['u8',0],['u8',0],['u8',0],"
            + "['u32',10001],['str','m'],['u32',0],['str','Guest 10001'],['u64',500000],['u64',500000],['str',''],['u16',0],['u8',3],"
            + "['u8',0],['u32',0],['u32',0],['u32',0],['u8',0],['u8'," + status + "],['u8'," + hand.Length + "],['i32',92],"
            + "['u8',2],['u8',3],['u8',53],['u8',3],['u8',54],['u8',3],['u8',55],['u8',3],['u8',3],['u8',25],['u8',3],['u8',41],['u8',3],['u8',73],['u8',3],"
            + "['u8',0],['u8',1],['u8',1]" + string.Concat(hand.Select(c => ",['u8'," + c + "]")) + "]}]";

        /// <summary>A round that ends even (game over type 0) with the settle count-down of the given seconds.</summary>
        public static string Even(int settle) => "[{'cmd':'0x9422','fields':[['u8'," + settle + "],['u8',0],['u8',30],['u8',0],['u8',1],"
            + "['u32',10001],['u8',3],['u64',500000],['u64',500000],['i64',0],['i32',0],['u8',0],['i32',0],['u8',0],['i32',0],"
            + "['u8',0],['i32',0],['u8',0],['i32',0],['u8',0]]}]";

        /// <summary>
        /// Disposes App before Server. Tests hold the run in `using var`, so this runs even after a
        /// failed assertion.
        /// </summary>
        public void Dispose()
        {
            App.Dispose();
            Server.Dispose();
        }
    }

    /// <summary>A round of Dummy at the table, from Ready to the result, and what surrounds it: leaving, switching, other
    /// players, reconnecting and the side windows. The server's moves come from the default data's scripts and pushes.</summary>
    public class DummyRoundTests
    {
        /// <summary>
        /// Seat index 2 is self at seat 3, and index 0 is the other player at seat 1, following the
        /// n − 1 rule of DummyRun.Seat.
        /// </summary>
        const string Self = DummyRun.Seat + "2/content_node/";
        const string Somchai = DummyRun.Seat + "0/content_node/";

        [Fact]
        public void Ready_sends_0x842C_its_answer_hides_it_and_runs_the_clock_until_it_is_cleared()
        {
            using var run = new DummyRun();
            run.App.WaitFor(DummyRun.Panel + "ready_btn [button]");
            // A wait of 0 captures the screen as soon as the count-down appears, so its label
            // still reads "10".
            var screen = run.Click(DummyRun.Panel + "ready_btn", 0, "UIDummy/click_layer/DummyStartDownCount/left_count_label");
            Assert.Single(run.Sent(0x842C));
            Assert.DoesNotContain("ready_btn", screen);
            Assert.Contains(DummyRun.Seat + "2/ready_node/has_ready", screen);
            Assert.Contains("UIDummy/click_layer/DummyStartDownCount/left_count_label \"10\"", screen);

            // A 0x9444 with no fields. Push waits until the table has logged it, so the assertion
            // below already sees its effect.
            run.Push("[{'cmd':'0x9444'}]");
            Assert.DoesNotContain("DummyStartDownCount", run.App.Screen());
        }

        [Fact]
        public void The_deal_resets_the_table_and_shows_the_head_card_the_hand_and_the_others_counts()
        {
            using var run = new DummyRun();
            // Ready is clicked first so that a has_ready mark exists for the deal to remove.
            run.Click(DummyRun.Panel + "ready_btn", 0.5, DummyRun.Seat + "2/ready_node/has_ready");
            run.Push("dummy-deal");
            // WaitFor returns the screen in which the heap count appeared, and the rest of the
            // checks read that same screen.
            var screen = run.App.WaitFor(DummyRun.Pile + "card_stack_bg/card_stack_label \"37\"");
            // A full dealt hand of 7 face-up cards, matching the 7 shown on the other seat's
            // stack.
            Assert.Equal(7, run.HandCount());
            Assert.Contains(Somchai + "DummySeatCardStack/card_count_label \"7\"", screen);
            Assert.DoesNotContain("has_ready", screen);
            // the head card lies face up beside the heap's backs
            Assert.Contains(DummyRun.Pile + "DummyPoker(Clone)#0/FrontBg/Content/Number", screen);
            Assert.DoesNotContain(DummyRun.Pile + "DummyPoker(Clone)#0/BackBg", screen);
            Assert.Contains(DummyRun.Pile + "DummyPoker(Clone)#1/BackBg", screen);
        }

        [Fact]
        public void Show_2Q_sends_the_choice_and_its_answer_plays_the_award_or_moves_on_to_the_turn()
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            var screen = run.App.WaitFor(DummyRun.Buttons + "middle_btn [button] \"Dummy.show2Q\"");
            Assert.Contains(DummyRun.Panel + "bubble_bg/bubble_text \"Dummy.show2QTip\"", screen);
            screen = run.Click(DummyRun.Buttons + "left_btn", 1.5, DummyRun.Buttons + "left_btn [button] \"Dummy.createCard\"");
            // Declining (left_btn) sends a one-byte body of 0. Accepting below sends 1.
            Assert.Equal(new byte[] { 0 }, run.Sent(0x8410).Last());
            Assert.Contains(DummyRun.Buttons + "left_btn [button] \"Dummy.createCard\"", screen);
            // Four award animation nodes are present after the decline, against three after the
            // accept below.
            Assert.Equal(4, Regex.Matches(screen, "/region_award_anim").Count);

            // The same deal is pushed again to reach a fresh 2Q choice within the same run.
            run.Push("dummy-deal");
            run.App.WaitFor("\"Dummy.show2Q\"");
            run.Click(DummyRun.Buttons + "middle_btn", 1.5, DummyRun.Buttons + "left_btn [button] \"Dummy.createCard\"");
            Assert.Equal(new byte[] { 1 }, run.Sent(0x8410).Last());
            // the Show2Q award played on self's region, whose animations are put away at its end
            Assert.Equal(3, Regex.Matches(run.App.Screen(), "/region_award_anim").Count);
        }

        [Fact]
        public void Draw_adds_the_drawn_card_and_Create_lays_the_meld_of_pile_and_hand_only_with_both_and_three_cards()
        {
            using var run = new DummyRun();
            run.Turn();
            // A scripted turn packet for self in place of the one from the deal. With it, the
            // middle (draw) button must be disabled.
            run.Push("[{'cmd':'0x9412','fields':[['u32',10001],['u8',3],['u8',0],['u8',1],['u8',55],['u8',0],['u8',1],['u8',7],"
                + "['u8',34],['u8',76],['u8',53],['u8',54],['u8',25],['u8',41],['u8',73],['u8',15],['u8',0]]}]");
            Assert.Contains(DummyRun.Buttons + "middle_btn [button, disabled] \"Dummy.ruqCard\"", run.App.Screen());
            // A new deal restarts the round, so the draw below starts from a 7-card hand.
            run.Turn();
            // Drawing sends one 0x8414 and grows the hand from 7 to 8, with Discard still
            // disabled.
            run.Click(DummyRun.Buttons + "middle_btn", 1.5, DummyRun.Buttons + "right_btn [button, disabled] \"Dummy.discard\"");
            Assert.Single(run.Sent(0x8414));
            Assert.Equal(8, run.HandCount());
            Assert.Contains(DummyRun.Buttons + "right_btn [button, disabled] \"Dummy.discard\"", run.App.Screen());

            run.Turn();
            // Opens the Create selection. Cards left out of the recommendation carry a PokerCover,
            // so the indexes missing from the list below are the picked ones.
            var screen = run.Click(DummyRun.Buttons + "left_btn");
            // the recommendation: ♥5 ♥6 of the hand (second and third) and the head card, the rest covered
            Assert.Equal(new[] { "#0", "#3", "#4", "#5", "#6" },
                Regex.Matches(screen, Regex.Escape(DummyRun.Hand) + @"(#\d)/PokerCover").Select(m => m.Groups[1].Value));
            Assert.Contains(DummyRun.Buttons + "middle_btn [button] \"Dummy.createCard\"", screen);
            // Deselecting one recommended card disables Create, and the next click selects it
            // again. The same is then done with the pile's head card.
            Assert.Contains(DummyRun.Buttons + "middle_btn [button, disabled]", run.Click(DummyRun.Hand + "#1"));
            Assert.Contains(DummyRun.Buttons + "middle_btn [button] \"Dummy.createCard\"", run.Click(DummyRun.Hand + "#1"));
            Assert.Contains(DummyRun.Buttons + "middle_btn [button, disabled]", run.Click(DummyRun.Pile + "DummyPoker(Clone)#0"));
            run.Click(DummyRun.Pile + "DummyPoker(Clone)#0");
            // Confirming sends a single 0x8416 with the body checked below, and the hand falls
            // from 7 to 5 as two hand cards go into the meld.
            screen = run.Click(DummyRun.Buttons + "middle_btn", 2.5, Self + "player_info_bg/score_label \"65\"");
            Assert.Equal(new byte[] { 2, 53, 54, 1, 55 }, run.Sent(0x8416).Single());
            Assert.Equal(5, run.HandCount());
            // The new meld on self's region shows three face-up cards: two from the hand and the
            // head card.
            Assert.Equal(3, Regex.Matches(screen, @"controller_node/DummyController\(Clone\)/DummyPoker\(Clone\)#\d/FrontBg/Content/Number").Count);
            // the meld's 15 and the head card's award of 50, then the turn goes on
            Assert.Contains(Self + "player_info_bg/score_label \"65\"", screen);
            Assert.Contains(DummyRun.Buttons + "left_btn [button] \"Dummy.layCard\"", screen);
        }

        [Fact]
        public void Lay_and_add_to_a_meld_are_offered_after_a_create_and_send_the_chosen_cards_and_Complete_sends_the_last()
        {
            using var run = new DummyRun();
            run.Turn();
            // a draw before any create of this round: the nines could be laid, but Lay is off
            run.Push("[{'cmd':'0x9414','fields':[['u32',10001],['u8',3],['u8',36],['u8',8],['u8',1],['u8',0],['u8',56],"
                + "['u8',34],['u8',76],['u8',53],['u8',54],['u8',25],['u8',41],['u8',73],['u8',56],['u8',0]]}]");
            Assert.Contains(DummyRun.Buttons + "left_btn [button, disabled] \"Dummy.layCard\"", run.App.Screen());

            // A new deal and turn, followed by a create, so that Lay becomes available.
            run.Turn();
            run.Create();
            run.Click(DummyRun.Buttons + "left_btn");
            // Lay sends the three cards in one 0x8418, and the hand falls from 5 to 2.
            var screen = run.Click(DummyRun.Buttons + "middle_btn", 1, Self + "player_info_bg/score_label \"92\"");
            Assert.Equal(new byte[] { 3, 25, 41, 73 }, run.Sent(0x8418).Single());
            Assert.Equal(2, run.HandCount());
            // The laid set becomes the second meld, with its third card face up at index #2.
            Assert.Contains("DummyController(Clone)#1/DummyPoker(Clone)#2/FrontBg", screen);
            run.Click(DummyRun.Hand + "#0"); // ♣2 goes
            // The wait ends once no button path is left on screen, that is, once self's turn is
            // over.
            run.Click(DummyRun.Buttons + "right_btn", 1, hidden: DummyRun.Buttons);

            // Hand counts through the rest of this test: 2 after the lay, 1 after the discard
            // above, 2 after the draw below, and 1 after the add.
            run.Push("dummy-turn");
            run.Click(DummyRun.Buttons + "middle_btn", 1.5, DummyRun.Buttons + "right_btn [button, disabled] \"Dummy.discard\"");
            // A second middle click switches from Draw to add-to-meld mode, whose label reads
            // saveCard.
            screen = run.Click(DummyRun.Buttons + "middle_btn");
            Assert.Contains(DummyRun.Buttons + "middle_btn [button] \"Dummy.saveCard\"", screen);
            // The first meld's region index is not fixed, so its path prefix is taken from the
            // screen rather than hard-coded.
            var meld = Regex.Match(screen, @"UIDummy/region_layer/DummyRegionController\(Clone\)#\d/controller_node/DummyController\(Clone\)#0/").Value;
            // Clicking a card of that meld sends a single 0x841A, and the meld grows to four
            // cards.
            screen = run.Click(meld + "DummyPoker(Clone)#0", 1.5, Self + "player_info_bg/score_label \"97\"");
            Assert.Equal(new byte[] { 56, 3, 1 }, run.Sent(0x841A).Single());
            Assert.Contains(meld + "DummyPoker(Clone)#3/FrontBg", screen);
            Assert.Equal(1, run.HandCount());

            // With one card left, the left button offers Complete. It sends that last card as the
            // body of a 0x841C.
            Assert.Contains(DummyRun.Buttons + "left_btn [button] \"Dummy.huCard\"", screen);
            run.Click(DummyRun.Buttons + "left_btn", 0.5, hidden: DummyRun.Buttons);
            Assert.Equal(new byte[] { 76 }, run.Sent(0x841C).Last());
            Assert.Equal(1, run.HandCount()); // the round's last card stays to be shown
        }

        [Fact]
        public void Discard_sends_the_one_selected_card_after_the_warning_for_a_card_that_could_be_melded()
        {
            // The login answer places the table mid-round in status 9 with three cards in self's
            // hand.
            using var run = new DummyRun(DummyRun.Playing(9, 29, 56, 76));
            var screen = run.App.WaitFor(DummyRun.Buttons + "right_btn [button, disabled] \"Dummy.discard\"");
            Assert.Equal(3, run.HandCount());
            // ♥8 could go to the run ♥5-7: the warning, and Discard waits a second
            screen = run.Click(DummyRun.Hand + "#0", 0.2);
            Assert.Contains(DummyRun.Panel + "bubble_bg/bubble_text \"Dummy.discarsdDummyCard\"", screen);
            Assert.Contains(DummyRun.Buttons + "right_btn [button, disabled]", screen);
            // Discard stays disabled for about a second after the warning, and this wait lets it
            // become enabled.
            run.App.Wait(1);
            Assert.Contains(DummyRun.Buttons + "right_btn [button]", run.App.Screen());

            screen = run.Click(DummyRun.Hand + "#2"); // ♦K, after ♥8 and ♠Q
            Assert.DoesNotContain("bubble_text", screen);
            run.Click(DummyRun.Buttons + "right_btn", 1, hidden: DummyRun.Buttons);
            // The body is the single value the Playing list gave for the selected card.
            Assert.Equal(new byte[] { 29 }, run.Sent(0x841C).Single());
            Assert.Equal(2, run.HandCount());
            Assert.DoesNotContain(DummyRun.Buttons, run.App.Screen());
        }

        [Fact]
        public void Auto_complete_offered_at_a_turn_sends_0x8440_or_cancel_brings_the_turn_back()
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            // The same offer is pushed twice, first to decline it and then to accept it.
            const string offer = "[{'cmd':'0x9412','fields':[['u32',10001],['u8',3],['u8',37],['u8',1],['u8',55],['u8',0],['u8',1],['u8',7],"
                + "['u8',34],['u8',76],['u8',53],['u8',54],['u8',25],['u8',41],['u8',73],['u8',15],['u8',1],"
                + "['u8',2],['u8',53],['u8',54],['u8',1],['u8',55],['u8',1],['u8',55],['u8',1],['u8',3],['u8',25],['u8',41],['u8',73],['u8',0],['u8',76]]}]";
            run.Push(offer);
            var screen = run.App.WaitFor(DummyRun.Buttons + "middle_btn [button] \"Dummy.contentWin\"");
            // Declining sends no 0x8440 and puts back the turn's own Create and Draw buttons.
            screen = run.Click(DummyRun.Buttons + "left_btn");
            Assert.Contains(DummyRun.Buttons + "left_btn [button] \"Dummy.createCard\"", screen);
            Assert.Contains(DummyRun.Buttons + "middle_btn [button] \"Dummy.ruqCard\"", screen);
            Assert.Empty(run.Sent(0x8440));

            run.Push(offer);
            run.App.WaitFor("\"Dummy.contentWin\"");
            // The screen is taken one second after the accept click. The 0x8440 may arrive later,
            // so it is awaited separately.
            screen = run.Click(DummyRun.Buttons + "middle_btn", 1);
            run.App.WaitUntil(() => run.Sent(0x8440).Any(), 10, "0x8440");
            Assert.Single(run.Sent(0x8440));
            Assert.DoesNotContain(DummyRun.Buttons, screen);
        }

        [Fact]
        public void An_auto_complete_offer_left_until_the_round_ends_leaves_no_preview_card_in_the_next_hand()
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            run.Push("[{'cmd':'0x9412','fields':[['u32',10001],['u8',3],['u8',37],['u8',1],['u8',55],['u8',0],['u8',1],['u8',7],"
                + "['u8',34],['u8',76],['u8',53],['u8',54],['u8',25],['u8',41],['u8',73],['u8',15],['u8',1],"
                + "['u8',2],['u8',53],['u8',54],['u8',1],['u8',55],['u8',1],['u8',55],['u8',1],['u8',3],['u8',25],['u8',41],['u8',73],['u8',0],['u8',76]]}]");
            run.App.WaitFor(DummyRun.Buttons + "middle_btn [button] \"Dummy.contentWin\"");
            Assert.Equal(8, run.HandCount()); // the preview adds the pile's ♥7
            // A settle count-down of 1 second moves the client on by itself, and the next table is
            // recognised by a player's name.
            run.Push(DummyRun.Even(1));
            run.App.WaitFor("name_label \"Malee\"");
            run.Push("dummy-deal");
            run.App.Wait(2);
            // After a new deal the hand is back to 7, so the previewed eighth card did not carry
            // over.
            Assert.Equal(7, run.HandCount());
        }

        [Fact]
        public void The_round_end_plays_the_awards_and_opens_the_result_self_first_and_Start_plays_on_at_another_table()
        {
            // Status 9 with a single card in hand, so the scripted 0x841c answer below completes
            // the round.
            using var run = new DummyRun(DummyRun.Playing(9, 76));
            run.App.WaitFor(DummyRun.Buttons + "left_btn");
            // The file name 4c is 76 in hex, the one card in the hand. Double quotes are turned
            // back into single ones so that Push's Q restores them.
            run.Push(System.IO.File.ReadAllText(System.IO.Path.Combine(run.Data, "tcp/0x841c/4c.json")).Replace('"', '\''));
            run.Push("dummy-over");
            const string result = "UIDummyResult/content_mask/MainResultPanel/";
            var screen = run.App.WaitFor("== UIDummyResult ==");
            Assert.Contains(result + "DummyResultDetailedItem/palyer_info_node/name_label \"Guest 10001\"", screen);
            Assert.Contains(result + "DummyResultDetailedItem/palyer_info_node/score_label \"+147\"", screen);
            Assert.Contains(result + "DummyResultDetailedItem/palyer_info_node/win_chips_label \"2K\"", screen);
            Assert.Contains("DummyList/DummyResultDummyItem(Clone)#1/score_label \"+27\"", screen);
            Assert.Contains("AwardPackList/DummyResultAwardPunishPackItem(Clone)#2/score_label \"+50\"", screen);
            Assert.Contains(result + "result_brief_list/DummyResultBriefItem(Clone)#0/player_info_node/name_label \"Somchai\"", screen);
            Assert.Contains(result + "result_brief_list/DummyResultBriefItem(Clone)#0/player_info_node/score_label \"-95\"", screen);
            Assert.Contains(result + "result_brief_list/DummyResultBriefItem(Clone)#0/player_info_node/lose_chips_label \"-2K\"", screen);
            Assert.Contains("ResultInfoPanel/DummyResultDetailedItem(Clone)#0/palyer_info_node/Scroll View/Viewport/Content/AwardPackList/DummyResultAwardPunishPackItem(Clone)/score_label \"-50\"", screen);
            // The count-down reads anywhere from 14 to 10, depending on how long the steps above
            // took.
            Assert.Matches("UIDummyResult/result_countdown_bg/result_countdown_label \"1[0-4]\"", screen);

            // Start sends one 0x8404 and one 0x8402 and lands at another table.
            run.Click("UIDummyResult/start_btn", 2);
            run.App.WaitFor("name_label \"Malee\"");
            Assert.Single(run.Sent(0x8404));
            Assert.Single(run.Sent(0x8402));
            Assert.DoesNotContain("== UIDummyResult ==", run.App.Screen());
        }

        [Fact]
        public void A_result_without_an_earlier_rounds_player_shows_the_slot_as_an_empty_seat()
        {
            using var run = new DummyRun(DummyRun.Playing(9, 76));
            run.App.WaitFor(DummyRun.Buttons + "left_btn");
            run.Push(System.IO.File.ReadAllText(System.IO.Path.Combine(run.Data, "tcp/0x841c/4c.json")).Replace('"', '\''));
            run.Push("dummy-over");
            const string brief = "UIDummyResult/content_mask/MainResultPanel/result_brief_list/DummyResultBriefItem(Clone)#0/";
            Assert.Contains(brief + "player_info_node/name_label \"Somchai\"", run.App.WaitFor("== UIDummyResult =="));
            run.Click("UIDummyResult/start_btn", 2);
            run.App.WaitFor("name_label \"Malee\"");

            // In the next round's result, the earlier round's player no longer fills the brief
            // slot, which shows only null_avatar_icon.
            run.Push("dummy-deal");
            run.Push(DummyRun.Even(15));
            var screen = run.App.WaitFor("== UIDummyResult ==");
            Assert.DoesNotContain(brief + "player_info_node", screen);
            Assert.Contains(brief + "null_avatar_icon", screen);
        }

        [Fact]
        public void The_result_count_down_plays_on_at_another_table_and_Return_leaves_to_the_table_list()
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            // Even(1) lets the count-down run out by itself, and that sends the single 0x8402.
            run.Push(DummyRun.Even(1));
            run.App.WaitFor("== UIDummyResult ==");
            run.App.WaitFor("name_label \"Malee\"");
            Assert.Single(run.Sent(0x8402));

            run.Push("dummy-deal");
            // Even(15) leaves time to click Return before the count-down ends. Return brings
            // 0x8404 to two in total for this run.
            run.Push(DummyRun.Even(15));
            run.App.WaitFor("UIDummyResult/return_btn [button]");
            run.Click("UIDummyResult/return_btn", 1);
            run.App.WaitFor("== UIDummyTableList ==");
            Assert.Equal(2, run.Sent(0x8404).Length);
            Assert.DoesNotContain("== UIDummy ==", run.App.Screen());
        }

        [Fact]
        public void Trust_covers_the_table_for_self_and_a_tap_cancels_it_and_marks_another_players_seat()
        {
            using var run = new DummyRun();
            // Two 0x9428 packets in one script, and Push waits for both of them. The one for seat
            // 1 marks that seat, while the one for self's seat covers the whole table instead.
            run.Push("[{'cmd':'0x9428','fields':[['u32',20002],['u8',1],['u8',1]]},{'cmd':'0x9428','fields':[['u32',10001],['u8',3],['u8',1]]}]");
            var screen = run.App.Screen();
            Assert.Contains("UIDummy/click_layer/dummy_trust_cover [button]", screen);
            Assert.Contains(Somchai + "trust_anim", screen);
            Assert.DoesNotContain(Self + "trust_anim", screen);
            run.Click("UIDummy/click_layer/dummy_trust_cover");
            // The tap's 0x842A may be sent after Click's wait, so it is polled for.
            run.App.WaitUntil(() => run.Sent(0x842A).Any(), 10, "0x842A");
            Assert.Single(run.Sent(0x842A));
            Assert.DoesNotContain("dummy_trust_cover", run.App.Screen());
        }

        [Fact]
        public void Return_leaves_when_not_playing_a_server_logout_shows_its_reason_and_Switch_enters_another_table()
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            run.Click("UIDummy/operate_layer/room_menu_btn");
            // App.Run reports a disabled target rather than clicking it. During a round, Return is
            // disabled.
            Assert.StartsWith("disabled", run.App.Run("click " + DummyRun.Menu + "return_btn"));
            run.Push(DummyRun.Even(15));
            run.App.WaitFor("== UIDummyResult ==");
            run.Click(DummyRun.Menu + "return_btn", 1);
            run.App.WaitFor("== UIDummyTableList ==");
            Assert.Single(run.Sent(0x8404));

            run.Click("UIDummyTableList/PlayNowBtn");
            run.App.WaitFor("name_label \"Guest 10001\"");
            // A 0x9404 for self with reason 5, pushed while at the table, shows the serverStop
            // dialog over the table list.
            run.Push("[{'cmd':'0x9404','fields':[['u32',10001],['u8',3],['i16',5]]}]");
            var screen = run.App.WaitFor("UIDialogNormal/content/dialogText \"Common.serverStop\"");
            Assert.Contains("== UIDummyTableList ==", screen);
            run.Click("UIDialogNormal/content/btns/confirmBtn");

            run.Click("UIDummyTableList/PlayNowBtn");
            run.App.WaitFor("name_label \"Guest 10001\"");
            run.Click("UIDummy/operate_layer/room_menu_btn");
            // Switch sends a second 0x8404 and the run's only 0x8402, whose big-endian u32 at
            // offset 4 must be 2.
            run.Click(DummyRun.Menu + "switch_btn", 2);
            run.App.WaitFor("name_label \"Malee\"");
            Assert.Equal(2, run.Sent(0x8404).Length);
            Assert.Equal(2u, System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(run.Sent(0x8402).Single().AsSpan(4)));
        }

        [Fact]
        public void An_auto_leave_toggled_during_the_round_leaves_after_the_result()
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            run.Click("UIDummy/operate_layer/room_menu_btn");
            // The Toggle is clicked directly through App, which is not followed by a wait.
            run.App.Click(DummyRun.Menu + "return_btn/Toggle");
            var screen = run.App.Screen();
            Assert.Contains("UICenterTip/content/contentText \"Common.autoLogoutTips\"", screen);
            Assert.Contains("UIDummy/operate_layer/AutoOperateIcon", screen);
            run.Push(DummyRun.Even(15));
            run.App.WaitFor("== UIDummyResult ==");
            // No 0x8404 is sent while the result is still showing. The one 0x8404 is sent only
            // once the client returns to the table list.
            Assert.Empty(run.Sent(0x8404));
            run.App.WaitFor("== UIDummyTableList ==");
            Assert.Single(run.Sent(0x8404));
        }

        [Fact]
        public void Other_players_sit_down_at_seats_1_to_4_and_stand_up_by_their_logout()
        {
            using var run = new DummyRun();
            // Seat 2 appears at index 1 and seat 4 at index 3, while the seat 5 player is never
            // shown. 0x9432 also seats a player.
            run.Push("[{'cmd':'0x9424','fields':[['u32',20004],['u8',2],['str','m'],['u32',0],['str','Niran'],['u64',100000],['u64',100000],['str',''],['u16',0],['u8',0],['u32',0],['u32',0],['u32',0],['u8',0]]},"
                + "{'cmd':'0x9432','fields':[['u32',20005],['u8',4],['str','f'],['u8',0],['u32',0],['str','Ploy'],['str',''],['u16',0],['u32',0],['u32',0],['u32',0],['u64',90000]]},"
                + "{'cmd':'0x9424','fields':[['u32',20006],['u8',5],['str','m'],['u32',0],['str','Ghost'],['u64',100000],['u64',100000],['str',''],['u16',0],['u8',0],['u32',0],['u32',0],['u32',0],['u8',0]]}]");
            var screen = run.App.Screen();
            Assert.Contains(DummyRun.Seat + "1/content_node/player_info_bg/name_label \"Niran\"", screen);
            Assert.Contains(DummyRun.Seat + "3/content_node/player_info_bg/name_label \"Ploy\"", screen);
            Assert.DoesNotContain("Ghost", screen);
            run.Click(DummyRun.Seat + "1/content_node/AvatarButton", 1);
            run.App.WaitFor("== UIRoomProfile ==");
            run.Click("UIRoomProfile/close_btn");

            // A 0x9404 for the seat 2 player, with reason 0, empties that seat, so tapping its
            // avatar no longer opens a profile.
            run.Push("[{'cmd':'0x9404','fields':[['u32',20004],['u8',2],['i16',0]]}]");
            run.App.Wait(1);
            run.Click(DummyRun.Seat + "1/content_node/AvatarButton", 1);
            Assert.DoesNotContain("== UIRoomProfile ==", run.App.Screen()); // the seat is empty
        }

        [Fact]
        public void When_the_server_closes_the_game_link_the_client_logs_in_again_and_restores_the_round()
        {
            using var run = new DummyRun();
            // The new login answer is written before the link is closed, so the client's second
            // 0x8400 gets this mid-round table.
            run.Write("tcp/0x8400.json", DummyRun.Playing(9, 56, 76));
            run.Server.CloseGame();
            // The restored round shows a 2-card hand, score 92, a heap of 36 and the laid meld,
            // all taken from the Playing script.
            var screen = run.App.WaitFor(DummyRun.Buttons + "middle_btn [button] \"Dummy.saveCard\"");
            Assert.Equal(2, run.Sent(0x8400).Length);
            Assert.Equal(2, run.HandCount());
            Assert.Contains(Self + "player_info_bg/score_label \"92\"", screen);
            Assert.Contains(Somchai + "DummySeatCardStack/card_count_label \"7\"", screen);
            Assert.Contains(DummyRun.Pile + "card_stack_bg/card_stack_label \"36\"", screen);
            Assert.Contains("controller_node/DummyController(Clone)#1/DummyPoker(Clone)#2/FrontBg", screen);
        }

        [Fact]
        public void The_side_buttons_open_the_rules_settings_shop_lucky_card_and_rank_windows_and_the_room_task_shows()
        {
            using var run = new DummyRun();
            // The lucky card task's progress comes from its own request, so it is awaited
            // separately from the rank count.
            run.App.WaitFor("UIRoomLuckyCardTask/content/taskPanel/extendPanel/processText \"1/3\""); // its own request's answer
            var screen = run.App.WaitFor("ActivityEnterNode/RoomRankActivityEnter/Text \"12\"");
            Assert.Contains("UIRoomLuckyCardTask/content/taskPanel/extendPanel/taskName \"Play 3 rounds\"", screen);

            run.Click("UIDummy/operate_layer/room_menu_btn");
            run.Click(DummyRun.Menu + "help_btn", 1);
            run.Click("UIDummyTableRule/bg/top_tab_group/rule_tab_btn");
            Assert.Contains("UIDummyTableRule/bg/rule_node/Content/DummyTableRuleItem#4/rule_title_btn/title_lable \"Dummy.tableRuleTitle5\"", run.App.Screen());
            run.Click("UIDummy/operate_layer/room_menu_btn");
            run.Click(DummyRun.Menu + "setting_btn", 1);
            run.App.WaitFor("== UISetting ==");
            run.Click("UIDummy/operate_layer/shopBtn", 1);
            run.App.WaitFor("== UIPayment ==");
            run.Click("UIDummy/operate_layer/ActivityEnterNode/RoomLuckyCardBtnIcon", 1);
            run.App.WaitFor("== UILuckyCard ==");
            run.Click("UIDummy/operate_layer/ActivityEnterNode/RoomRankActivityEnter", 1);
            run.App.WaitFor("== UIRankActivity ==");
            // The rank window's last HTTP request must carry gameType 2.
            Assert.Equal("2", run.Server.HttpRequests.Last(r => r.Path == "integralRank/getGameRank").Form["gameType"]);
        }
    }
}
