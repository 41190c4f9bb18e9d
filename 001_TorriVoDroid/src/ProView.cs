/*
 * Builds the Pro tab from view_pro. OnCreateView binds the texts, the two commands and the theme
 * colours to the ProViewModel. It also subscribes to the view model's alert requests and property
 * changes. The visibility of Buy and Restore is not bound: UpdateButtons sets it once at creation
 * and again whenever IsProVersion changes. OnDestroyView removes both subscriptions that
 * OnCreateView adds, so a recreated view subscribes afresh.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using TorriVo.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace TorriVo.Droid
{
    /// <summary>
    /// The Pro tab: what Pro adds, its price, and Buy and Restore; the store's refusals come back
    /// as alerts. Once bought, the buttons go and the title thanks the learner.
    /// </summary>
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(RootViewModel),
        FragmentContentId = Resource.Id.root_content,
        AddToBackStack = true,
        IsCacheableFragment = false)]
    public class ProView : MvxFragment<ProViewModel>
    {
        private Button _buyButton;
        private Button _restoreButton;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent; the returned view becomes the fragment's
            // view.
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.view_pro, null);

            var title = view.FindViewById<TextView>(Resource.Id.titleLabel);
            var features = view.FindViewById<TextView>(Resource.Id.features);
            var price = view.FindViewById<TextView>(Resource.Id.price);
            var priceHint = view.FindViewById<TextView>(Resource.Id.priceHint);
            // Only the two buttons are kept in fields, because UpdateButtons changes them after
            // creation; the other widgets are needed only while bindings are set up.
            _buyButton = view.FindViewById<Button>(Resource.Id.buyButton);
            _restoreButton = view.FindViewById<Button>(Resource.Id.restoreButton);

            var bindingSet = this.CreateBindingSet<ProView, ProViewModel>();
            bindingSet.Bind(title).To(vm => vm.Title);
            bindingSet.Bind(features).To(vm => vm.Features);
            bindingSet.Bind(price).To(vm => vm.Price);
            bindingSet.Bind(priceHint).To(vm => vm.PriceHint);
            // Each button gets two bindings: the default target ties its click to the command, and
            // For(v => v.Text) sets its caption from the view model.
            bindingSet.Bind(_buyButton).To(vm => vm.BuyCommand);
            bindingSet.Bind(_buyButton).For(v => v.Text).To(vm => vm.BuyBtnLabel);
            bindingSet.Bind(_restoreButton).To(vm => vm.RestoreCommand);
            bindingSet.Bind(_restoreButton).For(v => v.Text).To(vm => vm.RestoreBtnLabel);

            // One converter turns each theme colour into a native Android colour. The price takes
            // the active colour, which sets it apart from the plain text around it.
            var converter = new MvxNativeColorValueConverter();
            bindingSet.Bind(view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(converter);
            bindingSet.Bind(title).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            bindingSet.Bind(features).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            bindingSet.Bind(price).For(v => v.BindTextColor()).To(vm => vm.Theme.Active).WithConversion(converter);
            bindingSet.Bind(priceHint).For(v => v.BindTextColor()).To(vm => vm.Theme.SecondaryText).WithConversion(converter);
            // Apply comes after every Bind; until it runs, none of the described bindings update
            // the views.
            bindingSet.Apply();

            // Each created view adds exactly one handler of each kind, and OnDestroyView takes the
            // same two away.
            ViewModel.AlertInteraction.Requested += OnAlertInteractionRequested;
            ViewModel.PropertyChanged += OnPropertyChanged;
            // The first call sets the buttons for the state at creation, since the handler reacts
            // only to later changes.
            UpdateButtons();

            return view;
        }

        public override void OnResume()
        {
            // The bar is hidden on every resume, not only at creation, so it stays hidden whenever
            // the tab comes back into view. The cast requires the host to be an AppCompatActivity.
            base.OnResume();
            ((AppCompatActivity)Activity).SupportActionBar?.Hide();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The other properties reach the screen through bindings; only IsProVersion drives the
            // unbound button visibility.
            if (e.PropertyName == nameof(ProViewModel.IsProVersion))
            {
                UpdateButtons();
            }
        }

        private void UpdateButtons()
        {
            // Gone rather than Invisible takes the buttons out of the layout, so they leave no
            // empty space.
            var visibility = ViewModel.IsProVersion ? ViewStates.Gone : ViewStates.Visible;
            _buyButton.Visibility = visibility;
            _restoreButton.Visibility = visibility;
        }

        private void OnAlertInteractionRequested(object sender, MvxValueEventArgs<OkAlertPayload> eventArgs)
        {
            Context.ShowOkAlert(eventArgs.Value);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The view model outlives the view, so it must not keep the destroyed view's handlers.
            ViewModel.AlertInteraction.Requested -= OnAlertInteractionRequested;
            ViewModel.PropertyChanged -= OnPropertyChanged;
        }
    }
}
