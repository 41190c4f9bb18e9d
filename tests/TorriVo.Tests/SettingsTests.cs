/*
 * Checks the settings screens: switches, single-selection rows and inputs write to app.State, and
 * action rows open screens, send hints or ask through a dialog first. Row finds a cell by type and
 * label across all sections. Single throws if the label is missing or repeated, so a renamed label
 * fails the test at lookup. Requests subscribes to an interaction and returns the list it fills,
 * so it has to be called before the action that raises the request.
 */
using MvvmCross.ViewModels;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Xunit;

namespace TorriVo.Tests
{
    public class SettingsTests
    {
        static T Row<T>(ITableViewModel table, string label) where T : CellViewModel
            => table.Sections.SelectMany(section => section.Items).OfType<T>().Single(cell => cell.Label == label);

        static List<T> Requests<T>(IMvxInteraction<T> interaction)
        {
            var requests = new List<T>();
            interaction.Requested += (s, e) => requests.Add(e.Value);
            return requests;
        }

        [Fact]
        public void SettingsTabWritesItsSwitchesAndOpensItsScreens()
        {
            var app = new CoreApp();
            var settings = app.Create<SettingsViewModel>();

            Row<SwitchCellViewModel>(settings, "Use vosotros (Spain)").IsOn = false;
            Assert.False(app.State.UseVoseo);

            // Filters opens through the table's selection command, with the row passed in, not
            // through the row's own Command.
            settings.OnCellSelectionCommand.Execute(Row<ActionCellViewModel>(settings, "Filters"));
            Assert.IsType<FiltersViewModel>(app.Shown.Last());
        }

        [Fact]
        public void SingleSelectionGroupsKeepOneChoiceAndWriteIt()
        {
            var app = new CoreApp();
            var appearance = app.Create<AppearanceViewModel>();
            var auto = Row<SingleSelectionCellViewModel>(appearance, "Automatic");
            var dark = Row<SingleSelectionCellViewModel>(appearance, "Dark");
            // Automatic is the appearance selected at the start.
            Assert.True(auto.IsSelected);

            dark.IsSelected = true;
            // Clearing a row selects nothing: only choosing another row changes the choice.
            auto.IsSelected = false;
            Assert.Equal((false, true), (auto.IsSelected, dark.IsSelected));
            // The choice reaches the Theme at once.
            Assert.Equal(ThemeStyle.Dark, appearance.Theme.Style);

            // The language and infinitives screens use the same single-selection rows, each
            // writing its own state field.
            Row<SingleSelectionCellViewModel>(app.Create<LanguageViewModel>(), "German").IsSelected = true;
            Row<SingleSelectionCellViewModel>(app.Create<InfinitivesViewModel>(), "Spanish only").IsSelected = true;
            Assert.Equal(Lang.De, app.State.TranslationLanguage);
            Assert.Equal(InfinitivesInPractice.SpanishOnly, app.State.InfinitivesInPractice);
        }

        [Fact]
        public void ParadigmsRebuildTheirRowsAndLeadLockedOnesToPro()
        {
            var app = new CoreApp();
            var paradigms = app.Create<ParadigmsViewModel>();
            var raised = new List<string>();
            paradigms.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // After this switch the rows carry Spanish tense names, which is why the conditional
            // row is then found as Condicional.
            Row<SwitchCellViewModel>(paradigms, "Use Spanish tense names").IsOn = true;
            Row<SwitchCellViewModel>(paradigms, "Condicional").IsOn = true;
            Assert.Contains(Paradigm.Get(MoodType.Indicative, TenseType.Conditional, false), app.State.SelectEnabledAndPurchasedParadigms());
            Assert.DoesNotContain(paradigms.Sections, section => section.Header == "Progressive");

            Row<SwitchCellViewModel>(paradigms, "Include progressive tenses").IsOn = true;
            // Three switches raised only two Sections notifications, so not every switch rebuilds
            // the table.
            Assert.Equal(new[] { "Sections", "Sections" }, raised);
            Assert.Contains(paradigms.Sections, section => section.Header == "Progressive");

            // A paradigm that needs Pro is a ProCellViewModel, and selecting it sends a hint to
            // activate the Pro tab.
            paradigms.OnCellSelectionCommand.Execute(Row<ProCellViewModel>(paradigms, "Pretérito anterior"));
            Assert.Equal(typeof(ProViewModel), Assert.IsType<ActivateTabHint>(app.Hints.Single()).ViewModelType);
        }

