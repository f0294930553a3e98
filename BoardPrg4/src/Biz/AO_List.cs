using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Details of each analog-output.
    /// </summary>
    public partial class AO_List : List<AO>, Ilocalized, IValue, IEditableItem
    {
        private bool locClosing;

        private IO_ContainerMenu locResMenu;             //!< Resources menu (normal)
        private List<IO_ContainerMenu> locRes2ndMenus;   //!< Resources menu at level2 (normal)

        private IO_ContainerMenu locMenu;                //!< Menu entry (normal)
        private List<IO_ContainerMenu> loc2ndMenus;      //!< Configuration menu at level2 (normal)

        #region Private Constants
        private const string ERR_OBJECT_CLOSED = "'AO_List' object already closed";
        #endregion // Private Constants

        #region Constructor
        /// <summary>
        /// Constructor that creates an empty list
        /// </summary>
        public AO_List() : base()
        {
            locClosing = false;

            locResMenu = null;
            locRes2ndMenus = new List<IO_ContainerMenu>();

            locMenu = null;
            loc2ndMenus = new List<IO_ContainerMenu>();
        }
        #endregion // Constructor

        #region Public methods
        /// <summary>
        /// Close the object.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            foreach (var menu in locRes2ndMenus)
            {
                menu.close();
            }
            locRes2ndMenus = null;
            locResMenu?.close();
            locResMenu = null;

            foreach (var menu in loc2ndMenus)
            {
                menu.close();
            }
            loc2ndMenus = null;
            locMenu?.close();
            locMenu = null;

            foreach (var item in this)
            {
                item.close();
            }
            base.Clear();
        }

        /// <summary>
        /// Gets the element in an index position
        /// </summary>
        /// <param name="index">An index value</param>
        /// <returns>The element</returns>
        public new AO this[int index]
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
        /// Gets the element with a code name or alias
        /// </summary>
        /// <param name="key">A code name or alias</param>
        /// <returns>The element</returns>
        public AO this[String key]
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                foreach (var item in this)
                {
                    if (String.Compare(item.codeName, key, true) == 0)
                    {
                        return item;
                    }

                    if (String.Compare(item.alias, key, true) == 0)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
        #endregion // Public methods

        #region Public Properties
        /// <summary>
        /// Menu for access the programming the analog-output resources
        /// </summary>
        public IO_ContainerMenu resMenu
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locResMenu;
            }
        }

        /// <summary>
        /// Menus for access the programming the analog-outputs resources at second level
        /// Each one corresponds with a board.
        /// </summary>
        public List<IO_ContainerMenu> secondaryResMenus
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locRes2ndMenus;
            }
        }

        /// <summary>
        /// Menu for access the programming the analog-output resources
        /// </summary>
        public IO_ContainerMenu menu
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locMenu;
            }
        }

        /// <summary>
        /// Menus for access the programming the analog-outputs at second level
        /// Each one corresponds with a board.
        /// </summary>
        public List<IO_ContainerMenu> secondaryMenus
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return loc2ndMenus;
            }
        }
        #endregion // Public Properties

        #region Public Static Methods
        /// <summary>
        /// Reads from a BRD file
        /// </summary>
        /// <param name="brdFileManager">BRD file manager</param>
        /// <param name="hardwareFunctions">Hardware functions</param>
        /// <param name="softwareFunctions">Software functions</param>
        /// <param name="parameters">Configuration parameters</param>
        /// <param name="errorMessages">Error messages</param>
        /// <param name="languages">Available languages</param>
        /// <returns></returns>
        public static AO_List fromBrdFile(BrdFileManager brdFileManager, AO_HardwareFunctions hardwareFunctions, AO_SoftwareFunctions softwareFunctions,
                                          Parameters parameters, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            AO_List list = new AO_List();

            list.locMenu = new IO_ContainerMenu("AnaOut", brdFileManager, errorMessages, languages);
            list.loc2ndMenus.Add(new IO_ContainerMenu("OnController", brdFileManager, errorMessages, languages));
            for (int i = 0; i < 16; ++i)
            {
                list.loc2ndMenus.Add(new IO_ContainerMenu($"Danout{i.ToString("00")}", brdFileManager, errorMessages, languages));
            }

            list.locResMenu = new IO_ContainerMenu("AnaOut", brdFileManager, errorMessages, languages);
            list.locRes2ndMenus.Add(new IO_ContainerMenu("OnController", brdFileManager, errorMessages, languages));
            for (int i = 0; i < 16; ++i)
            {
                list.locRes2ndMenus.Add(new IO_ContainerMenu($"Danout{i.ToString("00")}", brdFileManager, errorMessages, languages));
            }

            BrdFileSection section = brdFileManager.getSection("AO", false, errorMessages, languages);
            if (section == null)
            {
                return list;
            }

            foreach (BrdFileEntry entry in section.Values)
            {
                AO item = AO.fromBrdFile(entry.key, brdFileManager, hardwareFunctions, softwareFunctions,
                                         parameters, errorMessages, languages);
                if (item != null)
                {
                    list.Add(item);
                }
            }

            return list;
        }
        #endregion // Public Static Methods

        #region Public Methods
        /// <summary>
        /// Gets the secondary.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public IO_ContainerMenu getSecondaryMenu(AO item)
        {
            string key = "OnController";
            if (item.danoutIndex > 0)
            {
                key = $"Danout{(item.danoutIndex - 1).ToString("00")}";
            }

            foreach (IO_ContainerMenu menu in loc2ndMenus)
            {
                if (menu.codeName.Equals(key))
                {
                    return menu;
                }
            }

            Logger.LogError($"'{key}' menu is null");

            return null;
        }

        /// <summary>
        /// Gets the secondary resource menu for an Analog-outputs.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public IO_ContainerMenu getSecondaryResMenu(AO item)
        {
            string key = "OnController";
            if (item.danoutIndex > 0)
            {
                key = $"Danout{(item.danoutIndex - 1).ToString("00")}";
            }

            foreach (IO_ContainerMenu menu in locRes2ndMenus)
            {
                if (menu.codeName.Equals(key))
                {
                    return menu;
                }
            }

            Logger.LogError($"'{key}' menu is null");

            return null;
        }
        #endregion // Public Methods

        #region Ilocalized methods
        /// <summary>
        /// Process the language change
        /// </summary>
        /// <param name="brdFileManager">BRD file manager</param>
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

            foreach (AO item in this)
            {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
        #endregion // Ilocalized methods

        #region IValue methods
        /// <summary>
        /// Sets the value to default one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AO item in this)
            {
                ((IValue)item).setToDefaultValue(devConf);
            }
        }

        /// <summary>
        /// Sets the value to minimum one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AO item in this)
            {
                ((IValue)item).setToMinimunValue(devConf);
            }
        }

        /// <summary>
        /// Sets the value to maximum one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AO item in this)
            {
                ((IValue)item).setToMaximumValue(devConf);
            }
        }

        /// <summary>
        /// Sets the value to a random one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AO item in this)
            {
                ((IValue)item).setToRandomValue(devConf);
            }
        }

        /// <summary>
        /// Sees if the value is the default one.
        /// </summary>
        /// <param name="devConf">Device to configure</param>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AO item in this)
            {
                if (!((IValue)item).isDefault(devConf))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion // IValue methods

        #region IEditableItem methods
        /// <summary>
        /// Copies the editable value to saved one.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AO item in this)
            {
                ((IEditableItem)item).copyEditToSaved(devConf);
            }
        }

        /// <summary>
        /// Copies the device value to editable one.
        /// </summary>
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AO item in this)
            {
                ((IEditableItem)item).copyDeviceToEdit(devConf);
            }
        }

        /// <summary>
        /// Indicates if the edit value is saved.
        /// </summary>
        /// <returns>true if it's saved an false otherwise</returns>
        bool IEditableItem.isSaved()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AO item in this)
            {
                if (!((IEditableItem)item).isSaved())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Indicates if the edit value is different from device one.
        /// </summary>
        /// <returns>true if it's different an false otherwise</returns>
        bool IEditableItem.isDifferent()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AO item in this)
            {
                if (((IEditableItem)item).isDifferent())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets item's enable status.
        /// </summary>
        /// <param name="value">The new value</param>
        /// <param name="setDefault">If value is disable select set de default one.</param>
        /// <param name="devConf">Device to configure.</param>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (AO item in this)
            {
                ((IEditableItem)item).setEnabled(value, setDefault, devConf);
            }
        }

        /// <summary>
        /// Gets item's enable status.
        /// </summary>
        /// <returns>The enable value</returns>
        bool IEditableItem.isEnabled()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AO item in this)
            {
                if (((IEditableItem)item).isEnabled())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets item's visible status.
        /// </summary>
        /// <returns>The visible value</returns>
        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (AO item in this)
            {
                if (((IEditableItem)item).isVisible(connected))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion // IEditableItem methods
    }
}
