using MvvmCross.ViewModels;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Xunit;

namespace TorriVo.Tests
{
    public class PracticeTests
    {
        [Fact]
        public void RevealAndRateChangesHealthAndWritesHistory()
        {
            var app = new CoreApp();
            var practice = app.Create<PracticeViewModel>();
            practice.ViewAppearing();

            Assert.NotEqual("—", practice.VerbName);
            Assert.Equal(string.Empty, practice.Answer);
            var formId = app.State.Queues.CurrentVerbFormId;
            var answer = practice.HiddenAnswer;

            practice.RateCorrectCommand.Execute();
            Assert.Equal(answer, practice.Answer);
            Assert.Equal(1, app.State.GoalProgress);

            practice.RateIncorrectCommand.Execute();
            Assert.Equal(VerbFormHealth.kDefault + 1u, app.State.HealthForVerbForm(formId).Value);
            var record = Assert.Single(app.State.SelectPracticeHistory());
            Assert.Equal(formId, record.VerbFormId);
            Assert.Equal(answer, record.VerbForm);
            Assert.Equal(VerbFormHealth.kDefault + 1u, record.NewHealth);
            Assert.NotEqual(formId, app.State.Queues.CurrentVerbFormId);
        }
    }
}
