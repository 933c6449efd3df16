using System;
using System.Buffers.Binary;
using System.Linq;
using System.Text;
using System.Text.Json;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The guest at a Dummy table (seated by Play Now) or a Pokdeng table (seated by "sit down" unless told
    /// otherwise), with the table's chat button, its bubbles and its game type in the chat messages.</summary>
    sealed class ChatTable : IDisposable
    {
        public readonly HostRunner App;
        public readonly StandInServer Server;
        public readonly string ChatBtn, SelfBubble, SomchaiBubble, Phrase;
        public readonly int GameType, Somchai;
        readonly string _data;
        readonly IDisposable _run;

        public ChatTable(string game, bool seated = true)
        {
            (_run, App, Server, _data) = GameTable.At(game, seated);
            if (game == "Dummy")
            {
                (ChatBtn, SelfBubble, SomchaiBubble, Phrase, GameType, Somchai) = ("UIDummy/operate_layer/room_chat_btn", "UIDummy/chat_bubble_layer/Bubble/Text",
                    "UIDummy/chat_bubble_layer/Bubble2/Text", "Dummy.quickChat_", 24, 20002);
                return;
            }
            (ChatBtn, SelfBubble, SomchaiBubble, Phrase, GameType, Somchai) = ("UIPokdeng/operateLayer/chatBtn", "UIPokdeng/chatBubbleLayer/0/Text",
                "UIPokdeng/chatBubbleLayer/2/Text", "Pokdeng.quickChat", 3, 20001);
        }

        /// <summary>The messages of the 0xC004 the table sent so far (a string of JSON each).</summary>
        public JsonElement[] Sent() => Server.Packets.Where(p => p.Cmd == 0xC004)
            .Select(p => JsonDocument.Parse(Encoding.UTF8.GetString(p.Body, 2, BinaryPrimitives.ReadInt16BigEndian(p.Body) - 1)).RootElement).ToArray();

        /// <summary>Opens the chat window on the tab given (chat_face_btn, chat_msg_btn, chat_record_btn).</summary>
        public string Open(string tab)
        {
            App.Click(ChatBtn);
            App.WaitFor("== UIRoomChatPanel ==");
            App.Click("UIRoomChatPanel/bg/ContentNode/ChatTab/" + tab);
            return App.Screen();
        }

        /// <summary>Pushes 0xC004 table broadcasts of other players, each a chat message of the fields given.</summary>
        public void Push(params object[] messages) => Server.Push(ServerData.Write(_data, "push/test.json", Encoding.UTF8.GetBytes(
            JsonSerializer.Serialize(messages.Select(m => new { cmd = "0xc004", fields = new[] { new object[] { "str", JsonSerializer.Serialize(m) } } })))));

        public void Dispose() => _run.Dispose();
    }

    /// <summary>Room chat at the Dummy and Pokdeng tables (UIRoomChatPanel from the table's chat button): what the guest
    /// sends goes out as 0xC004, and the server's 0xC004 broadcast of it (tcp/0xc004.json echoes it) shows in the bubble
    /// over the sender's seat and in the history.</summary>
    public class RoomChatTests
    {
        const string Panel = "UIRoomChatPanel/bg/";

        [Theory]
        [InlineData("Dummy")]
        [InlineData("Pokdeng")]
        public void A_quick_phrase_and_a_typed_text_go_out_as_0xC004_and_come_back_into_the_bubble_and_the_history(string game)
        {
            using var table = new ChatTable(game);
            var screen = table.Open("chat_msg_btn");
            Assert.Contains("QuickChatListItem(Clone)#11/Text \"" + table.Phrase + "12\"", screen);
            table.App.Click(Panel + "ContentNode/QuickChatNode/Viewport/Content/QuickChatListItem(Clone)#2");
            table.App.WaitFor(table.SelfBubble + " \""); // the phrase, cut to the bubble's width at Pokdeng
            var phrase = table.Sent().Single();
            Assert.Equal((2, table.GameType, 10001, table.Phrase + "03", 3),
                (phrase.GetProperty("msgType").GetInt32(), phrase.GetProperty("gameType").GetInt32(), phrase.GetProperty("uid").GetInt32(),
                 phrase.GetProperty("msg").GetString(), phrase.GetProperty("quickReplyIndex").GetInt32()));

            table.App.Click(table.ChatBtn);
            table.App.Run("input " + Panel + "InputNode/InputField hi all");
            table.App.Click(Panel + "InputNode/sendBtn");
            screen = table.App.WaitFor(table.SelfBubble + " \"hi all\"");
            Assert.DoesNotContain("== UIRoomChatPanel ==", screen);
            var text = table.Sent().Last();
            Assert.Equal((0, "hi all"), (text.GetProperty("msgType").GetInt32(), text.GetProperty("msg").GetString()));

            screen = table.Open("chat_record_btn");
            Assert.Contains("#0/SelfNode/bubble/content_label \"" + table.Phrase + "03\"", screen);
            Assert.Contains("#1/SelfNode/bubble/content_label \"hi all\"", screen);
        }

        [Theory]
        [InlineData("Dummy", "UIDummy/anim_layer/ChatEmoji(Clone)")]
        [InlineData("Pokdeng", "UIPokdeng/animLayer/ChatEmoji(Clone)")]
        public void An_emoji_goes_out_as_0xC004_and_comes_back_over_the_seat_and_into_the_history(string game, string emoji)
        {
            using var table = new ChatTable(game);
            table.Open("chat_face_btn");
            table.App.Click(Panel + "ContentNode/FaceNode/Viewport/Content/ChatEmojiItem(Clone)#4");
            var screen = table.App.WaitFor(emoji);
            Assert.DoesNotContain("== UIRoomChatPanel ==", screen);
            var sent = table.Sent().Single();
            Assert.Equal((1, table.GameType, 5), (sent.GetProperty("msgType").GetInt32(), sent.GetProperty("gameType").GetInt32(), sent.GetProperty("emojiIndex").GetInt32()));
            Assert.Contains("/SelfNode/emoji_icon", table.Open("chat_record_btn"));
        }

        [Theory]
        [InlineData("Dummy")]
        [InlineData("Pokdeng")]
        public void A_message_of_another_game_or_of_a_player_without_a_seat_is_dropped(string game)
        {
            using var table = new ChatTable(game);
            // the other game's type (Dummy 24, Pokdeng 3), a uid with no seat at the table, then Somchai's message
            table.Push(new { msgType = 0, gameType = 27 - table.GameType, uid = table.Somchai, name = "Somchai", msg = "other game" },
                new { msgType = 0, gameType = table.GameType, uid = 30003, name = "Nobody", msg = "no seat" },
                new { msgType = 0, gameType = table.GameType, uid = table.Somchai, name = "Somchai", msg = "hello" });
            var screen = table.App.WaitFor("/Text \"hello\"");
            Assert.Contains(table.SomchaiBubble + " \"hello\"", screen);
            Assert.DoesNotContain("other game", screen);
            Assert.DoesNotContain("no seat", screen);
            screen = table.Open("chat_record_btn");
            Assert.Contains("/OtherNode/bubble/content_label \"hello\"", screen);
            Assert.DoesNotContain("other game", screen);
            Assert.DoesNotContain("no seat", screen);
        }

        [Fact]
        public void Without_a_seat_at_Pokdeng_nothing_is_sent_and_an_emoji_shows_the_tip_to_sit_down()
        {
            using var table = new ChatTable("Pokdeng", seated: false);
            table.Open("chat_msg_btn");
            table.App.Click(Panel + "ContentNode/QuickChatNode/Viewport/Content/QuickChatListItem(Clone)#2");
            var screen = table.App.Screen();
            Assert.DoesNotContain("== UIRoomChatPanel ==", screen);
            Assert.DoesNotContain("== UITopTip ==", screen);

            table.Open("chat_face_btn");
            table.App.Click(Panel + "ContentNode/FaceNode/Viewport/Content/ChatEmojiItem(Clone)#4");
            table.App.WaitFor("UITopTip/Text \"Pokdeng.sendEmojiMustSitDown\"");
            table.App.Wait(0.5);
            Assert.Empty(table.Sent());
            Assert.DoesNotContain("ChatEmoji(Clone)", table.App.Screen());
        }
    }
}
