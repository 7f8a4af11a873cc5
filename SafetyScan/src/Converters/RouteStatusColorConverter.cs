using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyScan.Converters
{
    /// <summary>
    /// The text colour of a route's status: green when complete, orange in progress, red overdue,
    /// black otherwise (not started or unknown).
    /// </summary>
    public class RouteStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as string)
            {
                case "Complete":
                    return Color.Green;
                case "In Progress":
                    return Color.Orange;
                case "Overdue":
                    return Color.Red;
                default:
                    return Color.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
