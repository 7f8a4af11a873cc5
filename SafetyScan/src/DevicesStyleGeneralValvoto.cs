using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        public DevicesStyleGeneralValvoto()
        {
            // Adds the styles built in the .Styles.cs part; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
