/*
 * General LINQ-style helpers for sequences and for keeping an ObservableCollection in step with a
 * source. Async variants await each item before starting the next, so work runs one item at a time
 * in source order. Merge first uses Update to give the destination the same item set as the
 * source. It then uses the private Sort to move those items into the source's order.
 * ObservableCollection.Move is used so bound views see moves rather than a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace CymeNia.Common.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Awaits each selector call before starting the next, so results keep source order. A
        /// faulted task stops the loop and its exception reaches the caller.
        /// </summary>
        public static async Task<IReadOnlyCollection<TResult>> SelectAsync<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> asyncSelector)
        {
            var result = new List<TResult>();
            foreach (var item in source)
            {
                var selectionItem = await asyncSelector.Invoke(item);
                result.Add(selectionItem);
            }

            return result;
        }

        /// <summary>
        /// Returns the zero-based position of the first match, or -1 when nothing matches or the
        /// sequence is empty.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> items, Predicate<T> predicate)
        {
            var index = 0;

            foreach (var item in items)
            {
                if (predicate.Invoke(item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Yields count values spaced by step: Range(10, 3, 5) gives 10, 15, 20, and a negative
        /// step counts down.
        /// </summary>
        public static IEnumerable<int> Range (int start, int count, int step = 1)
        {
            return Enumerable.Range(0, count).Select(i => start + i*step);
        }

        /// <summary>
        /// Splits into lists of batchSize items with a shorter final list: 5 items in batches of 2
        /// give [a,b], [c,d], [e]. Each yield hands out a list that is no longer touched, so
        /// callers may keep earlier batches.
        /// </summary>
        public static IEnumerable<IReadOnlyList<T>> Batch<T> (this IEnumerable<T> collection, int batchSize)
        {
            var nextBatch = new List<T>(batchSize);

            foreach (var item in collection)
            {
                nextBatch.Add(item);

                if (nextBatch.Count != batchSize) continue;
                yield return nextBatch;

                nextBatch = new List<T>();
            }

            if (nextBatch.Count > 0)
            {
                yield return nextBatch;
            }
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action.Invoke(item);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T, int> action)
        {
            var index = 0;

            foreach (var item in items)
            {
                action.Invoke(item, index++);
            }
        }

        public static async Task ForEachAsync<T>(this IEnumerable<T> items, Func<T, Task> asyncAction)
        {
            foreach (var item in items)
            {
                await asyncAction.Invoke(item);
            }
        }

        public static async Task ForEachAsync<T>(this IEnumerable<T> items, Func<T, int, Task> asyncAction)
        {
            var index = 0;

            foreach (var item in items)
            {
                await asyncAction.Invoke(item, index++);
            }
        }

        /// <summary>
        /// Moves items one by one into key order. For example, [c,a,b] ascending does Move(1,0) to
        /// get [a,c,b], then Move(2,1) to get [a,b,c]. IndexOf uses default equality, so equal
        /// duplicates resolve to their first occurrence.
        /// </summary>
        public static void Sort <T, TKey> (this ObservableCollection<T> collection, Func<T, TKey> keySelector, bool descending = false)
        {
            var sorted = (descending ? collection.OrderByDescending(keySelector) : collection.OrderBy(keySelector)).ToArray();
            for (var i = 0; i < sorted.Length; i++)
            {
                var oldIndex = collection.IndexOf(sorted[i]);
                if (i != oldIndex)
                {
                    collection.Move(oldIndex, i);
                }
            }
        }

        public static void Merge<T> (this ObservableCollection<T> destination, IReadOnlyCollection<T> source)
        {
            Merge(destination, source, EqualityComparer<T>.Default);
        }

        public static void Merge<T>(this ObservableCollection<T> destination, IReadOnlyCollection<T> source, IEqualityComparer<T> comparer)
        {
            // Update must run first, because Sort looks up each source item's position in
            // destination and expects to find it.
            Update(destination, source, comparer);
            Sort(destination, source, comparer);
        }

        public static void Update<T>(this ICollection<T> destination, IReadOnlyCollection<T> source)
        {
            Update(destination, source, EqualityComparer<T>.Default);
        }

        public static void Update<T>(this ICollection<T> destination, IReadOnlyCollection<T> source, IEqualityComparer<T> comparer)
        {
            // Both difference lists are built before any change, so destination is not enumerated
            // while it is being modified. Except is set-based, so an item repeated in source is
            // added once.
            var removedFromDestination = destination.Except(source, comparer).ToList();
            var addedToDestination = source.Except(destination, comparer).ToList();

            foreach (var item in removedFromDestination)
            {
                destination.Remove(item);
            }

            foreach (var item in addedToDestination)
            {
                destination.Add(item);
            }
        }

        public static int GetSequenceHashCode<T> (this IEnumerable<T> collection)
        {
            // Starts at 19 and folds in each item's hash times 31. For example, [1, 2] gives
            // (19*31+1)*31+2 = 18292, and an empty sequence gives 19. Item order changes the
            // result, and a null item throws.
            return collection.Aggregate(19, (current, item) => current*31 + item.GetHashCode());
        }

        /// <summary>
        /// Moves each item to its index in the ordered sequence. The position lookup uses the
        /// comparer, which also decides whether a move is needed.
        /// </summary>
        private static void Sort<T>(this ObservableCollection<T> collection, IEnumerable<T> orderedCollection, IEqualityComparer<T> comparer)
        {
            var sortedItems = orderedCollection.ToArray();
            for (var i = 0; i < sortedItems.Length; i++)
            {
                var item = sortedItems[i];
                var oldIndex = IndexOf(collection, x => comparer.Equals(x, item));
                // Skips the move when position i already holds an item equal to the target under
                // the comparer, even if the lookup found another index.
                if (i != oldIndex && !comparer.Equals(item, collection[i]))
                {
                    collection.Move(oldIndex, i);
                }
            }
        }

        /// <summary>
        /// Wraps a single value, null included, in a one-element sequence.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T> (this T oneItem)
        {
            yield return oneItem;
        }

        /// <summary>
        /// Sorts by a public instance property found case-insensitively on the runtime type of the
        /// first item. An empty sequence, an empty name or an unknown property returns the input
        /// unchanged. The sequence is enumerated by Any, First and the sort, and the property
        /// values must be comparable with each other when the result is read.
        /// </summary>
        public static IEnumerable<T> OrderBy<T> (this IEnumerable<T> entities, string propertyName)
        {
            if (!entities.Any () || string.IsNullOrEmpty(propertyName))
            {
                return entities;
            }

            var firstItem = entities.First ();
            var propertyInfo = firstItem.GetType ().GetProperty (propertyName, System.Reflection.BindingFlags.Public
                                                                               | System.Reflection.BindingFlags.Instance
                                                                               | System.Reflection.BindingFlags.IgnoreCase);

            if (propertyInfo == null)
            {
                return entities;
            }

            return entities.OrderBy(entity => propertyInfo.GetValue (entity, null));
        }        

        /// <summary>
        /// Uses the same lookup and fallbacks as the ascending overload, but orders from highest to
        /// lowest value.
        /// </summary>
        public static IEnumerable<T> OrderByDescending<T> (this IEnumerable<T> entities, string propertyName)
        {
            if (!entities.Any () || string.IsNullOrEmpty(propertyName))
            {
                return entities;
            }

            var firstItem = entities.First ();
            var propertyInfo = firstItem.GetType ().GetProperty (propertyName, System.Reflection.BindingFlags.Public
                                                                               | System.Reflection.BindingFlags.Instance
                                                                               | System.Reflection.BindingFlags.IgnoreCase);

            if (propertyInfo == null)
            {
                return entities;
            }

            return entities.OrderByDescending (entity => propertyInfo.GetValue (entity, null));
        }          
    }
}
