using System.Linq;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;

namespace QRMobile.Tests
{
    /// <summary>The fillable forms job, typed into the app's pages against the replacement server.</summary>
    public class FormJobTests : HostTest
    {
        [Fact]
        public void A_form_from_the_server_is_checked_then_written_to_a_pdf_with_the_typed_values()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Forms");
            app.WaitFor("Application for leave (Form 1)"); // the page loads its list a moment after it opens
            app.Do("tap Application for leave (Form 1)");
            Assert.Contains("This field is required.", app.Do("tap Download Form"));
            app.Do("answer OK");
            app.Do("type name Ravi Kumar");
            app.Do("type designation Section Officer");
            app.Do("type days 5");
            var path = Regex.Match(app.Do("tap Download Form"), @"OPEN FILE (\S+\.pdf)").Groups[1].Value;
            using var pdf = PdfDocument.Open(path);
            var text = string.Concat(pdf.GetPages().Select(p => p.Text));
            Assert.Contains("RAVI KUMAR", text);
            Assert.Contains("SECTION OFFICER", text);
        }
    }
}
