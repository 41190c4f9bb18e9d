/*
 * Drives the app's screen view models through a CoreApp test host and checks what each one shows,
 * what it writes to app.State and where it sends the user. Each test builds a fresh CoreApp,
 * creates view models with Create, and reads the host's Shown, Hints and Spoken lists to see which
 * screens opened, which tab hints were sent and what was spoken aloud. A new CoreApp built from
 * app.Home stands for a relaunch, so what one run saved is seen by the next. The last test changes
 * the static DeviceInfo values and resets them in a finally block to a fixed manufacturer and
 * model.
 */
using Microsoft.Maui.Devices;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Xunit;

namespace TorriVo.Tests
{
    public class ScreensTests
    {
        [Fact]
        public void FirstLaunchShowsOnboardingOnceAndContinueClosesIt()
        {
            // A fresh CoreApp has never shown onboarding, so the root's first ViewAppearing opens
            // exactly one screen.
            var app = new CoreApp();
            var root = app.Create<RootViewModel>();
            root.ViewAppearing();

            var onboarding = Assert.IsType<OnboardingViewModel>(Assert.Single(app.Shown));
            onboarding.CloseCommand.Execute();
            Assert.Empty(app.Shown);

            // Building from the same Home stands for a relaunch, and the onboarding that was
            // closed must not come back.
            var relaunched = new CoreApp(app.Home);
            relaunched.Create<RootViewModel>().ViewAppearing();
            Assert.Empty(relaunched.Shown);
        }

        [Fact]
        public void TabIndexesFollowTheProTabOnceTheViewRemovesIt()
        {
            var app = new CoreApp();
            var root = app.Create<RootViewModel>();
            // While the app is free the Pro tab is still there, so Verbs sits at index 3.
            Assert.Equal(3, root.TabIndexForViewModel(typeof(VerbsViewModel)));

            app.State.SaveProPurchase();
            // The view drops the Pro tab on the next navigation, so the indexes change with it.
            Assert.Equal(2, root.TabIndexForViewModel(typeof(ProViewModel)));
            // Any navigation lets the root drop the Pro tab, and ProTabWasRemoved records that it
            // happened.
            root.NavigationService.Navigate<HelpRatingViewModel>();

            Assert.True(root.ProTabWasRemoved);
            // -1 means the type has no tab any more, and Verbs and Settings each move up one
            // place.
            Assert.Equal(-1, root.TabIndexForViewModel(typeof(ProViewModel)));
            Assert.Equal(2, root.TabIndexForViewModel(typeof(VerbsViewModel)));
            Assert.Equal(3, root.TabIndexForViewModel(typeof(SettingsViewModel)));
        }

        [Fact]
        public void VerbsSearchScopeDisableAndSelection()
        {
            var app = new CoreApp();
            var verbs = app.Create<VerbsViewModel>();
            var raised = new List<string>();
            // Collects every raised property name, so Sections notifications can be counted.
            verbs.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            // Flattens the items of every section in order, so each check sees the whole filtered
            // list.
            List<Verb> Listed() => verbs.Sections.SelectMany(section => section.Items).Cast<Verb>().ToList();
            var hablar = app.State.VerbForId(6);

            // Matching ignores case and also searches the English meaning, so "HABL" and "speak"
            // both leave only hablar.
            verbs.SearchFilter = "HABL";
            Assert.Equal(hablar, Assert.Single(Listed()));
            verbs.SearchFilter = "speak";
            Assert.Equal(hablar, Assert.Single(Listed()));
            // The list is shown anew only when Sections is raised.
            Assert.Equal(2, raised.Count(name => name == nameof(VerbsViewModel.Sections)));
            // Clearing the filter lists every verb again, so the scope checks below start from the
            // full list.
            verbs.SearchFilter = "";

            verbs.DisableOrEnableVerb(hablar);
            Assert.False(verbs.VerbIsEnabled(hablar));
            Assert.Equal("Enable", verbs.GetEnableDisableLabel(hablar));
            verbs.SelectedScope = VerbsViewModel.Scope.DisabledOnly;
            Assert.Equal(hablar, Assert.Single(Listed()));
            verbs.SelectedScope = VerbsViewModel.Scope.EnabledOnly;
            Assert.DoesNotContain(hablar, Listed());

            verbs.SelectedScope = VerbsViewModel.Scope.All;
            // A change to the sort order is followed by an explicit UpdateVerbList before the
            // sections are read. Sorted alphabetically, the first header is the first letter of
            // the first verb, here B for bailar.
            verbs.SortAlphabetically = true;
            verbs.UpdateVerbList();
            Assert.Equal("bailar", Listed()[0].Spanish);
            Assert.Equal("B", verbs.Sections[0].Header);

            // An unlocked verb opens its profile. The locked verb below sends a hint to activate
            // the Pro tab.
            verbs.OnCellSelectionCommand.Execute(hablar);
            Assert.Equal("hablar", Assert.IsType<VerbProfileViewModel>(Assert.Single(app.Shown)).Title);
            // cantar is ranked 300: a pro verb, locked while the app is free.
            verbs.OnCellSelectionCommand.Execute(app.State.VerbForId(13));
            Assert.Equal(typeof(ProViewModel), Assert.IsType<ActivateTabHint>(Assert.Single(app.Hints)).ViewModelType);
        }

