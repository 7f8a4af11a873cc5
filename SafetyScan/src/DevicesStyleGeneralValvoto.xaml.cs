using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        public DevicesStyleGeneralValvoto()
        {
            // Loads the styles declared in the paired XAML; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
