/*
 * Holds a list of external-file parameters and forwards localization, edit-copy, enable,
 * visibility and value-setting calls to each element, combining the boolean answers. The list owns
 * its elements: Clear and close close each element before removing it. After close, each member
 * logs an error and returns a neutral result instead of acting.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.UI.UserControls;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Clear and the int indexer are hidden with new rather than overridden. Calls through a
    /// List&lt;ExtFileParameter&gt; reference therefore reach the List versions, which neither
    /// close elements nor return null on a bad index.
    /// </summary>
    public class ExtFileParameters : List<ExtFileParameter>, Ilocalized, IEditableItem, IValue
    {
        // flag that signals we are cleaning the object
        private bool locClosing;

        /// <summary>
        /// The message logged by every member once the list is closed.
        /// </summary>
        private const string ERR_OBJECT_CLOSED = "'ExtFileParameters' object already closed";

        public ExtFileParameters()
            : base()
        {
            locClosing = false;
        } // public ExtFileParameters() : base()

        /// <summary>
        /// The flag is set before Clear, so later calls are refused. Clear itself does not check
        /// the flag.
        /// </summary>
        public void close()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locClosing = true;
            Clear();
        } // public void close()

        /// <summary>
        /// A closed list or an out-of-range index logs an error and returns null instead of
        /// throwing.
        /// </summary>
        public new ExtFileParameter this[int index]
        {
            get
            {
                // already closing?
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
        } // public new ExtFileParameter this[int index]

        /// <summary>
        /// Returns the first element whose codeName equals paramID, ignoring case. No match returns
        /// null.
        /// </summary>
        public ExtFileParameter this[string paramID]
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                foreach (ExtFileParameter item in this)
                {
                    int result = string.Compare(item.codeName, paramID, true);
                    if (result == 0)
                    {
                        return item;
                    }
                } // foreach

                return null;
            }
        } // public ExtFileParameter this[string paramID]

        /// <summary>
        /// Closes each element before dropping it, so removed parameters are already shut down.
        /// </summary>
        public new void Clear()
        {
            foreach (ExtFileParameter item in this)
            {
                item.close();
            } // foreach

            base.Clear();
        } // public new void Clear()

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((Ilocalized)parameter).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        } // void Ilocalized.onLanguageChange

        /// <summary>
        /// Each element commits in list order, and each one also commits its own related parameters
        /// and setpoints.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((IEditableItem)parameter).copyEditToSaved(devConf);
            }
        } // void IEditableItem.copyEditToSaved

        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((IEditableItem)parameter).copyDeviceToEdit(devConf);
            }
        } // void IEditableItem.copyDeviceToEdit

        /// <summary>
        /// True only when every element is saved. An empty list counts as saved, and a closed list
        /// answers true.
        /// </summary>
        bool IEditableItem.isSaved()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }

            foreach (ExtFileParameter parameter in this)
            {
                if (!((IEditableItem)parameter).isSaved())
                {
                    return false;
                }
            }
            return true;
        } // bool IEditableItem.isSaved

        /// <summary>
        /// True as soon as any element differs. A closed list answers true and an empty list false.
        /// </summary>
        bool IEditableItem.isDifferent()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }

            foreach (ExtFileParameter parameter in this)
            {
                if (((IEditableItem)parameter).isDifferent())
                {
                    return true;
                }
            }
            return false;
        } // bool IEditableItem.isDifferent

        /// <summary>
        /// Every element gets the same enabled flag and default option.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((IEditableItem)parameter).setEnabled(value, setDefault, devConf);
            }
        } // void IEditableItem.setEnabled

        /// <summary>
        /// True when at least one element is enabled; an empty or closed list gives false.
        /// </summary>
        bool IEditableItem.isEnabled()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (ExtFileParameter parameter in this)
            {
                if (((IEditableItem)parameter).isEnabled())
                {
                    return true;
                }
            }
            return false;
        } // bool IEditableItem.isEnabled

        /// <summary>
        /// True when at least one element is visible for the given connection state.
        /// </summary>
        bool IEditableItem.isVisible(bool connected)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            foreach (ExtFileParameter parameter in this)
            {
                if (((IEditableItem)parameter).isVisible(connected))
                {
                    return true;
                }
            }
            return false;
        } // bool IEditableItem.isVisible

        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((IValue)parameter).setToDefaultValue(devConf);
            }
        } // void IValue.setToDefaultValue

        /// <summary>
        /// Each element picks its own first allowed file.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((IValue)parameter).setToMinimunValue(devConf);
            }
        } // void IValue.setToMinimunValue

        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((IValue)parameter).setToMaximumValue(devConf);
            }
        } // void IValue.setToMaximumValue

        /// <summary>
        /// Each element draws its own random index, so elements are chosen independently.
        /// </summary>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (ExtFileParameter parameter in this)
            {
                ((IValue)parameter).setToRandomValue(devConf);
            }
        } // void IValue.setToRandomValue

        /// <summary>
        /// True only when all elements are at their default. Once one is not, &amp;&amp; stops
        /// calling isDefault on the rest. An empty list gives true.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }

            bool result = true;
            foreach (ExtFileParameter parameter in this)
            {
                result = result && ((IValue)parameter).isDefault(devConf);
            }
            return result;
        } // bool IValue.isDefault
    } // public class ExtFileParameters
} // namespace BoardPrg4.Biz
