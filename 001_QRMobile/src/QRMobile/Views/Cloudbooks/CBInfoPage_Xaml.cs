/*
 * A Xamarin.Forms page that lists an ebook's builds and lets the user download, refresh or open
 * each build as a PDF. The constructor wraps the view model's builds, wires three commands and a
 * download-complete callback, and sets the view model as binding context. Opening a build runs
 * through CheckAccess, then OpenAyr on a background task under a modal loading page.
 */
namespace QRMobile.Views.Cloudbooks
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CBInfoPage : ContentPageBase
    {
        public System.Windows.Input.ICommand RefreshCommand { get; set; }

        public System.Windows.Input.ICommand ReadEbookCommand { get; set; }
        public System.Windows.Input.ICommand RemoveEBookCommand { get; set; }

        public System.Collections.Generic.IList<QRMobile.ViewModels.EBookBuildInfoViewModel> Builds { get; set; }

        public CBInfoPage(QRModels.ViewModels.EBookViewModel cloudbook)
        {
            {
                // Each build is wrapped together with its parent view model, so a build item can
                // reach the parent's title, busy flag and content.
                this.Builds = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(cloudbook.Builds, v => { return new QRMobile.ViewModels.EBookBuildInfoViewModel(v, cloudbook); }));
                var latest = cloudbook.Model.LatestBuild;
                // If the latest build is not already in the list (matched by UID), it goes first:
                // builds A, B with latest C gives C, A, B.
                if (!System.Linq.Enumerable.Any(Builds, b => b.Model.UID == latest.UID))
                {
                    Builds.Insert(0, new QRMobile.ViewModels.EBookBuildInfoViewModel(latest, cloudbook));
                }

                RefreshCommand = new ObvoRio.Infrastructure.QRDelegateCommand(OnRefresh);
                ReadEbookCommand = new ObvoRio.Infrastructure.QRDelegateCommand(OnReadEbook);
                // Reloads the ebook, then refreshes every build's displayed properties; any error
                // becomes an alert instead of escaping the async lambda.
                RemoveEBookCommand = new ObvoRio.Infrastructure.QRDelegateCommand(async (o) =>
                {
                    try
                    {
                        await cloudbook.Refresh();
                        foreach (var b in Builds)
                        {
                            b.RefreshProperties();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ObvoRio.ViewModels.QR.Instance.Alert.Error("Error", ex.Message);
                    }
                });

                // Assignment replaces any earlier handler; the downloaded bytes are ignored and
                // only the build properties are refreshed.
                cloudbook.OnDownloadComplete = (bytes) =>
                {
                    foreach (var build in Builds)
                    {
                        build.RefreshProperties();
                    }
                };
            }

            InitializeComponent();
            // CheckAccess reads this binding context back as the ebook view model.
            BindingContext = cloudbook;
        }

        async void OnReadEbook(object o)
        {
            var model = o as QRMobile.ViewModels.EBookBuildInfoViewModel;
            // A denied build never shows the loading page.
            if (!await CheckAccess(model.Model)) return;
            await Xamarin.Forms.Shell.Current.Navigation.PushModalAsync(new QRMobile.Views.Cloudbooks.CBLoadingPage(), true);
            try
            {
                // Decoding runs on the thread pool; its errors are logged and shown here, so the
                // finally below always closes the loading page.
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        await OpenAyr(model);
                    }
                    catch (System.Exception ex)
                    {
                        ObvoRio.ViewModels.QR.Instance.Logger.Error(ex, ex.Message);
                        ObvoRio.ViewModels.QR.Instance.Alert.Error("Error", ex.Message);
                    }
                });
            }
            finally
            {
                await Xamarin.Forms.Shell.Current.Navigation.PopModalAsync();
            }
        }

        async System.Threading.Tasks.Task<bool> CheckAccess(Taltevo.CommonTypes.EBookBuildInfo build)
        {
            var model = BindingContext as QRModels.ViewModels.EBookViewModel;
            // The response says whether to go on; if not, it says whether an upgrade is needed or
            // gives a reason for refusal.
            var response = QRModels.ViewModels.SubscriptionManager.Instance.CanAccessCloudbook(model, build);
            if (!response.carryOn)
            {
                if (response.upgradeNeeded)
                {
                    ObvoRio.ViewModels.QR.Instance.Alert.Error("Upgrade Needed", "You need to upgrade to a plan that allows viewing of Mellelix Cloudbooks.");
                    var page = new QRMobile.Views.UpgradePage();
                    // The upgrade page is pushed after the alert, and the read request still
                    // fails.
                    await Xamarin.Forms.Shell.Current.Navigation.PushAsync(page);
                }
                else
                {
                    ObvoRio.ViewModels.QR.Instance.Alert.Error("Access Denied", response.reason);
                }
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Runs off the UI thread: it fetches the pass phrase and encrypted content by build UID,
        /// decodes them, and wraps the bytes as a PDF source.
        /// </summary>
        async System.Threading.Tasks.Task OpenAyr(QRMobile.ViewModels.EBookBuildInfoViewModel build)
        {
            try
            {
                // The busy flag belongs to the parent ebook and is cleared in finally, even when
                // fetching or decoding throws.
                build.Parent.IsBusy = true;
                var hydra = new Hydra.Hydra();
                var vm = build.Parent;
                var passPhrase = await vm.GetPassPhrase(build.Model.UID);
                var secureData = hydra.Decode(await vm.GetContent(build.Model.UID),
                    passPhrase, null);
                var documentSource = new Telerik.XamarinForms.PdfViewer.ByteArrayDocumentSource(secureData.ContentBytes, false);
                // Navigation must happen on the main thread because this method is called from
                // Task.Run.
                await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var page = new QRMobile.Views.PDFViewer(documentSource, build.Parent.Title, null);
                    await Xamarin.Forms.Shell.Current.Navigation.PushAsync(page);
                });
                return;
            }
            finally
            {
                build.Parent.IsBusy = false;
            }
        }

        async void OnRefresh(object obj)
        {
            var build = obj as QRMobile.ViewModels.EBookBuildInfoViewModel;
            try
            {
                // StartNew returns the async lambda's inner task wrapped in an outer one, and only
                // the outer task is awaited; download errors are therefore caught inside the
                // lambda.
                await System.Threading.Tasks.Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await build.StartDownload();
                    }
                    catch (System.Exception ex)
                    {
                        ObvoRio.ViewModels.QR.Instance.Alert.Error("Error", ex.Message);
                    }
                });
            }
            catch (System.Exception ex)
            {
                ObvoRio.ViewModels.QR.Instance.Alert.Error("Error", ex.Message);
            }
        }
    }
}
