/*
 * Builds the page from its XAML, gets an IVariables service from the Splat locator, then fetches a
 * header view from that service and shows it as the Shell title view.
 */
using System;
using SafetyScan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditInspectionPage : ContentPage
    {
        IVariables _Variables { get; }
        
        public EditInspectionPage()
        {
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            InitializeComponent();

            // ScanHeader is async void, so the constructor returns before the title view is set,
            // and callers cannot await it or catch its errors.
            ScanHeader();
        }

        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
