/*
 * Feeds the reminders view model's sections to the settings table and adds time-picker behaviour
 * to time rows. Each section lists its items between a header row and a footer row. A tap on a
 * time row opens a picker dialog on the fragment manager given at construction.
 */
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid
{
    public class RemindersRecyclerViewAdapter : ConfigurationRecyclerViewAdapter
    {
        private readonly RemindersViewModel _viewModel;
        private readonly FragmentManager _fragmentManager;
        private readonly bool _is24HourFormat;

        public RemindersRecyclerViewAdapter(RemindersViewModel viewModel, FragmentManager fragmentManager, bool is24HourFormat) : base(viewModel)
        {
            _viewModel = viewModel;
            _fragmentManager = fragmentManager;
            _is24HourFormat = is24HourFormat;
        }

        public override int NumbersOfSections()
        {
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // The two rows beyond the items are the header and the footer, so a section with 3
            // items has 5 rows.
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
            // Header and footer rows carry negative item indexes and have no item, so they get
            // null.
            if (indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }
            return null;
        }

        protected override void OnDidBindViewHolder(RecyclerView.ViewHolder holder, object item, ItemType itemType)
        {
            if (itemType == ItemType.TimeInput)
            {
                var timeInputHolder = holder as TimeInputViewHolder;
                var timeInputViewModel = item as TimeInputCellViewModel;
                // Each bind captures that row's own view model, so the picker writes its time into
                // the row that was tapped.
                timeInputHolder.ClickAction = () => ShowTimePicker(timeInputViewModel);
                timeInputHolder.Is24HourFormat = _is24HourFormat;
            }
        }

        private void ShowTimePicker(TimeInputCellViewModel timeInputCellViewModel)
        {
            // The tag names the dialog inside the fragment manager.
            TimePickerView.NewInstance(timeInputCellViewModel).Show(_fragmentManager, "time_picker");
        }
    }
}
