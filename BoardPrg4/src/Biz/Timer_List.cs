/*
 * Holds the timers of the TIMERS section of a BRD file and presents them as one localizable,
 * editable value by forwarding each interface call to every timer. fromBrdFile creates the
 * "Timers" container menu first, then builds each timer from its key and the given parameters,
 * skipping those that fail. The value and edit actions apply to all timers in list order. The
 * yes/no queries combine the per-timer answers: isDefault and isSaved need every timer, while
 * isDifferent, isEnabled and isVisible need just one. After close, every member logs an error and
 * returns a default.
 */
using System.Collections.Generic;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.Biz
{
    /// <summary>
    /// Contains all timers and manages localized descriptions.
    /// </summary>
    public class Timer_List : List<Timer>, Ilocalized, IValue, IEditableItem
    {
        /// <summary>
        /// Set once by close. Afterwards the indexers, menu and every interface member log
        /// ERR_OBJECT_CLOSED and return a default.
        /// </summary>
        private bool locClosing;
        /// <summary>
        /// Built in fromBrdFile before the section lookup, so it exists even without a TIMERS
        /// section. close closes it directly and relies on that.
        /// </summary>
        private IO_ContainerMenu locMenu;
        private const string ERR_OBJECT_CLOSED = "'Timer_List' object already closed";

        public Timer_List()
        {
            locClosing = false;
            locMenu = null;
        }

        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locMenu.close();
            locMenu = null;
            foreach (Timer i in this)
            {
                i.close();
            }
            Clear();
        }
        /// <summary>
        /// Hides the List indexer only through a Timer_List reference. An out-of-range index is
        /// logged and gives null instead of an exception.
        /// </summary>
        public new Timer this[int index]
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
        /// Case-insensitive linear search that returns the first timer whose code name matches, or
        /// null.
        /// </summary>
        public Timer this[string key]
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                foreach (Timer o in this)
                {
                    if (string.Compare(o.codeName, key, true) == 0)
                    {
                        return o;
                    }
                }
                return null;
            }
        }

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
        /// Creates the Timers object from the contents of a file (BRD file).
        /// </summary>
        /// <param name="brdFileManager">A BRD file.</param>
        /// <returns>The Timers object, or null if error.</returns>
        public static Timer_List fromBrdFile(BrdFileManager brdFileManager, Parameters parameters, ErrorUtil errorMessages, Languages languages)
        {
            // Only a null manager yields null. A missing section gives an empty list, and timers
            // that fail to parse are skipped, with their errors left in errorMessages.
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            Timer_List res = new Timer_List();
            res.locMenu = new IO_ContainerMenu("Timers", brdFileManager, errorMessages, languages);
            BrdFileSection section = brdFileManager.getSection("TIMERS", false, errorMessages, languages);
            if (section == null)
            {
                return res;
            }
            foreach (BrdFileEntry entry in section.Values)
            {
                Timer timer = Timer.fromBrdFile(entry.key, brdFileManager, parameters, errorMessages, languages);
                if (timer != null)
                {
                    res.Add(timer);
                }
            }
            return res;
        }

        #region Implemented interface Ilocalized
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
            foreach (Timer timer in this)
            {
                ((Ilocalized)timer).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
        #endregion




        #region Implemented interface IValue
        /// <summary>
        /// Each of the four value actions is passed to every timer with the same device
        /// configuration.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Timer timer in this)
            {
                ((IValue)timer).setToDefaultValue(devConf);
            }
        }

        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Timer timer in this)
            {
                ((IValue)timer).setToMinimunValue(devConf);
            }
        }

        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Timer timer in this)
            {
                ((IValue)timer).setToMaximumValue(devConf);
            }
        }

        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Timer timer in this)
            {
                ((IValue)timer).setToRandomValue(devConf);
            }
        }

        /// <summary>
        /// True only if every timer is at its default. An empty list counts as default.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (Timer timer in this)
            {
                if (!((IValue)timer).isDefault(devConf))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion




        #region Implemented interface IEditableItem
        /// <summary>
        /// Copies for every timer. isSaved is likewise true only when all timers report saved, and
        /// true for an empty list.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Timer timer in this)
            {
                ((IEditableItem)timer).copyEditToSaved(devConf);
            }
        }

        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Timer timer in this)
            {
                ((IEditableItem)timer).copyDeviceToEdit(devConf);
            }
        }

        bool IEditableItem.isSaved()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (Timer timer in this)
            {
                if (!((IEditableItem)timer).isSaved())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stops at the first changed timer. An empty list is never different.
        /// </summary>
        bool IEditableItem.isDifferent()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (Timer timer in this)
            {
                if (((IEditableItem)timer).isDifferent())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same flag, setDefault choice and configuration go to every timer, so they end up
        /// enabled or disabled together.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            foreach (Timer timer in this)
            {
                ((IEditableItem)timer).setEnabled(value, setDefault, devConf);
            }
        }

        /// <summary>
        /// True as soon as one timer is enabled. An empty list reports false.
        /// </summary>
        bool IEditableItem.isEnabled()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (Timer timer in this)
            {
                if (((IEditableItem)timer).isEnabled())
                {
                    return true; // At least one must be enabled.
                }
            }
            return false;
        }

        /// <summary>
        /// Visible when at least one timer is visible for the given connection state. An empty list
        /// is not visible.
        /// </summary>
        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (Timer timer in this)
            {
                if (((IEditableItem)timer).isVisible(connected))
                {
                    return true; // At least one must be visible.
                }
            }
            return false;
        }
        #endregion
    }
}
