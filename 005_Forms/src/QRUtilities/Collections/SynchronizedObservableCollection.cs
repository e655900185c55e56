/*
 * Wraps ObservableCollection so that its four overridden changes (insert, remove, replace, clear)
 * each run under one private lock. The base methods raise CollectionChanged and PropertyChanged
 * inside these calls, so handlers run while the lock is held.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Utilities
{
    /// <summary>An observable collection whose changes are made under a lock, for lists filled from background tasks.</summary>
    public class SynchronizedObservableCollection<T> : ObservableCollection<T>
    {
        readonly object _sync = new object();

        public SynchronizedObservableCollection() { }

        /// <summary>
        /// A null sequence gives an empty collection instead of the base constructor's
        /// ArgumentNullException.
        /// </summary>
        public SynchronizedObservableCollection(IEnumerable<T> items) : base(items ?? new List<T>()) { }

        protected override void InsertItem(int index, T item) { lock (_sync) base.InsertItem(index, item); }

        protected override void RemoveItem(int index) { lock (_sync) base.RemoveItem(index); }

        protected override void SetItem(int index, T item) { lock (_sync) base.SetItem(index, item); }

        protected override void ClearItems() { lock (_sync) base.ClearItems(); }
    }
}
