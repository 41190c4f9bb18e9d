/*
 * Offers the translation languages as one radio group. The row whose Lang code equals
 * State.TranslationLanguage starts selected, and selecting another writes its code back to State.
 */
using System.Collections.Generic;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// The language verb translations are shown in.
    /// </summary>
    public class LanguageViewModel : TableScreenViewModel
    {
        public LanguageViewModel(State state, Theme theme) : base(theme)
        {
            var group = new List<SingleSelectionCellViewModel>();
            var selected = state.TranslationLanguage;
            SingleSelectionCellViewModel Option(string language)
                => new SingleSelectionCellViewModel(Tools.GetText(this, language), selected == language, group, () => state.TranslationLanguage = language);

            // If the stored language matches none of En, De or Ru, no row starts selected.
            Sections = new List<TableSection> { new TableSection(null, new[] { Option(Lang.En), Option(Lang.De), Option(Lang.Ru) }) };
        }

        public override string ScreenTitle => Tools.GetText(nameof(InfinitivesViewModel), "translationLanguage");
    }
}
