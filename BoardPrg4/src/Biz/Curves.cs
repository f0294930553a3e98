/*
 * Holds three curves of one resource type: the working copy being edited, a copy mirroring the
 * device, and the last saved snapshot. The editing interface moves data from device to edit and
 * from edit to saved. It also compares edit against the other two to report pending or unsaved
 * changes. Value resets such as default, minimum, maximum and random act only on the edit copy.
 * Once close() has run, every member logs an error and returns a fallback instead of touching the
 * curves.
 */
namespace BoardPrg4.Biz
{
    public class Curves : IValue, IEditableItem
    {

        /****************************************************************************
         * Fields
         ****************************************************************************/

        private bool locClosing;
        /// <summary>
        /// Working copy; every IValue reset and the enable-with-default path change only this
        /// curve.
        /// </summary>
        private Curve locOnEdit;
        /// <summary>
        /// Mirror of the device values; source for copyDeviceToEdit and the reference isDifferent
        /// compares against.
        /// </summary>
        private Curve locOnDevice;
        /// <summary>
        /// Snapshot written by copyEditToSaved and compared by isSaved.
        /// </summary>
        private Curve locSaved;
        /// <summary>
        /// Starts true, so a new item counts as visible until setEnabled(false, ...) is called.
        /// </summary>
        private bool locEnabled;

        private const string ERR_OBJECT_CLOSED = "'Curves' object already closed";

        /****************************************************************************
         * Public methods
         ****************************************************************************/

        public Curves(CurveResourceType resType)
        {
            locClosing = false;
            // Each role gets its own Curve instance, so the copyTo calls below move data between
            // separate objects.
            locOnEdit = new Curve(resType);
            locOnDevice = new Curve(resType);
            locSaved = new Curve(resType);
            locEnabled = true;
        }

        /// <summary>
        /// Closes all three curves once; a second call only logs the error and returns, so the
        /// curves are never closed twice.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Setting the flag first makes every member below short-circuit from here on.
            locClosing = true;
            locOnEdit.close();
            locOnDevice.close();
            locSaved.close();
        }

        /****************************************************************************
         * Public properties
         ****************************************************************************/

        public Curve onEdit
        {
            // Returns null after close, so callers must check before using the curve.
            get
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnEdit;
            }
        }

        public Curve onDevice
        {
            get
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnDevice;
            }
        }

        public Curve saved
        {
            get
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locSaved;
            }
        }

        /****************************************************************************
         * Private methods to support interfaces - IValue
         ****************************************************************************/

        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToDefaultValue(devConf);
        }

        /// <summary>
        /// Forwards to the edit copy only; device and saved copies are left untouched.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToMinimunValue(devConf);
        }

        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToMaximumValue(devConf);
        }

        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToRandomValue(devConf);
        }

        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IValue)locOnEdit).isDefault(devConf);
        }

        /****************************************************************************
         * Private methods to support interfaces - IEditableItem
         ****************************************************************************/

        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            // Overwrites any pending edits with the device values; devConf is not used on this
            // path.
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<Curve>)locOnDevice).copyTo(locOnEdit);
        }

        /// <summary>
        /// Takes the current edit values as the new saved snapshot, after which isSaved reports
        /// true until the edit copy changes.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<Curve>)locOnEdit).copyTo(locSaved);
        }

        bool IEditableItem.isDifferent()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                // A closed object answers true here, so it is reported as changed, while the other
                // closed checks return false.
                return true;
            }
            // Pending changes exist whenever the edit copy no longer equals the device copy.
            return !((IManage<Curve>)locOnEdit).isEqualTo(locOnDevice);
        }

        bool IEditableItem.isSaved()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // Compares against the saved snapshot, not the device; an item can be saved yet still
            // differ from the device.
            return ((IManage<Curve>)locOnEdit).isEqualTo(locSaved);
        }

        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // The flag is stored first; enabling never changes the value, and disabling changes it
            // only when setDefault is true.
            locEnabled = value;
            if (!value)
            {
                // Goes through the IValue path, so the reset lands on the edit copy only and
                // repeats the closed check.
                if (setDefault)
                {
                    ((IValue)this).setToDefaultValue(devConf);
                }
            }
        }

        bool IEditableItem.isEnabled()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }

        /// <summary>
        /// Decides visibility from the enabled flag, the connection state and pending changes.
        /// </summary>
        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // Enabled items are always shown. Disabled items are hidden while disconnected, and
            // while connected they are shown only if edit differs from device, so a pending value
            // stays visible.
            if (locEnabled)
            {
                return true;
            }
            if (!connected)
            {
                return false;
            }
            return ((IEditableItem)this).isDifferent();
        }
    } /* class Curves */
} /* namespace BoardPrg4.Biz */
