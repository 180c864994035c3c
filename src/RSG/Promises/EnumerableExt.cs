using System;
using System.Collections.Generic;

namespace RSG.Promises
{
    /// <summary>
    /// Extensions methods for IEnumerable.
    /// </summary>
    public static class EnumerableExt
    {
        /// <summary>
        /// Runs a user function for each element in a IEnumerable.
        /// </summary>
        /// <param name="source">The collection of values.</param>
        /// <param name="fn">The user function to run for each value.</param>
        public static void Each<T>(this IEnumerable<T> source, Action<T> fn)
        {
            foreach (var item in source)
            {
                fn(item);
            }
        }

        /// <summary>
        /// Runs a user function for each element in an IEnumerable.
        /// </summary>
        /// <param name="source">The collection of values.</param>
        /// <param name="fn">The user function to run for each value.</param>
        public static void Each<T>(this IEnumerable<T> source, Action<T, int> fn)
        {
            // The index starts at zero and goes up by one per item.
            int i = 0;
            foreach (var item in source)
            {
                fn(item, i);
                ++i;
            }
        }

        /// <summary>
        /// Returns a IEnumerable containing the items.
        /// </summary>
        /// <param name="items">The collection of values.</param>
        public static IEnumerable<T> FromItems<T>(params T[] items)
        {
            foreach (var item in items)
            {
                yield return item;
            }
        }
    }
}
