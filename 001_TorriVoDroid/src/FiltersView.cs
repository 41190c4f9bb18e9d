/*
 * Shows the filter settings as a back-stackable fragment in the root content area. Two view-model
 * interactions are bound one-way in Setup: an OK alert and a yes/no dialog, each opening an
 * Android AlertDialog and answering through the payload's callback. The adapter is rebuilt on
 * start and the title is reapplied on every resume. Both interaction handlers are detached in
 * OnDestroyView.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using TorriVo.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(
      typeof(RootViewModel), Resource.Id.root_content, true)]
    public class FiltersView : TableFragment<FiltersViewModel>
    {
        private IMvxInteraction<OkAlertPayload>? _alertInteraction;
        private IMvxInteraction<YesNoDialogPayload>? _dialogInteraction;

        /// <summary>
        /// Bound from the view model's AlertInteraction. The setter swaps the event subscription
        /// from the old interaction to the new one.
        /// </summary>
        public  IMvxInteraction<OkAlertPayload>? AlertInteraction
        {
            get => _alertInteraction;
            set
            {
                // Unsubscribing the previous interaction keeps a repeated binding from opening the
                // alert twice. The new value is then subscribed with a null-forgiving access, so
                // it must be non-null.
                if (_alertInteraction != null) _alertInteraction.Requested -= OnAlertInteractionRequested;
                _alertInteraction = value;
                _alertInteraction!.Requested += OnAlertInteractionRequested;
            }
        }

        public  IMvxInteraction<YesNoDialogPayload>? DialogInteraction
        {
            get => _dialogInteraction;
            set
            {
                // Same swap as the alert setter, so exactly one subscription is held per bound
                // interaction.
                if (_dialogInteraction != null) _dialogInteraction.Requested -= OnDialogInteractionRequested;
                _dialogInteraction = value;
                _dialogInteraction!.Requested += OnDialogInteractionRequested;
            }
        }
        #region --[ Overrides]--

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            CanPopBackStack = true;
            HasOptionsMenu = true;

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        protected override void Setup()
        {
            // Both interactions are bound in one set, and applying it runs the two setters above,
            // which attach the handlers.
            var set = this.CreateBindingSet<FiltersView, FiltersViewModel>();
            set.Bind(this).For(view => view.AlertInteraction).To(viewModel => viewModel.AlertInteraction).OneWay();
            set.Bind(this).For(view => view.DialogInteraction).To(viewModel => viewModel.DialogInteraction).OneWay();
            set.Apply();
        }

        public override void OnStart()
        {
            base.OnStart();

            Adapter = new FiltersRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Set on resume rather than start, so the title is restored whenever the fragment
            // comes back to the foreground.
            ActionBar.Title = ViewModel.ScreenTitle;
        }
        #endregion

        #region --[ Private Methods ]--

        private void OnAlertInteractionRequested(object sender, MvxValueEventArgs<OkAlertPayload>? eventArgs)
        {
            // The alert has a single OK button. Its callback takes no argument and runs only when
            // that button is pressed.
            OkAlertPayload payload = eventArgs!.Value;

            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);

            builder.SetPositiveButton(payload.OkBtnTitle, (a, args) =>
            {
                payload.Callback?.Invoke();
            });

            builder.Show();
        }

        private void OnDialogInteractionRequested(object sender, MvxValueEventArgs<YesNoDialogPayload> args)
        {
            YesNoDialogPayload payload = args.Value;

            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);

            // Yes passes true and No passes false to the callback. Any other dismissal invokes
            // neither.
            builder.SetPositiveButton(payload.YesBtnTitle, (a, args) =>
            {
                payload.Callback?.Invoke(true);
            });

            builder.SetNegativeButton(payload.NoBtnTitle, (a, args) =>
            {
                payload.Callback?.Invoke(false);
            });

            builder.Show();
        }
        #endregion

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Both handlers are removed so neither interaction can open a dialog on a destroyed
            // view.
            if (_alertInteraction != null) _alertInteraction.Requested -= OnAlertInteractionRequested;
            if (_dialogInteraction != null) _dialogInteraction.Requested -= OnDialogInteractionRequested;
        }
    }
}
