/*
 * Collects the statuses of the STATUSES section together with the container menu that groups them.
 * fromBrdFile creates the 'Statuses' container menu, then builds one status per entry and keeps
 * only those that parse. Lookups work by position or by code name. A language change is forwarded
 * to every status so their descriptions follow the new language. close releases the menu and each
 * status before emptying the list.
 */
using BoardPrg4.GenericBiz;
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
namespace BoardPrg4.Biz {
    #region "Class InternalStatuses"
    public class InternalStatuses : List<InternalStatus>, Ilocalized {
        #region "Attributes"
        private bool locClosing;
        /// <summary>
        /// Owned container menu, created by fromBrdFile and closed by close.
        /// </summary>
        private IO_ContainerMenu locResourceMenu;
        #endregion

        #region "Const"
        private const string ERR_OBJECT_CLOSED = "'InternalStatuses' object already closed";
        #endregion

        #region "Constructor & close"
        public InternalStatuses () {
            locClosing = false;

            locResourceMenu = null;
        }

        public void close () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locResourceMenu?.close();
            locResourceMenu = null;

            foreach (var item in this) {
                item.close();
            }
            Clear();
        }
        #endregion

        #region "Get a register by zero-based index"
        /// <summary>
        /// Hides the List indexer. Out-of-range indexes and a closed list log an error and return
        /// null instead of throwing, but only when called through this type.
        /// </summary>
        public new InternalStatus this[int index] {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                if (index < 0) {
                    Logger.LogError("index less than zero");
                    return null;
                }

                if (index >= Count) {
                    Logger.LogError("index bigger than size");
                    return null;
                }

                return base[index];
            }
        }

        public InternalStatus this[string key] {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                foreach (var item in this) {
                    // Code names are matched ignoring case, and the first match wins.
                    if (string.Compare(item.codeName, key, true) == 0) {
                        return item;
                    }
                }

                return null;
            }
        }
        #endregion

        #region "Read attributes"
        public IO_ContainerMenu resourceMenu {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locResourceMenu;
            }
        }
        #endregion

        /// <summary>
        /// A missing section returns an empty list that still has its menu.
        /// </summary>
        public static InternalStatuses fromBrdFile (BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            InternalStatuses returnValue = new InternalStatuses();
            returnValue.locResourceMenu = new IO_ContainerMenu("Statuses", brdFileManager, errorMessages, languages);

            BrdFileSection section = brdFileManager.getSection("STATUSES", false, errorMessages, languages);
            if (section == null)
                return returnValue;

            foreach (BrdFileEntry entry in section.Values) {
                InternalStatus status = InternalStatus.fromBrdFile(entry.key, brdFileManager, errorMessages, languages);
                // Rejected entries have already added their message and are skipped.
                if (status != null) {
                    returnValue.Add(status);
                }
            }

            return returnValue;
        }
        //---------------------------------------------------------------------
        // Interface Ilocalized implementation
        //---------------------------------------------------------------------
        void Ilocalized.onLanguageChange (BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (brdFileManager == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null) {
                Logger.LogError("No brdFileManager");
                return;
            }

            // Only the statuses are relocalized here; the container menu is left as it is.
            foreach (var item in this) {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
    }
    #endregion
}
