/*
 * Shows a subject's multiple-choice questions in a carousel, loaded in Learn or Quiz mode once the
 * page is on screen. It reopens the question last viewed for that subject and saves the current
 * question whenever the carousel moves. Both use a device key of the form "LastMCQ-{subject ID}"
 * that holds the question's PID as a string. A tapped choice clears the question's other
 * selections and recolours its choices, and in quiz mode it moves on to the next question.
 * Favourites, navigation buttons, explanations and submission to the results page work through the
 * question shown.
 */
using Plugin.InAppBilling;
using QRModels;
using QRModels.Infrastructure;
using QRTypes.XQRM;
using QRUtilities.Core.ObjectModel;
using ObvoRio.ViewModels;
using Rg.Plugins.Popup.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MCQExecutionPage : ContentPageBase
    {
        /// <summary>Learn shows the answers; Quiz scores them.</summary>
        public enum Mode
        {
            Learn,
            Quiz
        }

        private IList<MCQInfoMiniVM> Questions { get; set; }

        /// <summary>
        /// The View Model
        /// </summary>
        private Info VM { get; set; }

        /// <param name="model">The subject.</param>
        /// <param name="mcqMode">The mcq mode</param>
        public MCQExecutionPage(IMCQSubject model, Mode mcqMode)
        {
            InitializeComponent();

            // IsBusy starts true and is cleared only after the questions are loaded and a current
            // item is chosen.
            this.VM = new Info()
            {
                SubjectVM = model,
                Mode = mcqMode,
                IsBusy = true,
            };

            this.VM.ChoiceSelected = new ObvoRio.Infrastructure.QRDelegateCommand(OnTapped);
            this.VM.BookmarkCommand = new ObvoRio.Infrastructure.QRDelegateCommand(OnMCQBookmarked);

            this.carouselView.CurrentItemChanged += CarouselView_CurrentItemChanged;
            this.carouselView.ScrollToRequested += CarouselView_ScrollToRequested;
            this.carouselView.Scrolled += CarouselView_Scrolled;
            this.carouselView.IsScrollAnimated = false;

            this.BindingContext = this.VM;

            // Loading is queued on the main thread so the constructor returns first. If
            // GetQuestions throws, the error is logged and alerted, and the method returns with
            // Questions unset and IsBusy still true.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    this.Questions = await GetQuestions((IMCQSubject)model, mcqMode);
                }
                catch (Exception ex)
                {
                    ObvoRio.ViewModels.QR.Instance.Logger.Error(ex, ex.Message);
                    ObvoRio.ViewModels.QR.Instance.Alert.Error("Error", ex.Message);
                    return;
                }
                this.VM.Questions = this.Questions;

                // Defaults to the first question. It is null for an empty list.
                var lastMcq = this.Questions.FirstOrDefault();
                try
                {
                    var key = $"LastMCQ-{this.VM.SubjectVM.ID}";
                    var val = this.VM.Device.Get(key);

                    if (val != null)
                    {
                        // The stored value is compared with each PID's string form. If no question
                        // matches, the first question is kept, and any exception while reading the
                        // key also leaves it in place.
                        lastMcq = this.Questions.FirstOrDefault(q => String.Equals(q.Model.PID?.ToString(), val)) ?? lastMcq;
                    }
                }
                catch
                {

                }

                this.VM.CurrentItem = lastMcq;
                this.VM.IsBusy = false;
            });
        }

        private void OnMCQBookmarked(object obj)
        {
            // Flips the current question's favourite state in MCQManager, shows a toast, and sets
            // IsBookmarked to match.
            if (Current.IsBookmarked == true)
            {
                MCQManager.Instance.RemoveFavourite(Current.Model.PID.Value);
                ObvoRio.ViewModels.QR.Instance.Alert.LongToast("Favourites", "Question removed from favourites");
                Current.IsBookmarked = false;
            }
            else
            {
                MCQManager.Instance.AddFavourite(Current.Model.PID.Value);
                ObvoRio.ViewModels.QR.Instance.Alert.LongToast("Favourites", "Question added to favourites");
                Current.IsBookmarked = true;
            }
        }

        private void CarouselView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
        }

        private void CarouselView_ScrollToRequested(object sender, ScrollToRequestEventArgs e)
        {

        }

        public MCQInfoMiniVM Current
        {
            get { return this.carouselView.CurrentItem as MCQInfoMiniVM; }
        }

        public int Index
        {
            // IndexOf gives -1 when Current is null or not in Questions. Next and Previous handle
            // that value.
            get { return this.Questions.IndexOf(this.Current); }
        }

        /// <summary>
        /// Saves the PID of the current question under the subject's key, so reopening the page
        /// returns to it.
        /// </summary>
        private void CarouselView_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
             this.Current.IsBookmarked = true;

          ObvoRio.ViewModels.QR.Instance.Plugins.Device.Store($"LastMCQ-{VM.SubjectVM.ID}", this.Current.Model.PID.ToString());

            if (e.CurrentItem is MCQInfoMiniVM currentQuestion)
            {
                this.VM.CurrentItem = currentQuestion; ;
            }
        }

        async Task<IList<MCQInfoMiniVM>> GetQuestions(IMCQSubject model, Mode mode)
        {
            switch (mode)
            {
                case Mode.Learn: return await MCQManager.Instance.Learn(model.ID);
                case Mode.Quiz: return await MCQManager.Instance.Test(model.ID);

                // Any value other than Learn or Quiz yields null.
                default: return null;
            }
        }

        private void OnTapped(object parameter)
        {
            var mcqAnswer = parameter as MCQAnswerInfoVM;

            //problem is that each question can have multiple choice 
            //as result we cannot control by setting just one of them, because it will be affected in other questions
            //for this reason we need to unselect all current first the select the one 

            foreach (var choice in Current.Choices)
            {
                choice.IsSelected = false;
            }

            // Only after every choice is cleared is the tapped one set, so a question has one
            // selection at most.
            mcqAnswer.IsSelected = true;
            MarkChoices(Current.Choices);

            VM.Refresh();

            // In quiz mode a selection moves on by itself. In learn mode the page stays so the
            // colours can be seen.
            if (VM.IsTestMode)
                Next();

        }

        private void showAnswers_Toggled(object sender, ToggledEventArgs e)
        {
          VM.ShowAnswers = e.Value;
          // ShowAnswers changes the marking of every question, so all choices are re-marked.
          // Before loading, Questions is null and nothing is marked.
          if (Questions != null) MarkChoices(Questions.SelectMany(q => q.Choices));
        }

        /// <summary>Marks choices as LoadDataTemplate's triggers meant: with answers shown, the right one;
        /// in learn mode, a chosen one right (green) or wrong (red); in test mode, the chosen one (orange).</summary>
        private void MarkChoices(IEnumerable<MCQAnswerInfoVM> choices)
        {
            foreach (var choice in choices)
            {
                // For example, in learn mode with answers hidden, picking a wrong choice gives
                // IsCorrect false and IndianRed, and picking the answer gives IsCorrect true and
                // LimeGreen. In quiz mode a picked answer is Orange and counts as correct only
                // while answers are shown.
                choice.IsCorrect = choice.Model.IsAnswer && (VM.ShowAnswers || VM.IsLearnMode && choice.IsSelected);
                choice.ChoiceColor = !choice.IsSelected ? System.Drawing.Color.Empty : VM.IsTestMode ? System.Drawing.Color.Orange
                    : choice.Model.IsAnswer ? System.Drawing.Color.LimeGreen : System.Drawing.Color.IndianRed;
            }
        }

        private void Next()
        {
            var current = Current;
            var index = this.Index;

            // Clamped to the last index. With 10 questions at index 9, next is 9, so nothing
            // scrolls. At index -1, next is 0 and the carousel goes to the first question.
            var next = Math.Min(index + 1, Questions.Count - 1);

            if (next > index)
                this.carouselView.ScrollTo(next, position: ScrollToPosition.Center);
        }

        private void Previous()
        {
            var current = Current;
            var index = this.Index;

            // Clamped to 0. At index 0, previous stays 0 and nothing scrolls.
            var previous = Math.Max(index - 1, 0);

            if (previous < index)
                this.carouselView.ScrollTo(previous, -1, ScrollToPosition.Center);
        }

        private async void btnValidate_Clicked(object sender, EventArgs e)
        {
            // Validation needs a selected choice on the current question before it advances.
            if (!Current.Choices.Any(c => c.IsSelected))
            {
                await DisplayAlert("Validate", "Please select a choice", "Ok");
                return;
            }

            Next();
        }

        private void RadButton_Clicked(object sender, EventArgs e)
        {
            Previous();
        }

        private void nextButton_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        private void OnCurrencyClicked(object sender, EventArgs e)
        {
            // Picks the first question, in list order, that has a PID, is a favourite and has a
            // higher QNo than the current one. If none qualifies, the carousel stays where it is.
            var q = VM.Questions.FirstOrDefault(x => x.Model.PID.HasValue && MCQManager.Instance.IsFavourite(x.Model.PID.Value) && x.QNo > this.Current.QNo);

            if (q != null)
            {
                this.carouselView.CurrentItem = q;
            }
        }


        private void OnGoToQuestion(object sender, EventArgs e)
        {
        }

        private async void btnSubmit_Clicked(object sender, System.EventArgs e)
        {
            // The results page gets the whole question list with its selections, along with the
            // subject name.
            var pg = new QuizResults(this.VM.Questions, this.VM.SubjectVM.Name);

            await Shell.Current.Navigation.PushAsync(pg);
        }

        private async void Explanation_Tapped(object sender, System.EventArgs e)
        {
            // When there is no current item or its explanation is empty, a toast is shown instead
            // of a page.
            var exp = this.VM.CurrentItem?.Explanation;

            if (!string.IsNullOrEmpty(exp))
            {
                await this.Navigation.PushAsync(new ExplanationPage(exp));
            }
            else
            {
                ObvoRio.ViewModels.QR.Instance.Plugins.Alert.LongToast("Information", "Content not available");
            }

        }

        private ILoggingService Log
        { get { return ObvoRio.ViewModels.QR.Instance.Logger; } }

        private async void refNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The web view's own navigation is cancelled. The link is opened through
            // EntityContent.Show on a worker thread, and the busy state is set around the call.
            e.Cancel = true;
            string url = e.Url;

            try
            {
                this.SetBusy(true);

                await Task.Run(async () =>
                {
                    await EntityContent.Show(url);

                });
            }
            catch (Exception ex)
            {
                // Failures are only logged at debug level. The finally block always clears the
                // busy state.
                Log.Debug(ex.ToString());
            }
            finally
            {
                SetBusy(false);
            }
        }

 
        private void first_Clicked(object sender, EventArgs e)
        {
            // With an empty list, first is null and the carousel does not move.
            var first = VM.Questions.FirstOrDefault();
            if (first != null)
            {
                this.carouselView.CurrentItem = first;
            }
        }
    }
}
