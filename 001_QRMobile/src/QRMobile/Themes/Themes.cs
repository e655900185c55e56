/*
 * Two resource dictionaries hold the same ten colour keys, one set for a light look and one for a
 * dark one. A page that reads a key as a DynamicResource gets its value from whichever of the two
 * dictionaries is in its resources. Each key is added once in a constructor, because
 * ResourceDictionary.Add throws when the same key is added twice.
 */
using Xamarin.Forms;

namespace QRMobile.Themes
{
    /// <summary>The colours of the light theme, by the keys the pages use as DynamicResource.</summary>
    public class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            Add("TextColor", Color.Black);
            Add("HeadingTextColor", Color.FromHex("#1A237E"));
            Add("ControlBackgroundColor", Color.White);
            Add("ContentBackgroundColor", Color.White);
            Add("FlyoutHeaderItemBackgroundColor", Color.FromHex("#E8EAF6"));
            Add("DefaultButtonColor", Color.FromHex("#3F51B5"));
            Add("DefaultButtonTextColor", Color.White);
            Add("SecondaryButtonColor", Color.FromHex("#E0E0E0"));
            Add("SecondaryButtonTextColor", Color.Black);
            Add("PlaceholderTextColor", Color.Gray);
        }
    }

    /// <summary>The colours of the dark theme.</summary>
    public class DarkTheme : ResourceDictionary
    {
        /// <summary>
        /// Carries the same ten keys as LightTheme, in the same order. A key added to one
        /// dictionary needs its counterpart here, so that every DynamicResource lookup finds a
        /// value under either theme.
        /// </summary>
        public DarkTheme()
        {
            Add("TextColor", Color.White);
            Add("HeadingTextColor", Color.FromHex("#9FA8DA"));
            Add("ControlBackgroundColor", Color.FromHex("#121212"));
            Add("ContentBackgroundColor", Color.FromHex("#121212"));
            Add("FlyoutHeaderItemBackgroundColor", Color.FromHex("#1E1E1E"));
            Add("DefaultButtonColor", Color.FromHex("#5C6BC0"));
            Add("DefaultButtonTextColor", Color.White);
            Add("SecondaryButtonColor", Color.FromHex("#333333"));
            Add("SecondaryButtonTextColor", Color.White);
            Add("PlaceholderTextColor", Color.LightGray);
        }
    }
}
