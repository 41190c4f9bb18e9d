/*
 * Shows the reminders table and gives its adapter two things: the parent fragment manager, used to
 * show time pickers, and the device's 12- or 24-hour setting.
 */
using Android.OS;
using Android.Text.Format;
using Android.Views;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(RootViewModel), FragmentContentId = Resource.Id.root_content, AddToBackStack = true, IsCacheableFragment = false)]
    public class RemindersView : TableFragment<RemindersViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            CanPopBackStack = true;
            HasOptionsMenu = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
            ActionBar.Title = ViewModel.ScreenTitle;
            // Read on every start, so a change to the system time format takes effect when the
            // fragment starts again.
            var is24HourFormat = DateFormat.Is24HourFormat(Activity);
            Adapter = new RemindersRecyclerViewAdapter(ViewModel, ParentFragmentManager, is24HourFormat);
            RecyclerView.SetAdapter(Adapter);
        }
    }
}
