// Stands in for UniLinq's Enumerable: the LINQ operators src/ calls, each handing on to System.Linq.Enumerable.
using System;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Enumerable;

namespace UniLinq
{
    public static class Enumerable
    {
        public static bool All<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.All(source, predicate); }
        public static bool Any<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.Any(source, predicate); }
        public static IEnumerable<TSource> Concat<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second) { return L.Concat(first, second); }
        public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value) { return L.Contains(source, value); }
        public static int Count<TSource>(this IEnumerable<TSource> source) { return L.Count(source); }
        public static int Count<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.Count(source, predicate); }
        public static TSource First<TSource>(this IEnumerable<TSource> source) { return L.First(source); }
        public static TSource First<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.First(source, predicate); }
        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source) { return L.FirstOrDefault(source); }
        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.FirstOrDefault(source, predicate); }
        public static TSource LastOrDefault<TSource>(this IEnumerable<TSource> source) { return L.LastOrDefault(source); }
        /// <summary>
        /// Max takes only a sequence of int in this stub, while UniLinq, like System.Linq, also has
        /// overloads for the other numeric types and for a selector.
        /// </summary>
        public static int Max(this IEnumerable<int> source) { return L.Max(source); }
        public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) { return L.OrderBy(source, keySelector); }
        public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) { return L.OrderByDescending(source, keySelector); }
        public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector) { return L.ThenBy(source, keySelector); }
        public static IEnumerable<TSource> Reverse<TSource>(this IEnumerable<TSource> source) { return L.Reverse(source); }
        public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) { return L.Select(source, selector); }
        public static IEnumerable<TSource> Skip<TSource>(this IEnumerable<TSource> source, int count) { return L.Skip(source, count); }
        /// <summary>
        /// Sum takes only a selector that gives float in this stub, while UniLinq, like
        /// System.Linq, also has the plain-sequence overloads and the overloads for the other
        /// numeric types.
        /// </summary>
        public static float Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector) { return L.Sum(source, selector); }
        public static IEnumerable<TSource> Take<TSource>(this IEnumerable<TSource> source, int count) { return L.Take(source, count); }
        public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source) { return L.ToArray(source); }
        public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source) { return L.ToList(source); }
        public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.Where(source, predicate); }
    }
}
