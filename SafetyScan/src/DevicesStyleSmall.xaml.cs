using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleSmall : ResourceDictionary
	{
		public DevicesStyleSmall()
		{
			// Loads the XAML-defined styles; without this call the dictionary stays empty.
			InitializeComponent();
		}
	}
}
