using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    /// <summary>Collapses runs of white space in a choice's text to one space.</summary>
    public class RemoveMultipleSpacingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null ? null : Regex.Replace(value.ToString(), @"\s+", " ").Trim();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    /// <summary>The mark beside a choice: a filled circle when it is chosen, an empty ring when not (path data for CirclePath).</summary>
    public class QuestionChoiceToPathConverter : IValueConverter
    {
        const string Ring = "M15,2 A13,13 0 1,1 14.99,2 Z M15,5 A10,10 0 1,0 15.01,5 Z";
        const string Filled = "M15,2 A13,13 0 1,1 14.99,2 Z";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? Filled : Ring;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>A choice's background: green when it is the right answer.</summary>
    public class CorrectAnswerBGColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? Color.LightGreen : Color.Transparent;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
