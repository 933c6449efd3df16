using System.Linq;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The welfare centre of the lobby after a guest login, against the server stand-in's default data.</summary>
    public class WelfareTests
    {
        const string SignIn = "UIWelfareCenter/Content/UISignIn/Content/";

        [Fact]
        public void The_claimable_day_sends_do_sign_turns_claimed_and_the_reward_pop_up_lists_the_reward_after_its_intro_until_closed()
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor("Layout/WelfareCenterBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/WelfareCenterBtn");
            app.WaitFor(SignIn + "SignInItem1/Text \"5,000\""); // the status has come
            app.Click(SignIn + "SignInItem1/Button");

            Assert.DoesNotContain("UIReward/content/rewards/", app.WaitFor("== UIReward =="));
            var screen = app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 5);
            Assert.Contains(SignIn + "SignInItem1/Tick", screen);
            var form = server.HttpRequests.Single(r => r.Path == "sign/do_sign").Form;
            Assert.Equal(("1", "1"), (form["signType"], form["signIndex"]));

            app.Wait(1); // a tap in the first two seconds is ignored
            app.Click("UIReward/closeBtn");
            app.WaitUntil(() => !app.Screen().Contains("== UIReward =="), 5, "the reward pop-up to close");
        }
    }
}
