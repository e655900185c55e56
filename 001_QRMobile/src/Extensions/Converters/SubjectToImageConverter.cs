/*
 * Loads a subject's image from the content server by its numeric ID, so value 12 asks for the file
 * _12.png. Convert.ToInt32 turns null into 0, asking for _0.png, and throws on non-numeric text.
 */
using Taltevo.CommonTypes;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class SubjectToImageConverter : IValueConverter
    {
        private static string timestamp = Environment.TickCount.ToString();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var subjectID = System.Convert.ToInt32(value);
            return ImageSource.FromUri(new Uri($"https://content.publisher.example/Content/web2/app/subjects/_{subjectID}.png", UriKind.Absolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
