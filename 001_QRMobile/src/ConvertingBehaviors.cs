/*
 * Three Xamarin.Forms binding converters. One maps a bound value to a double taken from the
 * converter parameter. One maps whether a value is present to a bool, with optional reversal. One
 * turns empty strings into null and turns null back into an empty string.
 */
using System;
using Xamarin.Forms;

namespace ObvoRio.Helpers
{
    public class ObjectToValueConverter : IValueConverter
    {
        /// <summary>
        /// Any non-null value yields the parameter parsed with invariant culture, or 50.0 when the
        /// parameter is not a string. False and null yield 0. Example: true with parameter "12.5"
        /// gives 12.5, and false gives 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (value is bool bval)
                {
                    return bval ? double.Parse(parameter as string ?? "50.0", System.Globalization.CultureInfo.InvariantCulture) : 0d;
                }
                return double.Parse(parameter as string ?? "50.0", System.Globalization.CultureInfo.InvariantCulture);
            }
            return 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class ObjectToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Reversal needs the parameter's text to be exactly "true". A null value or one with
            // empty text gives the reversal flag; any other value gives its negation. Example:
            // "abc" with no parameter gives true.
            var shouldReverseValue = parameter != null && parameter.ToString() ==  "true";
            if (value == null)
            {
                return shouldReverseValue ? true : false;
            }
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return shouldReverseValue ? true : false;
            }
            return !shouldReverseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TargetNullValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-string values also become null, so only non-empty strings pass through.
            if (!string.IsNullOrEmpty(value as string))
            {
                return value;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value ?? "";
        }
    }
}
