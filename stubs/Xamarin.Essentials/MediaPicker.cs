// Stand-in for Xamarin.Essentials' MediaPicker and Geolocation: the picture and position come from settings.
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        /// <summary>
        /// The options are ignored and no camera or picker interface opens. Unlike
        /// Xamarin.Essentials, the result depends only on the environment variable.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Picture());

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Picture());

        /// <summary>The file SAFETYSCAN_CAMERA_FILE names; unset means the user cancelled.</summary>
        private static FileResult Picture()
        {
            var path = Environment.GetEnvironmentVariable("SAFETYSCAN_CAMERA_FILE");
            return string.IsNullOrEmpty(path) ? null : new FileResult(path);
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class Geolocation
    {
        /// <summary>
        /// No device query or permission request takes place, unlike Xamarin.Essentials.
        /// </summary>
        public static Task<Location> GetLocationAsync() => Task.FromResult(Position());

        /// <summary>SAFETYSCAN_LOCATION as "lat,lon"; 0,0 when unset.</summary>
        private static Location Position()
        {
            var parts = (Environment.GetEnvironmentVariable("SAFETYSCAN_LOCATION") ?? "0,0").Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
