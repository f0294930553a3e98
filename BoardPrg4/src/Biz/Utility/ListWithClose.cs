/*
 * A list that owns ICloseable elements: clearing or removing through it calls close() on each
 * element that leaves. close() on the list closes every element, and afterwards further clears and
 * removals are refused and only logged.
 */
using System.Collections.Generic;

using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    /*
     * List class -> close objects when close itself
     */
    public class ListWithClose<T> : List<T> where T : ICloseable
    {
        private const string ERR_OBJECT_CLOSED = "'ListWithClose' object already closed";
        private bool locClosing;


        public ListWithClose()
        {
            locClosing = false;
        }

        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Clear runs before the flag is set because Clear refuses to do anything once
            // locClosing is true; in the other order, no element would be closed.
            Clear();
            locClosing = true;
        }

        /// <summary>
        /// These new members hide the List&lt;T&gt; ones only when called through a ListWithClose
        /// reference; calls made through a List&lt;T&gt; reference remove elements without closing
        /// them.
        /// </summary>
        public new void Clear()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (T eachElement in this)
            {
                eachElement.close();
            }
            base.Clear();
        }

        public new void Remove(T item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // The item is closed before base.Remove, whether or not the list actually contains it.
            if (item != null)
            {
                item.close();
            }
            base.Remove(item);
        }

        public new void RemoveAt(int index)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (index >= 0 && index <= Count)
            {
                base[index].close();
            }
            base.RemoveAt(index);
        }

        public new void RemoveRange(int index, int count)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Closes only the indexes that fall inside both the requested range and the list, then
            // leaves the range check to base.RemoveRange.
            for (int loopIndex = index; loopIndex < index + count && loopIndex < Count; loopIndex++)
            {
                if (loopIndex >= 0)
                {
                    base[loopIndex].close();
                }
            }
            base.RemoveRange(index, count);
        }

        public bool closing
        {
            get
            {
                return locClosing;
            }
        }
    }
}
