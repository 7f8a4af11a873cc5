using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// Built once, when this type is first used.
        /// </summary>
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();

        public DevicesStyleSmall()
        {
            // Fills the dictionary from markup; without it, no styles exist.
            this.InitializeComponent();
        }
    }
}
