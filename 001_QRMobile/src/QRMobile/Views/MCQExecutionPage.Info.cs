/*
 * Backs the MCQ execution page with a nested view model holding the subject, mode, question list,
 * current carousel item and answer-reveal flag, with derived flags for binding. The ShowAnswers
 * and CurrentItem setters raise change notices for the properties that depend on them. LoadMore
 * fetches the questions, logs feature access, then positions the carousel on the main thread and
 * clears the busy flag.
 */
using Serilog;
using QRMobile.ViewModels;
using QRModels.ViewModels;
using QRTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ObvoRio.Mobile.ViewModels;
using Taltevo.CommonTypes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRModels.ViewModels.Infrastructure;
using ObvoRio.ViewModels.Infrastructure;
using QRModels.Infrastructure;
using OMTypes;
using ObvoRio.ViewModels;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MCQExecutionPage : ContentPageBase
    {
        public new class Info : BaseViewModelX
        {
            private bool _showAnswers;

            /// <summary>
            /// Reads SubjectVM.Name, so SubjectVM must be set before anything reads the title.
            /// </summary>
            public string TitleX => "MCQ - " + SubjectVM.Name + " - " + ModeStr;

            public IMCQSubject SubjectVM { get; set; }
            private IList<MCQInfoMiniVM> _questions;
            public IList<MCQInfoMiniVM> Questions { get => _questions; set => SetProperty(ref _questions, value); }
            
            public Mode Mode { get; set; }
            public string ModeStr => Mode.ToString() + " Mode" ;
            public bool IsTestMode => Mode == Mode.Quiz;
            public bool IsLearnMode => Mode == Mode.Learn;
            public bool CanValidate => !ShowAnswers;
            /// <summary>
            /// True only in Quiz mode with every question answered; for example, 9 of 10 answered
            /// gives false.
            /// </summary>
            public bool CanSubmit => IsTestMode && AllAnswered;
            /// <summary>
            /// A null list gives false, while an empty list gives true because All over no items is
            /// true.
            /// </summary>
            public bool AllAnswered => Questions != null && Questions.All(q=> q.IsAnswered);
            public ICommand ChoiceSelected { get; set; }
            public ICommand BookmarkCommand { get; set; }

            public bool ShowAnswers
            {
                get => _showAnswers;
                set
                {
                    SetProperty(ref _showAnswers, value);
                    // CanValidate and HasDetails are computed from ShowAnswers and have no
                    // setters, so their change notices are raised here.
                    OnPropertyChanged("CanValidate");
                    OnPropertyChanged("HasDetails");
                }
            }

            private MCQInfoMiniVM _currentItem;

            public MCQInfoMiniVM CurrentItem
            {
                get => _currentItem; 
                set
                {
                    SetProperty(ref _currentItem, value);
                    OnPropertyChanged("CurrentItem");
                    // These flags all read CurrentItem, so binding must re-query them whenever the
                    // item changes.
                    OnPropertyChanged("HasReference");
                    OnPropertyChanged("HasExplanation");
                    OnPropertyChanged("CanValidate");
                    OnPropertyChanged("HasDetails");
                }
            }

            public bool HasReference => CurrentItem != null && CurrentItem.HasReference;
            public bool HasExplanation => CurrentItem != null && CurrentItem.HasExplanation;
            /// <summary>
            /// True only while answers are shown and the current item has a reference or an
            /// explanation.
            /// </summary>
            public bool HasDetails => (HasReference && ShowAnswers) || ( HasExplanation && ShowAnswers);
            /// <summary>
            /// AllAnswered depends on each question's IsAnswered, which this class does not
            /// observe, so Refresh re-raises the flags built on it.
            /// </summary>
            public void Refresh()
            {
                OnPropertyChanged("CanSubmit");
                OnPropertyChanged("CanValidate");
            }

        }

        async Task LoadMore(IMCQSubject model, Mode mcqMode)
        {
            // The same list is stored on both the page and the view model.
            Questions = VM.Questions = await GetQuestions(model, mcqMode);

            await QR.Instance.LogFeatureAccess("MCQ",
                new FeatureContext()
                {
                    Entity = "MCQ",
                    Title = string.Format("MCQ - {0}", mcqMode),
                    ID = VM.SubjectVM.ID,
                    SubjectID = VM.SubjectVM.ID,
                    SubjectName = VM.SubjectVM.Name,
                    CurrentPlan = SubscriptionManager.Instance.Scheme.ToString()
                });

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // The device key is per subject and holds the PID of the last question as a
                    // string.
                    var lastMCQ = QR.Instance.Plugins.Device.Get(string.Format("LastMCQ-{0}", VM.SubjectVM.ID));

                    // Starts at the first question, which is replaced below only when every resume
                    // condition holds.
                    carouselView.CurrentItem = VM.Questions.First();

                    // Short-circuit order means the dialog appears only in Learn mode and only
                    // when a saved value exists.
                    if (!string.IsNullOrEmpty(lastMCQ) &&
                       VM.Mode == Mode.Learn &&
                       await QR.Instance.Alert.Confirm("Confirm", "Do you want to start from where you left last time ?", "Yes", "No") == true)
                    {
                        // Falls back to the first question when no question matches the saved PID.
                        carouselView.CurrentItem = VM.Questions.SingleOrDefault(q => q.Model.PID == long.Parse(lastMCQ)) ?? VM.Questions.First();
                    }
                }
                finally
                {
                    // Runs even if the lookup, parse or dialog throws.
                    carouselView.IsScrollAnimated = true;
                }

                // Placed outside the finally, so busy is cleared only when the block completes
                // without an exception.
                VM.IsBusy = false;
            });
        }
    }
}
