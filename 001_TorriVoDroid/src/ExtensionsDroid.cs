/*
 * Converts colours and sizes for Android, sorts the screen into an aspect class, adjusts
 * ConstraintLayout parameters and shows one- or two-button AppCompat dialogs. The layout helpers
 * each read the view's ConstraintLayout.LayoutParams, change one field and assign the parameters
 * back so the change takes effect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.Plugin.Color.Platforms.Android;
using Color = System.Drawing.Color;
using static Android.Content.Res.Resources;
using static Microsoft.Maui.Devices.DeviceDisplay;
using static TorriVo.Droid.ExtensionsDroid;

namespace TorriVo.Droid
{
    public static class ExtensionsDroid
    {
        public static ColorStateList ToColorStateList(this Color color) => ColorStateList.ValueOf(color.ToNativeColor());

        /// <summary>
        /// The ratio is the longer side over the shorter, so orientation does not matter. Example:
        /// 1080×1920 gives 1.78, Short; 1080×2160 gives 2.0, Medium; 1080×2400 gives 2.22, Long.
        /// </summary>
        public static AspectType Aspect(this Microsoft.Maui.Devices.DisplayInfo displayInfo)
        {
            var width = Math.Min(displayInfo.Height, displayInfo.Width);
            var aspect = Math.Max(displayInfo.Height, displayInfo.Width) / width;
            if (aspect < 1.9)
            {
                return AspectType.Short;
            }
            else if (aspect < 2.1)
            {
                return AspectType.Medium;
            }
            else
            {
                return AspectType.Long;
            }
        }

        /// <summary>
        /// Multiplies by the system display density and truncates toward zero. With density 2.75,
        /// 10 dp gives 27.5 and returns 27 px.
        /// </summary>
        public static int DpToPx(this float dp) => (int)(dp * Resources.System.DisplayMetrics.Density);

        /// <summary>
        /// The inverse of DpToPx, also truncating: 27 px at density 2.75 gives 9.8 and returns 9
        /// dp, so a round trip can lose a unit.
        /// </summary>
        public static int PxToDp(this float px) => (int)(px / Resources.System.DisplayMetrics.Density);

        public static void SetVerticalBias(this View view, float bias)
        {
            // The view must sit in a ConstraintLayout, or the cast yields null and the next
            // assignment throws. A Guideline is placed by GuidePercent, so the bias goes there
            // instead of VerticalBias.
            var lp = view.LayoutParameters as ConstraintLayout.LayoutParams;
            if (view is Guideline)
            {
                lp.GuidePercent = bias;
            }
            else
            {
                lp.VerticalBias = bias;
            }
            // Assigning the parameters back is what makes the view pick up the changed value and
            // lay out again.
            view.LayoutParameters = lp;
        }

        public static void SetHeightPercent(this View view, float percent)
        {
            var lp = view.LayoutParameters as ConstraintLayout.LayoutParams;
            lp.MatchConstraintPercentHeight = percent;
            view.LayoutParameters = lp;
        }

        public static void SetMargins(this View view, int left, int top, int right, int bottom)
        {
            var lp = view.LayoutParameters as ConstraintLayout.LayoutParams;
            lp.SetMargins(left, top, right, bottom);
            view.LayoutParameters = lp;
        }

        /// <summary>
        /// Shows an alert with one button; the payload's callback, if any, runs when it is pressed.
        /// </summary>
        public static void ShowOkAlert(this Android.Content.Context context, TorriVo.Core.ViewModels.OkAlertPayload payload)
        {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);
            builder.SetPositiveButton(payload.OkBtnTitle, (s, args) => payload.Callback?.Invoke());
            builder.Show();
        }

        /// <summary>
        /// Shows a yes/no dialog; the payload's callback gets true for yes and false for no.
        /// </summary>
        public static void ShowYesNoDialog(this Android.Content.Context context, TorriVo.Core.ViewModels.YesNoDialogPayload payload)
        {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);
            builder.SetPositiveButton(payload.YesBtnTitle, (s, args) => payload.Callback?.Invoke(true));
            builder.SetNegativeButton(payload.NoBtnTitle, (s, args) => payload.Callback?.Invoke(false));
            builder.Show();
        }

        /// <summary>
        /// Each pair supplies one state set and its colour at the same index. Android picks the
        /// first set that matches, so list order decides priority.
        /// </summary>
        public static ColorStateList ConvertToColorStateList(this List<(int[], Color)> pairs)
        {
            var states = pairs.Select(item => item.Item1).ToArray();
            var colors = pairs.Select(item => (int)item.Item2.ToNativeColor()).ToArray();
            return new ColorStateList(states, colors);
        }
    }
}
