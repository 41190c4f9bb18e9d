/*
 * Shows the settings table and turns alert requests from the view model into native dialogs. Setup
 * binds the view model's AlertInteraction one-way to this fragment's property, whose setter
 * attaches the request handler; OnDestroyView detaches it again.
 */
using Android.App;
using TorriVo.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(RootViewModel), FragmentContentId = Resource.Id.root_content, AddToBackStack = true, IsCacheableFragment = false)]
    public class SettingsView : TableFragment<SettingsViewModel>
    {
        private IMvxInteraction<OkAlertPayload> _alertInteraction;

        public IMvxInteraction<OkAlertPayload> AlertInteraction
        {
            get => _alertInteraction;
            set
            {
                // The handler moves from the old interaction to the new one, so only the
                // interaction currently bound can open dialogs.
                if (_alertInteraction != null)
                {
                    _alertInteraction.Requested -= OnAlertInteractionRequested;
                }
                _alertInteraction = value;
                _alertInteraction.Requested += OnAlertInteractionRequested;
            }
        }

        protected override void Setup()
        {
            base.Setup();
            var set = this.CreateBindingSet();
            // OneWay means values flow only from the view model's AlertInteraction into this
            // fragment's property.
            set.Bind(this).For(view => view.AlertInteraction).To(viewModel => viewModel.AlertInteraction).OneWay();
            set.Apply();
        }

        public override void OnStart()
        {
            base.OnStart();
            Adapter = new SettingsRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);
        }

        public override void OnResume()
        {
            base.OnResume();
            // The bar shows the view model's tab name, not a screen title as the other tables do.
            ActionBar.Title = ViewModel.TabName;
        }

        private void OnAlertInteractionRequested(object sender, MvxValueEventArgs<OkAlertPayload> eventArgs)
        {
            var payload = eventArgs.Value;
            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);
            // The dialog has only a positive button; tapping it runs the payload callback when one
            // is given.
            builder.SetPositiveButton(payload.OkBtnTitle, (s, args) => payload.Callback?.Invoke());
            builder.Show();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (_alertInteraction != null)
            {
                _alertInteraction.Requested -= OnAlertInteractionRequested;
            }
        }
    }
}
