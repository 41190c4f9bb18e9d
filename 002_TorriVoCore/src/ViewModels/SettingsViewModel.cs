/*
 * Builds the Settings tab's whole table once, in the constructor, from State and the navigation
 * service. Each switch row gets State's value at that moment and writes every change straight back
 * to State through its callback. Each action row either navigates to another settings screen,
 * opens the store review page, or raises an OK alert. Taps reach the rows through
 * OnCellSelectionCommand, and the alert reaches the view through AlertInteraction.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// The Settings tab: general switches, the rows that open the other settings screens, the
    /// rhymes switches and feedback.
    /// </summary>
    public class SettingsViewModel : TabViewModel, ITableViewModel
    {
        /// <summary>
        /// Raised only by the contact row; the view shows the payload as an OK alert.
        /// </summary>
        readonly MvxInteraction<OkAlertPayload> _alertInteraction = new MvxInteraction<OkAlertPayload>();

        public SettingsViewModel(State state, Theme theme, IMvxNavigationService navigationService) : base("tab_settings", theme)
        {
            // Only action rows run a command on tap; a switch row, or any other item, fails the
            // cast and the tap does nothing.
            OnCellSelectionCommand = new MvxCommand<object>(item => (item as ActionCellViewModel)?.Command.Execute());

            // Both helpers look the label up under this view model's own text key, so the names
            // passed in are keys, not display text.
            SwitchCellViewModel Switch(string name, bool isOn, Action<bool> changed) => new SwitchCellViewModel(Tools.GetText(this, name), isOn, changed);
            ActionCellViewModel Action(string name, Action action) => new ActionCellViewModel(Tools.GetText(this, name), action);

            // The rhymes section borrows the Rhymes tab's own "tab.name" text for its header, so
            // it reads like the tab.
            Sections = new List<TableSection>
            {
                new TableSection(Tools.GetText("shared", "sectionTitles.general"), new CellViewModel[]
                {
                    Switch("general.useVoseo", state.UseVoseo, on => state.UseVoseo = on),
                    Action("general.themeStyle", () => navigationService.Navigate<AppearanceViewModel>()),
                    Action("general.reminders", () => navigationService.Navigate<RemindersViewModel>()),
                }),
                new TableSection(Tools.GetText(this, "practice.title"), new[]
                {
                    Action("practice.paradigms", () => navigationService.Navigate<ParadigmsViewModel>()),
                    Action("practice.filters", () => navigationService.Navigate<FiltersViewModel>()),
                    Action("practice.infinitives", () => navigationService.Navigate<InfinitivesViewModel>()),
                    Action("practice.answers", () => navigationService.Navigate<AnswersViewModel>()),
                }),
                new TableSection(Tools.GetText("RhymesViewModel", "tab.name"), new[]
                {
                    Switch("rhymes.useEnglishToSpanish", state.UseEnglishToSpanishInRhymes, on => state.UseEnglishToSpanishInRhymes = on),
                    Switch("rhymes.autoPronounceRhymes", state.AutoPronounceRhymes, on => state.AutoPronounceRhymes = on),
                    Switch("rhymes.shuffle", state.ShuffleRhymes, on => state.ShuffleRhymes = on),
                    Switch("rhymes.useShortRhymes", state.UseShortRhymes, on => state.UseShortRhymes = on),
                    Switch("rhymes.useMediumRhymes", state.UseMediumRhymes, on => state.UseMediumRhymes = on),
                    Switch("rhymes.useLongRhymes", state.UseLongRhymes, on => state.UseLongRhymes = on),
                }),
                new TableSection(Tools.GetText(this, "feedback.title"), new[]
                {
                    Action("feedback.review", state.OpenStoreReviewPage),
                    Action("feedback.contact", () => _alertInteraction.Raise(new OkAlertPayload
                    {
                        Title = Tools.GetText(this, "feedback.contact"),
                        Description = Tools.GetText(this, "feedback.contact.description"),
                        OkBtnTitle = Tools.GetText("shared", "btn.ok")
                    })),
                }),
            };
        }

        /// <summary>
        /// Set only in the constructor, so later changes to State do not rebuild these rows.
        /// </summary>
        public List<TableSection> Sections { get; }

        public IMvxCommand OnCellSelectionCommand { get; }

        public IMvxInteraction<OkAlertPayload> AlertInteraction => _alertInteraction;
    }
}
