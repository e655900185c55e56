/*
 * Wraps a rule record as versioned content, and derives a subclass for acts that changes only the
 * rule and act flags and the access purchase ID. Version lists come from the OMS service, either
 * by rule key in GetVersions or as part of the combined content lookup in RefreshMetaData. Each
 * path builds sibling view models sorted newest first and gives every sibling a copy of the same
 * list, so HasVersions and IsLatestVersion work on each version. GetContent loads versions first,
 * then, if no body is stored, lets RefreshMetaData fill queries, GIDs and versions and return the
 * URL it downloads from.
 */
using QRModels.ViewModels;

using HtmlAgilityPack;

using Newtonsoft.Json;

using Taltevo.CommonTypes;

using ObvoRio.Infrastructure;
using ObvoRio.Services.OM;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Utilities;
using OMTypes;

namespace ObvoRio.ViewModels
{

    using Humanizer;

    /// <summary>
    /// The rule info.
    /// </summary>
    public class RuleInfoViewModel : ContentBaseViewModel<RuleInfo, RuleInfoViewModel>, IContent, IRuleContent
    {
        public override string DownloadIAPRef { get; } = "com.zenmeto.spapp.rulednld";

        public bool ContentHasTitle { get; } = true;

        /// <inheritdoc />
        public RuleInfoViewModel()
            : base(null)
        {
        }

        /// <inheritdoc />
        public RuleInfoViewModel(RuleInfo model)
            : base(model)
        {
        }

        public string ShortTitle
        {
            get
            {
                // Table rules of subject 14 are titled as articles, with rule number "0" shown as
                // PREAMBLE; section rules read "Section - 3"; any other type uses its enum name,
                // as in "{type} - 7".
                if (Model.SubjectID == 14 && Model.RuleType == RuleType.Table)
                {
                    if (Model.RuleNo == "0")
                        return "PREAMBLE";
                    else
                        return "Article - " + Model.RuleNo;
                }
                else if (Model.RuleType == RuleType.Sec)
                    return "Section - " + Model.RuleNo;
                else
                    return $"{Model.RuleType} - {Model.RuleNo}";
            }
        }

        public string ShortTitleWithVersion
        {
            get
            {
                // For section 3, version 2 this gives "Section - 3, Version - 2 of (subject
                // name)", using the Subject lookup below.
                return $"{ShortTitle}, Version - {Model.Version} of ({Subject})";
            }
        }
        public string ContentHeading
        {
            get
            {
                return ShortTitle;
            }
        }
        public long ID
        {
            get { return Model.ID; }
        }

        public long PID
        {
            get { return Model.PID; }
        }

        public EntityType Entity
        {
            get
            {
                return EntityType.Rule;
            }
        }

        public string ContentTitle
        {
            get
            {
                // The title is parsed as HTML so only its text survives, and whitespace runs then
                // collapse to single spaces.
                var document = new HtmlAgilityPack.HtmlDocument();
                document.LoadHtml(Model.Title.Trim());
                return Regex.Replace(document.DocumentNode.InnerText, @"\s+", " ");
            }
        }

        public string Key
        {
            get
            {
                return Model.RuleKey;
            }
        }

        public string DaysAgo
        {
            get
            {
                return Model.UpdatedUTC.Humanize();
            }
        }

        public DateTime? Dated
        {
            get
            {
                return null;
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                // Prefers the update time, then the creation time, and with neither gives
                // DateTime.MinValue.
                return Model.UpdatedUTC ?? Model.CreatedUTC ?? default;
            }
        }

        public string Status
        {
            get
            {
                return $"Updated {DaysAgo}";
            }
        }

        public string Content { get { return Model.Content; } }

        /// <summary>
        /// A null list makes the lifted comparison false, so versions must be loaded and number at
        /// least two.
        /// </summary>
        public bool HasVersions { get { return Versions?.Count > 1; } }

        public bool IsLatestVersion
        {
            get
            {
                if (Versions == null) return false;
                // Versions holds sibling view models rather than this instance, so the match is by
                // version number against the highest one.
                return Version == Versions.Max(v => v.Version);
            }
        }

        /// <summary>
        /// A missing update time counts as DateTime.MinValue, which makes the rule not new.
        /// </summary>
        public override bool IsNew { get { return (DateTime.UtcNow - Model.UpdatedUTC.GetValueOrDefault()).TotalDays < 30; } }

        public bool IsGSR { get { return false; } }

        public IList<string> Keywords
        {
            get;
        }

        public int? Year { get { return Model.CreatedUTC?.Year; } }

        public string Subject
        {
            get
            {
                return QR.Instance.SubjectSearchVM?.Items.SingleOrDefault(s => s.Model.ID == Model.SubjectID)?.Name ?? "N/A";
            }
        }
        public override bool IsRule => true;

        public override bool IsAct => false;

        
        public short Version { get { return Model.Version; } }

        [JsonIgnore]
        public SynchronizedObservableCollection<RuleInfoViewModel> Versions { get; set; }

