/*
 * Represents one calendar entry read from the CALENDARS section of a brd file. The entry is built
 * from six existing parameters: one bit of a shared bits parameter, a months parameter, a days
 * parameter, and begin-time and end-time parameters. fromBrdFile validates the key and the
 * comma-separated value, resolves each parameter code through Parameters, loads the localized
 * description and builds the menu, returning null on any failure. Every value, editing and
 * comparison operation changes only the calendar's own bit and then forwards to the four whole
 * parameters in a fixed order. After close() every member logs an error and returns a neutral
 * value.
 */
using System;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class Calendar : Ilocalized, IValue, IEditableItem, IIOItem, IResource {
        /// <summary>
        /// Text logged by every member that is called after close().
        /// </summary>
        private const string ERR_OBJECT_CLOSED = "'Calendar' object already closed";

        /// <summary>
        /// Set once by close() and never cleared; each member checks it first.
        /// </summary>
        private bool     locClosing;
        private string   locCodeName;
        private int      locInternalIndex;
        private string   locLocalizedDescription;

        /// <summary>
        /// Bits parameter that the calendar shares at bit position locWeeklyMontlyBitIndex; the
        /// calendar reads and writes only that bit, never the whole value.
        /// </summary>
        private BitsParameter   locWeeklyMontlyParameter;
        private int             locWeeklyMontlyBitIndex;
        private BitsParameter   locMonthsParameter;
        private BitsParameter   locDaysParameter;
        private TimeParameter   locBeginTimeParameter;
        private TimeParameter   locEndTimeParameter;

        /// <summary>
        /// Menu built at the end of fromBrdFile and handed out again by updateMenu.
        /// </summary>
        private IO_Menu   locMenu;
        /// <summary>
        /// Starts true and changes only through IEditableItem.setEnabled; isVisible,
        /// IEditableItem.isEnabled and IResource.isEnabled read it.
        /// </summary>
        private bool      locEnabled;

        //=============================================================
        public Calendar() {
            // The parameter references stay null here and are filled in only by fromBrdFile.
            locClosing = false;
            locCodeName = "";
            locInternalIndex = 0;
            locLocalizedDescription = "";

            locWeeklyMontlyParameter = null;
            locWeeklyMontlyBitIndex = 0;
            locMonthsParameter = null;
            locDaysParameter = null;
            locBeginTimeParameter = null;
            locEndTimeParameter = null;

            locMenu = null;
            locEnabled = true;
        }
        /// <summary>
        /// A second call only logs an error. The first call closes the owned menu but only drops
        /// the parameter references, without closing those parameters.
        /// </summary>
        public void close() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locCodeName = null;
            locLocalizedDescription = null;
            locMenu.close(); locMenu = null;
            locWeeklyMontlyParameter = null;
            locMonthsParameter = null;
            locDaysParameter = null;
            locBeginTimeParameter = null;
            locEndTimeParameter = null;
        }
        /// <summary>
        /// Like every getter below, this returns a neutral value ("", 0 or null) and logs an error
        /// once the object is closed.
        /// </summary>
        public string codeName {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCodeName;
            }
        }
        public int internalIndex {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locInternalIndex;
            }
        }
        public string localizedDescription {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locLocalizedDescription;
            }
        }
        public BitsParameter weeklyMontlyParameter {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locWeeklyMontlyParameter;
            }
        }
        public int weeklyMontlyBitIndex {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locWeeklyMontlyBitIndex;
            }
        }
        public BitsParameter monthsParameter {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locMonthsParameter;
            }
        }
        public BitsParameter daysParameter {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locDaysParameter;
            }
        }
        public TimeParameter beginTimeParameter {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locBeginTimeParameter;
            }
        }
        public TimeParameter endTimeParameter {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locEndTimeParameter;
            }
        }

        //=============================================================
        //calendars.brd parsing
        public static Calendar fromBrdFile(string key, BrdFileManager brdFileManager, Parameters parameters, ErrorUtil errorMessages, Languages languages) {
            // Null managers, parameters or keys are logged but never added to errorMessages.
            if(brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if(parameters == null) {
                Logger.LogError("parameters is null");
                return null;
            }
            if(key == null) {
                Logger.LogError("Key is null");
                return null;
            }
            // A null entry returns at once, with no message added here.
            BrdFileEntry entry = brdFileManager.getEntry("CALENDARS", key, true, errorMessages, languages);
            if(entry == null) {
                return null;
            }
            string value = entry.value;
            string errLocWhat = "";
            try {
                // Builds the shared "WrongKeyValue" text for the entry's row, replacing %1 with
                // the key, %2 with the section and %3 with the value. Any exception from this
                // formatting is swallowed, which leaves the message as "".
                errLocWhat = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "CALENDARS").Replace("%3", value.notNull());
            } catch(Exception) { }
            if(value == null) {
                if(errorMessages != null) {
                    errorMessages.Add(errLocWhat);
                }
                return null;
            }

            //FORMAT:  "Weekly/Montly Param Code","Weekly/Montly Param Bit Index", "Months Param Code", "Days Param Code", "BeginTime Param Code", "EndTime Param Code"

            string[] fields = value.Split(',');
            // At least six fields are needed because fields 0–5 are read by position below; any
            // extra fields are ignored.
            if(fields.Length < 6) {
                if(errorMessages != null) {
                    errorMessages.Add(errLocWhat);
                }
                return null;
            }
            // The key must start with "CAL_", and the text after the prefix must parse as a
            // number, which becomes the internal index. For example, the key "CAL_12" passes "12"
            // to NumberUtil.TryParse. If either check fails, errLocWhat is added and null is
            // returned.
            Calendar calendar = new Calendar();
            //Code Name
            calendar.locCodeName = key;
            //Internal Index
            if(!key.StartsWith("CAL_")) {
                if(errorMessages != null) {
                    errorMessages.Add(errLocWhat);
                }
                return null;
            }
            if(!NumberUtil.TryParse(key.Substring("CAL_".Length), out calendar.locInternalIndex)) {
                if(errorMessages != null) {
                    errorMessages.Add(errLocWhat);
                }
                return null;
            }

            // Fields are read in order: bits-parameter code, bit index, months code, days code,
            // begin-time code, end-time code. fieldIndex advances once per field.
            int fieldIndex = 0;
            //Parameter
            string code = fields[fieldIndex++].Trim();
            if(!code.Equals("")) {
                // The explicit cast throws an InvalidCastException if the code names a parameter
                // of another type. An empty code leaves the reference null.
                calendar.locWeeklyMontlyParameter = (BitsParameter)parameters[code];
            }
            // An unknown or empty code returns null without adding an error message. The same rule
            // applies to each of the four parameters below.
            if(calendar.locWeeklyMontlyParameter == null) {
                //Parameter not IO
                return null;
            }
            //Bit Index
            if(!NumberUtil.TryParse(fields[fieldIndex++], out calendar.locWeeklyMontlyBitIndex)) {
                if(errorMessages != null) {
                    errorMessages.Add(errLocWhat);
                }
                return null;
            }

            //Parameter
            code = fields[fieldIndex++].Trim();
            if(!code.Equals("")) {
                calendar.locMonthsParameter = (BitsParameter)parameters[code];
            }
            if(calendar.locMonthsParameter == null) {
                //Parameter not IO
                return null;
            }

            //Parameter
            code = fields[fieldIndex++].Trim();
            if(!code.Equals("")) {
                calendar.locDaysParameter = (BitsParameter)parameters[code];
            }
            if(calendar.locDaysParameter == null) {
                //Parameter not IO
                return null;
            }

            //Parameter
            code = fields[fieldIndex++].Trim();
            if(!code.Equals("")) {
                calendar.locBeginTimeParameter = (TimeParameter)parameters[code];
            }
            if(calendar.locBeginTimeParameter == null) {
                //Parameter not IO
                return null;
            }

            //Parameter
            code = fields[fieldIndex++].Trim();
            if(!code.Equals("")) {
                calendar.locEndTimeParameter = (TimeParameter)parameters[code];
            }
            if(calendar.locEndTimeParameter == null) {
                //Parameter not IO
                return null;
            }

            ((Ilocalized)calendar).onLanguageChange(brdFileManager, languages, errorMessages);

            // Built after the description is loaded. codeName succeeds here because the new object
            // is not closed.
            calendar.locMenu = new IO_Menu(calendar.codeName, brdFileManager, errorMessages, languages);

            return calendar;
        }

        /// <summary>
        /// Returns the same IO_Menu instance on every call after reinitializing it. It is
        /// re-pointed at this calendar and given the trimmed localized description.
        /// </summary>
        public IO_Menu updateMenu(CustomCharSets charSets, bool connected) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            locMenu.reinit();
            locMenu.underlyingItem = this;
            locMenu.calendar = this;
            locMenu.localizedDescription = locLocalizedDescription.Trim();
            return locMenu;
        }

        /// <summary>
        /// Compares toSearch case-insensitively with the codes of the begin-time, end-time, days,
        /// months and bits parameters, in that order. The first match is stored in parameter. If
        /// nothing matches, parameter keeps whatever the caller passed in.
        /// </summary>
        public void search(string toSearch, ref Parameter parameter) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(String.Compare(locBeginTimeParameter.codeName, toSearch, true)==0) {
                parameter = locBeginTimeParameter;
                return;
            }
            if(String.Compare(locEndTimeParameter.codeName, toSearch, true)==0) {
                parameter = locEndTimeParameter;
                return;
            }
            if(String.Compare(locDaysParameter.codeName, toSearch, true)==0) {
                parameter = locDaysParameter;
                return;
            }
            if(String.Compare(locMonthsParameter.codeName, toSearch, true)==0) {
                parameter = locMonthsParameter;
                return;
            }
            if(String.Compare(locWeeklyMontlyParameter.codeName, toSearch, true)==0) {
                parameter = locWeeklyMontlyParameter;
                return;
            }
        }
        /// <summary>
        /// Returns the key from the brd file, for example "CAL_12".
        /// </summary>
        public override string ToString() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName;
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
            // Reloads the description by the calendar's code name. fromBrdFile calls this once,
            // and later language changes call it again.
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);
        }

        //IValue
        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Default clears the calendar's bit. The parameter's current editValue is read and
            // modified through resBit at the calendar's index, then written back as the edit
            // value. The four whole parameters are then reset one by one.
            if(locWeeklyMontlyParameter != null) {
                string val = locWeeklyMontlyParameter.editValue;
                locWeeklyMontlyParameter.resBit(locWeeklyMontlyBitIndex, ref val);
                locWeeklyMontlyParameter.setEditValue(val, devConf.charSets);
            }
            if(locMonthsParameter != null) {
                ((IValue)locMonthsParameter).setToDefaultValue(devConf);
            }
            if(locDaysParameter != null) {
                ((IValue)locDaysParameter).setToDefaultValue(devConf);
            }
            if(locBeginTimeParameter != null) {
                ((IValue)locBeginTimeParameter).setToDefaultValue(devConf);
            }
            if(locEndTimeParameter != null) {
                ((IValue)locEndTimeParameter).setToDefaultValue(devConf);
            }
        }
        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Minimum also clears the bit, the same as the default.
            if(locWeeklyMontlyParameter != null) {
                string val = locWeeklyMontlyParameter.editValue;
                locWeeklyMontlyParameter.resBit(locWeeklyMontlyBitIndex, ref val);
                locWeeklyMontlyParameter.setEditValue(val, devConf.charSets);
            }
            if(locMonthsParameter != null) {
                ((IValue)locMonthsParameter).setToMinimunValue(devConf);
            }
            if(locDaysParameter != null) {
                ((IValue)locDaysParameter).setToMinimunValue(devConf);
            }
            if(locBeginTimeParameter != null) {
                ((IValue)locBeginTimeParameter).setToMinimunValue(devConf);
            }
            if(locEndTimeParameter != null) {
                ((IValue)locEndTimeParameter).setToMinimunValue(devConf);
            }
        }
        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Maximum sets the bit through setBit; the other four parameters move to their own
            // maximum.
            if(locWeeklyMontlyParameter != null) {
                string val = locWeeklyMontlyParameter.editValue;
                locWeeklyMontlyParameter.setBit(locWeeklyMontlyBitIndex, ref val);
                locWeeklyMontlyParameter.setEditValue(val, devConf.charSets);
            }
            if(locMonthsParameter != null) {
                ((IValue)locMonthsParameter).setToMaximumValue(devConf);
            }
            if(locDaysParameter != null) {
                ((IValue)locDaysParameter).setToMaximumValue(devConf);
            }
            if(locBeginTimeParameter != null) {
                ((IValue)locBeginTimeParameter).setToMaximumValue(devConf);
            }
            if(locEndTimeParameter != null) {
                ((IValue)locEndTimeParameter).setToMaximumValue(devConf);
            }
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(locWeeklyMontlyParameter != null) {
                string val = locWeeklyMontlyParameter.editValue;
                // The result of NumberUtil.random(0, 1), rounded to 0 decimals, picks the branch:
                // 0 clears the bit and any other value sets it.
                if(Math.Round(NumberUtil.random(0, 1), 0) == 0) {
                    locWeeklyMontlyParameter.resBit(locWeeklyMontlyBitIndex, ref val);
                } else {
                    locWeeklyMontlyParameter.setBit(locWeeklyMontlyBitIndex, ref val);
                }
                locWeeklyMontlyParameter.setEditValue(val, devConf.charSets);
            }
            if(locMonthsParameter != null) {
                ((IValue)locMonthsParameter).setToRandomValue(devConf);
            }
            if(locDaysParameter != null) {
                ((IValue)locDaysParameter).setToRandomValue(devConf);
            }
            if(locBeginTimeParameter != null) {
                ((IValue)locBeginTimeParameter).setToRandomValue(devConf);
            }
            if(locEndTimeParameter != null) {
                ((IValue)locEndTimeParameter).setToRandomValue(devConf);
            }
        }
        bool IValue.isDefault(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // Matches the default rule above: a set bit in editValue means the calendar is not at
            // its default. Each parameter is then checked in turn, and the first one not at its
            // default returns false.
            if(locWeeklyMontlyParameter != null) {
                if(locWeeklyMontlyParameter.getBit(locWeeklyMontlyBitIndex, locWeeklyMontlyParameter.editValue) == true) {
                    return false;
                }
            }
            if(locMonthsParameter != null) {
                if(((IValue)locMonthsParameter).isDefault(devConf) == false) {
                    return false;
                }
            }
            if(locDaysParameter != null) {
                if(((IValue)locDaysParameter).isDefault(devConf) == false) {
                    return false;
                }
            }
            if(locBeginTimeParameter != null) {
                if(((IValue)locBeginTimeParameter).isDefault(devConf) == false) {
                    return false;
                }
            }
            if(locEndTimeParameter != null) {
                if(((IValue)locEndTimeParameter).isDefault(devConf) == false) {
                    return false;
                }
            }
            return true;
        }

        //IIOItem
        bool IIOItem.isFunAtDisabledValue() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // The calendar returns false whether or not it is closed.
            return false;
        }
        /// <summary>
        /// Forwards to IEditableItem.isDifferent, so both interfaces give the same answer.
        /// </summary>
        bool IIOItem.isDifferent() {
            return ((IEditableItem)this).isDifferent();
        }
        ProtectionLevel IIOItem.getProtectionLevel() {
            // Protection is taken from the months parameter alone.
            return locMonthsParameter.protectionLevel;
        }
        /// <summary>
        /// Forwards to IValue.setToDefaultValue, so the bit is cleared and all four parameters are
        /// reset.
        /// </summary>
        void IIOItem.setToDefaultValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)this).setToDefaultValue(devConf);
        }
        /// <summary>
        /// Forwards to IEditableItem.copyDeviceToEdit.
        /// </summary>
        void IIOItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IEditableItem)this).copyDeviceToEdit(devConf);
        }

        //IEditableItem
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(locWeeklyMontlyParameter != null) {
                // Starts from the saved value and copies only the calendar's bit from editValue
                // into it. Other bits of the saved value stay as they were.
                string val = locWeeklyMontlyParameter.savedValue;
                if(locWeeklyMontlyParameter.getBit(locWeeklyMontlyBitIndex, locWeeklyMontlyParameter.editValue) == false) {
                    locWeeklyMontlyParameter.resBit(locWeeklyMontlyBitIndex, ref val);
                } else {
                    locWeeklyMontlyParameter.setBit(locWeeklyMontlyBitIndex, ref val);
                }
                locWeeklyMontlyParameter.setSavedValue(val, devConf.charSets);
            }
            if(locMonthsParameter != null) {
                ((IEditableItem)locMonthsParameter).copyEditToSaved(devConf);
            }
            if(locDaysParameter != null) {
                ((IEditableItem)locDaysParameter).copyEditToSaved(devConf);
            }
            if(locBeginTimeParameter != null) {
                ((IEditableItem)locBeginTimeParameter).copyEditToSaved(devConf);
            }
            if(locEndTimeParameter != null) {
                ((IEditableItem)locEndTimeParameter).copyEditToSaved(devConf);
            }
        }
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(locWeeklyMontlyParameter != null) {
                // Starts from editValue and copies only the calendar's bit from deviceValue. For
                // example, if the bit is set on the device and clear in the edit value, it becomes
                // set in editValue and the rest of editValue is unchanged.
                string val = locWeeklyMontlyParameter.editValue;
                if(locWeeklyMontlyParameter.getBit(locWeeklyMontlyBitIndex, locWeeklyMontlyParameter.deviceValue) == false) {
                    locWeeklyMontlyParameter.resBit(locWeeklyMontlyBitIndex, ref val);
                } else {
                    locWeeklyMontlyParameter.setBit(locWeeklyMontlyBitIndex, ref val);
                }
                locWeeklyMontlyParameter.setEditValue(val, devConf.charSets);
            }
            if(locMonthsParameter != null) {
                ((IEditableItem)locMonthsParameter).copyDeviceToEdit(devConf);
            }
            if(locDaysParameter != null) {
                ((IEditableItem)locDaysParameter).copyDeviceToEdit(devConf);
            }
            if(locBeginTimeParameter != null) {
                ((IEditableItem)locBeginTimeParameter).copyDeviceToEdit(devConf);
            }
            if(locEndTimeParameter != null) {
                ((IEditableItem)locEndTimeParameter).copyDeviceToEdit(devConf);
            }
        }
        /// <summary>
        /// Returns true when closed, while most other checks here return false.
        /// </summary>
        bool IEditableItem.isSaved() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }
            // Only the calendar's bit is compared between edit and saved values, so changes to
            // other bits of the shared parameter do not count here.
            if(locWeeklyMontlyParameter != null) {
                bool val = locWeeklyMontlyParameter.getBit(locWeeklyMontlyBitIndex, locWeeklyMontlyParameter.editValue);
                bool savedVal = locWeeklyMontlyParameter.getBit(locWeeklyMontlyBitIndex, locWeeklyMontlyParameter.savedValue);
                if(val != savedVal) {
                    return false;
                }
            }
            if(locMonthsParameter != null) {
                if(((IEditableItem)locMonthsParameter).isSaved() == false) {
                    return false;
                }
            }
            if(locDaysParameter != null) {
                if(((IEditableItem)locDaysParameter).isSaved() == false) {
                    return false;
                }
            }
            if(locBeginTimeParameter != null) {
                if(((IEditableItem)locBeginTimeParameter).isSaved() == false) {
                    return false;
                }
            }
            if(locEndTimeParameter != null) {
                if(((IEditableItem)locEndTimeParameter).isSaved() == false) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true on the first difference found: the calendar's bit between edit and device
        /// values, then each parameter in turn.
        /// </summary>
        bool IEditableItem.isDifferent() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            if(locWeeklyMontlyParameter != null) {
                bool val = locWeeklyMontlyParameter.getBit(locWeeklyMontlyBitIndex, locWeeklyMontlyParameter.editValue);
                bool deviceVal = locWeeklyMontlyParameter.getBit(locWeeklyMontlyBitIndex, locWeeklyMontlyParameter.deviceValue);
                if(val != deviceVal) {
                    return true;
                }
            }
            if(locMonthsParameter != null) {
                if(((IEditableItem)locMonthsParameter).isDifferent() == true) {
                    return true;
                }
            }
            if(locDaysParameter != null) {
                if(((IEditableItem)locDaysParameter).isDifferent() == true) {
                    return true;
                }
            }
            if(locBeginTimeParameter != null) {
                if(((IEditableItem)locBeginTimeParameter).isDifferent() == true) {
                    return true;
                }
            }
            if(locEndTimeParameter != null) {
                if(((IEditableItem)locEndTimeParameter).isDifferent() == true) {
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
            // Only the flag is stored; the parameters themselves are not enabled or disabled here.
            locEnabled = value;
        }
        bool IEditableItem.isEnabled() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }
        bool IEditableItem.isVisible(bool connected) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // Visible when enabled. A disabled calendar is hidden when not connected. When
            // connected, it is shown only while its edit values differ from the device values.
            if(locEnabled) {
                return true;
            }
            if(!connected) {
                return false;
            }
            return ((IEditableItem)this).isDifferent();
        }

        //IResource
        string IResource.codeName() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            // Same value as the codeName property.
            return locCodeName;
        }
        string IResource.description() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            // Both description and shortDescription return the same localized text, read through
            // the property.
            return localizedDescription;
        }
        string IResource.shortDescription() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return localizedDescription;
        }
        bool IResource.isEnabled() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }
        int IResource.numericCode() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }
            // The calendar has no numeric code, so this returns 0 whether or not the object is
            // closed.
            return 0;
        }
    }
}
