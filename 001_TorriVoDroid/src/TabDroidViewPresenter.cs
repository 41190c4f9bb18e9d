/*
 * Android view presenter that also answers ActivateTabHint by asking the current RootView activity
 * to show the hint's view model type.
 */
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using AndroidX.Fragment.App;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace TorriVo.Droid
{
    public class TabDroidViewPresenter : MvxAndroidViewPresenter
    {
        public TabDroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        : base(androidViewAssemblies)
        {
            AddPresentationHintHandler<ActivateTabHint>(HandleTabHint);
        }

        /// <summary>
        /// Reports the hint handled at once; the actual switch happens inside
        /// RootView.ShowViewModel.
        /// </summary>
        private Task<bool> HandleTabHint(ActivateTabHint hint)
        {
            (CurrentActivity as RootView).ShowViewModel(hint.ViewModelType);
            return Task.FromResult(true);
        }

        protected override void OnBeforeFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            base.OnBeforeFragmentChanging(ft, fragment, attribute, request);
        }
    }
}
