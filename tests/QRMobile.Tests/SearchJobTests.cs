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
            Assert.Matches("1. retirement \\| FR 56: Date of retirement .*\\s+2. officers \\| Notification amending FR 56 .*\\s+3. retirement \\| Notice period", all);
            Assert.Contains("(1 items)", app.Do("tap OM"));
            Assert.Contains("G.S.R. 215(E)", app.Do("tap Notification amending FR 56 on retirement of medical officers"));
            app.Do("back");
            app.Do("tap All");
            app.Do("type keywordSearchBar");
            Assert.Contains("(0 items)", app.Do("tap keywordSearchBar"));
        }

        [Fact]
        public void A_free_download_is_saved_as_a_pdf_and_opened()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("DA rates table 2024", app.Do("go FreeDownloads"));
            var opened = Regex.Match(app.Do("tap Leave rules at a glance"), @"OPEN FILE (\S+\.pdf)").Groups[1].Value;
            Assert.True(File.Exists(opened));
            using var pdf = PdfDocument.Open(opened);
            Assert.Contains("Leave rules at a glance", string.Concat(pdf.GetPages().Select(p => p.Text)));
        }
    }
}
