
/*
 * Page that fetches a scan header view from the located IVariables service and shows it as its
 * Shell title view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditQuestionPage : ContentPage
    {
        private readonly IVariables _Variables;
        public EditQuestionPage()
        {
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            InitializeComponent();

            // The service must be set first; the title view appears after the constructor returns,
            // once the header task completes.
            ScanHeader();
        }
        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
