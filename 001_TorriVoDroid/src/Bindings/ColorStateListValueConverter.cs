using System;
using System.Drawing;
using System.Globalization;
using Android.Content.Res;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid.Bindings
{
    /// <summary>
    /// Converts a System.Drawing.Color to an Android ColorStateList (so it can be used as a BackgroundTintList or similar property).
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class ColorStateListValueConverter : MvxValueConverter<Color, ColorStateList>
    {
        /// <summary>
        /// The color is the same in every state, so pressed or disabled states do not change the
        /// tint.
        /// </summary>
        protected override ColorStateList Convert(Color value, Type targetType, object parameter, CultureInfo culture)
        {
            return ColorStateList.ValueOf(value.ToNativeColor());
        }
    }
}
