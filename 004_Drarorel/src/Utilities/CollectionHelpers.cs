using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Drarorel.SDK.Utilities
{
    /// <summary>
    /// List helpers, as extensions, for code that runs without LINQ.
    /// </summary>
    public static class CollectionHelpers
    {
        /// <summary>
        /// Nested tables become one level of "a.b.c" keys with the leaf values as text. A key
        /// that holds a dot is written in brackets, so { "x.y": { "z": 1 } } gives "[x.y].z" = "1".
        /// </summary>
        public static Dictionary<string, string> Flatten(IDictionary<string, object> source)
        {
            var result = new Dictionary<string, string>();
            if (source != null) Flatten(source, null, result);
            return result;
        }

        private static void Flatten(IDictionary<string, object> source, string prefix, Dictionary<string, string> result)
        {
            foreach (KeyValuePair<string, object> entry in source)
            {
                string key = entry.Key.IndexOf('.') >= 0 ? "[" + entry.Key + "]" : entry.Key;
                if (prefix != null) key = prefix + "." + key;
                var table = entry.Value as IDictionary<string, object>;
                if (table != null) Flatten(table, key, result);
                else result[key] = entry.Value == null ? null : entry.Value.ToString();
            }
        }

        public static void ForEach(this IEnumerable items, Action<object> action)
        {
            foreach (object item in items) action(item);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items) action(item);
        }

        /// <summary>Runs the action on every value of the table; the keys are not passed.</summary>
        public static void ForEach<TKey, TValue>(this IDictionary<TKey, TValue> items, Action<TValue> action)
        {
            foreach (TValue value in items.Values) action(value);
        }

        public static List<T> FindAll<T>(this IEnumerable<T> items, Func<T, bool> match)
        {
            var result = new List<T>();
            foreach (T item in items)
            {
                if (match(item)) result.Add(item);
            }
            return result;
        }

        /// <summary>A new list with the same items, so the original can change while it is read.</summary>
        public static List<T> Clone<T>(this List<T> items)
        {
            return new List<T>(items);
        }

        /// <summary>
        /// A new table with the entries of first and then of second; a key in both takes the
        /// value from second.
        /// </summary>
        public static Dictionary<TKey, TValue> Concat<TKey, TValue>(this IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
        {
            var result = new Dictionary<TKey, TValue>(first);
            foreach (KeyValuePair<TKey, TValue> entry in second) result[entry.Key] = entry.Value;
            return result;
        }

        public static List<TResult> Select<T, TResult>(this IList<T> items, Func<T, TResult> selector)
        {
            var result = new List<TResult>();
            foreach (T item in items) result.Add(selector(item));
            return result;
        }

        /// <summary>The first item that matches, else the default.</summary>
        public static T Find<T>(this IEnumerable<T> items, Func<T, bool> match)
        {
            foreach (T item in items)
            {
                if (match(item)) return item;
            }
            return default(T);
        }

        public static string Join(this IEnumerable<string> items, char separator)
        {
            var builder = new StringBuilder();
            foreach (string item in items)
            {
                if (builder.Length > 0) builder.Append(separator);
                builder.Append(item);
            }
            return builder.ToString();
        }

        public static List<T> SubArray<T>(this IList<T> items, int start, int count)
        {
            var result = new List<T>(Math.Max(0, count));
            for (int i = start; i < start + count; i++) result.Add(items[i]);
            return result;
        }

        public static T Last<T>(this IList<T> items)
        {
            return items[items.Count - 1];
        }

        /// <summary>Adds to target the items of source it does not hold yet.</summary>
        public static void UniqueConcat<T>(this List<T> target, IEnumerable<T> source)
        {
            foreach (T item in source)
            {
                if (!target.Contains(item)) target.Add(item);
            }
        }

        public static T[] ToArray<T>(IEnumerable<T> items)
        {
            return new List<T>(items).ToArray();
        }

        public static T[] ToArray<T>(this ICollection<T> items)
        {
            var result = new T[items.Count];
            items.CopyTo(result, 0);
            return result;
        }
    }
}
