/*
 * Extends a synchronized observable collection with paging hooks that callers assign.
 * LoadMoreAsync only awaits OnLoadMore, and AddRange appends items one at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;

namespace ObvoRio.ViewModels
{
    public class InfiniteScrollCollection<T> : SynchronizedObservableCollection<T>
    {
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }
        public Func<bool> OnCanLoadMore { get; set; }
        public InfiniteScrollCollection(IEnumerable<T> coll) : base(coll)
        {

        }

        public async Task LoadMoreAsync()
        {
            // The returned sequence is not added here, so the delegate has to add its items
            // itself, for example through AddRange.
            await OnLoadMore();
        }

        public void AddRange(IEnumerable<T> coll)
        {
            // A null sequence is ignored instead of throwing.
            if (coll == null)
                return;
            foreach (var c in coll)
            {
                 this.Add(c);
            }
        }
    }
}
