using Android.App;
using TorriVo.Core;
using MvvmCross.Platforms.Android.Views;

namespace TorriVo.Droid
{
    /// <summary>
    /// The Android application: MvvmCross runs Setup over the core's App when the process
    /// starts, before the launcher activity is created.
    /// </summary>
    [Application]
    public class MainApplication : MvxAndroidApplication<Setup, App>
    {
    }
}
