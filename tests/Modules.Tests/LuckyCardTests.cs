/*
 * Exercises the lucky-card exchange centre against the server's default goods, records, ranks and
 * tasks, with each test starting from Open. Exchange taps an item's exchange button and confirms
 * the cost dialog; tests then follow the reward, deliver or edit windows that result and check the
 * forms the server recorded. Inputs and tab changes go through Run commands ("input", "toggle"),
 * each expected to return empty text.
 */
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The lucky-card exchange centre after a guest login (3 cards), against the server stand-in's default data.</summary>
    public class LuckyCardTests
    {
        /// <summary>
        /// Goods are told apart by a #index suffix in sort order.
        /// </summary>
        const string Goods = "UILuckyCard/content/exchangePanel/goodsList/Content/";
        const string Phone = "UIDeliverEditPhone/content/";
        const string Address = "UIDeliverEditAddress/content/";

        /// <summary>Logs in, opens the centre from the lobby's lucky-card balance and passes its first-visit guide.</summary>
        static HostRunner Open(StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("TopLeftBtns/LuckyCardNode [button]");
            app.Click("UILobby/content/TopNode/TopLeftBtns/LuckyCardNode");
            app.WaitFor("UILuckyCardGuide/content/passBtn [button]");
            app.Click("UILuckyCardGuide/content/passBtn");
            // Item #3 is the fourth and last good, so its name marks the list as loaded.
            app.WaitFor(Goods + "ExchangeItem#3/name");
            return app;
        }

        /// <summary>
        /// Callers wait for what follows the confirm themselves. An item the player cannot afford
        /// shows no cost question, so that case taps the button directly instead of using this
        /// helper.
        /// </summary>
        static void Exchange(HostRunner app, string item)
        {
            app.Click(Goods + item + "/exchangeBtn");
            app.WaitFor("UIDialogNormal/content/dialogText \"LuckyCard.exchangeCostConfirm\"");
            app.Click("UIDialogNormal/content/btns/confirmBtn");
        }

        [Fact]
        public void The_goods_of_every_type_are_listed_by_sort_and_exchanging_chips_shows_the_reward_pop_up_and_reloads_goods_and_records()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            var screen = app.Screen();
            var names = new[] { "10K chips", "Gift card", "Phone card 50", "Headphones" }; // by sort, from three goods types
            for (int i = 0; i < names.Length; i++)
                Assert.Contains(Goods + "ExchangeItem#" + i + "/name \"" + names[i] + "\"", screen);
            // The first good costs 2 of the 3 cards, so it can be exchanged.
            Assert.Contains(Goods + "ExchangeItem#0/exchangeBtn/price \"2\"", screen);
            Assert.Contains("UILuckyCard/content/topNode/luckCardNode/luckCardValue \"3\"", screen);

            Exchange(app, "ExchangeItem#0");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"10,000\"", 10);
            // The exchange names the product by its id, p1.
            Assert.Equal("p1", server.HttpRequests.Single(r => r.Path == "foca/exchange").Form["productId"]);
            // Each list is requested once when the centre opens and once more after the exchange,
            // hence the counts of 2.
            app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "foca/productList") == 2
                && server.HttpRequests.Count(r => r.Path == "foca/exchangeListAllV2") == 2, 5, "the goods and records to load again");
        }

        [Fact]
        public void Too_few_lucky_cards_shows_exchangeFail_10008_and_sends_no_exchange()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            app.Click(Goods + "ExchangeItem#3/exchangeBtn"); // 20 cards
            // With 20 cards needed against a balance of 3, the tip shows, no confirm dialog opens
            // and no exchange is sent.
            app.WaitFor("UITopTip/Text \"LuckyCard.exchangeFail_10008\"");
            Assert.DoesNotContain("== UIDialogNormal ==", app.Screen());
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "foca/exchange");
        }

        [Fact]
        public void A_card_prize_from_the_goods_detail_opens_the_deliver_window_with_its_name_after_the_animation()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            app.Click(Goods + "ExchangeItem#1");
            app.WaitFor("UILuckyCardGoodsDetail/content/desc \"A store gift card\"");
            app.Click("UILuckyCardGoodsDetail/content/exchangeBtn");
            app.WaitFor("UIDialogNormal/content/dialogText");
            app.Click("UIDialogNormal/content/btns/confirmBtn");

            // The deliver window opens with no item name and shows it only after the animation,
            // hence two waits.
            Assert.DoesNotContain("UIGoodsDeliver/content/item/name", app.WaitFor("== UIGoodsDeliver =="));
            var screen = app.WaitFor("UIGoodsDeliver/content/item/name \"Gift card\"", 5);
            Assert.Contains("UIGoodsDeliver/content/tips \"GoodsDeliver.waitForDelivery\"", screen);
            Assert.DoesNotContain("== UILuckyCardGoodsDetail ==", screen);
        }

        [Fact]
        public void A_phone_card_needs_an_operator_and_ten_digits_starting_with_0_then_shows_its_PIN()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            Exchange(app, "ExchangeItem#2");
            app.WaitFor(Phone + "submitBtn [button]");

            app.Click(Phone + "submitBtn");
            app.WaitFor("UITopTip/Text \"GoodsDeliver.inputOperator\"");
            // The first submit failed for want of an operator; aisTab supplies ais, the ISP value
            // in the form later.
            Assert.Equal("", app.Run("toggle " + Phone + "Tabs/aisTab"));
            // Both are rejected: 1812345678 has ten digits but starts with 1, and 081234567 starts
            // with 0 but has only nine.
            foreach (var wrong in new[] { "1812345678", "081234567" })
            {
                Assert.Equal("", app.Run("input " + Phone + "phoneInput " + wrong));
                app.Click(Phone + "submitBtn");
            }
            app.WaitFor("UITopTip/Text \"Profile.enterCorrectPhoneNumber\"", 10);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "deliver/setPhone");

            // 0812345678 has ten digits and starts with 0, so setPhone is sent and the PIN
            // follows.
            Assert.Equal("", app.Run("input " + Phone + "phoneInput 0812345678"));
            app.Click(Phone + "submitBtn");
            var screen = app.WaitFor("UIGoodsDeliver/content/pinNode/pinNo \"1234-5678-9012\"", 10);
            Assert.DoesNotContain("== UIDeliverEditPhone ==", screen);
            var form = server.HttpRequests.Single(r => r.Path == "deliver/setPhone").Form;
            // orderId o4 and orderSrc foca come with the exchanged order, not from anything typed.
            Assert.Equal(("0812345678", "ais", "o4", "foca"), (form["phone"], form["ISP"], form["orderId"], form["orderSrc"]));
            app.Click("UIGoodsDeliver/content/pinNode/copyBtn");
            app.WaitFor("UITopTip/Text \"Common.copySuccess\"", 10);
        }

        [Fact]
        public void My_records_are_marked_read_and_a_prize_waiting_for_its_address_needs_every_field_and_a_valid_phone()
        {
            using var server = LoginTests.Server();
            var hall = Path.Combine(server.DataDir, "http/hall/info.json");
            File.WriteAllText(hall, File.ReadAllText(hall).Replace("\"foca\":false", "\"foca\":true")); // unread records
            using var app = Open(server);
            app.Click("UILuckyCard/content/myRecordBtn");
            const string Records = "UILuckyCardMyRecord/content/recordList/Content/";
            var screen = app.WaitFor(Records + "RecordItem#0/optBtn [button] \"LuckyCard.recordFillInfo\"");
            Assert.Contains(Records + "RecordItem#1/optBtn [button] \"LuckyCard.recordLookUp\"", screen);
            // Opening the records marks both unread orders in one setRead request, with the ids
            // joined by a comma as m1,m2.
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "foca/setRead" && r.Form["orderId"] == "m1,m2"), 5, "the records to be marked read");

            app.Click(Records + "RecordItem#0/optBtn");
            app.WaitFor(Address + "submitBtn [button]");
            // Every field but detail is filled, so the first submit fails on the empty detail
            // address.
            foreach (var (field, text) in new[] { ("receiverName", "Somchai"), ("phone", "0812345678"), ("palace", "Bangkok"), ("city", "Bangkok"), ("postcode", "10110") })
                Assert.Equal("", app.Run("input " + Address + field + "Input " + text));
            app.Click(Address + "submitBtn");
            app.WaitFor("UITopTip/Text \"GoodsDeliver.receiptInfoNotEmpty\"");
            Assert.Equal("", app.Run("input " + Address + "detailInput 1 Sukhumvit Road"));
            // 0912345 has only seven digits, so the phone check now fails instead.
            Assert.Equal("", app.Run("input " + Address + "phoneInput 0912345"));
            app.Click(Address + "submitBtn");
            app.WaitFor("UITopTip/Text \"Profile.enterCorrectPhoneNumber\"", 10);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "deliver/setReceiptInfo");

            // Ten digits from 0 passes, and the form goes out for m1, the record being filled.
            Assert.Equal("", app.Run("input " + Address + "phoneInput 0912345678"));
            app.Click(Address + "submitBtn");
            app.WaitFor("UIDialogNormal/content/dialogText \"GoodsDeliver.receiptInfoSubmitSuccess\"", 5);
            var form = server.HttpRequests.Single(r => r.Path == "deliver/setReceiptInfo").Form;
            Assert.Equal(("Somchai", "0912345678", "1 Sukhumvit Road", "m1", "foca"), (form["receiverName"], form["phone"], form["detailAddress"], form["orderId"], form["orderSrc"]));
        }

        [Fact]
        public void The_exchange_records_newest_first_the_ranks_and_the_tasks_show_the_server_lists()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            app.WaitForAnswers("foca/exchangeListAllV2"); // the window's own request of the records (for its broadcast)
            Assert.Equal("", app.Run("toggle UILuckyCard/content/leftNode/exchangeRecordTab"));
            const string Records = "UILuckyCard/content/recordPanel/recordList/Content/";
            // Newest first puts Player Three's record at #0.
            var screen = app.WaitFor(Records + "RecordItem#0/userName \"Player Three\"");
            Assert.Contains(Records + "RecordItem#1/goodsName \"10K chips\"", screen);

            Assert.Equal("", app.Run("toggle UILuckyCard/content/leftNode/rankTab"));
            const string Rank = "UILuckyCard/content/rankPanel/";
            app.WaitFor(Rank + "honorNode/lastWeekGetList/HonorItem1/userName \"Player Two\""); // rank/focaHonorRank, beside rank/focaRank
            screen = app.WaitFor(Rank + "rankNode/rankList/Content/LuckCardRankItem#1/userName \"Player Three\"");
            Assert.Contains(Rank + "honorNode/lastWeekCostList/HonorItem1/userName \"Player Three\"", screen);
            Assert.Contains(Rank + "rankNode/myRankInfo/userName \"Guest 10001\"", screen);
            Assert.Contains(Rank + "rankNode/myRankInfo/rankNo \"5\"", screen); // rankNo counts from 0
            Assert.Contains(Rank + "rankNode/rankList/Content/LuckCardRankItem#1/rankIcon", screen);
            Assert.Equal("", app.Run("toggle " + Rank + "rankNode/tabs/weekGetTab"));
            // Switching to the week tab asks focaRank again with rankType 11.
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "rank/focaRank" && r.Form["rankType"] == "11"), 5, "the week's rank");
            var first = server.HttpRequests.First(r => r.Path == "rank/focaRank").Form;
            // The first rank request, sent when the rank tab opened, is type 10 for ranks 0 to 9.
            Assert.Equal(("10", "0", "9"), (first["rankType"], first["startRankNo"], first["endRankNo"]));

            app.Click("UILuckyCard/content/topNode/taskBtn");
            app.WaitFor("UILuckyCardTask/content/taskList/Content/TaskItem/desc \"Play 5 rounds of Dummy\"");
        }
    }
}
