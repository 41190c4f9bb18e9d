/*
 * Builds the infinitive settings once. It creates a radio group of three display options, whose
 * starting selection comes from State.InfinitivesInPractice. It adds a switch for speaking Spanish
 * infinitives and a row that navigates to LanguageViewModel.
 */
using System.Collections.Generic;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// How a practice card shows its infinitive, whether the Spanish one is spoken, and the row
    /// that opens the translation language.
    /// </summary>
    public class InfinitivesViewModel : TableScreenViewModel
    {
        public InfinitivesViewModel(State state, Theme theme, IMvxNavigationService navigationService) : base(theme)
        {
            // Each option adds itself to this list, so selecting one clears the others.
            var group = new List<SingleSelectionCellViewModel>();
            // Read once, so all three options compare against the same stored value.
            var selected = state.InfinitivesInPractice;
            SingleSelectionCellViewModel Option(string name, InfinitivesInPractice value)
                => new SingleSelectionCellViewModel(Tools.GetText(this, name), selected == value, group, () => state.InfinitivesInPractice = value);

            Sections = new List<TableSection>
            {
                new TableSection(null, new[]
                {
                    Option("both", InfinitivesInPractice.Both),
                    Option("englishOnly", InfinitivesInPractice.EnglishOnly),
                    Option("spanishOnly", InfinitivesInPractice.SpanishOnly),
                }),
                new TableSection(null, new CellViewModel[]
                {
                    new SwitchCellViewModel(Tools.GetText(this, "autoPronounceSpanish"), state.AutoPronounceSpanishInfinitives, on => state.AutoPronounceSpanishInfinitives = on),
                    new ActionCellViewModel(Tools.GetText(this, "translationLanguage"), () => navigationService.Navigate<LanguageViewModel>()),
                }),
            };
        }

        /// <summary>
        /// The title comes from this screen's own text group, which also supplies the
        /// LanguageViewModel title.
        /// </summary>
        public override string ScreenTitle => Tools.GetText(this, "title");
    }
}
