namespace QRMobile.Tests
{
    /// <summary>The start, run as a user runs it (see <see cref="HostTest"/>).</summary>
    public class AppStartTests : HostTest
    {
        [Fact]
        public void Start_asks_for_sign_in_then_shows_the_servers_counts_and_restores_the_session_next_time()
        {
            // The first run has an empty data folder, so it starts at the sign-in page.
            var first = RunApp("show");
            Assert.Contains("== Sign In (LoginPage) ==", first);

            var signedIn = RunApp(
                "tap SIGN UP", "type Title Mr.", "type Name Ravi Kumar", "type EmailAddress ravi@example.com",
                "type Password secret123", "type ConfirmPassword secret123", "tap TermsAccepted", "tap Send Confirmation Email",
                "answer OK", "type txtLogin ravi@example.com", "type txtPwd secret123", "tap LOG IN", "tap btnCancel", "show");
            Assert.Contains("Thank you for signing up", signedIn);
            Assert.Contains("(HomePage) ==", signedIn);
            Assert.Contains("| 5 | Office Memorandums", signedIn); // the seed's five OMs, counted by the server

            // This run shares the data folder of the earlier runs (same test instance), so the
            // saved session skips sign-in.
            var next = RunApp("tap btnCancel", "show", "go OM", "tap btnFilter");
            Assert.DoesNotContain("(LoginPage)", next);
            Assert.Contains("| 3 | Case Laws", next);
            Assert.Contains("| FR & SR", next); // a subject of seed.json, as QR.Initialize's subject search loaded it
        }
    }
}
