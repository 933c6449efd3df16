using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The world and private chat (UIGlobalChat) after a guest login, with another player on the stand-in's chat link.</summary>
    public class ChatTests
    {
        /// <summary>
        /// A row has no index while it is the only GlobalChatItem and is written #n once there are
        /// several, so the later checks count rows by these numbers.
        /// </summary>
        const string World = "UIGlobalChat/WorldNode/ChatList/Content/GlobalChatItem";
        const string Personal = "UIGlobalChat/PersonalNode/";
        const string Input = "UIGlobalChat/InputNode/";
        /// <summary>
        /// JSON fragment inserted before the closing brace of messages passed to Say. It fills
        /// reserved with the sender's name, picture, gender and VIP level.
        /// </summary>
        const string Somchai = ",\"reserved\":{\"name\":\"Somchai\",\"sPic\":\"\",\"gender\":\"f\",\"vipLevel\":3}";

        /// <summary>Another player on the chat link: what the link hands on to it, and what it says.</summary>
        sealed class Player : IDisposable
        {
            readonly ClientWebSocket _socket = new ClientWebSocket();
            /// <summary>
            /// Written by the receive thread and emptied by FromGuest on the test thread.
            /// BlockingCollection is thread-safe, so the two threads can share it.
            /// </summary>
            public readonly BlockingCollection<JsonNode> Heard = new BlockingCollection<JsonNode>();

            public Player(StandInServer server)
            {
                // Blocks until the socket is open, so Say can be used right after construction.
                _socket.ConnectAsync(new Uri("ws://127.0.0.1:" + server.HttpPort + "/chat"), CancellationToken.None).Wait();
                // The thread is a background thread, so it does not keep the test process alive.
                // It ends on a Close frame, and any failing receive, such as one after Dispose,
                // ends it quietly through the catch.
                new Thread(() =>
                {
                    // Each receive result is parsed on its own, so every message must arrive as
                    // one frame of at most 8192 bytes.
                    var buffer = new byte[8192];
                    try
                    {
                        while (true)
                        {
                            var r = _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                            if (r.MessageType == WebSocketMessageType.Close) return;
                            Heard.Add(JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count)));
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Sends the whole string as one final text frame and blocks until it is sent.
            /// </summary>
            public void Say(string json) { _socket.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None).Wait(); }

            /// <summary>The next message from the guest (uid 10001) that the link hands on, while the app runs.</summary>
            public JsonNode FromGuest(HostRunner app)
            {
                // Polls for up to 10 seconds, with app.Wait(0.1) between passes so the app keeps
                // running. TryTake removes each message, so any message without uid 10001 is
                // dropped. A heartbeat, for example, has no uid, casts to null and is discarded.
                for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end; app.Wait(0.1))
                    while (Heard.TryTake(out var message))
                        if ((string)message["uid"] == "10001") return message;
                // Fails the test with this message once the 10 seconds pass.
                throw new Xunit.Sdk.XunitException("the chat link handed on nothing from the guest");
            }

            public void Dispose() { _socket.Dispose(); }
        }

        /// <summary>
        /// Logs in, opens world chat from the lobby and returns when the send button exists. The
        /// caller owns the returned app and disposes it.
        /// </summary>
        static HostRunner OpenChat(StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("CenterNode/WoldChatBtn [button]");
            app.Click("UILobby/content/CenterNode/WoldChatBtn");
            app.WaitFor(Input + "SendBtn [button]");
            return app;
        }

        [Fact]
        public void A_world_message_and_an_emoji_go_out_on_the_chat_link_and_come_back_with_what_other_players_say()
        {
            using var server = LoginTests.Server();
            using var player = new Player(server);
            using var app = OpenChat(server);
            app.Wait(1); // the guest's chat link is up
            app.Run("input " + Input + "InputField hello world");
            app.Click(Input + "SendBtn");
            var sent = player.FromGuest(app);
            // A plain world message goes out as type 0, carrying the guest's own name in reserved.
            Assert.Equal(("hello world", 0, "Guest 10001"), ((string)sent["text"], (int)sent["type"], (string)sent["reserved"]["name"]));
            app.WaitFor(World + "/SelfNode/bubble/content_label \"hello world\"");

            app.Click(Input + "EmojiBtn");
            app.Click("UIGlobalChat/EmojiPanel/EmojiList/Viewport/Content/GameObject/2");
            var emoji = player.FromGuest(app);
            // Emoji index 2 is sent as the text <emoji>2</emoji> with type 3.
            Assert.Equal(("<emoji>2</emoji>", 3), ((string)emoji["text"], (int)emoji["type"]));
            app.WaitFor(World + "#1/SelfNode/emoji_bg/emoji_icon");

            player.Say("{\"type\":0}"); // a heartbeat: no row
            player.Say("{\"uid\":\"10002\",\"text\":\"hi all\",\"type\":0" + Somchai + "}");
            player.Say("{\"uid\":\"10002\",\"text\":\"Selling a table seat\",\"type\":10" + Somchai + "}");
            // Row count: hello world is row #0 and the emoji is #1. The two lines from the other
            // player become #2 and #3, and type 10 is drawn as a trumpet bubble. A missing #4
            // shows the heartbeat added no row.
            var screen = app.WaitFor(World + "#3/OtherNode/trumpetBubble/content_label \"Selling a table seat\"");
            Assert.Contains(World + "#2/OtherNode/name \"Somchai\"", screen);
            Assert.Contains(World + "#2/OtherNode/bubble/content_label \"hi all\"", screen);
            Assert.DoesNotContain(World + "#4", screen);
        }

        [Fact]
        public void A_trumpet_sends_chat_speaker_and_uses_the_last_trumpet_and_an_empty_one_shows_the_placeholder_tip()
        {
            using var server = LoginTests.Server();
            using var app = OpenChat(server);
            app.Click(Input + "TrumpetBtn");
            app.WaitFor("UITrumpetInputDialog/content/btns/confirmBtn [button]");
            // Confirming an empty trumpet only shows the placeholder tip and sends no chat/speaker
            // request.
            app.Click("UITrumpetInputDialog/content/btns/confirmBtn");
            app.WaitFor("UITopTip/Text \"LobbyChat.trumpetPlaceholder\"");
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "chat/speaker");

            app.Run("input UITrumpetInputDialog/content/bg2/InputField Selling a table seat");
            app.Click("UITrumpetInputDialog/content/btns/confirmBtn");
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "chat/speaker"), 5, "the trumpet to be sent");
            // The typed text goes out as the msg field of chat/speaker.
            Assert.Equal("Selling a table seat", server.HttpRequests.Single(r => r.Path == "chat/speaker").Form["msg"]);
            app.WaitForAnswers("chat/speaker"); // its answer holds the trumpets left
            app.Click(Input + "TrumpetBtn");
            app.WaitFor("UITrumpetInputDialog/content/btns/confirmBtn [button, disabled]"); // none left
        }

        [Fact]
        public void A_private_chat_from_another_players_profile_lists_both_ways_and_sends_text_and_images_to_that_player()
        {
            using var server = LoginTests.Server();
            using var player = new Player(server);
            using var app = OpenChat(server);
            app.Wait(1);
            player.Say("{\"uid\":\"10002\",\"text\":\"hi all\",\"type\":0" + Somchai + "}");
            app.WaitFor(World + "/OtherNode/bubble/content_label \"hi all\"");
            // The avatar in the other player's row opens that player's profile, and its chat
            // button switches to private chat with them.
            app.Click(World + "/OtherNode/AvatarBtn");
            app.WaitFor("UIProfile/content/left_node/user_id_label \"ID:10002\"");
            app.Click("UIProfile/content/left_node/chatBtn");

            var screen = app.WaitFor(Personal + "ChatList/Content/GlobalChatItem#1/OtherNode/bubble/content_label \"Thanks for the chips!\"");
            Assert.Contains(Personal + "ChatList/Content/GlobalChatItem#0/SelfNode/bubble/content_label \"Sent you 20,000\"", screen);
            Assert.DoesNotContain("GlobalChatItem#2", screen);
            Assert.Contains(Personal + "FriendList/Content/GlobalFriendChatItem/ScrollContent/Viewport/Content/ChatInfo/Name \"Somchai\"", screen);
            // Opening the conversation makes three requests: session detail, set_read, and
            // chat/context with typ 1, each naming player 10002.
            Assert.Equal("10002", server.HttpRequests.Single(r => r.Path == "chat/session/detail").Form["receiverId"]);
            Assert.Equal("10002", server.HttpRequests.Single(r => r.Path == "chat/session/set_read").Form["otherId"]);
            var context = server.HttpRequests.Single(r => r.Path == "chat/context").Form;
            Assert.Equal(("1", "10002"), (context["typ"], context["other"]));

            app.Run("input " + Input + "InputField see you at the table");
            app.Click(Input + "SendBtn");
            // A private message carries the receiver's uid in to.
            Assert.Equal("10002", (string)player.FromGuest(app)["to"]);
            app.Click(Input + "ImageBtn");
            var image = player.FromGuest(app);
            // The image button uploads with type chat, then sends the file path as a type 2
            // message to 10002.
            Assert.Equal(("chat/10001.jpg", 2, "10002"), ((string)image["text"], (int)image["type"], (string)image["to"]));
            Assert.Equal("chat", server.HttpRequests.Single(r => r.Path == "upload/chat").Form["type"]);
            player.Say("{\"uid\":\"10002\",\"to\":\"10001\",\"text\":\"deal\",\"type\":0" + Somchai + "}");
            player.Say("{\"uid\":\"10002\",\"to\":\"10003\",\"text\":\"not for the guest\",\"type\":0" + Somchai + "}");
            // Row count: history #0 and #1, the sent text #2, the image #3, and the reply to 10001
            // lands at #4. The waits below make sure a message addressed to 10003 never shows.
            screen = app.WaitFor(Personal + "ChatList/Content/GlobalChatItem#4/OtherNode/bubble/content_label \"deal\"");
            Assert.Contains("GlobalChatItem#3/SelfNode/bubble/content_label \"chat/10001.jpg\"", screen);
            app.Wait(0.5);
            Assert.DoesNotContain("not for the guest", app.Screen());

            // Deleting the conversation removes it from the friend list and posts
            // chat/session/delete naming the other player.
            app.Click(Personal + "FriendList/Content/GlobalFriendChatItem/ScrollContent/Viewport/Content/DeleteBtn");
            app.WaitUntil(() => !app.Screen().Contains("GlobalFriendChatItem"), 5, "the conversation to go");
            Assert.Equal("10002", server.HttpRequests.Single(r => r.Path == "chat/session/delete").Form["other"]);
        }
    }
}
