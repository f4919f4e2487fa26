/*
 * Extension helpers for lists, sequences and byte counts: a comparison of two lists as multisets,
 * a lazy filter that keeps the first item for each key, and a size formatter with French unit
 * letters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Same elements with the same counts, in any order.</summary>
        public static bool HasSameElements<T>(this List<T> list, List<T> other)
        {
            // Two null lists are equal, while a single null is not.
            if (list == null || other == null)
                return ReferenceEquals(list, other);
            // The counts must match first. Then each distinct value must occur as often in other
            // as in list, so [1,1,2] matches [2,1,1] but not [1,2,2].
            return list.Count == other.Count
                   && list.GroupBy(x => x).All(g => other.Count(y => EqualityComparer<T>.Default.Equals(y, g.Key)) == g.Count());
        }

        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                // HashSet.Add returns false for a key already seen, so only the first item per key
                // is yielded, in source order.
                if (seen.Add(keySelector(item)))
                    yield return item;
            }
        }

        /// <summary>"1,2 Mo": bytes in the largest unit, with at most decimals decimals.</summary>
        public static string ToFileSize(this long bytes, int decimals)
        {
            string[] units = { "o", "Ko", "Mo", "Go", "To" };
            double size = bytes;
            var unit = 0;
            // Division stops at To, the last unit. For example, 1536 bytes with 1 decimal gives
            // "1,5 Ko" in the French culture.
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return $"{Math.Round(size, decimals).ToString(CultureInfoExtension.DateTimeUpperCase)} {units[unit]}";
        }
    }
}
