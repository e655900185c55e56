/*
 * Picks a row colour from a boolean: true gives LightGreen, while false, null or any non-bool
 * gives WhiteSmoke. ConvertBack returns null.
 */
using System;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class VersionToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is bool val) && val ? Color.LightGreen : Color.WhiteSmoke;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
