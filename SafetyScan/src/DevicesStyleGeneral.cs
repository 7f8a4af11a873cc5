using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        public DevicesStyleGeneral()
        {
            // Adds the styles built in the .Styles.cs part; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