        [Fact]
        public void FiltersWriteEndingsAndKeepOnlyRankRangesStateAccepts()
        {
            var app = new CoreApp();
            var filters = app.Create<FiltersViewModel>();
            Row<SwitchCellViewModel>(filters, "-er verbs").IsOn = false;
            // The remaining endings stay set as combined flags.
            Assert.Equal(EndingType.Ar | EndingType.Ir, app.State.EnabledEndings);

            var start = Row<InputCellViewModel>(filters, "From");
            var end = Row<InputCellViewModel>(filters, "To");
            // Trace with the end at 1000: 998 is kept. Start 999 and then end 999 would each leave
            // no rank between the bounds, so both are refused. "ten" is not a number, so the start
            // stays 998.
            start.Value = "998";
            Assert.Equal("998", start.Value);
            // One rank must stay between the bounds, and text that is no number is dropped.
            start.Value = "999";
            end.Value = "999";
            start.Value = "ten";
            Assert.Equal(("998", "1000"), (start.Value, end.Value));
            // Refused values leave both the cell text and the state as they were.
            Assert.Equal((998, 1000), (app.State.PracticeRangeStart, app.State.PracticeRangeEnd));
        }

        [Fact]
        public void DisableAndEnableAllVerbsAskFirstThenConfirm()
        {
            var app = new CoreApp();
            var filters = app.Create<FiltersViewModel>();
            var dialogs = Requests(filters.DialogInteraction);
            var alerts = Requests(filters.AlertInteraction);

            Row<ActionCellViewModel>(filters, "Disable all verbs").Command.Execute();
            // Answering no leaves every verb enabled and raises no alert.
            dialogs.Single().Callback(false);
            Assert.Equal(0, app.State.DisabledVerbCount());
            Assert.Empty(alerts);

            // The same request's callback is called again with yes. Every verb then counts as
            // disabled, and one alert confirms it.
            dialogs.Single().Callback(true);
            Assert.Equal(app.State.SelectVerbs().Count, app.State.DisabledVerbCount());
            Assert.Equal("All verbs are disabled", alerts.Single().Title);

            Row<ActionCellViewModel>(filters, "Enable all verbs").Command.Execute();
            // Enabling all asks through a new dialog, and its yes brings the disabled count back
            // to 0.
            dialogs.Last().Callback(true);
            Assert.Equal(0, app.State.DisabledVerbCount());
            Assert.Equal("All verbs are enabled", alerts.Last().Title);
        }

        [Fact]
        public void AnswersWriteTypingAndResetRatingsOnlyOnYes()
        {
            var app = new CoreApp();
            var answers = app.Create<AnswersViewModel>();
            var highlight = Row<SwitchCellViewModel>(answers, "Highlight letters as you type");
            // Highlighting can't be changed until typing is switched on.
            Assert.False(highlight.InputEnabled);
            Row<SwitchCellViewModel>(answers, "Type answers").IsOn = true;
            Assert.True(app.State.UseTypingToAnswer && highlight.InputEnabled);

            // Builds the id of the first verb's present indicative yo form and raises its health
            // by one, so a reset has something to undo.
            var formId = Conjugation.ResolveId(app.State.SelectVerbs()[0].Id, Paradigm.Get(MoodType.Indicative, TenseType.Present, false), PronounType.Yo);
            app.State.ModifyVerbFormHealth(formId, increase: true);
            var dialogs = Requests(answers.DialogInteraction);
            Row<ActionCellViewModel>(answers, "Reset ratings").Command.Execute();
            // No keeps the raised health, and only yes puts it back to kDefault.
            dialogs.Single().Callback(false);
            Assert.Equal(VerbFormHealth.kDefault + 1u, app.State.HealthForVerbForm(formId).Value);
            dialogs.Single().Callback(true);
            Assert.Equal((uint)VerbFormHealth.kDefault, app.State.HealthForVerbForm(formId).Value);
        }
    }
}
