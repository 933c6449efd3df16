using System.Linq;
using Modules_Pokdeng;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The rules Pokdeng's table rests on: which bets are offered, and the third card by points (taem).</summary>
    public class PokdengRulesTests
    {
        /// <summary>
        /// Prefix of the fast-bet buttons, the repeat button and the max button.
        /// </summary>
        const string Bets = "UIPokdeng/operateLayer/ControlPanel/betBtns/";

        /// <summary>The 0x9000 of a table with blind 200 and the system banker, the guest alone at seat 0 in that status, its fields after it.</summary>
        static string SelfAtTable(long chips, int gameStatus, int status, params object[] fields) => PokdengRun.Packet("0x9000", new object[]
            {
                "u32", 902, "u32", 1, "u8", 0, "u8", 0, "u8", 9, "u64", 50000, "u64", 200, "u8", 254, "u8", 10, "u8", 10, "u8", gameStatus, "u8", 1,
                "u32", 10001, "str", "m", "u32", 0, "str", "Me", "u64", chips, "u64", chips, "str", "", "u16", 0, "u8", 0, "u8", 0, "u8", 1, "u64", 0, "u8", status,
            }.Concat(fields).Concat(new object[]
            {
                "u8", 1, "u32", 88888, "u8", 254, "u8", 1, "u32", 0, "u32", 0, "u64", 1000000, "u8", 5, "u8", 5,
                "u32", 10001, "u32", 0, "u32", 0, "u32", 0, "u8", 0, "i64", 0,
            }).ToArray());

        /// <summary>
        /// Each row gives the cap, the repeat amount, the expected enabled state of the four fast
        /// bets, and whether repeat and max are enabled. Example: cap 800 leaves only 500 on (100
        /// lies below 500, 1K and 2K above 800), and repeat 900 exceeds 800, so repeat is off while
        /// max stays on.
        /// </summary>
        [Theory]
        [InlineData(1000, 1000, "off on on off", true, true)]
        [InlineData(800, 900, "off on off off", false, true)]
        [InlineData(0, 0, "off off off off", false, false)]
        public void Fast_bets_are_offered_from_the_blind_to_the_cap_repeat_up_to_the_cap_and_max_unless_the_cap_is_0(long cap, long repeat, string fast, bool repeatOn, bool maxOn)
        {
            // The panel is built from its prefab alone, so this test needs no app run or server.
            var node = EngineLoop.NewPrefabObject("ControlPanel").transform;
            new PokdengControlPanel(node).SetFastBets(new ulong[] { 500, 100, 2000, 1000 }, cap, 500, repeat);
            Button Button(string name) => node.Find("betBtns/" + name).GetComponent<Button>();
            var buttons = Enumerable.Range(1, 4).Select(i => Button("betBtn_" + i)).ToArray();
            // The bets are passed as 500, 100, 2000, 1000 but come out ascending, with thousands
            // shortened to K.
            Assert.Equal("100 500 1K 2K", string.Join(" ", buttons.Select(b => b.GetComponentInChildren<Text>().text)));
            Assert.Equal(fast, string.Join(" ", buttons.Select(b => b.interactable ? "on" : "off")));
            Assert.Equal(repeatOn, Button("repeatBetBtn").interactable);
            Assert.Equal(maxOn, Button("maxBetBtn").interactable);
        }

        /// <summary>Fast bets 100, 500, 1000, 2000 and a maximum of 1000, at the start of a hand (0x9004) or on a rejoin while betting (0x9000).</summary>
        [Theory]
        [InlineData(false, 500000, "[button]")]
        [InlineData(false, 4000, "[button, disabled]")]
        [InlineData(true, 4000, "[button, disabled]")]
        public void The_bet_cap_is_the_players_maximum_or_a_fifth_of_the_chips_if_less(bool rejoin, long chips, string thousand)
        {
            // The fast-bet list as sent: a u8 count of 4, then four u64 amounts in that unsorted
            // order.
            var fastBets = new object[] { "u8", 4, "u64", 500, "u64", 100, "u64", 2000, "u64", 1000 };
            // A rejoin puts the table in game status 4 with the guest at status 10, its fields
            // ending in the maximum of 1000 and the fast bets. A fresh hand starts at status 0/1
            // and gets the same 1000 and fast bets from the 0x9004 pushed below.
            using var run = new PokdengRun(rejoin
                ? SelfAtTable(chips, 4, 10, new object[] { "u8", 0, "u8", 0, "u64", 1000 }.Concat(fastBets).ToArray())
                : SelfAtTable(chips, 0, 1));
            run.App.Click(PokdengRun.Start);
            run.App.WaitFor("== UIPokdeng ==");
            if (!rejoin)
                run.Push(PokdengRun.Packet("0x9004", new object[] { "str", "h1", "u8", 254, "u8", 10, "u64", 1000, "u8", 1, "u32", 10001, "u8", 0, "u64", chips, "u64", chips, "u8", 0 }
                    .Concat(fastBets).Concat(new object[] { "u8", 1, "u32", 88888, "i64", 200, "i64", 1000, "i64", 0 }).ToArray()));
            // Waits for the last bet button, so all four are on screen before the labels are
            // checked.
            var screen = run.App.WaitFor(Bets + "betBtn_4");
            Assert.Contains(Bets + "betBtn_2 [button] \"500\"", screen);
            // Worked example: 500000 chips give a fifth of 100000, above 1000, so the cap stays
            // 1000 and 1K is enabled. 4000 chips give 800, so the cap drops to 800 and 1K is
            // disabled while 500 stays enabled.
            Assert.Contains(Bets + "betBtn_3 " + thousand + " \"1K\"", screen);
        }

        /// <summary>
        /// The guest rejoins a hand with its points, then the server asks for third cards (0x9046). The hand holds no cards:
        /// a seat's card slots are art, missing here (a hand of cards stops at PokdengShowPoker.SetPokerValue).
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(8)]
        public void Below_3_points_a_third_card_is_asked_for_from_3_to_7_the_player_chooses_from_8_none_is_offered(int taem)
        {
            // Rejoins with game status 14 and guest status 11; the taem byte under test is the
            // fourth of the trailing fields.
            using var run = new PokdengRun(SelfAtTable(500000, 14, 11, "u8", 0, "u8", 1, "u8", 40, "u8", taem, "u8", 1));
            run.App.Click(PokdengRun.Start);
            run.App.WaitFor("== UIPokdeng ==");
            run.Push(PokdengRun.Packet("0x9046", "u8", 1, "u32", 10001, "u8", 0, "u8", 3));
            // The log line shows the 0x9046 was handled; the half-second wait after it lets the
            // table draw its response before the screen is read.
            run.App.WaitUntil(() => run.App.Log.Contains("OnPacketsReceived ==== command=9046 "), 10, "the ask for third cards (0x9046)");
            run.App.Wait(0.5);
            var screen = run.App.Screen();
            // Taem 2 shows the tip and taem 3 shows the ask button; taem 8 shows neither.
            Assert.Equal(taem < 3, screen.Contains("UIPokdeng/infoLayer/autoFillCardTips \"Pokdeng.taemLessThanThree\""));
            Assert.Equal(taem >= 3 && taem < 8, screen.Contains("UIPokdeng/operateLayer/ControlPanel/askPokerBtns/askPokerBtn [button]"));
            // Nothing is asked for before the player's choice or the automatic ask.
            Assert.Empty(run.Sent(0x800c));
            if (taem >= 3 && taem < 8)
                run.App.Click("UIPokdeng/operateLayer/ControlPanel/askPokerBtns/askPokerBtn");
            // Below 3 the 0x800c goes out with no click; from 3 to 7 it goes out after the click.
            if (taem < 8)
                run.App.WaitUntil(() => run.Sent(0x800c).Length == 1, 10, "the ask for a card (0x800c)");
            else
            {
                // For 8 there is no event to wait for, so a fixed two seconds passes before
                // checking that nothing was sent.
                run.App.Wait(2);
                Assert.Empty(run.Sent(0x800c));
            }
        }
    }
}
