/*
 * Shows the answers list as a back-stackable fragment in the root content area, filling its
 * RecyclerView from an AnswersRecyclerViewAdapter. The fragment binds the view model's yes/no
 * interaction one-way in Setup. Each request then opens an Android alert whose buttons report the
 * user's choice through the payload callback, and the handler is detached when the view is
 * destroyed.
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
    public class AnswersView : TableFragment<AnswersViewModel>
    {
        private IMvxInteraction<YesNoDialogPayload> _dialogInteraction;

        public IMvxInteraction<YesNoDialogPayload> DialogInteraction
        {
            get => _dialogInteraction;
            // Detaching the previous interaction first keeps a rebinding from leaving two
            // subscriptions, which would open two dialogs per request. The new value is subscribed
            // without a null check, so the binding must supply a non-null interaction.
            set
            {
                if (_dialogInteraction != null) _dialogInteraction.Requested -= OnDialogInteractionRequested;
                _dialogInteraction = value;
                _dialogInteraction.Requested += OnDialogInteractionRequested;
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
            base.Setup();

            var set = this.CreateBindingSet<AnswersView, AnswersViewModel>();
            // One-way binding feeds the view model's interaction into the DialogInteraction
            // setter, which is where the event subscription happens.
            set.Bind(this).For(view => view.DialogInteraction).To(viewModel => viewModel.DialogInteraction).OneWay();
            set.Apply();
        }

        public override void OnStart()
        {
            base.OnStart();
            ActionBar.Title = ViewModel.ScreenTitle;
            // A new adapter over the current view model is built on every start, so returning to
            // the fragment rebuilds the list from the current sections.
            Adapter = new AnswersRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);
        }
        #endregion

        #region --[ Private Methods ]--

        private void OnDialogInteractionRequested(object sender, MvxValueEventArgs<YesNoDialogPayload> args)
        {
            YesNoDialogPayload payload = args.Value;

            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);

            // Yes reports true and No reports false. Dismissing the dialog another way calls
            // neither button listener, so the callback is not invoked.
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

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Removing the handler stops the view model's interaction from opening dialogs for a
            // destroyed view. The null check covers a view that was never bound.
            if (_dialogInteraction != null) _dialogInteraction.Requested -= OnDialogInteractionRequested;
        }

        #endregion

    }
}
