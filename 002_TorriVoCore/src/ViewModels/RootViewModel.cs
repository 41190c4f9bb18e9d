using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// The screen holding the bottom tabs. The Pro tab leaves the bar once the app is Pro; the view
    /// removes it on the first navigation after that, so the tab order here follows the same
    /// moment.
    /// </summary>
    public class RootViewModel : MvxViewModel
    {
        /// <summary>
        /// How many launches show the onboarding screen.
        /// </summary>
        const int kOnboardingLaunches = 1;

        static readonly Type[] _allTabs =
        {
            typeof(PracticeViewModel), typeof(RhymesViewModel), typeof(ProViewModel), typeof(VerbsViewModel), typeof(SettingsViewModel)
        };

        public RootViewModel(State state, Theme theme, IMvxNavigationService navigationService)
        {
            State = state;
            Theme = theme;
            NavigationService = navigationService;
            // Subscribed before the view subscribes, so the view's check on each navigation
            // already reads the new value.
            NavigationService.DidNavigate += (sender, e) => ProTabWasRemoved = State.IsProVersion;
        }

        public State State { get; }

        public Theme Theme { get; }

        public IMvxNavigationService NavigationService { get; }

        public bool ProTabWasRemoved { get; private set; }

        /// <summary>
        /// The tab view model types in the bottom bar's order.
        /// </summary>
        public List<Type> Tabs => _allTabs.Where(tab => !ProTabWasRemoved || tab != typeof(ProViewModel)).ToList();

        /// <summary>
        /// -1 for a view model that has no tab.
        /// </summary>
        public int TabIndexForViewModel(Type viewModelType) => Tabs.IndexOf(viewModelType);

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Counted when shown, so leaving the app before Continue does not show it again.
            if (State.OnboardingLaunchCounter < kOnboardingLaunches)
            {
                State.OnboardingLaunchCounter++;
                NavigationService.Navigate<OnboardingViewModel>();
            }
        }
    }
}
