/*
 * Shows a date as relative text through Humanizer. The value's ToString is parsed again with
 * DateTime.Parse, so a null value or unparsable text throws.
 */
using Humanizer;
using System;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class HumanizerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DateTime.Parse(value.ToString()).Humanize();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
