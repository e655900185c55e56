/*
 * Lists e-books either from a fixed in-memory set or from the e-book search service. The
 * constructors seed the list, a code criterion or a passphrase flag. PerformSearch returns nothing
 * when e-books are disabled in the environment config. When IsStatic is set, it reads
 * GetSourceList, falling back to Items, and can filter by category. Otherwise it fills the
 * keyword, free flag and user email into the criteria, calls the service and narrows the results
 * with the flag properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObvoRio.ViewModels;
using ObvoRio.Infrastructure;
using Taltevo.CommonTypes;

namespace QRModels.ViewModels
{
    public class EBookSearchVM : SearchVM<EBookSearchCriteria, EBookViewModel>
    {
        bool getPassPhrase;
        
        public Func<IList<EBookViewModel>> GetSourceList { get; set; }
        public bool getAccessibleBooksOnly { get; set; }
        public bool forNews { get; set; }
        public bool freeCloudbooks { get; set; }
        public bool Outdated { get; set; }

        public EBookSearchVM(bool getPassPhrase = false)
            : base("OMSearch", null, false, 60)
        {
            this.getPassPhrase = getPassPhrase;
        }

        public EBookSearchVM(IList<EBookViewModel> items) 
            : base("EBookSearch", null, items != null, 60)
        {
            this.FetchCount = 60;
            this.Items.AddRange(items);
        }

        public EBookSearchVM(IEnumerable<string> itemCodes) 
            : base("EBookSearch", null, false, 60)
        {
            this.FetchCount = 60;
            // Only the first code is used, and an empty sequence makes First throw
            // InvalidOperationException.
            this.Criteria.Code = itemCodes.First();
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
        }

        protected override async Task<IList<EBookViewModel>> PerformSearch(EBookSearchCriteria criteria)
        {
            if (!QR.Instance.Plugins.GetEnvConfig().EnableEbooks) return new List<EBookViewModel>();
            if (IsStatic)
            {
                if (criteria.Category != null)
                {
                    // GetSourceList, when set, takes precedence over Items. For example, Category
                    // 3 keeps only books whose slim item class has BookCategory 3.
                    return (this.GetSourceList?.Invoke() ?? this.Items).Where(i => i.Model.Detail.ItemClassSlim.BookCategory == criteria.Category.Value).ToList();
                }
                return (this.GetSourceList?.Invoke() ?? this.Items);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(this.Keyword)) 
                    criteria.Keyword = this.Keyword;
                if (freeCloudbooks)
                    criteria.IsFree = true;
                // This is null when no account is signed in, because of the null-conditional
                // access.
                criteria.UserEmail = SessionManager.Instance.AccountInfo?.EmailAddress;
                var res = await this.Services.Ebooks.SearchEBooks3(criteria);
                IEnumerable<EBookViewModel> list = null;
                var retList = res.Result.Select(r => new EBookViewModel(r)).ToList();
                list = retList;
                var items = retList;
                // The accessibility filter applies only to users without in-plan cloud-book access
                // and is skipped when IsFree is true. A book passes only if one of its builds has
                // IsAccessible explicitly true.
                if (getAccessibleBooksOnly && !SubscriptionManager.Instance.CloudbooksAccess.InPlanAccess)
                {
                    if (!criteria.IsFree.GetValueOrDefault())
                        list = items.Where(r => r.Model.Builds.Any(b => b.IsAccessible.GetValueOrDefault() == true));
                }
                // Outdated and forNews each filter the full result again rather than the current
                // list. Either one replaces the accessibility filter, and forNews replaces
                // Outdated when both are set.
                if(Outdated)
                    list = items.Where(r => r.IsUpdateAvailable);
                if (forNews)
                    list = items.Where(r => r.IsMagazine);
                return list.ToList();
            }
        }


        public void UpdateItems(IList<EBookViewModel> items)
        {
            this.Items.Clear();
            this.Items.AddRange(items);
        }
    }
}
