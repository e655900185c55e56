/*
 * Rebuilds a bookmarked item from the metadata JSON saved with it, and exposes it as IContent by
 * passing every member through to the rebuilt inner view model. The EntityVMFactory picks the
 * concrete view model from the stored entity type.
 */
using OMTypes;
using QRModels.ViewModels;
using ObvoRio.BackingStore;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObvoRio.ViewModels
{
    public class BookmarkedItemViewModel : ContentBaseViewModel<ContentMeta, BookmarkedItemViewModel>, IContent
    {
        /// <summary>
        /// Set only by the model constructor; the members that dereference it directly assume that
        /// constructor was used.
        /// </summary>
        private IContent innerVM;

        public BookmarkedItemViewModel() : base(null)
        {
        }

        public BookmarkedItemViewModel(ContentMeta model) : base(model)
        {
            // Only bookmarked metadata carries the JSON needed below, so anything else is rejected
            // with an exception.
            if (!model.IsBookmarked)
            {
                throw new Exception("Content Meta Json is not present");
            }

            // EntityType is narrowed to byte before the cast to EntityType.
            innerVM = new EntityVMFactory().CreateFromJson(model.MetaInfoJson, (EntityType)(byte)model.EntityType);
        }

        public async Task<(string Content, long PID, bool PushMemory)> GetContent(ContentAction action)
        {
            return await innerVM.GetContent(action);
        }

        public override async Task<IList<ForumInfoViewModel>> GetRelatedQueries()
        {
            var task = innerVM?.GetRelatedQueries();
            // Empty list when there is no inner model or it returns null.
            return (task == null ? null : await task) ?? new List<ForumInfoViewModel>();
        }

        public string Subject => innerVM?.Subject;

        public int? Year => innerVM?.Year;

        public string ContentTitle => innerVM.ContentTitle;
        public string ShortTitle => innerVM.ShortTitle;
        public string ShortTitleWithVersion => innerVM.ShortTitleWithVersion;
        public string ContentHeading => innerVM.ContentHeading;
        public long ID => innerVM.ID;
        public long PID => innerVM.PID;
        public string Key => innerVM.Key;
        public EntityType Entity => innerVM.Entity;
        public string DaysAgo => innerVM.DaysAgo;
        public DateTime? Dated => innerVM.Dated;
        public DateTime LastUpdated => innerVM.LastUpdated;
        public string Content => innerVM.Content;
        public bool HasVersions => innerVM.HasVersions;
        public bool IsLatestVersion => innerVM.IsLatestVersion;
        public override bool IsNew => innerVM.IsNew;
        public bool IsGSR => innerVM.IsGSR;
        public bool ContentHasTitle => innerVM.ContentHasTitle;
        public IList<string> Keywords => innerVM.Keywords;
    }
}
