/*
 * Opens content sections as a signed-in trial user and checks the item counts and texts that the
 * screens show for the server's seed data. Each test starts at SignedIn's home page and navigates
 * by the labels and control names on the screen.
 */
namespace QRMobile.Tests
{
    /// <summary>The content jobs, typed into the app's pages against the replacement server.</summary>
    public class ContentJobTests : HostTest
    {
        [Fact]
        public void Choosing_a_subject_narrows_the_list_to_it()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("(5 items)", app.Do("go OM"));
            Assert.Contains("CCS (Pension) Rules", app.Do("tap btnFilter"));
            var list = app.Do("tap FR & SR");
            // Of the five OMs, only the two filed under FR & SR remain.
            Assert.Contains("(2 items)", list);
            Assert.Contains("Revision of rates of Dearness Allowance", list);
            // An item from another subject must be gone, not just pushed down the list.
            Assert.DoesNotContain("Child Care Leave", list);
        }

        [Fact]
        public void A_list_pages_on_filters_by_keyword_and_shows_the_empty_view()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("(20 items)", app.Do("go Announcements")); // a page of the server's 22
            // "more" on the list loads the next page, and item 22 shows that the last two were
            // added after the first 20.
            Assert.Contains("22. Weekly update 1:", app.Do("more ItemsListView"));
            app.Do("type keywordSearchBar edition");
            // Typing alone does not filter the list; the count is read from the screen after the
            // search bar is tapped.
            Assert.Contains("(1 items)", app.Do("tap keywordSearchBar"));
            app.Do("type keywordSearchBar nothing-like-this");
            Assert.Contains("(empty) Please modify your search criteria", app.Do("tap keywordSearchBar"));
        }

        [Fact]
        public void A_rule_opens_from_its_subject_with_its_decisions_and_a_linked_query()
        {
            using var app = SignedIn(OpenApp());
            // The Rules section offers a purchase to a trial user, while still listing subjects
            // that open.
            Assert.Contains("[Buy Now]", app.Do("go Rules"));
            Assert.Contains("1. Rule - 56", app.Do("tap FR & SR"));
            Assert.Contains("1. Notification amending FR 56", app.Do("tap Notifications")); // the subject's G.S.R. notifications
            app.Do("tap Rules");
            Assert.Contains("Every Government servant shall retire", app.Do("tap Rule - 56"));
            Assert.Contains("Retirement of medical officers", app.Do("tap GOI Decisions"));
            // Going back returns to the rule itself, so its linked query can be tapped in the
            // content.
            app.Do("back");
            Assert.Contains("Three months notice", app.Do("tap Notice period for retirement under FR 56")); // a link in the content
        }

        [Fact]
        public void A_bookmarked_item_is_listed_under_bookmarks_and_removed()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go OM");
            app.Do("tap Revision of rates of Dearness Allowance to Central Government employees");
            app.Do("tap Actions");
            // Bookmark is picked from the Actions alert; reopening the same item must then offer
            // Remove Bookmark instead.
            Assert.Contains("Content bookmarked", app.Do("answer Bookmark"));
            Assert.Contains("1. Revision of rates of Dearness Allowance", app.Do("go Bookmarks"));
            app.Do("tap Revision of rates of Dearness Allowance to Central Government employees");
            Assert.Contains("[Remove Bookmark]", app.Do("tap Actions"));
            Assert.Contains("Bookmark removed", app.Do("answer Remove Bookmark"));
        }

        [Fact]
        public void The_trial_plan_does_not_open_an_act()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Acts");
            app.Do("tap Right to Information Act");
            var screen = app.Do("tap Act - 6");
            Assert.Contains("Please upgrade your subscription to access this content!", screen);
            // The act's text must not appear alongside the upgrade message.
            Assert.DoesNotContain("Request for obtaining information", screen);
        }
    }
}
