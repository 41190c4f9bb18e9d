/*
 * Shows the paradigms table in the root activity's content area and rebinds it whenever the view
 * model reports a change to any property.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(RootViewModel), FragmentContentId = Resource.Id.root_content, AddToBackStack = true, IsCacheableFragment = false)]
    public class ParadigmsView : TableFragment<ParadigmsViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            CanPopBackStack = true;
            HasOptionsMenu = true;
            // Subscribed here and removed in OnDestroyView, so each created view holds exactly one
            // subscription.
            ViewModel.PropertyChanged += OnPropertyChanged;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
            // A new adapter is built on every start, so the list is rebuilt from the view model
            // each time the fragment starts again.
            Adapter = new ParadigmsRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);
        }

        public override void OnResume()
        {
            base.OnResume();
            ActionBar.Title = ViewModel.ScreenTitle;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property name triggers a full rebind of every row; Adapter stays null until the
            // first OnStart, and the ?. covers that gap.
            Adapter?.NotifyDataSetChanged();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ViewModel.PropertyChanged -= OnPropertyChanged;
        }
    }
}
