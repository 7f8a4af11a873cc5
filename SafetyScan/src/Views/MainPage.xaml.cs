/*
 * Builds the main page, fetches the shared IVariables service through Splat, and sets the scan
 * header it returns as this page's Shell title view.
 */
using SafetyScan.ViewModels;
using System;
using Xamarin.Essentials;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SafetyScan.BasePage;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        #region Fields
        private readonly IVariables _Variables;
        #endregion

        public MainPage() {
            // Resolved before ScanHeader runs, since that method reads this field.
            _Variables = Locator.Current.GetService<IVariables>();
            
            InitializeComponent();
            // Not awaited, so the constructor returns before the title view is set.
            ScanHeader();
        }

        #region Methods
        public async void ScanHeader() {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
        #endregion
    }
}
