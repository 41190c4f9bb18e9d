/*
 * Lists the three appearance choices as one radio group whose starting selection matches
 * Theme.SelectedStyle. Selecting a row writes the choice to the theme, which stores it and
 * refreshes every colour.
 */
using System.Collections.Generic;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Auto, light or dark; a choice changes the theme at once.
    /// </summary>
    public class AppearanceViewModel : TableScreenViewModel
    {
        public AppearanceViewModel(Theme theme) : base(theme)
        {
            // Each option adds itself to this shared list, so selecting one clears the other two.
            var group = new List<SingleSelectionCellViewModel>();
            SingleSelectionCellViewModel Option(string name, ThemeStyle style)
                => new SingleSelectionCellViewModel(Tools.GetText(this, name), theme.SelectedStyle == style, group, () => theme.SelectedStyle = style);

            Sections = new List<TableSection>
            {
                new TableSection(null, new[] { Option("auto", ThemeStyle.Auto), Option("light", ThemeStyle.Light), Option("dark", ThemeStyle.Dark) }),
            };
        }

        public override string ScreenTitle => Tools.GetText(nameof(SettingsViewModel), "general.themeStyle");
    }
}
