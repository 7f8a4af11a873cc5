/*
 * Page that builds its XAML layout, then fetches a scan header from the located IVariables service
 * and shows it as the Shell title bar.
 */
using SafetyScan.ViewModels;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindAssetPage : ContentPage
    {
        private readonly IVariables _Variables;
        public FindAssetPage()
        {
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // The constructor returns before the header arrives, because the title view is set
            // only after the awaited call completes.
            ScanHeader();
        }

        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
