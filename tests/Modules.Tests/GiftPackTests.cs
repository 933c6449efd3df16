using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The paid offers of the lobby: gift packs, and their payment choice (UIPaymentSelect); billing answers unpaid.</summary>
    public class GiftPackTests
    {
        public const string Select = "UIPaymentSelect/content/list/Viewport/Content/PayItem(Clone)#";
        const string First = "UIFirstCharge/content/panel/FirstChargePanel/info/";
        const string Flash = "UIFlashSale/content/panel/FlashSalePanel/";
        const string Tabs = "UIGiftPackCenter/content/tabList/Content/TabItem#";

        /// <summary>A server whose hall/info switches the given features on, with the flash sale's and the lucky charge's times.</summary>
        public static StandInServer Server(string[] switches, long timeLimited = 0, long luckyPayRestTime = 0)
        {
            var server = LoginTests.Server();
            Change(server, "hall/info", info =>
            {
                foreach (var key in switches) info["switchInfo"][key] = true;
                info["timeLimited"] = timeLimited;
                info["luckyPayRestTime"] = luckyPayRestTime;
            });
            return server;
        }

        /// <summary>Changes the info of a reply in the server's data.</summary>
        public static void Change(StandInServer server, string reply, Action<JsonObject> change)
        {
            var path = Path.Combine(server.DataDir, "http", reply + ".json");
            var json = JsonNode.Parse(File.ReadAllText(path));
            change(json["info"].AsObject());
            File.WriteAllText(path, json.ToJsonString());
        }

        /// <summary>Logs in and taps the lobby button once the login's gift pack preload has its reply.</summary>
        public static HostRunner Open(StandInServer server, string button)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("UILobby/content/" + button + " [button]");
            ShopTests.Preloaded(app, server, "giftpkg/detail");
            app.Click("UILobby/content/" + button);
            return app;
        }

        [Fact]
        public void The_first_charge_pack_shows_price_rebate_and_chips_and_buys_through_the_payment_choice()
        {
            using var server = Server(new[] { "firstTopUp" });
            using var app = Open(server, "TopNode/TopRightBtns/FirstChargeBtn");
            var screen = app.WaitFor(First + "buyBtn [button] \"35THB\"");
            Assert.Contains(First + "percentNode/percent \"300%\"", screen);
            Assert.Contains(First + "originalChips \"750,000\"", screen);
            Assert.Contains(First + "chipsNode/chipsText \"3,000,000\"", screen);
            Assert.Equal("2", server.HttpRequests.First(r => r.Path == "giftpkg/detail").Form["type"]);

            app.Click(First + "buyBtn");
            screen = app.WaitFor(Select + "3/arrow", 5); // GooglePlay, truewallet, truemoney and iBanking for the banks
            Assert.DoesNotContain(Select + "4", screen);
            app.Click(Select + "0");
            app.WaitFor("UITopTip/Text \"Common.notSupportGooglePay\"", 5);
        }

        [Fact]
        public void The_flash_sale_shows_its_prices_and_chips_and_counts_down_hours_minutes_and_seconds()
        {
            using var server = Server(new[] { "timeLimited" }, timeLimited: 5025);
            using var app = Open(server, "TopNode/TopRightBtns/FlaseSaleBtn");
            var screen = app.WaitFor(Flash + "buyBtn [button] \"99THB\"");
            Assert.Contains(Flash + "originalPrice \"199THB\"", screen);
            Assert.Contains(Flash + "chipsText \"2,000,000\"", screen);
            Assert.Contains(Flash + "hourText \"01\"", screen);
            Assert.Contains(Flash + "minuteText \"23\"", screen);
            var seconds = screen.Split('\n').Single(l => l.StartsWith(Flash + "secondText"));
            Assert.Matches("\"4[0-5]\"$", seconds);
            app.Wait(2);
            Assert.DoesNotContain(seconds, app.Screen());
            Assert.Contains("UILobby/content/TopNode/TopRightBtns/FlaseSaleBtn/downTimeLabel \"01:23:", app.Screen());
        }

        [Fact]
        public void The_flash_sale_closes_when_its_count_down_ends()
        {
            using var server = Server(new[] { "timeLimited" }, timeLimited: 5025);
            File.WriteAllText(Path.Combine(server.DataDir, "http/giftpkg/detail/type=3.json"),
                File.ReadAllText(Path.Combine(server.DataDir, "http/giftpkg/detail/type=3.json")).Replace("\"time\":5025", "\"time\":2"));
            using var app = Open(server, "TopNode/TopRightBtns/FlaseSaleBtn");
            app.WaitFor(Flash + "secondText \"02\"");
            app.WaitUntil(() => !app.Screen().Contains("== UIFlashSale =="), 10, "the flash sale to close");
        }

        [Fact]
        public void The_gift_pack_centre_has_a_tab_per_pack_of_giftpkg_center_and_shows_the_joy_play_pack()
        {
            using var server = Server(new[] { "pkgCenter" });
            using var app = Open(server, "BottomNode/Layout/GiftPackBtn");
            var screen = app.WaitFor(Tabs + "2/unCheckText \"GiftPackCenter.packName_JoyPlay\"");
            Assert.Contains(Tabs + "0 [toggle on]", screen);
            Assert.Contains("UIGiftPackCenter/content/panel/FirstChargePanel/info/buyBtn [button] \"35THB\"", screen);

            Assert.Equal("", app.Run("toggle " + Tabs + "2"));
            const string Joy = "UIGiftPackCenter/content/panel/JoyPlayGiftPackPanel/";
            screen = app.WaitFor(Joy + "buyBtn [button] \"29THB\"");
            Assert.Contains(Joy + "chipsValue \"800,000C\"", screen);
            Assert.Contains(Joy + "magicValue \"30M\"", screen);
            Assert.DoesNotContain("FirstChargePanel", screen);

            Assert.Equal("", app.Run("toggle " + Tabs + "1"));
            app.WaitFor("UIGiftPackCenter/content/panel/FlashSalePanel/buyBtn [button] \"99THB\"");
            app.Click("UIGiftPackCenter/content/panel/FlashSalePanel/buyBtn");
            app.WaitFor(Select + "3/arrow", 5);
        }

        [Fact]
        public void A_buy_without_the_joy_play_pack_s_detail_logs_its_error_and_the_app_goes_on()
        {
            using var server = Server(new[] { "pkgCenter" });
            File.WriteAllText(Path.Combine(server.DataDir, "http/giftpkg/detail/type=4.json"), "{\"ret\":3}");
            using var app = Open(server, "BottomNode/Layout/GiftPackBtn");
            app.WaitFor(Tabs + "2/unCheckText \"GiftPackCenter.packName_JoyPlay\"");
            Assert.Equal("", app.Run("toggle " + Tabs + "2"));
            app.WaitForAnswers("giftpkg/detail");
            app.Click("UIGiftPackCenter/content/panel/JoyPlayGiftPackPanel/buyBtn");
            Assert.Contains("at Modules_Lobby.JoyPlayGiftPackPanel.OnClickBuyBtn", app.WaitFor("== UILogWin =="));
        }

        [Fact]
        public void A_gift_pack_centre_without_packs_tells_so_and_closes()
        {
            using var server = Server(new[] { "pkgCenter" });
            Change(server, "giftpkg/center", info => info["list"] = new JsonArray());
            using var app = Open(server, "BottomNode/Layout/GiftPackBtn");
            var screen = app.WaitFor("UITopTip/Text \"GiftPackCenter.withoutGiftPack\"");
            Assert.DoesNotContain("== UIGiftPackCenter ==", screen);
        }

        [Fact]
        public void Packs_that_come_back_after_a_centre_without_packs_show_again()
        {
            using var server = Server(new[] { "pkgCenter" });
            var center = Path.Combine(server.DataDir, "http/giftpkg/center.json");
            var packs = File.ReadAllText(center);
            using var app = Open(server, "BottomNode/Layout/GiftPackBtn");
            app.WaitFor(Tabs + "2/unCheckText \"GiftPackCenter.packName_JoyPlay\"");
            app.Click("UIGiftPackCenter/content/closeBtn");
            app.WaitUntil(() => !app.Screen().Contains("== UIGiftPackCenter =="), 10, "the centre to close");

            Change(server, "giftpkg/center", info => info["list"] = new JsonArray());
            app.Click("UILobby/content/BottomNode/Layout/GiftPackBtn");
            app.WaitFor("UITopTip/Text \"GiftPackCenter.withoutGiftPack\"");
            app.WaitUntil(() => !app.Screen().Contains("== UIGiftPackCenter =="), 10, "the centre to close");

            File.WriteAllText(center, packs);
            app.Click("UILobby/content/BottomNode/Layout/GiftPackBtn");
            app.WaitFor(Tabs + "2/unCheckText \"GiftPackCenter.packName_JoyPlay\"", 10);
        }

        [Fact]
        public void The_payment_choice_opens_the_bank_list_under_iBanking_and_a_bank_pays_on_its_web_page()
        {
            using var server = Server(new[] { "firstTopUp" });
            using var app = Open(server, "TopNode/TopRightBtns/FirstChargeBtn");
            app.WaitFor(First + "buyBtn [button] \"35THB\"");
            app.Click(First + "buyBtn");
            app.WaitFor(Select + "3/arrow", 5);
            Assert.DoesNotContain("UIPaymentSelect/content/bankList/", app.Screen());
            app.Click(Select + "3");
            app.WaitFor("UIPaymentSelect/content/bankList/BankItem(Clone)#1 [button]", 5);
            app.Click("UIPaymentSelect/content/bankList/BankItem(Clone)#1");
            app.WaitUntil(() => app.Log.Contains("[UniWebView stand-in] Load https://pay.example.com/bank?order=1002"), 10, "the bank's page");
            Assert.Equal("pkg102-kbank", server.HttpRequests.Single(r => r.Path == "pay/recharge_mol_bank").Form["paymentId"]);
        }

        [Fact]
        public void A_pack_with_a_single_payment_pays_at_once_without_a_choice()
        {
            using var server = Server(new[] { "firstTopUp" });
            var path = Path.Combine(server.DataDir, "http/giftpkg/detail/type=2.json");
            var json = JsonNode.Parse(File.ReadAllText(path));
            var list = json["info"]["paymentList"].AsArray();
            var wallet = list[1].DeepClone();
            list.Clear();
            list.Add(wallet);
            File.WriteAllText(path, json.ToJsonString());
            using var app = Open(server, "TopNode/TopRightBtns/FirstChargeBtn");
            app.WaitFor(First + "buyBtn [button] \"35THB\"");
            app.Click(First + "buyBtn");
            app.WaitFor("== UIWebview ==", 10);
            Assert.DoesNotContain("== UIPaymentSelect ==", app.Screen());
            Assert.Equal("pkg102-truewallet", server.HttpRequests.Single(r => r.Path == "pay/recharge_mol_wallet").Form["paymentId"]);
        }

        [Fact]
        public void A_pack_paid_by_banks_only_offers_iBanking_whose_bank_list_pays()
        {
            using var server = Server(new[] { "firstTopUp" });
            var path = Path.Combine(server.DataDir, "http/giftpkg/detail/type=2.json");
            var json = JsonNode.Parse(File.ReadAllText(path));
            var list = json["info"]["paymentList"].AsArray();
            var banks = new[] { list[3].DeepClone(), list[4].DeepClone() };
            list.Clear();
            foreach (var bank in banks) list.Add(bank);
            File.WriteAllText(path, json.ToJsonString());
            using var app = Open(server, "TopNode/TopRightBtns/FirstChargeBtn");
            app.WaitFor(First + "buyBtn [button] \"35THB\"");
            app.Click(First + "buyBtn");
            app.WaitFor("UIPaymentSelect/content/list/Viewport/Content/PayItem(Clone)/arrow", 5);
            app.Click("UIPaymentSelect/content/list/Viewport/Content/PayItem(Clone)");
            app.WaitFor("UIPaymentSelect/content/bankList/BankItem(Clone)#1 [button]", 5);
            app.Click("UIPaymentSelect/content/bankList/BankItem(Clone)#1");
            app.WaitUntil(() => app.Log.Contains("[UniWebView stand-in] Load https://pay.example.com/bank?order=1002"), 10, "the bank's page");
            Assert.Equal("pkg102-kbank", server.HttpRequests.Single(r => r.Path == "pay/recharge_mol_bank").Form["paymentId"]);
        }

        [Fact]
        public void A_delivery_closes_the_pack_and_shows_the_reward()
        {
            using var server = Server(new[] { "firstTopUp" });
            using var app = Open(server, "TopNode/TopRightBtns/FirstChargeBtn");
            app.WaitFor(First + "buyBtn [button] \"35THB\"");
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            server.Push("delivered");
            var screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"1.2M\"", 10);
            Assert.DoesNotContain("== UIFirstCharge ==", screen);
        }
    }

    /// <summary>The charge lottery (UIChargeLottery): a wheel whose spins come with purchases.</summary>
    public class ChargeLotteryTests
    {
        const string Panel = "UIChargeLottery/content/ChargeLotteryPanel/";

        static StandInServer Server() => GiftPackTests.Server(new[] { "chargeLottery" });
        static HostRunner Open(StandInServer server) => GiftPackTests.Open(server, "CenterNode/LeftGiftPackNode/ChargeLotteryBtn");

        [Fact]
        public void The_wheel_shows_its_prizes_and_jackpot_and_a_spin_gives_the_prize_then_offers_the_next_purchase()
        {
            using var server = Server();
            using var app = Open(server);
            var screen = app.WaitFor(Panel + "CommonBtn [button] \"ChargeLottery.lottery\"");
            Assert.Contains(Panel + "jackpot_num_label \"12,345,678\"", screen);
            Assert.Contains(Panel + "reward_frame/Text \"2M\"", screen);
            Assert.Contains(Panel + "frame_list/LotteryFrameItem0/jackpot_node/Text \"20%\"", screen);
            Assert.Contains(Panel + "frame_list/LotteryFrameItem5/normal_node/Text \"60K\"", screen);
            Assert.Contains(Panel + "frame_list/LotteryFrameItem11/jackpot_node1/Text \"5M\"", screen);
            Assert.DoesNotContain(Panel + "charge_count_label", screen);
            app.WaitFor(Panel + "LotteryBroadcastScroll/Scroll View/Content/ChargeLotteryBroadcastItem#2 \"Guest 10004 won a Phone\""); // from paycarousel/scrollLog

            app.Click(Panel + "CommonBtn");
            Assert.Contains(Panel + "CommonBtn [button, disabled]", app.WaitFor(Panel + "frame_list/LotteryFrameItem0/jackpot_node/move_bg", 5)); // the spin runs
            screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"60,000\"", 30);
            Assert.Contains(Panel + "CommonBtn [button] \"35THB\"", screen);
            Assert.Contains(Panel + "charge_count_label \"1/3\"", screen);
            Assert.Equal("7", server.HttpRequests.Single(r => r.Path == "paycarousel/lottery").Form["configId"]);
        }

        [Fact]
        public void A_refused_spin_shows_the_tip_of_its_code()
        {
            using var server = Server();
            File.WriteAllText(Path.Combine(server.DataDir, "http/paycarousel/lottery.json"), "{\"ret\":10001}");
            using var app = Open(server);
            app.WaitFor(Panel + "CommonBtn [button] \"ChargeLottery.lottery\"");
            app.Click(Panel + "CommonBtn");
            var screen = app.WaitFor("UITopTip/Text \"Common.retCodeTpis_10001\"", 5);
            Assert.DoesNotContain("== UILogWin ==", screen);
        }

        [Theory]
        [InlineData(1, "[button]")]
        [InlineData(3, "[button, disabled]")]
        public void With_no_spins_left_the_button_offers_a_purchase_until_the_day_s_purchases_are_used_up(int todayPayCount, string button)
        {
            using var server = Server();
            GiftPackTests.Change(server, "paycarousel/info", info => { info["restOpCount"] = 0; info["todayPayCount"] = todayPayCount; });
            using var app = Open(server);
            var screen = app.WaitFor(Panel + "CommonBtn " + button + " \"35THB\"");
            Assert.Contains(Panel + "charge_count_label \"" + todayPayCount + "/3\"", screen);
            if (todayPayCount == 3) return;
            app.Click(Panel + "CommonBtn");
            app.WaitFor(GiftPackTests.Select + "1 [button]", 5);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "paycarousel/lottery");
        }

        [Fact]
        public void The_jackpot_and_records_windows_list_the_winners_and_the_player_s_prizes()
        {
            using var server = Server();
            using var app = Open(server);
            app.WaitFor(Panel + "CommonBtn [button] \"ChargeLottery.lottery\"");
            app.Click(Panel + "jackpot_num_btn");
            const string Jackpot = "UIChargeLotteryJackpot/Content/";
            var screen = app.WaitFor(Jackpot + "HitPotPlayerListNode/PlayerList/Content/ChargeLotteryHitPotPlayerListItem/Name \"Lucky 10002\"", 10);
            Assert.Contains(Jackpot + "Text \"0,012,345,678\"", screen);
            Assert.Contains(Jackpot + "ConfigNode/Layout/ThreeKindNode/Percentage \"20%\"", screen);
            Assert.Contains(Jackpot + "HitPotPlayerListNode/PlayerList/Content/ChargeLotteryHitPotPlayerListItem/WinChips \"2.46M\"", screen);
            app.Click(Jackpot + "CloseBtn");

            app.Click(Panel + "record_btn");
            app.WaitFor("UITaskLotteryRewardRecore/content/reward_list/Content/TaskLotteryRewardRecoreItem/reward_label \"Phone\"", 10);
            Assert.Contains(server.HttpRequests, r => r.Path == "paycarousel/records");
        }

        [Fact]
        public void A_jackpot_push_rolls_the_jackpot_to_its_value()
        {
            using var server = Server();
            using var app = Open(server);
            app.WaitFor(Panel + "jackpot_num_label \"12,345,678\"");
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            server.Push("carousel-jackpot");
            app.WaitFor(Panel + "jackpot_num_label \"13,000,000\"", 10);
        }
    }

    /// <summary>The lucky charge (UILuckyCharge): a pack that gives lottery codes for a period's draw.</summary>
    public class LuckyChargeTests
    {
        const string Window = "UILuckyCharge/content/";

        static StandInServer Server() => GiftPackTests.Server(new[] { "luckyPay" }, luckyPayRestTime: 600);
        static HostRunner Open(StandInServer server) => GiftPackTests.Open(server, "CenterNode/LeftGiftPackNode/LuckyChargeBtn");

        static void Push(StandInServer server, string body)
        {
            var file = Path.Combine(server.DataDir, "push/test.json");
            File.WriteAllText(file, new JsonArray(new JsonObject { ["cmd"] = "0x600C", ["fields"] = new JsonArray(new JsonArray("str", body)) }).ToJsonString());
            Assert.Equal(1, server.Push(file));
        }

        static void Latest(StandInServer server, int logStatus, string reward)
        {
            File.WriteAllText(Path.Combine(server.DataDir, "http/luckypay/latest.json"), new JsonObject
            {
                ["ret"] = 0,
                ["info"] = new JsonArray(new JsonObject { ["periodId"] = 12, ["codes"] = new JsonArray("A1B2C4"), ["reward"] = reward, ["logStatus"] = logStatus, ["DeliverStatus"] = 4 })
            }.ToJsonString());
        }

        [Fact]
        public void A_running_period_shows_the_pack_its_count_down_and_the_last_winners_and_buys_through_the_payment_choice()
        {
            using var server = Server();
            using var app = Open(server);
            const string Rewards = Window + "packNode/rewardList/Viewport/Content/RewardItem(Clone)#";
            app.WaitFor(Rewards + "1/count \"100K\"");
            var screen = app.WaitFor(Window + "recordBriefNode/briefList/Content/RecordItem/UserItem(Clone)/userName \"Lucky 10002\""); // from luckypay/history
            Assert.Contains(Rewards + "0/count \"Phone\"", screen);
            Assert.Contains(Window + "packNode/buyBtn [button] \"LuckyCharge.luckyChargePrice\"", screen);
            Assert.Matches("lotteryNode/remainTime \"LuckyCharge.remainTime00:(10:00|09:5\\d)\"", screen);
            Assert.Contains(Window + "lotteryNode/sellCount", screen);
            Assert.DoesNotContain(Window + "inLotteryNode", screen);
            Assert.True(new[] { "luckypay/info", "luckypay/history", "luckypay/latest" }.All(p => server.HttpRequests.Any(r => r.Path == p)));

            app.Click(Window + "packNode/buyBtn");
            app.WaitFor(GiftPackTests.Select + "1 [button]", 5);
            app.Click(GiftPackTests.Select + "0");
            app.WaitFor("UITopTip/Text \"Common.notSupportGooglePay\"", 5);
        }

        [Fact]
        public void The_records_windows_list_the_player_s_codes_and_the_winners()
        {
            using var server = Server();
            using var app = Open(server);
            app.WaitFor(Window + "recordBriefNode/moreBtn [button]");
            app.Click(Window + "myRecordBtn");
            app.WaitFor("UILuckyLotteryMyRecord/content/dataList/Content/RecordItem/codes/Viewport/Content/codesText \"A1B2C4\\nA1B2C5\"", 10);
            app.Click(Window + "recordBriefNode/moreBtn");
            app.WaitFor("UILuckyLotteryRecord/bg/content/dataList/Content/RecordItem/Item(Clone)/luckyCode \"A1B2C3\"", 10);
        }

        [Fact]
        public void A_waiting_period_offers_nothing_until_the_push_that_opens_the_next_one()
        {
            using var server = Server();
            GiftPackTests.Change(server, "luckypay/info", info => { info["status"] = 1; info["startRemainTime"] = 300; });
            using var app = Open(server);
            var screen = app.WaitFor(Window + "packNode/buyBtn [button, disabled] \"LuckyCharge.waitStart\"");
            Assert.Contains(Window + "lotteryNode/remainTime \"LuckyCharge.startRemainTime00:0", screen);
            Assert.DoesNotContain(Window + "lotteryNode/sellCount", screen);

            GiftPackTests.Change(server, "luckypay/info", info => { info["status"] = 0; info["startRemainTime"] = 0; });
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            Push(server, "{\"type\":17,\"startRemain\":0,\"endRemain\":600}");
            screen = app.WaitFor(Window + "packNode/buyBtn [button] \"LuckyCharge.luckyChargePrice\"", 10);
            Assert.Contains(Window + "lotteryNode/remainTime \"LuckyCharge.remainTime", screen);
        }

        [Fact]
        public void The_sold_out_push_refreshes_the_lobby_and_the_pack_which_then_sells_no_more()
        {
            using var server = Server();
            using var app = Open(server);
            app.WaitFor(Window + "packNode/buyBtn [button] \"LuckyCharge.luckyChargePrice\"");
            GiftPackTests.Change(server, "luckypay/info", info => info["isSoldOut"] = true);
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            var halls = server.HttpRequests.Count(r => r.Path == "hall/info");
            Push(server, "{\"type\":18}");
            app.WaitFor(Window + "packNode/buyBtn [button, disabled] \"LuckyCharge.soldOut\"", 10);
            Assert.True(server.HttpRequests.Count(r => r.Path == "hall/info") > halls);
        }

        [Fact]
        public void A_won_draw_opens_the_reward_pop_up_which_lists_the_prizes_after_its_intro()
        {
            using var server = Server();
            Latest(server, 2, "[{\"typ\":1,\"count\":100000},{\"typ\":4,\"count\":1,\"desc\":\"Phone card\",\"pic\":\"\"}]");
            using var app = Open(server);
            Assert.DoesNotContain("UILuckChargeReward/content/rewards/", app.WaitFor("== UILuckChargeReward =="));
            const string Rewards = "UILuckChargeReward/content/rewards/Item(Clone)#";
            var screen = app.WaitFor(Rewards + "1/RewardItem/count \"Phone card\"", 5);
            Assert.Contains(Rewards + "0/RewardItem/count \"100K\"", screen);
            Assert.Contains("UILuckChargeReward/content/optBtn [button]", screen); // the phone card waits for a phone number
        }

        [Fact]
        public void A_lost_draw_says_so_only_once_the_period_has_ended()
        {
            using var server = Server();
            Latest(server, 1, "");
            using var app = Open(server);
            app.WaitFor(Window + "packNode/buyBtn [button] \"LuckyCharge.luckyChargePrice\"");
            app.Wait(1);
            Assert.DoesNotContain("== UIDialogNormal ==", app.Screen());

            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            server.Push("luckypay-open");
            app.WaitFor("UIDialogNormal/content/dialogText \"LuckyCharge.notWin\"", 10);
            Assert.DoesNotContain("== UILuckChargeReward ==", app.Screen());
        }
    }
}