        [Fact]
        public void ProfileExcludesAndRestoresForms()
        {
            var app = new CoreApp();
            var profile = app.Create<VerbProfileViewModel>();
            // Prepare takes the verb and the screen the profile was opened from.
            profile.Prepare(new VerbProfileNavigationParameter(app.State.VerbForId(1), typeof(VerbsViewModel)));

            // Section 0 holds the translation row and then the enable switch. Section 1 holds one
            // row per conjugated form, starting with yo.
            Assert.IsType<TranslationCellViewModel>(profile.Sections[0].Items[0]);
            var enabled = Assert.IsType<SwitchCellViewModel>(profile.Sections[0].Items[1]);
            var soy = Assert.IsType<VerbProfileCellViewModel>(profile.Sections[1].Items[0]);
            Assert.Equal(("yo", "soy"), (soy.PronounLabel, soy.ConjugatedVerb));
            Assert.Equal(profile.Theme.Active, soy.VerbColor);
            bool? raised = null;
            // Keeps the last value sent by ExclusionChanged, so after each toggle it shows which
            // way the event went.
            soy.ExclusionChanged += (sender, excluded) => raised = excluded;

            // Excluding stores the kExcluded health for that form in state, and restoring stores
            // kDefault.
            soy.IsExcluded = true;
            Assert.Equal((uint)VerbFormHealth.kExcluded, app.State.HealthForVerbForm(soy.VerbFormId).Value);
            Assert.Equal("Restore", soy.ExcludeRestoreLabel);
            Assert.True(raised);
            soy.IsExcluded = false;
            Assert.Equal((uint)VerbFormHealth.kDefault, app.State.HealthForVerbForm(soy.VerbFormId).Value);
            Assert.False(raised);

            // The profile's switch writes straight to the verb's enabled state.
            enabled.IsOn = false;
            Assert.False(app.State.VerbIsEnabled(app.State.VerbForId(1)));

            // The imperative has no yo row.
            profile.SelectedSegment = VerbProfileViewModel.Selection.Others;
            Assert.Equal("usted", ((VerbProfileCellViewModel)profile.Sections[1].Items[1]).PronounLabel);
            // The imperative section has five rows. Opened from the Verbs tab, the profile marks
            // no section as current, so FindCurrentVerbSection returns -1.
            Assert.Equal(5, profile.Sections[1].Items.Count);
            Assert.Equal(-1, profile.FindCurrentVerbSection());
        }

        [Fact]
        public void ProfileFromPracticeOpensOnTheCardsParadigm()
        {
            var app = new CoreApp();
            var practice = app.Create<PracticeViewModel>();
            // ViewAppearing loads a card, and the profile opened next must show that card's form.
            practice.ViewAppearing();

            practice.ShowVerbProfileCommand.Execute();

            var profile = Assert.IsType<VerbProfileViewModel>(Assert.Single(app.Shown));
            var section = profile.Sections[profile.FindCurrentVerbSection()];
            // The section chosen as current contains the form that the practice queue is asking
            // for now.
            Assert.Contains(section.Items, item => ((VerbProfileCellViewModel)item).VerbFormId == app.State.Queues.CurrentVerbFormId);
        }

