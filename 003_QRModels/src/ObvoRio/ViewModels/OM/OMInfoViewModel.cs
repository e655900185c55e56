/*
 * Wraps an OM record as a content item, reading most values from the nested OM object and its
 * date. Titles are cleaned of escaped line-break and tab text and then truncated. IsNew, IsGSR and
 * Status are derived from that date and the record's keys. GetContent checks access, and when no
 * content is stored it fetches the content URL and related forum queries from the OMS service,
 * keeps the queries in the inherited _queries field and downloads the body; View actions also
 * raise the inherited view count.
 */
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Utilities;

namespace ObvoRio.ViewModels
{
    using Humanizer;

    using OMTypes;

    public class OMInfoViewModel : ContentBaseViewModel<OMInfo, OMInfoViewModel>, IContent, IOtherContent
    {
        public bool ContentHasTitle { get; } = true;
        /// <inheritdoc />
        public OMInfoViewModel()
            : base(null)
        {
        }

        /// <inheritdoc />
        public OMInfoViewModel(OMInfo model)
            : base(model)
        {
        }

        public string ShortTitle
        {
            get
            {
                // The patterns are literal text, not control characters: a backslash-r-backslash-n
                // sequence is removed and a backslash-t sequence becomes a space.
                return Model.GI.Replace("\\r\\n", "").Replace(@"\t", " ");
            }
        }

        public string ShortTitleWithVersion
        {
            get
            {
                return global::Utilities.StringExtensions.Truncate(ShortTitle, 200);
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
                return EntityType.OM;
            }
        }

        public string ContentTitle
        {
            get
            {
                // Collapses whitespace runs to single spaces, then truncates to 100 through
                // TruncateEx.
                return Regex.Replace(Model.Title.Trim(), @"\s+", " ").TruncateEx(100);
            }
        }

        public string Key
        {
            get
            {
                return Model.OM.Key;
            }
        }

        public string DaysAgo
        {
            get
            {
                return Model.OM.Dated.Humanize();
            }
        }

        public DateTime? Dated
        {
            get
            {
                return Model.OM.Dated;
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                // Falls back to the OM date when no update time is recorded.
                return Model.UpdatedUTC ?? Model.OM.Dated;
            }
        }

        public string Status
        {
            get
            {
                // The date is formatted as day, abbreviated month and two-digit year, followed by
                // the humanized age from DaysAgo.
                return $"OMI:{Model.OMI}, dated : {Model.OM.Dated:dd-MMM-yy}, {DaysAgo}";
            }
        }

        public string Content { get { return Model.Content; } }

        public bool HasVersions { get { return false; } }

        public bool IsLatestVersion { get { return true; } }

        /// <summary>
        /// True while fewer than 30 days have passed between the OM date and the current UTC time.
        /// </summary>
        public override bool IsNew { get { return (DateTime.UtcNow - Model.OM.Dated).TotalDays < 30; } }

        public bool IsGSR { get { return !string.IsNullOrEmpty(Model.GSRKey); } }

        public IList<string> Keywords
        {
            get;
        }

        public async Task<(string Content, long PID, bool PushMemory)> GetContent(ContentAction action)
        {
            CheckAccess(action);
            var pid = PID;
            var ignoreCache = false;
            var url = Content;
            if (string.IsNullOrEmpty(url))
            {
                var detail = await Services.OMS.GetContentUrl(pid, Entity);
                _queries = detail.Item2.Select(q => new ForumInfoViewModel(q)).ToList();
                url = await (await new HttpClient().GetAsync(detail.Item1)).Content.ReadAsStringAsync();
                ignoreCache = true;
            }
            // The view count rises on every View action, whether the body was stored or
            // downloaded.
            if (action == ContentAction.View)
                ViewCount++;
            return (url, pid, ignoreCache);
        }

        public string Subject
        {
            get
            {

                // No "N/A" fallback applies here, so an unmatched subject gives null.
                return QR.Instance.Subjects.SingleOrDefault(s => s.Model.ID == Model.SubjectID)?.Name;
            }
        }

        public IList<string> Versions
        {
            get { return new List<string>(); }
        }

        public int? Year
        {
            get
            {
                return Model.OM.Dated.Year;
            }
        }
    }
}
