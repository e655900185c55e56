/*
 * Matches the value's text against subject names and loads the local image _{ID}.png for the
 * match. With no match the ID is 0, giving _0.png. A null value throws, and two subjects with that
 * name make SingleOrDefault throw.
 */
using System;
using System.Globalization;
using System.Linq;
using ObvoRio.ViewModels;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class SubjectNameToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sub = QR.Instance.Subjects.SingleOrDefault(s => s.Name == value.ToString());
            var subjectID = sub?.Model.ID ?? 0;
            return ImageSource.FromFile($"_{subjectID}.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
