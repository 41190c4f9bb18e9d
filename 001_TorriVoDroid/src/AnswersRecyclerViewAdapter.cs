/*
 * Exposes an AnswersViewModel's sections to the ConfigurationRecyclerViewAdapter section-and-row
 * scheme. Section count, header and footer are read straight from Sections, and an item is read by
 * section and item index.
 */
using TorriVo.Core.ViewModels;


namespace TorriVo.Droid
{
    /// <summary>
    /// Each section shows its items plus two extra rows, the header and the footer; negative item
    /// indexes map to no item.
    /// </summary>
    public class AnswersRecyclerViewAdapter : ConfigurationRecyclerViewAdapter
    {
        private readonly AnswersViewModel _viewModel;

        public AnswersRecyclerViewAdapter(AnswersViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        public override int NumbersOfSections()
        {
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // Worked example: a section holding 3 answers reports 5 rows, and an empty section
            // still reports 2.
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
            // Only negative indexes are filtered, so callers must pass an ItemIndex below the
            // section's Items.Count.
            if(indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }

            return null;
        }
    }
}