        public async Task<IEnumerable<RuleInfoViewModel>> GetVersions()
        {
            // Notifications go out before the cache check, so bound views re-read both flags even
            // when nothing is fetched.
            OnPropertyChanged(nameof(IsLatestVersion));
            OnPropertyChanged(nameof(HasVersions));

            if (Versions != null)
                return Versions;

            try
            {
                var versions = (await Services.OMS.GetRuleInfoVersions(Model.RuleKey))
                    .OrderByDescending(v => v.Version).Select(v => new RuleInfoViewModel(v)).ToList();
                // Each sibling gets its own collection over the same ordered items, so its own
                // flags compare against the newest version.
                foreach (var v in versions)
                    v.Versions = new SynchronizedObservableCollection<RuleInfoViewModel>(versions);
                Versions = new SynchronizedObservableCollection<RuleInfoViewModel>(versions);

                OnPropertyChanged(nameof(IsLatestVersion));
                OnPropertyChanged(nameof(HasVersions));
            }
            catch(Exception ex)
            {
                // On failure an empty list is cached, so later calls return it without asking the
                // service again and HasVersions reports false.
                Versions = new SynchronizedObservableCollection<RuleInfoViewModel>();
            }
            return Versions;
        }

        public bool HasGOI { get { return GIDList?.Any() ?? false; } }

        [JsonIgnore]
        public IList<GIDInfo> GIDList { get { return _GIDs; } set { SetProperty(ref _GIDs, value); } }
        [JsonIgnore]
        public IList<GIDInfo> _GIDs;

        public async Task RefreshGIDs()
        {
            GIDList = Model.GIDList;
            // Uses the model's list when it has entries; otherwise fetches the list for this rule
            // key and version and stores it on the model, so the next call skips the service.
            if (GIDList == null || !GIDList.Any())
            {
                var gidInfoList = await Services.OMS.GetGidInfoForRuleKey(Model.RuleKey, Model.Version);
                Model.GIDList = gidInfoList.ToList();
                GIDList = Model.GIDList;
                OnPropertyChanged(nameof(HasGOI));
            }
            OnPropertyChanged(nameof(HasGOI));
        }

        public async Task<(string Content, long PID, bool PushMemory)> GetContent(ContentAction action = ContentAction.View)
        {
            CheckAccess(action);
            // Versions load before content, so the version flags are ready even when the body is
            // stored locally.
            await GetVersions();
            var oldPID = PID;
            var ignoreCache = false;
            var url = Content;
            if (string.IsNullOrEmpty(url))
            {
                // RefreshMetaData returns the content URL, which is then downloaded as the body;
                // PushMemory is true only on this path.
                url = await RefreshMetaData();
                url = await new HttpClient().GetStringAsync(url);
                ignoreCache = true;
            }
            return (url, oldPID, ignoreCache);
        }

        public override string ToString()
        {
            return $"{ShortTitle} - Version {Model.Version}";
        }

        public override async Task<string> RefreshMetaData()
        {
            try
            {
                var contentInfo = await Services.OMS.GetContentUrl(PID, EntityType.Rule);
                // One service result carries the URL, forum queries, GID list and versions
                // together, as Item1 to Item4.
                _queries = contentInfo.Item2.Select(q => new ForumInfoViewModel(q)).ToList();
                Model.GIDList = contentInfo.Item3.ToList();
                var versions = contentInfo.Item4
                .OrderByDescending(v => v.Version).Select(r => new RuleInfoViewModel(r)).ToList();
                foreach (var v in versions)
                    v.Versions = new SynchronizedObservableCollection<RuleInfoViewModel>(versions);
                // This replaces any cached list, so the GetVersions call below only re-raises
                // notifications and returns that list.
                Versions = new SynchronizedObservableCollection<RuleInfoViewModel>(versions);
                OnPropertyChanged(nameof(HasGOI));
                OnPropertyChanged(nameof(IsLatestVersion));
                OnPropertyChanged(nameof(HasVersions));
                await GetVersions();
                return contentInfo.Item1;
            }
            catch(Exception ex)
            {
                // Errors are logged and an empty string is returned in place of a URL.
                Logger.Error(ex, ex.Message);
            }
            return string.Empty;
        }
    }

    public class ActInfoViewModel : RuleInfoViewModel
    {
        public override string AccessPurchaseID
        {
            get
            {
                // Subject 3 and code C1 give "ACT-3-C1-ACCESS"; with no subject the ID part is
                // empty, giving "ACT--C1-ACCESS".
                var subjId = SubjectVM?.Model.ID;
                var code = SessionManager.Instance.Session.Model.Account.CustomerCode;
                return $"ACT-{subjId}-{code}-ACCESS";
            }
        }

        public override bool IsAct => true;

        public override bool IsRule => false;

        /// <inheritdoc />
        public ActInfoViewModel(RuleInfo model) : base(model)
        {
        }
    }
}
