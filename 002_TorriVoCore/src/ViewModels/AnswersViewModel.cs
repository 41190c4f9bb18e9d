/*
 * Builds the answer settings table once, in the constructor, and each switch writes straight to
 * State. The reset row does not reset anything itself: it raises a yes/no payload through
 * DialogInteraction. Ratings are cleared only when the view invokes that payload's Callback with
 * yes.
 */
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Pronouncing, typing and rating answers; resetting the ratings asks first, since it cannot be
    /// undone.
    /// </summary>
    public class AnswersViewModel : TableScreenViewModel
    {
        readonly MvxInteraction<YesNoDialogPayload> _dialogInteraction = new MvxInteraction<YesNoDialogPayload>();

        public AnswersViewModel(State state, Theme theme) : base(theme)
        {
            // Highlighting colours typed letters, so it matters only while typing is on.
            var highlight = new SwitchCellViewModel(Tools.GetText(this, "typing.highlight"), state.HighlightTypedAnswers, on => state.HighlightTypedAnswers = on)
            {
                InputEnabled = state.UseTypingToAnswer
            };
            // Created after highlight because its handler turns that row's input on or off as
            // typing is switched.
            var useTyping = new SwitchCellViewModel(Tools.GetText(this, "typing.enable"), state.UseTypingToAnswer, on =>
            {
                state.UseTypingToAnswer = on;
                // Only the row's input is toggled; the stored highlight setting keeps its value
                // while typing is off.
                highlight.InputEnabled = on;
            });

            Sections = new List<TableSection>
            {
                new TableSection(null, new[]
                {
                    new SwitchCellViewModel(Tools.GetText(this, "autoPronounceAnswers"), state.AutoPronounceAnswers, on => state.AutoPronounceAnswers = on),
                }),
                new TableSection(Tools.GetText(this, "typing.title"), new[] { useTyping, highlight }),
                new TableSection(Tools.GetText(this, "rating.title"), new CellViewModel[]
                {
                    new SwitchCellViewModel(Tools.GetText(this, "rating.enable"), state.RateAnswers, on => state.RateAnswers = on),
                    new ActionCellViewModel(Tools.GetText(this, "rating.reset"), () => _dialogInteraction.Raise(new YesNoDialogPayload
                    {
                        Title = Tools.GetText(this, "rating.reset.dialog.title"),
                        Description = Tools.GetText(this, "rating.reset.dialog.description"),
                        YesBtnTitle = Tools.GetText(this, "rating.reset.dialog.yesBtn"),
                        NoBtnTitle = Tools.GetText("shared", "btn.cancel"),
                        Callback = yes =>
                        {
                            // No or cancel leaves the ratings untouched.
                            if (yes)
                                state.ResetVerbFormsHealth();
                        }
                    })),
                }),
            };
        }

        /// <summary>
        /// The view subscribes here to show the reset confirmation.
        /// </summary>
        public IMvxInteraction<YesNoDialogPayload> DialogInteraction => _dialogInteraction;

        /// <summary>
        /// The title comes from the SettingsViewModel text group, not from this screen's own group.
        /// </summary>
        public override string ScreenTitle => Tools.GetText(nameof(SettingsViewModel), "practice.answers");
    }
}
