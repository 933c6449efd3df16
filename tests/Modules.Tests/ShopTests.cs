using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The shop (UIPayment) after a guest login, against the server stand-in's default data; billing answers unpaid.</summary>
    public class ShopTests
    {
        /// <summary>
        /// Cloned items get a #index suffix in the screen dump. Callers append the index of the
        /// channel or good to these prefixes.
        /// </summary>
        const string Channels = "UIPayment/content/LeftChannelNode/Viewport/Content/PaymentChannelBtn(Clone)#";
        const string Chips = "UIPayment/content/PaymentChipsScrollView/Content/PaymentItem#";
        /// <summary>
        /// The gem tab is checked with a single item, so this prefix has no index.
        /// </summary>
        const string Gem = "UIPayment/content/PaymentGemScrollView/Content/PaymentItem/";
        const string Card = "UIPaymentCardInput/content/";

        /// <summary>
        /// Waits until the app has had the replies of the login's preloads: while a request is out, the same request again
        /// is dropped (HttpManager), so a window opened in that moment would wait for nothing. A user is slower than that.
        /// </summary>
        public static void Preloaded(HostRunner app, StandInServer server, params string[] paths)
        {
            // Each reply is logged as DoHttpRequest with its full URL and a colon. Every listed
            // path has to appear within 10 seconds.
            app.WaitUntil(() => paths.All(p => app.Log.Contains("DoHttpRequest " + server.HttpBase + "/" + p + ":")), 10, "the replies of " + string.Join(", ", paths));
        }

        /// <summary>Logs in and opens the shop with the lobby's shop button; waits for the first goods.</summary>
        static HostRunner Shop(StandInServer server, string login = "login_guest_btn")
        {
            var app = LoginTests.LogIn(server, login);
            app.WaitFor("UILobby/content/BottomNode/PaymentBtn [button]");
            // Both lists are requested at login. Opening the shop before their replies would get
            // its own requests dropped as duplicates, and the shop would stay empty.
            Preloaded(app, server, "pay/channels", "pay/chips_info");
            app.Click("UILobby/content/BottomNode/PaymentBtn");
            // The first chip good's price shows that the goods list has been filled in.
            app.WaitFor(Chips + "0/goods_price_node/price_label \"29THB\"");
            return app;
        }

        /// <summary>
        /// The default is the first chip good. Other callers pass an item prefix ending in a slash.
        /// </summary>
        static void Buy(HostRunner app, string item = Chips + "0/") => app.Click(item + "payment_buy_btn");

        /// <summary>Picks a channel of pay/channels (0 GooglePlay, 1 truewallet, 2 truemoney, 3 bay).</summary>
        static void Channel(HostRunner app, int index)
        {
            // The toggle command turns the channel on, and an empty reply means the toggle was
            // found.
            Assert.Equal("", app.Run("toggle " + Channels + index));
            // Waiting for the toggle-on line makes sure the choice has reached the window before a
            // buy.
            app.WaitFor(Channels + index + " [toggle on]");
        }

        [Fact]
        public void The_shop_lists_the_channels_and_the_chip_and_gem_goods_and_Google_Play_unpaid_gives_the_not_supported_tip()
        {
            using var server = LoginTests.Server();
            using var app = Shop(server);
            // The last channel being listed means the channel list is complete, with channel 0 on
            // by default.
            var screen = app.WaitFor(Channels + "3 [toggle off]");
            Assert.Contains(Channels + "0 [toggle on]", screen);
            Assert.Contains(Channels + "1/discount_bg/discount_label \"+10%\"", screen);
            Assert.Contains("UIPayment/content/TopNode/ChipNode/Text \"500,000\"", screen);
            Assert.Contains(Chips + "0/goods_value_node/goods_value_label \"1,200,000\"", screen);
            // The crossed-out value is the base of 1,000,000. The shown 1,200,000 adds the 200,000
            // bonus, which is 20% of the base, as the discount label says.
            Assert.Contains(Chips + "0/goods_value_node/discard_goods_value_label \"1000000\"", screen); // 20% more than the base
            Assert.Contains(Chips + "0/send_goods_value_label \"200000\"", screen);
            Assert.Contains(Chips + "0/discount_anim/discount_label \"20%\"", screen);
            Assert.Contains(Chips + "0/goods_price_node/discard_price_label \"35THB\"", screen);
            Assert.Contains(Chips + "1/goods_price_node/price_label \"15THB\"", screen);
            Assert.DoesNotContain(Chips + "1/goods_price_node/discard_price_label", screen); // the display price is the price

            // With channel 0 on and billing answering unpaid, a buy only gives the not-supported
            // tip.
            Buy(app);
            app.WaitFor("UITopTip/Text \"Common.notSupportGooglePay\"", 5);

            // Switching to the gem tab hides the chip list and asks the server for the gem goods.
            Assert.Equal("", app.Run("toggle UIPayment/content/TopNode/TopTabGroup/GemToggle"));
            screen = app.WaitFor(Gem + "goods_price_node/price_label \"99THB\"");
            Assert.Contains(Gem + "goods_value_node/goods_value_label \"120\"", screen);
            Assert.DoesNotContain(Chips, screen);
            Assert.Contains(server.HttpRequests, r => r.Path == "pay/gem_info");
        }

        [Theory]
        [InlineData(1, "pay/recharge_mol_wallet", "truewallet-chips-1", "https://pay.example.com/truewallet?order=1001")]
        [InlineData(3, "pay/recharge_mol_bank", "bay-chips-1", "https://pay.example.com/bank?order=1002")]
        public void A_web_channel_asks_for_its_payment_page_and_opens_it_in_the_web_view(int channel, string path, string paymentId, string url)
        {
            using var server = LoginTests.Server();
            using var app = Shop(server);
            Channel(app, channel);
            Buy(app);
            app.WaitFor("== UIWebview ==", 10);
            Assert.Contains("[UniWebView stand-in] Load " + url, app.Log);
            // Single also asserts that exactly one request went out for the channel. Its form
            // carries the good's payment id and the scene, which is the lobby when the shop was
            // opened from there.
            var form = server.HttpRequests.Single(r => r.Path == path).Form;
            Assert.Equal((paymentId, "lobby"), (form["paymentId"], form["scene"]));
        }

        [Fact]
        public void The_cash_card_asks_for_a_PIN_and_sends_it_with_the_goods()
        {
            using var server = LoginTests.Server();
            using var app = Shop(server);
            Channel(app, 2);
            Buy(app);
            app.WaitFor(Card + "CommonBtn [button]", 5);
            app.Click(Card + "CommonBtn");
            // Confirming with an empty PIN gives the empty-code tip and sends no cash card
            // request.
            app.WaitFor("UITopTip/Text \"Shop.truemoneyCodeNull\"", 5);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "pay/recharge_mol_cashcard");

            Assert.Equal("", app.Run("input " + Card + "input_content_bg/pay_card_edit 12345678901234"));
            app.Click(Card + "CommonBtn");
            // The card input closes once the request has gone. The form must then hold the
            // channel, the PIN, the chips payment type and the good's payment id.
            app.WaitUntil(() => !app.Screen().Contains("== UIPaymentCardInput =="), 10, "the card input to close");
            var form = server.HttpRequests.Single(r => r.Path == "pay/recharge_mol_cashcard").Form;
            Assert.Equal(("truemoney", "12345678901234", "shopChips", "truemoney-chips-1"), (form["channel"], form["pinNo"], form["paymentType"], form["paymentId"]));
        }

        [Fact]
        public void A_refused_cash_card_shows_the_failure_dialog_and_keeps_the_input_open()
        {
            using var server = LoginTests.Server();
            // A non-zero ret in the cash card reply is a refusal.
            File.WriteAllText(Path.Combine(server.DataDir, "http/pay/recharge_mol_cashcard.json"), "{\"ret\":5,\"msg\":\"used card\"}");
            using var app = Shop(server);
            Channel(app, 2);
            Buy(app);
            Assert.Equal("", app.Run("input " + Card + "input_content_bg/pay_card_edit 1111"));
            app.Click(Card + "CommonBtn");
            var screen = app.WaitFor("UIDialogNormal/content/dialogText \"Shop.truemoneyFail\"", 10);
            // On a refusal, the failure dialog opens while the card input stays open behind it.
            Assert.Contains("== UIPaymentCardInput ==", screen);
        }

        [Fact]
        public void The_purchase_record_lists_the_orders_of_history_order()
        {
            using var server = LoginTests.Server();
            using var app = Shop(server);
            app.Click("UIPayment/RecordBtn");
            var screen = app.WaitFor("PaymentRecordItem#1/goods_value_label \"120 Gems\"", 10);
            Assert.Contains("UIPaymentRecord/content/record_scroll_list/Content/PaymentRecordItem#0/goods_value_label \"1,200,000\"", screen);
            Assert.DoesNotContain("UIPaymentRecord/content/emptyNode", screen);
        }

        [Fact]
        public void A_delivery_push_shows_the_reward_and_the_balances_of_the_chips_push_before_it()
        {
            using var server = LoginTests.Server();
            using var app = Shop(server);
            // The push can only reach the app after the server has seen its socket login packet.
            // Push returns how many clients got it, one here.
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            Assert.Equal(1, server.Push("delivered"));
            // The new chip balance is shown in full in the shop and abbreviated in the lobby's top
            // bar, 1.7M.
            var screen = app.WaitFor("UIPayment/content/TopNode/ChipNode/Text \"1,700,000\"", 10);
            Assert.Contains("UILobby/content/TopNode/TopLeftBtns/ChipNode/Text \"1.7M\"", screen);
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"1.2M\"", 5);
        }

        [Fact]
        public void The_open_payment_event_of_a_game_opens_the_shop_with_the_game_as_the_scene()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("UILobby/content/CenterNode/MainGameEnter [button]");
            app.Click("UILobby/content/CenterNode/MainGameEnter");
            // The game's table list has its own shop button, and it needs the same preloads as the
            // lobby's.
            app.WaitFor("UIDummyTableList/TopNode/PaymentBtn [button]");
            Preloaded(app, server, "pay/channels", "pay/chips_info");
            app.Click("UIDummyTableList/TopNode/PaymentBtn");
            app.WaitFor(Chips + "0/goods_price_node/price_label \"29THB\"");
            Channel(app, 1);
            Buy(app);
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "pay/recharge_mol_wallet"), 10, "the wallet request");
            // The scene sent with the payment names the game's window, not the lobby.
            Assert.Equal("DummyTableList", server.HttpRequests.Single(r => r.Path == "pay/recharge_mol_wallet").Form["scene"]);
        }

        [Fact]
        public void On_an_iPhone_the_shop_buys_through_Apple_which_answers_unpaid()
        {
            using var server = LoginTests.Server();
            // Apple is the only channel offered, so the buy goes through it without choosing a
            // channel.
            File.WriteAllText(Path.Combine(server.DataDir, "http/pay/channels.json"), "{\"ret\":0,\"info\":{\"channels\":[{\"name\":\"apple\",\"sort\":1,\"discount\":0}]}}");
            using var app = Shop(server, login: "login_apple_btn");
            Buy(app, Chips + "1/");
            // The host logs the unpaid Apple purchase with the good's product id.
            app.WaitUntil(() => app.Log.Contains("[IPhoneNative] purchase of chips_2: not paid"), 5, "the Apple purchase");
            Assert.Contains("payType = apple goodsType = Chips  paymentId = apple-chips-2", app.Log);
            // An unpaid Apple purchase shows no tip, unlike the Google Play case.
            Assert.DoesNotContain("UITopTip", app.Screen());
        }
    }
}
