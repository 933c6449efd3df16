/*
 * Drives the lobby's rank screens end to end: each test starts a test server with
 * LoginTests.Server, logs a guest in with LoginTests.LogIn, clicks UI nodes by path, then checks
 * both the screen text and the HTTP requests the server recorded. A screen line is matched as a
 * node path followed by its quoted text. A path constant plus an item index and a child name
 * therefore addresses a single label. The last test reaches the rank activity from a game's table
 * list rather than from the lobby.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The rank list (winnings and wealth) and the rank activity (per-game points) after a guest login.</summary>
    public class RankTests
    {
        /// <summary>
        /// Prefix of one row of the rank list; a zero-based row index such as 0 or 3 goes after the
        /// '#', then the child path.
        /// </summary>
        const string Rows = "UIRankList/content/infos/rankList/Content/RankItem#";
        /// <summary>
        /// Node of the player's own rank; the yesterday tab is checked by this prefix being absent
        /// from the screen.
        /// </summary>
        const string Self = "UIRankList/content/selfInfo/";
        const string Activity = "UIRankActivity/content/";

        [Fact]
        public void The_rank_list_shows_each_tab_s_rows_and_my_rank_its_reward_help_and_a_row_opens_the_player_s_profile()
        {
            // The two using declarations are disposed in reverse order, so the app ends before the
            // server it talks to.
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            // The click needs the lobby built, so the test first waits until the rank button is
            // listed as a button.
            app.WaitFor("Layout/RankBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/RankBtn");
            // WaitFor returns the screen text once the line appears, so the asserts after it all
            // check that one snapshot.
            var screen = app.WaitFor(Rows + "0/userInfo/userName \"Somchai\"");
            Assert.Contains(Rows + "0/winChips/winChipsValue \"98M\"", screen);
            Assert.Contains(Rows + "3/rankNum \"4\"", screen);
            Assert.DoesNotContain(Rows + "0/rankNum", screen); // the first three show a trophy
            Assert.Contains(Self + "myWinChips/myWinChipsValue \"500K\"", screen);
            Assert.DoesNotContain("== UIRankRewardNotif ==", screen); // rank/is_has_reward: none
            // The list opens on wealth: exactly one rank/chips_rank request may have gone out
            // (Single throws otherwise), asking for ranks 0 through 9, ten rows.
            var wealth = server.HttpRequests.Single(r => r.Path == "rank/chips_rank").Form;
            Assert.Equal(("0", "9"), (wealth["startRankNo"], wealth["endRankNo"]));

            // Today's winnings list puts the guest at row index 4, which the own-rank line shows
            // as rank 5, along with 120K won.
            app.Click("UIRankList/content/tabs/todayTab");
            screen = app.WaitFor(Rows + "0/winChips/winChipsValue \"3M\"");
            Assert.Contains(Rows + "0/rewardChips/rewardChipsValue \"500K\"", screen);
            Assert.Contains(Rows + "4/userInfo/userName \"Guest 10001\"", screen);
            // The own-rank label carries rich-text size and color tags, so the match must include
            // them as written.
            Assert.Contains(Self + "myRank \"My rank: <size=24><color=#FFFFFF>5</color></size>\"", screen);
            Assert.Contains(Self + "myWinChips/myWinChipsValue \"120K\"", screen);

            app.Click(Self + "helpBtn");
            screen = app.WaitFor("UIRankListHelp/content/list/Viewport/Content/Item(Clone)#4/levelReward \"20,000\"");
            Assert.Contains("UIRankListHelp/content/list/Viewport/Content/Item(Clone)#0/levelReward \"500,000\"", screen);
            // The help asks rank/get_reward_conf once with rankType 1; its rows run from 500,000
            // at index 0 down to 20,000 at index 4.
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "rank/get_reward_conf").Form["rankType"]);
            app.Click("UIRankListHelp/content/closeBtn");

            app.Click("UIRankList/content/tabs/yesterdayTab");
            screen = app.WaitFor(Rows + "0/winChips/winChipsValue \"5M\"");
            Assert.DoesNotContain(Self, screen); // yesterday's list has no "my rank"
            // Contains rather than Single accepts any number of requests for yesterday's list, as
            // long as one was made.
            Assert.Contains(server.HttpRequests, r => r.Path == "rank/win_chips_rank_old");

            app.Click(Rows + "1/userInfo/avatarBtn");
            app.WaitFor("== UIProfile ==");
            // WaitUntil polls the recorded requests, with a limit of 10, until
            // user/getProfileInfoV2 has been asked for target 10003, the player in row 1.
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "user/getProfileInfoV2" && r.Form["target"] == "10003"), 10, "Malee's profile");
        }

        [Fact]
        public void Yesterday_s_list_shows_its_rows_again_after_switching_account()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            // The same path runs twice in one app; the second pass comes after a switch of account
            // and checks that yesterday's rows load again.
            for (int login = 1; login <= 2; login++)
            {
                app.WaitFor("Layout/RankBtn [button]");
                app.Click("UILobby/content/BottomNode/Layout/RankBtn");
                app.WaitFor(Rows + "0/winChips/winChipsValue \"98M\"");
                app.Click("UIRankList/content/tabs/yesterdayTab");
                if (app.Screen().Contains("UIRankList/content/tabs/yesterdayTab [toggle off]")) app.Click("UIRankList/content/tabs/yesterdayTab"); // still on from the first login
                app.WaitFor(Rows + "0/winChips/winChipsValue \"5M\"", 5);
                // The second pass stops after the check, so the account is switched only once.
                if (login == 2) break;
                app.WaitFor("UIRankList/content/closeBtn [button]", 5);
                app.Click("UIRankList/content/closeBtn");
                app.Click("UILobby/content/BottomNode/Layout/SettingBtn");
                app.WaitFor("UISetting/content/switchAccountBtn [button]");
                app.Click("UISetting/content/switchAccountBtn");
                app.WaitFor(LoginTests.Button("login_guest_btn") + " [button]");
                app.Wait(0.5);
                app.Click(LoginTests.Button("login_guest_btn"));
            }
        }

        [Fact]
        public void A_champion_reward_shows_its_notice_over_the_rank_list_which_claims_it_and_leads_to_the_mail_box()
        {
            using var server = LoginTests.Server();
            // Before login the server's rank/is_has_reward reply gets a WinChipsDay entry at
            // rankNo 2 worth 150000 chips; its reward is JSON kept inside a string.
            WelfareTests.Change(server, "rank/is_has_reward.json", json => json["info"]["WinChipsDay"] = new JsonObject
                { ["rankNo"] = 2, ["rewardTime"] = 0, ["reward"] = "{\"chips\":{\"id\":1,\"count\":150000}}" });
            using var app = LoginTests.LogIn(server);
            app.WaitFor("Layout/RankBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/RankBtn");
            var screen = app.WaitFor("UIRankRewardNotif/content/rewardChips/rewardChipsValue \"150,000\"");
            // rankNo 2 in the data shows as 3, so the notice displays the stored rank plus one.
            Assert.Contains("UIRankRewardNotif/content/rankNo \"3\"", screen);
            // Opening the notice sends rank/get_reward exactly once, with rankType 1.
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "rank/get_reward").Form["rankType"]);
            app.Click("UIRankRewardNotif/content/getBtn");
            app.WaitFor("== UIMail ==");
        }

        [Fact]
        public void The_rank_activity_shows_a_tab_per_game_with_its_players_and_my_rank()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("LeftGiftPackNode/RankActivityBtn [button]");
            app.Click("UILobby/content/CenterNode/LeftGiftPackNode/RankActivityBtn");
            var screen = app.WaitFor(Activity + "rankList/Content/RankItem#3/userInfo/userName \"Ploy\"");
            Assert.Contains(Activity + "tabList/Content/TabItem#0 [toggle on]", screen);
            Assert.Contains(Activity + "tabList/Content/TabItem#0/checkText \"RankActivity.tabName_0\"", screen); // Pokdeng sorts first
            Assert.Contains(Activity + "rankList/Content/RankItem#0/score/scoreValue \"8,600\"", screen);
            Assert.Contains(Activity + "rankList/Content/RankItem#3/rankNum \"4\"", screen);
            Assert.Contains(Activity + "myRank/rankNum \"7\"", screen);
            Assert.Contains(Activity + "myRank/score/scoreValue \"1,500\"", screen);
            // The first tab asks integralRank/rank for gameType 0 and periodId 12; the last-period
            // check below expects 11.
            var form = server.HttpRequests.Single(r => r.Path == "integralRank/rank").Form;
            Assert.Equal(("0", "12"), (form["gameType"], form["periodId"]));

            app.Click(Activity + "tabList/Content/TabItem#1");
            screen = app.WaitFor(Activity + "rankList/Content/RankItem#0/userInfo/userName \"Kasem\"");
            Assert.Contains(Activity + "myRank/rankNum \"1000+\"", screen); // not ranked in Dummy yet
            // Last is used because every shown tab sends integralRank/status; the newest one, for
            // tab 1, carries gameType 2.
            Assert.Equal("2", server.HttpRequests.Last(r => r.Path == "integralRank/status").Form["gameType"]);

            app.Click(Activity + "lastBtn");
            app.WaitFor(Activity + "currentBtn [button]");
            // After the last button, a currentBtn appears and a new integralRank/rank request with
            // periodId 11 is awaited.
            app.WaitUntil(() => server.HttpRequests.Last(r => r.Path == "integralRank/rank").Form["periodId"] == "11", 10, "last period's ranks");
            app.Click(Activity + "helpBtn");
            app.WaitFor("UIRankActivityRule/content/rule/Viewport/Content/RuleItem(Clone)#1/gameNameNode/gameName \"Dummy\"");
        }

        [Fact]
        public void The_rank_entry_of_a_game_s_table_list_shows_the_leader_and_opens_the_activity_on_that_game()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("UILobby/content/CenterNode/MainGameEnter [button]");
            app.Click("UILobby/content/CenterNode/MainGameEnter");
            // The Dummy table list's rank entry shows the leader Somchai with 8,600 points, from a
            // single integralRank/getUserRank for gameType 2.
            var screen = app.WaitFor("UIDummyTableList/TableListRankActivtyEnter/name_label \"Somchai\"");
            Assert.Contains("UIDummyTableList/TableListRankActivtyEnter/chips_label \"8,600\"", screen);
            Assert.Equal("2", server.HttpRequests.Single(r => r.Path == "integralRank/getUserRank").Form["gameType"]);

            app.Click("UIDummyTableList/TableListRankActivtyEnter");
            screen = app.WaitFor(Activity + "rankList/Content/RankItem#0/userInfo/userName \"Kasem\"");
            // Clicking the entry opens the activity on tab 1, the tab the previous test tied to
            // gameType 2.
            Assert.Contains(Activity + "tabList/Content/TabItem#1 [toggle on]", screen);
        }
    }
}
