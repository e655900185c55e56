using System.Collections.Generic;
using Telerik.Windows.Documents.Fixed.Model.Navigation;

namespace QRMobile.Views.Cloudbooks
{
    /// <summary>A PDF bookmark as the bookmarks tree shows it: its title and its child bookmarks.</summary>
    public class Item
    {
        public Item(BookmarkItem bookmark)
        {
            BMItem = bookmark;
        }

        public BookmarkItem BMItem { get; }

        public string Title => BMItem.Title;

        public IList<Item> Children { get; set; } = new List<Item>();
    }
}
