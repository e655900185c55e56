/*
 * Defines the contract the pages use for a searchable content list, and a base class that fills an
 * infinite-scroll collection from an abstract PerformSearch. SearchCommand, or Search, resets to
 * page one and clears the list before fetching; LoadMore and the collection's own load-more hook
 * step PageIndex and append the next page. Each fetch writes FetchCount, PageIndex and the keyword
 * into the criteria when they implement ISearchCriteria, and a page shorter than FetchCount ends
 * further loading. A static list instead has its whole contents replaced on each fetch and never
 * pages. After every fetch, failed or not, Count notification and both item events fire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ObvoRio.Infrastructure;
using Types;

namespace ObvoRio.ViewModels
{
    /// <summary>A list of content that the pages search, page through and filter by subject.</summary>
    public interface IContentSearchVM
    {
        string Title { get; set; }
        int Count { get; }
        bool IsBusy { get; set; }
        SubjectInfoViewModel Subject { get; set; }
        ICommand SearchCommand { get; }
        event Action OnItemsChanged;
        event Action OnSearchReset;
        Action<IEnumerable> OnCollectionChanged { get; set; }
        IList<T> GetItems<T>();
        Task LoadMore();
    }

    /// <summary>
    /// Searches the backend by a criteria object, a page at a time (FetchCount items a page), or holds
    /// a static list it was given. SearchCommand starts again from the first page (with the criteria it is given, if any); LoadMore adds the next.
    /// </summary>
    public abstract class SearchVM<TCriteria, TVM> : BaseViewModel, IContentSearchVM
        where TCriteria : class, new()
        where TVM : class
    {
        SubjectInfoViewModel _subject;
        string _keyword;
        /// <summary>
        /// Starts true so that the first page is always asked for; a page shorter than FetchCount
        /// turns it off until the next Search.
        /// </summary>
        bool _hasMore = true;

        protected SearchVM(string title, TCriteria criteria, bool isStatic, int fetchCount)
        {
            Title = title;
            Criteria = criteria ?? new TCriteria();
            IsStatic = isStatic;
            FetchCount = fetchCount;
            // The collection asks for more only while _hasMore holds and the list is not static,
            // and its loader hands back Items itself.
            Items = new InfiniteScrollCollection<TVM>(new List<TVM>())
            {
                OnLoadMore = async () => { await LoadMore(); return Items; },
                OnCanLoadMore = () => _hasMore && !IsStatic
            };
            SearchCommand = new QRDelegateCommand(async o =>
            {
                // A parameter of the criteria type replaces Criteria before searching; any other
                // parameter, null included, reuses the current one.
                if (o is TCriteria criteria) Criteria = criteria;
                await Search();
            });
            LoadMoreCommand = new QRDelegateCommand(async o => await LoadMore());
        }

        public TCriteria Criteria { get; set; }
        public InfiniteScrollCollection<TVM> Items { get; }
        public bool IsStatic { get; protected set; }
        public bool IsContinuousFetch { get; set; }
        public int FetchCount { get; set; }
        public bool CanChangeSubject { get; set; } = true;
        public int PageIndex { get; private set; } = 1;
        public int Count => Items.Count;
        public ICommand SearchCommand { get; }
        public ICommand LoadMoreCommand { get; }

        public string Keyword
        {
            get { return _keyword; }
            set { SetProperty(ref _keyword, value); }
        }

        public SubjectInfoViewModel Subject
        {
            get { return _subject; }
            set
            {
                // With CanChangeSubject false, only the first non-null subject is kept and later
                // sets are ignored; OnSubjectChanged runs on every accepted set, even when
                // SetProperty found the value unchanged.
                if (!CanChangeSubject && _subject != null) return;
                SetProperty(ref _subject, value);
                OnSubjectChanged(value);
            }
        }

        public event Action OnItemsChanged;
        public event Action OnSearchReset;
        public Action<IEnumerable> OnCollectionChanged { get; set; }

        public IList<T> GetItems<T>() => Items.OfType<T>().ToList();

        protected abstract Task<IList<TVM>> PerformSearch(TCriteria criteria);

        protected abstract void OnSubjectChanged(SubjectInfoViewModel subject);

        public async Task Search()
        {
            // A static list keeps its PageIndex and items here, because Fetch replaces them
            // anyway.
            if (!IsStatic)
            {
                PageIndex = 1;
                _hasMore = true;
                Items.Clear();
                OnSearchReset?.Invoke();
            }
            await Fetch();
        }

        public virtual async Task LoadMore()
        {
            // IsBusy stops a scroll from starting a second fetch while one is running; Search
            // makes no such check.
            if (IsStatic || !_hasMore || IsBusy) return;
            // With FetchCount 20, Search asks for page 1 and gets 20, so _hasMore stays true;
            // LoadMore then asks for page 2 and gets 7, so _hasMore becomes false and later calls
            // return early.
            PageIndex++;
            await Fetch();
        }

        async Task Fetch()
        {
            try
            {
                IsBusy = true;
                do
                {
                    SetPage();
                    var found = await PerformSearch(Criteria) ?? new List<TVM>();
                    if (!IsStatic)
                    {
                        Items.AddRange(found);
                        _hasMore = found.Count >= FetchCount;
                    }
                    else
                    {
                        var list = found.ToList(); // a static search may answer with Items itself
                        Items.Clear();
                        Items.AddRange(list);
                    }
                    // Continuous fetch keeps asking for the next page within the same call until
                    // one comes back short.
                    if (IsContinuousFetch && _hasMore && !IsStatic) PageIndex++;
                    else break;
                } while (true);
            }
            catch (Exception ex)
            {
                // For example, if Search fails on page 1, PageIndex drops to 0, and the next
                // LoadMore raises it back to 1.
                if (!IsStatic) PageIndex--; // the failed page is asked for again on the next load
                Logger?.Error(ex, ex.Message);
                Plugins?.Alert?.Error("Error", ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
            // These run after the finally block, so listeners hear about the list even when the
            // fetch failed.
            OnPropertyChanged(nameof(Count));
            OnCollectionChanged?.Invoke(Items);
            OnItemsChanged?.Invoke();
        }

        void SetPage()
        {
            // Criteria that do not implement ISearchCriteria get no page or keyword, so each fetch
            // passes them to PerformSearch unchanged.
            if (Criteria is ISearchCriteria sc)
            {
                var page = new PageInfo { FetchCount = FetchCount, PageIndex = PageIndex };
                sc.SetPageInfo(page);
                if (Keyword != null) sc.Keyword = Keyword; // once typed, even when cleared
            }
        }
    }
}
