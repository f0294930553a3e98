/*
 * Keeps three copies of one AndOrLogic: the one being edited, the device copy and the saved copy,
 * and moves values between them through the IValue and IEditableItem interfaces. IValue changes
 * act only on the edit copy. copyDeviceToEdit and copyEditToSaved replace a whole copy, from
 * device to edit and from edit to saved. isDifferent and isSaved compare the edit copy with the
 * device and saved copies, and isVisible builds on isDifferent. After close every member logs an
 * error and returns a fallback value instead of touching the copies.
 */
namespace BoardPrg4.Biz
{
    /// <summary>
    /// There are "maps" for the keys.
    /// This here are "logics" for the notes.
    /// They show which function to apply to the shift and layer keys
    /// in order to decide if a note is played and which type it has.
    /// </summary>

    public class AndOrLogics : IValue, IEditableItem
    {
        /// <summary>
        /// Set by close and checked first by every member, so a closed object only logs and returns
        /// a fallback value.
        /// </summary>
        private bool locClosing;
        private string locMessageKey;

        /// <summary>
        /// The three copies are assigned only in the constructor and are filled later through
        /// copyTo, so callers holding the objects returned by onEdit, onDevice and saved keep
        /// seeing later changes.
        /// </summary>
        private AndOrLogic locOnEdit;
        private AndOrLogic locOnDevice;
        private AndOrLogic locSaved;
        /// <summary>
        /// Starts true, is changed only by setEnabled and is read by isEnabled and isVisible.
        /// </summary>
        private bool locEnabled;

        private const string ERR_OBJECT_CLOSED = "'" + nameof(AndOrLogics) + "' object already closed";

        public AndOrLogics()
        {
            locClosing = false;
            locMessageKey = "";

            locOnEdit = new AndOrLogic();
            locOnDevice = new AndOrLogic();
            locSaved = new AndOrLogic();
            locEnabled = true;
        }

        /// <summary>
        /// A second call only logs an error and returns. The first call also closes all three
        /// copies, so they must not be used afterwards.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locMessageKey = null;

            locOnEdit.close();
            locOnDevice.close();
            locSaved.close();
        }


        public string messageKey
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locMessageKey;
            }
            set
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locMessageKey = value;

                // The key is passed to all three copies so they stay in step with this object,
                // while the getter reads only the local field.
                locOnEdit.messageKey = value;
                locOnDevice.messageKey = value;
                locSaved.messageKey = value;
            }
        }

        public AndOrLogic onEdit
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnEdit;
            }
        }

        public AndOrLogic onDevice
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnDevice;
            }
        }

        public AndOrLogic saved
        {
            get
            {
                if (locClosing)
                {
                    GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locSaved;
            }
        }

        /// <summary>
        /// Like the other IValue members, this changes only the edit copy. The device and saved
        /// copies change only through the copy methods.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToDefaultValue(devConf);
        }

        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToMinimunValue(devConf);
        }

        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToMaximumValue(devConf);
        }

        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)locOnEdit).setToRandomValue(devConf);
        }

        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IValue)locOnEdit).isDefault(devConf);
        }

        /// <summary>
        /// Drops any edits by overwriting the edit copy with the device copy.
        /// </summary>
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<AndOrLogic>)locOnDevice).copyTo(locOnEdit);
        }

        /// <summary>
        /// Records the edit copy as saved, which is what isSaved later compares against.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<AndOrLogic>)locOnEdit).copyTo(locSaved);
        }

        /// <summary>
        /// Compares the edit copy with the device copy, not with the saved one. A closed object
        /// reports true here, while isSaved reports false.
        /// </summary>
        bool IEditableItem.isDifferent()
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }
            return !((IManage<AndOrLogic>)locOnEdit).isEqualTo(locOnDevice);
        }

        bool IEditableItem.isSaved()
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IManage<AndOrLogic>)locOnEdit).isEqualTo(locSaved);
        }

        /// <summary>
        /// Disabling with setDefault resets the edit copy to its default through the IValue path.
        /// Enabling, or disabling without setDefault, leaves every copy as it is.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locEnabled = value;
            if (!value)
            {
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
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }

        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // An enabled item is always visible. A disabled item shows only when connected and its
            // edit copy differs from the device copy. For example, enabled=false, connected=true
            // and edit unequal to device gives true, while connected=false gives false whatever
            // the copies hold.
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


    } // class
} // namespace
