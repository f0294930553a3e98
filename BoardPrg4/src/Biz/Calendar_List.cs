/*
 * Holds all calendars parsed from the CALENDARS section together with their container menu. Most
 * interface operations are forwarded to each calendar. The boolean checks are combined: isDefault
 * and isSaved need every calendar to pass, while isDifferent, isEnabled and isVisible need any
 * one. Lookups by position or by code name return null instead of throwing. close() closes the
 * menu and every calendar, then empties the list.
 */
using System;
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class Calendar_List : List<Calendar>, Ilocalized, IValue, IEditableItem {
        private const string ERR_OBJECT_CLOSED = "'Calendar_List' object already closed";

        private bool locClosing;

        /// <summary>
        /// Created in fromBrdFile even when the section is missing, so a parsed list always has a
        /// menu.
        /// </summary>
        private IO_ContainerMenu locMenu;

        //=============================================================
        public Calendar_List() : base() {
            locClosing = false;
            locMenu = null;
        }
        public void close() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            // The menu is closed before the calendars, and the list is cleared only after each
            // calendar has been closed.
            if(locMenu != null) { locMenu.close(); } locMenu = null;
            foreach(Calendar item in this) {
                item.close();
            }
            base.Clear();
        }

        /// <summary>
        /// Hides List's indexer and returns null for a closed list or an out-of-range index. Calls
        /// made through a List&lt;Calendar&gt; reference still use the base indexer.
        /// </summary>
        public new Calendar this[int index] {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                if(index < 0) {
                    Logger.LogError("index less than zero");
                    return null;
                }
                if(index >= Count) {
                    Logger.LogError("index bigger than size");
                    return null;
                }
                return base[index];
            }
        }

        public Calendar this[string key] {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                // Linear search with a case-insensitive code-name match; the first hit is
                // returned. For example, "cal_3" finds "CAL_3".
                foreach(Calendar item in this) {
                    if(String.Compare(item.codeName, key, true) == 0) {
                        return item;
                    }
                }
                return null;
            }
        }

        public IO_ContainerMenu menu {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locMenu;
            }
        }

        //=============================================================
        //calendars.brd parsing
        public static Calendar_List fromBrdFile(BrdFileManager brdFileManager, Parameters parameters, ErrorUtil errorMessages, Languages languages) {
            if(brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            Calendar_List calendars = new Calendar_List();
            calendars.locMenu = new IO_ContainerMenu("Calendars", brdFileManager, errorMessages, languages);
            // A missing section yields an empty list that still has its menu.
            BrdFileSection brdFileSection = brdFileManager.getSection("CALENDARS", false, errorMessages, languages);
            if(brdFileSection == null) {
                return calendars;
            }
            foreach(BrdFileEntry brdFileEntry in brdFileSection.Values) {
                // Entries that fail to parse are skipped, so the list can be shorter than the
                // section. A null parameters argument makes every entry fail and yields an empty
                // list.
                Calendar calendar = Calendar.fromBrdFile(brdFileEntry.key, brdFileManager, parameters, errorMessages, languages);
                if(calendar != null) {
                    calendars.Add(calendar);
                }
            }
            return calendars;
        }

        //Ilocalized
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(brdFileManager == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            if(languages == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            // Each calendar reloads its own description.
            foreach(Calendar item in this) {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }

        //IValue
        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach(Calendar item in this) {
                ((IValue)item).setToDefaultValue(devConf);
            }
        }
        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach(Calendar item in this) {
                ((IValue)item).setToMinimunValue(devConf);
            }
        }
        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach(Calendar item in this) {
                ((IValue)item).setToMaximumValue(devConf);
            }
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach(Calendar item in this) {
                ((IValue)item).setToRandomValue(devConf);
            }
        }
        bool IValue.isDefault(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // True only if every calendar is at its default; an empty list returns true.
            foreach(Calendar item in this) {
                if(((IValue)item).isDefault(devConf) == false) {
                    return false;
                }
            }
            return true;
        }

        //IEditableItem
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach(Calendar item in this) {
                ((IEditableItem)item).copyEditToSaved(devConf);
            }
        }
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach(Calendar item in this) {
                ((IEditableItem)item).copyDeviceToEdit(devConf);
            }
        }
        bool IEditableItem.isSaved() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                // When closed this returns false, unlike Calendar.isSaved, which returns true.
                return false;
            }
            foreach(Calendar item in this) {
                if(((IEditableItem)item).isSaved() == false) {
                    return false;
                }
            }
            return true;
        }
        bool IEditableItem.isDifferent() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // Stops at the first calendar whose edit values differ from the device.
            foreach(Calendar item in this) {
                if(((IEditableItem)item).isDifferent() == true) {
                    return true;
                }
            }
            return false;
        }
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Every calendar receives the same flag and arguments.
            foreach(Calendar item in this) {
                ((IEditableItem)item).setEnabled(value, setDefault, devConf);
            }
        }
        bool IEditableItem.isEnabled() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // True if at least one calendar is enabled; an empty list returns false.
            foreach(Calendar item in this) {
                if(((IEditableItem)item).isEnabled() == true) {
                    return true;
                }
            }
            return false;
        }
        bool IEditableItem.isVisible(bool connected) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // The list is visible if any calendar is, using the same connected flag.
            foreach(Calendar item in this) {
                if(((IEditableItem)item).isVisible(connected) == true) {
                    return true;
                }
            }
            return false;
        }
    }
}
