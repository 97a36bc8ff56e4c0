/*
 * Small LINQ-style helpers: run an action on each item, with a variant that can stop early; test
 * items with a predicate; sum values where nulls carry through; and build an ObservableCollection
 * or a delimited string. Each helper walks the source at once when it is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Intel.NORLAVEX.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static void Apply<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Stops at the first item for which the function returns ApplyAction.Break.
        /// </summary>
        public static void Apply<T>(this IEnumerable<T> source, Func<T, ApplyAction> action)
        {
            foreach (var item in source)
            {
                // Items after the one that returns Break are never enumerated, so the action never
                // runs on them.
                if (action(item) == ApplyAction.Break)
                {
                    break;
                }
            }
        }

        public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Any(predicate);
        }

        /// <summary>
        /// Unlike Enumerable.Sum, one null value makes the whole sum null.
        /// </summary>
        public static double? Sum<T>(this IEnumerable<T> source, Func<T, double?> selector)
        {
            // Starting at 0 gives 0 for an empty source; the lifted += keeps null once any
            // selector returns null, e.g. 1, null, 2 gives null.
            double? sum = 0;
            foreach (var item in source)
            {
                sum += selector(item);
            }
            return sum;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                // Items are added one at a time, so every item raises its own CollectionChanged
                // event.
                collection.Add(item);
            }
        }

        public static string ToDelimited<T>(this IEnumerable<T> source, string separator)
        {
            // string.Join calls ToString on each item and writes a null item as empty text.
            return string.Join(separator, source);
        }
    }
}
