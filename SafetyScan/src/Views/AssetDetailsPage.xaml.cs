/*
 * Resolves an IVariables service through Splat, builds the page, then fills the shell title view
 * once the scan header loads asynchronously.
 */
using Splat;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssetDetailsPage : ContentPage
    {
        readonly IVariables _Variables;

        public AssetDetailsPage()
        {
            // Resolved first because ScanHeader reads this field during construction.
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            SetHistoryTemplates();
            ScanHeader();
        }

        /// <summary>
        /// Async void, so the constructor returns before the title view is set.
        /// </summary>
        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
