/*
 * Turns a bound string into an ImageSource; anything else, including null, an empty string or an
 * existing ImageSource, is passed back unchanged.
 */
using System;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    /// <summary>An image path or link to the image it names (PdfBookmarksView's resources).</summary>
    class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var path = value as string;
            // The cast relies on Xamarin.Forms' implicit conversion from string, which yields a
            // URI source for an absolute URI and a file source otherwise.
            return string.IsNullOrEmpty(path) ? value : (ImageSource)path;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
