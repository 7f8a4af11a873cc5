using System;
using SafetyScan.Models.Enums;

namespace SafetyScan.Utilities
{
    /// <summary>
    /// The maker's app numbers that IVariables.SelectedApp is compared with. This app is number 0
    /// (see Variables.SelectedApp).
    /// </summary>
    public static class ApplicationSettings
    {
        public enum ApplicationEnum
        {
            WatchEHS = 2
        }
    }

    public static class ApplicationTitle
    {
        public const int Safety = 2;
    }

    public static class LanguageExtensions
    {
        /// <summary>
        /// The number of a language name of AppsLanguages, e.g. "en" gives 1.
        /// </summary>
        public static int GetLangInt(this string language)
        {
            return (int)Enum.Parse(typeof(AppsLanguages), language);
        }
    }
}
