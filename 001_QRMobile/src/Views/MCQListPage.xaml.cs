/*
 * Shows the MCQ subjects that belong to one chapter and lets the user open each one in Learn or
 * Quiz mode. The constructor subscribes to the MCQ-initialized event. If the manager is already
 * initialized it loads at once; otherwise it shows a toast and waits for the event. Loading
 * filters the manager's subjects by ChapterID, makes that list the binding context and sets
 * IsLoaded. Both commands check access before pushing an MCQExecutionPage: a ContentException
 * becomes an alert, and a NoOpException is only logged.
 */
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using QRModels.Infrastructure;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MCQListPage : ContentPageBase
    {
        /// <summary>
        /// Backing field for IsLoaded, whose setter raises a change notification named "IsLoaded".
        /// </summary>
        public bool _isLoaded = false;

        public IList<IMCQSubject> Subjects { get; private set; }
        public short ChapterID { get; private set; } = 1;
        public bool IsLoaded
        {
            get { return _isLoaded; }
            private set
            {
                _isLoaded = value; OnPropertyChanged("IsLoaded");
            }
        }

        public MCQListPage(short chapterID = 1)
        {
            ChapterID = chapterID;
            InitializeComponent();
            // The bound command parameter reaches the handler as its object argument.
            LearnCommand = new QRDelegateCommand(new Action<object>(btnLearn_Clicked));
            QuizCommand = new QRDelegateCommand(new Action<object>(btnQuiz_Clicked));

            // Subscribing before the IsInitialized check means an initialization that finishes
            // after the check still raises the event this page hears.
            GlobalEventManager.Instance.OnMCQInitialized += Instance_SubjectsLoaded;
            if (MCQManager.Instance.IsInitialized)
            {
                Instance_SubjectsLoaded();
            }
            else
            {
                QR.Instance.Alert.LongToast("MCQ", "Initializing MCQ... Please wait");
            }
        }

        /// <summary>
        /// Runs on the main thread because it replaces BindingContext and raises property changes.
        /// For example, with ChapterID 2, only subjects whose ChapterID is 2 are kept, and an empty
        /// match gives an empty list.
        /// </summary>
        private async void Instance_SubjectsLoaded()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                this.Subjects = MCQManager.Instance.Subjects.Where(s => s.ChapterID == this.ChapterID).ToList();
                this.BindingContext = Subjects;
                this.IsLoaded = true;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaching here stops the global event from calling back into a page that is no
            // longer shown.
            GlobalEventManager.Instance.OnMCQInitialized -= Instance_SubjectsLoaded;
        }

        public async void btnLearn_Clicked(object parameter)
        {
            try
            {
                MCQSubjectViewModel sivm = parameter as MCQSubjectViewModel;
                // CheckAccess reports denial by throwing, so navigation below only happens when it
                // completes normally.
                await sivm.CheckAccess(); // if can't, will throw

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    MCQExecutionPage mcqtestpage = new MCQExecutionPage(sivm, MCQExecutionPage.Mode.Learn);
                    await Shell.Current.Navigation.PushAsync(mcqtestpage);
                });
            }
            catch (ContentException ex)
            {
                await DisplayAlert("Upgrade Needed", ex.Message, "OK");
            }
            catch (NoOpException ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
        }

        public async void btnQuiz_Clicked(object parameter)
        {
            try
            {
                // Unlike the Learn handler, this one casts the parameter to the IMCQSubject
                // interface.
                IMCQSubject sivm = parameter as IMCQSubject;
                await sivm.CheckAccess(); // if can't, will throw

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    MCQExecutionPage mcqtestpage = new MCQExecutionPage(sivm, MCQExecutionPage.Mode.Quiz);
                    await Shell.Current.Navigation.PushAsync(mcqtestpage);
                });
            }
            catch (ContentException ex)
            {
                await DisplayAlert("Access Denied", ex.Message, "OK");
            }
            catch (NoOpException ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
        }


        /// <summary>
        /// Both commands are assigned once in the constructor.
        /// </summary>
        public ICommand LearnCommand { get; set; }
        public ICommand QuizCommand { get; set; }
    }
}
