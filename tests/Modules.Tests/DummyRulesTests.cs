using System.Collections.Generic;
using System.Linq;
using Modules_Dummy;
using Xunit;

namespace Modules.Tests
{
    /// <summary>Dummy's meld rules as the table's Create, Lay and Save buttons use them. A card is suit &lt;&lt; 4 | rank:
    /// suits 1 ♦, 2 ♣, 3 ♥, 4 ♠; ranks 2..13 and the ace 14.</summary>
    public class DummyRulesTests
    {
        static DummyPokerRecommend Rules()
        {
            var rules = new DummyPokerRecommend();
            rules.Init();
            return rules;
        }

        /// <summary>Each meld as its cards, "p" from the pile or "s" from the hand, with the index in that list.</summary>
        static string Melds(List<List<DummyPokerSuitData>> melds)
            => string.Join(" | ", melds.Select(m => string.Join(",", m.Select(c => (c.fromType == 0 ? "p" : "s") + c.index + ":" + c.value.ToString("X2")))));

        static DummyCardListData Meld(params int[] cards)
            => new DummyCardListData { cards = cards.Select(c => new DummyCardData { cardId = c }).ToList() };

        [Theory]
        [InlineData(new[] { 0x17, 0x15, 0x16 }, true, false)]
        [InlineData(new[] { 0x1C, 0x1D, 0x1E }, true, false)] // Q-K-A
        [InlineData(new[] { 0x1E, 0x12, 0x13 }, false, false)] // A-2-3 is no run
        [InlineData(new[] { 0x15, 0x26, 0x17 }, false, false)] // two suits
        [InlineData(new[] { 0x15, 0x16 }, false, false)]
        [InlineData(new[] { 0x15, 0x25, 0x35 }, false, true)]
        [InlineData(new[] { 0x1E, 0x2E, 0x3E, 0x4E }, false, true)]
        [InlineData(new[] { 0x15, 0x25 }, false, false)]
        [InlineData(new[] { 0x15, 0x25, 0x36 }, false, false)]
        public void Runs_are_three_or_more_in_one_suit_and_sets_three_or_four_of_a_rank(int[] cards, bool run, bool set)
        {
            var rules = Rules();
            Assert.Equal((run, set), (rules.IsStraight(cards), rules.IsTong(cards)));
        }

        [Fact]
        public void Create_offers_the_sets_then_the_runs_that_take_both_pile_and_hand_cards()
        {
            var pile = new List<int> { 0x25, 0x19, 0x43, 0x44, 0x45 };
            var hand = new List<int> { 0x15, 0x35, 0x1A, 0x1B, 0x27, 0x37, 0x47 };
            // The fives mix both sources; the sevens are all in the hand and ♠3-5 all on the pile.
            Assert.Equal("p0:25,p4:45,s0:15,s1:35 | p1:19,s2:1A,s3:1B", Melds(Rules().CalCreatePokerRecommend(pile, hand)));
            Assert.Empty(Rules().CalCreatePokerRecommend(pile, new List<int>()));
        }

        [Fact]
        public void Lay_offers_every_set_and_run_in_the_hand()
        {
            var hand = new List<int> { 0x15, 0x25, 0x35, 0x33, 0x34, 0x36, 0x1C, 0x1D, 0x1E, 0x12 };
            Assert.Equal("s0:15,s1:25,s2:35 | s6:1C,s7:1D,s8:1E | s3:33,s4:34,s2:35,s5:36", Melds(Rules().CalLayPokerRecommend(hand)));
            Assert.Empty(Rules().CalLayPokerRecommend(new List<int> { 0x15, 0x25 }));
        }

        [Fact]
        public void Save_offers_each_hand_card_that_extends_a_meld_on_the_table()
        {
            var regions = new List<List<DummyCardListData>>
            {
                new List<DummyCardListData> { Meld(0x33, 0x34, 0x35), Meld(0x27, 0x37, 0x47) },
                new List<DummyCardListData>(),
                new List<DummyCardListData> { Meld(0x1A, 0x2A, 0x3A, 0x4A) },
            };
            var saves = Rules().CalSavePokerRecommend(regions, new List<int> { 0x32, 0x36, 0x17, 0x38, 0x1B });
            Assert.Equal("0/0:32 0/0:36 0/1:17", string.Join(" ", saves.Select(s => s.regionId + "/" + s.dummyId + ":" + s.pokerValue.ToString("X2"))));
        }
    }
}
