/*
 * Builds a read-only score page from each question's answered and correct flags: a summary line, a
 * count line, and one line per question.
 */
using System.Collections.Generic;
using System.Linq;
using QRModels.Infrastructure;
using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>The score of an MCQ quiz: questions answered, answered right, and each question's result.</summary>
    public class QuizResults : ContentPageBase
    {
        public QuizResults(IList<MCQInfoMiniVM> questions, string subject)
        {
            Title = "Results - " + subject;
            var answered = questions.Count(q => q.IsAnswered);
            // Only answered questions can count as correct, so wrong is answered minus correct.
            // For example, 10 questions with 7 answered and 5 right give "Score: 5 of 10", wrong 2
            // and not answered 3.
            var correct = questions.Count(q => q.IsAnswered && q.IsCorrect);
            var stack = new StackLayout { Padding = 10 };
            stack.Children.Add(new Label { Text = $"Score: {correct} of {questions.Count}" });
            stack.Children.Add(new Label { Text = $"Answered: {answered}, wrong: {answered - correct}, not answered: {questions.Count - answered}" });
            foreach (var q in questions)
                stack.Children.Add(new Label { Text = $"{q.QNo}. {(!q.IsAnswered ? "not answered" : q.IsCorrect ? "right" : "wrong - " + q.CorrectAnswer)}" });
            Content = new ScrollView { Content = stack };
        }
    }
}
