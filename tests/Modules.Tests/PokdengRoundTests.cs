/*
 * Drives the game client through a Pokdeng table from start to finish. Each test builds a
 * PokdengRun and enters a table, seated or not. It then pushes server packets, or rewrites the
 * scripted reply to a request in the run's data, and waits on the rendered screen text. Requests
 * the client sent are read back by command number through run.Sent. A reply written with
 * ServerData.Write only takes effect for requests sent after it, so each write comes before the
 * click that triggers the request. Login and Player build the 0x9000 field list that
 * PokdengRun.Packet turns into a packet.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Modules.Tests
{
    /// <summary>
    /// A round of Pokdeng at the table, as the guest plays it against the server stand-in: the requests are answered by
    /// the default data's scripts (tcp/0x80xx.json), and what the guest waits for is pushed (push/pokdeng-*.json).
    /// </summary>
    public class PokdengRoundTests
    {
        const string Self = "UIPokdeng/seatLayer/SelfPokdengSeat/";
        const string Banker = "UIPokdeng/seatLayer/BankerPokdengSeat/";
        const string Panel = "UIPokdeng/operateLayer/ControlPanel/";
        const string Menu = "UIPokdeng/operateLayer/RoomDownMenuPanel/menuPanel/";
        const string Squeeze = "UIPokdeng/drawLayer/drawCardPanel/";
        /// <summary>
        /// The trailing space is there because a screen line shows a node's path, then a space,
        /// then its quoted text; appending a quoted value such as "\"5\"" matches that node showing
        /// exactly that text.
        /// </summary>
        const string CardType = "infoNode/showPoker/cardTypeNode/cardType/cardTypeText ";
        const string Dialog = "UIDialogNormal/content/";
        /// <summary>
        /// Ends in a space for the same reason as CardType, so Tip + "\"key\"" matches one top tip
        /// with that text.
        /// </summary>
        const string Tip = "UITopTip/Text ";
        /// <summary>
        /// Waiting for this line is how the tests know the guest has been seated, because the own
        /// seat only shows the guest's name once it exists.
        /// </summary>
        const string SelfName = Self + "infoNode/userInfo/userName \"Guest 10001\"";

        /// <summary>
        /// Other seats are numbered in their path. Seat(5) is "UIPokdeng/seatLayer/PokdengSeat5/",
        /// and callers append the child path to it.
        /// </summary>
        static string Seat(int n) => "UIPokdeng/seatLayer/PokdengSeat" + n + "/";

        /// <summary>A player of a 0x9000: uid, name, chips, seat, bet and status, then the fields that status carries.</summary>
        static object[] Player(int uid, string name, long chips, int seat, long bet, int status, params object[] fields) =>
            new object[] { "u32", uid, "str", "m", "u32", 0, "str", name, "u64", chips, "u64", chips, "str", "", "u16", 0, "u8", seat, "u8", 0, "u8", 1, "u64", bet, "u8", status }
                .Concat(fields).ToArray();

        /// <summary>The 0x9000 of table 1 (blind 1000, minimum buy-in 50K) in that game status, with the players and the
        /// banker's seat (254: the system banker).</summary>
        static string Login(int gameStatus, int bankerSeat, long minPreempt, params object[][] players) => PokdengRun.Packet("0x9000", new object[]
            {
                "u32", 902, "u32", 1, "u8", 0, "u8", 0, "u8", 9, "u64", 50000, "u64", 1000, "u8", bankerSeat, "u8", 10, "u8", 10, "u8", gameStatus, "u8", players.Length,
            }.Concat(players.SelectMany(p => p))
            .Concat(bankerSeat == 254 ? new object[] { "u8", 1, "u32", 88888, "u8", 254, "u8", 1 } : new object[] { "u8", 0 })
            .Concat(new object[] { "u32", 0, "u32", 0, "u64", minPreempt, "u8", 5, "u8", 5 })
            .Concat(players.SelectMany(p => new object[] { "u32", p[1], "u32", 0, "u32", 0, "u32", 0 }))
            .Concat(new object[] { "u8", 0, "i64", 0 }).ToArray());

        /// <summary>
        /// Reads a big-endian 16-bit count at offset 0 and decodes count − 1 bytes from offset 2,
        /// so the count takes in one byte after the text. For "guest-10001-key" (15 characters) the
        /// count is 16, and bytes 2 to 16 are decoded.
        /// </summary>
        static string Str(byte[] body) => Encoding.UTF8.GetString(body, 2, BinaryPrimitives.ReadInt16BigEndian(body) - 1);

        /// <summary>
        /// Reads from the default data directory, not from the run's own copy. A test that patches
        /// text this way starts from the unmodified defaults even if the run's copy was already
        /// changed.
        /// </summary>
        static string Data(string file) => File.ReadAllText(Path.Combine(GameServer.StandInServer.DefaultDataDir, file));

        /// <summary>
        /// Enters without sitting. The optional text goes to the PokdengRun constructor; the tests
        /// pass either a Login packet or a patched tcp/0x8000.json here.
        /// </summary>
        static PokdengRun AtTable(string login = null) => new PokdengRun(login).Enter();

        /// <summary>At the table of the default data, seated by "sit down" at seat 0.</summary>
        static PokdengRun Seated() => new PokdengRun().Enter(seated: true);

        /// <summary>
        /// The menu panel's buttons are only reached after the room menu button opens it, so the
        /// two clicks must stay in this order.
        /// </summary>
        static void OpenMenu(PokdengRun run, string button)
        {
            run.App.Click("UIPokdeng/operateLayer/roomMenuBtn");
            run.App.Click(Menu + button);
        }

        /// <summary>The bet clock, and a bet of 5K.</summary>
        static void Bet(PokdengRun run)
        {
            run.Server.Push("pokdeng-bet");
            run.App.WaitFor(Panel + "betBtns/betBtn_2 [button] \"5K\"");
            run.App.Click(Panel + "betBtns/betBtn_2");
            // Waiting for the bet value means callers only continue once the bet is shown on the
            // table.
            run.App.WaitFor("UIPokdeng/betLayer/SelfPokdengBet/betValue \"5K\"");
        }

        [Fact]
        public void Tapping_an_empty_seat_or_sit_down_seats_the_guest_and_standing_up_frees_the_seat()
        {
            // AtTable leaves the guest standing, so every seat still offers its empty node.
            using var run = AtTable();
            run.App.Click(Seat(5) + "emptyNode");
            var screen = run.App.WaitFor(SelfName);
            Assert.Equal(4, run.Sent(0x803c).Single()[0]);
            Assert.Contains(Panel + "preemptBankerBtn [button]", screen);
            Assert.DoesNotContain(Seat(1) + "emptyNode", screen);
            Assert.DoesNotContain(Panel + "sitDownTips", screen);

            OpenMenu(run, "standUpBtn"); // within the seat's 0.5 s appear animation
            screen = run.App.WaitFor(Panel + "sitDownTips/sitDownBtn [button]");
            run.App.Wait(0.5);
            Assert.DoesNotContain("NullReferenceException", run.App.Log);
            // Standing up sends 0x803a with the guest key as a length-prefixed string, which Str
            // decodes.
            Assert.Equal("guest-10001-key", Str(run.Sent(0x803a).Single()));
            Assert.DoesNotContain(Self, screen);
            Assert.Contains(Seat(1) + "emptyNode [button]", screen);

            run.App.Click(Panel + "sitDownTips/sitDownBtn");
            run.App.WaitFor(SelfName);
            // Index 1 is the second sit-down request, sent by the sit-down button rather than by a
            // seat tap.
            Assert.Equal(0, run.Sent(0x803c)[1][0]);
            run.Push(PokdengRun.Packet("0x903a", "u32", 10001, "u8", 0, "u16", 2)); // stood up for timing out
            screen = run.App.WaitFor(Dialog + "dialogText \"Pokdeng.standUpTimeOut\"");
            Assert.DoesNotContain(Self, screen);
        }

        [Theory]
        [InlineData(10017, "Bankrupt.bankruptTips")]
        [InlineData(10008, "Pokdeng.chipToMuchTips")]
        public void A_refused_sit_down_raises_the_bankrupt_check_or_the_too_many_chips_dialog(int code, string text)
        {
            using var run = AtTable();
            // Swaps the sit-down reply for a 0x903d refusal before the tap. The u16 code picks the
            // dialog: 10017 gives the bankrupt tips and 10008 the too-many-chips tips.
            ServerData.Write(run.Data, "tcp/0x803c.json", Encoding.UTF8.GetBytes(PokdengRun.Packet("0x903d", "u16", code, "str", "refused")));
            run.App.Click(Seat(1) + "emptyNode");
            var screen = run.App.WaitFor(Dialog + "dialogText \"" + text + "\"");
            // A refused sit-down must leave no own seat behind.
            Assert.DoesNotContain(Self, screen);
        }

        /// <summary>
        /// Each bet button sends its own command. betBtn_2 and repeatBetBtn send 5,000 with 0x8008
        /// and 0x806a, and maxBetBtn sends 100,000 with 0x806c.
        /// </summary>
        [Theory]
        [InlineData("betBtn_2", 0x8008, 5000, "5K")]
        [InlineData("repeatBetBtn", 0x806a, 5000, "5K")]
        [InlineData("maxBetBtn", 0x806c, 100000, "100K")]
        public void The_bet_clock_offers_the_bets_and_a_bet_moves_the_chips_hides_the_panel_and_locks_leaving(string button, ushort cmd, long chips, string label)
        {
            using var run = Seated();
            run.Server.Push("pokdeng-bet");
            // Waiting for the last bet button means the full row has been built before the other
            // buttons are checked.
            var screen = run.App.WaitFor(Panel + "betBtns/betBtn_4 [button] \"50K\"");
            Assert.Contains("UIPokdeng/infoLayer/clock/time \"00:00:10\"", screen);
            Assert.Contains(Panel + "betBtns/repeatBetBtn [button]", screen);
            Assert.Contains(Panel + "betBtns/maxBetBtn [button]", screen);
            Assert.Contains(Menu + "returnBtn [button]", screen);

            run.App.Click(Panel + "betBtns/" + button);
            screen = run.App.WaitFor("UIPokdeng/betLayer/SelfPokdengBet/betValue \"" + label + "\"");
            // The first eight bytes of the sent body hold the bet as a big-endian int64. For
            // maxBetBtn that is 100000, shown on screen as "100K".
            Assert.Equal(chips, BinaryPrimitives.ReadInt64BigEndian(run.Sent(cmd).Single()));
            Assert.Contains("UIPokdeng/potLayer/PokdengPot(Clone)/chipValue", screen);
            // After a bet the bet row and the clock close, and the return and stand-up buttons
            // stay but become disabled, so the guest cannot leave mid-round.
            Assert.DoesNotContain(Panel + "betBtns", screen);
            Assert.DoesNotContain("UIPokdeng/infoLayer/clock", screen);
            Assert.Contains(Menu + "returnBtn [button, disabled]", screen);
            Assert.Contains(Menu + "standUpBtn [button, disabled]", screen);
        }

        [Fact]
        public void The_deal_gives_every_seat_two_cards_and_a_squeeze_by_drag_shows_the_card_type()
        {
            using var run = Seated();
            Bet(run);
            run.Server.Push("pokdeng-deal");
            var screen = run.App.WaitFor(Squeeze + "drawNowBtn [button]");
            // Seat 3, seat 6 and the banker each show dealPoker/1 and no dealPoker/2. The guest's
            // own cards are instead on the squeeze panel, as one PokdengPoker1.
            foreach (var seat in new[] { Seat(3), Seat(6), Banker })
            {
                Assert.Contains(seat + "infoNode/dealPoker/1", screen);
                Assert.DoesNotContain(seat + "infoNode/dealPoker/2", screen);
            }
            Assert.Contains(Squeeze + "PokdengPoker1", screen);
            Assert.DoesNotContain(Squeeze + "PokdengPoker2", screen);
            // The prefix "00:00:0" only matches a clock showing under ten seconds.
            Assert.Contains("UIPokdeng/infoLayer/clock/time \"00:00:0", screen);
            Assert.Contains(Seat(3) + "infoNode/userInfo/downTime", screen);

            // The drag is retried until the command returns an empty string, for up to 5 s,
            // because it fails while the card back is not yet draggable. The 80-unit drag reveals
            // the card.
            run.App.WaitUntil(() => run.App.Run("drag " + Squeeze + "cardBack 80 0") == "", 5, "the card back to follow a drag");
            screen = run.App.WaitFor(Self + CardType + "\"5\"");
            run.App.WaitUntil(() => run.Sent(0x8068).Any(), 5, "the squeeze's report (0x8068)");
            Assert.Single(run.Sent(0x8068));
            Assert.DoesNotContain(Squeeze, screen);
            Assert.Contains(Panel + "autoBtns/autoAskPokerBtn [toggle off]", screen);

            // 0x9068 for uid 20001 (Somchai, at seat 3) ends that seat's count-down.
            run.Push(PokdengRun.Packet("0x9068", "u32", 20001, "u8", 1));
            run.App.WaitUntil(() => !run.App.Screen().Contains(Seat(3) + "infoNode/userInfo/downTime"), 5, "Somchai's count-down to stop");
        }

        [Fact]
        public void Asking_for_a_third_card_gives_a_second_squeeze_and_the_others_draw_stand_or_pok()
        {
            using var run = Seated();
            Bet(run);
            run.Server.Push("pokdeng-deal");
            run.App.WaitFor(Squeeze + "drawNowBtn [button]");
            // The draw-now button finishes the squeeze without a drag.
            run.App.Click(Squeeze + "drawNowBtn");
            run.App.WaitFor(Self + CardType + "\"5\"");
            // The third-card question only makes sense once the first draw time is over. The wait
            // allows up to 10 s for the clock to disappear.
            run.App.WaitUntil(() => !run.App.Screen().Contains("UIPokdeng/infoLayer/clock"), 10, "the draw time to run out");

            run.Server.Push("pokdeng-ask");
            var screen = run.App.WaitFor(Panel + "askPokerBtns/askPokerBtn [button]");
            Assert.Contains(Panel + "askPokerBtns/notAskPokerBtn [button]", screen);
            run.App.Click(Panel + "askPokerBtns/askPokerBtn");
            screen = run.App.WaitFor(Squeeze + "drawNowBtn [button]");
            // Asking sends one 0x800c and opens a second squeeze with a second card,
            // PokdengPoker2.
            Assert.Single(run.Sent(0x800c));
            Assert.Contains(Squeeze + "PokdengPoker2", screen);
            Assert.DoesNotContain(Panel + "askPokerBtns", screen);

            // Somchai's third card, Malee stands, and the second draw wait runs out: the squeeze ends by itself
            run.Server.Push("pokdeng-others");
            screen = run.App.WaitFor(Self + CardType + "\"9\"");
            // The second squeeze adds its own report, so two 0x8068 requests have now been sent in
            // total.
            Assert.Equal(2, run.Sent(0x8068).Length);
            Assert.DoesNotContain(Squeeze, screen);
            Assert.Contains(Seat(3) + "infoNode/dealPoker/2", screen);
            Assert.Contains(Seat(3) + "infoNode/askCard", screen);
            Assert.Contains(Seat(6) + "infoNode/noAskCard", screen);
            Assert.DoesNotContain(Seat(6) + "infoNode/askCard", screen);

            // A 0x9010 for uid 20002, the player at seat 6. After it, that seat shows a special
            // card type, and its dealt cards and card-type node are removed.
            run.Push(PokdengRun.Packet("0x9010", "u32", 20002, "u8", 5, "u8", 2, "u8", 24, "u8", 45, "u8", 90, "u8", 8, "u8", 1));
            screen = run.App.WaitFor(Seat(6) + "infoNode/showPoker/specialCardType");
            Assert.DoesNotContain(Seat(6) + "infoNode/dealPoker", screen);
            Assert.DoesNotContain(Seat(6) + "infoNode/showPoker/cardTypeNode", screen);
        }

        [Fact]
        public void With_8_points_or_more_the_squeeze_ends_with_pok()
        {
            using var run = Seated();
            Bet(run);
            ServerData.Write(run.Data, "tcp/0x8010.json", Encoding.UTF8.GetBytes(
                PokdengRun.Packet("0x9010", "u32", 10001, "u8", 0, "u8", 2, "u8", 24, "u8", 45, "u8", 90, "u8", 8, "u8", 1)));
            // The Replace only works if the search text matches the file's JSON spacing exactly.
            // If it does not, the deal is pushed unchanged and the test fails by waiting.
            run.Push(Data("push/pokdeng-deal.json").Replace("[\"u8\",50],[\"u8\",67],[\"u8\",40],[\"u8\",5]", "[\"u8\",24],[\"u8\",45],[\"u8\",90],[\"u8\",8]"));
            run.App.WaitFor(Squeeze + "drawNowBtn [button]");
            run.App.Click(Squeeze + "drawNowBtn");
            var screen = run.App.WaitFor(Self + "infoNode/showPoker/specialCardType");
            // Ending the squeeze with this hand sends one 0x8010. The guest then gets the special
            // card type instead of a card-type node, and the auto buttons go away.
            Assert.Single(run.Sent(0x8010));
            Assert.DoesNotContain(Panel + "autoBtns", screen);
            Assert.DoesNotContain(Self + "infoNode/showPoker/cardTypeNode", screen);
        }

        [Fact]
        public void The_banker_gets_its_own_turn_to_draw_and_may_not_leave_switch_or_stand_up()
        {
            // A login with the banker at seat 0 makes the guest the banker. Somchai sits at seat 2
            // with a 10,000 bet.
            using var run = AtTable(Login(16, 0, 1000000,
                Player(10001, "Guest 10001", 500000, 0, 0, 10, "u8", 2, "u8", 1, "u8", 50, "u8", 67, "u8", 40, "u8", 5, "u8", 1),
                Player(20001, "Somchai", 820000, 2, 10000, 11, "u8", 2, "u8", 0)));
            var screen = run.App.WaitFor(SelfName);
            Assert.Contains(Panel + "cancelBankerBtn [button]", screen);
            Assert.DoesNotContain(Panel + "preemptBankerBtn", screen);
            // With the guest as banker, the separate banker seat is not shown. The guest's own
            // seat offers cancel instead of preempt.
            Assert.DoesNotContain(Banker, screen);

            OpenMenu(run, "returnBtn");
            run.App.WaitFor(Tip + "\"Pokdeng.bankerLogoutTips\"");
            OpenMenu(run, "switchBtn");
            run.App.WaitFor(Tip + "\"Pokdeng.bankerSwitchTableTips\"");
            OpenMenu(run, "standUpBtn");
            run.App.WaitFor(Tip + "\"Pokdeng.bankerStandUpTips\"");
            // The three menu buttons only show tips: no logout (0x8002) and no stand-up (0x803a)
            // is sent.
            Assert.Empty(run.Sent(0x8002));
            Assert.Empty(run.Sent(0x803a));

            // A 0x9046 naming Somchai must not give the guest the ask buttons. The one-second wait
            // gives them time to appear if they wrongly would.
            run.Push(PokdengRun.Packet("0x9046", "u8", 1, "u32", 20001, "u8", 2, "u8", 3));
            run.App.Wait(1);
            Assert.DoesNotContain(Panel + "askPokerBtns/askPokerBtn [button]", run.App.Screen());
            // The 0x9006 naming the guest is what opens the banker's own draw turn.
            run.Push(PokdengRun.Packet("0x9006", "u32", 10001, "u8", 254, "u8", 1, "u8", 10));
            run.App.WaitFor(Panel + "askPokerBtns/askPokerBtn [button]");
            run.App.Click(Panel + "askPokerBtns/notAskPokerBtn");
            // Not asking as banker sends 0x800e rather than 0x800c.
            run.App.WaitUntil(() => run.Sent(0x800e).Length == 1, 5, "the banker's stand (0x800e)");
            Assert.Empty(run.Sent(0x800c));
        }

        [Fact]
        public void The_result_reveals_the_hands_pays_the_winners_and_then_runs_the_auto_stand_up()
        {
            using var run = Seated();
            Bet(run);
            run.App.Click("UIPokdeng/operateLayer/roomMenuBtn");
            // Turns on auto stand-up after the bet and before the deal, so it runs once the
            // round's result is in.
            run.App.Click(Menu + "standUpBtn/Toggle");
            run.Server.Push("pokdeng-deal");
            run.App.WaitFor(Self + CardType + "\"5\""); // the draw time runs out
            run.Server.Push("pokdeng-result");
            // The self win animation's chip count is the last thing to show, so the later checks
            // see the full result.
            var screen = run.App.WaitFor("UIPokdeng/animLayer/selfWinAnim/boneFollower/chips \"10,000\"");
            Assert.Contains(Seat(3) + CardType + "\"3\"", screen);
            Assert.Contains(Seat(6) + CardType + "\"7\"", screen);
            Assert.Contains(Banker + CardType + "\"7\"", screen);
            Assert.Contains(Self + CardType + "\"9\"", screen);
            Assert.DoesNotContain(Squeeze, screen);
            Assert.DoesNotContain("UIPokdeng/betLayer/SelfPokdengBet/betValue", screen);
            // Seat 3 shows no winnings, and only the guest with the largest win (10,000) gets the
            // max-win animation.
            Assert.Contains(Self + "winChips \"10,000\"", screen);
            Assert.Contains(Seat(6) + "winChips \"5,000\"", screen);
            Assert.Contains(Banker + "winChips \"5,000\"", screen);
            Assert.DoesNotContain(Seat(3) + "winChips", screen);
            Assert.Contains(Self + "maxWinAnim", screen);
            Assert.DoesNotContain(Seat(6) + "maxWinAnim", screen);
            Assert.DoesNotContain(Banker + "maxWinAnim", screen);
            // The guest shows "505K" after the win, while seat 3 drops to "810K".
            Assert.Contains(Self + "infoNode/userInfo/userChips \"505K\"", screen);
            Assert.Contains(Seat(3) + "infoNode/userInfo/userChips \"810K\"", screen);
            Assert.Empty(run.Sent(0x803a));

            screen = run.App.WaitFor(Panel + "sitDownTips/sitDownBtn [button]");
            Assert.Single(run.Sent(0x803a));
            // 505K is above the buy-in floor, so no bankrupt check follows the auto stand-up.
            Assert.DoesNotContain("Bankrupt.bankruptTips", screen);
        }

        [Fact]
        public void A_result_that_leaves_less_than_the_minimum_buy_in_raises_the_bankrupt_check()
        {
            using var run = Seated();
            // Both u64 chip values of the guest in the result become 20,000, below the table's
            // minimum buy-in. The result is pushed with no round played before it.
            run.Push(Data("push/pokdeng-result.json").Replace("[\"u64\",505000],[\"u64\",505000]", "[\"u64\",20000],[\"u64\",20000]"));
            var screen = run.App.WaitFor(Dialog + "dialogText \"Bankrupt.bankruptTips\"");
            Assert.Contains(Self + "infoNode/userInfo/userChips \"20,000\"", screen);
        }

        [Fact]
        public void Preempting_the_banker_joins_the_list_above_the_minimum_and_a_new_banker_moves_the_seats()
        {
            using var run = AtTable(Data("tcp/0x8000.json").Replace("[\"u64\",1000000]", "[\"u64\",600000]"));
            run.App.Click(Panel + "sitDownTips/sitDownBtn");
            run.App.WaitFor(SelfName);
            run.App.Click(Panel + "preemptBankerBtn");
            const string List = "UIBankerPreemptList/content/";
            var screen = run.App.WaitFor(List + "list/Viewport/Content/playerItem(Clone)#1/playerName \"Malee\"");
            // Opening the list sends 0x8064 with the guest's uid as a big-endian u32.
            Assert.Equal(10001u, BinaryPrimitives.ReadUInt32BigEndian(run.Sent(0x8064).Single()));
            Assert.Contains(List + "list/Viewport/Content/playerItem(Clone)#0/chips \"820K\"", screen);
            // The guest is not on the list yet, so there is no cancel button.
            Assert.DoesNotContain(List + "cancelBtn", screen);

            run.App.Click(List + "preemptBtn");
            run.App.WaitFor(Tip + "\"Pokdeng.preemptBankerNotEnough\"");
            // With too few chips the preempt is refused on the client: only a tip shows and no
            // 0x8026 goes out.
            Assert.Empty(run.Sent(0x8026));

            run.Server.Push("chips"); // 600K, the minimum
            run.App.WaitFor(Self + "infoNode/userInfo/userChips \"600K\"");
            // A list reply with the guest at index 0 holding 600,000. It is written before the
            // click so the refresh after preempting returns it.
            var queued = "[{\"cmd\":\"0x9064\",\"fields\":[[\"u32\",88888],[\"u64\",0],[\"u64\",0],[\"u8\",1],[\"u32\",10001],[\"u64\",600000],[\"u64\",600000]]}]";
            ServerData.Write(run.Data, "tcp/0x8064.json", Encoding.UTF8.GetBytes(queued));
            run.App.Click(List + "preemptBtn");
            screen = run.App.WaitFor(List + "cancelBtn [button]");
            Assert.Equal("guest-10001-key", Str(run.Sent(0x8026).Single()));
            Assert.Contains(Tip + "\"Pokdeng.preemptBankerSuccess\"", screen);
            Assert.Contains(List + "list/Viewport/Content/playerItem(Clone)#0/playerName \"Guest 10001\"", screen);

            // The default list reply is restored so the refresh after cancelling no longer lists
            // the guest, and the preempt button returns.
            ServerData.Write(run.Data, "tcp/0x8064.json", Encoding.UTF8.GetBytes(Data("tcp/0x8064.json")));
            run.App.Click(List + "cancelBtn");
            screen = run.App.WaitFor(List + "preemptBtn [button]");
            Assert.Single(run.Sent(0x8040));
            run.App.Click(List + "closeBtn");

            run.Server.Push("pokdeng-preempt"); // the guest is the new banker
            screen = run.App.WaitFor(Panel + "cancelBankerBtn [button]");
            Assert.DoesNotContain(Banker + "dealerNode", screen);
            run.App.Click(Panel + "cancelBankerBtn");
            // Cancelling the banker role asks for confirmation first. Only the confirm sends
            // 0x8042.
            run.App.WaitFor(Dialog + "dialogText \"Pokdeng.cancelBankerConfirm\"");
            run.App.Click(Dialog + "btns/confirmBtn");
            run.App.WaitFor(Tip + "\"Pokdeng.cancelBankerSucc\"");
            Assert.Single(run.Sent(0x8042));

            run.Server.Push("pokdeng-stepdown"); // the system banker is back and the guest stands
            screen = run.App.WaitFor(Panel + "sitDownTips/sitDownBtn [button]");
            Assert.Contains(Banker + "dealerNode/dealer [button]", screen);
            Assert.DoesNotContain(Self, screen);
        }

        [Fact]
        public void Leaving_is_refused_in_a_hand_and_afterwards_shows_the_reason_and_returns_to_the_room_list()
        {
            using var run = Seated();
            // The leave reply is replaced before the round with a 0x9002 for the guest carrying
            // the u16 13, which is answered when the guest finally leaves.
            ServerData.Write(run.Data, "tcp/0x8002.json", Encoding.UTF8.GetBytes(PokdengRun.Packet("0x9002", "u32", 10001, "u8", 0, "u16", 13)));
            Bet(run);
            Assert.Contains(Menu + "returnBtn [button, disabled]", run.App.Screen());
            // a bankrupt check in the hand: its "charge" opens the shop, and leaving the shop asks to leave the table
            run.Push(PokdengRun.Packet("0x903d", "u16", 10017, "str", ""));
            run.App.WaitFor(Dialog + "dialogText \"Bankrupt.bankruptTips\"");
            run.App.Click(Dialog + "btns/cancelBtn");
            run.App.WaitFor("UIPayment/ReturnBtn [button]");
            run.App.Click("UIPayment/ReturnBtn");
            var screen = run.App.WaitFor(Dialog + "dialogText \"Pokdeng.playingLogoutTips\"");
            // Confirming the in-hand leave dialog sends no 0x8002 while the hand runs.
            Assert.Empty(run.Sent(0x8002));
            run.App.Click(Dialog + "btns/confirmBtn");

            run.Server.Push("pokdeng-result");
            run.App.WaitFor(Menu + "returnBtn [button]");
            OpenMenu(run, "returnBtn");
            // Leaving after the result sends one 0x8002. The dialog then shows
            // Common.logoutForTimeUpBet as the reason carried by the reply.
            run.App.WaitFor(Dialog + "dialogText \"Common.logoutForTimeUpBet\"");
            Assert.Single(run.Sent(0x8002));
            screen = run.App.WaitUntil(() => !run.App.Screen().Contains("== UIPokdeng =="), 10, "the table to close");
            Assert.Contains(PokdengRun.Rooms + "0 [button]", screen);
        }

        [Fact]
        public void Switching_table_logs_out_and_logs_in_at_another_table()
        {
            using var run = Seated();
            OpenMenu(run, "switchBtn");
            // Niran at seat 4 shows the other table has loaded. Somchai, from the first table, is
            // gone by then.
            var screen = run.App.WaitFor(Seat(4) + "infoNode/userInfo/userName \"Niran\"");
            Assert.Single(run.Sent(0x8002));
            var request = run.Sent(0x801c).Single();
            Assert.Equal(10001u, BinaryPrimitives.ReadUInt32BigEndian(request));
            // The switch request holds the guest's uid and then 902, both big-endian u32. 902 is
            // also the first u32 of the Login packet.
            Assert.Equal(902u, BinaryPrimitives.ReadUInt32BigEndian(request.AsSpan(4)));
            Assert.Single(run.Sent(0x8000));
            Assert.DoesNotContain("\"Somchai\"", screen);
            screen = run.App.WaitFor(SelfName);
            Assert.DoesNotContain("== UIPokdengRoomList ==", screen);
        }

        [Fact]
        public void When_the_game_server_closes_the_link_the_client_logs_in_again_and_the_table_is_restored()
        {
            using var run = Seated();
            Bet(run);
            // The reconnect login reply is replaced before the link closes. Chips, bet, seat and
            // players then come from this packet rather than from the default data.
            ServerData.Write(run.Data, "tcp/0x8000.json", Encoding.UTF8.GetBytes(Login(14, 254, 1000000,
                Player(10001, "Guest 10001", 495000, 0, 5000, 11, "u8", 2, "u8", 0),
                Player(20001, "Somchai", 810000, 2, 10000, 11, "u8", 2, "u8", 0))));
            Assert.Equal(1, run.Server.CloseGame());
            var screen = run.App.WaitFor(Self + "infoNode/userInfo/userChips \"495K\"");
            // Two logins: the one on entering the table and the one after the link closed.
            Assert.Equal(2, run.Sent(0x8000).Length);
            Assert.Contains("UIPokdeng/betLayer/SelfPokdengBet/betValue \"5K\"", screen);
            Assert.Contains(Self + "infoNode/dealPoker/1", screen);
            Assert.Contains(Seat(3) + "infoNode/userInfo/userName \"Somchai\"", screen);
            // The restored table lists only the guest and Somchai, so Malee from the first login
            // no longer shows.
            Assert.DoesNotContain("\"Malee\"", screen);
            Assert.Contains(Menu + "returnBtn [button, disabled]", screen);
        }

        [Fact]
        public void A_login_refused_after_a_reconnect_is_handled_once()
        {
            using var run = AtTable();
            // The reconnect's login is answered with a 0x9001 refusal.
            ServerData.Write(run.Data, "tcp/0x8000.json", Encoding.UTF8.GetBytes(PokdengRun.Packet("0x9001", "u16", 1, "str", "refused")));
            Assert.Equal(1, run.Server.CloseGame());
            run.App.WaitFor(Tip + "\"Common.loginTableFail\"");
            run.App.Wait(1);
            // One more second passes before counting, so a second failure handling would have time
            // to log itself. Exactly one OnLoginFail entry is allowed.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.App.Log, @"\[PokdengGameMgr OnLoginFail\]"));
        }

        [Fact]
        public void The_rules_window_switches_its_tabs_and_the_room_list_opens_the_help()
        {
            using var run = new PokdengRun();
            run.App.Click("UIPokdengRoomList/content/topNode/helpBtn");
            run.App.WaitFor("UIPokdengManual/content/rigthBtn [button]");
            run.App.Click("UIPokdengManual/content/closeBtn");
            run.App.WaitUntil(() => !run.App.Screen().Contains("== UIPokdengManual =="), 5, "the help to close");

            // PokdengRun.Start enters a table from the room list after the help window has closed.
            run.App.Click(PokdengRun.Start);
            run.App.WaitFor("== UIPokdeng ==");
            OpenMenu(run, "helpBtn");
            const string Rule = "UIPokdengGameRule/bg/contentNode/";
            // The rules open on the multiplier tab. Each tab click shows only its own node and
            // switches the other toggle off.
            var screen = run.App.WaitFor(Rule + "tabs/multiplTab [toggle on]");
            Assert.Contains(Rule + "multiplNode", screen);
            Assert.DoesNotContain(Rule + "cardTypeNode", screen);
            run.App.Click(Rule + "tabs/cardTypeTab");
            screen = run.App.Screen();
            Assert.Contains(Rule + "tabs/multiplTab [toggle off]", screen);
            Assert.Contains(Rule + "tabs/cardTypeTab/selectText", screen);
            Assert.Contains(Rule + "cardTypeNode", screen);
            Assert.DoesNotContain(Rule + "multiplNode", screen);
            run.App.Click(Rule + "tabs/multiplTab");
            screen = run.App.Screen();
            Assert.Contains(Rule + "tabs/cardTypeTab [toggle off]", screen);
            Assert.Contains(Rule + "multiplNode", screen);
            Assert.DoesNotContain(Rule + "cardTypeNode", screen);
        }
    }
}
