/*
 * Code-behind for an asset-editing page. On construction it resolves a shared variables service
 * from the Splat locator, builds the XAML, starts loading a shell title view, and sizes the
 * asset-tag button by language, platform and device idiom. The header call is not awaited, so
 * sizing runs before the title arrives.
 */
using SafetyScan.ViewModels;
using Splat;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAssetPage : ContentPage
    {
        readonly IVariables _Variables;

        public EditAssetPage()
        {
            // Must be assigned before ScanHeader runs, because ScanHeader dereferences it.
            _Variables = Locator.Current.GetService<IVariables>();
            // Must come before SetElementSize, which uses the BtnAssetTag element this creates.
            InitializeComponent();
            ScanHeader();
            SetElementSize();
        }

        /// <summary>
        /// The constructor cannot await this async void method, so the title view is set whenever
        /// the awaited header completes.
        /// </summary>
        public async void ScanHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetScanHeaderAsync());
        }

        void SetElementSize()
        {
            // Values are matched as lowercase text. For example, Tablet becomes "tablet", so every
            // other idiom, including phone or unknown, takes the non-tablet branches.
            var deviceType = DeviceInfo.Idiom.ToString().ToLower();
            var devicePlatform = DeviceInfo.Platform.ToString().ToLower();
            var language = Preferences.Get(Constants.languageKeyName, null);
            // A missing preference (null) falls to the English sizes. Spanish on a platform other
            // than Android or iOS matches neither inner branch and keeps the XAML sizes.
            if (language != null && language == Constants.languageSpanish)
            {
                // spanish translations
                if (devicePlatform == "android")
                {
                    if (deviceType != "tablet")
                    {
                        BtnAssetTag.HeightRequest = 70;
                        BtnAssetTag.WidthRequest = 200;
                        BtnAssetTag.Margin = new Thickness(0, 30, 0, 0);
                    }
                    else
                    {
                        BtnAssetTag.HeightRequest = 90;
                        BtnAssetTag.WidthRequest = 350;
                        BtnAssetTag.Margin = new Thickness(10, 30, 0, 0);
                    }
                }
                else if (devicePlatform == "ios")
                {
                    if (deviceType != "tablet")
                    {
                        BtnAssetTag.HeightRequest = 70;
                        BtnAssetTag.WidthRequest = 220;
                        BtnAssetTag.Margin = new Thickness(0, 30, 0, 0);
                    }
                    else
                    {
                        BtnAssetTag.HeightRequest = 90;
                        BtnAssetTag.WidthRequest = 350;
                        BtnAssetTag.Margin = new Thickness(0, 20, 0, 0);
                    }
                }
            }
            else
            {
                // english translations
                if (deviceType != "tablet")
                {
                    // The English phone width (150) is narrower than the Spanish phone widths (200
                    // on Android, 220 on iOS).
                    BtnAssetTag.HeightRequest = 70;
                    BtnAssetTag.WidthRequest = 150;
                    BtnAssetTag.Margin = new Thickness(0, 10, 0, 0);
                }
                    
                else
                {
                    BtnAssetTag.HeightRequest = 70;
                    BtnAssetTag.WidthRequest = 240;
                    BtnAssetTag.Margin = new Thickness(0, 20, 0, 0);
                }
                    
            }
        }
    }
}
