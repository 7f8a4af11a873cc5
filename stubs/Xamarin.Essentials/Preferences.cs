// Stand-in for Xamarin.Essentials' Preferences and SecureStorage: values kept in one JSON file under the user's local application data.
using System.Globalization;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private const string _Section = "Preferences";

        public static bool ContainsKey(string key) => SettingsFile.Get(_Section, key) != null;

        public static void Remove(string key) => SettingsFile.Set(_Section, key, null);

        public static string Get(string key, string defaultValue) => SettingsFile.Get(_Section, key) ?? defaultValue;

        public static int Get(string key, int defaultValue) =>
            int.TryParse(SettingsFile.Get(_Section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(SettingsFile.Get(_Section, key), out var value) ? value : defaultValue;

        public static void Set(string key, string value) => SettingsFile.Set(_Section, key, value);

        public static void Set(string key, int value) => SettingsFile.Set(_Section, key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, bool value) => SettingsFile.Set(_Section, key, value.ToString());
    }

    public static class SecureStorage
    {
        private const string _Section = "SecureStorage";

        /// <summary>
        /// Values are kept as plain text in the same JSON file as Preferences, whereas
        /// Xamarin.Essentials encrypts them with the platform's key store.
        /// </summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(SettingsFile.Get(_Section, key));

        public static Task SetAsync(string key, string value)
        {
            SettingsFile.Set(_Section, key, value ?? throw new ArgumentNullException(nameof(value)));
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => SettingsFile.Set(_Section, key, null);
    }

    /// <summary>
    /// The file is read and written on every access, its path computed each time, so a second
    /// start (or a test pointing XDG_DATA_HOME elsewhere) sees what was stored.
    /// </summary>
    internal static class SettingsFile
    {
        private static readonly object _Lock = new object();

        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SafetyScan", "settings.json");

        internal static string Get(string section, string key)
        {
            lock (_Lock)
                return Load().TryGetValue(section, out var values) && values.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>A null value removes the key; returns whether the key was there.</summary>
        internal static bool Set(string section, string key, string value)
        {
            lock (_Lock)
            {
                var all = Load();
                if (!all.TryGetValue(section, out var values))
                    all[section] = values = new Dictionary<string, string>();
                var found = values.Remove(key);
                if (value != null)
                    values[key] = value;
                Save(all);
                return found;
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Load() =>
            File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(FilePath))
                : new Dictionary<string, Dictionary<string, string>>();

        private static void Save(Dictionary<string, Dictionary<string, string>> all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }
    }
}
