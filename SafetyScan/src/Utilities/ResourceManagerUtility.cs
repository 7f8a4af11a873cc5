/*
 * Maps text to localized strings in AppResources. It builds the resource key by removing every run
 * of characters outside 0-9, a-z and A-Z, and returns the input when the lookup gives null or
 * empty.
 */
using SafetyScan.LocalizationResources;
using System;
using System.Text.RegularExpressions;

namespace SafetyScan.Utilities
{
    /// <summary>
    /// Holds no state, so any instance gives the same results.
    /// </summary>
    public class ResourceManagerUtility
    {
        /// <summary>
        /// The key joins attributeName and text, so "Road" and "Wet surface" look up
        /// "RoadWetsurface". Each Replace has a 2 ms limit and throws RegexMatchTimeoutException if
        /// it runs longer.
        /// </summary>
        public string GetKeyValueFromResource(string attributeName, string text)
        {
            // "None" is looked up as it stands, without the attributeName prefix.
            if (text.Equals("None"))
                return AppResources.ResourceManager.GetString(text);
            else if (!string.IsNullOrEmpty(AppResources.ResourceManager.GetString(Regex.Replace($"{attributeName}{text}", @"[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)))))
                return AppResources.ResourceManager.GetString(Regex.Replace($"{attributeName}{text}", @"[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)));
            else
                return text;
        }

        /// <summary>
        /// Returns value unchanged when the stripped key has no non-empty resource.
        /// </summary>
        public string GetRouteValueFromResource(string value)
        {

            // Same key rule without a prefix, so "North-East" looks up "NorthEast".
            if (!string.IsNullOrEmpty(AppResources.ResourceManager.GetString(Regex.Replace(value, @"[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)))))
                return AppResources.ResourceManager.GetString(Regex.Replace(value, @"[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromMilliseconds(2)));
            else
                return value;

        }
    }
}
