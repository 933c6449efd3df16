/*
 * Checks what the lobby opens without a tap after a guest login: queued pop-ups, the fan pages
 * with their delayed reward claim, bankruptcy relief versus the top-up tip, and the novice guide.
 * Each test shapes the server data first (hall/info red dots, login guideStep, a push) and then
 * reads screen paths, the app log and the server's recorded HTTP requests. Time away from the app
 * is simulated with the "away N" command, which decides whether a fan-page reward is claimed.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Modules.Tests
{
    /// <summary>What the lobby opens by itself: the pop-ups after login, the fan pages, bankruptcy relief and the novice guide.</summary>
    public class LobbyPopupTests
    {
        /// <summary>
        /// Cloned entries are told apart by a #index suffix, so #0 is the first fan page and #1 the
        /// second.
        /// </summary>
        const string Fans = "UIOfficialFans/content/item_node/OfficialFansItem(Clone)";

        [Fact]
        public void After_login_the_pop_ups_of_popup_sort_open_one_after_another_as_each_is_closed()
        {
            using var server = LoginTests.Server(); // popupSort [0,5]: the sign-in (its red dot is on), then the fan pages
            using var app = LoginTests.LogIn(server);
            // The sign-in window comes first, and the fan pages must not be open while it is.
            var screen = app.WaitFor("UIWelfareCenter/Content/UISignIn/Content/SignInItem1/Text \"5,000\"");
            Assert.DoesNotContain("== UIOfficialFans ==", screen);

            app.Click("UIWelfareCenter/Content/CloseBtn");
            // Closing the welfare centre lets the next pop-up in the queue open.
            screen = app.WaitFor(Fans + "#0/CommonBtn [button] \"Follow\"", 10);
            Assert.DoesNotContain("== UIWelfareCenter ==", screen);
        }

        [Fact]
        public void A_fan_page_not_yet_claimed_gives_its_reward_on_a_return_after_five_seconds_and_a_claimed_one_only_opens()
        {
            using var server = LoginTests.Server();
            WelfareTests.Change(server, "hall/info.json", json => json["info"]["redDots"]["sign"] = false); // no sign-in due: the fan pages come first
            using var app = LoginTests.LogIn(server);
            var screen = app.WaitFor(Fans + "#1/CommonBtn [button] \"Add friend\"");
            // Only the first page shows a reward label, so only it has a reward to claim.
            Assert.Contains(Fans + "#0/reward_title/reward_label \"5,000\"", screen);
            Assert.DoesNotContain(Fans + "#1/reward_title", screen);
            Assert.DoesNotContain("== UIWelfareCenter ==", screen);

            app.Click(Fans + "#0/CommonBtn");
            app.Click(Fans + "#1/CommonBtn");
            // Each button's link shows in the log rather than on screen.
            Assert.Contains("open Facebook page https://www.facebook.com/example.fans", app.Log);
            Assert.Contains("https://line.me/R/ti/p/@example", app.Log);
            // A one-second absence is too short: no receiveReward request may follow within half a
            // second.
            app.Run("away 1");
            app.Wait(0.5);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "community/receiveReward");

            // 5.5 passes the five-second mark, so this return claims the first page's reward and
            // its label goes.
            app.Run("away 5.5");
            screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 5);
            Assert.DoesNotContain(Fans + "#0/reward_title", screen);
            // The claim's form carries type 1.
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "community/receiveReward").Form["type"]);
        }

        [Fact]
        public void A_fan_page_left_unclaimed_claims_nothing_once_the_fan_pages_are_closed()
        {
            using var server = LoginTests.Server();
            WelfareTests.Change(server, "hall/info.json", json => json["info"]["redDots"]["sign"] = false);
            using var app = LoginTests.LogIn(server);
            app.WaitFor(Fans + "#0/CommonBtn [button]");
            app.Click(Fans + "#0/CommonBtn");
            app.Run("away 1");
            app.Click("UIOfficialFans/content/close_btn");
            // The log is split on the focus handler's tag, so the piece count grows by one each
            // time that handler logs; an unchanged count means it did not run.
            int Heard() => app.Log.Split("[UIOfficialFans OnGameFocusEvent]").Length;
            var heard = Heard();
            // The return comes after the window closed, so a handler still registered would log
            // here and could claim.
            app.Run("away 5.5");
            app.Wait(1);
            Assert.Equal(heard, Heard()); // the window's focus handler has gone with it
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "community/receiveReward");
        }

        [Fact]
        public void A_bankrupt_push_not_due_for_relief_shows_the_top_up_tip_instead()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            // The push waits for the 0x5000 packet, the tests' mark that the broadcast link has
            // logged in.
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 30, "the broadcast login");
            var file = Path.Combine(server.DataDir, "push/test.json");
            // Type 15 with bankrupt 0 is the case not due for relief: the top-up tip shows, no
            // UIBankrupt opens and grant_info is never asked for.
            File.WriteAllText(file, new JsonArray(new JsonObject { ["cmd"] = "0x600A", ["fields"] = new JsonArray(new JsonArray("str", "{\"type\":15,\"bankrupt\":0}")) }).ToJsonString());
            server.Push(file);
            var screen = app.WaitFor("UIDialogNormal/content/dialogText \"Common.notEnoughChipsTip\"", 10);
            Assert.DoesNotContain("== UIBankrupt ==", screen);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "bankrupt/grant_info");
        }

        [Fact]
        public void The_bankruptcy_relief_shows_the_grant_and_claims_normal_and_vip_chips()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 30, "the broadcast login");
            // The named "bankrupt" push is due for relief, so UIBankrupt opens with the grant's
            // counts and chips.
            server.Push("bankrupt");
            var screen = app.WaitFor("UIBankrupt/content/getBtn [button]", 10);
            Assert.Contains("UIBankrupt/content/remainCount \"1/3\"", screen);
            Assert.Contains("UIBankrupt/content/rewards/rewardNormal/chips \"3,000\"", screen);
            Assert.Contains("UIBankrupt/content/rewards/rewardVip/chips \"1,500\"", screen);

            app.Click("UIBankrupt/content/getBtn");
            // The reward pop-up lists both grants, #0 the normal 3,000 and #1 the VIP 1,500, and a
            // single grant_receive request claims them.
            screen = app.WaitFor("UIReward/content/rewards/Item(Clone)#1/RewardItem/count \"1,500\"", 5);
            Assert.Contains("UIReward/content/rewards/Item(Clone)#0/RewardItem/count \"3,000\"", screen);
            Assert.DoesNotContain("== UIBankrupt ==", screen);
            Assert.Single(server.HttpRequests, r => r.Path == "bankrupt/grant_receive");
        }

        [Fact]
        public void A_guide_not_done_shows_on_the_lobby_claims_its_gift_and_steps_on()
        {
            using var server = LoginTests.Server();
            // NoviceOn turns the guide on in the server data; guideStep then sets where it starts.
            WelfareTests.NoviceOn(server);
            var login = Path.Combine(server.DataDir, "http/user/login.json");
            File.WriteAllText(login, File.ReadAllText(login).Replace("\"guideStep\":0", "\"guideStep\":11")); // at the welcome step
            using var app = LoginTests.LogIn(server);
            app.WaitFor("UINoviceGuide/Content/Bubble/Text \"NoviceGuide.welcome\"");
            // Tapping the welcome step's button claims the guide gift, seen as one
            // guide/gift_receive request and a 10,000 reward.
            app.Click("UINoviceGuide/Content/BoreholeBtn");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"10,000\"", 10);
            Assert.Single(server.HttpRequests, r => r.Path == "guide/gift_receive");
            app.Wait(2); // a tap in the first two seconds is ignored
            app.Click("UIReward/closeBtn");
            app.WaitFor("UINoviceGuide/Content/Bubble/Text \"NoviceGuide.playNowDummy\"", 5);
            app.WaitForAnswers("guide/step_update"); // the next step's report goes by the same path

            app.Click("UINoviceGuide/Content/Bubble/ClearPlayGameBtn");
            app.WaitFor("UINoviceGuide/Content/Bubble/Text \"NoviceGuide.welfareCenterGuide\"", 5);
            // Distinct drops repeated reports of the same step, so the count is of steps reached.
            string[] Steps() => server.HttpRequests.Where(r => r.Path == "guide/step_update").Select(r => r.Form["step"]).Distinct().ToArray();
            app.WaitUntil(() => Steps().Length == 3, 5, "the step reports");
            // Welcome 11 is followed by 13 and 14, with no report of 12 between them.
            Assert.Equal(new[] { "11", "13", "14" }, Steps());
        }
    }
}
