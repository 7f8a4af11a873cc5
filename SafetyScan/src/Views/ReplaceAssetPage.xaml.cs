/*
 * Builds a page whose Shell title bar gets a header view, fetched asynchronously from the
 * IVariables service that Splat resolves.
 */
using SafetyScan.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyScan.ViewModels;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplaceAssetPage : ContentPage
    {
        private readonly IVariables _Variables;

        public ReplaceAssetPage()
        {
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // Not awaited, so the title view is set only after the constructor has returned.
            ScanHeader();
        }

        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
