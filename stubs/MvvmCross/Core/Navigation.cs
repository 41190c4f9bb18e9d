// Stand-in for MvvmCross navigation, presenters and presentation hints.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Hints
{
    public class MvxPresentationHint
    {
    }
}

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>
    /// Runs the handler registered for a hint's type.
    /// </summary>
    public abstract class MvxViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers = new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint
            => _hintHandlers[typeof(THint)] = hint => action((THint)hint);

        protected Task<bool> HandlePresentationChange(MvxPresentationHint hint)
            => _hintHandlers.TryGetValue(hint.GetType(), out var handler) ? handler(hint) : Task.FromResult(false);
    }
}

namespace MvvmCross.Navigation.EventArguments
{
    /// <summary>
    /// The app's handlers only need to know that a navigation happened, so nothing more is carried.
    /// </summary>
    public interface IMvxNavigateEventArgs
    {
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        event EventHandler<IMvxNavigateEventArgs> DidNavigate;
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate(Type viewModelType);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>
    /// Builds the view model through the IoC container, prepares it with its parameter if it takes
    /// one, runs Initialize, then asks the presenter to show it.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        /// <summary>
        /// Only DidNavigate exists here, raised after the presenter's Show, while MvvmCross's
        /// service also raises WillNavigate, and close and presentation-change events around Close
        /// and ChangePresentation.
        /// </summary>
        public event EventHandler<IMvxNavigateEventArgs> DidNavigate;

        private IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel));

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            viewModel.Prepare(param);
            return Show(viewModel);
        }

        public Task<bool> Navigate(Type viewModelType)
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            return Show(viewModel);
        }

        private async Task<bool> Show(IMvxViewModel viewModel)
        {
            await viewModel.Initialize();
            var shown = await Presenter.Show(new MvxViewModelRequest(viewModel.GetType()) { ViewModelInstance = viewModel });
            DidNavigate?.Invoke(this, new MvxNavigateEventArgs());
            return shown;
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Presenter.ChangePresentation(hint);

        public Task<bool> Close(IMvxViewModel viewModel) => Presenter.Close(viewModel);
    }
}
