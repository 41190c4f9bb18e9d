/*
 * Builds the practice filter table once. Ending and regularity switches toggle flags in State, and
 * the rank bounds are text fields parsed to integers. The two bulk rows go through Confirm, which
 * raises a yes/no dialog and, only on yes, applies the change and then raises an OK alert; a view
 * needs to subscribe to both interactions. Text keys are built from each row's name, so a new bulk
 * action needs matching dialog and alert strings.
 */
using System;
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Which verbs practice draws from: endings, regularity and the rank range, plus enabling or
    /// disabling every verb at once, which asks first and then confirms.
    /// </summary>
    public class FiltersViewModel : TableScreenViewModel
    {
        /// <summary>
        /// Raised only after a confirmed bulk change, to report it done.
        /// </summary>
        readonly MvxInteraction<OkAlertPayload> _alertInteraction = new MvxInteraction<OkAlertPayload>();
        /// <summary>
        /// Carries the question asked before a bulk enable or disable.
        /// </summary>
        readonly MvxInteraction<YesNoDialogPayload> _dialogInteraction = new MvxInteraction<YesNoDialogPayload>();

        public FiltersViewModel(State state, Theme theme) : base(theme)
        {
            // Each switch starts from whether its flag is set in State. For example,
            // EnabledEndings holding Ar and Er starts the ar and er rows on and ir off.
            SwitchCellViewModel Ending(string name, EndingType ending)
                => new SwitchCellViewModel(Tools.GetText(this, "endings." + name), state.EnabledEndings.HasFlag(ending), on => state.EnableEnding(ending, on));
            SwitchCellViewModel Regularity(string name, RegularityType regularity)
                => new SwitchCellViewModel(Tools.GetText(this, "regularity." + name), state.EnabledRegularity.HasFlag(regularity), on => state.EnableRegularity(regularity, on));
            // State keeps or drops a typed bound by its range rules; text that is no number is
            // dropped here, and the field then shows the stored bound again.
            InputCellViewModel Bound(string name, Func<int> read, Action<int> write)
                => new InputCellViewModel(Tools.GetText(this, "rankRange." + name), () => read().ToString(), text =>
                {
                    // int.TryParse also rejects numbers outside the Int32 range, so those are
                    // dropped the same way as non-numeric text.
                    if (int.TryParse(text, out var value))
                        write(value);
                });

            // The bulk rows pass State's methods as the apply step, so nothing changes until the
            // dialog's yes.
            Sections = new List<TableSection>
            {
                new TableSection(Tools.GetText(this, "endings.title"), new[]
                {
                    Ending("ar", EndingType.Ar), Ending("er", EndingType.Er), Ending("ir", EndingType.Ir),
                }),
                new TableSection(Tools.GetText(this, "regularity.title"), new[]
                {
                    Regularity("regular", RegularityType.Regular), Regularity("orthography", RegularityType.Orthography), Regularity("irregular", RegularityType.Irregular),
                }, Tools.GetText(this, "regularity.footer")),
                new TableSection(Tools.GetText(this, "rankRange.title"), new[]
                {
                    Bound("start", () => state.PracticeRangeStart, value => state.PracticeRangeStart = value),
                    Bound("end", () => state.PracticeRangeEnd, value => state.PracticeRangeEnd = value),
                }),
                new TableSection(Tools.GetText(this, "reset.title"), new[]
                {
                    new ActionCellViewModel(Tools.GetText(this, "reset.enableAll"), () => Confirm("enableAll", state.EnableAllVerbs)),
                    new ActionCellViewModel(Tools.GetText(this, "reset.disableAll"), () => Confirm("disableAll", state.DisableAllVerbs)),
                }),
            };
        }

        /// <summary>
        /// The view subscribes here to show the alert that follows a confirmed change.
        /// </summary>
        public IMvxInteraction<OkAlertPayload> AlertInteraction => _alertInteraction;

        public IMvxInteraction<YesNoDialogPayload> DialogInteraction => _dialogInteraction;

        /// <summary>
        /// The title comes from the SettingsViewModel text group.
        /// </summary>
        public override string ScreenTitle => Tools.GetText(nameof(SettingsViewModel), "practice.filters");

        /// <summary>
        /// Asks with the "reset.{name}.dialog" texts; on yes applies the change and tells that it
        /// is done with the "reset.{name}.alert" title.
        /// </summary>
        void Confirm(string name, Action apply)
        {
            // With name "enableAll" the dialog title key is "reset.enableAll.dialog.title"; the
            // cancel button uses the shared text group.
            _dialogInteraction.Raise(new YesNoDialogPayload
            {
                Title = Tools.GetText(this, $"reset.{name}.dialog.title"),
                Description = Tools.GetText(this, $"reset.{name}.dialog.description"),
                YesBtnTitle = Tools.GetText(this, $"reset.{name}.dialog.yesBtn"),
                NoBtnTitle = Tools.GetText("shared", "btn.cancel"),
                Callback = yes =>
                {
                    // Cancel returns before apply, so State stays as it was and no alert is
                    // raised.
                    if (!yes)
                        return;
                    // Applying first means the alert appears only once State has already changed.
                    apply();
                    _alertInteraction.Raise(new OkAlertPayload
                    {
                        Title = Tools.GetText(this, $"reset.{name}.alert.title"),
                        OkBtnTitle = Tools.GetText("shared", "btn.ok")
                    });
                }
            });
        }
    }
}
