/*
 * Holds the board's logs as a list and passes each localization and editing call on to every
 * contained Log. fromBrdFile reads the shared pool of log items once, then tries the Event, Trend
 * and Trigger logs against it, keeping only those the board file defines, and returns null as soon
 * as errorMessages holds any entry. The item pool and the 'History' container menu belong to this
 * object and are closed by close, which also closes each Log through Clear. Aggregate checks
 * report true only when every Log agrees, or report a difference as soon as one Log differs.
 */
using System.Collections.Generic;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz {
    public class Logs : List<Log>, Ilocalized, IValue, IEditableItem {
        /// <summary>
        /// Set only by close; checked first in the members below.
        /// </summary>
        private bool locClosing;
        /// <summary>
        /// Pool shared by every contained Log, which keeps it without closing it; only this object
        /// closes it.
        /// </summary>
        private LogItems locAvailableItems;
        private IO_ContainerMenu locMenu;

        private const string ERR_OBJECT_CLOSED = "'Logs' object already closed";

        public Logs() {
            locClosing = false;
            locAvailableItems = null;
            locMenu = null;
        }
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locMenu.close();
            locMenu = null;
            locAvailableItems.close();
            locAvailableItems = null;
            // Resolves to the Clear declared below, so each Log is closed before removal.
            this.Clear();
        }

        /// <summary>
        /// Out-of-range indexes log and return null instead of throwing; since this hides rather
        /// than overrides the List indexer, code holding the object as List&lt;Log&gt; still gets
        /// the throwing base indexer.
        /// </summary>
        new public Log this[int index] {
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
        /// <summary>
        /// Case-insensitive search by code name returning the first match or null, e.g. "event"
        /// finds the "Event" log.
        /// </summary>
        public Log this[string key] {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                foreach (Log log in this) {
                    if (string.Compare(log.codeName, key, true) == 0) {
                        return log;
                    }
                }
                return null;
            }
        }
        public LogItems availableItems {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locAvailableItems;
            }
        }
        public IO_ContainerMenu menu {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locMenu;
            }
        }

        /// <summary>
        /// Builds the pool and up to three logs from the board file; the pool must load before any
        /// Log because each Log looks its items up in it.
        /// </summary>
        public static Logs fromBrdFile(BrdFileManager brdFileManager,
            ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            Logs res = new Logs();
            res.locMenu = new IO_ContainerMenu("History",
                brdFileManager, errorMessages, languages);
            res.locAvailableItems = LogItems.fromBrdFile(brdFileManager, errorMessages, languages);
            // Reads errorMessages.Count, so errorMessages must not be null, and any message
            // already in it before the call also makes this return null.
            if (errorMessages.Count > 0) {
                return null;
            }
            // A log whose MaxItemsPerRecord key is absent comes back null with no message and is
            // simply left out.
            Log l = Log.fromBrdFile(brdFileManager, "Event", "EVENTS",
                res.locAvailableItems, errorMessages, languages);
            if (errorMessages.Count > 0) {
                return null;
            }
            if (l != null) {
                res.Add(l);
            }
            l = Log.fromBrdFile(brdFileManager, "Trend", "TRENDS",
                res.locAvailableItems, errorMessages, languages);
            if (errorMessages.Count > 0) {
                return null;
            }
            if (l != null) {
                res.Add(l);
            }
            l = Log.fromBrdFile(brdFileManager, "Trigger", "TRIGGER",
                res.locAvailableItems, errorMessages, languages);
            if (errorMessages.Count > 0) {
                return null;
            }
            if (l != null) {
                res.Add(l);
            }
            return res;
        }//fromBrdFile

        /// <summary>
        /// Hides List.Clear so that each Log is closed first; a call made through a List&lt;Log&gt;
        /// reference clears without closing.
        /// </summary>
        new public void Clear() {
            foreach (Log log in this) {
                log.close();
            }
            base.Clear();
        }

        /// <summary>
        /// Relocalizes the item pool first, then each Log's description.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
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
            ((Ilocalized)locAvailableItems).onLanguageChange(brdFileManager, languages, errorMessages);
            foreach (Log log in this) {
                ((Ilocalized)log).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }

        /// <summary>
        /// Each preset below is applied to every Log in turn.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Log log in this) {
                ((IValue)log).setToDefaultValue(devConf);
            }
        }
        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Log log in this) {
                ((IValue)log).setToMinimunValue(devConf);
            }
        }
        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Log log in this) {
                ((IValue)log).setToMaximumValue(devConf);
            }
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Log log in this) {
                ((IValue)log).setToRandomValue(devConf);
            }
        }
        /// <summary>
        /// True only if every Log is at its default; an empty list counts as default.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (Log log in this) {
                if (!((IValue)log).isDefault(devConf)) {
                    return false;
                }
            }
            return true;
        }

        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Log log in this) {
                ((IEditableItem)log).copyDeviceToEdit(devConf);
            }
        }
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Log log in this) {
                ((IEditableItem)log).copyEditToSaved(devConf);
            }
        }
        /// <summary>
        /// Stops at the first Log whose edit list differs from its device list; after close this
        /// reports a difference.
        /// </summary>
        bool IEditableItem.isDifferent() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }
            foreach (Log log in this) {
                if (((IEditableItem)log).isDifferent()) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only if every Log's edit list matches its saved snapshot.
        /// </summary>
        bool IEditableItem.isSaved() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (Log log in this) {
                if (!((IEditableItem)log).isSaved()) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Only checks the closed state; the collection is always enabled and visible.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
        }
        bool IEditableItem.isEnabled() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }
        bool IEditableItem.isVisible(bool connected) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }
    }//Logs
}//BoardPrg4.Biz
