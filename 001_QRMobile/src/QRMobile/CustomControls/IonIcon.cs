/*
 * Holds named single-character strings as static readonly fields, which are read at run time and
 * so cannot serve where a compile-time constant is required.
 */
namespace QRMobile.CustomControls
{
    public static class IonIcon
    {
        /// <summary>
        /// Each value is one private-use Unicode character and shows correctly only in a font that
        /// defines that glyph.
        /// </summary>
        public static readonly string Unlocked = "\uf4c9";
        public static readonly string Tie = "\uf3c0";
        public static readonly string Settings = "\uf2ad";
        public static readonly string Print = "\uf3a5";
        public static readonly string Download = "\uf408";
        public static readonly string DownloadO = "\uf407";
        public static readonly string Act = "\uf229";
        public static readonly string Book = "\uf3e8";
        public static readonly string Timer = "\uf4c1";

    }
}
