/*
 * Provides one shared instance of this resource dictionary.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        /// <summary>
        /// Built once at type initialization and returned to every caller.
        /// </summary>
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();
    }
}
