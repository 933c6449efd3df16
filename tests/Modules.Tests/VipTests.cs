using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The VIP window (level gifts, lucky packs, turntable and crystal shop) and the VIP reward push.</summary>
    public class VipTests
    {
        /// <summary>
        /// Path prefixes of the three tab panels, joined with child paths to match lines of the
        /// screen text that WaitFor and Screen return.
        /// </summary>
        const string Privilege = "UIVip/content/privilegePanel/";
        const string Gift = "UIVip/content/giftPanel/";
        const string Shop = "UIVip/content/shopPanel/";

        /// <summary>A server whose hall/info has the VIP switch on (and the given user/login level).</summary>
        static StandInServer Server(int vipLevel = 1)
        {
            var server = LoginTests.Server();
            var hall = Path.Combine(server.DataDir, "http/hall/info.json");
            // Plain text replacement, so it only matches the exact spelling with no whitespace
            // after the colon. Without a match the file is written back unchanged.
            File.WriteAllText(hall, File.ReadAllText(hall).Replace("\"switchInfo\":{", "\"switchInfo\":{\"vip\":true,"));
            var login = Path.Combine(server.DataDir, "http/user/login.json");
            // For vipLevel 0, "vipLevel":1 becomes "vipLevel":0. The default of 1 rewrites the
            // same text.
            File.WriteAllText(login, File.ReadAllText(login).Replace("\"vipLevel\":1", "\"vipLevel\":" + vipLevel));
            return server;
        }

        /// <summary>
        /// A null tab leaves the window on the privilege panel. Otherwise tab names a child of
        /// leftNode such as "giftTab" or "shopTab".
        /// </summary>
        static HostRunner OpenVip(StandInServer server, string tab = null)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("TopLeftBtns/VipBtn [button]");
            app.Click("UILobby/content/TopNode/TopLeftBtns/VipBtn");
            // The points text shows the window has its data. The other tests rely on these 200 of
            // 500 points.
            app.WaitFor(Privilege + "info/levelSlider/points \"200/500\"");
            app.WaitForAnswers("vip/luckyPkgList"); // the window's own request: the gift tab's would be dropped meanwhile
            if (tab != null) app.Click("UIVip/content/leftNode/" + tab);
            return app;
        }

        /// <summary>
        /// Clicks closeBtn under the given window root, which defaults to UIReward. An earlier
        /// click would be ignored and leave the pop-up open.
        /// </summary>
        static void CloseReward(HostRunner app, string window = "UIReward")
        {
            app.Wait(2); // the pop-up ignores taps in its first two seconds
            app.Click(window + "/closeBtn");
        }

        [Fact]
        public void The_privileges_show_the_points_and_level_a_reached_gift_is_claimed_and_one_not_reached_gives_a_tip()
        {
            using var server = Server();
            using var app = OpenVip(server);
            var screen = app.WaitFor(Privilege + "nextLevelNode/giftBtn/vip \"V1\"");
            // 300THB is the 500 points of the next level minus the 200 reached.
            Assert.Contains(Privilege + "info/nextLevelRemainTips \"Top up 300THB more to reach the next level\"", screen);
            Assert.Contains(Privilege + "info/vipIcon/vipLevel \"1\"", screen);
            Assert.Contains(Privilege + "currentLevelNode/vipLevel \"V1\"", screen);
            // The bubble shows the gift as 20K, while the reward pop-up prints the same amount as
            // 20,000.
            Assert.Contains(Privilege + "nextLevelNode/giftBtn/boneFollower/bubble/chips \"20K\"", screen);

            app.Click(Privilege + "nextLevelNode/giftBtn");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"20,000\"", 10);
            // Single also proves the claim sent exactly one request, with the level of the gift.
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "vip/receiveLevelReward").Form["level"]);
            CloseReward(app);
            app.WaitFor(Privilege + "nextLevelNode/giftBtn/vip \"V2\""); // the claimed level leaves the list

            app.Click(Privilege + "nextLevelNode/giftBtn");
            app.WaitFor("UITopTip/Text \"Vip.levelGiftGetFailTips_10021\"");
            // Still one request: the tip for V2 comes without asking the server.
            Assert.Single(server.HttpRequests, r => r.Path == "vip/receiveLevelReward");
        }

        [Fact]
        public void A_lucky_pack_is_bought_through_the_payment_choice_where_billing_answers_unpaid_and_a_locked_one_moves_to_the_unlocked()
        {
            using var server = Server();
            using var app = OpenVip(server, "giftTab");
            app.WaitFor(Gift + "info/nextBtn [button]");
            var screen = app.WaitFor(Gift + "info/buyBtn/Text \"99THB\"");
            Assert.Contains(Gift + "packList/Content/Item/content/chips \"200,000\"", screen);
            Assert.Contains(Gift + "packList/Content/Item/content/star/value \"x2\"", screen);

            app.Click(Gift + "info/nextBtn");
            app.WaitFor(Gift + "info/buyBtn/Text \"299THB\"");
            app.Click(Gift + "info/buyBtn"); // VIP 2's pack is locked: back to the pack of the reached level
            app.WaitFor(Gift + "info/buyBtn/Text \"99THB\"");
            Assert.DoesNotContain("== UIPaymentSelect ==", app.Screen());

            app.Click(Gift + "info/buyBtn");
            screen = app.WaitFor("== UIPaymentSelect ==");
            // The list holds at least two payment options, since item #1 exists.
            Assert.Contains("UIPaymentSelect/content/list/Viewport/Content/PayItem(Clone)#1", screen);
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "pay/preClick"), 5, "the pack's click report");
            // The click report names the pack of the reached level.
            Assert.Equal("vip1pkg", server.HttpRequests.First(r => r.Path == "pay/preClick").Form["paymentId"]);
            app.Click("UIPaymentSelect/content/list/Viewport/Content/PayItem(Clone)#0");
            app.WaitFor("UITopTip/Text \"Common.notSupportGooglePay\"");
        }

        [Fact]
        public void The_turntable_spins_to_its_prize_then_needs_stars_and_the_crystal_shop_redeems_what_the_crystals_pay()
        {
            using var server = Server();
            using var app = OpenVip(server, "shopTab");
            var screen = app.WaitFor(Shop + "crystal/value \"120\"");
            Assert.Contains(Shop + "turntableNode/turntable/item1/count \"30000\"", screen);
            Assert.Contains(Shop + "turntableNode/freeTimes", screen);

            app.Click(Shop + "turntableNode/turnBtn");
            // The long timeout leaves room for the wheel's spin before the pop-up.
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"30,000\"", 30);
            Assert.Single(server.HttpRequests, r => r.Path == "vip/draw");
            CloseReward(app);
            app.Click(Shop + "turntableNode/turnBtn"); // no free spin left and 1 of the 3 stars
            app.WaitFor("UITopTip/Text \"Vip.turntableFailTips_10008\"");
            // The refused spin sent no request.
            Assert.Single(server.HttpRequests, r => r.Path == "vip/draw");

            app.Click(Shop + "shopNode/goodsList/Content/GoodsItem#1/buyBtn"); // 400 crystals
            // 400 crystals is more than the 120 held, so this tip appears. No redeem request is
            // sent, as the Single below confirms.
            app.WaitFor("UITopTip/Text \"Vip.exchangeGoodsFail_10008\"");
            app.Click(Shop + "shopNode/goodsList/Content/GoodsItem#0/buyBtn"); // 50 crystals
            // A redeem that the crystals cover first asks for confirmation.
            app.Click("UIDialogNormal/content/btns/confirmBtn");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"100K\"", 10);
            Assert.Equal("101", server.HttpRequests.Single(r => r.Path == "vip/redeem").Form["id"]);
            // 120 crystals minus the 50 spent leaves 70.
            Assert.Contains(Shop + "crystal/value \"70\"", app.Screen());
            CloseReward(app);

            app.Click(Shop + "recordBtn");
            // The record lists the turntable prize won above.
            app.WaitFor("UITaskLotteryRewardRecore/content/reward_list/Content/TaskLotteryRewardRecoreItem/reward_label \"30,000 chips\"");
            Assert.Contains(server.HttpRequests, r => r.Path == "vip/redeemSelfHistory");
        }

        [Fact]
        public void A_player_below_VIP_1_cannot_spin_the_turntable()
        {
            using var server = Server(vipLevel: 0);
            using var app = OpenVip(server, "shopTab");
            app.WaitFor(Shop + "crystal/value \"120\"");
            app.Click(Shop + "turntableNode/turnBtn");
            // The level check happens before any request, so vip/draw is never sent.
            app.WaitFor("UITopTip/Text \"Vip.turntableFailTips_10038\"");
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "vip/draw");
        }

        [Fact]
        public void A_VIP_reward_pushed_with_a_purchase_shows_after_its_reward_pop_up_with_the_level_up()
        {
            // The plain login server, with the VIP switch left as in the default data.
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("TopLeftBtns/ChipNode/Text \"500K\"");
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            // Push is expected to report 1 for this reward.
            Assert.Equal(1, server.Push("vip-reward"));
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"300K\"", 10);
            // The VIP reward waits while the ordinary reward pop-up is open.
            Assert.DoesNotContain("== UIVipReward ==", app.Screen());

            CloseReward(app);
            // Closing the ordinary pop-up brings up the VIP reward for V1. The level-up window
            // follows it, showing level 2.
            var screen = app.WaitFor("UIVipReward/content/rewards/Item(Clone)/RewardItem/count \"50,000\"", 10);
            Assert.Contains("UIVipReward/content/rewards/Item(Clone)/vipLevel \"V1\"", screen);
            Assert.Contains("UIVipLevelUp/content/vipIcon/vipLevel \"2\"", app.WaitFor("== UIVipLevelUp =="));
        }
    }
}
