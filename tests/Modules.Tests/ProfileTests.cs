/*
 * Tests the profile window and the phone binding over the server's HTTP side after a guest login.
 * Each test opens a profile from the lobby avatar or from a donate row. It types with "input"
 * commands and then checks the screen text and the recorded HTTP requests, matched by path and
 * form field. A gender change is sent at once. The other edits go in one user/modifyProfileInfo
 * request when the window closes, so tests count that path's requests before and after closing.
 */
using System.Linq;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The profile window and the phone binding after a guest login, against the server stand-in's default data.</summary>
    public class ProfileTests
    {
        const string Left = "UIProfile/content/left_node/";
        const string Right = "UIProfile/content/right_node/";
        const string Birthday = Right + "user_birthday_node/self_node/";
        const string Bind = "UIProfileBindPhone/content/";

        /// <summary>
        /// Waits for the avatar button before clicking it, and for the guest's ID label after. The
        /// caller gets a fully loaded own profile.
        /// </summary>
        static HostRunner OpenOwnProfile(GameServer.StandInServer server)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("UILobby/content/TopNode/AvatarBtn [button]");
            app.Click("UILobby/content/TopNode/AvatarBtn");
            app.WaitFor(Left + "user_id_label \"ID:10001\"");
            return app;
        }

        [Fact]
        public void The_own_profile_shows_the_reply_and_sends_the_gender_at_once_and_the_other_edits_on_close()
        {
            using var server = LoginTests.Server();
            using var app = OpenOwnProfile(server);
            var screen = app.Screen();
            // Every value checked here comes from the server's profile reply, including the padded
            // birthday fields "05", "03" and "1990".
            foreach (var shown in new[] { Left + "chipsNode/chipsLabel \"500,000\"", Left + "user_gem_label \"20\"", Left + "vipBtn/vipIcon/vipLevel \"1\"",
                Right + "user_name_node/user_name_label \"Guest 10001\"", Right + "user_max_win_chip_node/user_max_win_chips_label \"120,000\"",
                Right + "user_totla_win_chip_node/user_total_win_chips_label \"345,000\"", Right + "user_signature_edit [input \"Hello from the stand-in\"]",
                Birthday + "day_edit [input \"05\"]", Birthday + "month_edit [input \"03\"]", Birthday + "year_edit [input \"1990\"]",
                "UIProfile/content/bind_phone_btn/edit_phone_reward_node/reward_label \"+5,000\"" })
                Assert.Contains(shown, screen);

            app.Run("input " + Right + "user_name_node/user_name_edit Lucky Guest");
            app.Run("input " + Right + "user_signature_edit Good game all");
            app.Run("input " + Birthday + "day_edit 7");
            app.Run("input " + Birthday + "month_edit 11");
            // Typing alone sends nothing; the edits are only held until the window closes.
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "user/modifyProfileInfo");
            app.Click(Right + "user_name_node/user_gender_icon");
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "user/modifyProfileInfo"), 5, "the gender to be sent");
            app.WaitForAnswers("user/modifyProfileInfo"); // the edits on close go by the same path
            // Clicking the gender icon sends that change right away, switching the gender to "f".
            Assert.Equal("f", server.HttpRequests.Single(r => r.Path == "user/modifyProfileInfo").Form["gender"]);
            app.Click("UIProfile/close_btn");

            // Closing sends a second request that carries all the edits together.
            app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "user/modifyProfileInfo") == 2, 5, "the edits to be sent");
            var form = server.HttpRequests.Last(r => r.Path == "user/modifyProfileInfo").Form;
            // The birthday is built as day/month/year with two-digit day and month. Inputs 7 and
            // 11 with the shown year 1990 give "07/11/1990".
            Assert.Equal(("Lucky Guest", "f", "Good game all", "07/11/1990"), (form["name"], form["gender"], form["autograph"], form["birthday"]));
        }

        [Fact]
        public void A_blank_name_a_day_over_31_or_a_month_over_12_puts_back_the_last_one()
        {
            using var server = LoginTests.Server();
            using var app = OpenOwnProfile(server);
            // The text after the path is a single space, which the name field treats as blank.
            app.Run("input " + Right + "user_name_node/user_name_edit  ");
            // A day of 32 and a month of 13 are out of range, so the fields go back to the last
            // shown values, "05" and "03".
            app.Run("input " + Birthday + "day_edit 32");
            app.Run("input " + Birthday + "month_edit 13");
            app.Run("input " + Birthday + "year_edit 1991");
            var screen = app.Screen();
            Assert.Contains(Birthday + "day_edit [input \"05\"]", screen);
            Assert.Contains(Birthday + "month_edit [input \"03\"]", screen);
            Assert.Contains(Right + "user_name_node/user_name_label \"Guest 10001\"", screen);

            app.Click("UIProfile/close_btn");
            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "user/modifyProfileInfo"), 5, "the edits to be sent");
            var form = server.HttpRequests.Single(r => r.Path == "user/modifyProfileInfo").Form;
            // The valid year 1991 is kept, so "05/03/1991" goes out with the original name.
            Assert.Equal(("05/03/1991", "Guest 10001"), (form["birthday"], form["name"]));
        }

        [Fact]
        public void A_new_avatar_is_a_photo_uploaded_then_set_and_the_lobby_avatar_follows()
        {
            using var server = LoginTests.Server();
            using var app = OpenOwnProfile(server);
            app.Click(Left + "avatar_camera_btn");
            // The upload and the avatar change both finish before the success tip, so up to 10 s
            // is allowed.
            app.WaitFor("UITopTip/Text \"Common.success\"", 10);

            var photo = server.HttpRequests.Single(r => r.Path == "upload/user").Files["upload"];
            // The uploaded file must start with the JPEG marker bytes FF D8.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, photo.Take(2)); // a JPEG
            Assert.Equal("avatar/10001.jpg", server.HttpRequests.Single(r => r.Path == "user/modify_avatar").Form["avatar"]);
            // the profile's avatar and the lobby's both load the new picture
            app.WaitUntil(() => server.HttpRequests.Count(r => r.Path == "cdn/avatar/10001.jpg") == 2, 5, "both avatars to load the picture");
        }

        [Fact]
        public void Another_players_profile_from_a_donate_row_shows_theirs_read_only_with_the_chat_button()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("TopRightBtns/SendChipBtn [button]");
            app.Click("UILobby/content/TopNode/TopRightBtns/SendChipBtn");
            app.WaitFor(DonateTests.Row + "#1/Name \"Somchai\"");
            // Tapping a donate row's avatar opens that player's profile rather than the guest's
            // own.
            app.Click(DonateTests.Row + "#1/Avatar");

            var screen = app.WaitFor(Left + "user_id_label \"ID:10002\"");
            Assert.Contains(Left + "chipsNode/chipsLabel \"2,750,000\"", screen);
            Assert.Contains(Left + "vipBtn/vipIcon/vipLevel \"3\"", screen);
            Assert.Contains(Right + "user_name_node/user_name_label \"Somchai\"", screen);
            // Another player's name shows in a disabled field, and the controls only the owner may
            // use are not built at all.
            Assert.Contains(Right + "user_name_node/user_name_edit [input \"Somchai\", disabled]", screen);
            Assert.Contains(Right + "user_signature_edit [input \"Lucky today\"]", screen);
            Assert.Contains(Left + "chatBtn [button]", screen);
            foreach (var owner in new[] { "avatar_camera_btn", "user_birthday_node", "user_phone_node", "bind_phone_btn", "edit_name_btn" })
                Assert.DoesNotContain(owner, screen);
            // The profile is fetched with the player's ID as the target form field.
            Assert.Equal("10002", server.HttpRequests.Single(r => r.Path == "user/getProfileInfoV2").Form["target"]);

            app.Click("UIProfile/close_btn");
            // Closing another player's profile must send no edits. The one-second wait gives a
            // wrong request time to show up.
            app.Wait(1);
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "user/modifyProfileInfo");
        }

        [Fact]
        public void An_own_profile_without_a_birthday_sends_none_after_another_players_birthday_was_shown()
        {
            // Works on a copy of the data so the two patched replies stay out of other tests: the
            // guest's birthday is emptied and Somchai's is set.
            var data = ServerData.Copy();
            foreach (var (file, from, to) in new[] { ("getProfileInfoV2.json", "05/03/1990", ""), ("getProfileInfoV2/target=10002.json", "\"birthday\":\"\"", "\"birthday\":\"12/08/1985\"") })
            {
                var path = System.IO.Path.Combine(data, "http/user", file);
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace(from, to));
            }
            using var server = GameServer.StandInServer.Start(data);
            using var app = LoginTests.LogIn(server);
            app.WaitFor("TopRightBtns/SendChipBtn [button]");
            app.Click("UILobby/content/TopNode/TopRightBtns/SendChipBtn");
            app.WaitFor(DonateTests.Row + "#1/Name \"Somchai\"");
            app.Click(DonateTests.Row + "#1/Avatar");
            app.WaitFor(Left + "user_id_label \"ID:10002\"");
            app.Click("UIProfile/close_btn");
            // The donate window stays open under the profile, so the profile must be fully gone
            // before the donate close button is clicked.
            app.WaitUntil(() => !app.Screen().Contains("== UIProfile =="), 5, "the profile to close");
            app.Click("UIDonate/Top/CloseButton");
            app.Click("UILobby/content/TopNode/AvatarBtn");
            app.WaitFor(Left + "user_id_label \"ID:10001\"");
            app.Click("UIProfile/close_btn");

            app.WaitUntil(() => server.HttpRequests.Any(r => r.Path == "user/modifyProfileInfo"), 5, "the edits to be sent");
            // The guest's profile had no birthday. Sending "" shows that the birthday shown
            // earlier for Somchai did not carry over into the guest's edits.
            Assert.Equal("", server.HttpRequests.Single(r => r.Path == "user/modifyProfileInfo").Form["birthday"]);
        }

        [Fact]
        public void Binding_a_phone_counts_down_from_the_code_request_and_shows_the_reward()
        {
            using var server = LoginTests.Server();
            using var app = OpenOwnProfile(server);
            app.Click("UIProfile/content/bind_phone_btn");
            app.WaitFor(Bind + "CommonBtn [button]");
            app.Run("input " + Bind + "phone_num_node/phone_num_edit 0812345678");
            app.Click(Bind + "verify_code_node/get_verify_code_btn");
            // The code button counts down from 60 s while disabled. Seeing "59s" within 5 s proves
            // the count-down runs.
            app.WaitFor(Bind + "verify_code_node/get_verify_code_btn [button, disabled] \"60s\"");
            app.WaitFor(Bind + "verify_code_node/get_verify_code_btn [button, disabled] \"59s\"", 5);
            // The code request goes to user/sms with the typed phone number.
            Assert.Equal("0812345678", server.HttpRequests.Single(r => r.Path == "user/sms").Form["phone"]);

            app.Run("input " + Bind + "verify_code_node/verify_code_edit 1234");
            app.Click(Bind + "CommonBtn");
            // A successful binding shows the 5,000 reward. The bind window closes, the profile
            // shows the number, and the bind button is removed.
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 10);
            var form = server.HttpRequests.Single(r => r.Path == "user/bindPhone").Form;
            // The bind request carries the number and the typed code as the phone and checkCode
            // fields.
            Assert.Equal(("0812345678", "1234"), (form["phone"], form["checkCode"]));
            var screen = app.Screen();
            Assert.DoesNotContain("== UIProfileBindPhone ==", screen);
            Assert.Contains(Right + "user_phone_node/phone_label \"0812345678\"", screen);
            Assert.DoesNotContain("UIProfile/content/bind_phone_btn", screen);
        }

        [Fact]
        public void A_number_not_starting_with_0_is_wiped_and_an_empty_one_asks_for_a_number_and_sends_no_code_request()
        {
            using var server = LoginTests.Server();
            using var app = OpenOwnProfile(server);
            app.Click("UIProfile/content/bind_phone_btn");
            app.WaitFor(Bind + "CommonBtn [button]");
            // A number without a leading 0 raises a tip and the field is wiped.
            app.Run("input " + Bind + "phone_num_node/phone_num_edit 812345678");
            var screen = app.WaitFor("UITopTip/Text \"Profile.enterCorrectPhoneNumber\"");
            Assert.Contains(Bind + "phone_num_node/phone_num_edit [input \"\"]", screen);

            app.Click(Bind + "verify_code_node/get_verify_code_btn");
            app.WaitFor("UITopTip/Text \"Profile.inputPhoneNum\"");
            // With the field empty, the code button only shows a tip and sends no user/sms
            // request.
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "user/sms");
        }
    }
}
