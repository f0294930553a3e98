/*
 * Models a device parameter whose value is the name of an external file, chosen from the files in
 * a folder that match a file type and a driver-level range. fromBrdFile parses one board-file
 * entry into an instance: it resolves related enable and index parameters and a run of numeric
 * setpoint parameters from the device configuration, then loads the allowed files into locLimits.
 * During editing, startEdit shows those names in a drop-down and Validating checks and commits the
 * choice. Each time the value moves between device, edit and saved states, adjustSetpoints
 * reconfigures the setpoint parameters from the chosen file's own setpoint definitions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.UI.UserControls;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Code name, protection level, menu ID, the edit, saved and device values, and the closing
    /// flag are inherited from Parameter. When the object is closed, the getters log an error and
    /// return a neutral value instead of throwing.
    /// </summary>
    public class ExtFileParameter : Parameter
    {
        /// <summary>
        /// Folder that ExtFiles.fromFolder rescans every time the limits or the setpoints are
        /// refreshed.
        /// </summary>
        private string locFileFolderName;
        private ExtFileType locFileType;
        /// <summary>
        /// Together with locMaxDriverLevel this is the driver-level range passed to
        /// ExtFiles.fromDeviceInfo. fromBrdFile rejects a range whose minimum is above its maximum.
        /// </summary>
        private int locMinDriverLevel;
        private int locMaxDriverLevel;
        /// <summary>
        /// Set only in the 101 format, and only when that field is non-empty. It is copied before
        /// this parameter's own value in copyEditToSaved and copyDeviceToEdit.
        /// </summary>
        private GenericNumericParameter locRelatedIndexParameter;
        /// <summary>
        /// The enable parameter and its value list are read together from one block of the entry.
        /// </summary>
        private GenericNumericParameter locRelatedEnableParameter;
        private List<int> locRelatedEnableParameterValues;
        /// <summary>
        /// Numeric parameters with consecutive P.nnnn codes. adjustSetpoints enables the first n of
        /// them for the chosen file and resets the rest.
        /// </summary>
        private List<NumericParameter> locSetpoints;

        /// <summary>
        /// Files allowed for this parameter. Their ToString text is the value the parameter holds
        /// and the list the combo box offers. Each localSetLimits call replaces this list.
        /// </summary>
        private ExtFiles locLimits;

        /// <summary>
        /// Exists only between startEdit and stopEdit with bit 1.
        /// </summary>
        private EnhancedComboBox locComboBox;
        /// <summary>
        /// This field and the two callbacks are kept from startEdit for the key and validation
        /// handlers; stopEdit with bit 2 clears them.
        /// </summary>
        private Form locParentForm;
        private IGridEditingRefresh locEditCallBack;
        private IGridEditingRefresh locAbortCallBack;


        /// <summary>
        /// Leaves the lists and limits null; fromBrdFile is the path that fills them.
        /// </summary>
        public ExtFileParameter()
            : base()
        {
            locFileFolderName = null;
            locFileType = ExtFileType.CAN_EngineControlUnit;
            locMinDriverLevel = 0;
            locMaxDriverLevel = 0;
            locRelatedIndexParameter = null;
            locRelatedEnableParameter = null;
            locRelatedEnableParameterValues = null;
            locSetpoints = null;

            locLimits = null;
        } // public ExtFileParameter()

        /// <summary>
        /// Drops references and closes the limit list before base.close. The setpoint parameters
        /// are removed from the list but not closed here.
        /// </summary>
        public override void close()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locFileFolderName = null;
            locRelatedIndexParameter = null;
            locRelatedEnableParameter = null;
            locRelatedEnableParameterValues.Clear();
            locRelatedEnableParameterValues = null;
            locSetpoints.Clear();
            locSetpoints = null;

            locLimits.close();
            locLimits = null;

            base.close();
        } // public void close()

        /// <summary>
        /// After close, this logs an error and returns CAN_AutomaticVoltageRegulator rather than
        /// the stored type.
        /// </summary>
        public ExtFileType fileType
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return ExtFileType.CAN_AutomaticVoltageRegulator;
                }

                return locFileType;
            }
        } // public ExtFileType fileType

        public int minDriverLevel
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locMinDriverLevel;
            }
        } // public int minDriverLevel

        public int maxDriverLevel
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locMaxDriverLevel;
            }
        } // public int maxDriverLevel

        public GenericNumericParameter relatedIndexParameter
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locRelatedIndexParameter;
            }
        } // public GenericNumericParameter relatedIndexParameter

        public GenericNumericParameter relatedEnableParameter
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locRelatedEnableParameter;
            }
        } // public GenericNumericParameter relatedEnableParameter

        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes this parameter's
        /// enable values.
        /// </summary>
        public List<int> relatedEnableParameterValues
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locRelatedEnableParameterValues;
            }
        } // public List<int> relatedEnableParameterValues

        public List<NumericParameter> setpoints
        {
            get
            {
                // already closing?
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                return locSetpoints;
            }
        } // public List<NumericParameter> setpoints

        /// <summary>
        /// Builds a parameter from one board-file entry or returns null. A null manager, entry or
        /// folder, or a missing folder, is only logged. Every later failure adds the same
        /// WrongKeyValue message to errorMessages (when given) and returns null; that message names
        /// the key and the whole value, not the field that failed.
        /// </summary>
        public static ExtFileParameter fromBrdFile(bool format101, string folderName, BrdFileEntry entry,
                                                   BrdFileManager brdFileManager,
                                                   DeviceConfiguration devConf,
                                                   ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (entry == null)
            {
                Logger.LogError("entry is null");
                return null;
            }
            if (folderName == null)
            {
                Logger.LogError("folderName is null");
                return null;
            }
            if (!Directory.Exists(folderName))
            {
                Logger.LogError("Folder not found '" + folderName + "'");
                return null;
            }

            string entryValue = entry.value;

            // The message is prepared before parsing so that every failure path can report it. If
            // formatting throws, the message stays empty and the exception is swallowed.
            string errorMessage = "";
            try
            {
                // The section name placed in the message depends on the format.
                string fID = "FILES_101";
                if (!format101)
                {
                    fID = "FILES";
                }
                errorMessage = brdFileManager.formatError(languages, entry.row,
                                                          "WrongKeyValue").Replace("%1", entry.key).Replace("%2", fID).Replace("%3", StringUtil.notNull(entryValue));
            }
            catch (Exception)
            {
            }

            if (entryValue == null)
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }

            // fileType, minDriverLevel, maxDriverLevel, protectionLevel, menuID....

            string[] split = entryValue.Split(',');
            // The five common fields come first and the format-specific fields start at index 5.
            // For example, "3,0,2,1,10,..." gives type 3, driver levels 0 to 2, protection 1 and
            // menu 10.
            if (split.Length < 5)
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }

            // initialize a new ExtFileParameter object
            ExtFileParameter param = new ExtFileParameter();

            // key name
            param.locCodeName = entry.key.Trim();
            // The folder is stored so that localSetLimits and adjustSetpoints can rescan it later.
            param.locFileFolderName = folderName;

            // fileType
            int var = -1;
            if (!NumberUtil.TryParse(split[0].Trim(), out var))
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }
            try
            {
                param.locFileType = (ExtFileType)var;
            }
            catch (Exception)
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }

            // minDriverLevel, maxDriverLevel
            if (!NumberUtil.TryParse(split[1].Trim(), out param.locMinDriverLevel))
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }
            if (!NumberUtil.TryParse(split[2].Trim(), out param.locMaxDriverLevel))
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }
            // Equal levels are allowed; a minimum above the maximum is rejected.
            if (param.locMinDriverLevel > param.locMaxDriverLevel)
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }

            // protectionLevel
            var = -1;
            if (!NumberUtil.TryParse(split[3].Trim(), out var))
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }
            try
            {
                // The number is narrowed to a byte before the enum cast.
                param.locProtectionLevel = (ProtectionLevel)((byte)var);
            }
            catch (Exception)
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }

            // menuID
            if (!NumberUtil.TryParse(split[4].Trim(), out param.locMenuID))
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }

            // Format 101 adds three fields: an index parameter name (may be empty), a setpoint
            // block "[count;start]" and an enable block "[name;n;v1;...;vn]". The entry was
            // already split on commas, so these blocks use semicolons inside their brackets.
            if (format101)
            {
                if (split.Length < 8)
                {
                    if (errorMessages != null) errorMessages.Add(errorMessage);
                    return null;
                }

                // relatedIndexParam
                string str = split[5].Trim();
                // An empty name means there is no index parameter, and the field stays null.
                if (!str.Equals(""))
                {
                    param.locRelatedIndexParameter = (GenericNumericParameter)devConf.parameters[str];
                    if (param.locRelatedIndexParameter == null)
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                }

                // setpoints
                split[6] = split[6].Trim();
                // Both blocks must be bracketed even when empty. "[]" yields an empty setpoint
                // list.
                if (!split[6].StartsWith("[") || !split[6].EndsWith("]"))
                {
                    if (errorMessages != null) errorMessages.Add(errorMessage);
                    return null;
                }
                param.locSetpoints = new List<NumericParameter>();
                string ps = split[6].Substring(1, split[6].Length - 2).Trim();
                if (ps.Length > 0)
                {
                    string[] pp = ps.Split(';');
                    // A non-empty setpoint block needs exactly two parts, count and start.
                    if (pp.Length != 2)
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    int count;
                    if (!NumberUtil.TryParse(pp[0].Trim(), out count))
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    int start;
                    if (!NumberUtil.TryParse(pp[1].Trim(), out start))
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    // Setpoints use consecutive parameter codes: count 4 and start 100 give P.0100
                    // to P.0103. Any code missing from the configuration rejects the whole entry.
                    for (int i = 0; i < count; i++)
                    {
                        string indexStr = "P." + (start + i).ToString("0000");
                        NumericParameter setpoint = (NumericParameter)devConf.parameters[indexStr];
                        if (setpoint == null)
                        {
                            if (errorMessages != null) errorMessages.Add(errorMessage);
                            return null;
                        }
                        param.locSetpoints.Add(setpoint);
                    }
                }

                // relatedEnableParam, relatedEnableParamValues
                split[7] = split[7].Trim();
                // "[]" leaves the enable parameter null and its value list empty.
                if (!split[7].StartsWith("[") || !split[7].EndsWith("]"))
                {
                    if (errorMessages != null) errorMessages.Add(errorMessage);
                    return null;
                }
                param.locRelatedEnableParameterValues = new List<int>();
                string r1 = split[7].Substring(1, split[7].Length - 2).Trim();
                if (r1.Length > 0)
                {
                    string[] rs = r1.Split(';');
                    // The block needs at least the parameter name and the value count.
                    if (rs.Length < 2)
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    string p1 = rs[0].Trim();
                    param.locRelatedEnableParameter = (GenericNumericParameter)devConf.parameters[p1];
                    if (param.locRelatedEnableParameter == null)
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    int valuesCount;
                    if (!NumberUtil.TryParse(rs[1].Trim(), out valuesCount))
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    // Fewer values than declared are rejected, and extra ones are ignored. For
                    // example, "[X;2;1;3]" gives the values 1 and 3.
                    if (rs.Length < 2 + valuesCount)
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    for (int i = 0; i < valuesCount; i++)
                    {
                        int value;
                        if (!NumberUtil.TryParse(rs[2 + i].Trim(), out value))
                        {
                            if (errorMessages != null) errorMessages.Add(errorMessage);
                            return null;
                        }
                        param.locRelatedEnableParameterValues.Add(value);
                    }
                }
            } // if (format101)
            else
            {
                // In the older layout the enable parameter is required. Field 5 names it, field 6
                // gives n, the next n fields hold its values, and an optional count and start
                // offset for setpoints may follow. This layout has no index parameter.
                if (split.Length < 7)
                {
                    if (errorMessages != null) errorMessages.Add(errorMessage);
                    return null;
                }

                // relatedEnableParam, relatedEnableParamValues
                string p1 = split[5].Trim();
                param.locRelatedEnableParameter = (GenericNumericParameter)devConf.parameters[p1];
                if (param.locRelatedEnableParameter == null)
                {
                    if (errorMessages != null) errorMessages.Add(errorMessage);
                    return null;
                }
                param.locRelatedEnableParameterValues = new List<int>();
                int valuesCount;
                if (!NumberUtil.TryParse(split[6].Trim(), out valuesCount))
                {
                    if (errorMessages != null) errorMessages.Add(errorMessage);
                    return null;
                }
                // For example, n = 2 needs at least 9 fields: indexes 0 to 6 plus two values.
                if (split.Length < 7 + valuesCount)
                {
                    if (errorMessages != null) errorMessages.Add(errorMessage);
                    return null;
                }
                int i, value;
                for (i = 0; i < valuesCount; i++)
                {
                    if (!NumberUtil.TryParse(split[7 + i].Trim(), out value))
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    param.locRelatedEnableParameterValues.Add(value);
                }

                // setpoints (without relatedIndexParameter)
                int start = 7 + valuesCount;
                param.locSetpoints = new List<NumericParameter>();
                // Setpoints are read only when both count and offset follow the values; a single
                // trailing field is ignored. With n = 2 and 11 fields, the count is at index 9 and
                // the offset at index 10.
                if (split.Length >= start + 2)
                {
                    int count;
                    if (!NumberUtil.TryParse(split[start++].Trim(), out count))
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    int offset;
                    if (!NumberUtil.TryParse(split[start++].Trim(), out offset))
                    {
                        if (errorMessages != null) errorMessages.Add(errorMessage);
                        return null;
                    }
                    for (i = 0; i < count; i++)
                    {
                        string indexStr = "P." + (offset + i).ToString("0000");
                        NumericParameter setpoint = (NumericParameter)devConf.parameters[indexStr];
                        if (setpoint == null)
                        {
                            if (errorMessages != null) errorMessages.Add(errorMessage);
                            return null;
                        }
                        param.locSetpoints.Add(setpoint);
                    }
                }
            } // if (!format101) else

            // find file limits
            if (!param.localSetLimits())
            {
                if (errorMessages != null) errorMessages.Add(errorMessage);
                return null;
            }

            // set to initial values
            param.locDefaultValue = param.assignValue("-", null);
            // The default is the "-" value that assignValue returns for "-", and it also becomes
            // the starting edit value.
            param.setEditValue(param.locDefaultValue, devConf.charSets);

            // refresh the description and format if needed after language change
            ((Ilocalized)param).onLanguageChange(brdFileManager, languages, errorMessages);

            return param;
        } // public static ExtFileParameter fromBrdFile(...)

        /// <summary>
        /// Guards the minimum, maximum and random setters, which index locLimits directly and so
        /// need at least one file.
        /// </summary>
        private bool basicChecks()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (locLimits == null)
            {
                Logger.LogError("locLimits is null");
                return false;
            }
            if (locLimits.Count < 1)
            {
                Logger.LogError("locLimits is not correct");
                return false;
            }

            return true;
        } // private bool basicChecks()

        /// <summary>
        /// Rescans the folder on every call and keeps only the files that match the type and the
        /// driver-level range. It returns true unless the object is closing.
        /// </summary>
        private bool localSetLimits()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            ExtFiles allFiles = ExtFiles.fromFolder(locFileFolderName);

            locLimits = ExtFiles.fromDeviceInfo(allFiles, locFileType,
                                                         locMinDriverLevel, locMaxDriverLevel);

            return true;
        } // private bool localSetLimits()

        /// <summary>
        /// Accepts a value when its trimmed text equals the ToString text of one allowed file,
        /// compared case-sensitively. With force, an unmatched value is replaced by "-" and
        /// accepted. With no limits loaded, the value is left unchanged and the result is just
        /// force.
        /// </summary>
        private bool checkLimits(ref string value, bool force)
        {
            if (locLimits == null)
            {
                return (force);
            }
            if (locLimits.Count < 1)
            {
                return (force);
            }

            // The trimmed text is written back through ref, so callers receive it.
            value = value.Trim();
            for (int row = 0; row < locLimits.Count; row++)
            {
                string valString = locLimits[row].ToString();
                if (value.Equals(valString))
                {
                    return true;
                }
            } // for (int row = 0; ...

            if (force)
            {
                value = "-";
                return true;
            }

            return false;
        } // private bool checkLimits(ref string value, bool force)

        /// <summary>
        /// Splits the setpoint list at count, the number of setpoints the chosen file defines,
        /// capped at the list size. count stays 0 when this parameter is disabled or when its edit
        /// value names no file in the folder. Entries from count onward are reset; the first count
        /// entries are configured from the file. With 4 setpoint parameters, a file defining 6
        /// configures all 4, and a file defining 2 resets entries 2 and 3.
        /// </summary>
        public void adjustSetpoints(DeviceConfiguration devConf)
        {
            int count = 0;
            ExtFile file = null;
            if (isEnabled())
            {
                // Searches every file in the folder, not only those in locLimits.
                ExtFiles extFiles = ExtFiles.fromFolder(locFileFolderName);
                file = extFiles.find(editValue);
                if (file != null)
                {
                    count = file.setpoints.Count;
                    if (count > locSetpoints.Count)
                    {
                        count = locSetpoints.Count;
                    }
                }
            }

            for (int i = count; i < locSetpoints.Count; i++)
            {
                NumericParameter tempParam = locSetpoints[i];

                // disable them
                tempParam.setEnabled(false, true, devConf);
                // Removes the file-specific description, protection, scaling, format and limits
                // from unused entries.
                tempParam.setDescription("");
                tempParam.setProtectionLevel(ProtectionLevel.None);
                tempParam.setScalingMultiplier(1.0);
                tempParam.setScalingAddend(0.0);
                tempParam.setViewFormat("");
                tempParam.setLimits("", null, null, null);

                // set all to zero (including default value)
                tempParam.setDefaultValue("0", devConf.charSets);
                // Edit and saved follow the zero default set just above, so all three values
                // agree.
                tempParam.setEditValue("0", devConf.charSets);
                tempParam.setSavedValue("0", devConf.charSets);
            } // for

            for (int i = 0; i < count; i++)
            {
                NumericParameter tempParam = locSetpoints[i];
                // The raw number is recovered with the old scaling before the scaling is replaced
                // below, and it is rescaled at the end. For example, device text 2.5 with
                // multiplier 0.5 and addend 0 gives raw 5.
                double value;
                tempParam.parseNumeric(tempParam.deviceValue, out value);
                value -= tempParam.scalingAddend;
                value /= tempParam.scalingMultiplier;

                ExtDevSetpoint exSetpoint = file.setpoints[i];
                string measurementUnit = "";
                string description = exSetpoint.description;
                // A trailing "(unit)" is split off: "Speed (rpm)" gives description "Speed" and
                // unit "rpm". A "(" in the first position is not split, because left must be above
                // 0.
                int left = description.LastIndexOf("(");
                int right = description.LastIndexOf(")");
                if (left > 0 && right > left)
                {
                    measurementUnit = description.Substring(left + 1, right - left - 1).Trim();
                    description = description.Substring(0, left).Trim();
                }

                // enable them
                tempParam.setEnabled(true, false, null);
                tempParam.setDescription(description);
                tempParam.setMeasurementUnit(measurementUnit);
                tempParam.setProtectionLevel(exSetpoint.protectionLevel);            
                // Fixed-point scaling: 3 decimal bits give a multiplier of 1/8 = 0.125, so raw 5
                // becomes 0.625.
                double multiplierDecimal = 1.0 / Math.Pow(2, exSetpoint.numberOfDecimalBits);
                tempParam.setScalingMultiplier(multiplierDecimal);
                tempParam.setScalingAddend(0.0);
                tempParam.setViewFormat(exSetpoint.getFormat());
                // Limits are written as the text "[min; max]", formatted with the new view format.
                string limits = "[" + tempParam.formatNumeric(exSetpoint.minimumValue) + "; " +
                                      tempParam.formatNumeric(exSetpoint.maximumValue) + "]";
                tempParam.setLimits(limits, null, null, null);

                // set some values
                tempParam.setDefaultValue(tempParam.formatNumeric(exSetpoint.defaultValue), devConf.charSets);
                // The edit value is set again once the new format and limits are in place.
                tempParam.setEditValue(tempParam.editValue, devConf.charSets);
                // An empty device value is left empty. Otherwise the raw number from above is
                // rescaled and stored.
                if (tempParam.deviceValue.Length > 0)
                {
                    value *= tempParam.scalingMultiplier;
                    value += tempParam.scalingAddend;
                    tempParam.setDeviceValue(tempParam.formatNumeric(value), devConf.charSets);
                }
            } // for
        } // public void adjustSetpoints(DeviceConfiguration devConf)

        /// <summary>
        /// Looks only among the allowed files, using an exact ToString match. A null name or no
        /// match returns null.
        /// </summary>
        public ExtFile getRelatedExtFile(string name)
        {
            if (name == null)
            {
                return null;
            }
            foreach (ExtFile extFile in locLimits)
            {
                if (name.Equals(extFile.ToString()))
                {
                    return extFile;
                }
            }
            return null;
        }

        /// <summary>
        /// Reloads the limits and runs the forcing check on a copy. The value returned is the input
        /// as given, so "-" comes back as "-".
        /// </summary>
        public override string assignValue(string value, CustomCharSets charSets)
        {
            localSetLimits();
            string value2 = value;
            checkLimits(ref value2, true);
            return value;
        } // public override string assignValue

        /// <summary>
        /// The "-" text counts as the minimum whatever the file list holds.
        /// </summary>
        public override bool isAtMinimumValue()
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            return editValue.Trim().Equals("-");
        } // public override bool isAtMinimumValue()

        /// <summary>
        /// Ignores the given limits text; the allowed values always come from the folder through
        /// localSetLimits.
        /// </summary>
        public override bool setLimits(string limits, BrdFileManager brdFileManager,
                                       ErrorUtil errorMessages, Languages languages)
        {
            return true;
        } // public override bool setLimits(...)

        /// <summary>
        /// Reports the hash code of the edit text. Equal names give equal numbers, but the number
        /// carries no ordering.
        /// </summary>
        public override double getValue()
        {
            return editValue.GetHashCode();
        } // public override double getValue()

        /// <summary>
        /// Related parameters commit first, then this value, then the enabled state.
        /// adjustSetpoints then reshapes the setpoints for the chosen file before each setpoint
        /// commits its own value.
        /// </summary>
        public override void copyEditToSaved(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // copy dependencies
            if (locRelatedEnableParameter != null)
            {
                ((IEditableItem)locRelatedEnableParameter).copyEditToSaved(devConf);
            }
            if (locRelatedIndexParameter != null)
            {
                ((IEditableItem)locRelatedIndexParameter).copyEditToSaved(devConf);
            }

            // copy this parameter
            locSavedValue = assignValue(locEditValue, devConf.charSets);
            // The enabled state follows whether the value differs from the default, and
            // adjustSetpoints reads it on the next line.
            setEnabled(!isDefault(devConf), false, devConf);

            adjustSetpoints(devConf);
            foreach (NumericParameter param in locSetpoints)
            {
                ((IEditableItem)param).copyEditToSaved(devConf);
            }
        } // public override void copyEditToSaved(DeviceConfiguration devConf)

        /// <summary>
        /// Mirrors copyEditToSaved: dependencies first, then this value and its enabled state, then
        /// the setpoints are reshaped before they copy their own device values.
        /// </summary>
        public override void copyDeviceToEdit(DeviceConfiguration devConf)
        {
            // already closing?
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // copy dependencies
            if (locRelatedEnableParameter != null)
            {
                ((IEditableItem)locRelatedEnableParameter).copyDeviceToEdit(devConf);
            }
            if (locRelatedIndexParameter != null)
            {
                ((IEditableItem)locRelatedIndexParameter).copyDeviceToEdit(devConf);
            }

            // copy this parameter
            setEditValue(locDeviceValue, devConf.charSets);
            setEnabled(!isDefault(devConf), false, devConf);

            adjustSetpoints(devConf);
            foreach (NumericParameter param in locSetpoints)
            {
                ((IEditableItem)param).copyDeviceToEdit(devConf);
            }
        } // public override void copyDeviceToEdit(DeviceConfiguration devConf)

        /// <summary>
        /// Reloads the list and picks its first file.
        /// </summary>
        public override void setToMinimunValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }

            localSetLimits();
            setEditValue(locLimits[0].ToString(), devConf.charSets);
        } // public override void setToMinimunValue()

        /// <summary>
        /// Reloads the list and picks its last file.
        /// </summary>
        public override void setToMaximumValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }

            localSetLimits();
            setEditValue(locLimits[locLimits.Count - 1].ToString(), devConf.charSets);
        } // public override void setToMaximumValue()

        public override void setToRandomValue(DeviceConfiguration devConf)
        {
            if (!basicChecks())
            {
                return;
            }

            localSetLimits();
            // The index is drawn over the positions 0 to Count - 1 of the reloaded list.
            int index = (int)NumberUtil.random(0, locLimits.Count - 1);
            setEditValue(locLimits[index].ToString(), devConf.charSets);
        } // public override void setToRandomValue(DeviceConfiguration devConf)

        /// <summary>
        /// Opens an in-place drop-down over editArea. With a key event, only Alt+Down, Return, F2,
        /// minus, digits and letters start editing; any other key returns without creating
        /// anything. The starting key is replayed into the box through SendKeys and then suppressed
        /// on the grid.
        /// </summary>
        public override void startEdit(SpecificSettings settings, Languages languages,
                                       Form parentForm, Rectangle editArea, KeyEventArgs e,
                                       CustomCharSets charSets,
                                       IGridEditingRefresh startCallBack,
                                       IGridEditingRefresh editCallBack,
                                       IGridEditingRefresh abortCallBack)
        {
            locParentForm = parentForm;
            locEditCallBack = editCallBack;
            locAbortCallBack = abortCallBack;
            if (locParentForm == null)
            {
                Logger.LogError("locParentForm is null");
            }

            string additionalKeys = null;

            // studies if the first key is valid to start editing
            if (e != null)
            {
                // In SendKeys notation "%{DOWN}" is Alt+Down, which opens the list.
                if (e.Alt && e.KeyCode == Keys.Down)
                {
                    additionalKeys = "%{DOWN}";
                }

                if (e.KeyCode == Keys.Return ||
                    e.KeyCode == Keys.F2)
                {
                    // An empty string starts editing without replaying a key.
                    additionalKeys = "";
                }

                if (e.KeyCode == Keys.Subtract ||
                    e.KeyCode == Keys.OemMinus)
                {
                    additionalKeys = "{SUBTRACT}";
                }

                if (e.KeyCode >= Keys.NumPad0 &&
                    e.KeyCode <= Keys.NumPad9)
                {
                    // Number-pad and top-row digits both become plain digit text, so NumPad7 gives
                    // "7".
                    int val = (int)e.KeyCode;
                    val -= (int)Keys.NumPad0;
                    additionalKeys = val.ToString();
                }

                if (e.KeyCode >= Keys.D0 &&
                    e.KeyCode <= Keys.D9)
                {
                    int val = (int)e.KeyCode;
                    val -= (int)Keys.D0;
                    additionalKeys = val.ToString();
                }

                if (e.KeyCode >= Keys.A &&
                    e.KeyCode <= Keys.Z)
                {
                    int val = (int)e.KeyCode;
                    val -= (int)Keys.A;
                    // Keys.A to Keys.Z share their codes with the characters "A" to "Z", so this
                    // yields the upper-case letter.
                    char letter = (char)(Keys.A + val);
                    additionalKeys = letter.ToString();
                }

                // No mapping matched, so the key does not start editing.
                if (additionalKeys == null)
                {
                    return;
                }
            }

            // The box is created hidden, placed over the cell and filled before it is shown.
            locComboBox = new EnhancedComboBox();
            locComboBox.Visible = false;
            if (locParentForm != null)
            {
                locParentForm.Controls.Add(locComboBox);
            }
            locComboBox.BringToFront();
            locComboBox.Location = editArea.Location;
            locComboBox.Size = editArea.Size;
            if (locLimits == null)
            {
                Logger.LogError("this.locLimits is null");
            }
            else
            {
                foreach (ExtFile item in locLimits)
                {
                    locComboBox.Items.Add(item.ToString());
                }
            }
            // DropDownList limits the box to the listed names. The current value is selected when
            // it is present.
            locComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            int n = locComboBox.FindStringExact(editValue);
            if (n >= 0)
            {
                locComboBox.SelectedIndex = n;
            }
            else
            {
                locComboBox.Text = editValue;
            }
            locComboBox.Visible = true;
            locComboBox.Focus();
            locComboBox.KeyDown += new KeyEventHandler(KeyDown);
            locComboBox.Validating += new CancelEventHandler(Validating);

            // additionalKeys is non-null here only when a key event started the edit, so e is set
            // when it is marked handled.
            if (additionalKeys != null)
            {
                if (!"".Equals(additionalKeys))
                {
                    SendKeys.Send(additionalKeys);
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }

            if (startCallBack != null)
            {
                startCallBack(this);
            }

        } // public override void startEdit()

        /// <summary>
        /// Bit 1 detaches the handlers and removes and disposes the box; bit 2 forgets the form and
        /// the callbacks. Escape uses the bits in two steps so the abort callback still exists
        /// after the box is gone.
        /// </summary>
        private void stopEdit(int mask)
        {
            if ((mask & 1) != 0)
            {
                // A new delegate with the same target and method matches the one attached in
                // startEdit, so this removal works.
                locComboBox.Validating -= new CancelEventHandler(Validating);
                locComboBox.KeyDown -= new KeyEventHandler(KeyDown);
                if (locParentForm != null)
                {
                    locParentForm.Controls.Remove(locComboBox);
                }
                locComboBox.Dispose();
                locComboBox = null;
            }
            if ((mask & 2) != 0)
            {
                locParentForm = null;
                locEditCallBack = null;
                locAbortCallBack = null;
            }
        } // private void stopEdit(...)

        private void KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:

                    // Return moves focus to the next control. Leaving the box raises Validating,
                    // which commits the value.
                    locComboBox.Parent.SelectNextControl(null, true, false, true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;

                case Keys.Escape:

                    // Handlers are detached before the box goes, so an Escape discards the edit
                    // without running Validating.
                    stopEdit(1);
                    if (locAbortCallBack != null)
                    {
                        locAbortCallBack(this);
                    }
                    stopEdit(2);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        /// <summary>
        /// Accepts only a name from the allowed list, without forcing. A rejected name cancels the
        /// focus change, turns the box red and selects its text, so the user stays in the editor.
        /// An accepted name becomes the edit value, notifies the edit callback and ends the edit
        /// completely.
        /// </summary>
        private void Validating(object sender, CancelEventArgs e)
        {
            string s = locComboBox.Text;
            if (!checkLimits(ref s, false))
            {
                e.Cancel = true;
                locComboBox.BackColor = Color.Red;
                locComboBox.SelectAll();
                return;
            }

            setEditValue(s, null);

            if (locEditCallBack != null)
            {
                locEditCallBack(this);
            }

            stopEdit(1 + 2);
        }
    } // public class ExtFileParameter : Parameter
} // namespace BoardPrg4.Biz
