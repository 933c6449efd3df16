using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The welfare centre of the lobby after a guest login, against the server stand-in's default data.</summary>
    public class WelfareTests
    {
        const string SignIn = "UIWelfareCenter/Content/UISignIn/Content/";
        const string Tabs = "UIWelfareCenter/Content/LeftTabGroup/Viewport/Content/";
        const string Novice = "UIWelfareCenter/Content/UINoviceReward/Content/";
        const string Online = "UIWelfareCenter/Content/UIOnlineReward/";
        const string Redeem = "UIWelfareCenter/Content/RedeemCodePanel/content/";

        /// <summary>Changes a reply of the test's own server data.</summary>
        internal static void Change(StandInServer server, string file, Action<JsonNode> change)
        {
            // The file is relative to the server's http folder, as in "hall/info.json".
            var path = Path.Combine(server.DataDir, "http", file);
            var json = JsonNode.Parse(File.ReadAllText(path));
            // The delegate edits the parsed tree in place. Indexing a key missing from the tree
            // gives null, so a wrong path in the delegate throws there.
            change(json);
            // Written back without indentation. This must run before the client asks for that
            // reply.
            File.WriteAllText(path, json.ToJsonString());
        }

        /// <summary>The novice switch on, with the extra guides that it would bring up already seen (cache/list).</summary>
        internal static void NoviceOn(StandInServer server)
        {
            Change(server, "hall/info.json", json => json["info"]["switchInfo"]["novice"] = true);
            // Overwrites the cache list so each of these four keys already holds "1".
            File.WriteAllText(Path.Combine(server.DataDir, "http/cache/list.json"), "{\"ret\":0,\"info\":{\"ADDITION_GUDIE_LUCKY_CARD\":\"1\","
                + "\"ADDITION_GUDIE_PROMOTER\":\"1\",\"ADDITION_GUDIE_REDEEM_CODE\":\"1\",\"ADDITION_GUDIE_SEND_CHIPS\":\"1\"}}");
        }

        /// <summary>
        /// Returns right after the click without waiting for any panel, so each caller waits for
        /// its own tab.
        /// </summary>
        static HostRunner OpenWelfareCenter(StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("Layout/WelfareCenterBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/WelfareCenterBtn");
            return app;
        }

        [Fact]
        public void The_claimable_day_sends_do_sign_turns_claimed_and_the_reward_pop_up_lists_the_reward_after_its_intro_until_closed()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("Layout/WelfareCenterBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/WelfareCenterBtn");
            app.WaitFor(SignIn + "SignInItem1/Text \"5,000\""); // the status has come
            app.Click(SignIn + "SignInItem1/Button");

            // The pop-up first opens with no reward items, then fills in.
            Assert.DoesNotContain("UIReward/content/rewards/", app.WaitFor("== UIReward =="));
            var screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 5);
            // The claimed day shows its tick while the pop-up is still up.
            Assert.Contains(SignIn + "SignInItem1/Tick", screen);
            var form = server.HttpRequests.Single(r => r.Path == "sign/do_sign").Form;
            // signType 1 marks a day claim, and signIndex 1 is the first day.
            Assert.Equal(("1", "1"), (form["signType"], form["signIndex"]));

            app.Wait(1); // a tap in the first two seconds is ignored
            app.Click("UIReward/closeBtn");
            // Success here means the close tap was accepted and the pop-up went away.
            app.WaitUntil(() => !app.Screen().Contains("== UIReward =="), 5, "the reward pop-up to close");
        }

        [Fact]
        public void A_reached_chest_is_claimed_with_sign_type_2_while_a_day_or_chest_that_is_not_claimable_does_nothing()
        {
            using var server = LoginTests.Server();
            Change(server, "sign/get_sign_status.json", json =>
            {
                json["info"]["totalLoginDays"] = 8; // the first chest (7 days) is reached, the second (14) not
                json["info"]["daySignIndex"] = 1;
                json["info"]["isDaySign"] = true; // today's day is claimed: no day is claimable
            });
            using var app = OpenWelfareCenter(server);
            // The total of 8 login days set above is on screen, so the status has arrived.
            app.WaitFor(SignIn + "Text \"8\"");
            app.Click(SignIn + "SignInItem2/Button");
            app.Click(SignIn + "Slider/ExtraItem2/Chest");
            // Gives any request from the two clicks time to reach the server before checking that
            // none came.
            app.Wait(1.5);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "sign/do_sign");

            app.Click(SignIn + "Slider/ExtraItem1/Chest");
            var screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5\"", 5); // the gem of http/sign/do_sign/signType=2.json
            Assert.Contains(SignIn + "Slider/ExtraItem1/Tick", screen);
            var form = server.HttpRequests.Single(r => r.Path == "sign/do_sign").Form;
            // Chests use signType 2, and signIndex 1 is the first chest.
            Assert.Equal(("2", "1"), (form["signType"], form["signIndex"]));
        }

        [Fact]
        public void The_novice_tab_shows_the_prizes_and_count_downs_and_claims_a_day_with_novice_get_reward()
        {
            using var server = LoginTests.Server();
            NoviceOn(server);
            using var app = OpenWelfareCenter(server);
            app.WaitFor(Tabs + "LeftTab(Clone)#0/OffText \"NoviceReward.noviceReward\"");
            app.Click(Tabs + "LeftTab(Clone)#0");
            // Day 2 counts down from 01:02:05.
            var screen = app.WaitFor(Novice + "Day2/HasGotText/Text \"01:02:05\"", 10);
            Assert.Contains(Novice + "Day1/PrizeText \"20K Chips\"", screen);
            Assert.Contains(Novice + "Day2/PrizeText \"30K Chips + 2 Gems\"", screen);
            // Day 3's count-down is exactly 24 hours more than day 2's: 25:02:05 against 01:02:05.
            Assert.Contains(Novice + "Day3/HasGotText/Text \"25:02:05\"", screen);
            // One second later the text reads 01:02:04, so the count-down ticks live.
            app.WaitFor(Novice + "Day2/HasGotText/Text \"01:02:04\"", 5);

            app.Click(Novice + "Day1/GetBtn");
            screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"20,000\"", 5);
            Assert.Contains(Novice + "Day1/HasGotText/Text \"Common.hadGet\"", screen);
            // Once claimed, the day shows the had-got text in place of its button.
            Assert.DoesNotContain(Novice + "Day1/GetBtn", screen);
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "novice/get_reward").Form["day"]);
        }

        [Fact]
        public void A_novice_day_without_chips_shows_its_prize_once_each_time_the_tab_opens()
        {
            using var server = LoginTests.Server();
            NoviceOn(server);
            // Index 2 is the third day. Its reward becomes gems only, with no chips entry.
            Change(server, "novice/get_reward_info.json", json => json["info"]["DayInfo"][2]["Reward"] = "{\"gem\":{\"id\":2,\"name\":\"Gem\",\"count\":2,\"icon\":\"\"}}");
            using var app = OpenWelfareCenter(server);
            for (int open = 1; open <= 2; open++)
            {
                app.WaitFor(Tabs + "LeftTab(Clone)#0/OffText \"NoviceReward.noviceReward\"");
                app.Click(Tabs + "LeftTab(Clone)#0");
                // Counting at least open requests makes each opening wait for its own info
                // request.
                app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "novice/get_reward_info") >= open, 10, "the novice days");
                app.WaitForAnswers("novice/get_reward_info");
                // With no chips, the prize still starts with the card icon and a count of 0,
                // followed by the gems.
                Assert.Contains(Novice + "Day3/PrizeText \"<quadType=image id=0 assetId=LuckyCardIcon assetType=globalAssets scale=0.6/>0 + 2 Gems\"", app.WaitFor(Novice + "Day3/PrizeText", 5));
                app.Click("UIWelfareCenter/Content/CloseBtn");
                app.WaitUntil(() => !app.Screen().Contains("== UIWelfareCenter =="), 5, "the welfare centre to close");
                // Reopens the centre for the second pass of the loop.
                app.Click("UILobby/content/BottomNode/Layout/WelfareCenterBtn");
            }
        }

        [Fact]
        public void The_online_reward_spins_the_reels_to_the_claimed_chips_ignores_clicks_meanwhile_and_counts_down_to_the_next()
        {
            using var server = LoginTests.Server();
            using var app = OpenWelfareCenter(server);
            app.WaitFor(Tabs + "LeftTab(Clone)#1/OffText \"OnlineReward.onlineReward\"");
            app.Click(Tabs + "LeftTab(Clone)#1");
            var screen = app.WaitFor(Online + "rest_progress_label \"2/5\"");
            // Two of five rewards are taken and one can be claimed now.
            Assert.Contains(Online + "online_reward_restcount_bg/Text \"1\"", screen);

            app.Click(Online + "CommonSmallBtn");
            app.WaitFor(Online + "rest_progress_label \"3/5\"", 5);
            // The redeem test's input step shows that Run answers an empty string when a command
            // goes through. The non-empty answer here is taken to mean the rocker click is not
            // accepted while the reels spin.
            Assert.NotEqual("", app.Run("click " + Online + "RockerBtn")); // the reels spin
            Assert.DoesNotContain("== UIReward ==", app.Screen());
            screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"3,500\"", 10);
            // After the claim the button is disabled, the rest count badge is gone and the button
            // counts down to the next reward.
            Assert.Contains(Online + "CommonSmallBtn [button, disabled]", screen);
            Assert.DoesNotContain("online_reward_restcount_bg", screen);
            app.WaitFor(Online + "CommonSmallBtn/Text \"OnlineReward.residueTime09:58\"", 5);
            // The click during the spin sent no second claim.
            Assert.Single(server.HttpRequests, r => r.Path == "online_reward/receive");
        }

        [Fact]
        public void An_online_reward_of_more_than_five_digits_spins_the_reels_and_shows_the_reward()
        {
            using var server = LoginTests.Server();
            var path = Path.Combine(server.DataDir, "http/online_reward/receive.json");
            // Raises the claimed chips from 3500 to 123456 in the reply text.
            File.WriteAllText(path, File.ReadAllText(path).Replace("3500", "123456"));
            using var app = OpenWelfareCenter(server);
            app.WaitFor(Tabs + "LeftTab(Clone)#1/OffText \"OnlineReward.onlineReward\"");
            app.Click(Tabs + "LeftTab(Clone)#1");
            app.WaitFor(Online + "rest_progress_label \"2/5\"");

            app.Click(Online + "CommonSmallBtn");
            // 123456 is shown as 123.45K, cut to two decimals rather than rounded to 123.46.
            var screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"123.45K\"", 10);
            Assert.DoesNotContain("== UILogWin ==", screen);
            // A prefix match, so any count-down starting with 0 passes.
            app.WaitFor(Online + "CommonSmallBtn/Text \"OnlineReward.residueTime0", 5);
        }

        [Fact]
        public void A_count_down_that_ends_asks_for_the_online_reward_info_again()
        {
            using var server = LoginTests.Server();
            // A reply with all five rewards taken and the next one due in two seconds.
            File.WriteAllText(Path.Combine(server.DataDir, "http/online_reward/info.json"),
                "{\"ret\":0,\"info\":{\"nextTime\":2,\"restCount\":0,\"todayMaxCount\":5,\"todayReceiveCount\":5,\"reward\":\"\"}}");
            using var app = OpenWelfareCenter(server);
            app.WaitFor(Tabs + "LeftTab(Clone)#1 [toggle off]");
            app.Click(Tabs + "LeftTab(Clone)#1");
            var screen = app.WaitFor(Online + "CommonSmallBtn/Text \"OnlineReward.residueTime00:02\"");
            Assert.Contains(Online + "CommonSmallBtn [button, disabled]", screen);
            Assert.Contains(Online + "rest_progress_label \"5/5\"", screen);
            // The first request plus one more once the two-second count-down has run out.
            app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "online_reward/info") == 2, 10, "the info to be asked again");
        }

        [Fact]
        public void A_redeemed_code_gives_its_reward_and_clears_the_input()
        {
            using var server = LoginTests.Server();
            using var app = OpenWelfareCenter(server);
            app.WaitFor(Tabs + "LeftTab(Clone)#2/OffText \"RedeemCode.redeemCode\"");
            app.Click(Tabs + "LeftTab(Clone)#2");
            app.WaitFor(Redeem + "exchangeBtn [button]");
            // An empty answer means the text went into the input field.
            Assert.Equal("", app.Run("input " + Redeem + "inputField GIFT888"));
            app.Click(Redeem + "exchangeBtn");

            var screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"8,888\"", 5);
            // The field is cleared after a successful redeem.
            Assert.Contains(Redeem + "inputField [input \"\"]", screen);
            Assert.Equal("GIFT888", server.HttpRequests.Single(r => r.Path == "code/change").Form["code"]);
        }

        [Fact]
        public void An_empty_code_shows_the_input_tip_unsent_and_a_refused_code_the_fail_dialog_of_its_code()
        {
            using var server = LoginTests.Server();
            using var app = OpenWelfareCenter(server);
            app.WaitFor(Tabs + "LeftTab(Clone)#2 [toggle off]");
            app.Click(Tabs + "LeftTab(Clone)#2");
            app.WaitFor(Redeem + "exchangeBtn [button]");
            app.Click(Redeem + "exchangeBtn");
            app.WaitFor("UITopTip/Text \"RedeemCode.inputCode\"", 5);
            // The empty code is caught before any request is made.
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "code/change");

            app.Run("input " + Redeem + "inputField EXPIRED2024"); // http/code/change/code=EXPIRED2024.json answers ret 2
            app.Click(Redeem + "exchangeBtn");
            // The dialog text ends in the ret code of the reply, 2. The typed code stays in the
            // field and no reward pop-up opens.
            var screen = app.WaitFor("UIDialogNormal/content/dialogText \"RedeemCode.exchangeFailTips_2\"", 5);
            Assert.Contains(Redeem + "inputField [input \"EXPIRED2024\"]", screen);
            Assert.DoesNotContain("== UIReward ==", screen);
        }
    }
}
