/*
 * Shows the customer's requested downloads as a searchable list and lets each one be downloaded to
 * a temporary PDF and opened. The page view model holds the full list and a filtered collection.
 * Initialize fetches the requests and wraps each in a per-item view model wired to the page's
 * completion handler. It then sorts them newest first and copies them into the filtered collection
 * on the main thread. Each item downloads with WebClient, reports progress, and calls back on
 * success so the page opens the file.
 */
using QRMobile.Services;
using QRMobile.ViewModels;
using ObvoRio.Extensions;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using CalroVex.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadsPage : ContentPageBase
    {
        /// <summary>
        /// Per-item view model wrapping one download request with its own progress, busy state and
        /// download command.
        /// </summary>
        public class AppDownloadRequestVM : InfoViewModel<AppDownloadRequest, AppDownloadRequestVM>
        {
            double _progress;
            /// <summary>
            /// This constructor passes a null model and leaves DownloadCommand unset.
            /// </summary>
            public AppDownloadRequestVM() : base(null)
            {
            }
            public AppDownloadRequestVM(AppDownloadRequest model) : base(model)
            {
                DownloadCommand = new QRDelegateCommand(Download);
            }

            public ICommand DownloadCommand { get; set; }
            public Action<AppDownloadRequestVM> OnDownloadComplete;

            /// <summary>
            /// A request counts as paid when its in-app purchase transaction string is non-empty.
            /// </summary>
            public bool IsPaid => !string.IsNullOrEmpty(Model.IAPTransaction);

            /// <summary>
            /// The URL comes from the command parameter, not from this item's Model. A parameter
            /// that is not an AppDownloadRequestVM gives a null vm and throws at vm.Model. The file
            /// is still saved to this item's FileName.
            /// </summary>
            public void Download(object parameter)
            {
                Progress = 0;
                IsBusy = true;
                var vm = parameter as AppDownloadRequestVM;
                var client = new WebClient();
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadFileAsync(new Uri(vm.Model.URL), FileName);
            }

            private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
            {
                // Scales the 0–100 percentage to a fraction, e.g. 45 becomes 0.45.
                Progress = e.ProgressPercentage / 100d;
            }

            private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
            {
                // The file is opened only when the download finished without an error. IsBusy is
                // cleared in both cases.
                if (e.Error == null)
                {
                    OnDownloadComplete?.Invoke(this);
                }

                IsBusy = false;
            }

            public double Progress { get => _progress; set => SetProperty(ref _progress, value); }

            /// <summary>
            /// Temp path named from the request's PID, e.g. PID 123 gives "123.PDF".
            /// </summary>
            public string FileName => QR.Instance.Plugins.FilePathProvider.GetTempPath(string.Format("{0}.PDF", Model.PID));
            /// <summary>
            /// The model value is cast to byte before the enum conversion, so only its low byte is
            /// kept.
            /// </summary>
            public OMTypes.EntityType Entity => (OMTypes.EntityType)(byte)Model.EntityType;
        }

        public class DownloadsViewModel : BaseViewModelX
        {
            public ICommand SearchCommand { get; set; }
            List<AppDownloadRequestVM> _downloadRequests;
            public List<AppDownloadRequestVM> DownloadRequests { get => _downloadRequests; set => SetProperty(ref _downloadRequests, value); }
            public ObservableRangeCollection<AppDownloadRequestVM> FilteredRequests { get; set; } = new ObservableRangeCollection<AppDownloadRequestVM>();
        }

        DownloadsViewModel VM { get; set; }

        public DownloadsPage()
        {
            InitializeComponent();
            VM = new DownloadsViewModel();
            VM.SearchCommand = new QRDelegateCommand((o) =>
            {
                // Matches the search text against Title or Name, ignoring case. Empty text shows
                // every request.
                VM.FilteredRequests.ReplaceRange(!string.IsNullOrEmpty(searchBar.Text) ? VM.DownloadRequests.Where(r => r.Model.Title.ToLower().Contains(searchBar.Text.ToLower()) ||
                r.Model.Name.ToLower().Contains(searchBar.Text.ToLower())) : VM.DownloadRequests);
            });
            BindingContext = VM;
            // The first load runs in the background from the constructor. Appearing starts
            // another, so two loads can overlap.
            Task.Factory.StartNew(async () =>
            {
                await Initialize();
            });

            this.Appearing += HomePage_Appearing;
        }

        private void HomePage_Appearing(object sender, EventArgs e)
        {
            QR.Instance.Logger.Info($"{Title}-Entry");
            Task.Factory.StartNew(async () =>
            {
                await Initialize();
            });
        }

        async Task Initialize()
        {
            var response = await Services.OMS.GetRequestedDownloads(SessionManager.Instance.Session.Model.Account.CustomerCode);
            // Only the first element of the response is used. A missing one yields an empty list,
            // so DownloadRequests is never null after this line.
            VM.DownloadRequests = response.FirstOrDefault()?.Select(r =>
            {
                return new AppDownloadRequestVM(r) { OnDownloadComplete = OnDownloadComplete };
            }).OrderByDescending(d => d.Model.RequestedUTC).ToList() ?? new List<AppDownloadRequestVM>();
            // Captured locally so the main-thread copy uses the list built by this call.
            var requests = VM.DownloadRequests;
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // The collection is bound to the UI, so it is replaced on the main thread under a
                // lock.
                lock (VM.FilteredRequests) VM.FilteredRequests.ReplaceRange(requests);
            });
        }

        /// <summary>
        /// Hands the downloaded file to the platform launcher, using the request title as the
        /// title.
        /// </summary>
        async void OnDownloadComplete(AppDownloadRequestVM vm)
        {
            await Launcher.OpenAsync(new OpenFileRequest()
            {
                File = new ReadOnlyFile(vm.FileName),
                Title = vm.Model.Title
            });
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await DisplayAlert("Information", "Download request is in progress. You will be notified when the download is available", "Ok");
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Same filter as SearchCommand, rerun on every text change.
            VM.FilteredRequests.ReplaceRange(!string.IsNullOrEmpty(searchBar.Text) ? VM.DownloadRequests.Where(r => r.Model.Title.ToLower().Contains(searchBar.Text.ToLower()) ||
                               r.Model.Name.ToLower().Contains(searchBar.Text.ToLower())) : VM.DownloadRequests);
        }
    }
}
