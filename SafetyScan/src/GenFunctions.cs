/*
 * Looks up a Style by key, either in a given resource dictionary or in the running application's
 * resources, and returns it. If the key is absent or maps to something other than a Style, it
 * throws an exception with a localized message that names the key.
 */
using SafetyScan.LocalizationResources;
using System;
using Xamarin.Forms;

namespace SafetyScan
{
    class GenFunctions
    {

        /// <summary>
        /// Returns the Style only when the key exists and its value is a Style, so a key holding a
        /// color or other resource throws just as a missing key does.
        /// </summary>
        public static Style GetStyleFromLocalResource(ResourceDictionary localresource, string ResourceNameKey)
        {
            object obj;
            if (localresource.TryGetValue(ResourceNameKey, out obj))
            {
                if (obj is Style style)
                {
                    return style;
                }
            }
            throw new Exception(AppResources.ExceptionGetFunctionStyle + " '" + ResourceNameKey + "' " + AppResources.ExceptionGetFunctionLocalResource);
        }

        /// <summary>
        /// Does the same lookup as the local version against App.Current.Resources, and its
        /// exception text is built from the same two localized strings.
        /// </summary>
        public static Style GetStyleFromApplicationResource(string ResourceNameKey)
        {
            object obj;
            if (App.Current.Resources.TryGetValue(ResourceNameKey, out obj))
            {
                if (obj is Style style)
                {
                    return style;
                }
            }
            throw new Exception(AppResources.ExceptionGetFunctionStyle + " '" + ResourceNameKey + "' " + AppResources.ExceptionGetFunctionLocalResource);
        }
    }


}
