/*
 * Shows the list of MCQ chapters and opens the question list for the chapter the user picks. The
 * page stays busy until the MCQ manager reports it is initialized, either at construction or
 * through the global OnMCQInitialized event. Init then builds a ChaptersVM off the UI thread and
 * binds it to the page on the main thread. The view model fetches chapters in the background and
 * refills its Chapters collection on the main thread.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MCQSelectChapterPage : ContentPageBase
    {
        public MCQSelectChapterPage()
        {
            InitializeComponent();
            IsBusy = true;
            // Subscribing before checking IsInitialized means an initialization that finishes
            // between the two is still caught by the handler.
            ObvoRio.Infrastructure.GlobalEventManager.Instance.OnMCQInitialized += Instance_OnMCQInitialized;
            if (QRModels.Infrastructure.MCQManager.Instance.IsInitialized)
            {
                Init();
            }
        }

        private void Instance_OnMCQInitialized()
        {
            Init();
            IsBusy = false;
        }

        #region Binding
        /// <summary>
        /// Binding context for the page, holding the fetched chapters and the select and refresh
        /// commands.
        /// </summary>
        public class ChaptersVM : ViewModels.BaseViewModelX
        {
            public System.Collections.ObjectModel.ObservableCollection<Taltevo.CommonTypes.Info> Chapters { get; set; }
                = new System.Collections.ObjectModel.ObservableCollection<Taltevo.CommonTypes.Info>();
            public ChaptersVM()
            {
                InitChapters();
                SelectedCommand = new ObvoRio.Infrastructure.QRDelegateCommand(async (o) =>
                {
                    var chapter = o as Taltevo.CommonTypes.Info;
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // The selected chapter's ID is passed to MCQListPage, which is pushed onto
                        // the Shell navigation stack.
                        var page = new MCQListPage(chapter.ID);
                        await Shell.Current.Navigation.PushAsync(page);
                    });
                });
                RefreshCommand = new ObvoRio.Infrastructure.QRDelegateCommand(async (o) =>
                {
                    try
                    {
                        IsBusy = true;
                        InitChapters();
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
            private void InitChapters()
            {
                // The fetch runs on the thread pool, so the constructor and RefreshCommand return
                // without waiting for it.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        var chaps = await ObvoRio.ViewModels.QR.Instance.Plugins.Services.OMS.GetChapters();
                        var chapters = new System.Collections.ObjectModel.ObservableCollection<Taltevo.CommonTypes.Info>(chaps);
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            // The same collection is cleared and refilled in place because the
                            // Chapters property raises no change notification of its own.
                            Chapters.Clear();
                            foreach (var chapter in chapters)
                            {
                                Chapters.Add(chapter);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is logged and Chapters keeps its previous contents.
                        ObvoRio.ViewModels.QR.Instance.Logger.Error(ex, ex.ToString());
                    }
                });
            }
            public System.Windows.Input.ICommand SelectedCommand { get; private set; }
            public System.Windows.Input.ICommand RefreshCommand { get; private set; }
        }
        #endregion Binding

        private void Init()
        {
            // The view model is built off the UI thread, and BindingContext and IsBusy are changed
            // only on the main thread.
            System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                var vm = new ChaptersVM();
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.BindingContext = vm;
                    this.IsBusy = false;
                });
            });
        }
    }
}
