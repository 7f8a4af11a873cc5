/*
 * Shows a page whose shell title view is filled in asynchronously with a scan header from a
 * service that Splat's locator resolves during construction.
 */
using SafetyScan.ViewModels;
using System;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SriXamarin = Sri.Xamarin;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteInspections : ContentPage
    {
        private readonly IVariables _Variables;

        public RouteInspections()
        {
            // Resolved first, because the ScanHeader call at the end of the constructor reads this
            // field.
            this._Variables = Splat.Locator.Current.GetService<IVariables>();
            InitializeComponent();
            ScanHeader();
        }

        /// <summary>
        /// The constructor can't await this, so the title view is only set once the header task
        /// completes.
        /// </summary>
        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
