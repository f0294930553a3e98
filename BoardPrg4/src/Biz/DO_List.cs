/*
 * Builds the list of DO items from the "DO" section of a board file, together with two separate
 * sets of menus. Each set is a main "DigOut" menu plus seventeen secondary menus: "OnController"
 * followed by "Ditel00" to "Ditel15". The list then acts as one editable value: each Ilocalized,
 * IValue and IEditableItem call is forwarded to every item, and the boolean queries are combined
 * over the items. fromBrdFile is the only code here that fills the menu fields, so it has to
 * produce the instance before close() or the menu lookups are used. After close() the guarded
 * members log and return null, false or nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class DO_List : List<DO>, Ilocalized, IValue, IEditableItem {
        private bool locClosing;
        /// <summary>
        /// locResMenu/locRes2ndMenus and locMenu/loc2ndMenus are built from the same names in
        /// fromBrdFile but are distinct objects. getSecondaryResMenu searches the first list and
        /// getSecondaryMenu the second.
        /// </summary>
        private IO_ContainerMenu locResMenu;
        private List<IO_ContainerMenu> locRes2ndMenus;
        private IO_ContainerMenu locMenu;
        private List<IO_ContainerMenu> loc2ndMenus;
        private const string ERR_OBJECT_CLOSED = "'DO_List' object already closed";
        public DO_List() {
            locClosing = false;
            locResMenu = null;
            locRes2ndMenus = new List<IO_ContainerMenu>();
            locMenu = null;
            loc2ndMenus = new List<IO_ContainerMenu>();
        }
        /// <summary>
        /// For each set, the secondary menus are closed before the main menu, then every DO is
        /// closed and the list emptied. The menu fields are dereferenced directly, so they must
        /// have been set by fromBrdFile.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            foreach (IO_ContainerMenu icm in locRes2ndMenus) {
                icm.close();
            }
            locRes2ndMenus = null;
            locResMenu.close();
            locResMenu = null;
            foreach (IO_ContainerMenu icm in loc2ndMenus) {
                icm.close();
            }
            loc2ndMenus = null;
            locMenu.close();
            locMenu = null;
            foreach (DO x in this) {
                x.close();
            }
            Clear();
        }

        /// <summary>
        /// Out-of-range indexes log and return null where List&lt;T&gt; would throw. Being declared
        /// with new, this getter is bypassed when the object is used through a List&lt;DO&gt;
        /// reference, and no setter is offered here.
        /// </summary>
        public new DO this[int index] {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                if (index < 0) {
                    Logger.LogError("index less than zero");
                    return null;
                }
                if (index >= this.Count) {
                    Logger.LogError("index bigger than size");
                    return null;
                }
                return base[index];
            }
        }
        /// <summary>
        /// Matches either codeName or alias, ignoring case, and returns the first item in list
        /// order that matches. It returns null when nothing matches.
        /// </summary>
        public DO this[string key] {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                foreach (DO x in this) {
                    if (string.Compare(x.codeName, key, true) == 0) return x;
                    if (string.Compare(x.alias, key, true) == 0) return x;
                }
                return null;
            }
        }
        public IO_ContainerMenu resMenu {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locResMenu;
            }
        }
        public List<IO_ContainerMenu> secondaryResMenus {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locRes2ndMenus;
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
        public List<IO_ContainerMenu> secondaryMenus {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return loc2ndMenus;
            }
        }
        /// <summary>
        /// Returns null only when brdFileManager is null. A missing "DO" section still yields a
        /// list with all menus built and no items. Each entry's key, not its value, is passed to
        /// DO.fromBrdFile, and entries that call rejects with null are dropped, so the list can be
        /// shorter than the section.
        /// </summary>
        public static DO_List fromBrdFile(BrdFileManager brdFileManager, DO_SoftwareFunctions softwareFunctions, Parameters parameters, Utility.ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            DO_List res = new DO_List();
            res.locResMenu = new IO_ContainerMenu("DigOut", brdFileManager, errorMessages, languages);
            res.locRes2ndMenus.Add(new IO_ContainerMenu("OnController", brdFileManager, errorMessages, languages));
            // i runs from 0 to 15, adding "Ditel00" through "Ditel15" after "OnController", for
            // seventeen secondary menus per set.
            for (int i = 0; i < 16; i++) {
                res.locRes2ndMenus.Add(new IO_ContainerMenu("Ditel" + (i).ToString("00"), brdFileManager, errorMessages, languages));
            }
            res.locMenu = new IO_ContainerMenu("DigOut", brdFileManager, errorMessages, languages);
            res.loc2ndMenus.Add(new IO_ContainerMenu("OnController", brdFileManager, errorMessages, languages));
            for (int i = 0; i < 16; i++) {
                res.loc2ndMenus.Add(new IO_ContainerMenu("Ditel" + (i).ToString("00"), brdFileManager, errorMessages, languages));
            }
            BrdFileSection entries = brdFileManager.getSection("DO", false, errorMessages, languages);
            if (entries == null) return res;
            foreach (BrdFileEntry entry in entries.Values) {
                DO item = DO.fromBrdFile(entry.key, brdFileManager, softwareFunctions, parameters, errorMessages, languages);
                if (item != null) {
                    res.Add(item);
                }
            }
            return res;
        }
        /// <summary>
        /// A ditelIndex of 0 or below selects "OnController". Otherwise the index is one-based, so
        /// ditelIndex 3 gives "Ditel02". Names are compared case-sensitively, and an index above 16
        /// names no menu that was built, so the call logs and returns null.
        /// </summary>
        public IO_ContainerMenu getSecondaryMenu(DO item) {
            string secondaryMenuName = "OnController";
            if (item.ditelIndex > 0) secondaryMenuName = "Ditel" + (item.ditelIndex - 1).ToString("00");
            foreach (IO_ContainerMenu scm in loc2ndMenus) {
                if (scm.codeName.Equals(secondaryMenuName)) return scm;
            }
            Logger.LogError("'" + secondaryMenuName + "' menu is null");
            return null;
        }
        /// <summary>
        /// Uses the same name rule as getSecondaryMenu, but searches the other set of menus.
        /// </summary>
        public IO_ContainerMenu getSecondaryResMenu(DO item) {
            string secondaryMenuName = "OnController";
            if (item.ditelIndex > 0) secondaryMenuName = "Ditel" + (item.ditelIndex - 1).ToString("00");
            foreach (IO_ContainerMenu scm in locRes2ndMenus) {
                if (scm.codeName.Equals(secondaryMenuName)) return scm;
            }
            Logger.LogError("'" + secondaryMenuName + "' menu is null");
            return null;
        }
        /// <summary>
        /// Passes the same manager, languages and error list to every item. A null manager or null
        /// languages stops the call before any item is touched.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, Utility.ErrorUtil errorMessages) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (brdFileManager == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null) {
                Logger.LogError("No languages");
                return;
            }
            foreach (DO x in this) {
                ((Ilocalized)x).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
        /// <summary>
        /// Each item resets itself against the same devConf. The minimum, maximum and random
        /// setters below follow the same forward-to-all pattern.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (DO x in this) {
                ((IValue)x).setToDefaultValue(devConf);
            }
        }
        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (DO x in this) {
                ((IValue)x).setToMinimunValue(devConf);
            }
        }
        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (DO x in this) {
                ((IValue)x).setToMaximumValue(devConf);
            }
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (DO x in this) {
                ((IValue)x).setToRandomValue(devConf);
            }
        }
        /// <summary>
        /// True only if every item is at its default; an empty list counts as default.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (DO x in this) {
                if (!((IValue)x).isDefault(devConf)) return false;
            }
            return true;
        }
        /// <summary>
        /// Both copy methods forward to every item in list order and keep no state of their own.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (DO x in this) {
                ((IEditableItem)x).copyEditToSaved(devConf);
            }
        }
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (DO x in this) {
                ((IEditableItem)x).copyDeviceToEdit(devConf);
            }
        }
        /// <summary>
        /// Uses the same all-items rule as isDefault: the first unsaved item makes the result
        /// false, and an empty list counts as saved.
        /// </summary>
        bool IEditableItem.isSaved() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (DO x in this) {
                if (((IEditableItem)x).isSaved() == false) return false;
            }
            return true;
        }
        /// <summary>
        /// A single differing item makes the whole list different; an empty list is not different.
        /// </summary>
        bool IEditableItem.isDifferent() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (DO x in this) {
                if (((IEditableItem)x).isDifferent()) return true;
            }
            return false;
        }
        /// <summary>
        /// Every item receives the same flag and setDefault choice; the list keeps no enabled state
        /// of its own.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (DO x in this) {
                ((IEditableItem)x).setEnabled(value, setDefault, devConf);
            }
        }
        /// <summary>
        /// Enabled if at least one item is, so an empty list reports false. isVisible below uses
        /// the same any-item rule and passes the connected flag through.
        /// </summary>
        bool IEditableItem.isEnabled() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (DO x in this) {
                if (((IEditableItem)x).isEnabled()) return true;
            }
            return false;
        }
        bool IEditableItem.isVisible(bool connected) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (DO x in this) {
                if (((IEditableItem)x).isVisible(connected)) return true;
            }
            return false;
        }

    }
}
