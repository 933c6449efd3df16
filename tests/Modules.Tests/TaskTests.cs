using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The task window of the lobby (novice and daily tasks, the golden-egg lottery) after a guest login.</summary>
    public class TaskTests
    {
        const string Novice = "UITask/Content/NoviceTaskNode/novice_task_list/Content/TaskNoviceItem#";
        const string Daily = "UITask/Content/NormalTaskNode/";
        const string Lottery = "UITask/Content/LotteryNode/";
        /// <summary>
        /// Eggs are clones indexed with # in the screen dump. Egg 5 is awaited as the sign that the
        /// eggs are laid out.
        /// </summary>
        const string Eggs = "UITaskLottery/content/reward_node/TaskLotteryGoldEgg(Clone)#";

        static HostRunner OpenTasks(StandInServer server, string tab = null)
        {
            var app = LoginTests.LogIn(server);
            app.WaitFor("Layout/TaskBtn [button]");
            app.Click("UILobby/content/BottomNode/Layout/TaskBtn");
            // The first novice task's label shows that the list has been filled in, before any tab
            // switch.
            app.WaitFor(Novice + "0/task_info_node/task_label \"Play 3 games of Dummy\"");
            // Tab is the name of a toggle under TopGroup, such as NormalTaskToggle or
            // LotteryToggle.
            if (tab != null) app.Click("UITask/TopGroup/" + tab);
            return app;
        }

        static void CloseReward(HostRunner app)
        {
            app.Wait(2); // the pop-up ignores taps in its first two seconds
            // An earlier click would be ignored, and the close wait below would then time out.
            app.Click("UIReward/closeBtn");
            app.WaitUntil(() => !app.Screen().Contains("== UIReward =="), 5, "the reward pop-up to close");
        }

        [Fact]
        public void A_claimed_novice_task_shows_its_reward_and_unlocks_the_next_task_while_a_locked_task_ignores_clicks()
        {
            using var server = LoginTests.Server();
            using var app = OpenTasks(server);
            var screen = app.Screen();
            Assert.Contains(Novice + "0/task_info_node/Slider/progress_label \"3/3\"", screen);
            Assert.Contains(Novice + "1/task_info_node/Slider/progress_label \"1/5\"", screen);
            Assert.Contains(Novice + "2/task_lock_node", screen);
            // Run answers "not shown:" and the path for a hidden control, so a locked task's
            // button cannot be clicked at all.
            Assert.Equal("not shown: " + Novice + "2/task_info_node/CommonSmallBtn", app.Run("click " + Novice + "2/task_info_node/CommonSmallBtn"));

            app.Click(Novice + "0/task_info_node/CommonSmallBtn");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"3,000\"", 10);
            // The claim sends the task's id, 1 for the first novice task.
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "task/noviceReward").Form["id"]);
            screen = app.Screen();
            Assert.Contains(Novice + "0/task_received_node", screen);
            // Claiming the first task unlocks the third, which now shows its label in place of the
            // lock.
            Assert.Contains(Novice + "2/task_info_node/task_label \"Send chips to a friend\"", screen);
            Assert.DoesNotContain(Novice + "2/task_lock_node", screen);
        }

        [Fact]
        public void Go_closes_the_tasks_and_jumps_to_the_game_of_the_task()
        {
            using var server = LoginTests.Server();
            using var app = OpenTasks(server);
            // The second task is unfinished at 1/5, so its button jumps to the game instead of
            // claiming.
            app.Click(Novice + "1/task_info_node/CommonSmallBtn");
            var screen = app.WaitFor("== UIPokdeng ==", 20);
            Assert.DoesNotContain("== UITask ==", screen);
            // A jump must send no claim.
            Assert.DoesNotContain(server.HttpRequests, r => r.Path == "task/noviceReward");
        }

        [Fact]
        public void A_claimed_daily_task_adds_its_activity_to_the_bar_after_the_pop_up_and_a_reached_pack_is_claimed()
        {
            using var server = LoginTests.Server();
            using var app = OpenTasks(server, "NormalTaskToggle");
            var screen = app.WaitFor(Daily + "task_list/Content/TaskItem#0/task_label \"Win 2 games of Dummy\"");
            Assert.Contains(Daily + "task_list/Content/TaskItem#1/Slider/progress_label \"4/10\"", screen);
            Assert.Contains(Daily + "task_list/Content/TaskItem#1/act_degree_label \"+30 activity\"", screen);
            Assert.Contains(Daily + "task_list/Content/TaskItem#2/received_node", screen);
            Assert.Contains(Daily + "top_weekly_node/Slider/Fill/progress_label \"30\"", screen);

            app.Click(Daily + "task_list/Content/TaskItem#0/CommonSmallBtn");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"2,000\"", 10);
            Assert.Equal("11", server.HttpRequests.Single(r => r.Path == "task/dailyReward").Form["id"]);
            // The bar still reads 30 while the pop-up is up.
            Assert.Contains(Daily + "top_weekly_node/Slider/Fill/progress_label \"30\"", app.Screen());
            CloseReward(app);
            // The claimed task's activity is added only after the pop-up closes. 30 becomes 50, so
            // the task carried 20.
            screen = app.WaitFor(Daily + "top_weekly_node/Slider/Fill/progress_label \"50\"", 15);
            Assert.Contains(Daily + "task_list/Content/TaskItem#0/received_node", screen);

            // At 50 activity the first pack can be claimed, and its claim sends pack id 21.
            app.Click(Daily + "top_weekly_node/Slider/WeeklyTaskReward(Clone)#0");
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 10);
            Assert.Equal("21", server.HttpRequests.Single(r => r.Path == "task/dailyPack").Form["id"]);
            CloseReward(app);
            app.Click(Daily + "top_weekly_node/Slider/WeeklyTaskReward(Clone)#1"); // not reached yet: no claim
            app.Wait(1);
            // The second pack is not reached yet, so the count of dailyPack requests stays at one.
            Assert.Single(server.HttpRequests, r => r.Path == "task/dailyPack");
        }

        [Fact]
        public void A_smashed_egg_draws_cracks_open_and_shows_the_reward_and_the_records_list_the_winners()
        {
            using var server = LoginTests.Server();
            using var app = OpenTasks(server, "LotteryToggle");
            // The first number on the button is the hammers left, 3 in the default data.
            var screen = app.WaitFor(Lottery + "task_content_node/CommonBtn [button] \"3/1\"");
            Assert.Contains(Lottery + "task_left_lottery_record_node/this_lottery_recore_list/Content/TaskLotteryRecoreItem#0/name_label \"Somchai\"", screen);
            Assert.Contains(Lottery + "task_right_lottery_reward_node/lottery_reward_list/Content/TaskRewardItem#1/reward_label \"10 gems\"", screen);
            // This week's records are asked for with type 1 and last week's with type 0, both
            // through drawingGlobalHistory.
            Assert.Equal("1", server.HttpRequests.Single(r => r.Path == "task/drawingGlobalHistory").Form["type"]);
            app.Click(Lottery + "task_left_lottery_record_node/lottery_recore_tab/LastWeekRecoreTab");
            app.WaitFor(Lottery + "task_left_lottery_record_node/last_lottery_recore_list/Content/TaskLotteryRecoreItem#1/name_label \"Malee\"");
            Assert.Equal("0", server.HttpRequests.Last(r => r.Path == "task/drawingGlobalHistory").Form["type"]);

            app.Click(Lottery + "task_content_node/CommonBtn");
            screen = app.WaitFor(Eggs + "5 [button]");
            Assert.Contains("UITaskLottery/content/lottery_hammer_label \"3\"", screen);
            // The newline requires the line to end right after [button], so an egg line with more
            // text on it does not match.
            app.WaitFor(Eggs + "2 [button]\n"); // the eggs can be tapped once they have gathered
            app.Click(Eggs + "2");
            // A draw uses one hammer, 3 to 2, and sends exactly one draw request.
            screen = app.WaitFor("UITaskLottery/content/lottery_hammer_label \"2\"", 10);
            Assert.Single(server.HttpRequests, r => r.Path == "task/draw");
            Assert.DoesNotContain(Eggs + "2/reward_icon", screen); // the "show" event of the egg's animation reveals the prize
            app.WaitFor(Eggs + "2/reward_icon", 5);
            app.WaitFor("UIReward/content/rewards/Item(Clone)/RewardItem/count \"5,000\"", 10);
            CloseReward(app);
            app.Click("UITaskLottery/content/return_btn");
            app.Click(Lottery + "task_content_node/reward_record_btn");
            // The reward record window lists the entry from the server's data together with its
            // received button.
            app.WaitFor("UITaskLotteryRewardRecore/content/reward_list/Content/TaskLotteryRewardRecoreItem/reward_label \"10 gems\"");
            Assert.Contains("UITaskLotteryRewardRecore/content/reward_list/Content/TaskLotteryRewardRecoreItem/task_received_btn", app.Screen());
        }

        [Theory]
        [InlineData("draw.json", "{\"ret\":10008}", "== UITaskLottery ==")] // the server's answer: no hammers left
        [InlineData("drawingConfig.json", null, "== UITask ==")] // the client's own check before the eggs
        public void Too_few_hammers_show_the_not_enough_tip(string file, string reply, string window)
        {
            using var server = LoginTests.Server();
            var path = Path.Combine(server.DataDir, "http/task", file);
            // Either the draw reply is replaced with the error, or the config's hammer count is
            // set to 0 so that the client refuses before any draw.
            File.WriteAllText(path, reply ?? File.ReadAllText(path).Replace("\"curHammer\":3", "\"curHammer\":0"));
            using var app = OpenTasks(server, "LotteryToggle");
            // The button shows 0 hammers in the config case and 3 in the reply case.
            app.WaitFor(Lottery + "task_content_node/CommonBtn [button] \"" + (reply == null ? 0 : 3) + "/1\"");
            app.Click(Lottery + "task_content_node/CommonBtn");
            if (reply != null)
            {
                app.WaitFor(Eggs + "2 [button]\n");
                app.Click(Eggs + "2");
            }
            var screen = app.WaitFor("UITopTip/Text \"Task.lotteryNotProp\"", 10);
            Assert.Contains(window, screen);
            // The server is asked to draw only in the reply case, where the eggs were reached.
            Assert.Equal(reply == null ? 0 : 1, server.HttpRequests.Count(r => r.Path == "task/draw"));
        }

        [Fact]
        public void A_lottery_not_open_yet_shows_its_opening_hours_instead_of_the_eggs()
        {
            using var server = LoginTests.Server();
            var path = Path.Combine(server.DataDir, "http/task/drawingConfig.json");
            // A non-zero remain in the config keeps the lottery closed.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"remain\":0", "\"remain\":3600"));
            using var app = OpenTasks(server, "LotteryToggle");
            app.WaitFor(Lottery + "task_content_node/CommonBtn [button] \"3/1\"");
            app.Click(Lottery + "task_content_node/CommonBtn");
            var screen = app.WaitFor("UITaskLotteryDialog/content/time_label");
            // Only the end of the label is matched, since the hours close the label's text.
            Assert.Contains("00:00-23:59\"", screen);
            Assert.DoesNotContain("== UITaskLottery ==", screen);
        }
    }
}
