/*
 * xUnit tests drive the practice core without a device: most start a CoreApp over a fresh HOME,
 * change State or build PracticeViewModel through the container, and call ViewAppearing as the
 * view would. They then execute commands and check health, history, queue order and alerts.
 * Settings are set before the queue is rebuilt or the view model appears, so the served forms
 * follow them. ModifyVerbFormHealth with false stands for a correct answer, which lowers health,
 * and with true for a wrong one, which raises it. The id round-trip test uses Conjugation and
 * Paradigm alone.
 */
using MvvmCross.ViewModels;
using TorriVo.Core;
using TorriVo.Core.Models;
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

            // "—" is what VerbName shows with no card, so ViewAppearing has served one.
            Assert.NotEqual("—", practice.VerbName);
            Assert.Equal(string.Empty, practice.Answer);
            var formId = app.State.Queues.CurrentVerbFormId;
            // HiddenAnswer gives the answer while Answer is still empty.
            var answer = practice.HiddenAnswer;

            // With the answer hidden, a rate command only reveals it: GoalProgress is already 1,
            // yet the single history record checked below comes from the wrong rating that
            // follows.
            practice.RateCorrectCommand.Execute();
            Assert.Equal(answer, practice.Answer);
            Assert.Equal(1, app.State.GoalProgress);

            practice.RateIncorrectCommand.Execute();
            // One wrong answer from kDefault gives kDefault + 1, and the record keeps the form's
            // id, its text and that new health.
            Assert.Equal(VerbFormHealth.kDefault + 1u, app.State.HealthForVerbForm(formId).Value);
            var record = Assert.Single(app.State.SelectPracticeHistory());
            Assert.Equal(formId, record.VerbFormId);
            Assert.Equal(answer, record.VerbForm);
            Assert.Equal(VerbFormHealth.kDefault + 1u, record.NewHealth);
            // Rating moves the queue on to another form.
            Assert.NotEqual(formId, app.State.Queues.CurrentVerbFormId);

            // Correct answers lower health to kMin and no further, so the form is never excluded.
            for (var i = 0; i < VerbFormHealth.kMax; i++)
                app.State.ModifyVerbFormHealth(formId, false);
            // Value is a uint, so kMin is cast to make both sides of Assert.Equal the same type.
            Assert.Equal((uint)VerbFormHealth.kMin, app.State.HealthForVerbForm(formId).Value);
        }

        [Fact]
        public void VerbFormIdsRoundTripForEveryParadigmAndPronoun()
        {
            foreach (var paradigm in Paradigm.ValidParadigms())
            {
                foreach (var pronoun in Enum.GetValues<PronounType>())
                {
                    // The same verb id goes through every paradigm and pronoun, and
                    // PropertiesFromId must give back that verb and pronoun.
                    var id = Conjugation.ResolveId(17, paradigm, pronoun);
                    var (verbId, mood, tense, isPerfect, pronounType) = Conjugation.PropertiesFromId(id);
                    Assert.Equal((17, pronoun), (verbId, pronounType));
                    // This uses Same, not Equal: Paradigm.Get must return the very instance that
                    // ValidParadigms yields for that mood, tense and perfect flag.
                    Assert.Same(paradigm, Paradigm.Get(mood, tense, isPerfect));
                }
            }
        }

        [Fact]
        public void QueueServesOnlyFormsTheSettingsAllow()
        {
            var app = new CoreApp();
            var state = app.State;
            state.UseVoseo = false;
            state.EnableParadigm(Paradigm.Get(MoodType.Imperative, TenseType.Present, false), true);
            // A pro paradigm stays out while the app is free, even when enabled.
            state.EnableParadigm(Paradigm.Get(MoodType.Subjunctive, TenseType.Imperfect, false), true);
            // Only verbs of rank 100 or less may be served.
            state.PracticeRangeEnd = 100;
            // Verb 1, every -ir verb and one single form (verb 2, present indicative, yo) are
            // switched off.
            state.EnableVerb(state.VerbForId(1), false);
            state.EnableEnding(EndingType.Ir, false);
            state.ExcludeVerbForm(Conjugation.ResolveId(2, Paradigm.Get(MoodType.Indicative, TenseType.Present, false), PronounType.Yo), true);
            // The queue is rebuilt after the settings change, so it is built from them.
            state.Queues.RebuildPractice();

            var served = new HashSet<int>();
            // The loop runs until no form can be prepared or one comes back a second time, when
            // Add returns false. Each served form is rated correct so that it waits and others
            // come up.
            while (state.Queues.PrepareNextVerb(true) && served.Add(state.Queues.CurrentVerbFormId))
            {
                state.ModifyVerbFormHealth(state.Queues.CurrentVerbFormId, false);
            }

            Assert.NotEmpty(served);
            foreach (var id in served)
            {
                var (verbId, mood, tense, isPerfect, pronoun) = Conjugation.PropertiesFromId(id);
                var verb = state.VerbForId(verbId);
                Assert.True(verb.Rank <= 100 && verbId != 1 && verb.Ending != EndingType.Ir);
                Assert.NotEqual(PronounType.Vosotros, pronoun);
                // Imperative forms are served, but none for yo.
                Assert.False(mood == MoodType.Imperative && pronoun == PronounType.Yo);
                Assert.False(mood == MoodType.Subjunctive && tense == TenseType.Imperfect);
            }
            // At least one imperative form shows that the enabled paradigm reached the queue.
            Assert.Contains(served, id => Conjugation.PropertiesFromId(id).mood == MoodType.Imperative);
            Assert.DoesNotContain(Conjugation.ResolveId(2, Paradigm.Get(MoodType.Indicative, TenseType.Present, false), PronounType.Yo), served);
        }

        [Fact]
        public void WeakestDueFormComesFirstAndCooldownFollowsWhenNothingIsDue()
        {
            var app = new CoreApp();
            var state = app.State;
            // Only verb 6 is left, so the loop goes through a small set of forms.
            state.DisableAllVerbs();
            state.EnableVerb(state.VerbForId(6), true);
            state.Queues.RebuildPractice();

            // Every form answered correctly once waits 54 hours, so nothing is due any more.
            while (state.Queues.PrepareNextVerb(true) && !state.Queues.UsingCooldownForms)
            {
                state.ModifyVerbFormHealth(state.Queues.CurrentVerbFormId, false);
            }
            Assert.True(state.Queues.UsingCooldownForms);

            // A form answered wrongly three times after that reaches health 7, which is due at once.
            // Without avoidCurrent, since the weak form may be the one last served.
            var weak = Conjugation.ResolveId(6, Paradigm.Get(MoodType.Indicative, TenseType.Future, false), PronounType.Tu);
            state.ModifyVerbFormHealth(weak, true);
            state.ModifyVerbFormHealth(weak, true);
            state.ModifyVerbFormHealth(weak, true);
            Assert.True(state.Queues.PrepareNextVerb(false));
            Assert.False(state.Queues.UsingCooldownForms);
            // The weak form is served ahead of the waiting ones.
            Assert.Equal(weak, state.Queues.CurrentVerbFormId);
        }

        [Fact]
        public void TypedAnswerLettersAreColouredByPosition()
        {
            var app = new CoreApp();
            app.State.UseTypingToAnswer = true;
            var practice = app.Create<PracticeViewModel>();
            practice.ViewAppearing();
            var answer = practice.HiddenAnswer;

            // A single trailing space gives null instead of colours.
            Assert.Null(practice.ColorsForTypedAnswer(answer + " "));
            // Case is ignored: the upper-case answer is all green.
            Assert.All(practice.ColorsForTypedAnswer(answer.ToUpper()), color => Assert.Equal(TypedAnswerColor.Green, color));
            // Worked example: for an answer of length n, the typed text keeps the first n-1
            // letters, then q at index n-1 and x at index n. Both are red, while the right first
            // letter stays Normal; only the full answer went green above.
            var wrong = practice.ColorsForTypedAnswer(answer.Substring(0, answer.Length - 1) + "qx");
            Assert.Equal(TypedAnswerColor.Red, wrong[answer.Length - 1]);
            Assert.Equal(TypedAnswerColor.Red, wrong[answer.Length]);
            Assert.Equal(TypedAnswerColor.Normal, wrong[0]);
            // The hint keeps the right n-1 letters, drops the wrong q and adds the answer's next
            // letter, which here is its last, so the hint is the whole answer.
            Assert.Equal(answer, practice.GetTypingHint(answer.Substring(0, answer.Length - 1) + "q"));
        }

        [Fact]
        public void AccentOnlyDifferenceIsYellow()
        {
            var app = new CoreApp();
            app.State.UseTypingToAnswer = true;
            // hablar, preterite, él: "habló", made the weakest form so that it comes first.
            app.State.DisableAllVerbs();
            app.State.EnableVerb(app.State.VerbForId(6), true);
            var hablo = Conjugation.ResolveId(6, Paradigm.Get(MoodType.Indicative, TenseType.Preterite, false), PronounType.El);
            // Two wrong answers raise its health above the other forms', so it comes first when
            // the view appears.
            app.State.ModifyVerbFormHealth(hablo, true);
            app.State.ModifyVerbFormHealth(hablo, true);
            var practice = app.Create<PracticeViewModel>();
            practice.ViewAppearing();
            // Only the accent is dropped; the length stays the same.
            var typed = practice.HiddenAnswer.Replace('ó', 'o');

            var colors = practice.ColorsForTypedAnswer(typed);

            // Searching for o from the index of ó finds the replaced letter, at the same place in
            // typed.
            Assert.Equal(TypedAnswerColor.Yellow, colors[typed.IndexOf('o', practice.HiddenAnswer.IndexOf('ó'))]);
            // An answer that differs only by an accent still counts as correct.
            Assert.True(practice.TypedAnswerIsCorrect(typed));
        }

        [Fact]
        public void VerbsDisabledInOldPreferencesAreDisabledFromTheFirstLaunchAfterUpdate()
        {
            var home = Directory.CreateTempSubdirectory("torrivo").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            // A stored LastLaunch makes this start count as one after an update, and verb_hablar
            // set to true marks hablar as disabled in the old preferences.
            Microsoft.Maui.Storage.Preferences.Set("LastLaunch", 1L);
            Microsoft.Maui.Storage.Preferences.Set("verb_hablar", true);

            // The same HOME is passed, so the app reads the preferences written above.
            var app = new CoreApp(home);

            // Verb 6 is hablar, which is disabled from this first start.
            Assert.False(app.State.VerbIsEnabled(app.State.VerbForId(6)));
            // The old key is removed once it has been carried over.
            Assert.False(Microsoft.Maui.Storage.Preferences.ContainsKey("verb_hablar"));
        }

        [Fact]
        public void NoVerbsAlertGivesTheReasonsAndOkGoesToSettings()
        {
            var app = new CoreApp();
            // There are three causes: all verbs are disabled, the range is 1 to 300 and the -ar
            // ending is off. Each gives one • line in the alert.
            app.State.DisableAllVerbs();
            app.State.PracticeRangeEnd = 300;
            app.State.EnableEnding(EndingType.Ar, false);
            var practice = app.Create<PracticeViewModel>();
            OkAlertPayload alert = null;
            practice.AlertInteraction.Requested += (sender, args) => alert = args.Value;

            practice.ViewAppearing();

            Assert.Equal("—", practice.VerbName);
            Assert.Contains("1 to 300", alert.Description);
            Assert.Contains(app.State.DisabledVerbCount().ToString(), alert.Description);
            // Splitting on • gives one more piece than there are bullets, hence the - 1.
            Assert.Equal(3, alert.Description.Split('•').Length - 1);
            // The callback is the OK action: it asks the presenter to switch to the Settings tab,
            // which CoreApp records in Hints.
            alert.Callback();
            Assert.Equal(typeof(SettingsViewModel), Assert.IsType<ActivateTabHint>(Assert.Single(app.Hints)).ViewModelType);
        }

        [Fact]
        public void CooldownAlertComesOnceOnTheMoveFromDueToWaitingForms()
        {
            var app = new CoreApp();
            app.State.DisableAllVerbs();
            app.State.EnableVerb(app.State.VerbForId(6), true);
            var practice = app.Create<PracticeViewModel>();
            var alerts = new List<OkAlertPayload>();
            practice.AlertInteraction.Requested += (sender, args) => alerts.Add(args.Value);
            practice.ViewAppearing();

            // Each form rated correct waits 54 hours; reveal and rate until none is due.
            while (!app.State.Queues.UsingCooldownForms)
            {
                // Each card takes two executes: the first reveals the answer and the second rates
                // it correct.
                practice.RateCorrectCommand.Execute();
                practice.RateCorrectCommand.Execute();
            }
            Assert.Equal("All caught up!", Assert.Single(alerts).Title);
            // Waiting forms after waiting forms, or the view appearing again, alert no more.
            practice.RateCorrectCommand.Execute();
            practice.RateCorrectCommand.Execute();
            practice.ViewAppearing();
            Assert.Single(alerts);
        }

        [Fact]
        public async Task PronounceBeforeSpanishSpeechIsAvailableSaysSo()
        {
            // Speech is off before the view appears, so the first press finds no voice.
            var app = new CoreApp { CanSpeak = false };
            var practice = app.Create<PracticeViewModel>();
            OkAlertPayload alert = null;
            practice.AlertInteraction.Requested += (sender, args) => alert = args.Value;
            practice.ViewAppearing();

            await practice.PronounceCommand.ExecuteAsync();
            Assert.Equal("No Spanish voice", alert.Title);
            Assert.Empty(app.Spoken);

            // Once speech is there, the card's infinitive is spoken.
            app.CanSpeak = true;
            await practice.PronounceCommand.ExecuteAsync();
            // The spoken text is the Spanish infinitive of the current card's verb, found through
            // the verb id in the form id.
            Assert.Equal(app.State.VerbForId(Conjugation.PropertiesFromId(app.State.Queues.CurrentVerbFormId).verbId).Spanish, Assert.Single(app.Spoken));
        }
    }
}
