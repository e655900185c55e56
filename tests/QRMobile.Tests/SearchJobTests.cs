/*
 * These tests drive the app with text commands ("go", "type", "tap", "back", "answer") through
 * app.Do, which returns the page text shown after each command, and then assert on that text.
 * Every test signs in on a new app run of its own. One test covers the keyword search: its count,
 * its result order, the type filter and opening a result. The two download tests find the saved
 * file's path in the "OPEN FILE" line that follows a tap, then read the file with PdfPig to check
 * its text.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;

namespace QRMobile.Tests
{
    /// <summary>Quick search and free downloads, typed into the app's pages against the replacement server.</summary>
    public class SearchJobTests : HostTest
    {
        [Fact]
        public void A_keyword_search_lists_each_type_newest_first_filters_by_type_and_opens_a_hit()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Search");
            app.Do("type keywordSearchBar the retirement of officers"); // "the" and "of" are stop words
            var all = app.Do("tap keywordSearchBar");
            Assert.Contains("(3 items)", all);
            // The pattern fixes the order of the three results, each one prefixed by the keyword
            // it matched; "|" is escaped because a regex would otherwise read it as alternation.
            Assert.Matches("1. retirement \\| FR 56: Date of retirement .*\\s+2. officers \\| Notification amending FR 56 .*\\s+3. retirement \\| Notice period", all);
            // The OM type filter cuts the three results down to the single notification.
            Assert.Contains("(1 items)", app.Do("tap OM"));
            Assert.Contains("G.S.R. 215(E)", app.Do("tap Notification amending FR 56 on retirement of medical officers"));
            app.Do("back");
            app.Do("tap All");
            // Typing no text empties the search bar, so searching again finds nothing.
            app.Do("type keywordSearchBar");
            Assert.Contains("(0 items)", app.Do("tap keywordSearchBar"));
        }

        [Fact]
        public void A_free_download_is_saved_as_a_pdf_and_opened()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("DA rates table 2024", app.Do("go FreeDownloads"));
            // Groups[1] holds the path that follows "OPEN FILE"; if the tap prints no such line
            // the path is empty and File.Exists fails.
            var opened = Regex.Match(app.Do("tap Leave rules at a glance"), @"OPEN FILE (\S+\.pdf)").Groups[1].Value;
            Assert.True(File.Exists(opened));
            using var pdf = PdfDocument.Open(opened);
            Assert.Contains("Leave rules at a glance", string.Concat(pdf.GetPages().Select(p => p.Text)));
        }

        [Fact]
        public void A_requested_download_is_listed_and_saved_as_a_pdf()
        {
            using var app = SignedIn(OpenApp());
            BuyOnServer(app, "com.example.referencelibrary.premium"); // the premium plan allows downloads
            app.Do("go OM");
            app.Do("tap Revision of rates of Dearness Allowance to Central Government employees");
            app.Do("tap Actions");
            Assert.Contains("Your download request has been registered", app.Do("answer Request Download"));
            app.Do("answer OK");
            app.Do("go Downloads");
            app.WaitFor("(1 items)"); // the page asks the server as it appears
            // This pattern needs an uppercase ".PDF" extension, unlike the one in the free
            // download test.
            var opened = Regex.Match(app.Do("tap \uf381"), @"OPEN FILE (\S+\.PDF)").Groups[1].Value; // the row's download icon
            using var pdf = PdfDocument.Open(opened);
            Assert.Contains("Dearness Allowance", string.Concat(pdf.GetPages().Select(p => p.Text)));
        }
    }
}
