/*
 * Tests the room profile opened from a seat's avatar at Dummy and Pokdeng tables, and the Pokdeng
 * dealer's heart tip and magic panel. Each test builds a Table, which seats the guest (or not)
 * through GameTable.At, and at Pokdeng waits for Somchai at seat 3 before an optional callback may
 * rewrite the server's data folder. Sent waits for an HTTP request of a path and returns the form
 * of its newest one, while Server.Push plays in table broadcasts by file name. Checks cover
 * request fields, labels, tips, and animations showing and then going away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>
    /// The lobby's room profile and magic at a Dummy and a Pokdeng table, and Pokdeng's tip and magic for the dealer: the
    /// requests go out by HTTP, and what the server broadcasts to the table is pushed (push/*-magic.json, pokdeng-tip.json).
    /// </summary>
    public class RoomProfileTests
    {
        const string Profile = "UIRoomProfile/content/";
        /// <summary>
        /// Prefix of one magic item in the profile's scroll list; an index follows the '#'.
        /// </summary>
        const string Item = Profile + "magic_scroll/Viewport/Content/MagicItem(Clone)#";
        const string Dealer = "UIPokdeng/seatLayer/BankerPokdengSeat/dealerNode/";
        /// <summary>
        /// Prefix of one item in the dealer's magic panel, indexed the same way.
        /// </summary>
        const string DealerItem = "UIPokdeng/animLayer/DealerMagicPanel/MagicList/Viewport/Content/MagicItem(Clone)#";
        const string Pokdeng = "UIPokdeng/seatLayer/PokdengSeat";
        const string Tip = "UITopTip/Text ";

        /// <summary>A guest at a table of the game: seated at a Dummy table (seat 3), at a Pokdeng table seated (seat 0) or not.</summary>
        sealed class Table : IDisposable
        {
            public HostRunner App;
            public StandInServer Server;
            public string Data;
            IDisposable _run;

            public Table(string game, bool seated = true, Action<string> data = null)
            {
                (_run, App, Server, Data) = GameTable.At(game, seated);
                // Only non-Dummy tables wait for Somchai's name at seat 3, so later clicks on that
                // seat find it drawn.
                if (game != "Dummy") App.WaitFor(Pokdeng + "3/infoNode/userInfo/userName \"Somchai\"");
                // The callback runs after the table is up, so files it writes can only affect
                // requests made from here on.
                data?.Invoke(Data);
            }

            public IReadOnlyDictionary<string, string> Sent(string path)
            {
                // Polls with a limit of 10 until the path was requested; Last then returns the
                // newest form, so a repeated request yields its latest fields.
                App.WaitUntil(() => Server.HttpRequests.Any(r => r.Path == path), 10, "the request " + path);
                return Server.HttpRequests.Last(r => r.Path == path).Form;
            }

            public void Dispose() => _run.Dispose();
        }

        /// <summary>
        /// At Dummy the avatar is seat node 0 under DummyRun.Seat; at Pokdeng it is seat 3, where
        /// Somchai sits.
        /// </summary>
        static string Avatar(string game) =>
            game == "Dummy" ? DummyRun.Seat + "0/content_node/AvatarButton" : Pokdeng + "3/infoNode/userInfo";

        [Theory]
        [InlineData("Dummy", "20002", "24", "2", "3", "1", "Common.dummy")]
        [InlineData("Pokdeng", "20001", "3", "902", "0", "2", "Common.pokdeng")]
        public void A_seats_avatar_shows_the_player_and_a_magic_item_flies_from_seat_to_seat(
            string game, string uid, string gameType, string classId, string seat, string dstSeat, string gameName)
        {
            using var table = new Table(game);
            table.App.Click(Avatar(game));
            var screen = table.App.WaitFor(Profile + "user_info_node/user_id_label \"UID:" + uid + "\"");
            Assert.Contains(Profile + "user_info_node/user_game_info_node/game_name_title \"" + gameName + "\"", screen);
            Assert.Contains(Profile + "user_info_node/user_game_info_node/user_win_rate_label \"42.1%\"", screen);
            Assert.Contains(Item + "2/magic_chips_label \"2000\"", screen);
            var asked = table.Sent("user/room_profile");
            Assert.Equal((uid, gameType, classId), (asked["target"], asked["gameType"], asked["classId"]));

            table.App.Click(Item + "0");
            var used = table.Sent("user/useMagic");
            // Keys are read in a fixed order; for the Dummy row the expected values are gameType
            // 24, seatId 3, dstUid 20002, dstSeatId 1 and magicId 1.
            Assert.Equal(new[] { gameType, seat, uid, dstSeat, "1" }, new[] { "gameType", "seatId", "dstUid", "dstSeatId", "magicId" }.Select(k => used[k]));
            table.App.WaitUntil(() => !table.App.Screen().Contains("== UIRoomProfile =="), 5, "the profile to close");

            var magic = (game == "Dummy" ? "UIDummy/anim_layer/" : "UIPokdeng/animLayer/") + "MagicEmoji(Clone)/magic_spine_anim";
            // The push file's name is the game lowered plus -magic, giving dummy-magic or
            // pokdeng-magic; the spine animation must appear and then be removed.
            table.Server.Push(game.ToLowerInvariant() + "-magic");
            table.App.WaitFor(magic, 10);
            table.App.WaitUntil(() => !table.App.Screen().Contains(magic), 10, "the magic to end");
        }

        [Fact]
        public void The_heart_tips_the_dealer_who_answers_with_a_kiss_and_the_dealer_panel_casts_magic_on_the_dealer()
        {
            using var table = new Table("Pokdeng");
            // The dealer panel must not be present before the dealer is clicked.
            Assert.DoesNotContain("DealerMagicPanel", table.App.Screen());
            table.App.Click(Dealer + "heartBtn");
            // The heart sends prop_shop/sentChips with seatId 0, the guest's Pokdeng seat.
            Assert.Equal("0", table.Sent("prop_shop/sentChips")["seatId"]);

            table.Server.Push("pokdeng-tip");
            table.App.WaitFor("UIPokdeng/animLayer/SelfPokdengBet(Clone)/betValue \"1K\"", 10);
            var screen = table.App.WaitFor("UIPokdeng/animLayer/MagicEmoji(Clone)/magic_spine_anim", 10);
            // By the time the magic is drawn, the 1K bet that flew after the tip is gone.
            Assert.DoesNotContain("SelfPokdengBet(Clone)", screen);

            table.App.Click(Dealer + "dealer");
            table.App.WaitFor(DealerItem + "0/magic_chips_label \"500\"");
            var dealer = table.Sent("user/room_profile");
            // The dealer's profile is asked for target 10000 at gameType 3, while the useMagic
            // below names dstUid 88888 and dstSeatId 254.
            Assert.Equal(("10000", "3"), (dealer["target"], dealer["gameType"]));
            table.App.Click(DealerItem + "0");
            var used = table.Sent("user/useMagic");
            Assert.Equal(new[] { "3", "0", "88888", "254", "1" }, new[] { "gameType", "seatId", "dstUid", "dstSeatId", "magicId" }.Select(k => used[k]));
            table.App.WaitUntil(() => !table.App.Screen().Contains("DealerMagicPanel"), 5, "the dealer panel to close");
        }

        [Fact]
        public void Unseated_the_tip_and_the_magic_are_refused_with_their_tips_and_nothing_is_sent()
        {
            using var table = new Table("Pokdeng", seated: false);
            table.App.Click(Dealer + "heartBtn");
            // Unseated, the heart shows cannotSendDealerChips.
            table.App.WaitFor(Tip + "\"Pokdeng.cannotSendDealerChips\"");

            table.App.Click(Dealer + "dealer");
            table.App.Click(DealerItem + "0");
            var screen = table.App.WaitFor(Tip + "\"Pokdeng.cannotSendMagic\"");
            // The dealer panel closes with its refusal tip.
            Assert.DoesNotContain("DealerMagicPanel", screen);

            table.App.Click(Avatar("Pokdeng"));
            table.App.WaitFor(Item + "0 [button]");
            table.App.Click(Item + "0");
            screen = table.App.WaitFor(Tip + "\"Profile.cannotSendMagic\"");
            // The seat avatar's profile, unlike the dealer panel, stays open after its refusal
            // tip.
            Assert.Contains("== UIRoomProfile ==", screen);
            // Neither refused action may have reached the server.
            Assert.DoesNotContain(table.Server.HttpRequests, r => r.Path == "user/useMagic" || r.Path == "prop_shop/sentChips");
        }

        [Fact]
        public void The_servers_10008_refuses_the_tip_and_the_magic_with_their_tips()
        {
            using var table = new Table("Pokdeng", data: d =>
            {
                // Both endpoints answer ret 10008; the tip maps it to sendChipNotEnough and the
                // magic to noMagicItem.
                File.WriteAllText(Path.Combine(d, "http/prop_shop/sentChips.json"), "{\"ret\":10008}");
                File.WriteAllText(Path.Combine(d, "http/user/useMagic.json"), "{\"ret\":10008}");
            });
            table.App.Click(Dealer + "heartBtn");
            table.App.WaitFor(Tip + "\"Nineke.sendChipNotEnough\"");

            table.App.Click(Avatar("Pokdeng"));
            table.App.WaitFor(Item + "0 [button]");
            table.App.Click(Item + "0");
            var screen = table.App.WaitFor(Tip + "\"Profile.noMagicItem\"");
            Assert.Contains("== UIRoomProfile ==", screen);
        }
    }
}
