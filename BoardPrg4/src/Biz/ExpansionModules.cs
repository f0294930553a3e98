/*
 * Collects up to six expansion-related Parameter objects named in the board file's "EXPANSIONS"
 * section and shows them in one "Expansion" menu. fromBrdFile maps each section key to a slot and
 * looks up the parameter by the code name given in the entry's value. updateMenu later rebuilds
 * that menu with only the parameters that are currently visible. The IValue and IEditableItem
 * members forward to each filled slot and skip empty ones, while the enabled state is kept here in
 * locEnabled rather than taken from the parameters. After close() the guarded members log and
 * return a neutral value.
 */
using System;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz {
    public class ExpansionModules : IValue, IEditableItem {
        private bool locClosing;
        /// <summary>
        /// A slot stays null when the section lacks its key, and every member below checks for null
        /// before using it.
        /// </summary>
        private Parameter locCanForExpansions;
        private Parameter locNumberOfDitels;
        private Parameter locNumberOfDivits;
        private Parameter locNumberOfDitemps;
        private Parameter locNumberOfDanouts;
        private Parameter locNumberOfDipros;
        private IO_ContainerMenu locMenu;
        private bool locEnabled; // true if edit is allowed
        private const string ERR_OBJECT_CLOSED = "'ExpansionModules' object already closed";
        /// <summary>
        /// Private, so fromBrdFile is the only way to get an instance, and it always sets locMenu
        /// before returning one.
        /// </summary>
        private ExpansionModules() {
            locClosing = false;
            locCanForExpansions = null;
            locNumberOfDitels = null;
            locNumberOfDivits = null;
            locNumberOfDitemps = null;
            locNumberOfDanouts = null;
            locNumberOfDipros = null;
            locMenu = null;
            locEnabled = true; // true if edit is allowed
        }
        /// <summary>
        /// The parameters are only dropped, not closed, because they are taken from the Parameters
        /// collection passed to fromBrdFile; only the menu built here is closed. A second call logs
        /// and returns.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locMenu.close();
            locMenu = null;
            locCanForExpansions = null;
            locNumberOfDitels = null;
            locNumberOfDivits = null;
            locNumberOfDitemps = null;
            locNumberOfDanouts = null;
            locNumberOfDipros = null;
        }
        public Parameter canForExpansions {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locCanForExpansions;
            }
        }
        public Parameter numberOfDitels {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locNumberOfDitels;
            }
        }
        public Parameter numberOfDivits {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locNumberOfDivits;
            }
        }
        public Parameter numberOfDitemps {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locNumberOfDitemps;
            }
        }
        public Parameter numberOfDanouts {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locNumberOfDanouts;
            }
        }
        public Parameter numberOfDipros {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locNumberOfDipros;
            }
        }
        /// <summary>
        /// Returns null when brdFileManager or parameters is null, and also as soon as any entry is
        /// malformed, so a partly read section never yields an object. A missing section yields an
        /// object whose menu holds no parameters.
        /// </summary>
        public static ExpansionModules fromBrdFile(BrdFileManager brdFileManager, Parameters parameters, ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (parameters == null) {
                Logger.LogError("parameters is null");
                return null;
            }
            ExpansionModules res = new ExpansionModules();
            BrdFileSection section = brdFileManager.getSection("EXPANSIONS", false, errorMessages, languages);
            if (section != null) {
                // Every entry must name a known key and a known parameter, and entries are checked
                // in the order the section's Values enumerate them.
                foreach (BrdFileEntry entry in section.Values) {
                    string value = entry.value;
                    string errorString = "";
                    // The "WrongKeyValue" message is prepared before the checks because each
                    // failure below reports it: %1 is the key, %2 the section name and %3 the raw
                    // value. If formatting throws, the exception is swallowed and errorString
                    // stays empty.
                    try {
                        errorString = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "EXPANSIONS").Replace("%3", StringUtil.notNull(value));
                    } catch (Exception) {
                    }
                    if (value == null) {
                        if (errorMessages != null) errorMessages.Add(errorString);
                        return null;
                    }
                    // Only the first comma-separated field is used, trimmed: a value "Abc , 5"
                    // looks up the parameter named "Abc", and later fields are ignored here.
                    string[] values = value.Split(',');
                    if (values.Length < 1) {
                        if (errorMessages != null) errorMessages.Add(errorString);
                        return null;
                    }
                    string parameterCodeName = values[0].Trim();
                    Parameter parameter = parameters[parameterCodeName];
                    // An unknown code name fails the whole section, not just this entry.
                    if (parameter == null) {
                        if (errorMessages != null) errorMessages.Add(errorString);
                        return null;
                    }
                    // Keys are matched case-sensitively. "NumberOfDpro" and "NumberOfDipro" fill
                    // the same slot, so if both appear, the one enumerated later wins. Any other
                    // key is rejected as an error.
                    switch (entry.key) {
                        case "CanForExpansion":
                            res.locCanForExpansions = parameter;
                            break;
                        case "NumberOfDitels":
                            res.locNumberOfDitels = parameter;
                            break;
                        case "NumberOfDitemp":
                            res.locNumberOfDitemps = parameter;
                            break;
                        case "NumberOfDivit":
                            res.locNumberOfDivits = parameter;
                            break;
                        case "NumberOfDanout":
                            res.locNumberOfDanouts = parameter;
                            break;
                        case "NumberOfDpro":
                        case "NumberOfDipro":
                            res.locNumberOfDipros = parameter;
                            break;
                        default:
                            if (errorMessages != null) errorMessages.Add(errorString);
                            return null;
                    }
                }
            }
            // The menu starts with the filled slots in a fixed order: canForExpansions, then
            // ditels, divits, ditemps, danouts and dipros. updateMenu and the forwarding methods
            // use the same order.
            res.locMenu = new IO_ContainerMenu("Expansion", brdFileManager, errorMessages, languages);
            if (res.locCanForExpansions != null) res.locMenu.parameters.Add(res.locCanForExpansions);
            if (res.locNumberOfDitels != null) res.locMenu.parameters.Add(res.locNumberOfDitels);
            if (res.locNumberOfDivits != null) res.locMenu.parameters.Add(res.locNumberOfDivits);
            if (res.locNumberOfDitemps != null) res.locMenu.parameters.Add(res.locNumberOfDitemps);
            if (res.locNumberOfDanouts != null) res.locMenu.parameters.Add(res.locNumberOfDanouts);
            if (res.locNumberOfDipros != null) res.locMenu.parameters.Add(res.locNumberOfDipros);
            return res;
        }
        /// <summary>
        /// Clears and refills the same menu object on every call, so a parameter drops out while
        /// its isVisible(connected) is false and comes back once it turns true.
        /// </summary>
        public IO_ContainerMenu updateMenu(CustomCharSets charSets, bool connected) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            locMenu.parameters.Clear();
            if ((locCanForExpansions != null) && (((IEditableItem)locCanForExpansions).isVisible(connected))) locMenu.parameters.Add(locCanForExpansions);
            if ((locNumberOfDitels != null) && (((IEditableItem)locNumberOfDitels).isVisible(connected))) locMenu.parameters.Add(locNumberOfDitels);
            if ((locNumberOfDivits != null) && (((IEditableItem)locNumberOfDivits).isVisible(connected))) locMenu.parameters.Add(locNumberOfDivits);
            if ((locNumberOfDitemps != null) && (((IEditableItem)locNumberOfDitemps).isVisible(connected))) locMenu.parameters.Add(locNumberOfDitemps);
            if ((locNumberOfDanouts != null) && (((IEditableItem)locNumberOfDanouts).isVisible(connected))) locMenu.parameters.Add(locNumberOfDanouts);
            if ((locNumberOfDipros != null) && (((IEditableItem)locNumberOfDipros).isVisible(connected))) locMenu.parameters.Add(locNumberOfDipros);
            return locMenu;
        }
        /// <summary>
        /// Returns the menu's localized description, so the text follows whatever language the
        /// "Expansion" menu currently holds.
        /// </summary>
        public override string ToString() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locMenu.localizedDescription;
        }
        /// <summary>
        /// Filled slots are reset in the fixed menu order and null slots are skipped. The minimum,
        /// maximum and random setters below follow the same pattern.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locCanForExpansions != null) ((IValue)locCanForExpansions).setToDefaultValue(devConf);
            if (locNumberOfDitels != null) ((IValue)locNumberOfDitels).setToDefaultValue(devConf);
            if (locNumberOfDivits != null) ((IValue)locNumberOfDivits).setToDefaultValue(devConf);
            if (locNumberOfDitemps != null) ((IValue)locNumberOfDitemps).setToDefaultValue(devConf);
            if (locNumberOfDanouts != null) ((IValue)locNumberOfDanouts).setToDefaultValue(devConf);
            if (locNumberOfDipros != null) ((IValue)locNumberOfDipros).setToDefaultValue(devConf);
        }
        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locCanForExpansions != null) ((IValue)locCanForExpansions).setToMinimunValue(devConf);
            if (locNumberOfDitels != null) ((IValue)locNumberOfDitels).setToMinimunValue(devConf);
            if (locNumberOfDivits != null) ((IValue)locNumberOfDivits).setToMinimunValue(devConf);
            if (locNumberOfDitemps != null) ((IValue)locNumberOfDitemps).setToMinimunValue(devConf);
            if (locNumberOfDanouts != null) ((IValue)locNumberOfDanouts).setToMinimunValue(devConf);
            if (locNumberOfDipros != null) ((IValue)locNumberOfDipros).setToMinimunValue(devConf);
        }
        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locCanForExpansions != null) ((IValue)locCanForExpansions).setToMaximumValue(devConf);
            if (locNumberOfDitels != null) ((IValue)locNumberOfDitels).setToMaximumValue(devConf);
            if (locNumberOfDivits != null) ((IValue)locNumberOfDivits).setToMaximumValue(devConf);
            if (locNumberOfDitemps != null) ((IValue)locNumberOfDitemps).setToMaximumValue(devConf);
            if (locNumberOfDanouts != null) ((IValue)locNumberOfDanouts).setToMaximumValue(devConf);
            if (locNumberOfDipros != null) ((IValue)locNumberOfDipros).setToMaximumValue(devConf);
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locCanForExpansions != null) ((IValue)locCanForExpansions).setToRandomValue(devConf);
            if (locNumberOfDitels != null) ((IValue)locNumberOfDitels).setToRandomValue(devConf);
            if (locNumberOfDivits != null) ((IValue)locNumberOfDivits).setToRandomValue(devConf);
            if (locNumberOfDitemps != null) ((IValue)locNumberOfDitemps).setToRandomValue(devConf);
            if (locNumberOfDanouts != null) ((IValue)locNumberOfDanouts).setToRandomValue(devConf);
            if (locNumberOfDipros != null) ((IValue)locNumberOfDipros).setToRandomValue(devConf);
        }
        /// <summary>
        /// True when every filled slot is at its default; with no slot filled it is true.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            if ((locCanForExpansions != null) && (((IValue)locCanForExpansions).isDefault(devConf) == false)) return false;
            if ((locNumberOfDitels != null) && (((IValue)locNumberOfDitels).isDefault(devConf) == false)) return false;
            if ((locNumberOfDivits != null) && (((IValue)locNumberOfDivits).isDefault(devConf) == false)) return false;
            if ((locNumberOfDitemps != null) && (((IValue)locNumberOfDitemps).isDefault(devConf) == false)) return false;
            if ((locNumberOfDanouts != null) && (((IValue)locNumberOfDanouts).isDefault(devConf) == false)) return false;
            if ((locNumberOfDipros != null) && (((IValue)locNumberOfDipros).isDefault(devConf) == false)) return false;
            return true;
        }
        /// <summary>
        /// Each filled slot performs its own copy; the copy-device-to-edit method below works the
        /// same way, and neither touches locEnabled.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locCanForExpansions != null) ((IEditableItem)locCanForExpansions).copyEditToSaved(devConf);
            if (locNumberOfDitels != null) ((IEditableItem)locNumberOfDitels).copyEditToSaved(devConf);
            if (locNumberOfDivits != null) ((IEditableItem)locNumberOfDivits).copyEditToSaved(devConf);
            if (locNumberOfDitemps != null) ((IEditableItem)locNumberOfDitemps).copyEditToSaved(devConf);
            if (locNumberOfDanouts != null) ((IEditableItem)locNumberOfDanouts).copyEditToSaved(devConf);
            if (locNumberOfDipros != null) ((IEditableItem)locNumberOfDipros).copyEditToSaved(devConf);
        }
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locCanForExpansions != null) ((IEditableItem)locCanForExpansions).copyDeviceToEdit(devConf);
            if (locNumberOfDitels != null) ((IEditableItem)locNumberOfDitels).copyDeviceToEdit(devConf);
            if (locNumberOfDivits != null) ((IEditableItem)locNumberOfDivits).copyDeviceToEdit(devConf);
            if (locNumberOfDitemps != null) ((IEditableItem)locNumberOfDitemps).copyDeviceToEdit(devConf);
            if (locNumberOfDanouts != null) ((IEditableItem)locNumberOfDanouts).copyDeviceToEdit(devConf);
            if (locNumberOfDipros != null) ((IEditableItem)locNumberOfDipros).copyDeviceToEdit(devConf);
        }
        /// <summary>
        /// Once closed this returns true, where the other queries return false. Otherwise it
        /// returns false as soon as one filled slot reports unsaved.
        /// </summary>
        bool IEditableItem.isSaved() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }
            if ((locCanForExpansions != null) && (((IEditableItem)locCanForExpansions).isSaved() == false)) return false;
            if ((locNumberOfDitels != null) && (((IEditableItem)locNumberOfDitels).isSaved() == false)) return false;
            if ((locNumberOfDivits != null) && (((IEditableItem)locNumberOfDivits).isSaved() == false)) return false;
            if ((locNumberOfDitemps != null) && (((IEditableItem)locNumberOfDitemps).isSaved() == false)) return false;
            if ((locNumberOfDanouts != null) && (((IEditableItem)locNumberOfDanouts).isSaved() == false)) return false;
            if ((locNumberOfDipros != null) && (((IEditableItem)locNumberOfDipros).isSaved() == false)) return false;
            return true;
        }
        /// <summary>
        /// True if any filled slot reports isDifferent; isVisible relies on this to keep a disabled
        /// object shown while connected.
        /// </summary>
        bool IEditableItem.isDifferent() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            if ((locCanForExpansions != null) && (((IEditableItem)locCanForExpansions).isDifferent())) return true;
            if ((locNumberOfDitels != null) && (((IEditableItem)locNumberOfDitels).isDifferent())) return true;
            if ((locNumberOfDivits != null) && (((IEditableItem)locNumberOfDivits).isDifferent())) return true;
            if ((locNumberOfDitemps != null) && (((IEditableItem)locNumberOfDitemps).isDifferent())) return true;
            if ((locNumberOfDanouts != null) && (((IEditableItem)locNumberOfDanouts).isDifferent())) return true;
            if ((locNumberOfDipros != null) && (((IEditableItem)locNumberOfDipros).isDifferent())) return true;
            return false;
        }
        /// <summary>
        /// Only the local flag changes; nothing is forwarded to the parameters' own enabled state.
        /// Disabling with setDefault resets every filled slot through setToDefaultValue, and
        /// enabling leaves the values as they are.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locEnabled = value;
            if (value == false) {
                if (setDefault) ((IValue)this).setToDefaultValue(devConf);
            }
        }
        /// <summary>
        /// Reflects only locEnabled; the parameters' own isEnabled results are not consulted.
        /// </summary>
        bool IEditableItem.isEnabled() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }
        /// <summary>
        /// Enabled means always visible. Disabled and disconnected means hidden. Disabled and
        /// connected means shown only while some filled slot reports isDifferent.
        /// </summary>
        bool IEditableItem.isVisible(bool connected) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            if (locEnabled) return true; // the user can edit it
            if (connected == false) return false;
            // the user cannot edit it, the device is connected
            return ((IEditableItem)this).isDifferent();
        }
    }
}
