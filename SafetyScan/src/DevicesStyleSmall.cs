using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleSmall : ResourceDictionary
	{
		public DevicesStyleSmall()
		{
			// Adds the styles built in the .Styles.cs part; without this call the dictionary stays empty.
			InitializeComponent();
		}
	}
}
