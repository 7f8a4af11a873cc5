/*
 * Builds the XAML page, then fetches a header view from the shared variables service and sets it
 * as this page's Shell title view, after the constructor returns.
 */
using SafetyScan.Helpers;
using Splat;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Xaml.Extensions;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionDetailsPage : ContentPage
    {
        readonly IVariables _Variables;
        public InspectionDetailsPage()
        {
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            ScanHeader();
        }

        #region Functions
        /// <summary>
        /// Async void, so the constructor cannot await it; the title view is set only once the
        /// header task completes.
        /// </summary>
        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
        #endregion
    }
}
