/*
 * Shows a grouped list of downloadable files, loads that list in the background as the page is
 * built, and lets each entry download its file and then open it. The page's view model fetches
 * links through Services.Items.GetDownloads and flattens the nested result into one view model per
 * link. It gives each link a callback that opens the finished file with the platform launcher.
 * Each link view model runs its own WebClient download into a temp path, reports progress as a
 * fraction and clears IsBusy when the download ends.
 */
using Humanizer;
using QRMobile.CustomControls;
using QRMobile.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Serilog.Events;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeDownloadsPage : ContentPageBase
    {
        private DownloadsViewModel VM { get; set; }
        public FreeDownloadsPage()
        {
            InitializeComponent();
            VM = new DownloadsViewModel();
            Appearing += HomePage_Appearing;
            // Items are grouped by the link model's Group, and anything that is not a
            // DownloadLinkVM falls under "Unknown".
            var z = new DelegateGroupDescriptor
            {
                KeyExtractor = delegate (object o)
                {
                    var link = (o as DownloadLinkVM);
                    return link?.Model.Group ?? "Unknown";
                }
            };
            downloadsView.GroupDescriptors.Add(z);
            BindingContext = VM;
            // The refresh runs on a separate task that is never awaited, so the constructor
            // returns before the list has loaded.
            var t = Task.Factory.StartNew(() =>
              {
                  VM.RefreshCommand.Execute(null);
              });

        }

        private void HomePage_Appearing(object sender, EventArgs e)
        {
            QR.Instance.Logger.Info($"{this.Title}-Entry");
        }

        public class DownloadsViewModel : BaseViewModelX
        {
            public List<DownloadLinkVM> FreeDownloads { get => _list; 
                set => SetProperty(ref _list, value); }

            public ICommand RefreshCommand { get; init; }

           
            List<DownloadLinkVM> _list = new List<DownloadLinkVM>();
            public DownloadsViewModel()
            {
                RefreshCommand = new QRDelegateCommand(async o =>
                {
                    var downloads = await Services.Items.GetDownloads("");
                    // GetDownloads yields a sequence of sequences, and SelectMany flattens it, so
                    // groups of 3 and 2 links become one list of 5. The whole list is replaced
                    // through the setter rather than changed in place.
                    this.FreeDownloads = new List<DownloadLinkVM>(downloads.SelectMany(d => d.Select(d2 => new DownloadLinkVM(d2, OnDownloadComplete))));

                });
            }
            private async void OnDownloadComplete(DownloadLinkVM vm)
            {
                await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(vm.FileName),Title = vm.Model.Name });
            }
        }
        public class DownloadLinkVM : InfoViewModel<DownloadLink, DownloadLinkVM>
        {
            double _progress;
            public DownloadLinkVM() : base((DownloadLink)null) { }
            public DownloadLinkVM(DownloadLink model, Action<DownloadLinkVM> onComplete) : base(model)
            {
                DownloadCommand = new QRDelegateCommand(Download);
                OnDownloadComplete = onComplete;
            }
            public ICommand DownloadCommand { get; set; }

            public Action<DownloadLinkVM> OnDownloadComplete;
            public void Download(object parameter)
            {
                Progress = 0;
                IsBusy = true;
                // The link to fetch comes from the command parameter, not from this instance, so
                // the command must be run with the bound DownloadLinkVM as its parameter.
                var link = parameter as DownloadLinkVM;
                var client = new WebClient();
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                // This is the same temp path that FileName returns, so the completion callback
                // opens the file just written.
                var savePath = QR.Instance.Plugins.FilePathProvider.GetTempPath(link.Model.FileName);
                client.DownloadFileAsync(new Uri(link.Model.Url),savePath);
            }

            private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
            {
                // ProgressPercentage runs from 0 to 100, and a value of 45 gives a Progress of
                // 0.45.
                Progress = e.ProgressPercentage / 100d;
            }

            private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
            {
                // The open callback runs only when the download finished without error, but IsBusy
                // is cleared in every case.
                if (e.Error == null)
                {
                    OnDownloadComplete?.Invoke(this);
                   
                }
                IsBusy = false;

            }

            public double Progress { get => _progress; set => SetProperty(ref _progress, value); }


            public string FileName
            {
                get
                {
                    return QR.Instance.Plugins.FilePathProvider.GetTempPath(Model.FileName);
                }
            }

            public string Updated
            {
                get
                {
                    // Humanize turns the timestamp into relative text, such as "Updated 2 hours
                    // ago".
                    return $"Updated {Model.LastUpdated.Humanize()}";
                }
            }

        }

        public class DownloadLinkGroup: List<DownloadLinkVM>
        {
            public string Group { get; set; }
            /// <summary>
            /// Links returns the group itself, so reading Links gives the same items as iterating
            /// the group.
            /// </summary>
            public List<DownloadLinkVM> Links { get => this; }
            public DownloadLinkGroup(IEnumerable<DownloadLinkVM> range) : base(range)
            {
            }
        }
    }
}
