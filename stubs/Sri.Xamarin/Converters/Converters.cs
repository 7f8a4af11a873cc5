// Stand-in for the maker's Sri.Xamarin library: the value converters the app's styles and pages use.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sri.Xamarin.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>
    /// "#RRGGBB" (or another Color.FromHex form) to a Color; anything else gives Color.Default.
    /// </summary>
    public class HexStringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string hex && !string.IsNullOrWhiteSpace(hex) ? Color.FromHex(hex) : Color.Default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Color color ? color.ToHex() : null;
    }
}
