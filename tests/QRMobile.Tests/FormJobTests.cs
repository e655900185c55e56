using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UglyToad.PdfPig;

namespace QRMobile.Tests
{
    /// <summary>The fillable forms job, typed into the app's pages against the replacement server.</summary>
    public class FormJobTests : HostTest
    {
        [Fact]
        public void A_form_from_the_server_applies_its_rules_then_writes_a_pdf_with_the_typed_values()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Forms");
            app.WaitFor("Application for leave (Form 1)"); // the page loads its list a moment after it opens
            app.Do("tap Application for leave (Form 1)");
            Assert.Contains("This field is required.", app.Do("tap Download Form"));
            app.Do("answer OK");
            app.Do("type name Ravi Kumar");
            app.Do("type designation Section Officer");
            // Over 30 days, the form's rule makes the reason field required.
            app.Do("type days 40"); // the form's rule: a reason is required for leave over 30 days
            // The required label must follow the empty reason entry, not some other field.
            Assert.Matches(@"reason Entry """".*\r?\n\s*Label ""This field is required.""", app.Do("tap Download Form"));
            app.Do("answer OK");
            app.Do("type days 5");
            // Waiting a full second lets the half-second re-read of the rules drop the reason
            // rule.
            Thread.Sleep(1000); // the form re-reads its rules half a second after a change
            // The PDF path is taken from the OPEN FILE line on the screen.
            var path = Regex.Match(app.Do("tap Download Form"), @"OPEN FILE (\S+\.pdf)").Groups[1].Value;
            using var pdf = PdfDocument.Open(path);
            var text = string.Concat(pdf.GetPages().Select(p => p.Text));
            // The PDF holds the typed values in capitals.
            Assert.Contains("RAVI KUMAR", text);
            Assert.Contains("SECTION OFFICER", text);
        }
    }
}
