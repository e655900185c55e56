/*
 * Shows an enum value's description from EnumUtils.Enum2Description. For null, a non-enum value,
 * or a lookup that throws, it shows the converter parameter's text instead, or "Undefined" when no
 * parameter is given.
 */
using System;
using System.Globalization;
using Utils;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class EnumToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retValue = parameter?.ToString() ?? "Undefined";
            try
            {
                if (value?.GetType().IsEnum == true)
                {
                    retValue = EnumUtils.Enum2Description(value);
                }
            }
            catch (Exception)
            {
                return retValue;
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
