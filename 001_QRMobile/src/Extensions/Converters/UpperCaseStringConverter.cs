/*
 * Shows text in upper case by the current culture's rules, with null shown as empty. ConvertBack
 * returns the value unchanged, so the upper-cased text is what goes back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class UpperCaseStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value?.ToString() ?? string.Empty).ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
