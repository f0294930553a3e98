/*
 * Generic list helpers that copy or append items and return null when either list argument is
 * null.
 */
using BoardPrg4.GenericBiz;
using System.Collections.Generic;

namespace BoardPrg4.Biz.Utility
{
    public class ListUtil<T>
    {
        /// <summary>
        /// Makes a shallow copy: the new list holds the same items, so reference-type elements are
        /// shared with source.
        /// </summary>
        public static List<T> clone(List<T> source)
        {
            if (source == null)
            {
                return null;
            }

            List<T> dest = new List<T>();
            foreach (T item in source)
            {
                dest.Add(item);
            }
            return dest;
        }

        public static List<T> copyFromTheBeginning(List<T> source, List<T> dest, int size)
        {
            if (source == null)
            {
                return null;
            }
            if (dest == null)
            {
                return null;
            }
            // dest is cleared first, so it must not be the same list as source. size must not
            // exceed source.Count, or the indexer throws after dest has already been emptied.
            dest.Clear();
            for (int counter = 0; counter < size; counter++)
            {
                dest.Add(source[counter]);
            }
            return dest;
        }

        /// <summary>
        /// Adds newOne's items to original in place and returns original itself, not a copy.
        /// </summary>
        public static List<T> append(List<T> original, List<T> newOne)
        {
            if (original == null)
            {
                return null;
            }
            if (newOne == null)
            {
                return null;
            }
            for (int row = 0; row < newOne.Count; row++)
            {
                original.Add(newOne[row]);
            }
            return original;
        }
    }
}
