/*
 * Shows the appearance settings as a back-stackable fragment in the root content area. Each start
 * sets the action bar title and installs a fresh AppearanceRecyclerViewAdapter over the view
 * model.
 */
using Android.OS;
using Android.Views;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;


namespace TorriVo.Droid
{
    [MvxFragmentPresentation(
      typeof(RootViewModel), Resource.Id.root_content, true)]
    public class AppearanceView : TableFragment<AppearanceViewModel>
    {
        #region --[ Overrides]--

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
            // Rebuilt on every start, so the list reflects the view model's sections at that
            // moment.
            Adapter = new AppearanceRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);
        }
        #endregion

    }
}
