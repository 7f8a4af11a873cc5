/*
 * Builds a Xamarin.Forms page that gets an IVariables service from the Splat locator and then
 * shows the view it fetches asynchronously as this page's Shell title.
 */
using System;
using SafetyScan.Services;
using SafetyScan.ViewModels;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduledRoutesPage : ContentPage
    {
        private readonly IVariables _Variables;

        public ScheduledRoutesPage()
        {
            // This must run before ScanHeader, which reads _Variables.
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();

            ScanHeader();
        }

        /// <summary>
        /// Declared async void, so the title appears only after the constructor has returned.
        /// </summary>
        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
