/*
 * Feeds the settings view model's sections to the settings table with no extra per-row behaviour;
 * each section gives a header row, then its items, then a footer row.
 */
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid
{
    public class SettingsRecyclerViewAdapter : ConfigurationRecyclerViewAdapter
    {
        private readonly SettingsViewModel _viewModel;

        public SettingsRecyclerViewAdapter(SettingsViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        public override int NumbersOfSections()
        {
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // The two added rows are the header and the footer, so 4 items give 6 rows.
            return _viewModel.Sections[sectionIndex].Items.Count + 2;
        }

        public override string HeaderForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Header;
        }

        public override string FooterForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Footer;
        }

        public override object GetItem(IndexPath indexPath)
        {
            // Negative item indexes are header and footer rows, which have no item.
            if (indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }
            return null;
        }
    }
}
