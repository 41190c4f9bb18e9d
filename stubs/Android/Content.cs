// Stand-in for Android.Content (contexts, resources, configuration), Android.OS, Android.Util,
// Android.Text.Format and the platform's own resource ids (android.R), with the platform's values.
// The device is a virtual phone: 1080 x 2340 px at density 2.625, as the Maui stand-in reports.
using System;
using System.Globalization;
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.InputMethods;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateChecked = 16842912;
            public const int StateEnabled = 16842910;
        }

        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        private static readonly AssetManager _assets = new AssetManager();

        /// <summary>
        /// One set of resources and one configuration for the whole device.
        /// </summary>
        public Resources Resources => Resources.System;

        public AssetManager Assets => _assets;

        public virtual Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? InputMethodManager.Instance : null;

        /// <summary>
        /// A bitmap resource gives a bitmap drawable, any other a shape; no image files are read,
        /// so a bitmap drawable has no bitmap.
        /// </summary>
        public Drawable GetDrawable(int id)
            => AppResources.Xml("drawable", id).Root.Name.LocalName == "bitmap" ? new BitmapDrawable(Resources, null) : new ShapeDrawable();

        /// <summary>
        /// Creates the activity and runs it up to resumed; it becomes the device's current activity.
        /// </summary>
        public void StartActivity(Type type) => DeviceScreen.Launch((Activity)Activator.CreateInstance(type));
    }

    /// <summary>
    /// Each button has its own handler in the app, so the event does not say which was pressed.
    /// </summary>
    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Content.PM
{
    public enum ConfigChanges
    {
        UiMode = 512
    }

    public enum ScreenOrientation
    {
        UserPortrait = 12
    }

    /// <summary>
    /// Only named as the type of the permission results, which this device never delivers.
    /// </summary>
    public enum Permission
    {
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode
    {
        TypeNormal = 1,
        NightNo = 16,
        NightYes = 32
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// The device switches dark mode by changing this and calling the activity's
        /// OnConfigurationChanged.
        /// </summary>
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
    }

    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>
        /// Reads the app's dimen value and converts dp and sp to pixels.
        /// </summary>
        public float GetDimension(int id)
        {
            var text = AppResources.DimenValue(GetResourceEntryName(id)).Trim();
            var unit = text.TrimStart("-.0123456789".ToCharArray());
            var value = float.Parse(text.Substring(0, text.Length - unit.Length), CultureInfo.InvariantCulture);
            return unit == "px" ? value : value * DisplayMetrics.Density;
        }

        public string GetResourceEntryName(int id) => AppResources.EntryName(id);
    }

    public class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// The app's Assets folder is copied beside the program.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(global::System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    /// <summary>
    /// Nothing on this device draws by state, so the states and colours are not kept.
    /// </summary>
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
        }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new int[] { color });
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IParcelable : IDisposable
    {
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        P = 28,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density => 2.625f;
        public int WidthPixels => 1080;
        public int HeightPixels => 2340;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Sp = 2
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        /// <summary>
        /// The system clock setting follows the device's locale: 24 hours unless its short time
        /// pattern uses a 12-hour clock.
        /// </summary>
        public static bool Is24HourFormat(Android.Content.Context context)
            => !CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains('h');
    }
}
