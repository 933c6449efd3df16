/*
 * Drives the lobby home after a guest login against a StandInServer whose data is rewritten before
 * login (hall/info) or fed to it afterwards as a push. Tests that push first wait for the 0x5000
 * packet, which they treat as the broadcast login, so the push has a link to arrive on. Results
 * are read from screen paths and from the app log.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The lobby home after a guest login: hall/info and the broadcast pushes of the proxy.</summary>
    public class LobbyHomeTests
    {
        /// <summary>
        /// The hall/info reply sets mail's red dot on and feedback's off, turns on only the task
        /// switch, and has two notifications: the first with action typ 23 and a link option, the
        /// second with typ 8.
        /// </summary>
        const string Hall = "{\"ret\":0,\"info\":{\"redDots\":{\"mail\":true,\"feedback\":false},\"switchInfo\":{\"task\":true},\"enableLocalPay\":true,"
            + "\"notifications\":[{\"icon\":\"banner/news.png\",\"action\":{\"typ\":23,\"options\":{\"link\":\"https://example.com/a\"}}},{\"icon\":\"banner/mail.png\",\"action\":{\"typ\":8}}]}}";
        const string Banners = "UILobby/content/CenterNode/SlideshowBg/";

        [Fact]
        public void Hall_info_gives_the_banners_red_dots_and_switched_on_buttons_and_a_link_banner_opens_its_link()
        {
            using var server = LoginTests.Server();
            // This is written before LogIn, so the hall/info request made after login reads this
            // reply.
            File.WriteAllText(Path.Combine(server.DataDir, "http/hall/info.json"), Hall);
            using var app = LoginTests.LogIn(server);
            // Item #2 shows only once the slideshow is built: two notifications give items #0 and
            // #1 plus the loop's copy.
            var screen = app.WaitFor(Banners + "Slideshow/Viewport/Content/LobbySlideshowItem(Clone)#2 [button]");
            Assert.Contains(Banners + "SlideshowPointNode/LobbySlideshowPoint(Clone)#1 [toggle", screen);
            Assert.Contains("TopRightBtns/MailBtn/RedDot", screen);
            Assert.DoesNotContain("TopRightBtns/FeedbackBtn/RedDot", screen);
            Assert.Contains("Layout/TaskBtn [button]", screen);
            // switchInfo turns on only task, and the test expects no LuckCardBtn.
            Assert.DoesNotContain("LuckCardBtn", screen);

            // Item #0 is the first notification, the one whose action carries the link, and the
            // app log records the resulting OpenURL call.
            app.Click(Banners + "Slideshow/Viewport/Content/LobbySlideshowItem(Clone)#0");
            app.WaitUntil(() => app.Log.Contains("[Application] OpenURL https://example.com/a"), 5, "the banner's link to open");
        }

        [Theory]
        [InlineData("0x600A", "{\"type\":0,\"chips\":1250000}", "TopLeftBtns/ChipNode/Text \"1.25M\"")]
        [InlineData("0x600A", "{\"type\":16,\"info\":{\"feedback\":{\"redDot\":1}}}", "TopRightBtns/FeedbackBtn/RedDot")]
        [InlineData("0x600A", "{\"type\":21,\"info\":{\"vip\":true}}", "TopLeftBtns/VipBtn [button]")]
        [InlineData("0x600C", "{\"type\":5,\"data\":\"Big win {chips}\",\"chips\":\"2500000\"}", "UIBroadcastTip/Bg/Content/Mask/Text \"Big win <quadType=image id=0 assetId=ChipIcon assetType=globalAssets scale=0.6/>2.5M\"")]
        public void A_broadcast_push_updates_the_lobby_home(string cmd, string body, string shown)
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            // This first waits for the login's 500K chips and checks the expected text is not yet
            // shown, so the final WaitFor proves the push changed the screen.
            Assert.DoesNotContain(shown, app.WaitFor("TopLeftBtns/ChipNode/Text \"500K\""));
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");

            var file = Path.Combine(server.DataDir, "push/test.json");
            // The push file is an array of one message: cmd as hex text and fields as a list of
            // [type, value] pairs, here a single string holding the JSON body.
            File.WriteAllText(file, new JsonArray(new JsonObject { ["cmd"] = cmd, ["fields"] = new JsonArray(new JsonArray("str", body)) }).ToJsonString());
            // The expected 1 matches the one message in the file.
            Assert.Equal(1, server.Push(file));
            app.WaitFor(shown, 10);
        }

        [Fact]
        public void The_world_chat_keeps_the_marquee_as_a_system_trumpet()
        {
            using var server = LoginTests.Server();
            // Only the chat switch is on, which the test relies on for the world chat button.
            File.WriteAllText(Path.Combine(server.DataDir, "http/hall/info.json"), "{\"ret\":0,\"info\":{\"switchInfo\":{\"chat\":true},\"enableLocalPay\":true}}");
            using var app = LoginTests.LogIn(server);
            app.WaitFor("CenterNode/WoldChatBtn [button]");
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            // This pushes the named "marquee" data instead of a file path; waiting for
            // UIBroadcastTip confirms it arrived before the chat opens.
            server.Push("marquee");
            app.WaitFor("== UIBroadcastTip ==");

            app.Click("UILobby/content/CenterNode/WoldChatBtn");
            var chat = app.WaitFor("== UIGlobalChat ==");
            // The marquee's text sits in the world list as a system message, so it was kept after
            // the tip.
            Assert.Contains("UIGlobalChat/WorldNode/ChatList/Content/GlobalChatItem/system_msg/bubble/content_label \"Marquee from the server stand-in", chat);
        }
    }
}
