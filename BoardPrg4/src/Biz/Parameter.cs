/*
 * Models one device setting that maps onto a run of Modbus registers, kept as string values: the
 * last value read from the device, the value being edited, the last saved value and a default.
 * fromBrdFile builds one from a comma-separated entry. It picks the concrete subclass from the
 * editing mode in field 9, then fills registers, protection, menu, scaling, unit, format, limits,
 * an optional bit mask and an optional hiding operation, and last the default and edit values.
 * Subclasses supply assignValue and setLimits; assignValue normalizes every stored value. After
 * close, the guarded members log an error and return a neutral value. GenericNumericParameter adds
 * linear scaling between raw device integers and displayed doubles.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz {
    /// <summary>
    ///     Abstract class to define a parameter to read/write registers to a device
    /// </summary>
    public abstract class Parameter : Ilocalized, IEditableItem, IValue, IGridEditing, iPrintable, IHidingOperand {
        /// <summary>
        /// Raised by setEditValue, setDeviceValue and setConvertedMeasurementlUnit only when the
        /// new value compares unequal to the old one. The ModifiedField in the arguments says which
        /// of the three changed.
        /// </summary>
        public event ParameterModifiedEventHandler onModified;
        public delegate void ParameterModifiedEventHandler(Object sender, ParameterModifiedEventArgs e);

        /// <summary>
        /// Raised only from setEditValue, right after onModified, and only when the edit value
        /// actually changed. Device, saved and unit changes never raise it.
        /// </summary>
        public event EventHandler onHidingModifiedEventHandler; //To inform listeners of the field Hiding modification

        /// <summary>
        /// Logged by each guarded member when it is called after close.
        /// </summary>
        protected const string ERR_OBJECT_CLOSED = "'Parameter' object already closed";

        /// <summary>
        /// Set to true by close and never cleared again in this class. The guarded members test it
        /// before touching any field.
        /// </summary>
        protected bool locClosing;

        protected string locCodeName;

        /// <summary>
        /// The description and the extension are kept apart and only combined on read by
        /// localizedDescription.
        /// </summary>
        private string locLocalizedDescription;
        private string locLocalizedExtension;  
        /// <summary>
        /// Start register and register count come from fields 0 and 1 of the brd entry. fromDevice
        /// uses the count to bound-check a register list.
        /// </summary>
        private int locFirstModbusRegister;
        private int locNumberOfModbusRegisters;
        protected ProtectionLevel locProtectionLevel;
        protected int locMenuID;
        protected int locMenuIndex;
        /// <summary>
        /// Scaling is linear: displayed value = raw * multiplier + addend. The constructor defaults
        /// of 1.0 and 0.0 make it the identity.
        /// </summary>
        private double locScalingMultiplier;
        private double locScalingAddend;
        private string locMeasurementUnit;
        /// <summary>
        /// Read by the numeric helpers: a leading "0x" selects hex output, and the digits after the
        /// last '.' set the rounding precision.
        /// </summary>
        private string locViewFormat;
        /// <summary>
        /// Always stored after passing through assignValue, so it has the same normalized form as
        /// the edit value it is compared with.
        /// </summary>
        protected string locDefaultValue;

        /// <summary>
        /// Looked up by unique index from field 12 of the brd entry; stays null when that field is
        /// absent or empty.
        /// </summary>
        private HidingOperation locHidingOperation;

        /// <summary>
        ///     Last saved value
        /// </summary>
        protected string locSavedValue;

        /// <summary>
        ///     In editing value
        /// </summary>
        protected string locEditValue;

        /// <summary>
        ///     Last take from device value
        /// </summary>
        protected string locDeviceValue;



        /// <summary>
        ///     Converted MeasureUnits for Imperial/metric purposes
        /// </summary>
        private string locConvertedMeasurementlUnit;

        /// <summary>
        ///     SetEnabled Field for selection of non modified fields to be shown or not
        /// </summary>
        private bool locEnabled;

        ///<summary>
        ///Default constructor, to avoid pathologic problems
        ///</summary>
        ///
        //constructor
        protected Parameter() {
            // Every string starts empty rather than null, so localizedDescription can read
            // locLocalizedExtension.Length on a freshly built instance.
            locClosing = false;

            locCodeName = "";
            locLocalizedDescription = "";
            locLocalizedExtension = "";

            locFirstModbusRegister = 0;
            locNumberOfModbusRegisters = 0;
            locProtectionLevel = ProtectionLevel.None;

            locMenuID = 0;
            locMenuIndex = 0;

            locScalingMultiplier = 1.0;
            locScalingAddend = 0.0;
            locMeasurementUnit = "";
            locViewFormat = "";
            locDefaultValue = "";

            locHidingOperation = null;

            locSavedValue = "";
            locEditValue = "";
            locDeviceValue = "";

            // Calls the subclass override of setLimits with null limits. Virtual dispatch applies
            // even inside this base constructor, so the override runs before the subclass
            // constructor body has executed.
            setLimits(null, null, null, null);

            locConvertedMeasurementlUnit = "";
            locEnabled = true;
        }

        /// <summary>
        /// A second call only logs and returns. The descriptive strings become null while the three
        /// values become empty. Numeric fields are left as they were, but their getters return 0
        /// from now on.
        /// </summary>
        public virtual void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locCodeName = null;
            locLocalizedDescription = null;
            locLocalizedExtension = null;

            locMeasurementUnit = null;
            locViewFormat = null;
            locDefaultValue = null;

            locHidingOperation = null;

            locSavedValue = "";
            locEditValue = "";
            locDeviceValue = "";

            // Lets the subclass drop whatever limits it parsed, the same way the constructor
            // initializes them.
            setLimits(null, null, null, null);

            locConvertedMeasurementlUnit = null;

            locClosing = true;
        }

        public String codeName { get { if (!locClosing) { return locCodeName; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }
        /// <summary>
        /// With a non-empty extension, cuts the description at its first '(' (only when that is
        /// past position 0), drops one trailing '.', then appends the extension after a space. For
        /// example, "Max speed (rpm)." with extension "B": '(' sits at 10, leaving "Max speed",
        /// which gives "Max speed B". Without an extension, the description is returned unchanged.
        /// </summary>
        public String localizedDescription { get {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }

            String retValue = locLocalizedDescription;
            if (locLocalizedExtension.Length > 0) {
                int pos = retValue.IndexOf('(');
                if (pos > 0) {
                    retValue = retValue.Substring(0, pos).Trim();
                }
                if (retValue.EndsWith(".")) {
                    retValue = retValue.Substring(0, retValue.Length - 1).Trim();
                }

                retValue = retValue + " " + locLocalizedExtension;
            }

            return retValue;
        } }

        /// <summary>
        /// Register start and count; both read 0 after close.
        /// </summary>
        public int firstModbusRegister { get { if (!locClosing) { return locFirstModbusRegister; } else { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } } }
        public int numberOfModbusRegisters { get { if (!locClosing) { return locNumberOfModbusRegisters; } else { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } } }
        public ProtectionLevel protectionLevel { get { if (!locClosing) { return locProtectionLevel; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ProtectionLevel.None; } } }
        public int menuID { get { if (!locClosing) { return locMenuID; } else { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } } }
        /// <summary>
        /// menuIndex is the only property here with a setter; menuID is fixed from field 3 of the
        /// brd entry.
        /// </summary>
        public int menuIndex { get { if (!locClosing) { return locMenuIndex; } else { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } } set { if (!locClosing) { locMenuIndex = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } } }
        /// <summary>
        /// After close, both scaling terms read 0, not the identity values 1 and 0.
        /// </summary>
        public double scalingMultiplier { get { if (!locClosing) { return locScalingMultiplier; } else { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } } }
        public double scalingAddend { get { if (!locClosing) { return locScalingAddend; } else { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } } }
        public String measurementUnit { get { if (!locClosing) { return locMeasurementUnit; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }
        public String viewFormat { get { if (!locClosing) { return locViewFormat; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }
        public String defaultValue { get { if (!locClosing) { return locDefaultValue; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }

        public HidingOperation hidingOperation { get {
             if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            return locHidingOperation;
        } }

        /// <summary>
        /// Raw access to the three value copies. Each holds the output of assignValue, or the empty
        /// string.
        /// </summary>
        public String savedValue { get { if (!locClosing) { return locSavedValue; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }
        public String editValue { get { if (!locClosing) { return locEditValue; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }
        public String deviceValue { get { if (!locClosing) { return locDeviceValue; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }


        public String convertedMeasurementlUnit { get { if (!locClosing) { return locConvertedMeasurementlUnit; } else { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } } }


        public void setCodeName(String value) { if (!locClosing) { locCodeName = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }
        public void setDescription(String value) { if (!locClosing) { locLocalizedDescription = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }
        public void setExtension(String value) { if (!locClosing) { locLocalizedExtension = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }
        public void setProtectionLevel(ProtectionLevel value) { if (!locClosing) { locProtectionLevel = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }

        public void setScalingMultiplier(Double value) { if (!locClosing) { locScalingMultiplier = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }
        public void setScalingAddend(Double value) { if (!locClosing) { locScalingAddend = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }
        /// <summary>
        /// Resets the converted unit to the original one without raising onModified.
        /// setConvertedMeasurementlUnit is the path that notifies listeners.
        /// </summary>
        public void setMeasurementUnit(String value) { if (!locClosing) { locMeasurementUnit = value; locConvertedMeasurementlUnit = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }
        public void setViewFormat(String value) { if (!locClosing) { locViewFormat = value; } else { Logger.LogError(ERR_OBJECT_CLOSED); } }
        /// <summary>
        /// The default is normalized through assignValue with the given character sets before it is
        /// stored.
        /// </summary>
        public void setDefaultValue(String value, CustomCharSets charSets) { if (!locClosing) { locDefaultValue = assignValue(value, charSets); } else { Logger.LogError(ERR_OBJECT_CLOSED); } }

        /// <summary>
        /// Replaces the hiding operation directly; no event is raised.
        /// </summary>
        public void setHidingOperation(HidingOperation value)
        {
            if (!locClosing)
            {
              
                locHidingOperation = value;
            } else { 
                
                Logger.LogError(ERR_OBJECT_CLOSED); 
            } 
        }


        /// <summary>
        ///     modifies saved value
        /// </summary>
        /// <param name="value">value</param>
        public void setSavedValue(String value, CustomCharSets charSets) {
            // Stores the normalized value silently. isSaved then compares it with the edit value.
            if (!locClosing) {
                locSavedValue = assignValue(value, charSets);
            } else {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
        }

        /// <summary>
        ///     modifies value being edited
        /// </summary>
        /// <param name="value">value</param>
        public void setEditValue(String value, CustomCharSets charSets) {
            // Normalizes first, then compares with the previous edit value using String.Compare, a
            // culture-sensitive comparison. The field is updated before any event fires, so
            // listeners that read editValue see the new value.
            if (!locClosing) {
                String tempValue = assignValue(value, charSets);
                int result = String.Compare(tempValue, locEditValue);
                locEditValue = tempValue;

                // Setting the same value again raises nothing, which keeps repeated refreshes from
                // notifying listeners.
                if (result != 0) {
                    if (onModified != null) {
                        onModified(this, new ParameterModifiedEventArgs(ModifiedField.editValue));
                    }

                    if (onHidingModifiedEventHandler != null) {

                        onHidingModifiedEventHandler(this, new EventArgs());    //we use an standard eventargs value
                    }
                }
            } else {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
        }

        /// <summary>
        ///     modifies device value
        /// </summary>
        /// <param name="value">value</param>
        public void setDeviceValue(String value, CustomCharSets charSets) {
            // Same normalize, compare, store, then notify sequence as setEditValue, but it raises
            // only onModified, tagged deviceValue.
            if (!locClosing) {
                String tempValue = assignValue(value, charSets);
                int result = String.Compare(tempValue, locDeviceValue);
                locDeviceValue = tempValue;

                if (result != 0) {
                    if (onModified != null) {
                        onModified(this, new ParameterModifiedEventArgs(ModifiedField.deviceValue));
                    }
                }
            } else {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
        }

        /// <summary>
        ///     modifies Converted Measurement Unit value
        /// </summary>
        /// <param name="value">value</param>
        public void setConvertedMeasurementlUnit(String value) {
            // Unlike the value setters, the unit is stored as given, without assignValue. A change
            // is reported as ModifiedField.measurementUnit.
            if (!locClosing) {
                int result = String.Compare(value, locConvertedMeasurementlUnit);
                locConvertedMeasurementlUnit = value;

                if (result != 0) {
                    if (onModified != null) {
                        onModified(this, new ParameterModifiedEventArgs(ModifiedField.measurementUnit));
                    }
                }
            } else {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
        }

        /// <summary>
        /// Language change
        /// </summary>
        /// <param name="brdFileManager"></param>
        /// <param name="languages"></param>
        /// <param name="errorMessages"></param>
        protected virtual void onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            // Replaces the description with the message found under the code name. The extension
            // is untouched, so localizedDescription appends it again afterwards.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (brdFileManager == null) {
                Logger.LogError("No brdFileManager");
                return;
            }

            if (languages == null) {
                Logger.LogError("No brdFileManager");
                return;
            }

            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);
        }

        
        /// <summary>
        /// Maps an editing mode to an empty subclass instance. The explicit cases are tested first;
        /// EditMacAddress also yields a NumericParameter. Otherwise, EditList through EditSetOfBits
        /// inclusive gives a NumericTextListParameter. A mode in [EditString, EditString+99] gives
        /// TextParameter(mode - EditString), e.g. EditString+20 gives TextParameter(20). The same
        /// offset rule applies to EditBits with BitsParameter. Any other mode returns null.
        /// </summary>
        private static Parameter fromEditMode(int editingMode) {
            switch (editingMode) {
               case (int)BoardPrg4.Biz.Resources.EditingDefinition.EditNumeric: {
                    return new NumericParameter();
                }
               case (int)BoardPrg4.Biz.Resources.EditingDefinition.EditNumericList: {
                    return new NumericListParameter();
                }
               case (int)BoardPrg4.Biz.Resources.EditingDefinition.EditNumericTextList: {
                    return new NumericTextListParameter();
                }
               case (int)BoardPrg4.Biz.Resources.EditingDefinition.EditTime: {
                   return new TimeParameter();
               }
               case (int)BoardPrg4.Biz.Resources.EditingDefinition.EditIP: {
                   return new IpParameter();
               }
               case (int)BoardPrg4.Biz.Resources.EditingDefinition.EditMacAddress: {
                   return new NumericParameter();
               }
                default : {
                    if (editingMode >= (int)BoardPrg4.Biz.Resources.EditingDefinition.EditList && editingMode <= (int) BoardPrg4.Biz.Resources.EditingDefinition.EditSetOfBits) {
                        return new NumericTextListParameter();
                    } else if (editingMode >= (int) BoardPrg4.Biz.Resources.EditingDefinition.EditString && editingMode < (int) BoardPrg4.Biz.Resources.EditingDefinition.EditString + 100) {
                        return new TextParameter(editingMode - (int) BoardPrg4.Biz.Resources.EditingDefinition.EditString);
                    } else if (editingMode >= (int) BoardPrg4.Biz.Resources.EditingDefinition.EditBits && editingMode < (int) BoardPrg4.Biz.Resources.EditingDefinition.EditBits + 100) {
                        return new BitsParameter(editingMode - (int) BoardPrg4.Biz.Resources.EditingDefinition.EditBits);
                    } else {
                       return null;
                    }
                }
            }
        }

        /// <summary>
        /// Field layout: 0 first register, 1 register count, 2 protection, 3 menu ID, 4 multiplier,
        /// 5 addend, 6 unit, 7 view format, 8 default, 9 editing mode, 10 limits. An optional field
        /// 11 is a bit mask, used only by BitsParameter, and an optional field 12 is a hiding
        /// index. Any rejected field adds one error and returns null.
        /// </summary>
        public static Parameter fromBrdFile(string section, string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages, CustomCharSets charSets, HidingOperations hidings) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            if (key == null) {
                Logger.LogError("Key is null");
                return null;
            }

            BrdFileEntry entry = brdFileManager.getEntry(section, key, true, errorMessages, languages);
            if (entry == null) { return null; }

            string value = entry.value;

            // The error text is built once up front: %1 becomes the key, %2 the section, %3 the
            // raw value. If formatting throws, the empty string is still added on failure.
            string error = "";
            try {
                error = brdFileManager.formatError(languages, entry.row, "WrongKeyValue")
                    .Replace("%1", entry.key)
                    .Replace("%2", section)
                    .Replace("%3", value);
            } catch (Exception) {
            }

            if (value == null) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            // The split is on every comma, so no field can hold a comma. Fewer than 11 fields are
            // rejected, and fields past index 12 are ignored.
            string[] brdFileParams = value.Split(',');
            if (brdFileParams.Length < 11) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            int editingMode;
            // The editing mode is parsed before anything else because it decides which subclass
            // receives the remaining fields.
            if (!NumberUtil.TryParse(brdFileParams[9].Trim(), out editingMode)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            Parameter parameter = fromEditMode(editingMode);
            if (parameter == null) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            parameter.locCodeName = key.Trim();

            if (!NumberUtil.TryParse(brdFileParams[0].Trim(), out parameter.locFirstModbusRegister)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            if (!NumberUtil.TryParse(brdFileParams[1].Trim(), out parameter.locNumberOfModbusRegisters)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            byte locProtectionLevel;
            // Protection is parsed as a byte, then cast to ProtectionLevel.
            if (!NumberUtil.TryParse(brdFileParams[2].Trim(), out locProtectionLevel)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }
            try {
                parameter.locProtectionLevel = (ProtectionLevel)locProtectionLevel;
            } catch (Exception) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }


            if (!NumberUtil.TryParse(brdFileParams[3].Trim(), out parameter.locMenuID)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            if (!NumberUtil.TryParse(brdFileParams[4].Trim(), out parameter.locScalingMultiplier)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }
       
            if (!NumberUtil.TryParse(brdFileParams[5].Trim(), out parameter.locScalingAddend)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            // The unit goes through setMeasurementUnit so that the converted unit starts equal to
            // it. The view format is stored trimmed and otherwise as written.
            parameter.setMeasurementUnit(brdFileParams[6].Trim());
            parameter.locViewFormat = brdFileParams[7].Trim();

            // Limits are handed to the subclass before field 8 goes through assignValue at the end
            // of this method.
            if (!parameter.setLimits(brdFileParams[10].Trim(), brdFileManager, errorMessages, languages)) {
                if (errorMessages != null) { errorMessages.Add(error); }
                return null;
            }

            // The mask is parsed as a double and cast to UInt64; e.g. "255" gives a mask of 255.
            // An empty or missing field 11 leaves the mask untouched.
            if (parameter is BitsParameter) {
                if (brdFileParams.Length >= 12) {
                    String bitsMask = brdFileParams[11].Trim();
                    if (bitsMask.Length > 0) {
                        double dbma = 0;
                        if (!NumberUtil.TryParse(bitsMask, out dbma)) {
                            if (errorMessages != null) { errorMessages.Add(error); }
                            return null;
                        } else {
                            ((BitsParameter)parameter).bitsMask = (UInt64)dbma;
                        }
                    }
                }
            }

            // An empty field 12 means no hiding operation.
            if (brdFileParams.Length >= 13 && brdFileParams[12].Trim().Length >0) {

                int hidingIndex = 0;
                if (!NumberUtil.TryParse(brdFileParams[12].Trim(), out hidingIndex)) {
                    if (errorMessages != null) { errorMessages.Add(error); }
                    return null;
                }
             
                // This failure logs, and returns null, without adding anything to errorMessages.
                if (hidings == null)
                {
                    Logger.LogError("Key is null");
                    return null;
                }

                // An index with no matching operation rejects the whole entry.
                HidingOperation prueba = hidings.findByUniqueIndex(hidingIndex);
                
                if (prueba== null){
                    if (errorMessages != null) { errorMessages.Add(error); }
                    return null;
                } 

                parameter.locHidingOperation = prueba;
                    

                  
            }

            // The default is normalized through assignValue, and the edit value starts equal to
            // it, assigned directly without events. The device and saved values stay empty.
            parameter.locDefaultValue = parameter.assignValue(brdFileParams[8].Trim(), charSets);
            parameter.locEditValue = parameter.locDefaultValue;

            // The description is loaded last, through the virtual method, so any subclass override
            // runs on a fully populated object.
            parameter.onLanguageChange(brdFileManager, languages, errorMessages);

            return parameter;
        }

        /// <summary>
        /// Builds a parameter from arguments instead of a brd entry. Register start, register
        /// count, protection and menu keep their constructor values. The result of setLimits is
        /// ignored, and the default value stays empty.
        /// </summary>
        public static Parameter fromCode(int editingMode, String codeName, String localizedDescription, double scalingMultiplier,
                double scalingAddend, String originalMeasurementlUnit, String viewFormat, String textualLimits, String editValue, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages,
                CustomCharSets charsets) {

            Parameter parameter = fromEditMode(editingMode);
            
           
            if (parameter == null) { return null; }

            parameter.locCodeName = codeName.Trim();
            parameter.locLocalizedDescription = localizedDescription.Trim();

            parameter.locScalingMultiplier = scalingMultiplier;
            parameter.locScalingAddend = scalingAddend;
            parameter.setMeasurementUnit(originalMeasurementlUnit);

            parameter.locViewFormat = viewFormat;
            parameter.setLimits(textualLimits, brdFileManager, errorMessages, languages);

            // Goes through setEditValue. A just-created object has no subscribers, so the change
            // notification reaches no one.
            parameter.setEditValue(editValue, charsets);

            return parameter;


        }

       
      /// <summary>
      /// Only checks that offset through offset+numberOfModbusRegisters-1 lies inside registers; it
      /// returns true only when it does. With 10 registers, offset 8 and count 2, last is 9 and it
      /// passes; count 3 gives last 10 and it fails, adding the NumRegisters message with %1 set to
      /// the code name. A count of 0 always passes once offset is valid.
      /// </summary>
      protected bool fromDevice(List<UInt16> registers, int offset, bool Mswf, ErrorUtil errorMessages, Languages languages) {
            if (registers == null) {
                Logger.LogError("registers is null");
                return false;
            }

            if (offset < 0) {
                Logger.LogError("offset < 0");
                return false;
            }

            if (offset >= registers.Count) {
                Logger.LogError("offset >= lenght");
                return false;
            }

            int last = offset + numberOfModbusRegisters - 1;
            if (last >= registers.Count) {
                Logger.LogError("last >= lenght");
                if (errorMessages != null) {
                    String messageStr = null;
                    if (languages != null) {
                        messageStr = languages.getMessage("MessageRead", "NumRegisters");
                        messageStr = messageStr.Replace("%1", locCodeName);
                    }
                    if (messageStr != null) {
                        errorMessages.Add(messageStr);
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Gets as string the parameter name
        /// </summary>
        /// <returns>the parameter name</returns>
        public override String ToString() {
            // Shows the code name, e.g. in lists; after close it returns the empty string.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            return locCodeName;
        }

        /// <summary>
        /// Explicit interface entry that forwards to the protected virtual method, so subclass
        /// overrides also apply through Ilocalized.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            onLanguageChange(brdFileManager, languages, errorMessages);
        }

        /// <summary>
        ///     updates saved value from edit value
        /// </summary>
        public virtual void copyEditToSaved(DeviceConfiguration devConf) {
            // Re-normalizes the edit value with the device configuration's character sets. No
            // event is raised.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

           
            locSavedValue = assignValue(locEditValue, devConf.charSets);
        }

        /// <summary>
        ///     updates edit value from device value
        /// </summary>
        public virtual void copyDeviceToEdit(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

           
            // Goes through setEditValue, so listeners are told when the device value differs from
            // the current edit value.
            setEditValue(locDeviceValue, devConf.charSets);
        }

        /// <summary>
        ///     checks if saved equals to edit value
        /// </summary>
        public virtual bool isSaved() {
            // A closed object reports saved (true), so it never appears to hold unsaved changes.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }

            return String.Compare(locEditValue, locSavedValue) == 0;
        }

        /// <summary>
        ///     checks if parameter has changed
        /// </summary>
        public virtual bool isDifferent() {
            // True when the edit value no longer matches the last value read from the device;
            // false after close.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            return String.Compare(locEditValue, locDeviceValue) != 0;
        }


        /// <summary>
        /// Disabling with setDefault also resets the edit value to the default, raising events if
        /// it differed. Enabling never changes the value.
        /// </summary>
        public virtual void setEnabled(bool value, bool setDefault, DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locEnabled = value;

            if (!value) {

                if (setDefault) {
                    setToDefaultValue(devConf);
                }

            }
        }

        /// <summary>
        ///     gets the enabled state
        /// </summary>
        ///  <returns>the Enabled value. If true, the parameter should be shown, if false it might or not depending of the
        /// current device configuration</returns>
        public bool isEnabled() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            return locEnabled;
        }

        /// <summary>
        ///     indicates if parameter is visible because it has been enabled, or 
        ///     it has not been enabled but it is different from device value
        /// </summary>
        public bool isVisible(bool connected) {
            // Enabled means visible. Disabled and disconnected means hidden. Disabled and
            // connected means visible only while the edit value differs from the device value.
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (locEnabled) return true;

            if (!connected) return false;

            return isDifferent();
        }

        /// <summary>
        ///     updates edit value from default value
        /// </summary>
        public void setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Uses the already normalized default, re-normalized with the configuration's
            // character sets, through setEditValue so changes are reported.
            setEditValue(defaultValue, devConf.charSets);
        }

        /// <summary>
        ///     compares edit value with default
        /// </summary>
        public bool isDefault(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }

            // Plain string comparison of the edit value with the default; a closed object counts
            // as default.
            return String.Compare(locEditValue, locDefaultValue) == 0;
        }

        /// <summary>
        /// Sets a new value from the brd file and restrains it to be within the limits.
        /// Value format must be the same one that it receives assignvalue
        /// </summary>
        public abstract bool setLimits(String limits, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages);

        /// <summary>
        /// Normalizes a textual value into the form stored in the default, saved, edit and device
        /// copies. Every value setter in this class passes through it.
        /// </summary>
        public abstract String assignValue(String value, CustomCharSets charSets);

        public abstract bool isAtMinimumValue();

        public abstract void setToMinimunValue(DeviceConfiguration devConf);

        public abstract void setToMaximumValue(DeviceConfiguration devConf);

        public abstract void setToRandomValue(DeviceConfiguration devConf);



        /// <summary>
        /// One printed line per parameter, unless a subclass overrides it.
        /// </summary>
        public virtual int getNumberOfRequiredLines() {
            return 1;
        }

        /// <summary>
        /// Five columns: code name, description with extension, converted unit, edit value, and an
        /// empty fifth. An index other than 0 returns five null entries.
        /// </summary>
        public virtual String[] getRequiredLines(int index) {
            String[] lineValues = new String[5];
            if (index == 0) {
                lineValues[0] = locCodeName;
                lineValues[1] = localizedDescription;
                lineValues[2] = locConvertedMeasurementlUnit;
                lineValues[3] = locEditValue;
                lineValues[4] = "";
            }
            return lineValues;
        }

        /// <summary>
        /// Opens the subclass-specific editor in the given area and reports progress through the
        /// three callbacks.
        /// </summary>
        public abstract void startEdit(SpecificSettings settings, Languages languages, Form parentForm, Rectangle editArea, KeyEventArgs e, CustomCharSets charSets, IGridEditingRefresh startCallback, IGridEditingRefresh editCallBack, IGridEditingRefresh abortCallBack);

        /// <summary>
        /// Numeric view of the edit value, used where a number is needed.
        /// </summary>
        public abstract Double getValue();
    }

    /// <summary>
    ///     Abstract class to define a numeric parameter
    /// </summary>
    public abstract class GenericNumericParameter : Parameter {
        /// <summary>
        /// Converts a raw register value to its displayed value. Example: multiplier 0.1 and addend
        /// -40 turn 650 into 650 * 0.1 - 40 = 25.
        /// </summary>
        protected double getPCNumericValue(long deviceValue) {
            return (deviceValue * scalingMultiplier) + scalingAddend;
        }

        protected double getPCUInt64Value(UInt64 deviceValue) {
            return (deviceValue * scalingMultiplier) + scalingAddend;
        }

        /// <summary>
        /// Inverse of getPCNumericValue, rounded with Math.Round's default to-even midpoint rule.
        /// With the numbers above, (25 + 40) / 0.1 gives 650.
        /// </summary>
        protected long getDeviceNumericValue(double pcValue) {
            double tmpValue = (pcValue - scalingAddend)/scalingMultiplier;
            return (long) Math.Round(tmpValue);
        }

        /// <summary>
        /// Same inverse as getDeviceNumericValue, but cast to UInt64 for values wider than a long.
        /// </summary>
        protected UInt64 getDeviceUInt64Value(double pcValue) {
            double tmpValue = (pcValue - scalingAddend) / scalingMultiplier;
            return (UInt64)Math.Round(tmpValue);
        }

        /// <summary>
        /// Counts every character after the last '.' of the view format: "0.00" gives 2, while "0."
        /// and "0" give 0.
        /// </summary>
        protected int getNumberOfDecimals() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            if (viewFormat == null) {
                return 0;
            }

            int dotIndex = viewFormat.LastIndexOf(".");
            if (dotIndex < 0) {
                return 0;
            }

            if (dotIndex == viewFormat.Length - 1) {
                return 0;
            }

            return viewFormat.Substring(dotIndex + 1).Length;
        }

        /// <summary>
        /// Ignores parseNumeric's success flag and returns whatever it left in the out value; an
        /// empty edit value gives 0.
        /// </summary>
        public override Double getValue() {
            Double retValue = 0;
            parseNumeric(locEditValue, out retValue);
            return retValue;
        }

        /// <summary>
        /// Null or empty input counts as a valid 0. Parsed numbers are rounded to the format's
        /// decimal count, e.g. "3.14159" with format "0.00" becomes 3.14.
        /// </summary>
        public virtual bool parseNumeric(String value, out double parsedValue) {
            parsedValue = 0;
            if (value == null) {
                value = "";
            }

            if (value.Length == 0) {
                return true;
            }

            if (!NumberUtil.TryParse(value, out parsedValue)) {
                return false;
            }

            parsedValue = Math.Round(parsedValue, getNumberOfDecimals());
            return true;
        }

        /// <summary>
        /// A format starting with "0x" gives zero-padded uppercase hex, one digit per character
        /// after the prefix: "0x0000" and 255 give "0x00FF". Any other format goes to
        /// double.ToString.
        /// </summary>
        public virtual String formatNumeric(double value) {
            if (viewFormat.ToUpper().Trim().StartsWith("0X")) {
                int numberOfChars = viewFormat.Trim().Length - 2;
                return "0x" + ((UInt64)value).ToString("X" + numberOfChars.ToString());
            }
            return value.ToString(viewFormat);
        }

        /// <summary>
        /// Trims the limits, then strips one leading '[' and one trailing ']'; inner spaces stay,
        /// so " [10 ] " becomes "10 ". A null value is left as is, and the method returns true in
        /// every case.
        /// </summary>
        protected virtual bool setLimits(ref String limits, BrdFileManager brdFileManager, Languages languages) {
            if (limits == null) {
                return true;
            }

            limits = limits.Trim();
            if (limits.StartsWith("[")) {
                limits = limits.Substring(1);
            }
            if (limits.EndsWith("]")) {
                limits = limits.Substring(0, limits.Length - 1);
            }

            return true;
        }
    }


}
