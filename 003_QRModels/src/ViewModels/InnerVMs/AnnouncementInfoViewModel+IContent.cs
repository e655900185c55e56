/*
 * Presents an announcement record through IContent, with every title field taken from Model.Title
 * and Key built from the PID. GetContent either returns the inline Content or, when a ContentURL
 * is set, downloads the body over HTTP and flags it for pushing to memory.
 */
using Humanizer;
using OMTypes;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

// ReSharper disable ParameterHidesMember
// ReSharper disable MemberCanBePrivate.Global
namespace ObvoRio.ViewModels
{
    public class AnnouncementInfoViewModel : ContentBaseViewModel<AnnouncementDetailInfo, AnnouncementInfoViewModel>, IContent
    {
        public AnnouncementInfoViewModel(AnnouncementDetailInfo model) : base(model)
        {
        }
        public AnnouncementInfoViewModel() : base(null)
        {
        }

        public override bool CanPurchaseAccess => false;

        public string ContentTitle => Model.Title;
        public string ShortTitle => Model.Title;
        public string ShortTitleWithVersion => Model.Title;
        public string ContentHeading => Model.Title;
        public long ID => Model.ID;
        public long PID => Model.PID;
        public string Key => PID.ToString();
        public EntityType Entity => EntityType.Announcement;
        public string DaysAgo => Model.Date.Humanize();
        /// <summary>
        /// Announcements never report a Dated value; DaysAgo and Year use Model.Date instead.
        /// </summary>
        public DateTime? Dated => null;
        public DateTime LastUpdated => Model.UpdatedUtc;
        public int? Year => Model.Date.Year;
        public string Content => Model.Content;
        public bool HasVersions => false;
        public bool IsLatestVersion => true;
        /// <summary>
        /// New means less than three days have passed since Model.Date, measured against UTC now.
        /// </summary>
        public override bool IsNew => (DateTime.UtcNow - Model.Date).TotalDays < 3;
        public bool IsGSR => false;
        public bool ContentHasTitle => true;
        public IList<string> Keywords => null;

        public string Subject => string.Empty;

        public async Task<(string Content, long PID, bool PushMemory)> GetContent(ContentAction action)
        {
            // No URL means the body is stored inline, so nothing is fetched and PushMemory is
            // false.
            if (string.IsNullOrEmpty(Model.ContentURL))
            {
                return (Model.Content, PID, false);
            }

            string content;

            using (var client = new HttpClient())
            {
                // The response body is read whatever its status code, since GetAsync does not
                // throw on error statuses.
                content = await (await client.GetAsync(Model.ContentURL)).Content.ReadAsStringAsync();
            }

            return (content, PID, true);
        }

        public override async Task<IList<ForumInfoViewModel>> GetRelatedQueries()
        {
            return new List<ForumInfoViewModel>();
        }
    }
}
