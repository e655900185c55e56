/*
 * Drives the app's hologram, query, CGHS and e-book pages through typed commands. It uses
 * HostTest's BuyOnServer, ServerClient and ServerLines to change and inspect the server alongside
 * the app. The query test has the publisher answer through the server's API, then checks the app's
 * list for the change.
 */
using System.Text.RegularExpressions;

namespace QRMobile.Tests
{
    /// <summary>Validating a hologram, Ask Taltevo, CGHS hospitals, e-books and news, typed into the app's pages.</summary>
    public class ReferenceServiceJobTests : HostTest
    {
        [Fact]
        public void A_hologram_code_is_checked_by_the_server_and_a_genuine_one_shows_the_popup()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go ValidateHB");
            // This code is refused with an alert, which "answer OK" dismisses.
            app.Do("type uniqueCode HB10000000000009");
            Assert.Contains("The code you have typed is invalid", app.Do("tap btnValidate"));
            app.Do("answer OK");
            app.Do("type uniqueCode hb10000000000001"); // the entry's mask makes it HB10-0000-0000-0001
            Assert.Contains("Your book is Genuine", app.Do("tap btnValidate"));
            // Exactly one validation line is logged, and it carries the masked, dashed form of the
            // code.
            Assert.Equal(1, ServerLines("[coupon] hologram HB10-0000-0000-0001 validated"));
        }

        [Fact]
        public async System.Threading.Tasks.Task A_query_needs_a_plan_and_the_terms_then_is_listed_and_opens_once_answered()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Queries");
            Assert.Contains("Upgrade Required", app.Do("tap Ask a Question")); // the trial plan has no Ask Taltevo
            app.Do("answer No, Later");
            // Buying the basic product on the server gives the account a plan that allows Ask a
            // Question.
            BuyOnServer(app, "com.example.referencelibrary.basic");
            app.Do("go Queries");
            app.Do("tap Ask a Question");
            app.Do("type Your Designation Section Officer");
            app.Do("type Your Department Finance");
            app.Do("type Subject of your query FR & SR");
            app.Do("tap radioButton3");
            app.Do("type Type your query (4000 characters limit) Is the annual increment due during earned leave drawn from the date it falls due?");
            // Submit first opens the terms page. The query is sent only after Agree.
            Assert.Contains("(AskTaltevoTermsPage)", app.Do("tap Submit Query"));
            Assert.Contains("Your Query was submitted successfully", app.Do("tap Agree"));
            // The row for the new query reads "AT" plus digits, then Pending Approval. The regex
            // takes that ticket number.
            var ticket = Regex.Match(app.Do("tap refreshView"), @"(AT\d+) \| .* \| Pending Approval").Groups[1].Value;
            Assert.NotEmpty(ticket);

            using var http = ServerClient(); // the publisher answers it
            (await http.PostAsync("api/enews/AskTaltevo/SubmitReply", Json(new { TicketNo = ticket, Reply = "Yes.", FormattedReplyHTML = "<p>Yes.</p>" }))).EnsureSuccessStatusCode();

            // After the reply, refreshing shows the same ticket as Answered.
            Assert.Matches(ticket + @" \| .* \| Answered", app.Do("tap refreshView"));
            Assert.Contains("(AskTaltevoContentPage)", app.Do("tap " + ticket));
            app.Do("back");
            Assert.Contains("(AskTaltevoContentPage)", app.Do("pick CollectionView 1")); // choosing the row opens it too
        }

        [Fact]
        public void Choosing_a_city_lists_its_hospitals_from_the_server()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go CGHS");
            // Delhi is listed with a count of 2. Tapping it shows only its own hospitals.
            app.WaitFor("Delhi | 2");
            var screen = app.Do("tap Delhi");
            Assert.Contains("Capital Cancer Institute | 21 Lodhi Road", screen);
            Assert.DoesNotContain("Sri Ramana Hospital", screen);
        }

        [Fact]
        public void A_news_issue_downloads_and_opens_with_its_bookmarks_and_a_book_not_bought_is_refused()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Cloudbooks");
            app.WaitFor("[Download]");
            Assert.Contains("Kindly purchase this cloudbook", app.Do("tap Download")); // the e-book, not the free issue
            app.Do("go News");
            // The free March issue first downloads, then offers Read Now.
            app.WaitFor("Mar-2024 | [Download]");
            app.Do("tap Download");
            app.WaitFor("[Read Now]");
            Assert.Contains("PDF page 1 of 2", app.Do("tap Read Now"));
            // Tapping the logo lists the issue's bookmarks. Choosing the second bookmark jumps to
            // PDF page 2.
            Assert.Contains("2. Part 2 of Swamy's News March 2024", app.Do("tap mellelix_logo.png"));
            Assert.Contains("PDF page 2 of 2", app.Do("tap Part 2 of Swamy's News March 2024, edition 2024-03"));
        }
    }
}
