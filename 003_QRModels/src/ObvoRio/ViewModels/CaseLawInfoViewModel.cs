/*
 * Wraps a case-law record as a content item. Most properties read straight from the model or
 * return fixed values, so case law reports no versions, is never new and is never GSR. Display
 * text comes from the citation, the whitespace-collapsed title and a humanized date. GetContent is
 * the one asynchronous path: after the inherited access check it returns the stored content, or,
 * when none is stored, asks the OMS service for a URL and downloads the body from it.
 */
using HtmlAgilityPack;

using Newtonsoft.Json;

using OMTypes;

using QRModels.ViewModels;

using ObvoRio.Infrastructure;
using ObvoRio.Services.OM;

using Taltevo.CommonTypes;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Utilities;

namespace ObvoRio.ViewModels
{

    using Humanizer;

    public class CaseLawInfoViewModel : ContentBaseViewModel<CaseLawItemDetail, CaseLawInfoViewModel>, IContent, IOtherContent
    {
        public bool ContentHasTitle { get; } = true;
        public override string DownloadIAPRef { get; } = "com.zenmeto.spapp.cldnld";

        /// <inheritdoc />
        public CaseLawInfoViewModel()
            : base(null)
        {
        }

        /// <inheritdoc />
        public CaseLawInfoViewModel(CaseLawItemDetail model)
            : base(model)
        {
        }
        

        public string ShortTitle
        {
            get
            {
                // A missing citation becomes an empty string, so ShortTitleWithVersion and
                // ContentHeading, which reuse it, are never null either.
                return Model.Citation ?? "";
            }
        }

        public string ShortTitleWithVersion
        {
            get
            {
                return ShortTitle;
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
            // A record with no ID reports 0.
            get { return Model.ID ?? default; }
        }

        public long PID
        {
            get { return Model.PID; }
        }

        public EntityType Entity
        {
            get
            {
                return EntityType.CaseLaw;
            }
        }

        public string ContentTitle
        {
            get
            {
                // Trims the title, collapses each run of whitespace to one space and then
                // truncates to 200, so a line break plus indentation between two words comes out
                // as a single space.
                return global::Utilities.StringExtensions.Truncate(Regex.Replace(Model.Title.Trim(), @"\s+", " "), 200);
            }
        }

        public string Key
        {
            get
            {
                return Model.CitationKey;
            }
        }

        public string DaysAgo
        {
            get
            {
                return Model.Dated.Humanize();
            }
        }

        public DateTime? Dated
        {
            get
            {
                return Model.Dated;
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                // With no update time this falls back to DateTime.MinValue.
                return Model.UpdateUtc ?? default;
            }
        }

        public string Status
        {
            get
            {
                // For SNIndex 12, SNYear 7 and case type Civil this gives "SN:12/7, Case Type :
                // Civil".
                return $"SN:{Model.SNIndex}/{Model.SNYear}, Case Type : {Model.CaseType}";
            }
        }

        public string Content { get { return Model.Content; } }

        public bool HasVersions { get { return false; } }

        public bool IsLatestVersion { get { return true; } }

        public override bool IsNew { get { return false; } }

        public bool IsGSR { get { return false; } }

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
            // The returned Content is the stored body, or the downloaded one when the stored body
            // is empty; PushMemory is true only when it was downloaded.
            if (string.IsNullOrEmpty(url))
            {
                var detail = await Services.OMS.GetContentUrl(pid, Entity);
                url = await (await new HttpClient().GetAsync(detail.Item1)).Content.ReadAsStringAsync();
                ignoreCache = true;
            }
            return (url, pid, ignoreCache);
        }

        public string Subject
        {
            get
            {
                // Yields "N/A" when the subject list is not loaded or has no match, but
                // SingleOrDefault throws if two subjects share the ID.
                return QR.Instance.SubjectSearchVM?.Items.SingleOrDefault(s => s.Model.ID == Model.SubjectID)?.Name ?? "N/A";
            }
        }

        public int? Year
        {
            get
            {
                return Model.Dated?.Year;
            }
        }
    }
}
