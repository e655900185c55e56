/*
 * Shared view-model base for content items. Its behaviour only applies when the concrete subclass
 * also implements IContent; most members test for that first and otherwise return a neutral value.
 * It combines a per-item view counter, bookmark toggling through the content cache, and access
 * gating. Access is checked in a fixed order: an unexpired consumable access purchase wins
 * outright, then GetFeatureAccess chooses a subscription detail, which may be narrowed per
 * subject, and CheckAccess applies date-window and view-count limits. Download and access-purchase
 * commands ask the server first, then fall back to an in-app consumable purchase and retry with
 * its transaction ID.
 */
namespace QRModels.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Newtonsoft.Json;
    using OMTypes;
    using QRModels.Helpers;
    using QRTypes;
    using ObvoRio.Infrastructure;
    using ObvoRio.ViewModels;
    using Taltevo.CommonTypes;
    using Types;
    using Utils;

    /// <summary>
    /// T is the wrapped model type and P the concrete view-model type; both are passed on unchanged
    /// to InfoViewModel's constraints.
    /// </summary>
    public abstract class ContentBaseViewModel<T, P> : InfoViewModel<T, P>
        where T : class where P : InfoViewModel<T, P>, new()
    {
        /// <summary>
        /// Caches ViewCount after its first read from device storage; null means it has not been
        /// loaded yet.
        /// </summary>
        private int? _vc;
        /// <summary>
        /// Built lazily by SubjectVM and then reused for the lifetime of this instance.
        /// </summary>
        private SubjectInfoViewModel _svm;
        private bool _hasQueries;
        [JsonIgnore]
        protected IList<ForumInfoViewModel> _queries;
        private readonly string BASEURI = "https://www.publisher.example/GetData";

        /// <summary>
        /// All four commands are created here, so they exist before any binding reads them; each
        /// one routes to a private handler.
        /// </summary>
        protected ContentBaseViewModel(T model) : base(model)
        {
            RequestDownloadCommand = new QRDelegateCommand(_RequestDownload);
            BookmarkCommand = new QRDelegateCommand(Bookmark);
            PurchaseAccessCommand = new QRDelegateCommand(_PurchaseAccess);
            OnSelectEntityCommand = new QRDelegateCommand(Select);
        }

        /// <summary>
        /// Starts a consumable purchase for subject-wide access. It returns quietly when the
        /// subject has no access IAP list or an unexpired access purchase already exists. An
        /// IAPData passed as the command parameter is used if given; otherwise the first listed IAP
        /// is used.
        /// </summary>
        private async void _PurchaseAccess(object obj)
        {
            if (this is IContent ic)
            {
                if (!SubjectVM.CanPurchaseAccess)
                {
                    QR.Instance.Alert.Error("Information", "This content is not yet available for purchase since curation is in progress. You will be notified when it is available. Thank you for your interest!");

                    return;
                }

                var iaps = IAPRefAccess;
                if (iaps == null) return;
                var accessIAP = obj as IAPData ?? iaps.FirstOrDefault();
                var id = AccessPurchaseID;
                var purchasedAccess = GetPurchasedAccess();
                if (purchasedAccess == null)
                {
                    Plugins.Logger.Info("Proceeding to purchase - Purchase ID - " + AccessPurchaseID);
                    // Expiry is the current UTC time plus the IAP's AccessDays; for example, 30
                    // days grants access until the same moment 30 days later. GetPurchasedAccess
                    // treats the purchase as absent once it reports expired.
                    await Plugins.PurchaseConsumable(new ConsumablePurchaseData
                    {
                        IAPRef = accessIAP.IAPRef,
                        Entity = ic.Entity,
                        Expiry = DateTime.UtcNow.AddDays(accessIAP.AccessDays),
                        ID = AccessPurchaseID,
                        Title = SubjectVM.Name.ToUpper()
                    });
                }
            }
        }

        /// <summary>
        /// Bookmark this item for future use and offline purposes.
        /// </summary>
        public async Task<bool> Bookmark()
        {
            // Toggles rather than only adding: an item that is already bookmarked gets
            // unbookmarked. The change event fires only when the cache reports success, and
            // non-IContent instances get false.
            var result = false;
            if (this is IContent ic)
            {
                if (ic.IsBookmarked())
                {
                    result = await Plugins.ContentCache.Unbookmark(ic);
                    if (result) Plugins.Alert.LongToast("Information", "Bookmark removed");
                }
                else
                {
                    result = await Plugins.ContentCache.Bookmark(ic);
                    if (result) Plugins.Alert.LongToast("Information", "Content bookmarked");
                }
            }

            if (result) await GlobalEventManager.Instance.Fire_OnBookmarkChanged();
            return result;
        }

        private async void Select(object obj)
        {
        }

        /// <summary>
        /// Unlike the toggle, this fires the change event and shows the removal toast whatever the
        /// cache returns.
        /// </summary>
        public async Task<bool> Unbookmark()
        {
            var result = await Plugins.ContentCache.Unbookmark(this as IContent);
            await GlobalEventManager.Instance.Fire_OnBookmarkChanged();
            Plugins.Alert.LongToast("Information", "Bookmark removed");
            return result;
        }

        /// <summary>
        /// Check if Content is Bookmarked.
        /// </summary>
        public bool IsBookmarked() => Plugins.ContentCache
                                             .GetContentMeta((this as IContent).PID, (this as IContent).Entity)
                                             ?.IsBookmarked ??
                                      false;

        /// <summary>
        /// Persisted under the key "{Entity}-{PID}-VC"; for example, entity Article with PID 42
        /// gives "Article-42-VC". A missing or non-numeric stored value parses to 0, and that 0 is
        /// cached. Non-IContent instances always read 0 and ignore writes.
        /// </summary>
        public int ViewCount
        {
            get
            {
                // Once _vc holds a value, storage is not read again, so later writes to the same
                // key from another instance are not seen here.
                if (!(this is IContent ic) || _vc.HasValue) return _vc ?? 0;

                int.TryParse(Plugins.Device.Get($"{ic.Entity}-{ic.PID}-VC"), out var c);

                _vc = c;

                return c;
            }
            set
            {
                if (!(this is IContent ic)) return;

                Plugins.Device.Store($"{ic.Entity}-{ic.PID}-VC", value.ToString());
                _vc = value;
            }
        }

        public bool IsRead => ViewCount > 0;

        /// <summary>
        /// True only for items that are new and have never been viewed.
        /// </summary>
        public bool IsReadOrNew => IsNew && !IsRead;

        public abstract bool IsNew { get; }

        /// <summary>
        /// Default product reference for download purchases, used when the server supplies no
        /// iapRef; subclasses may override it.
        /// </summary>
        public virtual string DownloadIAPRef { get; } = "com.examplepublisher.omdnld";

        /// <summary>
        /// Unique per item and customer: entity, PID, customer code and the suffix DNLD, e.g.
        /// Article-42-C001-DNLD. Null for non-IContent instances.
        /// </summary>
        public string DownloadPurchaseID
        {
            get
            {
                if (this is IContent ic)
                    return
                        $"{ic.Entity}-{ic.PID}-{SessionManager.Instance.Session.Model.Account.CustomerCode}-DNLD";
                return null;
            }
        }

        /// <summary>
        /// Keyed by subject ID rather than PID, so every item of one entity and subject shares a
        /// single access purchase. If SubjectVM is null, the subject part is empty, e.g.
        /// ImportantFAQ--C001-ACCESS.
        /// </summary>
        public virtual string AccessPurchaseID
        {
            get
            {
                if (this is IContent ic)
                {
                    var ic1 = SubjectVM?.Model as SubjectInfo;
                    return $"{ic.Entity}-{ic1?.ID}-{SessionManager.Instance.Session.Model.Account.CustomerCode}-ACCESS";
                }

                return null;
            }
        }

        /// <summary>
        /// Built once from the subject found under this item's lowercased Subject. ForEntity is
        /// copied from the item, and ForRuleType is ActDone for acts and RuleContent otherwise.
        /// ImportantFAQ items get null; nothing is cached for them, so the test repeats on each
        /// read.
        /// </summary>
        public SubjectInfoViewModel SubjectVM
        {
            get
            {
                if (_svm == null)
                    if (this is IContent ic)
                    {
                        if (ic.Entity == EntityType.ImportantFAQ) return null;

                        _svm = new SubjectInfoViewModel(QR.Instance.GetSubject((this as IContent).Subject.ToLower()).Model)
                        {
                            ForEntity = ic.Entity,
                            ForRuleType = ic.IsAct ? RuleType.ActDone : RuleType.RuleContent
                        };
                    }

                return _svm;
            }
        }

        /// <summary>
        /// Null when there is no subject or the subject has no IAP; _PurchaseAccess treats null as
        /// nothing to buy.
        /// </summary>
        public virtual IEnumerable<IAPData> IAPRefAccess => SubjectVM?.IAP == null ? null : SubjectVM?.IAPRefAccess;

        /// <summary>
        /// Serializes only the wrapped model, not this view model.
        /// </summary>
        public string GetJson() => JsonConvert.SerializeObject(Model);

        /// <summary>
        /// Depends only on AllowDownload of the detail chosen by GetFeatureAccess; ImportantFAQ and
        /// non-IContent items always get false.
        /// </summary>
        public bool CanDownload
        {
            get
            {
                if (this is IContent ic && ic.Entity != EntityType.ImportantFAQ)
                {
                    var fd = GetFeatureAccess();
                    return fd?.AllowDownload ?? false;
                }

                return false;
            }
        }

        /// <summary>
        /// Every condition must hold: IAP consumables enabled in the environment config, the
        /// feature detail allowing purchase, and the subject both allowing purchase and having IAP
        /// data.
        /// </summary>
        public virtual bool CanPurchaseAccess
        {
            get
            {
                if (!QR.Instance.Plugins.GetEnvConfig().EnableIAPConsumables) return false;

                if (this is IContent ic)
                {
                    if (ic.Entity == EntityType.ImportantFAQ) return false;
                    var fd = GetFeatureAccess();
                    var iap = SubjectVM?.IAP;
                    return fd?.AllowPurchase == true && SubjectVM.CanPurchaseAccess && iap != null;
                }

                return false;
            }
        }

        /// <summary>
        /// Defers to the subject's own flag, except that ImportantFAQ and non-IContent items get
        /// false.
        /// </summary>
        public virtual bool IsPurchaseEnabled
        {
            get
            {
                if (this is IContent ic)
                {
                    if (ic.Entity == EntityType.ImportantFAQ) return false;
                    return SubjectVM.IsPurchaseEnabled;
                }

                return false;
            }
        }

        public ICommand RequestDownloadCommand { get; private set; }

        public ICommand BookmarkCommand { get; private set; }

        public ICommand PurchaseAccessCommand { get; private set; }

        public ICommand OnSelectEntityCommand { get; set; }

        /// <summary>
        /// Content-type flags come from the runtime type; IsForm and IsSchedule default to false
        /// and are meant for overriding.
        /// </summary>
        public virtual bool IsAct => this is ActInfoViewModel;
        public virtual bool IsRule => this is RuleInfoViewModel;

        public virtual bool IsForm { get; }

        public virtual bool IsOM => this is OMInfoViewModel;

        public virtual bool IsSchedule => false;

        public virtual bool IsRF => this is ForumInfoViewModel;

        public virtual bool IsCL => this is CaseLawInfoViewModel;

        public virtual bool IsActOrRule => (IsAct || IsRule);

        /// <summary>
        /// Acts and rules are identified by their URL-encoded Key, and all other content by PID. In
        /// both cases the identifier is AES-encrypted by the crypto plugin and appended after the
        /// entity segment. Empty for non-IContent instances.
        /// </summary>
        [JsonIgnore]
        public string ShareUrl
        {
            get
            {
                if (!(this is IContent ic)) return string.Empty;

                if (ic.IsRule || ic.IsAct)
                    return
                        $"{BASEURI}/{ic.Entity}/{Plugins.Crypto.AESEncrypt(System.Web.HttpUtility.UrlEncode(ic.Key))}";

                return $"{BASEURI}/{ic.Entity}/{Plugins.Crypto.AESEncrypt(ic.PID.ToString())}";
            }
        }

        /// <summary>
        /// Subject ID 14 forces the acts detail even for rules, so that test must come before the
        /// per-type choices. Otherwise acts use ActsAccess, rules use RuleAccess, and everything
        /// else uses the per-entity detail.
        /// </summary>
        private FeatureAccessDetail GetFeatureAccess()
        {
            if (IsRule || IsAct)
                if (SubjectVM.Model.ID == 14)
                    return SubscriptionManager.Instance.ActsAccess;

            if (IsAct) return SubscriptionManager.Instance.ActsAccess;
            if (IsRule) return SubscriptionManager.Instance.RuleAccess;

            return SubscriptionManager.Instance.GetContentAccessDetail((this as IContent).Entity);
        }

        /// <summary>
        /// First asks the server to queue the download without a transaction. If it is not queued
        /// and consumables are enabled, the handler stops once the download purchase is verified.
        /// Otherwise, when the server reports iapPurchased, it buys the consumable and retries with
        /// the returned transaction ID. When iapPurchased is false, the server's errorReason is
        /// shown instead. Any exception becomes an alert.
        /// </summary>
        private async void _RequestDownload(object obj)
        {
            var transactionID = (string) null;

            try
            {
                if (!CanDownload)
                {
                    Plugins.Alert.Error("Information", "This content cannot be downloaded");
                    return;
                }

                var (queued, iapPurchased, errorReason, iapRef) = await RequestDownload(null);

                if (queued)
                {
                    Plugins.Alert.Error("Download Request",
                        "Your download request has been registered. You will be notified when your download is ready.");
                    return;
                }

                if (this is IContent ic)
                {
                    if (!QR.Instance.Plugins.GetEnvConfig().EnableIAPConsumables) return;

                    if (string.IsNullOrEmpty(ic.DownloadPurchaseID))
                        throw new Exception("Cannot Download this content");

                    var verified = await Plugins.VerifyPurchase(ic.DownloadPurchaseID);

                    if (verified) return;

                    // The server's iapRef takes precedence over the item's default. Expiry is
                    // null, so this purchase carries no end date, and the current machine ID is
                    // recorded with it.
                    var price = new ConsumablePurchaseData
                    {
                        ID = ic.DownloadPurchaseID,
                        IAPRef = iapRef ?? ic.DownloadIAPRef,
                        PID = ic.PID,
                        Entity = ic.Entity,
                        Expiry = null,
                        PurchaseDate = DateTime.UtcNow,
                        UUID = Plugins.Device.GetMachineID()
                    };

                    if (iapPurchased)
                    {
                        transactionID = await Plugins.PurchaseConsumable(price);

                        if (!string.IsNullOrEmpty(transactionID))
                        {
                            (queued, iapPurchased, errorReason, iapRef) = await RequestDownload(transactionID);
                            if (queued)
                                Plugins.Alert.Error("Download Request",
                                    "Your download request has been registered. You will be notified when your download is ready.");
                        }
                    }
                    else
                    {
                        Plugins.Alert.Error("Download Request",
                            errorReason);
                    }
                }
            }
            catch (Exception ex)
            {
                Plugins.Alert.Error("Download Request", ex.Message);
            }
        }

        /// <summary>
        /// Any false result from the toggle, including a failed unbookmark, shows the same error
        /// asking the user to view the item first.
        /// </summary>
        private async void Bookmark(object obj)
        {
            if (!await Bookmark())
                Plugins.Alert.Error("Error",
                    "Could not bookmark content. Please view the item atleast once to bookmark it.");
        }

        /// <summary>
        /// Runs CheckAccess with countForAccess false, so no remaining-views toast appears, and
        /// turns any thrown exception into false.
        /// </summary>
        public virtual bool HasAccess(ContentAction action = ContentAction.View)
        {
            try
            {
                CheckAccess(action, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Registers a download request using the account's customer code, email, name and
        /// subscription scheme. transactionID is null on the first attempt and set after a
        /// consumable purchase. Failures come back as (false, false, message, null) instead of
        /// being thrown.
        /// </summary>
        public async Task<(bool queued, bool iapPurchased, string errorReason, string iapRef)> RequestDownload(
            string transactionID)
        {
            if (!(this is IContent ic))
                return (false, false, "Unable to request download for this content", null);

            try
            {
                var drr = await Plugins.Services.OMS.RegisterDownloadRequest(new AppDownloadRequest
                {
                    PID = ic.PID,
                    CustomerCode = SessionManager.Instance.AccountInfo.CustomerCode,
                    EntityType = (short) ic.Entity,
                    Email = SessionManager.Instance.AccountInfo.EmailAddress,
                    Scheme = SessionManager.Instance.Session.Model.Subscription.SchemeName,
                    Name = SessionManager.Instance.AccountInfo.Name,
                    Title = ic.ContentTitle,
                    IAPTransaction = transactionID,
                    UUID = Plugins.Device.GetMachineID()
                });

                return (drr.queued, drr.iapPurchased, drr.errorReason, drr.iapRef);
            }
            catch (Exception ex)
            {
                return (false, false, ex.ExtractMessage(), null);
            }
        }

        /// <summary>
        /// An expired purchase is treated as absent, so callers can offer the purchase again.
        /// </summary>
        private ConsumablePurchaseData GetPurchasedAccess()
        {
            var pd = Plugins.GetPurchaseData(AccessPurchaseID);
            if (pd != null && pd.IsExpired()) return null;

            return pd;
        }

        /// <summary>
        /// Signals denial by throwing a feature exception and returns normally on success.
        /// ImportantFAQ items and an unexpired access purchase pass immediately, and a null feature
        /// detail fails. The remaining checks run in order: subject override, enablement, the
        /// subject purchase flag for acts and rules, date and count limits, then download or print
        /// permission.
        /// </summary>
        public virtual void CheckAccess(ContentAction action = ContentAction.View, bool countForAccess = true)
        {
            if (this is IContent ic)
            {
                if (ic.Entity == EntityType.ImportantFAQ) return;

                var purchasedAccess = GetPurchasedAccess();
                if (purchasedAccess != null)
                {
                    QR.Instance.Logger.Info($"Access provided until - {purchasedAccess.Expiry}");
                    return;
                }

                var fd = GetFeatureAccess();

                if (fd == null) throw new FeatureNotAccessibleException();

                var isXRef = action == ContentAction.XRef;

                var access = fd;

                var subjectID = QR.Instance.GetSubject(ic.Subject).Model.ID;

                QR.Instance.Logger.Info($"CheckAccess - Subject ID {subjectID} - {ic.Subject.ToLower()}");

                // If the detail lists this subject, that subject's access settings replace the
                // general ones for every later check.
                if (fd.Subjects?.Any(s => s.ID == subjectID) == true)
                {
                    QR.Instance.Logger.Info($"CheckAccess - Subject ID {subjectID} - reassigning access");
                    access = fd.Subjects.Single(s => s.ID == subjectID).Access;
                }

                if (!access.IsEnabled)
                {
                    QR.Instance.Logger.Info(
                        $"Access not enabled for {GetType().Name} - {subjectID} - {ic.Subject.ToLower()}");
                    throw new FeatureNotAccessibleException();
                }

                if (IsRule || IsAct)
                    if (!SubjectVM.Model.EnablePurchase)
                    {
                        QR.Instance.Logger.Info(
                            $"Subject not enabled for purchase - {subjectID} - {ic.Subject.ToLower()}");
                        throw new FeatureNotAccessibleException();
                    }

                // Only viewing and cross-references are limited by date and count; Download and
                // Print go straight to the permission checks.
                if (action == ContentAction.View || isXRef)
                {
                    var timesOk = !access.Times.HasValue;

                    var isDateOk = CanAccess(ic, access, out var ad, out var sd);

                    #region MAG CHECK

                    // With magazine access and LimitAccessToSubscription set, the window becomes
                    // the magazine subscription's start and end dates, replacing the result of
                    // CanAccess. On failure, those dates are the ones reported in the exception.
                    if (SubscriptionManager.Instance.HasMagazineAccess())
                        if (fd.LimitAccessToSubscription.GetValueOrDefault())
                        {
                            var sub = SubscriptionManager.Instance.MagAccess;
                            isDateOk = DateUtils.IsBetween((DateTime) ic.Dated, sub.StartDate, sub.EndDate);

                            if (!isDateOk)
                            {
                                ad = sub.StartDate;
                                sd = sub.EndDate;
                            }
                        }

                    #endregion


                    if (!isDateOk)
                        throw new FeatureAccessDateWindowException(in ad, in sd);

                    // The limit is checked against the item's current ViewCount; the exception
                    // reports Times from the general detail fd.
                    timesOk = TimesOk(ic, access, timesOk, countForAccess);

                    if (!timesOk) throw new FeatureViewCountExceededException(fd.Times.GetValueOrDefault());
                }

                if (action == ContentAction.Download && !access.AllowDownload)
                    throw new FeatureDownloadNotEnabledException();

                // Printing requires both download and print permission.
                if (action == ContentAction.Print)
                    if (!access.AllowDownload || !access.AllowPrint)
                        throw new FeaturePrintNotEnabledException();
            }
        }

        /// <summary>
        /// Reads whether _queries has any items; the setter only updates and notifies the separate
        /// backing field.
        /// </summary>
        [JsonIgnore]
        public bool HasQueries
        {
            get => _queries?.Any() == true;
            set => SetProperty(ref _hasQueries, value);
        }

        /// <summary>
        /// Fetches page 1 of related forum items only when _queries already has items, and replaces
        /// them. Otherwise it returns the current list, or an empty one, never null.
        /// </summary>
        public virtual async Task<IList<ForumInfoViewModel>> GetRelatedQueries()
        {
            if (this is IContent ic && HasQueries)
            {
                var result = await Plugins.Services.OMS.GetRelatedForum((int) ic.PID, 1, (int) ic.Entity);
                _queries = result.Result.Select(i => new ForumInfoViewModel(i)).ToList();
                _hasQueries = true;
            }

            return _queries ?? new List<ForumInfoViewModel>();
        }

        /// <summary>
        /// Only runs for articles whose queries are not yet loaded: one call returns both the
        /// content URL and its related queries, which seed _queries. Later calls, and all other
        /// entities, return an empty string.
        /// </summary>
        public virtual async Task<string> RefreshMetaData()
        {
            if (this is IContent ic && ic.Entity == EntityType.Article && _queries == null)
            {
                var ru = await Services.OMS.GetContentUrl(ic.PID, ic.Entity);
                _queries = ru.queries.Select(q => new ForumInfoViewModel(q)).ToList();

                return ru.url;
            }

            return string.Empty;
        }

        public virtual async Task RefreshModels()
        {
        }

        /// <summary>
        /// Allows views up to and including the limit: with Times 3, ViewCount 3 passes and 4
        /// fails. When counting, the toast shows Times minus ViewCount, which here is 0 view(s)
        /// remaining.
        /// </summary>
        private static bool TimesOk(IContent ic, FeatureAccessDetail fd, bool timesOk, bool countForAccess)
        {
            if (!fd.Times.HasValue) return true;

            var times = ic.ViewCount;

            timesOk = times <= fd.Times.Value;

            if (countForAccess && timesOk)
                QR.Instance.Alert.ShortToast("View Count", $"{fd.Times.Value - times} view(s) remaining");

            return timesOk;
        }

        /// <summary>
        /// startDate is the newest allowed item date: UTC today minus Days, or today when Days is
        /// unset. endDate is the oldest: today minus EDays when EDays is positive, otherwise 100
        /// years back. Items with no date always pass. Example: Days 30 and EDays 365 allow items
        /// dated from 365 to 30 days ago, both ends inclusive.
        /// </summary>
        internal static bool CanAccess(IContent ic, FeatureAccessDetail fd, out DateTime startDate, out DateTime endDate)
        {
            var adok = false;

            var sd = DateTime.UtcNow;

            startDate = sd.Date;

            sd = DateTime.UtcNow;

            sd = sd.AddYears(-100);

            endDate = sd.Date;

            if (fd.Days.HasValue) startDate = startDate.AddDays(-1 * fd.Days.Value);

            if (fd.EDays.GetValueOrDefault() > 0)
            {
                sd = DateTime.UtcNow;

                sd = sd.Date;

                endDate = sd.AddDays(-1 * fd.EDays.GetValueOrDefault());
            }

            if (!ic.Dated.HasValue) adok = true;

            if (ic.Dated.HasValue && ic.Dated.GetValueOrDefault().Date >= endDate)
                if (ic.Dated.HasValue && ic.Dated.GetValueOrDefault().Date <= startDate)
                    adok = true;
            return adok;
        }
    }
}
