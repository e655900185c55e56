/*
 * Three converters style a subscription plan from its AppSchemeType: one picks a background
 * colour, one a matching text colour, and one the plan's display name. Both colour converters
 * switch over the same plan types in the same order, so a new plan type needs a case in each or it
 * falls to their DarkGray defaults. A value that isn't an AppSchemeType gets a LightGray
 * background and DarkGray text. ConvertBack returns null in all three.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Taltevo.CommonTypes;
using Utilities;

namespace QRMobile.Helpers
{
    public class PlanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AppSchemeType ast)
            {
                switch (ast)
                {
                    case AppSchemeType.Trial:
                        return Color.LightGray;
                    case AppSchemeType.Individual:
                        return Color.IndianRed;
                    case AppSchemeType.Student:
                        return Color.DarkGray;
                    case AppSchemeType.Corporate:
                        return Color.CornflowerBlue;
                    case AppSchemeType.Pro:
                        // FromHex reads the string as #RRGGBB.
                        return Color.FromHex("#F5B840");
                    case AppSchemeType.Library:
                        return Color.DeepSkyBlue;
                    case AppSchemeType.College:
                        return Color.FromHex("#68B54C");
                    case AppSchemeType.University:
                        return Color.Purple;
                    default:
                        return Color.DarkGray;
                }
            }
            else return Color.LightGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Text colours pair with the backgrounds above: Trial, on LightGray, gets black text, and
    /// every other listed plan gets a light text colour.
    /// </summary>
    public class PlanToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AppSchemeType ast)
            {
                switch (ast)
                {
                    case AppSchemeType.Trial:
                        return Color.Black;
                    case AppSchemeType.Individual:
                        return Color.WhiteSmoke;
                    case AppSchemeType.Student:
                        return Color.WhiteSmoke;
                    case AppSchemeType.Corporate:
                        return Color.WhiteSmoke;
                    case AppSchemeType.Pro:
                        return Color.White;
                    case AppSchemeType.Library:
                        return Color.WhiteSmoke;
                    case AppSchemeType.College:
                        return Color.WhiteSmoke;
                    case AppSchemeType.University:
                        return Color.WhiteSmoke;
                    default:
                        return Color.DarkGray;
                }
            }
            else return Color.DarkGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Shows a plan's description from its number rather than from the enum itself.
    /// </summary>
    public class PlanToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // TryParse leaves planNo at 0 for null or non-numeric text, and 0 shows "N/A". An
            // AppSchemeType value's ToString gives its name, for example "Pro", which doesn't
            // parse, so this converter needs the plan as a number or numeric text.
            int.TryParse(value?.ToString(), out int planNo);
            // A value of "3" parses to 3 and is cast through short to AppSchemeType, and that
            // member's description is returned.
            return planNo != 0 ? EnumUtils.Enum2Description<AppSchemeType>((AppSchemeType)(short)planNo) : "N/A";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
