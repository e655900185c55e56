/*
 * Wraps an EBook model for UI binding and derives purchase, subscription, download and reading
 * state from the model's builds and from SubscriptionManager's cloudbook access. Most members rely
 * on LatestAccessibleBuild, which picks the highest-numbered enabled, Hydra-compatible build that
 * the current access rules allow. StartDownload resolves a content link, streams the bytes into
 * memory through the shared HttpClient under a fresh cancellation source, and on completion hands
 * them to EBookManager before raising OnDownloadComplete. Reading goes GetContent, then
 * GetPassPhrase, then a Hydra decode, where the pass phrase is decrypted with a key built from the
 * device UUID and account email.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using Hydra;
using Humanizer;
using Plugins;
using QRModels.Infrastructure;
using QRTypes;
using QRUtilities.Extensions;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Types;
using Utilities;
using Utils;

namespace QRModels.ViewModels
{
    public class EBookViewModel : InfoViewModel<EBook, EBookViewModel>
    {
        private bool _IsPurchased;
        private bool _IsDownloading;
        private EBookBuildInfo _downloadingBuild;
        private double _downloadProgress;
        private string _downloadStatus;
        /// <summary>
        /// Starts true, so reading is allowed by default; in this class only RefreshReadStatus sets
        /// it, and only ever to true.
        /// </summary>
        private bool _canReadNow = true;

        /// <summary>
        /// Receives the progress percentage cast to short, invoked inside the dispatcher callback
        /// along with the DownloadProgress update.
        /// </summary>
        public Action<float> OnDownloading;
        /// <summary>
        /// Receives the full downloaded byte array after EBookManager has stored it and
        /// IsDownloaded has been raised.
        /// </summary>
        public Action<byte[]> OnDownloadComplete;

        private HttpClient hc = new HttpClient();
        /// <summary>
        /// Replaced at the start of every download, so StopDownload cancels only the download
        /// currently running.
        /// </summary>
        private CancellationTokenSource cancel = new CancellationTokenSource();

        public EBookViewModel(EBook model) : base(model)
        {
        }

        public EBookViewModel() : base(null)
        {
        }

        public string BookTitle => Title ?? "";

        public bool IsRented
        {
            get => Model.RentalInfo != null;
            set => SetProperty(ref _IsPurchased, value);
        }

        public bool IsSubscribed
        {
            get => Model.RentalInfo != null;
            set => SetProperty(ref _IsPurchased, value);
        }

        public bool IsFree => Model.IsFree;

        /// <summary>
        /// A handbook is recognised solely by the exact item code "EG16".
        /// </summary>
        public bool IsHandbook => Code == "EG16";

        public bool IsDownloaded
        {
            get => EBookManager.Instance.IsDownloaded(Model.Detail.ID.Value);
            // The assigned value is ignored; the setter only raises notifications so bindings
            // re-read EBookManager's state and IsUpdateAvailable.
            set
            {
                OnPropertyChanged("IsDownloaded");
                OnPropertyChanged(nameof(IsUpdateAvailable));
            }
        }

        public bool IsDownloading
        {
            get => _IsDownloading;
            private set => SetProperty(ref _IsDownloading, value);
        }

        public EBookBuildInfo DownloadingBuild
        {
            get => _downloadingBuild;
            set => SetProperty(ref _downloadingBuild, value);
        }


        public bool CanReadNow
        {
            get => _canReadNow;
            private set => SetProperty(ref _canReadNow, value);
        }

        /// <summary>
        /// When disconnected CanReadNow keeps whatever value it already had.
        /// </summary>
        public async Task RefreshReadStatus(bool isConnected)
        {
            if (isConnected)
            {
                CanReadNow = true;
            }
        }

        public double DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                SetProperty(ref _downloadProgress, value);
                // DownloadProgressFloat has no backing field of its own, so it needs an explicit
                // notification whenever the percentage changes.
                OnPropertyChanged("DownloadProgressFloat");
            }
        }

        /// <summary>
        /// Converts the 0-100 percentage to a 0-1 fraction, for example 45 becomes 0.45.
        /// </summary>
        public double DownloadProgressFloat => _downloadProgress / 100d;

        public async Task UpdateContent(string uid, byte[] bytes)
        {
            await EBookManager.Instance.UpdateEBook(this, uid, bytes, false);
        }

        public bool IsUpdateAvailable => EBookManager.Instance.NeedsUpdate(this);

        public string DownloadStatus
        {
            get => _downloadStatus;
            set => SetProperty(ref _downloadStatus, value);
        }

        public bool CanUpdate => IsUpdateAvailable;

        public string Issue
        {
            get
            {
                // A month of zero or less means the item has no issue month, so an empty string is
                // returned instead of a formatted date.
                if (Model.Magazine.IssueMonth > 0)
                {
                    var date = new DateTime(Model.Magazine.IssueYear, Model.Magazine.IssueMonth, 1);
                    return $"{date:MMM-yyyy}";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Non-positive values become null so consumers can tell an absent year or month from a
        /// real one.
        /// </summary>
        public short? IssueYear =>
            Model.Magazine.IssueYear > 0 ? (short?) Model.Magazine.IssueYear : null;

        public short? IssueMonth =>
            Model.Magazine.IssueMonth > 0 ? (short?) Model.Magazine.IssueMonth : null;

        public bool CanBuy
        {
            get
            {
                if (IsFree)
                    return false;
                if (!SubscriptionManager.Instance.CloudbooksAccess.AllowPurchase)
                    return false;
                // A null IsAccessible fails the "!= true" test, so a build with unknown
                // accessibility still leaves the book buyable.
                return Model.LatestBuild.IsAccessible != true;
            }
        }

        public bool CanRead => SubscriptionManager.Instance.CloudbooksAccess.IsEnabled;

        public string LimitText
        {
            get
            {
                // Humanizes the span between now and the access end of the latest accessible
                // build; without such a build or end date the text is "N/A".
                if (LatestAccessibleBuild?.AccessEnd.HasValue == true)
                {
                    var now = DateTime.UtcNow;
                    var end = LatestAccessibleBuild?.AccessEnd?.To<DateTime>();
                    return (now - end).Value.Humanize();
                }

                return "N/A";
            }
        }

        public string UpdatesAvailableUntil
        {
            get
            {
                if (LatestAccessibleBuild?.AccessEnd.HasValue == true)
                {
                    return $"{LatestAccessibleBuild?.AccessEnd:dd-MMM-yyyy}";
                }

                return "N/A";
            }
        }

        public DateTime ReleaseDate
        {
            get
            {
                // Falls back to the model's latest build when no build is accessible, for example
                // when cloudbook access is disabled.
                if (LatestAccessibleBuild == null)
                    return Model.LatestBuild.ReleaseDate;
                return LatestAccessibleBuild.ReleaseDate;
            }
        }

        public IEnumerable<EBookBuildInfo> AccessibleBuilds
        {
            get
            {
                // Materialised with ToList, whereas Builds below stays a lazy query that is
                // re-evaluated on each enumeration.
                return Model.Builds
                    .Where(b => b.IsAccessible.GetValueOrDefault())
                    .OrderByDescending(b => b.BuildNumber)
                    .ToList();
            }
        }

        public IEnumerable<EBookBuildInfo> Builds
        {
            get
            {
                return Model.Builds
                    .Where(b => b.IsEnabled)
                    .OrderByDescending(b => b.BuildNumber);
            }
        }

        public bool HasAccessibleBuild
        {
            get
            {
                // Free books count as having an accessible build even when LatestAccessibleBuild
                // returns null.
                return IsFree || LatestAccessibleBuild != null;
            }
        }


        /// <summary>
        /// Each read of this property creates a new command instance.
        /// </summary>
        public ICommand DownloadCommand =>
            new QRDelegateCommand(async o =>
            {
                await StartDownload();
            });

        public async Task StartDownload(EBookBuildInfo build = null)
        {
            // The build is resolved before the re-entry check; a second call while downloading
            // returns silently without touching progress or status.
            var downloadBuild = build ?? LatestAccessibleBuild;
            if (IsDownloading)
                return;
            DownloadProgress = 0;
            DownloadStatus = $"Downloading Build {downloadBuild}";
            IsDownloading = true;
            try
            {
                DownloadingBuild = downloadBuild;
                // A null build passes a null UID, which GetContentLink resolves to
                // LatestAccessibleBuild and otherwise rejects with BookNotPurchasedException,
                // handled by the catch below.
                var link = await GetContentLink(downloadBuild?.UID, true);
                cancel = new CancellationTokenSource();
                // Holds the whole file in memory until the completion callback copies it out with
                // ToArray.
                var os = new MemoryStream();

                // Progress arrives from the download loop and is marshalled to the dispatcher;
                // being async void, the download does not wait for the UI update.
                async void pdf(double percent)
                {
                    await Plugins.Dispatcher.BeginInvoke(() =>
                    {
                        DownloadProgress = percent;
                        OnDownloading?.Invoke((short) percent);
                    });
                }

                // Stores the bytes first so IsDownloaded, which queries EBookManager, already
                // reads true when listeners are notified.
                async Task finished()
                {
                    var bytes = os.ToArray();
                    await EBookManager.Instance.UpdateEBook(this, downloadBuild.UID, bytes, false);
                    IsDownloaded = true;
                    OnDownloadComplete?.Invoke(bytes);
                    os.Close();
                }

                await hc.DownloadStream(link.Item2, os, pdf, async bytesDownloaded =>
                {
                    IsDownloading = false;
                    // Zero bytes means nothing was received, so nothing is stored and the book is
                    // reported as not downloaded.
                    IsDownloaded = bytesDownloaded != 0;

                    if (bytesDownloaded != 0)
                    {
                        downloadBuild.PassPhrase = null;
                        DownloadingBuild = null;
                        await finished();
                    }
                }, cancel.Token);
            }
            catch (Exception)
            {
                // Restores the idle state so a later StartDownload is not blocked by
                // IsDownloading, then rethrows to the caller.
                DownloadProgress = 0;
                IsDownloading = false;
                DownloadingBuild = null;
                throw;
            }
        }

        /// <summary>
        /// Cancelling only signals the token handed to DownloadStream; state is reset by the
        /// download's own completion or exception path.
        /// </summary>
        public void StopDownload()
        {
            if (IsDownloading)
                cancel?.Cancel();
        }

        public async Task Refresh()
        {
            IsBusy = true;
            try
            {
                var results = await Services.Ebooks.SearchEBooks(new EBookSearchCriteria()
                {
                    UserEmail = SessionManager.Instance.AccountInfo.EmailAddress,
                    Code = Model.Detail.ItemCode,
                    Edition = Model.Detail.FGEdition,
                });

                // First throws when the search returns no match, leaving the old model in place
                // and IsBusy reset by the finally block.
                this.Model = results.Result.First();

                // The locally stored copy is removed after the model is replaced, so the refreshed
                // state starts as not downloaded.
                await EBookManager.Instance.RemoveEbook(this);

                OnPropertyChanged(nameof(IsDownloaded));
                OnPropertyChanged(nameof(IsUpdateAvailable));
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task DownloadUpdate()
        {
            IsBusy = true;
            try
            {
                // Runs before any network call on the latest build's SEB version; GetContentLink
                // then throws if no accessible build UID exists.
                Hydra.Hydra.CheckCompatibility(Model.LatestBuild.SEBVersion);
                var link = await GetContentLink(Model.LatestBuild.UID);
                await Refresh();
                // Refresh has already removed the stored copy, so this downloads the newest
                // accessible build afresh.
                await StartDownload();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public string GetStoredBuildUID()
        {
            return EBookManager.Instance.GetUID(this);
        }

        public async Task<byte[]> GetContent(string uid = null)
        {
            // Fallback order is the explicit uid, then the UID stored by EBookManager, then the
            // latest accessible build's UID.
            if (uid == null)
                uid = GetStoredBuildUID() ?? LatestAccessibleBuild?.UID;
            return await EBookManager.Instance.GetContent(uid ?? LatestAccessibleBuild?.UID);
        }

        public async Task<SEB> GetSEB(string uid = null)
        {
            // GetPassPhrase receives the same possibly null uid and resolves it through GetBuild
            // with the same stored-then-latest fallback.
            var content = await GetContent(uid);
            var hydra = new Hydra.Hydra();
            var passPhrase = await GetPassPhrase(uid);

            var seb = hydra.Decode(content, passPhrase: passPhrase);
            seb.PassPhrase = passPhrase;
            return seb;
        }

        /// <summary>
        /// Magazines are recognised by the "ESN" item code prefix.
        /// </summary>
        public bool IsMagazine => Code.StartsWith("ESN");

        /// <summary>
        /// Gets the EBookId, URL 
        /// </summary>
        /// <param name="builduid"></param>
        /// <returns></returns>
        public async Task<(string, string)> GetContentLink(string builduid = null, bool ayrWrapped = true)
        {
            // An empty UID is treated like a missing one and rejected below.
            var uid = builduid ?? LatestAccessibleBuild?.UID;
            // If the UID is not found, it means the ebook has no downloadable/readable build.
            // Inform the user.
            if (string.IsNullOrEmpty(uid))
            {
                throw new BookNotPurchasedException(
                    "This Mellelix Cloudbook is not accessible. Please visit www.bookstore.example to purchase this cloudbook.");
            }

            // EbookID is the same as uid (for now)
            var ebookId = uid;
            var link = await Services.Ebooks.GetEBookLink(uid, EBookFormat.SebPdf, ayrWrapped);

            return (ebookId, link);
        }

        /// <summary>
        /// Returns the Most Recent Accessible Build of this Ebook
        /// </summary>
        /// <returns></returns>
        public EBookBuildInfo LatestAccessibleBuild
        {
            get
            {
                // If cloudbooks access is not enabled there are no accessible builds
                if (!SubscriptionManager.Instance.CloudbooksAccess.IsEnabled)
                    return null;
                if (SubscriptionManager.Instance.CloudbooksAccess.InPlanAccess ||
                    this.IsFree)
                {
                    var build = Model.Builds
                        .Where(b =>
                            b.IsEnabled &&
                            Hydra.Hydra.IsCompatible(b.SEBVersion)
                        )
                        .OrderByDescending(b => b.BuildNumber)
                        .FirstOrDefault();
                    return build;
                }

                // User has a magazine subscription?
                if (this.IsMagazine && SubscriptionManager.Instance.HasMagazineAccess())
                {
                    var build = Model.Builds
                        .Where(b =>
                            b.IsEnabled &&
                            Hydra.Hydra.IsCompatible(b.SEBVersion)
                        )
                        .OrderByDescending(b => b.BuildNumber)
                        .FirstOrDefault();
                    return build;
                }

                // Returns null when no enabled, compatible build has IsAccessible set to true.
                return Model.Builds
                    .Where(b =>
                        b.IsAccessible.GetValueOrDefault() &&
                        b.IsEnabled &&
                        Hydra.Hydra.IsCompatible(b.SEBVersion)
                    )
                    .OrderByDescending(b => b.BuildNumber)
                    .FirstOrDefault();
            }
        }

        public bool IsIssueWithinSubscription
        {
            get
            {
                // The issue is tested at the 15th of its month against the subscription window;
                // IssueYear and IssueMonth must both be set, because .Value throws on null.
                if (IsMagazine && SubscriptionManager.Instance.HasMagazineAccess())
                {
                    var build = Model.Builds
                        .Where(b =>
                            b.IsEnabled &&
                            Hydra.Hydra.IsCompatible(b.SEBVersion)
                        )
                        .OrderByDescending(b => b.BuildNumber)
                        .FirstOrDefault();
                    var subscription = SubscriptionManager.Instance.MagAccess;
                    if (!DateUtils.IsBetween(
                        new DateTime(this.IssueYear.Value, this.IssueMonth.Value, 15),
                        subscription.StartDate,
                        subscription.EndDate))
                        return false;
                    return true;
                }

                return false;
            }
        }

        private EBookBuildInfo GetBuild(string uid)
        {
            // With no stored UID and no accessible build, LatestAccessibleBuild is null and
            // reading its UID throws.
            if (string.IsNullOrEmpty(uid))
            {
                uid = this.GetStoredBuildUID() ?? LatestAccessibleBuild.UID;
            }

            // Single throws when no build or more than one build carries the UID.
            return Model.Builds.Single(b => b.UID == uid);
        }


        public async Task<string> GetPassPhrase(string uid = null)
        {
            var build = GetBuild(uid);

            // Tries the pass phrase cached by EBookManager first and only asks the service when it
            // is null or empty, then stores it on the build and persists it.
            var passPhrase = await EBookManager.Instance.GetPassPhrase(build.UID);
            if (string.IsNullOrEmpty(passPhrase))
            {
                passPhrase = build.PassPhrase = await Plugins.Services.Ebooks.GetPassPhrase(build.UID);
                await EBookManager.Instance.UpdateEBook(this, build.UID);
            }

            // The stored pass phrase is encrypted per device and account; the key is the Base64 of
            // the device UUID followed by the lowercased email.
            var mashedkey = (SessionManager.Instance.Device.UUID +
                             SessionManager.Instance.AccountInfo.EmailAddress.ToLower()).ToBase64();
            passPhrase = Protection.OpenSSLDecrypt2(passPhrase, mashedkey);

            return passPhrase;
        }

        public async Task SaveAnnotations(XElement annotations)
        {
        }

        public string FileName
        {
            get
            {
                // Builds name.edition.buildnumber.PDF.ayr from the latest accessible build, so it
                // throws when no build is accessible.
                return $"{Model.Detail.ItemClassSlim.Name}.{Edition}.{LatestAccessibleBuild.BuildNumber}.PDF.ayr";
            }
        }

        /// <summary>
        /// Title, Edition and Code all read the model's Detail, which must be non-null for any of
        /// these properties.
        /// </summary>
        public string Title => Model.Detail.ItemClassSlim.Name;
        public string Edition => Model.Detail.FGEdition;
        public string Code => Model.Detail.ItemCode;
    }
}
