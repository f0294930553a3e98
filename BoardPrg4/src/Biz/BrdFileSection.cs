/*
 * Groups the entries of one named board-file section in a dictionary keyed by entry key, and owns
 * them: clearing or closing the section closes each entry. addItem is how entries get in. It
 * refuses a repeated key and records a localized error instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class BrdFileSection : Dictionary<string, BrdFileEntry> {
        private string locName;
        private bool locClosing;
        private const string ERR_OBJECT_CLOSED = "'BrdFileSection' object already closed";
        public BrdFileSection(string name) {
            locClosing = false;
            locName = name;
        }
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locName = null;
            Clear();
        }
        public string name {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locName;
            }
        }
        /// <summary>
        /// Unlike the base indexer, a missing key yields null instead of throwing. Only a getter is
        /// declared, and because it uses new, calls made through a Dictionary reference reach the
        /// base indexer instead.
        /// </summary>
        public new BrdFileEntry this[string key] {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                if (ContainsKey(key) == false) return null;
                return base[key];
            }
        }
        /// <summary>
        /// Each entry is closed before removal, so any references held elsewhere become closed too.
        /// </summary>
        public new void Clear() {
            foreach (BrdFileEntry x in Values) {
                x.close();
            }
            base.Clear();
        }
        public BrdFileEntry addItem(int itemRow, string itemKey, string itemValue, BrdFileManager brdFileManager, Utility.ErrorUtil errorMessages, Languages languages) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            BrdFileEntry item = new BrdFileEntry(itemRow, itemKey, itemValue);
            // Dictionary.Add throws on a duplicate or null key. Here that becomes a
            // "DuplicatedKey" message, with %1 as the key and %2 as this section's name, and the
            // call returns null, so the first entry added for a key is the one kept.
            try {
                Add(item.key, item);
                return item;
            }
            catch (Exception) {
                if (brdFileManager != null) {
                    string errorString = brdFileManager.formatError(languages, itemRow, "DuplicatedKey").Replace("%1", itemKey).Replace("%2", locName);
                    if (errorMessages != null) errorMessages.Add(errorString);
                }
                return null;
            }
        }
        public override string ToString() {
            if (locClosing) {
                string res = ERR_OBJECT_CLOSED;
                Logger.LogError(res);
                return res;
            }
            return locName;
        }
    }
}
