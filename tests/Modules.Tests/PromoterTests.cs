using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The promoter (referral) centre after a guest login, against the server stand-in's default data.</summary>
    public class PromoterTests
    {
        const string Center = "UIPromoterCenter/content/";
        /// <summary>
        /// Path prefixes of the centre, its profile panel and the bind pop-up, which opens as a
        /// separate view.
        /// </summary>
        const string Profile = Center + "ProfilePanel/";
        const string Bind = "UIPromoterBindInvite/content/";

        /// <summary>Logs in and opens the centre from its lobby button; its guide opens over it at the bind step.</summary>
        static HostRunner Open(StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("TopRightBtns/PromoterCenterBtn [button]");
            app.Click("UILobby/content/TopNode/TopRightBtns/PromoterCenterBtn");
            // Every test starts with the guide open at this bubble, so it has to be clicked past
            // or closed before the centre is used.
            app.WaitFor("UIPromoterGuide/content/bubble/text \"PromoterGuide.PromoterBind\"");
            return app;
        }

        /// <summary>
        /// Toggles the current tab and then the target tab by their LeftNode names. An empty reply
        /// from Run counts as success, so any other reply fails the test at that toggle.
        /// </summary>
        static void SwitchTab(HostRunner app, string from, string to)
        {
            Assert.Equal("", app.Run("toggle " + Center + "LeftNode/" + from));
            Assert.Equal("", app.Run("toggle " + Center + "LeftNode/" + to));
        }

        [Fact]
        public void The_guide_shows_its_steps_the_profile_its_code_and_an_8_character_invite_code_binds_and_claims_the_bind_reward()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            // Each mask click moves the guide one step: six steps in this order, then one more
            // click closes it.
            foreach (var step in new[] { "PromoterWelcome", "InivetTab", "ProfitTab", "RankTab", "RankInivteInfo", "GoToInivet" })
            {
                app.Click("UIPromoterGuide/content/maskBg");
                app.WaitFor("UIPromoterGuide/content/bubble/text \"PromoterGuide." + step + "\"");
            }
            app.Click("UIPromoterGuide/content/maskBg");
            var screen = app.WaitUntil(() => !app.Screen().Contains("== UIPromoterGuide =="), 5, "the guide to close");
            // The code is shown split into two groups of four; the share link and the bind use it
            // unbroken.
            Assert.Contains(Profile + "invite_node/invite_code_label \"K7Q2 M9XA\"", screen);
            Assert.Contains(Profile + "bind_reward_node/my_invite_node/value_label \"4\"", screen);
            Assert.Contains(Profile + "bind_reward_node/my_reward_node/reward_node/PromoterRewardItem(Clone)/value_label \"120K\"", screen);

            app.Click(Profile + "bind_node/need_bind_node/bind_btn");
            app.WaitFor(Bind + "bind_invite_node/bind_reward_icon/reward_vaule_label \"5,000\"");
            // A 7-character and a 9-character code are both refused in the app: the fail tip
            // appears and no promoter/bind request is sent.
            foreach (var code in new[] { "K7Q2M9X", "K7Q2M9XA1" })
            {
                Assert.Equal("", app.Run("input " + Bind + "bind_invite_node/InputField " + code));
                app.Click(Bind + "CommonBtn");
            }
            app.WaitFor("UITopTip/Text \"Promoter.bindRewardFailTip\"");
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "promoter/bind");

            // An 8-character code is sent as typed in the bind form, and the same button then
            // turns into the claim button.
            Assert.Equal("", app.Run("input " + Bind + "bind_invite_node/InputField AB12CD34"));
            app.Click(Bind + "CommonBtn");
            screen = app.WaitFor(Bind + "CommonBtn [button] \"Common.get\"");
            Assert.Contains(Bind + "bind_get_reward_node/reward_node/extra_chips_reward_item/reward_vaule_label \"2,000\"", screen);
            Assert.Equal("AB12CD34", server.HttpRequests.Single(r => r.Path == "promoter/bind").Form["code"]);
            // The second click claims the 5,000 bind reward shown earlier, as receiveReward type
            // 1.
            app.Click(Bind + "CommonBtn");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 10);
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "promoter/receiveReward").Form["type"]);
        }

        [Fact]
        public void The_invite_profit_and_rank_tabs_show_their_data_and_claim_what_is_ready()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            SwitchTab(app, "profileTab", "inviteTab");
            const string Invite = Center + "InvitePanel/invite_active_node/";
            var screen = app.WaitFor(Invite + "invite_item1/invite_status_label \"Player Three\"");
            Assert.Contains(Invite + "invite_item2/invite_status_label \"Promoter.getTaBind\"", screen);
            Assert.Contains(Invite + "foca_reward_node/chips/Text \"30K\"", screen);
            // Claims the invite reward, whose 5,000 comes back in the reward pop-up.
            app.Click(Invite + "CommonBtn");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 10);

            SwitchTab(app, "inviteTab", "profitTab");
            const string Profit = Center + "ProfitPanel/";
            screen = app.WaitFor(Profit + "task_node/task_reward_node/PromoterRewardItem(Clone)/value_label \"8,000\"");
            Assert.Contains(Profit + "task_node/more_profit_btn [button, disabled]", screen);
            app.Click(Profit + "task_node/task_btn");
            // Two receiveReward requests by now: the invite claim (type 2) and the task claim
            // (type 3), in that order.
            app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "promoter/receiveReward") == 2, 5, "the task reward's claim");
            Assert.Equal(new[] { "2", "3" }, server.HttpRequests.Where(r => r.Path == "promoter/receiveReward").Select(r => r.Form["type"]));

            SwitchTab(app, "profitTab", "rankTab");
            screen = app.WaitFor(Center + "RankPanel/rank_list/Content/PromoterRankItem#1/name_label \"Player Three\"");
            // The guest's own rank is 3, while the list rows show other players' names and invite
            // counts.
            Assert.Contains(Center + "RankPanel/my_rank_vaule_label \"3\"", screen);
            Assert.Contains(Center + "RankPanel/rank_list/Content/PromoterRankItem#0/invite_count_label \"12\"", screen);
        }

        [Fact]
        public void The_earning_history_and_task_views_list_the_promoter_records()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            SwitchTab(app, "profileTab", "profitTab");
            const string Top = Center + "ProfitPanel/top_node/";
            app.WaitFor(Top + "my_earning_btn [button]");
            app.Click(Top + "my_earning_btn");
            app.WaitFor("UIPromoterEarning/content/EachEarningPanel/scroll_list/Content/PromoterEachEarningItem/channel_label \"10002\"");
            app.Click("UIPromoterEarning/content/close_btn");

            app.Click(Top + "invite_history_btn");
            var screen = app.WaitFor("UIPromoterInivetHistory/content/TotalInvetHistoryNode/intive_count_value_label \"4\"");
            Assert.Contains("TotalInvetHistoryNode/scroll_list/Content/PromoterTotalInivetHistoryItem#1/time_label \"2023-11-14\"", screen);
            app.Click("UIPromoterInivetHistory/content/close_btn");

            app.Click(Center + "ProfitPanel/task_node/task_info_btn");
            app.WaitFor("UIPromoterTask/content/ProfitTaskNode/task_list/Content/PromoterProfitTaskItem/task_name_label \"Friend plays 10 rounds\"");
            // Each of the three views fetches its list once, in the order the views were opened.
            // The filter drops every other request, so only these three paths are compared.
            Assert.Equal(new[] { "promoter/everyProfitList", "promoter/inviteRecord", "promoter/taskProfitList" },
                server.HttpRequests.Select(r => r.Path).Where(p => p == "promoter/everyProfitList" || p == "promoter/inviteRecord" || p == "promoter/taskProfitList"));
        }

        [Fact]
        public void Sharing_uploads_the_invite_picture_and_hands_the_link_to_the_share_apps_and_copy_to_the_clipboard()
        {
            using var server = LoginTests.Server();
            using var app = Open(server);
            app.Click("UIPromoterGuide/content/maskBg");
            app.WaitFor(Profile + "invite_node/invite_code_label \"K7Q2 M9XA\"");
            // The expected share path carries the unbroken code both in the picture name and in
            // the query.
            const string Link = "/cdn/share/K7Q2M9XA.jpg?q=promoterK7Q2M9XA&Promoter.inviteCode:K7Q2M9XA";
            app.Click(Profile + "invite_node/fb_invite_btn");
            app.WaitUntil(() => app.Log.Contains("[FbManager] share"), 5, "the Facebook share");
            Assert.Contains(Link, app.Log);
            // The picture goes up as a file field named "upload", and the stored path returned for
            // it is then sent to promoter/shareFile as img.
            Assert.Contains("upload", server.HttpRequests.First(r => r.Path == "upload/promoterPrintScreen").Files.Keys);
            Assert.Equal("upload/promoter/promoterPrintScreen.jpg", server.HttpRequests.Single(r => r.Path == "promoter/shareFile").Form["img"]);

            app.Click(Profile + "invite_node/messg_invite_btn");
            app.Click(Profile + "invite_node/line_invite_btn");
            app.WaitUntil(() => app.Log.Contains("[NativeInterface] send with Line"), 5, "the LINE share");
            // Messenger was clicked first, so its log line is already there once LINE's appears;
            // it carries the full link on the server's base.
            Assert.Contains("[NativeInterface] send with Messenger (com.facebook.orca): " + server.HttpBase + Link, app.Log);
            app.Click(Profile + "invite_node/copy_btn");
            app.WaitFor("UITopTip/Text \"Common.copySuccess\"");
            app.Run("away 0.1"); // the copied link is read when the app comes back
            // Copying and coming back makes the app read its own link and bind the code from it.
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "promoter/bind"), 5, "the link's code to be bound");
            Assert.Equal("K7Q2M9XA", server.HttpRequests.Single(r => r.Path == "promoter/bind").Form["code"]);
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(1, 0)]
        public void An_invite_link_on_the_clipboard_at_login_binds_its_code_unless_already_bound(int promoterBinding, int binds)
        {
            using var server = LoginTests.Server();
            var login = Path.Combine(server.DataDir, "http/user/login.json");
            File.WriteAllText(login, File.ReadAllText(login).Replace("\"promoterBinding\":0", "\"promoterBinding\":" + promoterBinding));
            using var app = new HostRunner(server.HttpBase + "/");
            // The clipboard holds free text with the link inside it; the assertion below expects
            // the code taken from after "q=promoter", here AB12CD34.
            Assert.Equal("", app.Run("copy Play with me: https://example.com/invite?q=promoterAB12CD34"));
            app.WaitFor(LoginTests.Button("login_guest_btn") + " [button]");
            app.Wait(0.5);
            app.Click(LoginTests.Button("login_guest_btn"));
            app.WaitFor(LoginTests.Lobby);
            app.WaitUntil(() => app.Log.Contains("[LobbyMgr AutoBindInviteCode]"), 10, "the clipboard to be read");
            app.Wait(1);
            var bind = server.HttpRequests.Where(r => r.Path == "promoter/bind").ToList();
            Assert.Equal(binds, bind.Count);
            Assert.All(bind, r => Assert.Equal("AB12CD34", r.Form["code"]));
        }
    }
}
