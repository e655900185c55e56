/*
 * Maps the backend's "om/" endpoints onto typed async methods. Lookups by numeric PID or string
 * key are GETs with query arguments, while the subject searches and GetAnnouncements POST their
 * criteria object as JSON and get a SearchResult back. Every call goes through ClientServiceBase,
 * so it carries the session and device headers, and a failed status surfaces as an
 * HttpRequestException with the server's message. GetContentUrl and RegisterDownloadRequest unpack
 * the server's result object into a tuple; the rest return the deserialized value as it is.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OMTypes;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using QRTypes;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.Types;

namespace ObvoRio.Services
{
    /// <summary>The content service: office memorandums, case laws, readers' forum, rules and their content.</summary>
    public class OMService : ClientServiceBase
    {
        /// <summary>
        /// A given url replaces env.ProdBaseUrl, and env is then not read at all. "om/" is appended
        /// either way, so the base needs a trailing slash: one ending in "api/" becomes "api/om/",
        /// and GetSubjects then requests "api/om/GetSubjects".
        /// </summary>
        public OMService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment env, string url = null)
            : base(device, logger, dispatcher, (url ?? env.ProdBaseUrl) + "om/")
        {
        }

        public async Task<IList<SubjectInfo>> GetSubjects() => await GetAsync<IList<SubjectInfo>>("GetSubjects");

        public async Task<SearchResult<OMInfo>> GetOMListForSubject(OMSearchCriteria criteria)
            => await PostAsync<OMSearchCriteria, SearchResult<OMInfo>>("GetOMListForSubject", criteria);

        public async Task<SearchResult<CaseLawItemDetail>> GetCaseLawsForSubject(CaseLawSearchCriteria criteria)
            => await PostAsync<CaseLawSearchCriteria, SearchResult<CaseLawItemDetail>>("GetCaseLawsForSubject", criteria);

        public async Task<SearchResult<ForumItemDetail>> GetReadersForumsForSubject(ForumSearchCriteria criteria)
            => await PostAsync<ForumSearchCriteria, SearchResult<ForumItemDetail>>("GetReadersForumsForSubject", criteria);

        public async Task<SearchResult<RuleInfo>> GetRulesForSubject(RuleSearchCriteria criteria)
            => await PostAsync<RuleSearchCriteria, SearchResult<RuleInfo>>("GetRulesForSubject", criteria);

        public async Task<SearchResult<AnnouncementDetailInfo>> GetAnnouncements(Taltevo.CommonTypes.DataTypes.AnnouncementSearchCriteria criteria)
            => await PostAsync<Taltevo.CommonTypes.DataTypes.AnnouncementSearchCriteria, SearchResult<AnnouncementDetailInfo>>("GetAnnouncements", criteria);

        /// <summary>
        /// The PID goes out as ?pid= with the number in invariant form, and an empty response body
        /// comes back as null.
        /// </summary>
        public async Task<OMInfo> GetOMbyPID(long pid) => await GetAsync<OMInfo>("GetOMbyPID", ("pid", pid));

        public async Task<CaseLawItemDetail> GetCLbyPID(long pid) => await GetAsync<CaseLawItemDetail>("GetCLbyPID", ("pid", pid));

        public async Task<ForumItemDetail> GetRFbyPID(long pid) => await GetAsync<ForumItemDetail>("GetRFbyPID", ("pid", pid));

        public async Task<RuleInfo> GetRUbyPID(long pid) => await GetAsync<RuleInfo>("GetRUbyPID", ("pid", pid));

        /// <summary>
        /// A null ruleKey is left out of the query rather than sent empty.
        /// </summary>
        public async Task<RuleInfo> GetRuleInfo(string ruleKey) => await GetAsync<RuleInfo>("GetRuleInfo", ("ruleKey", ruleKey));

        public async Task<IList<RuleInfo>> GetRuleInfoVersions(string ruleKey)
            => await GetAsync<IList<RuleInfo>>("GetRuleInfoVersions", ("ruleKey", ruleKey));

        public async Task<IList<GIDInfo>> GetGidInfoForRuleKey(string ruleKey, int version)
            => await GetAsync<IList<GIDInfo>>("GetGidInfoForRuleKey", ("ruleKey", ruleKey), ("version", version));

        /// <summary>
        /// The booleans travel as True or False, the text Convert.ToString gives them.
        /// </summary>
        public async Task<IList<OMInfo>> GetOMListForOMKey2(string omKey, string subject, bool evenNumber, bool isGSR)
            => await GetAsync<IList<OMInfo>>("GetOMListForOMKey2", ("omKey", omKey), ("subject", subject), ("evenNumber", evenNumber), ("isGSR", isGSR));

        /// <summary>
        /// index and year are shorts, so only values from -32768 to 32767 can be asked for.
        /// </summary>
        public async Task<IList<OMInfo>> GetOMForIndex(short index, short year, bool isAnnual)
            => await GetAsync<IList<OMInfo>>("GetOMForIndex", ("index", index), ("year", year), ("isAnnual", isAnnual));

        public async Task<IList<CaseLawItemDetail>> GetCaseLawsForKey(string clKey)
            => await GetAsync<IList<CaseLawItemDetail>>("GetCaseLawsForKey", ("clKey", clKey));

        public async Task<SearchResult<ForumItemDetail>> GetRelatedForum(int pid, int pageIndex, int entityType)
            => await GetAsync<SearchResult<ForumItemDetail>>("GetRelatedForum", ("pid", pid), ("pageIndex", pageIndex), ("entityType", entityType));

        /// <summary>The URL of an item's content, with its related queries, GOI decisions and versions.</summary>
        public async Task<(string url, IList<ForumItemDetail> queries, IList<GIDInfo> gids, IList<RuleInfo> versions)> GetContentUrl(long pid, EntityType entity)
        {
            // entity is an enum, so the query carries its numeric value, not its name.
            var info = await GetAsync<ContentUrlInfo>("GetContentUrl", ("pid", pid), ("entity", entity));
            // Lists the server leaves out come back empty, and an empty body gives a null URL with
            // three empty lists. Callers can loop without null checks but still have to check url.
            return (info?.Url, info?.Queries ?? new List<ForumItemDetail>(), info?.GIDs ?? new List<GIDInfo>(), info?.Versions ?? new List<RuleInfo>());
        }

        public async Task<(bool queued, bool iapPurchased, string errorReason, string iapRef)> RegisterDownloadRequest(AppDownloadRequest request)
        {
            // An empty response body leaves result null, and reading its fields then throws
            // NullReferenceException.
            var result = await PostAsync<AppDownloadRequest, DownloadRequestResult>("RegisterDownloadRequest", request);
            return (result.Queued, result.IAPPurchased, result.ErrorReason, result.IAPRef);
        }

        public async Task<IList<IList<AppDownloadRequest>>> GetRequestedDownloads(string customerCode)
            => await GetAsync<IList<IList<AppDownloadRequest>>>("GetRequestedDownloads", ("customerCode", customerCode));

        public async Task<IList<GIDInfo>> GetGSRNotificationsForSubject(long subjectID)
            => await GetAsync<IList<GIDInfo>>("GetGSRNotificationsForSubject", ("subjectID", subjectID));

        public async Task<IList<Info>> GetChapters() => await GetAsync<IList<Info>>("GetChapters");

        public async Task<ConfigurationInfo> GetConfigDetails() => await GetAsync<ConfigurationInfo>("GetConfigDetails");

        public async Task<IList<FillableForm>> GetFillableForms() => await GetAsync<IList<FillableForm>>("GetFillableForms");
    }
}
