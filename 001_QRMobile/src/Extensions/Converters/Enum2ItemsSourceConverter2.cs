/*
 * Turns an enum value into an items source for a picker, a list of EnumItem entries pairing each
 * defined value with its description from EnumUtils. Only the value's type is used, not which
 * member it holds; null or a non-enum type gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Taltevo.CommonTypes;
using Utils;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class Enum2ItemsSourceConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return new List<EnumItem>();
            Type t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                Type u = Nullable.GetUnderlyingType(t);
                if (!u.IsEnum) return new List<string>();
                var v = GetValues(u);
                // An empty EnumItem is put at index 0, ahead of the defined values, giving a blank
                // first entry.
                v.Insert(0, new EnumItem());
                return v;
            }
            else
            {
                if (!t.IsEnum) return new List<EnumItem>();
                return GetValues(t);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enum.GetValues orders values by their underlying number, so for an enum declared as B =
        /// 2, A = 1 the list holds A, then B.
        /// </summary>
        public static IList<EnumItem> GetValues(Type enumType)
        {
            var itemsSource = new List<EnumItem>(); ;
            foreach (var val in Enum.GetValues(enumType))
            {
                itemsSource.Add(new EnumItem()
                {
                    Description = EnumUtils.Enum2Description(val),
                    Value = val
                }
                );
            }
            return itemsSource;
        }
    }
}
