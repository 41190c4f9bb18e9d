/*
 * Exposes a FiltersViewModel's sections to the ConfigurationRecyclerViewAdapter section-and-row
 * scheme, reading counts, headers, footers and items from Sections.
 */
using TorriVo.Core.ViewModels;


namespace TorriVo.Droid
{
    public class FiltersRecyclerViewAdapter : ConfigurationRecyclerViewAdapter
    {
        private readonly FiltersViewModel _viewModel;

        public FiltersRecyclerViewAdapter(FiltersViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        public override int NumbersOfSections()
        {
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // Two rows beyond the items are reserved per section for header and footer, e.g. 0
            // items give 2 rows.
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
            // Only negative indexes map to null; any other index must be within the section's
            // Items.
            if(indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }

            return null;
        }
    }
}
