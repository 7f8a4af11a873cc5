/*
 * Every lookup goes to AppResources.ResourceManager with AppResources.Culture, through one shared
 * instance. SetCulture must set that culture before it raises PropertyChanged with a null name,
 * which marks every property, the indexer included, as changed.
 */
using SafetyScan.LocalizationResources;
using System.ComponentModel;
using System.Globalization;

namespace SafetyScan.Helpers
{
    /// <summary>
    /// Texts of AppResources in the current culture; a culture change refreshes every bound text.
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        private LocalizationResourceManager() { }

        public string this[string key] => GetValue(key);

        /// <summary>
        /// A key absent from the resources gives null; a null key throws.
        /// </summary>
        public string GetValue(string key) => AppResources.ResourceManager.GetString(key, AppResources.Culture);

        public void SetCulture(CultureInfo culture)
        {
            AppResources.Culture = culture;
            CultureInfo.CurrentUICulture = culture;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
