// Stand-in for MvvmCross's setup: fills the IoC container, builds the app and its presenter.
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        protected abstract MvxApplication CreateApp();

        protected abstract IMvxViewPresenter CreateViewPresenter();

        protected virtual void InitializeLastChance() { }

        /// <summary>
        /// A fresh container each time, as each launch of the app has.
        /// </summary>
        public virtual void Initialize()
        {
            Mvx.Reset();
            Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(CreateViewPresenter());
            CreateApp().Initialize();
            InitializeLastChance();
        }
    }
}
