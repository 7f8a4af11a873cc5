using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        public DevicesStyleGeneral()
        {
            // Loads the styles defined in XAML; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
