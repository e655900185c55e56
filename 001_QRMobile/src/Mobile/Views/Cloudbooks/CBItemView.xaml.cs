/*
 * A list-item view for a cloudbook that exposes commands to read, download, cancel a download and
 * remove, each taking the bound EBookViewModel as its parameter. Reading and downloading both
 * first pass CheckAccess, which reads the view's BindingContext and may show an upgrade,
 * validation or denial prompt instead of continuing. Reading picks the first downloaded build and
 * shows a modal loading page while OpenAyr decodes that build into PDF bytes. The loading page is
 * popped, then the finished viewer is pushed onto the navigation stack.
 */
using QRMobile.CustomControls;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Serilog;
using Taltevo.CommonTypes;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views.Cloudbooks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CBItemView : ContentView
    {
        /// <summary>
        /// Static, so every CBItemView shares it; it holds the most recently decoded document until
        /// the next read replaces it.
        /// </summary>
        static byte[] documentBytes = null;

        public ICommand ReadEBookCommand { get; set; }
        public ICommand DownloadCommand { get; set; }
        public ICommand CancelDownloadCommand { get; set; }
        public ICommand RemoveCloudbookCommand { get; set; }

        public CBItemView()
        {
            ReadEBookCommand = new QRDelegateCommand(async o =>
            {
                var model = o as EBookViewModel;
                // Null when no build of the book is downloaded yet; that null is passed on to
                // CheckAccess.
                var build = model.Builds.FirstOrDefault(b => QRModels.Infrastructure.EBookManager.Instance.IsDownloaded(b.UID));
                if (!await CheckAccess(build))
                    return;
                // The loading page goes up before decoding starts so the user sees progress during
                // the content fetch and decode.
                await Shell.Current.Navigation.PushModalAsync(new CBLoadingPage(), true);
                PDFViewer viewer = null;
                try
                {
                    try
                    {
                        model.IsBusy = true;
                        viewer = await OpenAyr(model);
                    }
                    catch (Exception ex)
                    {
                        QR.Instance.Alert.Error("Error", ex.Message);
                        QR.Instance.Logger.Error(ex, ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    QR.Instance.Logger.Error(ex, ex.Message);
                }
                finally
                {
                    // Runs whether or not decoding threw, so the loading page never stays on
                    // screen.
                    await Shell.Current.Navigation.PopModalAsync();
                }
                // The viewer stays null when OpenAyr failed, in which case the user has only seen
                // the error alert.
                if (viewer != null)
                    await Shell.Current.Navigation.PushAsync(viewer);
            });
            DownloadCommand = new QRDelegateCommand(OnDownload);
            RemoveCloudbookCommand = new QRDelegateCommand(OnRemoveCloudbook);
            // Stopping a download needs no access check, so the parameter is used directly.
            CancelDownloadCommand = new QRDelegateCommand(o => (o as EBookViewModel).StopDownload());
            InitializeComponent();
        }

        private async void OnRemoveCloudbook(object obj)
        {
            var model = obj as EBookViewModel;
            try
            {
                await model.Refresh();
            }
            catch (Exception ex) { QR.Instance.Alert.Error("Error", ex.Message); }
        }

        private async void OpenUri(EBookViewModel vm)
        {
            await MainThread.InvokeOnMainThreadAsync(async () => 
            {
                var uri = new Uri((await vm.GetContentLink()).Item2);
                var title = vm.Title;
                var cloudbookViewer = new PDFViewer(uri, title, await vm.GetPassPhrase());
                vm.IsBusy = false;
                await Shell.Current.Navigation.PushAsync(cloudbookViewer);
            });
        }

        /// <summary>
        /// Fetches the passphrase and encrypted content for the first downloaded build by its UID,
        /// and Hydra decodes them. The decoded ContentBytes then back a byte-array PDF source. The
        /// returned viewer is only created and not yet shown.
        /// </summary>
        private async Task<PDFViewer> OpenAyr(EBookViewModel vm)
        {
            Hydra.Hydra hydra = new Hydra.Hydra();
            var build = vm.Builds.FirstOrDefault(b => QRModels.Infrastructure.EBookManager.Instance.IsDownloaded(b.UID));
            var passPhrase = await vm.GetPassPhrase(build.UID);
            var contentBytes = await vm.GetContent(build.UID);
            var fileInfo = hydra.Decode(contentBytes, passPhrase); 
            documentBytes = fileInfo.ContentBytes;
            var bds = new ByteArrayDocumentSource(documentBytes);
            PDFViewer documentViewer = null;
            // The viewer is a UI element, so it is built on the main thread, and IsBusy is cleared
            // there too.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                QR.Instance.Alert.LongToast("msg", "Content Fetched");
                documentViewer = new PDFViewer(bds, vm.Title);
                vm.IsBusy = false;
            });
            // Recorded only after a successful decode, with the build ID and the current
            // subscription scheme.
            await QR.Instance.LogFeatureAccess("Cloudbook", new FeatureContext
            {
                Title = vm.Title,
                Entity = "Cloudbook",
                ID = build.BuildID,
                CurrentPlan = SubscriptionManager.Instance.Scheme.ToString()
            });
            return documentViewer;
        }

        private async void OnDownload(object o)
        {
            var model = o as EBookViewModel;
            try
            {
                // Downloads target the latest accessible build, whereas reading targets the first
                // downloaded one.
                if(await CheckAccess(model.LatestAccessibleBuild))
                    await model.StartDownload();
            }
            catch (Exception ex) { QR.Instance.Alert.Error("Info", ex.Message); }
        }

        /// <summary>
        /// Item1 of the subscription result means access is allowed, Item2 selects the upgrade
        /// path, and Item3 carries the denial message. Every denied branch returns false after its
        /// prompt.
        /// </summary>
        private async Task<bool> CheckAccess(EBookBuildInfo build)
        {
            // Uses the view's own BindingContext rather than the command parameter.
            var vm = this.BindingContext as EBookViewModel;
            var result = SubscriptionManager.Instance.CanAccessCloudbook(vm, build);
            if (!result.Item1)
            {
                if (result.Item2)
                {
                    QR.Instance.Alert.Error("Upgrade Needed", "You need to upgrade to a plan that allows viewing of Mellelix Cloudbooks.");
                    var upgradePage = new UpgradePage();
                    await Shell.Current.Navigation.PushAsync(upgradePage);
                }
                else
                {
                    QR.Instance.Logger.Info(result.Item3);
                    // Handbook titles offer a validation page instead of a plain denial toast.
                    if (vm.IsHandbook)
                    {
                        if (await QR.Instance.Alert.Confirm("Need Free Access ?", "Would you like to validate current edition of Brivetro's handbook and get free access to the cloudbook version ?",
                            "Yes", " No, Later"))
                            await Shell.Current.Navigation.PushAsync(new ValidateHB());
                    }
                    else
                        QR.Instance.Alert.LongToast("Access Denied", result.Item3);                    
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the info page for the bound book; taps are ignored when no view model is bound.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var model = this.BindingContext as EBookViewModel;
            if (model == null)
                return;            
            var ipage = new CBInfoPage(model);
            await Shell.Current.Navigation.PushAsync(ipage);
        }
    }
}
