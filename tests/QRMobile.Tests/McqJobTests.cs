namespace QRMobile.Tests
{
    /// <summary>MCQ practice typed into the app's pages against the replacement server.</summary>
    public class McqJobTests : HostTest
    {
        [Fact]
        public void Chapter_lists_subjects_learn_opens_an_explanation_and_the_quiz_scores_the_answers()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go MCQ");
            app.WaitFor("Service Matters");
            app.Do("tap Service Matters");
            // The subject lists its chapters with their question counts, and both must appear.
            Assert.Contains("FR & SR (2)", app.WaitFor("CCS (Pension) Rules (2)"));
            Assert.Contains("ALERT Purchase: Please upgrade your plan to use this feature.", app.Do("tap Quiz")); // the random test: not on the trial plan
            app.Do("answer OK");
            app.Do("tap Learn");
            app.WaitFor("retires at the age of");
            var learn = app.Do("tap 58 years");
            Assert.Contains("- 58 years | PathColor=IndianRed", learn); // a chosen choice is marked right or wrong
            Assert.DoesNotContain("BackgroundColor=LightGreen", learn);
            Assert.DoesNotContain("View Explanation", learn);
            // Carriage returns are dropped so the "\n" in the match holds whatever line ending the
            // screen text uses.
            Assert.Contains("BackgroundColor=LightGreen | - 60 years\n", app.Do("tap showAnswers").Replace("\r", "")); // the right answer, shown
            Assert.Contains("BackgroundColor=LightGreen | - 60 years | PathColor=LimeGreen", app.Do("tap 60 years"));
            Assert.Contains("sixty years", app.Do("tap View Explanation"));
            app.Do("back");
            app.Do("back");
            app.Do("tap Quiz #2"); // FR & SR, its two questions in random order: one answered right, one wrong
            var screen = app.WaitFor("CollectionView (4 items)"); // the questions load after the page opens
            for (var i = 0; i < 2; i++)
            {
                // The order is random, so the tap depends on the question on screen. "60 years" is
                // right and "42%" is wrong, which gives a score of 1 of 2.
                screen = app.Do(screen.Contains("retires at the age of") ? "tap 60 years" : "tap 42%");
                Assert.DoesNotContain("BackgroundColor=LightGreen", screen); // no answer shown before Submit
            }
            // Before Submit a chosen choice is marked Orange, not with a right or wrong colour.
            Assert.Contains("PathColor=Orange", screen);
            var results = app.Do("tap Submit");
            Assert.Contains("Score: 1 of 2", results);
            Assert.Contains("wrong - 50%", results);
        }
    }
}
