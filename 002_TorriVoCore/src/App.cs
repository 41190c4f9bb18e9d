/*
 * Registers the core services in the IoC container at startup and makes RootViewModel the first
 * screen shown.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;
using TorriVo.Core.Resources;
using TorriVo.Core.ViewModels;

namespace TorriVo.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            Mvx.IoCProvider.RegisterSingleton(new MvxResxTextProvider(Strings.ResourceManager));
            Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            // Lazy singletons are built on first resolve, so their constructors run only when
            // something first asks for them; State and Theme are registered under their own class
            // types.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDatabaseService, DatabaseService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IInAppBillingService, InAppBillingService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<State, State>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Theme, Theme>();

            RegisterAppStart<RootViewModel>();
        }
    }
}
