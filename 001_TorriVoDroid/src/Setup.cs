using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Presenters;
using TorriVo.Core;

namespace TorriVo.Droid
{
    /// <summary>
    /// Gives the app the tab-aware presenter over this assembly's views and the Android speech
    /// service, which the core cannot provide itself.
    /// </summary>
    public class Setup : MvxAndroidSetup<App>
    {
        protected override IMvxViewPresenter CreateViewPresenter()
        {
            return new TabDroidViewPresenter(AndroidViewAssemblies);
        }

        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            // Registered uninitialised; RootView starts it shortly after the first resume.
            Mvx.IoCProvider.RegisterSingleton<IPronunciationService>(new PronunciationServiceDroid());
        }
    }
}
