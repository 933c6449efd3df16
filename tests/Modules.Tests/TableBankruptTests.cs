using System.Linq;
using Xunit;

namespace Modules.Tests
{
    /// <summary>
    /// Bankruptcy at the game tables: a bankrupt push (0x600A type 15) that comes while at a table is held until the
    /// game's check after a result, which then opens the relief; without one, a result that leaves the guest below the
    /// table's minimum shows the dialog whose buttons change table, open the shop (leaving it quits) or quit the game
    /// (BankruptInfo.ChangeLowerTableTips).
    /// </summary>
    public class TableBankruptTests
    {
        const string Dialog = "UIDialogNormal/content/";
        const string Relief = "UIBankrupt/content/getBtn [button]";

        /// <summary>At the default Pokdeng table, seated by "sit down".</summary>
        static PokdengRun PokdengSeated() => new PokdengRun().Enter(seated: true);

        [Fact]
        public void Dummy_a_bankrupt_push_at_the_table_leaves_the_table_after_the_result_and_opens_the_relief()
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            run.Server.Push("bankrupt");
            run.App.Wait(1);
            Assert.DoesNotContain("== UIBankrupt ==", run.App.Screen());

            run.Push(DummyRun.Even(15));
            run.App.WaitFor("== UIDummyResult ==");
            var screen = run.App.WaitFor(Relief, 20);
            Assert.Contains("== UIDummyTableList ==", screen);
            Assert.DoesNotContain("== UIDummy ==", screen);
            Assert.Single(run.Sent(0x8404));
        }

        [Theory]
        [InlineData("btns/confirmBtn")]
        [InlineData("closeBtn")]
        [InlineData("btns/cancelBtn")]
        [InlineData("back")] // the Back key quits, as x does
        public void Dummy_below_the_buy_in_the_dialog_changes_table_quits_or_tops_up_and_quits(string button)
        {
            using var run = new DummyRun();
            run.Push("dummy-deal");
            run.Push("dummy-over-low"); // 10K left, below the table's buy-in of 20K
            var screen = run.App.WaitFor(Dialog + "dialogText \"Bankrupt.bankruptTips\"", 20);
            Assert.DoesNotContain("== UIDummyResult ==", screen);
            Assert.DoesNotContain("== UIBankrupt ==", screen);

            if (button == "back") Assert.Equal("", run.App.Run("back"));
            else run.App.Click(Dialog + button);
            if (button == "btns/cancelBtn")
            {
                run.App.WaitFor("UIPayment/ReturnBtn [button]");
                run.App.Wait(1);
                Assert.Empty(run.Sent(0x8404)); // the shop first; leaving it quits
                run.App.Click("UIPayment/ReturnBtn");
            }
            run.App.WaitUntil(() => run.Sent(0x8404).Any(), 10, "the logout 0x8404");
            if (button == "btns/confirmBtn")
                run.App.WaitFor("name_label \"Malee\"");
            else
                run.App.WaitFor("== UIDummyTableList ==");
            run.App.Wait(1);
            Assert.Single(run.Sent(0x8404));
            Assert.Equal(button == "btns/confirmBtn" ? 1 : 0, run.Sent(0x8402).Length);
        }

        [Fact]
        public void Pokdeng_a_bankrupt_push_at_the_table_waits_for_the_result_and_then_opens_the_relief()
        {
            using var run = PokdengSeated();
            run.Server.Push("bankrupt");
            run.App.Wait(1);
            Assert.DoesNotContain("== UIBankrupt ==", run.App.Screen());

            run.Server.Push("pokdeng-result");
            var screen = run.App.WaitFor(Relief, 20);
            Assert.Contains("UIBankrupt/content/remainCount \"1/3\"", screen);
            Assert.Contains("== UIPokdeng ==", screen);
            Assert.DoesNotContain("Bankrupt.bankruptTips", screen);
        }

        [Theory]
        [InlineData("btns/confirmBtn")]
        [InlineData("closeBtn")]
        public void Pokdeng_below_the_minimum_the_dialog_changes_table_or_quits(string button)
        {
            using var run = PokdengSeated();
            run.Server.Push("pokdeng-result-low"); // 20K left, below the table's minimum of 50K
            run.App.WaitFor(Dialog + "dialogText \"Bankrupt.bankruptTips\"", 20);
            Assert.DoesNotContain("== UIBankrupt ==", run.App.Screen());

            run.App.Click(Dialog + button);
            run.App.WaitUntil(() => run.Sent(0x8002).Any(), 10, "the logout 0x8002");
            if (button == "closeBtn")
            {
                var screen = run.App.WaitUntil(() => !run.App.Screen().Contains("== UIPokdeng =="), 10, "the table to close");
                Assert.Contains(PokdengRun.Rooms + "0 [button]", screen);
            }
            else
            {
                run.App.WaitFor("UIPokdeng/seatLayer/PokdengSeat4/infoNode/userInfo/userName \"Niran\"");
                Assert.Single(run.Sent(0x801c));
            }
            run.App.Wait(1);
            Assert.Single(run.Sent(0x8002));
        }
    }
}
