using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>Feedback to support (UIFeedback) from the lobby or the login window, against the server stand-in.</summary>
    public class FeedbackTests
    {
        const string Chat = "UIFeedback/content/chatList/Content/";
        const string Content = "UIFeedback/content/";

        static string Time(long seconds) => DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime.ToString("HH:mm", CultureInfo.InvariantCulture);

        static HostRunner OpenFromLobby(StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("TopRightBtns/FeedbackBtn [button]");
            app.Click("UILobby/content/TopNode/TopRightBtns/FeedbackBtn");
            app.WaitFor(Chat + "FeedbackChatItemLeft/content/chatLabelBg/chatLabel \"We have sent them again, sorry!\"");
            return app;
        }

        /// <summary>The server's history once it holds one more message of the player.</summary>
        static void AddToHistory(StandInServer server, int type, string content)
        {
            var path = Path.Combine(server.DataDir, "http/feedback/chat_history.json");
            File.WriteAllText(path, File.ReadAllText(path).Replace("]}}",
                ",{\"id\":3,\"type\":" + type + ",\"content\":\"" + content + "\",\"isPlayer\":true,\"time\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"isFinish\":true}]}}"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void The_history_lists_the_conversation_with_times_and_a_text_is_sent_as_type_0_and_appears(bool fromLobby)
        {
            using var server = LoginTests.Server();
            using var app = fromLobby ? OpenFromLobby(server) : new HostRunner(server.HttpBase + "/");
            if (!fromLobby)
            {
                app.WaitFor("UILogin/login_bg/feedback_btn [button]");
                app.Click("UILogin/login_bg/feedback_btn");
            }
            var screen = app.WaitFor(Chat + "FeedbackChatItemRigth/content/chatLabelBg/chatLabel \"My chips did not arrive\"");
            Assert.Contains(Chat + "FeedbackChatItemRigth/content/timeLabel \"" + Time(1767225600) + "\"", screen);
            Assert.Contains(Chat + "FeedbackChatItemLeft/content/timeLabel \"" + Time(1767229200) + "\"", screen);
            Assert.Contains(Chat + "FeedbackChatItemLeft/dateLabel \"2026/01/01\"", screen);

            AddToHistory(server, 0, "Still missing 5,000");
            app.Run("input " + Content + "inputField Still missing 5,000");
            app.Click(Content + "sendBtn");
            screen = app.WaitFor(Chat + "FeedbackChatItemRigth#1/content/chatLabelBg/chatLabel \"Still missing 5,000\"");
            Assert.DoesNotContain(Chat + "FeedbackChatItemRigth#1/dateLabel", screen); // today's
            var form = server.HttpRequests.Single(r => r.Path == "feedback/chat_message").Form;
            Assert.Equal(("0", "Still missing 5,000"), (form["type"], form["content"]));
        }

        [Fact]
        public void A_screenshot_goes_up_through_upload_feedback_and_is_sent_as_type_1()
        {
            using var server = LoginTests.Server();
            using var app = OpenFromLobby(server);
            app.Click(Content + "addImageBtn");
            app.WaitFor(Content + "uploadImage/delImageBtn [button]");
            AddToHistory(server, 1, "feedback/10001.jpg");
            app.Click(Content + "sendBtn");

            var screen = app.WaitFor(Chat + "FeedbackChatItemRigth#1/content/chatImageBg/chatImage");
            Assert.DoesNotContain(Content + "uploadImage", screen);
            var upload = server.HttpRequests.Single(r => r.Path == "upload/feedback");
            Assert.Equal("feedback", upload.Form["type"]);
            Assert.True(upload.Files["upload"].Length > 0);
            var form = server.HttpRequests.Single(r => r.Path == "feedback/chat_message").Form;
            Assert.Equal(("1", "feedback/10001.jpg"), (form["type"], form["content"]));
        }

        [Fact]
        public void An_empty_text_shows_the_input_tip_and_sends_nothing()
        {
            using var server = LoginTests.Server();
            using var app = OpenFromLobby(server);
            app.Click(Content + "sendBtn");
            app.WaitFor("UITopTip/Text \"Common.inputSendContent\"");
            app.Wait(0.5);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "feedback/chat_message");
        }

        [Fact]
        public void The_feedback_red_dot_refreshes_the_open_list()
        {
            using var server = LoginTests.Server();
            using var app = OpenFromLobby(server);
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            AddToHistory(server, 0, "Any news?");
            var push = Path.Combine(server.DataDir, "push/feedback.json");
            File.WriteAllText(push, "[{\"cmd\":\"0x600A\",\"fields\":[[\"str\",\"{\\\"type\\\":16,\\\"info\\\":{\\\"feedback\\\":{\\\"redDot\\\":1}}}\"]]}]");
            Assert.Equal(1, server.Push(push));
            app.WaitFor(Chat + "FeedbackChatItemRigth#1/content/chatLabelBg/chatLabel \"Any news?\"", 10);
        }
    }
}
