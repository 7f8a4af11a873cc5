/*
 * Holds one shared DevicesStyleGeneral dictionary, built during static initialization.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Get-only, so every read returns the same instance.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
    }
}
