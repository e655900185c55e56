/*
 * Turns a URL string into a UriImageSource with caching on; non-string values pass through
 * unchanged. A string that isn't an absolute URI makes new Uri throw.
 */
using System;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    class UrlToCachedImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var url = value as string;
            return url != null ? new UriImageSource { Uri = new Uri(url), CachingEnabled = true } : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
