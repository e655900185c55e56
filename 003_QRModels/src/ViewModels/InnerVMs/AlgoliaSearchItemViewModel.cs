/*
 * Wraps one Algolia search hit as IContent, reading titles, IDs, entity type and dates straight
 * from the hit's highlight data. Fuller details come from an inner view model that RefreshModels
 * loads from the OMS service according to the entity type. Once it is loaded, IsAct, Subject,
 * Year, LastUpdated, ContentHeading and related queries defer to it. GetContent calls
 * RefreshModels first, so callers need not load it themselves.
 */
using Humanizer;
using OMTypes;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Utilities;

namespace ObvoRio.ViewModels
{
    public class AlgoliaSearchItemViewModel : ContentBaseViewModel<AlgoliaSearchItem, AlgoliaSearchItemViewModel>, IContent
    {
        /// <summary>
        /// Null until RefreshModels loads it; loaded at most once, because RefreshModels returns
        /// early when it is already present.
        /// </summary>
        private IContent innerVM;

        public AlgoliaSearchItemViewModel() : base(null)
        {
        }

        public AlgoliaSearchItemViewModel(AlgoliaSearchItem model) : base(model)
        {
        }

        public override bool IsAct => innerVM?.IsAct ?? false;
        public override bool IsRule => Entity == EntityType.Rule;
        public override bool IsForm { get; }
        public override bool IsOM => Entity == EntityType.OM;
        public override bool IsSchedule => false;
        public override bool IsRF => Entity == EntityType.ReadersForum;
        public override bool IsCL => Entity == EntityType.CaseLaw;
        public bool ContentHasTitle => Entity != EntityType.ReadersForum;
        /// <summary>
        /// Matches the inner model's subject abbreviation against the loaded subjects; null before
        /// RefreshModels, and SingleOrDefault throws if two subjects share that abbreviation.
        /// </summary>
        public long? SubjectID => QR.Instance.Subjects.SingleOrDefault(s => s.Model.Abbr == innerVM?.Subject)?.Model.ID;
        public string Keyword => Model.keyword;
        /// <summary>
        /// Strips the &lt;em&gt; highlight tags, turns tabs into spaces, collapses whitespace runs
        /// to one space and truncates to 200 characters; for example "Pay
        /// &lt;em&gt;rules&lt;/em&gt;\t  text" becomes "Pay rules text".
        /// </summary>
        public string ContentTitle => Utilities.StringExtensions.Truncate(Regex.Replace(Model._highlightResult.itemInfo.Title.Replace("<em>", string.Empty).Replace("</em>", string.Empty).Replace("\t", " "), "\\s+", " "), 200);

        public string ShortTitle => Model._highlightResult.keyword.Replace("<em>", string.Empty).Replace("</em>", string.Empty);

        public string ContentHeading
        {
            get
            {
                // Prefers the inner model's short title once loaded, otherwise the de-highlighted
                // keyword.
                return innerVM?.ShortTitle ?? ShortTitle;
            }
        }

        public string ShortTitleWithVersion => ShortTitle.Replace("<em>", string.Empty).Replace("</em>", string.Empty);

        public long ID => long.Parse(Model.objectID);

        public long PID => long.Parse(Model._highlightResult.itemInfo.PID);

        public string Key => string.Empty;

        /// <summary>
        /// Etype is parsed as a byte and then cast, so a non-numeric value or one outside 0-255
        /// throws.
        /// </summary>
        public EntityType Entity => (EntityType)byte.Parse(Model._highlightResult.itemInfo.Etype);

        public string DaysAgo
        {
            get
            {
                var date = Model._highlightResult.itemInfo.Date;
                return date == null ? null : DateUtils.ParseDate(date).Humanize();
            }
        }

        public DateTime? Dated
        {
            get
            {
                var date = Model._highlightResult.itemInfo.Date;
                return date == null ? (DateTime?)null : DateUtils.ParseDate(date);
            }
        }

        /// <summary>
        /// Reports the current UTC time until the inner model is loaded.
        /// </summary>
        public DateTime LastUpdated => innerVM?.LastUpdated ?? DateTime.UtcNow;
        public string Content => string.Empty;
        public bool HasVersions => false;
        public bool IsLatestVersion => true;
        /// <summary>
        /// True when the hit's date falls within the past year, measured against UTC now.
        /// </summary>
        public override bool IsNew => DateUtils.ParseDate(Model._highlightResult.itemInfo.Date) > DateTime.UtcNow.AddYears(-1);
        public bool IsGSR => false;
        public IList<string> Keywords { get; set; }

        public async Task RefreshModels()
        {
            if (innerVM != null)
            {
                return;
            }

            // Only OM, case-law, forum and rule hits are fetched, each looked up by PID; any other
            // entity type leaves innerVM null.
            switch (Entity)
            {
                case EntityType.OM:

                    var om = await Services.OMS.GetOMbyPID(PID);
                    innerVM = new OMInfoViewModel(om);

                    break;

                case EntityType.CaseLaw:

                    var cls = await Services.OMS.GetCaseLawsForSubject(new CaseLawSearchCriteria { PID = PID });
                    // Takes the first case law returned for the PID query; First throws if the
                    // result is empty.
                    innerVM = new CaseLawInfoViewModel(cls.Result.First());

                    break;

                case EntityType.ReadersForum:

                    var rf = await Services.OMS.GetRFbyPID(PID);
                    innerVM = new ForumInfoViewModel(rf);
                    break;

                case EntityType.Rule:

                    var rule = await Services.OMS.GetRUbyPID(PID);
                    innerVM = new RuleInfoViewModel(rule);
                    break;
            }
        }

        public async Task<(string Content, long PID, bool PushMemory)> GetContent(ContentAction action)
        {
            await RefreshModels();
            return await innerVM.GetContent(action);
        }

        public override async Task<IList<ForumInfoViewModel>> GetRelatedQueries()
        {
            var task = innerVM?.GetRelatedQueries();
            // Gives an empty list both when nothing is loaded and when the inner call yields null.
            return (task == null ? null : await task) ?? new List<ForumInfoViewModel>();
        }

        public string Subject => innerVM?.Subject;

        public int? Year => innerVM?.Year;
    }
}
