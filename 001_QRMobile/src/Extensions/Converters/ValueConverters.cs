using OMTypes;
using QRMobile.CustomControls;
using System;
using System.Globalization;
using System.Linq;
using Taltevo.CommonTypes;
using Utilities;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    /// <summary>Negates a boolean, both ways.</summary>
    public class NotOperatorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>The colour of an entity's (or a rule type's) icon.</summary>
    public class EntityToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RuleType) return Color.MediumPurple;
            switch (value as EntityType?)
            {
                case EntityType.OM: return Color.SteelBlue;
                case EntityType.CaseLaw: return Color.IndianRed;
                case EntityType.ReadersForum: return Color.DarkGreen;
                case EntityType.Announcement: return Color.DarkOrange;
                case EntityType.Rule: return Color.MediumPurple;
                default: return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>The font that holds the glyph <see cref="EntityToFontImage"/> gives for an entity.</summary>
    public class EntityToFontFamilyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is EntityType e && e == EntityType.Article ? IonIconLabel.Typeface : FontAwesomeIcon.Typeface;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>Shows a row (star height) when true, collapses it when false.</summary>
    public class BooleanToGridLenthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? GridLength.Star : new GridLength(0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>The bookmark icon's colour: highlighted when the item is bookmarked.</summary>
    public class BookmarkToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? Color.Orange : Color.Gray;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>An amount shown as currency.</summary>
    public class Decimal2CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is decimal d ? d.ToCurrency() : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>The glyph of a dispatch mode: a truck for lorry and rail, an envelope for the post.</summary>
    public class DispatchModeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DispatchMode m && (m == DispatchMode.Lorry || m == DispatchMode.Rail) ? FAIcons.Truck : FAIcons.Envelope;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>Green for an accepted coupon, red otherwise.</summary>
    public class CouponResultToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is CouponResult r && r.Status == CouponStatus.Accepted ? Color.Green : Color.IndianRed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>A struck-through price: each character followed by a combining long stroke.</summary>
    public class TextToStrikethroughConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value is decimal d ? d.ToCurrency() : value?.ToString();
            return text == null ? null : string.Concat(text.Select(c => c + "\u0336"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>The colour of a query's status: answered green, rejected red, waiting on the customer orange, else in progress.</summary>
    public class TeldaLiaStatusToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as QRTypes.ClarificationStatus?)
            {
                case QRTypes.ClarificationStatus.Answered: return Color.Green;
                case QRTypes.ClarificationStatus.Rejected: return Color.IndianRed;
                case QRTypes.ClarificationStatus.ReadyForCustomerReply: return Color.DarkOrange;
                default: return Color.SteelBlue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }

    /// <summary>A plan number shown as the plan's name.</summary>
    public class AppSchemeToNameConverter : PlanToNameConverter
    {
    }
}
