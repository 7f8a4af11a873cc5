/*
 * Holds one shared DevicesStyleSmall resource dictionary, built once and reused.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// Getter-only, so the instance is never replaced.
        /// </summary>
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();
    }
}
