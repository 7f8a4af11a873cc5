/*
 * Page whose Shell title bar shows a header view fetched asynchronously from the IVariables
 * service resolved through Splat.
 */
using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using SafetyScan.ViewModels;
using SafetyScan.Helpers;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Behaviors;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseChecklistPage : ContentPage
    {
        private readonly IVariables _Variables;
        public ChooseChecklistPage()
        {
            // Resolved before ScanHeader is called, since that method reads it.
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // Not awaited, so the constructor returns first and the title view is set once the
            // header task completes.
            ScanHeader();
        }

        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
