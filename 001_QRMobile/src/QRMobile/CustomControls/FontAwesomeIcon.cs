/*
 * Provides two Label subclasses that set their FontFamily to an icon font chosen per runtime
 * platform, plus a static table of glyph strings to put in their Text. A caller creates a
 * FontAwesomeIcon or IonIconLabel and can pass a glyph such as Icon.Home. The label then draws
 * that character in the icon font, because each Icon string is a single code point that only shows
 * as an icon in such a font. Typeface is worked out from Device.RuntimePlatform on every access,
 * so no state is shared between instances.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QRMobile.CustomControls
{

    public class FontAwesomeIcon : Label
    {
        /// <summary>
        /// Android is given one font name and every other RuntimePlatform value the other, so each
        /// name must match how the font is registered on those platforms.
        /// </summary>
        public static string Typeface => Device.RuntimePlatform == Device.Android ? "fa-solid-900" : "FontAwesome5Free-Solid";

        /// <summary>
        /// Used by XAML and by new FontAwesomeIcon(). C# picks this overload over the
        /// optional-parameter one when no argument is given, which leaves Text unset.
        /// </summary>
        public FontAwesomeIcon()
        {
            FontFamily = Typeface;
        }
        /// <summary>
        /// Passing null, the default, leaves the label empty. FontFamily must still be set so that
        /// later Text is drawn with the icon font rather than the system font.
        /// </summary>
        public FontAwesomeIcon(string fontAwesomeIcon = null)
        {
            FontFamily = Typeface;
            Text = fontAwesomeIcon;
        }
    }
    public class IonIconLabel : Label
    {
        /// <summary>
        /// Follows the same per-platform split as FontAwesomeIcon.Typeface: lowercase on Android
        /// and capitalised everywhere else.
        /// </summary>
        public static string Typeface => Device.RuntimePlatform == Device.Android ? "ionicons" : "Ionicons";

        public IonIconLabel()
        {
            FontFamily = Typeface;
        }
        /// <summary>
        /// Despite the parameter name, the string is drawn in the typeface above, so its code
        /// points must exist in that font to appear as icons.
        /// </summary>
        public IonIconLabel(string fontAwesomeIcon = null)
        {
            FontFamily = Typeface;
            Text = fontAwesomeIcon;
        }
    }
    /// <summary>
    /// Each entry is one escaped character meant for a FontAwesomeIcon's Text. The fields are
    /// static readonly rather than const, so their values are read at run time instead of being
    /// copied into calling assemblies.
    /// </summary>
    public static class Icon
    {
        public static readonly string Account = "\uf4fe";
        public static readonly string Home = "\uf015";
        public static readonly string Ribbon = "\uf4d6";
        public static readonly string Hammer = "\uf6e3";
        public static readonly string Forum = "\uf086";
        public static readonly string ThumbsUp = "\uf164";
        public static readonly string Search = "\uf002";
        public static readonly string Downloads = "\uf381";
        public static readonly string Horn = "\uf0a1";
        public static readonly string Plus = "\uf067";
        public static readonly string ChevronLeft = "\uf053";
        public static readonly string ChevronRight = "\uf054";
        public static readonly string PlusCircle = "\uF055";
        public static readonly string MinusCircle = "\uF056";
        public static readonly string Edit = "\uF044";
        public static readonly string Trash = "\uF1F8";
        public static readonly string ChartBar = "\uF080";
        public static readonly string Save = "\uF0C7";
        public static readonly string Cancel = "\uF05E";
        public static readonly string Suitcase = "\uF0F2";
        public static readonly string DotCircle = "\uF8D9";
        public static readonly string Grouping = "\uf00a";
        public static readonly string Question = "\uf128";
        public static readonly string Settings = "\uf1de";
        public static readonly string Medal = "\uf5a2";
        public static readonly string List = "\uf03a";
        public static readonly string Left = "\uf104";
        public static readonly string Right = "\uf105";
        public static readonly string Info = "\uf05a";
        public static readonly string Filter = "\uf0b0";
        public static readonly string Times = "\uf00d";
        public static readonly string Heart = "\uf004";
        public static readonly string Bug = "\uf188";
        public static readonly string Email = "\uf1fa";
        public static readonly string Phone = "\uf879";
        public static readonly string Fax = "\uf1ac";
        public static readonly string Address = "\uf2bb";
        public static readonly string SignOut = "\uf2f5";
        public static readonly string SignIn = "\uf2f6";
        /// <summary>
        /// Holds the same code point as Grouping, so both draw the same glyph.
        /// </summary>
        public static readonly string TableHeader = "\uf00a";
        public static readonly string Share = "\uf1e0";
        public static readonly string Share2 = "\uf064";
        public static readonly string Rupee = "\uf156";
        public static readonly string Redo = "\uf01e";
        public static readonly string Undo = "\uf0e2";
        public static readonly string Upgrade = "\uf3bf";
        public static readonly string DoubleCheck = "\uf560";
        public static readonly string Help = "\uf059";
        public static readonly string Unlock = "\uf3c1";
        public static readonly string Tags = "\uf02c";
        public static readonly string Act = "\uf6d1";
        public static readonly string Bookmark = "\uf02e";
        public static readonly string Cog = "\uf013";
        public static readonly string Circle = "\uf111";
        public static readonly string Reader = "\uf5da";
        public static readonly string Exchange = "\uf0ec";
        public static readonly string BookOpen = "\uf518";
        public static readonly string Qrcode = "\uf029";

    }
}
