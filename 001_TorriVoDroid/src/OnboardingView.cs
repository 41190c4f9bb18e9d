/*
 * Builds the onboarding screen: a coloured band above a title, a description and a close button,
 * all bound to the OnboardingViewModel's text, command and theme colours. Layout proportions
 * depend on the screen's aspect class, and text shrinks on tablets. After the first global layout,
 * once the band's measured height is known, the listener removes itself. It then replaces the
 * band's plain colour with a repeating bitmap scaled to that height.
 */
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Animation;
using Android.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Graphics.Drawables;
using static Microsoft.Maui.Devices.DeviceDisplay;
using static TorriVo.Droid.ExtensionsDroid;
using Microsoft.Maui.Devices;
using MvvmCross.Platforms.Android.Views.Fragments;
using Android.Content;
using Android.Graphics;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(typeof(RootViewModel), AddToBackStack = true, FragmentContentId = Resource.Id.root_content)]
    public class OnboardingView : MvxFragment<OnboardingViewModel>, ViewTreeObserver.IOnGlobalLayoutListener
    {
        View _view;

        View _coloredBackground;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _view = this.BindingInflate(Resource.Layout.fragment_onboarding, null);

            _coloredBackground = _view.FindViewById<View>(Resource.Id.background);
            // This solid theme colour shows until OnGlobalLayout swaps in the tiled image, and it
            // stays if that swap is skipped.
            _coloredBackground.SetBackgroundColor(ViewModel.Theme.Active.ToNativeColor());
            // In the light theme the band and the close button are drawn at 95% opacity.
            if (ViewModel.Theme.Style == ThemeStyle.Light)
            {
                _coloredBackground.Alpha = 0.95f;
            }
            var buttonView = _view.FindViewById<ImageView>(Resource.Id.button);
            // Taller aspect classes give the band a larger share of the screen, and only Long
            // shrinks the button image.
            if (MainDisplayInfo.Aspect() == AspectType.Short)
            {
                _coloredBackground.SetHeightPercent(0.25f);
                buttonView.SetHeightPercent(1);
            }
            else if (MainDisplayInfo.Aspect() == AspectType.Medium)
            {
                _coloredBackground.SetHeightPercent(0.32f);
                buttonView.SetHeightPercent(1);
            }
            else
            {
                _coloredBackground.SetHeightPercent(0.38f);
                buttonView.SetHeightPercent(0.9f);
            }

            var titleLabel = _view.FindViewById<TextView>(Resource.Id.titleLabel);
            titleLabel.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);
            var descriptionLabel = _view.FindViewById<TextView>(Resource.Id.description);
            descriptionLabel.SetTypeface(FontCache.Regular, TypefaceStyle.Normal);
            var closeButton = _view.FindViewById<Button>(Resource.Id.closeButton);
            closeButton.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);
            if (ViewModel.Theme.Style == ThemeStyle.Light)
            {
                closeButton.Alpha = 0.95f;
            }

            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                // TextSize is in pixels, so setting it back in Px units scales each label to three
                // quarters: 40 px becomes 30 px.
                titleLabel.SetTextSize(ComplexUnitType.Px, titleLabel.TextSize * 0.75f);
                descriptionLabel.SetTextSize(ComplexUnitType.Px, descriptionLabel.TextSize * 0.75f);
                closeButton.SetTextSize(ComplexUnitType.Px, closeButton.TextSize * 0.75f);
            }

            var bindingSet = this.CreateBindingSet<OnboardingView, OnboardingViewModel>();
            // Colour bindings go through the native colour converter and keep following theme
            // changes after Apply.
            bindingSet.Bind(titleLabel).To(vm => vm.Title);
            bindingSet.Bind(descriptionLabel).To(vm => vm.Description);
            bindingSet.Bind(closeButton).To(vm => vm.CloseCommand);
            bindingSet.Bind(closeButton).For(v => v.Text).To(vm => vm.ContinueBtnLabel);

            var converter = new MvxNativeColorValueConverter();
            bindingSet.Bind(_view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(converter);
            bindingSet.Bind(titleLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            bindingSet.Bind(descriptionLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            bindingSet.Bind(closeButton).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Active).WithConversion(converter);
            bindingSet.Bind(closeButton).For(v => v.BindTextColor()).To(vm => vm.Theme.TextOnActiveBackground).WithConversion(converter);
            bindingSet.Apply();

            // Sizes are not measured yet at this point, so the bitmap work waits for the first
            // layout pass.
            _view.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            return _view;
        }

        public void OnGlobalLayout()
        {
            // The listener is removed first so this work runs only once. If the method returns
            // early below, the work is not retried.
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            var gradient = (BitmapDrawable)Context.GetDrawable(Resource.Drawable.background_image);
            if (gradient != null && gradient.Bitmap != null)
            {
                // Height is the band's measured pixels divided by density and enlarged by 5%, and
                // width is 1.09 times that height. Example: 800 px at density 2.5 gives 320, then
                // 336 high and 366 wide.
                var scaledHeight = (int)((_coloredBackground.MeasuredHeight / MainDisplayInfo.Density) * 1.05);
                var scaledWidth = (int)(scaledHeight * 1.09f);
                // A band measured at zero, or at less than about one density unit, gives a zero
                // size, and CreateScaledBitmap rejects sizes that are not positive. In that case
                // the solid colour stays.
                if (scaledWidth == 0 || scaledHeight == 0)
                {
                    return;
                }

                var scaled = Bitmap.CreateScaledBitmap(gradient.Bitmap, scaledWidth, scaledHeight, true);
                var tiledDrawable = new BitmapDrawable(Resources, scaled);
                // Tiling in both directions fills whatever part of the band the scaled bitmap does
                // not cover.
                tiledDrawable.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);
                _coloredBackground.Background = tiledDrawable;
            }
        }
    }
}
