/*
 * Bookmarks list picked by the Entity string, with no EType assigned.
 */
using OMTypes;

namespace QRMobile.Views
{
    public class BookmarksPage : EntityListPage
    {
        public BookmarksPage()
        {
            Entity = "Bookmarks";
            Title = "Bookmarks";
        }
    }
}