        [Fact]
        public void HistoryShowsRatedAnswersUnderTodayAndOpensHelp()
        {
            var app = new CoreApp();
            // Before any rating, History has a single section, which holds the row that opens the
            // rating help.
            Assert.Single(app.Create<HistoryViewModel>().Sections);
            var practice = app.Create<PracticeViewModel>();
            practice.ViewAppearing();
            // The answer is read before rating. After two ratings Today holds exactly one record,
            // for that answer, with health one below kDefault.
            var answer = practice.HiddenAnswer;
            practice.RateCorrectCommand.Execute();
            practice.RateCorrectCommand.Execute();

            var history = app.Create<HistoryViewModel>();

            Assert.Equal(2, history.Sections.Count);
            Assert.Equal("Today", history.Sections[1].Header);
            var record = Assert.IsType<HistoryRecord>(Assert.Single(history.Sections[1].Items));
            Assert.Equal((answer, (uint)VerbFormHealth.kDefault - 1), (record.VerbForm, record.NewHealth));
            // Running the action row opens the rating help screen.
            Assert.IsType<ActionCellViewModel>(Assert.Single(history.Sections[0].Items)).Command.Execute();
            var help = Assert.IsType<HelpRatingViewModel>(Assert.Single(app.Shown));
            // Row i of the help is health 7 - i; each text names the wait of its health, as the queue
            // counts it.
            Assert.Equal(8, help.Intervals.Count);
            for (uint health = VerbFormHealth.kMin; health < VerbFormHealth.kMax; health++)
            {
                // Each wait is (kMax - health) * kTimeStep seconds, shown in whole hours by
                // integer division, and the text for a health sits at index kMax - health.
                Assert.Contains($"after {(VerbFormHealth.kMax - health) * VerbFormHealth.kTimeStep / 3600} hours", help.Intervals[VerbFormHealth.kMax - (int)health]);
            }
        }

        [Fact]
        public void RhymesStepLineByLineThroughTheEnabledGroups()
        {
            var app = new CoreApp();
            // These settings are set before the view model is created, so its first line already
            // uses them.
            app.State.UseShortRhymes = false;
            app.State.UseEnglishToSpanishInRhymes = true;
            app.State.AutoPronounceRhymes = true;
            var rhymes = app.Create<RhymesViewModel>();

            rhymes.ViewAppearing();
            Assert.Equal("to eat — comer", rhymes.Text);
            // Only the Spanish half of the line is spoken.
            Assert.Equal(new[] { "comer" }, app.Spoken);
            rhymes.ShowNextCommand.Execute();
            rhymes.ShowNextCommand.Execute();
            // Each ShowNext adds the next line of the group, joined with newlines.
            Assert.Equal("to eat — comer\nto fear — temer\nto read — leer", rhymes.Text);

            // The short "-ar" group is switched off, so "-ir" follows.
            rhymes.ShowNextCommand.Execute();
            // Moving into a new group replaces the text instead of adding to it.
            Assert.Equal("to live — vivir", rhymes.Text);
        }

        [Fact]
        public async Task ProPurchaseRefusedByTheStoreKeepsTheAppFreeAndSaysWhy()
        {
            var app = new CoreApp();
            var pro = app.Create<ProViewModel>();
            var alerts = new List<OkAlertPayload>();
            pro.AlertInteraction.Requested += (sender, e) => alerts.Add(e.Value);
            // Initialize is awaited before either command runs.
            await pro.Initialize();

            // Both buy and restore are refused here, and each raises one alert in that order.
            await pro.BuyCommand.ExecuteAsync();
            await pro.RestoreCommand.ExecuteAsync();

            Assert.Equal("Purchase was cancelled.", alerts[0].Description);
            Assert.Contains("stays free", alerts[1].Description);
            Assert.False(app.State.IsProVersion);
            // A device that reports no manufacturer or model has an empty id, and still no Pro.
            DeviceInfo.Manufacturer = DeviceInfo.Model = string.Empty;
            try
            {
                Assert.False(new CoreApp(app.Home).State.IsProVersion);
            }
            finally
            {
                (DeviceInfo.Manufacturer, DeviceInfo.Model) = ("Google", "sdk_gphone64_x86_64");
            }
        }
    }
}
