using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>Sending chips (UIDonate from the lobby's send-chips button) after a guest login.</summary>
    public class DonateTests
    {
        public const string Row = "UIDonate/ListView/SearchListView/ListView/Content/DonateSearchItem";
        const string Search = "UIDonate/ListView/SearchListView/Top/";
        const string Send = "UIDonateSend/content/";
        const string Records = "UIDonate/ListView/RecordListView/";

        /// <summary>A server whose guest has a bound phone (or not), and the donate window open on the recommended players.</summary>
        static HostRunner OpenDonate(out StandInServer server, bool phoneBound = false)
        {
            // Reads login.json from the default data. When phoneBound is set, phoneBinding 0
            // becomes 1 in the text passed to LoginTests.Server; otherwise null is passed.
            var login = File.ReadAllText(Path.Combine(StandInServer.DefaultDataDir, "http/user/login.json"));
            server = LoginTests.Server(phoneBound ? login.Replace("\"phoneBinding\":0", "\"phoneBinding\":1") : null);
            var app = LoginTests.LogIn(server);
            app.WaitFor("TopRightBtns/SendChipBtn [button]");
            app.Click("UILobby/content/TopNode/TopRightBtns/SendChipBtn");
            // Row #1 carrying the second recommended player's name means the list has been filled.
            app.WaitFor(Row + "#1/Name \"Somchai\"");
            return app;
        }

        /// <summary>
        /// Opens the send window for row #1 and waits until it shows 490,000 chips that can be
        /// sent.
        /// </summary>
        static void OpenSend(HostRunner app)
        {
            app.Click(Row + "#1/DonateIcon");
            app.WaitFor(Send + "canSend/canSendChips \"490,000\"");
        }

        [Fact]
        public void Recommended_players_fill_the_list_a_search_shows_its_player_and_the_own_row_cannot_be_gifted()
        {
            using var app = OpenDonate(out var server);
            using var _ = server;
            var screen = app.Screen();
            Assert.Contains(Row + "#0/Name \"Dealer Nok\"", screen);
            Assert.Contains(Row + "#0/CoinLbl \"9.9M\"", screen);
            Assert.Contains(Row + "#1/DonateIcon [button]", screen);

            app.Run("input " + Search + "InputField 10001");
            app.Click(Search + "SearchBtn");
            screen = app.WaitFor(Row + "/Name \"Guest 10001\"");
            // Searching the guest's own uid, 10001, gives a single row whose donate icon is
            // disabled.
            Assert.Contains(Row + "/DonateIcon [button, disabled]", screen);
            Assert.Equal("10001", server.HttpRequests.Single(r => r.Path == "trade/user_search").Form["target"]);
        }

        [Fact]
        public void The_send_window_shows_the_config_and_its_rules_and_a_confirmed_amount_goes_out_with_transferV2()
        {
            using var app = OpenDonate(out var server, phoneBound: true);
            using var _ = server;
            OpenSend(app);
            var screen = app.Screen();
            Assert.Contains(Send + "userInfo/uid \"UID:10002\"", screen);
            Assert.Contains(Send + "remainSendChipsLb \"Left to send today: 800,000\"", screen);
            Assert.Contains(Send + "limitSendChipsLb \"Daily limit: 1,000,000\"", screen);

            app.Click(Send + "helpBtn");
            screen = app.WaitFor("== UIDonateRule ==");
            Assert.Contains("chipsRule/RuleItem(Clone)#0/vipLevel \"0-2\"", screen);
            Assert.Contains("chipsRule/RuleItem(Clone)#0/limit \"1,000,000\"", screen);
            app.Click("UIDonateRule/content/closeBtn");

            app.Click(Send + "sendBtn");
            // Sending with no amount only shows the placeholder tip.
            app.WaitFor("UITopTip/Text \"Donate.GiveChipPlacehold\"");
            app.Run("input " + Send + "chipsInput 20000");
            app.Click(Send + "sendBtn");
            app.WaitFor("UIDialogNormal/content/btns/confirmBtn [button]");
            app.Click("UIDialogNormal/content/btns/confirmBtn");
            // After confirmation the success tip appears and the send window closes. The request
            // carries the target uid and the typed amount.
            screen = app.WaitFor("UITopTip/Text \"Donate.GiveSuccess\"");
            Assert.DoesNotContain("== UIDonateSend ==", screen);
            var form = server.HttpRequests.Single(r => r.Path == "trade/transferV2").Form;
            Assert.Equal(("10002", "20000"), (form["target"], form["amount"]));
        }

        [Theory]
        [InlineData(true, "{\"ret\":10008}", "Donate.transferFailTips_10008", false)]
        [InlineData(false, null, "Donate.transferFailTips_10024", true)]
        public void A_refused_gift_shows_its_tip_and_no_bound_phone_opens_the_bind_phone_window(bool phoneBound, string reply, string tip, bool bindPhone)
        {
            using var app = OpenDonate(out var server, phoneBound);
            using var _ = server;
            // Replaces the transferV2 reply only in this server's data directory, and only when a
            // reply is given.
            if (reply != null) File.WriteAllText(Path.Combine(server.DataDir, "http/trade/transferV2.json"), reply);
            OpenSend(app);
            app.Run("input " + Send + "chipsInput 20000");
            app.Click(Send + "sendBtn");
            if (phoneBound)
            {
                app.WaitFor("UIDialogNormal/content/btns/confirmBtn [button]");
                app.Click("UIDialogNormal/content/btns/confirmBtn");
            }
            app.WaitFor("UITopTip/Text \"" + tip + "\"");
            // The 1.5 second wait gives any window change after the tip time to appear before the
            // screen is read.
            app.Wait(1.5);
            var screen = app.Screen();
            Assert.Contains("== UIDonateSend ==", screen);
            Assert.Equal(bindPhone, screen.Contains("== UIProfileBindPhone =="));
            Assert.Equal(phoneBound, server.HttpRequests.Any(r => r.Path == "trade/transferV2"));
        }

        [Fact]
        public void The_record_tab_lists_gifts_both_ways_and_the_days_and_collects_a_received_gift_with_a_reward_pop_up()
        {
            using var app = OpenDonate(out var server);
            using var _ = server;
            app.Click("UIDonate/Tab/TabRecord");
            // The send tab opens first, listing the 50,000 chips sent.
            app.WaitFor(Records + "SendListView/Content/DonateSendListItem/ChipLayout/Text \"50,000\"");
            app.Click(Records + "Tab/TabSum");
            app.WaitFor(Records + "SumListView/Content/DonateSumListItem#0");
            app.Click(Records + "Tab/TabGet");
            var screen = app.WaitFor(Records + "GetListView/Content/DonateGetListItem#0/GetBtn [button]");
            Assert.Contains(Records + "GetListView/Content/DonateGetListItem#1/GetedImg", screen);
            // The get tab's row #0 is still collectable and row #1 is already collected. The last
            // record_list request uses type 2 for this tab.
            Assert.Equal("2", server.HttpRequests.Last(r => r.Path == "trade/record_list").Form["type"]);

            app.Click(Records + "GetListView/Content/DonateGetListItem#0/GetBtn");
            // Collecting opens a reward pop-up for 20,000 chips, with a longer wait of 10. Row #0
            // then shows as collected, and trade/receive names record id 8.
            screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"20,000\"", 10);
            Assert.Contains(Records + "GetListView/Content/DonateGetListItem#0/GetedImg", screen);
            Assert.Equal("8", server.HttpRequests.Single(r => r.Path == "trade/receive").Form["id"]);
        }
    }
}
