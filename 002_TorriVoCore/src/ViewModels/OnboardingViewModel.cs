/*
 * Gives the welcome view its theme, its three texts from the onboarding text group, and a command
 * that closes this view model through the navigation service.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// The welcome screen of the first launch; Continue closes it.
    /// </summary>
    public class OnboardingViewModel : MvxViewModel
    {
        public OnboardingViewModel(Theme theme, IMvxNavigationService navigationService)
        {
            Theme = theme;
            // The lambda captures this instance, so the command closes this screen and no other.
            CloseCommand = new MvxCommand(() => navigationService.Close(this));
        }

        public Theme Theme { get; }

        public string Title => Tools.GetText(this, "title");

        public string Description => Tools.GetText(this, "description");

        public string ContinueBtnLabel => Tools.GetText(this, "continueBtn");

        public IMvxCommand CloseCommand { get; }
    }
}
