/*
 * Shortens text with Humanizer's Truncate to a length taken from the parameter, with 50 as the
 * lowest length: parameter 30, or no parameter, gives 50, and 80 gives 80. A non-string value
 * makes the cast throw.
 */
using Humanizer;
using System;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class TextTruncatorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int.TryParse(parameter?.ToString(), out int index);
            index = Math.Max(index, 50);
            return ((string)value).Truncate(index);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
