/*
 * Takes a photo and decodes it into a SkiaSharp bitmap. It then repacks the pixels as BGRA bytes
 * for ZXing's generic reader and writes any decoded text to a two-way bindable property. A click
 * on the inner button drives Scan. The ButtonText and ButtonStyle callbacks copy their new values
 * straight onto that button, which the constructor creates.
 */
using System;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace SafetyScan.Controls
{
    /// <summary>
    /// A button that takes a picture with the device camera and puts the barcode it finds in the
    /// picture into ScannedText. A cancelled capture or a picture without a barcode leaves
    /// ScannedText as it was.
    /// </summary>
    public class BarcodeScanner : ContentView
    {
        /// <summary>
        /// Two-way, so a bound source receives the scanned code. It starts as null.
        /// </summary>
        public static readonly BindableProperty ScannedTextProperty = BindableProperty.Create(nameof(ScannedText), typeof(string), typeof(BarcodeScanner), null, BindingMode.TwoWay);
        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(BarcodeScanner), null,
            propertyChanged: (b, o, n) => ((BarcodeScanner)b)._Button.Text = (string)n);
        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(nameof(ButtonStyle), typeof(Style), typeof(BarcodeScanner), null,
            propertyChanged: (b, o, n) => ((BarcodeScanner)b)._Button.Style = (Style)n);

        readonly Button _Button;

        public BarcodeScanner()
        {
            _Button = new Button();
            // Each click runs Scan. Its only output is an assignment to ScannedText.
            _Button.Clicked += async (s, e) => await Scan();
            Content = _Button;
        }

        public string ScannedText
        {
            get => (string)GetValue(ScannedTextProperty);
            set => SetValue(ScannedTextProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public Style ButtonStyle
        {
            get => (Style)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        async Task Scan()
        {
            // Null when the user cancels the camera. Nothing changes in that case.
            var photo = await MediaPicker.CapturePhotoAsync();
            if (photo == null)
            {
                return;
            }

            SKBitmap bitmap;
            using (var stream = await photo.OpenReadAsync())
            {
                // Decode returns null for a stream it cannot read as an image. The stream is
                // closed once the bitmap is in memory.
                bitmap = SKBitmap.Decode(stream);
            }
            if (bitmap == null)
            {
                return;
            }

            Result result;
            using (bitmap)
            {
                // Four bytes per pixel, filled in the order Pixels yields them. For example, a
                // 100x50 photo gives 20000 bytes.
                var pixels = new byte[bitmap.Width * bitmap.Height * 4];
                var i = 0;
                foreach (var pixel in bitmap.Pixels)
                {
                    // The Blue, Green, Red, Alpha order must match the BGRA32 format passed to
                    // RGBLuminanceSource below.
                    pixels[i++] = pixel.Blue;
                    pixels[i++] = pixel.Green;
                    pixels[i++] = pixel.Red;
                    pixels[i++] = pixel.Alpha;
                }

                // AutoRotate and TryHarder make the reader also try rotated images and spend more
                // effort. The list limits decoding to these 1D and 2D formats.
                var reader = new BarcodeReaderGeneric
                {
                    AutoRotate = true,
                    Options = new DecodingOptions { TryHarder = true, PossibleFormats = new[] {
                        BarcodeFormat.CODE_128, BarcodeFormat.CODE_39, BarcodeFormat.CODE_93, BarcodeFormat.CODABAR,
                        BarcodeFormat.EAN_13, BarcodeFormat.EAN_8, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E, BarcodeFormat.ITF,
                        BarcodeFormat.QR_CODE, BarcodeFormat.DATA_MATRIX, BarcodeFormat.PDF_417, BarcodeFormat.AZTEC } }
                };
                result = reader.Decode(new RGBLuminanceSource(pixels, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
            }

            // result is null when no barcode is found. Empty text is skipped as well, so a failed
            // read keeps the earlier value.
            if (!string.IsNullOrEmpty(result?.Text))
            {
                ScannedText = result.Text;
            }
        }
    }
}
