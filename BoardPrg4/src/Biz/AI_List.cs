/*
 * Holds the AI entries loaded from the board file, plus two parallel sets of IO_ContainerMenu
 * objects: a main menu with secondary menus, and a matching "res" set. Callers can find an entry
 * by position or by name. fromBrdFile builds the menus first and then fills the list from the "AI"
 * section. getSecondaryMenu and getSecondaryResMenu route an AI to one secondary menu by its
 * virtual, divit or ditemp data. The Ilocalized, IValue and IEditableItem members forward each
 * call to every AI and fold boolean answers into one result, and close tears everything down once.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System.Collections.Generic;

namespace BoardPrg4.Biz
{
    public class AI_List : List<AI>, Ilocalized, IValue, IEditableItem
    {
        /// <summary>
        /// Set once by close and never reset. Every member checks it first, so a closed list logs
        /// and returns null, false or nothing instead of touching released menus.
        /// </summary>
        private bool locClosing;

        /// <summary>
        /// The "res" set mirrors locMenu and loc2ndMenus with the same code names but separate
        /// instances, so the two sets are closed and searched independently.
        /// </summary>
        private IO_ContainerMenu locResMenu;
        /// <summary>
        /// Filled only by fromBrdFile with 34 menus in this order: OnController, Virtual, Divit00
        /// to Divit15, then Ditemp00 to Ditemp15. getSecondaryResMenu searches it by code name.
        /// </summary>
        private List<IO_ContainerMenu> locRes2ndMenus;

        private IO_ContainerMenu locMenu;
        /// <summary>
        /// Holds the same 34 code names as locRes2ndMenus and is searched by getSecondaryMenu.
        /// </summary>
        private List<IO_ContainerMenu> loc2ndMenus;

        private const string ERR_OBJECT_CLOSED = "'AI_List' object already closed";



        /// <summary>
        /// Leaves both main menus null and both secondary lists empty; only fromBrdFile creates
        /// menus, so a list made with new AI_List() has none.
        /// </summary>
        public AI_List()
            : base()
        {
            this.locClosing = false;

            this.locResMenu = null;
            this.locRes2ndMenus = new List<IO_ContainerMenu>();
            this.locMenu = null;
            this.loc2ndMenus = new List<IO_ContainerMenu>();
        }
        /// <summary>
        /// A second call only logs and returns. Each res secondary menu is closed before the res
        /// main menu, then the plain set in the same order, then every AI; finally the list is
        /// emptied, so Count drops to 0.
        /// </summary>
        public void close()
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            this.locClosing = true;

            foreach (IO_ContainerMenu item in this.locRes2ndMenus)
            {
                item.close();
            }
            this.locRes2ndMenus = null;
            this.locResMenu.close();
            this.locResMenu = null;

            foreach (IO_ContainerMenu item in this.loc2ndMenus)
            {
                item.close();
            }
            this.loc2ndMenus = null;
            this.locMenu.close();
            this.locMenu = null;

            foreach (AI item in this)
            {
                item.close();
            }
            this.Clear();
        }



        /// <summary>
        /// Hides the List&lt;AI&gt; indexer with a read-only, range-checked one: with Count 3,
        /// index 3 logs "index bigger than size" and yields null instead of throwing. The check
        /// only applies through an AI_List reference; code holding the object as List&lt;AI&gt;
        /// reaches the base indexer.
        /// </summary>
        public new AI this[int index]
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                    return null;
                }
                if (index < 0)
                {
                    Logger.LogError("index less than zero");
                    return null;
                }
                if (index >= this.Count)
                {
                    Logger.LogError("index bigger than size");
                    return null;
                }
                return base[index];
            }
        }
        /// <summary>
        /// Compares the key, ignoring case, with either the codeName or the alias of each AI in
        /// list order and returns the first hit, so "ai1" finds an item whose codeName is "AI1".
        /// When nothing matches, the result is null and nothing is logged.
        /// </summary>
        public AI this[string key]
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                    return null;
                }

                foreach (AI item in this)
                {
                    if (string.Compare(item.codeName, key, true) == 0)
                        return item;

                    if (string.Compare(item.alias, key, true) == 0)
                        return item;
                }
                return null;
            }
        }



        public IO_ContainerMenu resMenu
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                    return null;
                }
                return this.locResMenu;
            }
        }
        /// <summary>
        /// Returns the live list, not a copy, so changes made by a caller affect later
        /// getSecondaryResMenu lookups.
        /// </summary>
        public List<IO_ContainerMenu> secondaryResMenus
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                    return null;
                }
                return this.locRes2ndMenus;
            }
        }
        public IO_ContainerMenu menu
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                    return null;
                }
                return this.locMenu;
            }
        }
        public List<IO_ContainerMenu> secondaryMenus
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                    return null;
                }
                return this.loc2ndMenus;
            }
        }



        /// <summary>
        /// Returns null only when brdFileManager is null. The menus are built before the section is
        /// read, so a board file without an "AI" section still yields a list with all menus and no
        /// items.
        /// </summary>
        public static AI_List fromBrdFile(
            BrdFileManager brdFileManager,
            AI_HardwareFunctions hardwareFunctions,
            AI_SoftwareFunctions softwareFunctions,
            Parameters parameters,
            ErrorUtil errorMessages,
            Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            AI_List ret = new AI_List();

            // menus
            ret.locMenu = new IO_ContainerMenu("AnaInp", brdFileManager, errorMessages, languages);
            ret.loc2ndMenus.Add(new IO_ContainerMenu("OnController", brdFileManager, errorMessages, languages));
            ret.loc2ndMenus.Add(new IO_ContainerMenu("Virtual", brdFileManager, errorMessages, languages));
            // Creates sixteen menus for i from 0 to 15. ToString("00") pads to two digits, so i =
            // 5 gives "Divit05"; getSecondaryMenu depends on these exact names.
            for (int i = 0; i < 16; i++)
            {
                ret.loc2ndMenus.Add(new IO_ContainerMenu("Divit" + i.ToString("00"), brdFileManager, errorMessages, languages));
            }
            // Creates Ditemp00 to Ditemp15 by the same two-digit padding.
            for (int i = 0; i < 16; i++)
            {
                ret.loc2ndMenus.Add(new IO_ContainerMenu("Ditemp" + i.ToString("00"), brdFileManager, errorMessages, languages));
            }

            // resMenus
            ret.locResMenu = new IO_ContainerMenu("AnaInp", brdFileManager, errorMessages, languages);
            // Uses the same 34 code names as the plain set, built as fresh instances.
            ret.locRes2ndMenus.Add(new IO_ContainerMenu("OnController", brdFileManager, errorMessages, languages));
            ret.locRes2ndMenus.Add(new IO_ContainerMenu("Virtual", brdFileManager, errorMessages, languages));
            for (int i = 0; i < 16; i++)
            {
                ret.locRes2ndMenus.Add(new IO_ContainerMenu("Divit" + i.ToString("00"), brdFileManager, errorMessages, languages));
            }
            for (int i = 0; i < 16; i++)
            {
                ret.locRes2ndMenus.Add(new IO_ContainerMenu("Ditemp" + i.ToString("00"), brdFileManager, errorMessages, languages));
            }

            // content
            BrdFileSection section = brdFileManager.getSection("AI", false, errorMessages, languages);
            // A missing section is not an error here; the list is returned with its menus and no
            // items.
            if (section == null)
            {
                return ret; // "ok"
            }
            // Items follow the order of section.Values. An entry for which AI.fromBrdFile returns
            // null is skipped, so the list can hold fewer items than the section has entries.
            foreach (BrdFileEntry entry in section.Values)
            {
                AI item = AI.fromBrdFile(entry.key, brdFileManager, hardwareFunctions, softwareFunctions, parameters, errorMessages, languages);
                if (item != null)
                {
                    ret.Add(item);
                }
            }
            return ret;
        }
        /// <summary>
        /// Chooses the code name by priority: virtual first, then a positive divitIndex, then a
        /// positive ditempIndex, otherwise "OnController". The indexes are treated as 1-based, so
        /// divitIndex 3 maps to "Divit02". A divitIndex of 17 would ask for "Divit16", which
        /// fromBrdFile never creates, so the method logs and returns null. Names are matched
        /// case-sensitively.
        /// </summary>
        public IO_ContainerMenu getSecondaryResMenu(AI item)
        {
            string menuCodeName = "OnController";
            if (item.isVirtual)
                menuCodeName = "Virtual";
            else if (item.divitIndex > 0)
                menuCodeName = "Divit" + (item.divitIndex - 1).ToString("00");
            else if (item.ditempIndex > 0)
                menuCodeName = "Ditemp" + (item.ditempIndex - 1).ToString("00");

            foreach (IO_ContainerMenu menu in this.locRes2ndMenus)
            {
                if (menu.codeName.Equals(menuCodeName))
                    return menu;
            }

            Logger.LogError("'" + menuCodeName + "' menu is null");
            return null;
        }
        /// <summary>
        /// Uses the same routing as getSecondaryResMenu but searches the plain secondary menus, so
        /// for one AI both return menus with the same code name.
        /// </summary>
        public IO_ContainerMenu getSecondaryMenu(AI item)
        {
            string menuCodeName = "OnController";
            if (item.isVirtual)
                menuCodeName = "Virtual";
            else if (item.divitIndex > 0)
                menuCodeName = "Divit" + (item.divitIndex - 1).ToString("00");
            else if (item.ditempIndex > 0)
                menuCodeName = "Ditemp" + (item.ditempIndex - 1).ToString("00");

            foreach (IO_ContainerMenu menu in this.loc2ndMenus)
            {
                if (menu.codeName.Equals(menuCodeName))
                    return menu;
            }

            Logger.LogError("'" + menuCodeName + "' menu is null");
            return null;
        }



        /// <summary>
        /// Only the AI items are notified, each refreshing its own texts; the menus are not passed
        /// the language change here.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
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

            foreach (AI item in this)
            {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
        /// <summary>
        /// Each IValue setter pushes the same devConf to every AI in list order; an empty list does
        /// nothing.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AI item in this)
            {
                ((IValue)item).setToDefaultValue(devConf);
            }
        }
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AI item in this)
            {
                ((IValue)item).setToMinimunValue(devConf);
            }
        }
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AI item in this)
            {
                ((IValue)item).setToMaximumValue(devConf);
            }
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AI item in this)
            {
                ((IValue)item).setToRandomValue(devConf);
            }
        }
        /// <summary>
        /// True only when every AI is default. The loop stops at the first non-default item, and an
        /// empty list counts as default.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AI item in this)
            {
                if (!((IValue)item).isDefault(devConf))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Forwards to every AI in list order with the same devConf.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AI item in this)
            {
                ((IEditableItem)item).copyEditToSaved(devConf);
            }
        }
        /// <summary>
        /// Forwards to every AI in list order with the same devConf.
        /// </summary>
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AI item in this)
            {
                ((IEditableItem)item).copyDeviceToEdit(devConf);
            }
        }
        /// <summary>
        /// Saved only when every AI reports saved; an empty list counts as saved.
        /// </summary>
        bool IEditableItem.isSaved()
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AI item in this)
            {
                if (!((IEditableItem)item).isSaved())
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Reports a difference as soon as any AI differs, stopping at the first one; an empty list
        /// is never different.
        /// </summary>
        bool IEditableItem.isDifferent()
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AI item in this)
            {
                if (((IEditableItem)item).isDifferent())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Applies the same enable flag and setDefault choice to every AI.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AI item in this)
            {
                ((IEditableItem)item).setEnabled(value, setDefault, devConf);
            }
        }
        /// <summary>
        /// Enabled when at least one AI is enabled, unlike isSaved, which needs all of them; an
        /// empty list reports false.
        /// </summary>
        bool IEditableItem.isEnabled()
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AI item in this)
            {
                if (((IEditableItem)item).isEnabled())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Visible when any AI is visible for the given connected state, so the group shows as long
        /// as one entry would.
        /// </summary>
        bool IEditableItem.isVisible(bool connected)
        {
            if (this.locClosing)
            {
                Logger.LogError(AI_List.ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AI item in this)
            {
                if (((IEditableItem)item).isVisible(connected))
                    return true;
            }
            return false;
        }
    }
}
