/*
 * Each test drives the app by typed commands ("go", "tap", "push", "type") through HostTest's
 * OpenApp, SignedIn, Do and WaitFor, and checks the screen text that comes back. Every test opens
 * its own app. The theme test opens a second app to show that a setting outlives the first one.
 */
namespace QRMobile.Tests
{
    /// <summary>Settings, the information and support pages, notifications and the UWP start, typed into the app.</summary>
    public class InfoJobTests : HostTest
    {
        [Fact]
        public void The_chosen_theme_is_kept_and_applied_at_the_next_start()
        {
            // The first app is disposed before the second opens, so the second can only show Dark
            // if the choice was stored outside the first app.
            using (var app = SignedIn(OpenApp()))
            {
                Assert.Contains("2. Light [off]", app.Do("go Settings"));
                Assert.Contains("2. Dark [on]", app.Do("tap theme"));
            }
            using var again = OpenApp();
            // The second start does not go through SignedIn, so the test waits for the OTP entry
            // page and dismisses it with btnCancel before opening Settings.
            again.WaitFor("(OTPEntryPage)");
            again.Do("tap btnCancel");
            Assert.Contains("2. Dark [on]", again.Do("go Settings"));
        }

        [Fact]
        public void About_FAQ_terms_and_contact_pages_show_their_content()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("aboutView WebView html: Pocket Reference Library", app.Do("go About"));
            Assert.Contains("faqView WebView html: Frequently asked questions", app.Do("go FAQ"));
            Assert.Contains("termsContent WebView", app.Do("go Terms"));
            // Contact lists Subscription as its second topic. Tapping it and then one of its
            // questions shows that question's answer as HTML.
            Assert.Contains("2. Subscription", app.Do("go Contact"));
            app.Do("tap Subscription");
            Assert.Contains("html: Open Subscription and choose a plan", app.Do("tap Upgrading your plan"));
        }

        [Fact]
        public void Report_an_issue_composes_a_mail_to_support_with_the_logs()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Report");
            Assert.Contains("EMAIL to support@swamypublishers.example: Brivetro Publishers App Issue (1 attachment(s))", app.Do("tap Send Email to Support"));
        }

        [Fact]
        public void A_pushed_notification_is_listed_in_alerts_and_opens_its_item()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("No alerts yet", app.Do("go Alerts"));
            // The push command takes "key=value" pairs separated by "; " and returns the alerts
            // screen. The link is what tapping the alert opens later.
            var alerts = app.Do("push title=DA revised; body=DA raised to 50%; link=garvivik://view/om/1001");
            Assert.Contains("1. DA revised | DA raised to 50%", alerts);
            Assert.DoesNotContain("No alerts yet", alerts);
            Assert.Contains("2. ", app.Do("push link=garvivik://view/om/1002")); // a notification with no title or body is listed too
            app.Do("tap DA revised");
            app.WaitFor("Revision of rates of Dearness Allowance to Central Government employees (EntityContent)");
        }

        [Fact]
        public void The_UWP_start_opens_its_shell_and_home()
        {
            // "--uwp" selects the UWP start, whose home shows a flyout with Home and Logout next
            // to the content list.
            using var app = SignedIn(OpenApp("--uwp"));
            var home = app.Do("show");
            Assert.Contains("flyout: Home | Logout", home);
            Assert.Contains("| Office Memorandums", home);
        }
    }
}
