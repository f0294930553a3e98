/*
 * Holds the Parameter objects of one board-file section and forwards localization, edit-state and
 * value commands to each of them, combining boolean answers as all or any. readFromDevice and
 * writeToDevice first collect matching parameters into ModbusTasks. They then move each task's
 * register block in one Modbus call and walk the block register by register, handing each register
 * that starts a parameter to that parameter's IConvertReadWrite conversion. Writes are limited to
 * the current access level and are retried parameter by parameter when a block write fails. After
 * close the list is emptied, and every member logs an error and returns a fallback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BoardPrg4.GenericBiz;
using BoardPrg4.Properties;
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.UI;

namespace BoardPrg4.Biz
{
    public class Parameters : List<Parameter>, Ilocalized, IEditableItem, IValue, IDataReadWrite
    {
        /// <summary>
        /// Set once by close(); every member checks it first.
        /// </summary>
        private bool locClosing;

        const string ERR_OBJECT_CLOSED = "'Parameters' object already closed";

        public Parameters()
        {
            locClosing = false;
        }

        public void close()
        {
            // A repeated close is only logged and changes nothing.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            this.Clear();
        }

        /// <summary>
        /// Hides the List indexer only when called through a Parameters reference. Out-of-range
        /// indexes are logged and return null instead of throwing.
        /// </summary>
        new public Parameter this[int index]
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }
                if (index < 0) { Logger.LogError("index less than zero"); return null; }
                if (index >= this.Count) { Logger.LogError("index higher then size"); return null; }
                return base[index];
            }
        }

        public Parameter this[string paramID]
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }
                // Linear, case-insensitive search on codeName. The first match wins, and the
                // result is null if none matches.
                foreach (Parameter par in this)
                {
                    if (String.Compare(par.codeName, paramID, true) == 0)
                    {
                        return par;
                    }
                }
                return null;
            }
        }

        public static Parameters fromBrdFile(string section, BrdFileManager brdFileManager, CustomCharSets charSets, HidingOperations hidings, ErrorUtil errorMessages, Languages languages)
        {
            // A missing manager yields null, while a missing section yields an empty list.
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            Parameters paralst = new Parameters();
            BrdFileSection secSource = brdFileManager.getSection(section, false, errorMessages, languages);
            if (secSource == null)
            {
                return paralst;
            }
            foreach (BrdFileEntry filEn in secSource.Values)
            {
                // Entries that don't produce a Parameter are skipped, and list order follows the
                // section's entries.
                Parameter par = Parameter.fromBrdFile(section, filEn.key, brdFileManager, errorMessages, languages, charSets, hidings) as Parameter;
                if (par != null)
                {
                    paralst.Add(par);
                }
            }
            return paralst;
        }

        private void getMessages(bool checkProtectionLevel, ProtectionLevel currentLevel, bool onlyModified, ref ModbusTasks modbusTasks)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            if (modbusTasks == null) { Logger.LogError("modbusTasks is null"); return; }
            // The task list is cleared first, so each call rebuilds it from scratch.
            modbusTasks.Clear();
            foreach (Parameter par in this)
            {
                // A parameter is taken when the level check is off or its protectionLevel doesn't
                // exceed currentLevel. If onlyModified is set, it must also differ from the device
                // value.
                if (!checkProtectionLevel || par.protectionLevel <= currentLevel)
                {
                    if (!onlyModified || par.isDifferent())
                    {
                        // A task is added for each selected parameter. The transfer loops treat a
                        // task as a register range that can hold several parameters through
                        // mTask.items.
                        modbusTasks.Add(new ModbusTask(par.firstModbusRegister, par.numberOfModbusRegisters, par));
                    }
                }
            }
        }

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((Ilocalized)par).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }

        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((IEditableItem)par).copyEditToSaved(devConf);
            }
        }
        
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((IEditableItem)par).copyDeviceToEdit(devConf);
            }
        }
        
        bool IEditableItem.isSaved()
        {
            // Every parameter must be saved. An empty list counts as saved, and a closed one
            // reports true.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return true; }
            foreach (Parameter par in this) { if (!((IEditableItem)par).isSaved()) { return false; } }
            return true;
        }

        bool IEditableItem.isDifferent()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return true; }
            // True as soon as any parameter differs; an empty list gives false.
            foreach (Parameter par in this) { if (((IEditableItem)par).isDifferent()) { return true; } }
            return false;
        }
        
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((IEditableItem)par).setEnabled(value, setDefault, devConf);
            }
        }

        bool IEditableItem.isEnabled()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }
            // Enabled if any parameter is; isVisible below uses the same any rule.
            foreach (Parameter par in this) { if (((IEditableItem)par).isEnabled()) { return true; } }
            return false;
        }
        
        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }
            foreach (Parameter par in this) { if (((IEditableItem)par).isVisible(connected)) { return true; } }
            return false;
        }

        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((IValue)par).setToDefaultValue(devConf);
            }
        }

        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((IValue)par).setToMinimunValue(devConf);
            }
        }
        
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((IValue)par).setToMaximumValue(devConf);
            }
        }
        
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                ((IValue)par).setToRandomValue(devConf);
            }
        }
        
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return true; }
            bool bRes = true;
            // All parameters must be default. Once one is not, && stops calling isDefault on the
            // rest. An empty list gives true.
            foreach (Parameter par in this) { bRes = bRes && ((IValue)par).isDefault(devConf); }
            return bRes;
        }

        public void checkHigherPasswordLevel(ref ProtectionLevel level, bool onlyModified)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            foreach (Parameter par in this)
            {
                // Raises level to the highest protectionLevel among the considered parameters and
                // never lowers it. Level 1 with parameters at 0, 2 and 3 ends at 3.
                if (!onlyModified || par.isDifferent())
                {
                    if (level < par.protectionLevel)
                    {
                        level = par.protectionLevel;
                    }
                }
            }
        }

        public void getDifferences(DeviceConfiguration devConf, Languages languages, ListWithClose<DataReadWriteDifference> differences)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            if (devConf == null) { Logger.LogError("devConf is null"); return; }
            if (differences == null) { Logger.LogError("differences is null"); return; }
            foreach (Parameter par in this)
            {
                if (par.isDifferent())
                {
                    // Each differing parameter adds "codeName - description" with its device and
                    // edit values.
                    DataReadWriteDifference dif = new DataReadWriteDifference(par.codeName + " - " + (par.localizedDescription), par.deviceValue, par.editValue);
                    differences.Add(dif);
                }
            }
        }

        public IDataReadWriteResult readFromDevice(bool onlyModified, string messagekey, CommWrapper commWrapper, DeviceConfiguration devConf, ProgressDelegate progressCallback, CommWrapper.AskForStringPassword passwordCallback, ErrorUtil errorMessages, Languages languages, ref object auxObject)
        {
            auxObject = null;
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return IDataReadWriteResult.error; }
            if (commWrapper == null)
            {
                Logger.LogError("commWrapper is null");
                return IDataReadWriteResult.error;
            }
            IDataReadWriteResult res = IDataReadWriteResult.ok;
            ModbusTasks modbusTasks = new ModbusTasks(devConf.modbusMaxNumberOfRegs, false);
            // Reads pass false, so protection level doesn't restrict which parameters are read.
            getMessages(false, devConf.accessLevel, onlyModified, ref modbusTasks);
            // The progress callback is shown with the task count and updated with the 1-based task
            // number. A true return from an update means abort.
            if (progressCallback != null) { progressCallback(ProgressAction.show, messagekey, 0, modbusTasks.Count, 0); }
            for (int i = 0; i < modbusTasks.Count; ++i)
            {
                if (progressCallback != null)
                {
                    if (progressCallback(ProgressAction.update, null, 0, 0, i + 1))
                    {
                        res = IDataReadWriteResult.abort;
                        break;
                    }
                }
                ModbusTask mTask = modbusTasks[i];
                int offset;
                ModbusInformation modInfo;
                UInt16 realRegNumber;
                List<UInt16> lstRegs = new List<UInt16>();
                // The task's first register is mapped to the register number actually sent to the
                // device.
                ModBusProtocol.getRealRegisterNumber(mTask.firstRegister, out modInfo, out realRegNumber);
                if (commWrapper.ReadHoldingRegisters(realRegNumber, (UInt16)mTask.numberOfRegisters, lstRegs) != ModbusExceptionCode.ModbusOk)
                {
                    // A failed read marks the result as an error, but the remaining tasks are
                    // still read.
                    res = IDataReadWriteResult.error;
                }
                else
                {
                    offset = 0;
                    // Walks the block: a parameter starting at firstRegister + offset converts its
                    // registers, and the loop relies on that conversion advancing offset. A
                    // register where no parameter starts is skipped by one. For a task at 100 with
                    // 4 registers, A at 100 using 2 and B at 103, offset goes 0 to 2 (A), 2 to 3
                    // (gap) and 3 to 4 (B).
                    while (offset < mTask.numberOfRegisters)
                    {
                        if (progressCallback != null)
                        {
                            if (progressCallback(ProgressAction.update, null, 0, 0, i + 1))
                            {
                                res = IDataReadWriteResult.abort;
                                break;
                            }
                        }
                        int currentRegister = mTask.firstRegister + offset;
                        bool found = false;
                        foreach (Parameter par in this)
                        {
                            if (par.firstModbusRegister == currentRegister)
                            {
                                ((IConvertReadWrite)par).fromDevice(lstRegs, ref offset, devConf.modbusMSWF, devConf.charSets, devConf.configurableUnits, errorMessages, languages);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            offset++;
                        }
                    }
                    // An abort inside the walk only leaves the while loop; this break also ends
                    // the task loop.
                    if (res == IDataReadWriteResult.abort) { break; }
                }
            }
            // The progress display is hidden on every path past the initial checks, including
            // abort and error.
            if (progressCallback != null) { progressCallback(ProgressAction.hide, null, 0, 0, 0); }
            return res;
        }

        public IDataReadWriteResult writeToDevice(bool onlyModified, string messagekey, CommWrapper commWrapper, DeviceConfiguration devConf, ProgressDelegate progressCallback, CommWrapper.AskForStringPassword passwordCallback, ErrorUtil errorMessages, Languages languages, ref object auxObject)
        {
            auxObject = null;
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return IDataReadWriteResult.error; }
            if (commWrapper == null)
            {
                Logger.LogError("commWrapper is null");
                return IDataReadWriteResult.error;
            }
            IDataReadWriteResult res = IDataReadWriteResult.ok;
            ModbusTasks modbusTasks = new ModbusTasks(devConf.modbusMaxNumberOfRegs, true);
            // Writes pass true, so parameters above devConf.accessLevel are left out.
            getMessages(true, devConf.accessLevel, onlyModified, ref modbusTasks);
            if (progressCallback != null) { progressCallback(ProgressAction.show, messagekey, 0, modbusTasks.Count, 0); }
            for (int i = 0; i < modbusTasks.Count; ++i)
            {
                if (progressCallback != null)
                {
                    if (progressCallback(ProgressAction.update, null, 0, 0, i + 1))
                    {
                        res = IDataReadWriteResult.abort;
                        break;
                    }
                }
                ModbusTask mTask = modbusTasks[i];
                int offset;
                ModbusInformation modInfo;
                UInt16 realRegNumber;
                List<UInt16> lstRegs = new List<UInt16>();
                offset = 0;
                // Builds the outgoing register list by letting each parameter that starts at the
                // current register append its encoding. Unmatched registers only move offset by
                // one.
                while (offset < mTask.numberOfRegisters)
                {
                    if (progressCallback != null)
                    {
                        if (progressCallback(ProgressAction.update, null, 0, 0, i + 1))
                        {
                            res = IDataReadWriteResult.abort;
                            break;
                        }
                    }
                    int currentRegister = mTask.firstRegister + offset;
                    bool found = false;
                    foreach(Parameter par in this)
                    {
                        if(par.firstModbusRegister == currentRegister)
                        {
                            ((IConvertReadWrite)par).toDevice(lstRegs, ref offset, devConf.modbusMSWF, devConf.charSets, errorMessages, languages);
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        offset++;
                    }
                }
                // An abort during encoding stops before anything from this task is sent.
                if (res == IDataReadWriteResult.abort) { break; }
                ModBusProtocol.getRealRegisterNumber(mTask.firstRegister, out modInfo, out realRegNumber);
                // The whole block is sent in one call, with devConf and passwordCallback passed to
                // the login variant.
                if (commWrapper.presetHoldingRegistersWithLogin(devConf, passwordCallback, realRegNumber, (UInt16)mTask.numberOfRegisters, lstRegs) != ModbusExceptionCode.ModbusOk)
                {
                    // On a block failure, each parameter of the task is re-encoded into a fresh
                    // list from offset 0 and written alone at its own real register, so one
                    // rejected parameter doesn't stop the others. If every single write succeeds,
                    // the result is unchanged.
                    foreach (Parameter par in mTask.items)
                    {
                        lstRegs.Clear();
                        offset = 0;
                        ((IConvertReadWrite)par).toDevice(lstRegs, ref offset, devConf.modbusMSWF, devConf.charSets, errorMessages, languages);
                        ModBusProtocol.getRealRegisterNumber(par.firstModbusRegister, out modInfo, out realRegNumber);
                        ModbusExceptionCode errCode = commWrapper.presetHoldingRegistersWithLogin(devConf, passwordCallback, realRegNumber, (UInt16)par.numberOfModbusRegisters, lstRegs);
                        if (errCode != ModbusExceptionCode.ModbusOk)
                        {
                            res = IDataReadWriteResult.error;
                            if (errorMessages != null)
                            {
                                // The English text is the fallback when no Languages is given. %1
                                // gets the Modbus error code and %2 the parameter's codeName.
                                string sMsgError = "Error '%1' in writing parameter '%2'";
                                if (languages != null)
                                {
                                    sMsgError = languages.getMessage("Result", "ErrorTransmitParam");
                                }
                                sMsgError = sMsgError.Replace("%1", errCode.ToString()).Replace("%2", par.codeName);
                                errorMessages.Add(sMsgError);
                            }
                        }
                    }                    
                }
            }
            // As in readFromDevice, the progress display is hidden whether the loop finished,
            // aborted or hit errors.
            if (progressCallback != null) { progressCallback(ProgressAction.hide, null, 0, 0, 0); }
            return res;
        }
    }
}
