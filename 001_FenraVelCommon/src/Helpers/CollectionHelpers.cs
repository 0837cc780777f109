/*
 * Turns any sequence into an ObservableCollection by adding its items one at a time in enumeration
 * order, or into a ReadOnlyCollection wrapped around a fresh list copy of the sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FenraVel.Common.Helpers
{
    public static class CollectionHelpers
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> range)
        {
            var observable = new ObservableCollection<T>();

            foreach (var item in range)
            {
                observable.Add(item);
            }

            return observable;
        }

        public static ReadOnlyCollection<T> AsReadOnly<T>(this IEnumerable<T> range)
        {
            return new ReadOnlyCollection<T>(range.ToList());
        }
    }
}
