/*
 * Maps an entity type, or a bare rule type, to an icon glyph for display. For EntityType.Rule the
 * converter parameter, read as a RuleType name, picks the icon. With no parameter, rules get the
 * thumbs-up icon. A bare RuleType value uses the same table, but its default is the info icon
 * instead of thumbs-up. Null or any other value type yields the info icon, and ConvertBack returns
 * null.
 */
using OMTypes;
using QRMobile.CustomControls;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QRMobile.Helpers
{
    public class EntityToFontImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return Icon.Info;
            else if (value is EntityType)
            {
                switch (((EntityType)value))
                {
                    case EntityType.Article:
                        return IonIcon.Tie;
                    case EntityType.Patch:
                        return Icon.Hammer;
                    case EntityType.Tweet:
                        return Icon.Forum;
                    case EntityType.Rule:
                        // The parameter is only parsed when present; Enum.Parse matches its text
                        // to a RuleType name, so a parameter of "ShelfLife" gives the clock icon,
                        // while text that names no RuleType makes Enum.Parse throw.
                        if (parameter == null) return Icon.ThumbsUp;
                        switch ((RuleType)Enum.Parse(typeof(RuleType), parameter.ToString()))
                        {
                            case RuleType.Recommend:
                                return Icon.ThumbsUp;
                            case RuleType.ShelfLife:
                                return FAIcons.Clock;
                            case RuleType.ZipUnzip:
                                return FAIcons.FileArchive;
                            case RuleType.Calculator:
                                return FAIcons.Table;
                            case RuleType.Slideshow:
                                return FAIcons.Images;
                            case RuleType.Attachments:
                                return FAIcons.Paperclip;
                            case RuleType.Image:
                                return FAIcons.Image;
                            default:
                                return Icon.ThumbsUp;
                        }
                    case EntityType.Circular:
                        return Icon.Horn;
                    default:
                        return Icon.Info;
                }
            }
            else if (value is RuleType)
            {
                // This table matches the rule branch above case for case, except for the default,
                // so a new RuleType needs an entry in both places to show the same icon either
                // way.
                switch ((RuleType)value)
                {
                    case RuleType.Recommend:
                        return Icon.ThumbsUp;
                    case RuleType.ShelfLife:
                        return FAIcons.Clock;
                    case RuleType.ZipUnzip:
                        return FAIcons.FileArchive;
                    case RuleType.Calculator:
                        return FAIcons.Table;
                    case RuleType.Slideshow:
                        return FAIcons.Images;
                    case RuleType.Attachments:
                        return FAIcons.Paperclip;
                    case RuleType.Image:
                        return FAIcons.Image;
                    default:
                        return Icon.Info;
                }
            }
            else return Icon.Info;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
