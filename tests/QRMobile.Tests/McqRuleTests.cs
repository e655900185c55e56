/*
 * Checks how MCQ answers are scored and how the plan limits MCQ subjects and random tests. It uses
 * the static session and SignIn from the other part of this partial class, so each SignIn replaces
 * the plan for every check after it.
 */
using System.Threading.Tasks;
using ObvoRio.ViewModels;
using OMTypes;
using QRModels.Infrastructure;
using QRModels.ViewModels;

namespace QRMobile.Tests;

// MCQ scoring and the plan's MCQ limits, through 003's own view models (the setup is QRModelsRuleTests').
public partial class QRModelsRuleTests
{
    [Fact]
    public void Mcq_question_is_right_only_when_a_chosen_choice_is_an_answer()
    {
        // A is wrong, and B and C are both answers. So CorrectAnswer joins the answer choices in
        // order as "B, C".
        var q = new MCQInfoMiniVM(new MCQInfoMini { Choices = new() { new() { Choice = "A" }, new() { Choice = "B", IsAnswer = true }, new() { Choice = "C", IsAnswer = true } } });
        Assert.False(q.IsAnswered);
        q.Choices[0].IsSelected = true;
        Assert.Equal((true, false, "B, C"), (q.IsAnswered, q.IsCorrect, q.CorrectAnswer));
        q.Choices[0].IsSelected = false;
        // Choosing only C, one of the two answers, is enough to make the question correct.
        q.Choices[2].IsSelected = true;
        Assert.True(q.IsCorrect);
    }

    [Fact]
    public async Task Mcq_subject_opens_by_plan_or_when_free_and_the_random_test_needs_its_plan()
    {
        // IAP is a JSON string. The paid one names an MCQ purchase reference, and "{}" names none,
        // which makes the subject free.
        MCQSubjectViewModel Subject(string iap) => new(null) { Subject = new SubjectInfoViewModel(new() { ID = 5, IAP = iap }) };
        const string paid = "{\"MCQ\":{\"IAPRef\":\"x.mcq\",\"AccessDays\":30}}";
        var random = new MCQAllSubjectsViewModel(null);
        // Scheme 4 is the trial plan. MCQs are enabled, so the paid subject opens, but the random
        // test is not enabled and CheckAccess throws NoOpException.
        SignIn(4, new() { MCQAccess = new() { IsEnabled = true } });
        Assert.True(Subject(paid).IsAccessible);
        await Assert.ThrowsAsync<NoOpException>(random.CheckAccess); // random tests are not in the plan
        SignIn(3, new() { MCQAccess = new() { IsRandomTestEnabled = true } });
        // On scheme 3 with MCQs disabled, the paid subject is closed while the free one ("{}")
        // still opens.
        Assert.Equal((false, true), (Subject(paid).IsAccessible, Subject("{}").IsAccessible));
        await Assert.ThrowsAsync<NoOpException>(random.CheckAccess); // MCQs not in the plan and none bought
        SignIn(3, new() { MCQAccess = new() { IsEnabled = true, IsRandomTestEnabled = true } });
        await random.CheckAccess();
    }
}
