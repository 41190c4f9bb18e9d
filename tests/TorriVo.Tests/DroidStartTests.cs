using System.Reflection;
using Android.App;
using AndroidX.AppCompat.App;
using Google.Android.Material.BottomNavigation;
using TorriVo.Droid;
using Xunit;

namespace TorriVo.Tests
{
    public class DroidStartTests
    {
        /// <summary>
        /// Starts the app as the device does (application, then the launcher activity): the root
        /// screen shows the five bottom tabs with Practice selected and, on a first launch, the
        /// onboarding screen, whose Continue leaves the practice card.
        /// </summary>
        [Fact]
        public void StartShowsRootScreenWithTabs()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("torrivo").FullName);
            var application = new MainApplication();
            application.OnCreate();
            application.StartActivity(typeof(MainApplication).Assembly.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            DeviceScreen.Frame();

            var activity = (AppCompatActivity)DeviceScreen.CurrentActivity;
            var tabs = activity.FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation).Menu;
            Assert.Equal(new[] { "Practice", "Rhymes", "Pro", "Verbs", "Settings" }, Enumerable.Range(0, tabs.Size()).Select(index => tabs.GetItem(index).Title));
            Assert.True(tabs.FindItem(Resource.Id.practice).IsChecked);
            Assert.IsType<OnboardingView>(activity.SupportFragmentManager.Fragments.Single());

            activity.FindViewById(Resource.Id.closeButton).PerformClick();
            Assert.IsType<PracticeView>(activity.SupportFragmentManager.Fragments.Single());
        }
    }
}
