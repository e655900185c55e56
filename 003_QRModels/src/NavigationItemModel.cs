/*
 * Data holder for a navigation entry: a title, text, image paths and an icon glyph, with no
 * behavior.
 */
using System.Collections.Generic;

namespace QRModels.ViewModels
{
    public class NavigationItemModel
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public IEnumerable<string> ImagePaths { get; set; }
        public string IconGlyph { get; set; }
    }
}
