// Stand-in for Xamarin.Essentials' device, display, version and app information: an Android phone.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// The platform here is always Android, and the idiom below is always Phone, where
        /// Xamarin.Essentials reports the running device.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public readonly record struct DevicePlatform
    {
        private readonly string _Name;

        private DevicePlatform(string name) => _Name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public override string ToString() => _Name ?? string.Empty;
    }

    public readonly record struct DeviceIdiom
    {
        private readonly string _Name;

        private DeviceIdiom(string name) => _Name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public override string ToString() => _Name ?? string.Empty;
    }

    public static class DeviceDisplay
    {
        /// <summary>A 1080x1920 pixel phone screen at density 2.625 (411x731 device units).</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 2.625);
    }

    public readonly struct DisplayInfo
    {
        internal DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Track records nothing here, unlike Xamarin.Essentials, which stores the app's version
        /// and build history.
        /// </summary>
        public static void Track()
        {
        }

        public static string CurrentVersion => "1.0";
    }

    public static class AppInfo
    {
        public static string PackageName => "com.safetyscan";
    }
}
