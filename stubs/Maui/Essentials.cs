// Stand-in for Microsoft.Maui.Essentials: preferences kept in a file in the app's data folder (the
// user profile folder, as on Android), and the device facts of a virtual Android phone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public static class Preferences
    {
        // Read from HOME on every call, so each fresh HOME is a fresh install.
        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Preferences.json");

        private static Dictionary<string, string> Load()
            => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        private static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static bool ContainsKey(string key) => Load().ContainsKey(key);

        public static void Remove(string key)
        {
            var values = Load();
            values.Remove(key);
            Save(values);
        }

        public static T Get<T>(string key, T defaultValue)
        {
            if (!Load().TryGetValue(key, out var text) || text == null)
                return defaultValue;
            if (typeof(T) == typeof(DateTime))
                return (T)(object)DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        public static void Set<T>(string key, T value)
        {
            var values = Load();
            values[key] = value is DateTime date
                ? date.ToBinary().ToString(CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            Save(values);
        }
    }
}

namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
    }

    public readonly record struct DeviceIdiom(string Name)
    {
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
    }

    public enum DeviceType
    {
        Physical = 1,
        Virtual = 2
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Virtual;
        // A test may set them, to be a device that reports neither.
        public static string Manufacturer { get; set; } = "Google";
        public static string Model { get; set; } = "sdk_gphone64_x86_64";
    }

    public readonly record struct DisplayInfo(double Width, double Height, double Density);

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.625);
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        // Nothing here reads the current activity back, so there is nothing to keep.
        public static void Init(object activity, object bundle)
        {
        }

        // No permission requests are ever pending on this device.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
