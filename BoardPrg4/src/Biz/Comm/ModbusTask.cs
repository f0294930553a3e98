/*
 * Groups register-addressed Parameter entries into blocks no larger than a set maximum. Each
 * ModbusTask holds a start register, a count and the items mapped into that range. ModbusTasks.Add
 * does the grouping. It absorbs a new task into a block that already contains it, or joins it onto
 * a block it touches, or else adds it as a new block. It then sorts the blocks by start register
 * and repeatedly joins touching neighbours, and for read lists it also bridges gaps. Closing a
 * ModbusTask empties and drops its items, and afterwards its members only log and return defaults.
 */
using System;
using System.Collections.Generic;
using BoardPrg4;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Comm
{
    public class ModbusTask : ICloseable
    {
        private int locFirstRegister;
        private int locNumberOfRegisters;
        /// <summary>
        /// Owned by the task: close() clears this list and sets it to null, so any caller still
        /// holding the list from items sees it emptied.
        /// </summary>
        private List<Parameter> locItems;

        private bool locClosing = false;

        private const string ERR_OBJECT_CLOSED = "'ModbusTask' object already closed";

        public ModbusTask(int firstRegister, int numberOfRegisters, Parameter item)
        {
            locFirstRegister = firstRegister;
            locNumberOfRegisters = numberOfRegisters;
            locItems = new List<Parameter>();

            // A null item leaves an empty list rather than a null entry.
            if (item != null)
                locItems.Add(item);
        }


        public void close()
        {
            // A second close only logs, which matters because the list is already null.
            if (locClosing == true)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locClosing = true;

            locItems.Clear();
            locItems = null;
        }


        public int firstRegister
        {
            get
            {
                if (locClosing == true)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locFirstRegister;
            }

            set
            {
                if (locClosing == true)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                locFirstRegister = value;
            }
        }

        public int numberOfRegisters
        {
            get
            {
                if (locClosing == true)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locNumberOfRegisters;
            }

            set
            {
                if (locClosing == true)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                locNumberOfRegisters = value;
            }
        }

        public List<Parameter> items
        {
            get
            {
                if (locClosing == true)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    // Returns null after close, so a closed task must not reach ModbusTasks.Add,
                    // whose AddRange calls read this list.
                    return null;
                }

                return locItems;
            }
        }


        public bool Contains(int register)
        {
            if (locClosing == true)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            // Half-open range: with firstRegister 100 and 4 registers, 100 to 103 match and 104
            // does not.
            if ((register >= locFirstRegister) && (register < (locFirstRegister + locNumberOfRegisters)))
                return true;

            return false;
        }


        public override string ToString()
        {
            if (locClosing == true)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return ERR_OBJECT_CLOSED;
            }

            string addr = locFirstRegister.ToString();
            // End is inclusive: 100 and 4 give "100 x 4 (100-103)".
            string addrEnd = (locFirstRegister + locNumberOfRegisters - 1).ToString();
            string n = locNumberOfRegisters.ToString();

            return addr + " x " + n + " (" + addr + "-" + addrEnd + ")";
        }
    }

    /// <summary>
    /// Orders tasks by firstRegister ascending, with null before any task; ModbusTasks.Add sorts
    /// with it before joining neighbours.
    /// </summary>
    public class ModbusTaskComparer : IComparer<ModbusTask>
    {
        private const string ERR_FIELD_NULL = "'%1' field is null";

        int IComparer<ModbusTask>.Compare(ModbusTask x, ModbusTask y)
        {
            if (x == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "X"));
            }

            if (y == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "Y"));
            }

            // Nulls are logged above but still ordered, so a sort does not stop on them.
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (y == null)
                    return 1;
                else
                    return (x.firstRegister.CompareTo(y.firstRegister));
            }
        }
    }


    public class ModbusTasks : List<ModbusTask>
    {
        private bool locClosing = false;

        /// <summary>
        /// Largest block size a merge may produce; merges that would exceed it are skipped.
        /// </summary>
        private int locMaxNumberOfRegisters;
        /// <summary>
        /// When true, gap-bridging merges are skipped, so blocks are only joined where they touch.
        /// </summary>
        private bool locForWrite;

        private const string ERR_OBJECT_CLOSED = "'ModbusTasks' object already closed";

        public ModbusTasks(int maxNumberOfRegisters, bool forWrite) : base()
        {
            locClosing = false;

            locMaxNumberOfRegisters = maxNumberOfRegisters;
            locForWrite = forWrite;
        }


        public int maxNumberOfRegisters
        {
            get
            {
                if (locClosing == true)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locMaxNumberOfRegisters;
            }
        }


        /// <summary>
        /// After every call that gets past the checks, the list is sorted by firstRegister.
        /// </summary>
        public void Add(ModbusTask task)
        {
            if (locClosing == true)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (task == null)
            {
                Logger.LogError("task is null");
                return;
            }

            //Check if task already contained in an existing task
            for (int i = 0; i < Count; i++)
            {
                // Containment case: an existing 10x5 block covers 10 to 14, so a new 12x2 task is
                // absorbed and only its items are kept; the block does not grow, so no size check
                // is needed.
                if ((task.firstRegister >= this[i].firstRegister) &&
                    ((task.firstRegister + task.numberOfRegisters) <= (this[i].firstRegister + this[i].numberOfRegisters)))
                {
                    //Item already contained in a bigger task, does not need to add it's modbus info, but item entries need to be preserved
                    this[i].items.AddRange(task.items);

                    return;
                }
            }

            bool added = false;
            for (int i = 0; i < Count; i++)
            {
                // Append case: a block ending where the task starts, e.g. 10x5 and 15x3, becomes
                // 10x8 if 8 is within the maximum; only the first such block is used.
                if (((this[i].firstRegister + this[i].numberOfRegisters) == task.firstRegister) &&
                    ((this[i].numberOfRegisters + task.numberOfRegisters) <= locMaxNumberOfRegisters))
                {
                    this[i].numberOfRegisters = this[i].numberOfRegisters + task.numberOfRegisters;
                    this[i].items.AddRange(task.items);
                    added = true;
                    break;
                }
            }

            if (added == false)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Prepend case: the task ends where a block starts, so the block moves its
                    // start back, e.g. 7x3 before 10x5 gives 7x8.
                    if (((task.firstRegister + task.numberOfRegisters) == this[i].firstRegister) &&
                        ((this[i].numberOfRegisters + task.numberOfRegisters) <= locMaxNumberOfRegisters))
                    {
                        this[i].firstRegister = task.firstRegister;
                        this[i].numberOfRegisters = this[i].numberOfRegisters + task.numberOfRegisters;
                        this[i].items.AddRange(task.items);
                        added = true;
                        break;
                    }
                }
            }

            if (added == false)
            {
                // No block could take the task, so it stands alone, even if larger than the
                // maximum.
                base.Add(task);
            }


            ModbusTaskComparer comparer = new ModbusTaskComparer();
            // Sorting lets the joins below compare each block only with its next neighbour.
            Sort(comparer);

            bool changed = true;
            while (changed == true)
            {
                changed = false;
                // After each join the scan restarts from the start, since the grown block may now
                // touch the next; e.g. 0x2, 2x2, 4x2 with maximum 6 become 0x6.
                for (int i = 0; i < Count-1; )
                {
                    if (((this[i].firstRegister + this[i].numberOfRegisters) == this[i+1].firstRegister) &&
                        ((this[i].numberOfRegisters + this[i+1].numberOfRegisters) <= locMaxNumberOfRegisters))
                    {
                        this[i].numberOfRegisters = this[i].numberOfRegisters + this[i + 1].numberOfRegisters;
                        this[i].items.AddRange(this[i + 1].items);

                        Remove(this[i + 1]);

                        changed = true;
                        break;
                    }
                    else
                        i++;
                }
            }


            if (locForWrite == false)
            {
                //Merge entries
                changed = true;
                while (changed == true)
                {
                    changed = false;
                    for (int i = 0; i < Count - 1; )
                    {
                        // Span from this block's start to the farther end of the two: 0x4 and 6x2
                        // give max(4, 6+2)=8, so with maximum 10 they become 0x8, including the
                        // unused registers 4 and 5. Taking the max keeps a block that already
                        // reaches past its neighbour from shrinking.
                        int sz = Math.Max(this[i].numberOfRegisters, ((this[i+1].firstRegister - this[i].firstRegister) + this[i + 1].numberOfRegisters));
                        if (sz <= locMaxNumberOfRegisters)
                        {
                            this[i].numberOfRegisters = sz;
                            this[i].items.AddRange(this[i + 1].items);

                            Remove(this[i + 1]);

                            changed = true;
                            break;
                        }
                        else
                            i++;
                    }
                }
            }

            // Oversize blocks, such as a single large task, are only logged, not split.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].numberOfRegisters > locMaxNumberOfRegisters)
                    Logger.LogError("Modbus task too big");
            }

        }
    }
}
