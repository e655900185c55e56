/*
 * Wraps a bound string in an HtmlWebViewSource so a WebView renders it as HTML; null shows "No
 * Content", and the text is passed through as given.
 */
using Humanizer;
using System;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class String2RichTextHtml : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            HtmlWebViewSource src = new HtmlWebViewSource();

            src.Html = value?.ToString() ?? "No Content";
            return src;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
