/*
 * Presents a Reader's Forum question through IContent, building its title, key and dates from the
 * question index, year and month fields. GetContent checks access first and then uses the stored
 * Content. When that is empty, it asks the OMS service for a content URL and downloads the body.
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

namespace ObvoRio.ViewModels
{
    public class ForumInfoViewModel : ContentBaseViewModel<ForumItemDetail, ForumInfoViewModel>, IContent, IOtherContent
    {
        public override string DownloadIAPRef { get; } = "com.zenmeto.spapp.rfdnld";

        public ForumInfoViewModel() : base(null)
        {
        }

        public ForumInfoViewModel(ForumItemDetail model) : base(model)
        {
        }

        /// <summary>
        /// For example Index 12 gives "SP Q. No. 12 of " followed by Year.
        /// </summary>
        public string ShortTitle => $"SP Q. No. {Model.Index} of {Model.Year}";
        public string ShortTitleWithVersion => ShortTitle;
        public string ContentHeading => ShortTitle;
        public long ID => Model.ID;
        public long PID => Model.PID;
        public EntityType Entity => EntityType.ReadersForum;
        public string ContentTitle => Utilities.StringExtensions.Truncate(Regex.Replace(Model.Title.Trim(), "\\s+", " "), 200);
        public string Key => $"RFPID{PID}";
        /// <summary>
        /// Uses the first day of SNMonth, falling back to the month of UpdatedUTC; Math.Max turns a
        /// month of 0 or below into January, so the DateTime constructor does not throw for those
        /// values.
        /// </summary>
        public string DaysAgo => new DateTime(Model.Year, Math.Max(Model.SNMonth ?? Model.UpdatedUTC.Month, 1), 1).Humanize();
        public DateTime? Dated => new DateTime(Model.Year, Math.Max(Model.SNMonth ?? Model.UpdatedUTC.Month, 1), 1);
        public DateTime LastUpdated => Model.UpdatedUTC;
        public string Status => $"{Model.SNMonth ?? Model.UpdatedUTC.Month}/{Model.Year}, {DaysAgo}";
        public string Content => Model.Content;
        public bool HasVersions => false;
        public bool IsLatestVersion => true;
        /// <summary>
        /// New means updated within the last 30 days.
        /// </summary>
        public override bool IsNew => (DateTime.UtcNow - Model.UpdatedUTC).TotalDays < 30;
        public bool IsGSR => false;
        public bool ContentHasTitle { get; }
        public IList<string> Keywords { get; }

        public async Task<(string Content, long PID, bool PushMemory)> GetContent(ContentAction action)
        {
            // The access check runs before any content is read or fetched.
            CheckAccess(action, true);

            var pid = PID;
            var pushMemory = false;
            var content = Content;

            if (string.IsNullOrEmpty(content))
            {
                var (contentUrl, _, _, _) = await Services.OMS.GetContentUrl(pid, Entity);

                content = await (await new System.Net.Http.HttpClient().GetAsync(contentUrl)).Content
                                .ReadAsStringAsync();
                // Only downloaded bodies are flagged for pushing to memory.
                pushMemory = true;
            }

            return (content, pid, pushMemory);
        }

        /// <summary>
        /// Looks the subject name up in the loaded subject search list, and shows "N/A" when that
        /// list is absent or has no match.
        /// </summary>
        public string Subject => QR.Instance.SubjectSearchVM?.Items.SingleOrDefault(s => s.Model.ID == Model.SubjectID)?.Name ?? "N/A";
        public int? Year => Model.Year;

        public override async Task<IList<ForumInfoViewModel>> GetRelatedQueries()
        {
            return new List<ForumInfoViewModel>();
        }
    }
}
