using System.Linq;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The mail box of the lobby after a guest login, against the server stand-in's default mail/list.</summary>
    public class MailTests
    {
        /// <summary>
        /// Prefix of one list row; rows are addressed by their index in the list as MailItem#n.
        /// </summary>
        const string Rows = "UIMail/content/mailList/Content/";
        const string Content = "UIMailContent/content/";

        /// <summary>
        /// Returns a runner with the list open, having waited until row #2's title is on screen, so
        /// all three rows the tests use are rendered.
        /// </summary>
        static HostRunner OpenMail(GameServer.StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            // Waiting for the button first keeps the click from running before the lobby has drawn
            // it.
            app.WaitFor("TopRightBtns/MailBtn [button]");
            app.Click("UILobby/content/TopNode/TopRightBtns/MailBtn");
            app.WaitFor(Rows + "MailItem#2/title");
            return app;
        }

        [Fact]
        public void The_rows_show_the_mails_and_a_row_opens_its_mail_marks_it_read_and_its_jump_goes_there()
        {
            using var server = LoginTests.Server();
            using var app = OpenMail(server);
            var screen = app.Screen();
            Assert.Contains(Rows + "MailItem#0/title \"Welcome gift\"", screen);
            Assert.Contains(Rows + "MailItem#0/sender \"System\"", screen);
            Assert.Contains(Rows + "MailItem#0/date \"01-01-2025\"", screen);
            Assert.Contains(Rows + "MailItem#0/expireDay \"Expires in 7 days\"", screen);
            Assert.Contains(Rows + "MailItem#0/hasRewardIcon", screen);
            // Row 1 starts unread and row 2 starts read, so opening row 1 must switch its icon.
            Assert.Contains(Rows + "MailItem#1/unReadIcon", screen);
            Assert.Contains(Rows + "MailItem#2/alreadyReadIcon", screen);
            Assert.DoesNotContain(Rows + "MailItem#2/unReadIcon", screen);

            app.Click(Rows + "MailItem#1");
            screen = app.WaitFor(Content + "mailInfo/Viewport/Content/title \"Daily sign-in\"");
            Assert.Contains(Rows + "MailItem#1/alreadyReadIcon", screen);
            Assert.DoesNotContain(Content + "delBtn", screen);
            // mail/read goes out asynchronously, so it is polled for up to 5 before being read;
            // Single then also fails if it was sent twice.
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "mail/read"), 5, "mail/read");
            var form = server.HttpRequests.Single(r => r.Path == "mail/read").Form;
            // Row #1 is mail id 2, and "all" is 0 because only that one mail is marked read.
            Assert.Equal(("2", "0"), (form["mailIds"], form["all"]));

            app.Click(Content + "goBtn"); // the mail's action: the sign-in of the welfare centre
            screen = app.WaitFor("== UIWelfareCenter ==");
            Assert.DoesNotContain("== UIMail", screen);
        }

        [Fact]
        public void An_attachment_refuses_deletion_until_it_is_claimed_then_the_reward_pop_up_lists_it_and_the_red_dot_follows()
        {
            using var server = LoginTests.Server();
            using var app = OpenMail(server);
            app.Click(Rows + "MailItem#0");
            // The row opens on mail id 3, and its reward list shows one item of 10,000.
            var screen = app.WaitFor(Content + "mailInfo/Viewport/Content/rewards/Viewport/Content/RewardItem(Clone)/count \"10,000\"");
            Assert.Contains(Content + "receiveBtn [button]", screen);
            // Run answers with text starting "not shown" when the path is not on screen, so delete
            // is missing while the attachment is unclaimed.
            Assert.StartsWith("not shown", app.Run("click " + Content + "delBtn"));

            app.Click(Content + "receiveBtn");
            screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"10,000\"", 5);
            // Row #0 is mail id 3, the same mail whose reward pop-up is awaited above.
            Assert.Equal("3", server.HttpRequests.Single(r => r.Path == "mail/receive_reward").Form["mailId"]);
            Assert.Contains(Content + "delBtn [button]", screen);
            Assert.DoesNotContain(Content + "receiveBtn", screen);
            Assert.Contains(Rows + "MailItem#0/alreadyReadIcon", screen);
            Assert.DoesNotContain(Rows + "MailItem#0/hasRewardIcon", screen);
            // Claiming only marks the mail read and removes its reward icon; it sends no delete.
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "mail/del");

            Assert.Contains("TopRightBtns/MailBtn/RedDot", screen);
            // The push needs the game connection, so the test waits for its 0x5000 login packet
            // before pushing.
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            server.Push("mail_red_dot"); // the server's red-dot update after the claim
            // The red dot stays after the claim and goes only once the pushed update is handled.
            app.WaitUntil(() => !app.Screen().Contains("TopRightBtns/MailBtn/RedDot"), 5, "the mail red dot to go");
        }

        [Fact]
        public void Deleting_a_read_mail_asks_first_then_sends_mail_del_and_reloads_the_list()
        {
            using var server = LoginTests.Server();
            using var app = OpenMail(server);
            app.Click(Rows + "MailItem#2");
            app.WaitFor(Content + "delBtn [button]");
            app.Click(Content + "delBtn");
            app.WaitFor("UIDialogNormal/content/dialogText \"Mail.mailDelTips\"");
            // The dialog only asks; nothing is sent until it is confirmed.
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "mail/del");

            app.Click("UIDialogNormal/content/btns/confirmBtn");
            var screen = app.WaitFor("UITopTip/Text \"Mail.delSuccess\"", 5);
            Assert.DoesNotContain("== UIMailContent ==", screen);
            var form = server.HttpRequests.Single(r => r.Path == "mail/del").Form;
            // Row #2 is mail id 1, deleted on its own ("all" 0).
            Assert.Equal(("1", "0"), (form["mailIds"], form["all"]));
            // Two list requests: the one from opening the box and the reload after the delete.
            app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "mail/list") == 2, 5, "the list to reload");
        }
    }
}
