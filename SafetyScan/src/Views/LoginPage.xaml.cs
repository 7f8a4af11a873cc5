/*
 * Builds the login page by resolving an IVariables service through Splat, then asynchronously
 * fetching a header view and installing it as this page's Shell title view.
 */
using SafetyScan.ViewModels;
using Splat;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private readonly IVariables _Variables;
        public LoginPage()
        {
            // Must run before ScanHeader, which reads this field.
            _Variables = Locator.Current.GetService<IVariables>();

            InitializeComponent();
            ScanHeader();
        }

        /// <summary>
        /// The constructor does not wait on this call, so the title view appears only after
        /// GetScanHeaderAsync completes.
        /// </summary>
        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }
    }
}
