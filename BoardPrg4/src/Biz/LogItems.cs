/*
 * Describes the log record fields listed in the LOGS section of a board file, and computes how
 * many records fit in a given storage size. LogItems.fromBrdFile walks that section and asks
 * LogItem.fromBrdFile to turn each entry into an item. Each item holds its key, the number after
 * "LOGS_", a byte size taken from the first comma field and a localized description. The list that
 * builds the items owns them and closes them on Clear or close, while lists made by clone only
 * share the references. Both classes log and return neutral values once closed instead of
 * throwing.
 */
using System.Collections.Generic;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;
using System;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Has no public setters. The fields change only through fromBrdFile, copyTo and
    /// onLanguageChange.
    /// </summary>
    public class LogItem : Ilocalized, IComparable<LogItem>, IManage<LogItem>
    {
        private bool locClosing;

        private string locCodeName;
        private int locInternalIndex;
        private string locLocalizedDescription;
        private int locSizeInBytes;

        /* errors */
        private const string ERR_OBJECT_CLOSED = "'LogItem' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";

        public LogItem()
        {
            locClosing = false;

            locCodeName = "";
            locInternalIndex = 0;
            locLocalizedDescription = "";
            locSizeInBytes = 0;
        }

        /// <summary>
        /// Only the two strings are dropped. The numeric fields keep their values, but their
        /// getters return 0 once the item is closed.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locCodeName = null;
            locLocalizedDescription = null;
        }

        /// <summary>
        /// When closed, these getters return an empty string or zero rather than null, unlike the
        /// list indexers.
        /// </summary>
        public string codeName
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCodeName;
            }
        }

        public int internalIndex
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locInternalIndex;
            }
        }

        public string localizedDescription
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locLocalizedDescription;
            }
        }

        public int sizeInBytes
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locSizeInBytes;
            }
        }

        /************************/
        /* factory              */
        /************************/

        /* this factory is a particular constructor and has not the same properties of others */
        static public LogItem fromBrdFile(string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (key == null)
            {
                Logger.LogError("Key is null");
                return null;
            }

            // Looks the key up in the LOGS section. A null entry ends the call, and this method
            // adds nothing to errorMessages for that case.
            BrdFileEntry entry = brdFileManager.getEntry("LOGS", key, true, errorMessages, languages);
            if (entry == null)
            {
                return null;
            }

            string value = entry.value;

            /* compose error message, in case of errors */
            string errorString = "";
            // The message is built before any validation so each later failure can report the same
            // text. If formatting throws, errorString stays empty, and the empty text is what gets
            // added.
            try
            {
                errorString = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "LOGS").Replace("%3", StringUtil.notNull(value));
            }
            catch (Exception)
            {
                /* nothing */
            }

            if (value == null)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(errorString);
                }
                return null;
            }

            // Keys without the LOGS_ prefix are skipped silently, with no error message, so the
            // list builder just leaves them out.
            if (!key.StartsWith("LOGS_"))
            {
                return null;
            }

            /* SIZE_IN_BYTES,NUM_OF_FIELDS,{FIELD_NAME_0,IS_SIGNED,DEFAULT_VALUE,WIN_IN_PIXEL}*NUM_OF_FIELDS */
            string[] splits = value.Split(new char[] { ',' });
            if (splits.Length < 1)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(errorString);
                }
                return null;
            }

            LogItem item = new LogItem();
            item.locCodeName = key;
            // The index comes from the key suffix: LOGS_12 gives 12. A non-numeric suffix such as
            // LOGS_A rejects the whole entry.
            if (!NumberUtil.TryParse(key.Substring("LOGS_".Length), out item.locInternalIndex))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(errorString);
                }
                return null;
            }

            int index = 0;
            // Only the first comma field is read, as the byte size: a value "4,2,…" gives
            // sizeInBytes 4. The other fields in the layout above are not parsed here. The
            // description is then filled by onLanguageChange.
            if (!NumberUtil.TryParse(splits[index++], out item.locSizeInBytes))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(errorString);
                }
                return null;
            }

            ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);

            return item;
        }

        /// <summary>
        /// Formats as the code name followed by the description in parentheses, for example "LOGS_3
        /// (text)".
        /// </summary>
        override public string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName + " (" + locLocalizedDescription + ")";
        }

        /* Ilocalized */

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            // Rereads the description for the current language, using the code name as the message
            // key. The other fields do not depend on the language.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (brdFileManager == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }

            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);
        }

        /* IComparable(T) */

        public int CompareTo(LogItem other)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return -1;
            }
            // A null other is logged, and the method returns 1, so a null sorts before this item.
            if (other == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "Y"));
            }
            if (other == null)
            {
                return 1;
            }

            // Orders first by code name with string comparison, so LOGS_10 sorts before LOGS_2,
            // then by byte size. internalIndex and the description are ignored, so items that
            // differ only in those compare equal.
            int compare = (codeName).CompareTo(other.codeName);
            if (compare != 0)
            {
                return compare;
            }
            compare = (sizeInBytes).CompareTo(other.sizeInBytes);
            return compare;
        }

        /* IManage */

        public bool isEqualTo(LogItem item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // Follows CompareTo, so index and description are ignored. A null item yields 1 from
            // CompareTo and therefore false.
            return CompareTo(item) == 0;
        }

        /// <summary>
        /// Assigns the private fields directly. The target's closed flag is neither checked nor
        /// changed.
        /// </summary>
        public void copyTo(LogItem item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (item == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item"));
                return;
            }

            item.locCodeName = this.locCodeName;
            item.locInternalIndex = this.locInternalIndex;
            item.locLocalizedDescription = this.locLocalizedDescription;
            item.locSizeInBytes = this.locSizeInBytes;
        }

        public LogItem clone()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            LogItem item = new LogItem();
            copyTo(item);
            return item;
        }
    }

    /* ******* */

    public class LogItems : List<LogItem>, Ilocalized, IManage<LogItems>
    {
        private bool locClosing;

        /* when locMainList == true: this is the "main" item list (that is, the list owner of items) and Clear must close its items */
        private bool locMainList;

        /* errors */
        private const string ERR_OBJECT_CLOSED = "'LogItems' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";

        /// <summary>
        /// Pass true only for the list that creates the items. A list built with false can hold the
        /// same items without ever closing them.
        /// </summary>
        public LogItems(bool mainList) {
            locClosing = false;

            locMainList = mainList;
        }

        /// <summary>
        /// Clear must run before the flag is set, because Clear refuses to work on a closed list.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            Clear();

            locClosing = true;
        }

        /// <summary>
        /// Hides the List indexer with a read-only, bounds-checked version that logs and returns
        /// null instead of throwing. Calls made through a List&lt;LogItem&gt; reference still reach
        /// the base indexer.
        /// </summary>
        new public LogItem this[int index]
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                if (index < 0)
                {
                    Logger.LogError("index less than zero");
                    return null;
                }
                if (index >= Count)
                {
                    Logger.LogError("index bigger than size");
                    return null;
                }
                return base[index];
            }
        }

        /// <summary>
        /// Finds an item by code name, ignoring case, and returns the first match or null. Each
        /// lookup scans the list.
        /// </summary>
        public LogItem this[string key]
        {
            get {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                foreach (LogItem pars in this)
                {
                    if (String.Compare(pars.codeName, key, true) == 0)
                    {
                        return pars;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The record size is fixedSize plus the byte size of every item. For example, fixedSize 4
        /// with items of 2, 4 and 4 bytes gives 14.
        /// </summary>
        public int getCapacity(Int64 totalSize, int blockSize, int fixedSize )
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }
            int recordSize = fixedSize;
            foreach (LogItem pars in this)
            {
                recordSize += pars.sizeInBytes;
            }
            return getNumberOfRecords(totalSize, blockSize, recordSize);
        }

        /// <summary>
        /// All steps use integer division. With blockSize 0 the storage counts as one run: 1000
        /// bytes at 14 per record gives 71. Otherwise each block loses 8 bytes and each record
        /// gains 2. For totalSize 4096, blockSize 512 and recordSize 14, that is 504 / 16 = 31
        /// records per block, times 8 blocks = 248. Partial blocks are dropped, and a block too
        /// small for one record yields 0.
        /// </summary>
        static int getNumberOfRecords(Int64 totalSize, int blockSize, int recordSize)
        {
            if (recordSize == 0)
            {
                return 0;
            }
            if (blockSize == 0)
            {
                return (int)(totalSize / recordSize);
            }
            int payLoadSize = blockSize - 8;
            recordSize += 2;
            int nRecordeforBlock = payLoadSize / recordSize;
            return (int)(totalSize / blockSize) * nRecordeforBlock;

        }

        /************************/
        /* factory              */
        /************************/

        /* this factory is a particular constructor and has not the same properties of others */
        static public LogItems fromBrdFile(BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            // The list built here owns its items, so closing it closes them.
            LogItems list = new LogItems(true);

            BrdFileSection section = brdFileManager.getSection("LOGS", false, errorMessages, languages);
            // A missing section yields an empty list, not null. Only a null manager makes this
            // method return null.
            if (section == null)
            {
                return list;
            }

            // Entries rejected by LogItem.fromBrdFile are left out, and any messages they produce
            // collect in errorMessages. The list keeps the order in which the section enumerates
            // its values.
            foreach (BrdFileEntry entry in section.Values)
            {
                LogItem item = LogItem.fromBrdFile(entry.key, brdFileManager, errorMessages, languages);
                if (item != null)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /******************/
        /* override List  */
        /******************/

        new public void Add(LogItem item)
        {
            // These List methods are hidden with new so that they refuse to change a closed list.
            // Calls through a List<LogItem> reference bypass this check.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            base.Add(item);
        }

        new public void Insert(int index, LogItem item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            base.Insert(index, item);
        }

        new public void Remove(LogItem item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            base.Remove(item);
        }

        new public void RemoveAt(int index)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            base.RemoveAt(index);
        }

        /// <summary>
        /// An out-of-range index only logs an error. The replaced item is not closed here, even in
        /// an owning list.
        /// </summary>
        public void ReplaceAt(int index, LogItem newItem)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (index < 0 || index >= Count)
            {
                Logger.LogError("wrong index");
                return;
            }

            base[index] = newItem;
        }

        new public void Clear()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Only the owning list closes its items. Reading them through the checked indexer
            // works because locClosing is still false here, including when close calls this
            // method.
            if (locMainList)
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].close();
                }
            }

            base.Clear();
        }

        /* Ilocalized */

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (brdFileManager == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }

            // Refreshes the description of every item for the new language.
            foreach (LogItem item in this)
            {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }

        /* IManage */

        bool IManage<LogItems>.isEqualTo(LogItems item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            if (item == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item"));
                return false;
            }

            if (Count != item.Count)
            {
                return false;
            }
            // Order matters: the same items in a different order compare unequal. Each pair is
            // compared with LogItem.isEqualTo, so code name and byte size decide.
            for (int i = 0; i < Count; i++)
            {
                if (!this[i].isEqualTo(item[i]))
                {
                    return false;
                }
            }
            return true;
        }

        void IManage<LogItems>.copyTo(LogItems item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (item == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item"));
                return;
            }

            // If the target is an owning list, clearing it first closes its old items. The source
            // items are then added by reference, so both lists share the same LogItem objects.
            item.Clear();

            for (int i = 0; i < Count; i++)
            {
                item.Add(this[i]);
            }
        }

        LogItems IManage<LogItems>.clone()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            // The clone is not an owning list, so clearing or closing it leaves the shared items
            // open for the list that owns them.
            LogItems item = new LogItems(false);
            ((IManage<LogItems>)this).copyTo(item);
            return item;
        }
    }
}
