/*
 * Shows the history list as a back-stack fragment in the root content area and builds a fresh
 * HistoryRecyclerViewAdapter on every start. It lays a centred label over the root
 * ConstraintLayout, with the label's colour bound to the theme. On resume the label is shown only
 * when the view model has exactly one section.
 */
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Animation;
using TorriVo.Core.ViewModels;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using static TorriVo.Droid.ExtensionsDroid;
using TorriVo.Core;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(typeof(RootViewModel), AddToBackStack = true, FragmentContentId = Resource.Id.root_content)]
    public class HistoryView : TableFragment<HistoryViewModel>
    {
        TextView _emptyLabel;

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

            Adapter = new HistoryRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);

            // The label is added to each root layout once; later starts on the same view reuse it.
            if (_emptyLabel == null || _emptyLabel.Parent != View)
            {
                // A recreated fragment view has a new root, so the old label no longer has that
                // root as its parent and a new label is made.
                _emptyLabel = new TextView(Context);
                _emptyLabel.TextSize = 18;
                _emptyLabel.Text = Tools.GetText(ViewModel, "empty");
                _emptyLabel.Gravity = GravityFlags.Center;
                // The colour is set once directly and then bound, so the label starts with the
                // right colour and follows later theme changes.
                _emptyLabel.SetTextColor(ViewModel.Theme.Text.ToColorStateList());
                _emptyLabel.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                (View as ConstraintLayout).AddView(_emptyLabel);

                var bindingSet = this.CreateBindingSet<HistoryView, HistoryViewModel>();
                var converter = new MvxNativeColorValueConverter();
                bindingSet.Bind(_emptyLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
                bindingSet.Apply();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // This runs after OnStart, so _emptyLabel already exists for the current view.
            _emptyLabel.Visibility = ViewModel.Sections.Count == 1 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
