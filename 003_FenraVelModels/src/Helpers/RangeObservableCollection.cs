using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FenraVel.Common.Helpers
{
    /// <summary>
    /// An ObservableCollection that takes many items at once and tells its listeners once, with a
    /// reset, instead of once per item.
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public RangeObservableCollection()
        {
        }

        public RangeObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                return;

            foreach (var item in items)
                Items.Add(item);

            RaiseReset();
        }

        /// <summary>
        /// Replaces the whole content with the given items; they are read before the clear, so
        /// they may come from this collection.
        /// </summary>
        public void ClearWithAddRange(IEnumerable<T> items)
        {
            var newItems = items == null ? new List<T>() : new List<T>(items);
            Items.Clear();
            foreach (var item in newItems)
                Items.Add(item);

            RaiseReset();
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
