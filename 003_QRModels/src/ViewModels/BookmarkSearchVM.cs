/*
 * Lists the items bookmarked on this device from the local content cache. It then narrows them in
 * memory by the view model's Keyword and Subject and hands the list to the shared search screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Taltevo.CommonTypes;

namespace ObvoRio.ViewModels
{
    /// <summary>The items bookmarked on this device, filtered by keyword and subject.</summary>
    public class BookmarkSearchVM : SearchVM<KeywordSearchCriteria, BookmarkedItemViewModel>
    {
        public BookmarkSearchVM() : base("Bookmarks", null, false, 1000)
        {
        }

        protected override async Task<IList<BookmarkedItemViewModel>> PerformSearch(KeywordSearchCriteria criteria)
        {
            var bookmarks = (await Plugins.ContentCache.GetBookmarked()).Select(m => new BookmarkedItemViewModel(m));
            // The criteria argument is never read; both filters come from the view model's own
            // properties. The keyword test is a case-insensitive substring match on the title, and
            // a null title gives null, which fails the >= 0 test and is dropped.
            if (!string.IsNullOrWhiteSpace(Keyword))
                bookmarks = bookmarks.Where(b => b.ContentTitle?.IndexOf(Keyword, System.StringComparison.OrdinalIgnoreCase) >= 0);
            // Subject is matched by exact, case-sensitive string equality on its name. For
            // example, a subject named "Tax" keeps only bookmarks whose Subject is exactly "Tax".
            if (Subject != null)
                bookmarks = bookmarks.Where(b => b.Subject == Subject.Name);
            return bookmarks.ToList();
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
        }
    }
}
