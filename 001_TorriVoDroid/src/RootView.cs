/*
 * Launches the app as a portrait activity that hosts tab screens in root_content beneath a bottom
 * navigation bar. OnCreate prepares the bar and applies the theme colours, then subscribes to
 * theme, navigation, tab-selection and back-stack events before selecting the practice tab.
 * Selecting a tab navigates by the item's menu position into ViewModel.Tabs, so menu order and
 * Tabs must stay aligned. As the theme delegate, the activity reports the system light or dark
 * mode and raises SystemStyleChanged on configuration changes. Each resume checks the daily goal,
 * may request a store review, and starts the pronunciation service.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Google.Android.Material.BottomNavigation;
using MvvmCross;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.ViewModels;
using Plugin.StoreReview;

namespace TorriVo.Droid
{
    [MvxActivityPresentation]
    [Activity(Label = "TorriVo", Icon = "@mipmap/ic_launcher", RoundIcon="@mipmap/ic_launcher_round", MainLauncher = true, ConfigurationChanges = ConfigChanges.UiMode,ScreenOrientation =ScreenOrientation.UserPortrait, NoHistory =true, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class RootView : MvxActivity<RootViewModel>, IThemeDelegate
    {
        private BottomNavigationView   _bottomNavigation;

        #region --[ IThemeDelegate ]--

        /// <summary>
        /// The night bit of UiMode decides the style: a set NightYes flag gives Dark, anything else
        /// Light.
        /// </summary>
        public ThemeStyle SystemStyle => Resources.Configuration.UiMode.HasFlag(UiMode.NightYes) ? ThemeStyle.Dark : ThemeStyle.Light;

        public event Action<ThemeStyle> SystemStyleChanged;

        #endregion

        #region --[ Overrides ]--

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Microsoft.Maui.ApplicationModel.Platform.Init(this, bundle);

            // Registered as delegate before any theme colours are read below, so the theme can
            // query SystemStyle.
            ViewModel.Theme.SetDelegate(this);

            SetContentView(Resource.Layout.RootView_);

            _bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);

            if (Microsoft.Maui.Devices.DeviceInfo.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Tablet)
            {
                // Tablets get a smaller bar: icon size and height are halved and padding scaled to
                // three quarters, truncating. For example, a height of 56 becomes 28 and padding
                // 16 becomes 12. Reassigning LayoutParameters makes the new height take effect.
                _bottomNavigation.ItemIconSize = (int)(_bottomNavigation.ItemIconSize * 0.5f);
                _bottomNavigation.SetPadding((int)(_bottomNavigation.PaddingLeft * 0.75f), (int)(_bottomNavigation.PaddingTop * 0.75f), (int)(_bottomNavigation.PaddingRight * 0.75f), (int)(_bottomNavigation.PaddingBottom * 0.75f));
                var param = _bottomNavigation.LayoutParameters;
                param.Height = (int)(param.Height * 0.5f);
                _bottomNavigation.LayoutParameters = param;
            }

            var menu = _bottomNavigation.Menu;

            // Tab titles come from the localized text table, keyed by each screen's view model
            // name.
            menu.FindItem(Resource.Id.practice).SetTitle(Tools.GetText("PracticeViewModel", "tab.name"));
            menu.FindItem(Resource.Id.rhymes).SetTitle(Tools.GetText("RhymesViewModel", "tab.name"));
            menu.FindItem(Resource.Id.pro).SetTitle(Tools.GetText("ProViewModel", "tab.name"));
            menu.FindItem(Resource.Id.verbs).SetTitle(Tools.GetText("VerbsViewModel", "tab.name"));
            menu.FindItem(Resource.Id.settings).SetTitle(Tools.GetText("SettingsViewModel", "tab.name"));

            UpdateStyle();

            // Shadow radius is 3.5% of the display width in pixels, rounded; a 1080-pixel width
            // gives 37.8, so 38.
            SquircleShape.ShadowRadius = (int) Math.Round(Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width * 0.035);

            ViewModel.Theme.StyleChanged += OnThemeStyleChanged;

            ViewModel.NavigationService.DidNavigate += OnDidNavigate;
            // Subscribed just before ShowViewModel, because selecting the first tab raises
            // ItemSelected, and that handler is what navigates to the practice screen.
            _bottomNavigation.ItemSelected += OnBottomNavigationItemSelected;
            ShowViewModel(typeof(PracticeViewModel));

            SupportFragmentManager.BackStackChangeStarted += OnBackStackChangeStarted;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every return to the foreground, not only at launch.
            ViewModel.State.CheckDailyGoal();

            if (ViewModel.State.IsProVersion)
            {

                // The counter stops growing once past kReviewLaunchMax, so the review request below
                // fires on exactly one launch, the one that brings it to kReviewLaunchMax.
                if(ViewModel.State.ReviewLaunchCounter <= State.kReviewLaunchMax)
                {
                    ViewModel.State.ReviewLaunchCounter++;
                }
                
                if (ViewModel.State.ReviewLaunchCounter == State.kReviewLaunchMax)
                {
                    // Waits four seconds, then requests the review with the continuation scheduled
                    // on the UI synchronization context.
                    Task.Delay(4000).ContinueWith(async (Task task) =>
                    {
                        await CrossStoreReview.Current.RequestReview(false);
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }

            // The pronunciation service is optional, so it is used only when registered and not
            // yet initialized.
            if (Mvx.IoCProvider.CanResolve<IPronunciationService>())
            {
                IPronunciationService? pronunciationService = Mvx.IoCProvider.Resolve<IPronunciationService>();

                if (pronunciationService != null && pronunciationService.DidInitialize == false)
                {
                    // Starts initialization after one second on the default scheduler, off the UI
                    // thread, unlike the review request above.
                    Task.Delay(1000).ContinueWith(async (Task task) =>
                    {
                        await pronunciationService.InitializeAsync();
                    });
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Forwards the result to the MAUI application model first, so its pending permission
            // requests complete, then to the base activity.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Because the activity declares UiMode changes, a dark-mode switch arrives here
            // instead of recreating the activity. Raising SystemStyleChanged lets the theme follow
            // the new mode.
            SystemStyleChanged?.Invoke(SystemStyle);
        }

        #endregion

        #region --[ Private Methods ]--
        private void OnBackStackChangeStarted(object sender, AndroidX.Fragment.App.FragmentManager.BackStackChangeStartedEventArgs e)
        {
            if (e.Pop)
            {
                // Popping back to the practice, rhymes or pro screen hides the action bar, which
                // those screens show without.
                if(e.Fragment is PracticeView || e.Fragment is RhymesView || e.Fragment is ProView)
                {
                    SupportActionBar.Hide();
                }
            }
        }

        public void ShowViewModel(Type viewModelType)
        {
            // The loop selects the menu item at the tab's position. An index matching no position
            // selects nothing, and setting SelectedItemId triggers OnBottomNavigationItemSelected.
            int indexOfTab = ViewModel.TabIndexForViewModel(viewModelType);

            var menu = _bottomNavigation.Menu;

            for(int index = 0; index < menu.Size(); index++)
            {
                var menuItem = menu.GetItem(index);
                if(index == indexOfTab)
                {
                    _bottomNavigation.SelectedItemId = menuItem.ItemId;
                }
            }
        }

        private void CheckProTab()
        {
            // Checked after every navigation; the pro item is removed only once, while it is still
            // present. Later items then move up one position, so ViewModel.Tabs must drop the pro
            // entry too to keep OnBottomNavigationItemSelected aligned.
            if(ViewModel.ProTabWasRemoved && _bottomNavigation.Menu.FindItem(Resource.Id.pro) != null)
            {
                _bottomNavigation.Menu.RemoveItem(Resource.Id.pro);
            }
        }

        private void UpdateStyle()
        {
            FindViewById(Resource.Id.root_content)?.SetBackgroundColor(ViewModel.Theme.FooterHeaderBackground.ToNativeColor());

            if (_bottomNavigation != null)
            {
                // A negated attribute means "not checked", so checked items use Active and the
                // rest use Inactive for both icon and text.
                var states = new List<(int[], System.Drawing.Color)>();
                states.Add((new int[] { Android.Resource.Attribute.StateChecked}, ViewModel.Theme.Active));
                states.Add((new int[] { -Android.Resource.Attribute.StateChecked }, ViewModel.Theme.Inactive));

                var colorStates = states.ConvertToColorStateList();

                _bottomNavigation.ItemIconTintList = colorStates;
                _bottomNavigation.ItemTextColor = colorStates;
                _bottomNavigation.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(ViewModel.Theme.Background.ToNativeColor());

                if (_bottomNavigation.MenuView is ViewGroup menuView)
                {
                    UpdateFonts(menuView);
                }
            }
        }

        /// <summary>
        /// Walks the menu view depth-first, making every nested TextView bold, whatever its depth.
        /// </summary>
        private void UpdateFonts(ViewGroup viewGroup)
        {
            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);

                if (child is ViewGroup vg)
                {
                    UpdateFonts(vg);
                }
                else if (child is Android.Widget.TextView tv)
                {
                    tv.SetTypeface(FontCache.Bold, TypefaceStyle.Normal);
                }
            }
        }

        private void OnDidNavigate(object sender, IMvxNavigateEventArgs e)
        {
            CheckProTab();
        }

        /// <summary>
        /// Selecting a tab shows its screen: the menu holds the tabs in the view model's order.
        /// </summary>
        private void OnBottomNavigationItemSelected(object sender, BottomNavigationView.ItemSelectedEventArgs e)
        {
            var menu = _bottomNavigation.Menu;

            for(int index = 0; index < menu.Size(); index++)
            {
                if(menu.GetItem(index).ItemId == e.Item.ItemId)
                {
                    // Worked example: tapping the third menu item (position 2) navigates to
                    // ViewModel.Tabs[2].
                    ViewModel.NavigationService.Navigate(ViewModel.Tabs[index]);
                }
            }
        }

        /// <summary>
        /// Reapplies colours and fonts whenever the theme reports a new style.
        /// </summary>
        private void OnThemeStyleChanged(Core.ThemeStyle style)
        {
            UpdateStyle();
        }

        #endregion
    }
}
