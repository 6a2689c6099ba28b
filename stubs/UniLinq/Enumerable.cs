// Stand-in for UniLinq (Unity's LINQ for AOT platforms): the extension methods the code calls, handed on to System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Enumerable;

namespace UniLinq
{
    public static class Enumerable
    {
        public static TSource ElementAt<TSource>(this IEnumerable<TSource> source, int index) => L.ElementAt(source, index);
        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => L.FirstOrDefault(source, predicate);
        public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => L.Where(source, predicate);
        public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) => L.OrderBy(source, keySelector);
        public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) => L.OrderByDescending(source, keySelector);
        public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector) => L.ThenBy(source, keySelector);
        public static Dictionary<TKey, TElement> ToDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector) => L.ToDictionary(source, keySelector, elementSelector);
    }
}
