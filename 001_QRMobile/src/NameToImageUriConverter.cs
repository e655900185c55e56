using System;
using System.Globalization;
using Xamarin.Forms;

namespace ObvoRio.Helpers
{
    /// <summary>
    /// Expects the string to be passed in the following format: namespace.Icons.png, i.e. "QRLibrary.Assets.Icons.ic_newtask.png"
    /// </summary>
    public class NameToImageUriConverter : IValueConverter
    {
        /// <summary>
        /// Non-string values give null, so no image is shown. The string must be the full embedded
        /// resource name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string csvString)
            {
                return ImageSource.FromResource(csvString);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
