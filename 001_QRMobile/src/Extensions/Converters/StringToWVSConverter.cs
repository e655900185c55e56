/*
 * Builds an HtmlWebViewSource from a value. When a parameter is given, it is used as a composite
 * format string after its surrounding single quotes are stripped: parameter '<b>{0}</b>' with
 * value 5 gives <b>5</b>. A null value becomes "-".
 */
using Humanizer;
using System;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class StringToWVSConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            HtmlWebViewSource src = new HtmlWebViewSource();

            if (parameter != null)
            {
                src.Html = string.Format(parameter.ToString()?.Trim('\''), value?.ToString() ?? "-");
            }
            else
            {
                src.Html = value?.ToString() ?? "-";
            }

            return src;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
