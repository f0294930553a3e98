/*
 * Handles the traffic between the form and the selected device over locCommWrapper. It queues
 * background polls of the access level and serial number and applies their answers, and it sends
 * access codes. It reads and writes configuration or counter data as a fixed chain of components,
 * sets the device clock, flashes a language file and reacts to connection events. Bulk operations
 * disable the menu buttons, auto-update and background messages first and restore them afterwards.
 * writeToDevice calls readFromDevice as a read-back, and SendAccessCode refreshes
 * locSelectedDeviceConf.accessLevel, which the write's password loop re-checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.UI
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Queues background reads whose answers come back later through the given handlers, not as
		/// return values. The Modbus table is chosen from the mapped register type: input registers
		/// use ReadInputRegisters and everything else uses ReadHoldingRegisters. Nothing is queued
		/// when no device configuration is selected.
		/// </summary>
		private void addBackGroundMessages()
		{
			// Once the form is closing, the method only logs and returns, so no new requests are
			// queued.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			bool readAccessLevel = false;
			if (locSelectedDeviceConf != null)
			{
				if (locSelectedDeviceConf.accessLevelReg >= 0)
				{
					ModbusInformation regType;
					ushort modbusReg;
					// Splits the configuration's combined register number into a Modbus table type
					// and an address within that table; the read call below is chosen from the
					// type.
					ModBusProtocol.getRealRegisterNumber(locSelectedDeviceConf.accessLevelReg, out regType, out modbusReg);
					if (regType == ModbusInformation.InputRegister)
					{
						locCommWrapper.ReadInputRegisters(modbusReg, 1, 1, 1000, new CommWrapper.BackgroundReceivedEventHandler(onAccessLevelReceived));
					} 
					else
					{
						locCommWrapper.ReadHoldingRegisters(modbusReg, 1, 3, 1000, new CommWrapper.BackgroundReceivedEventHandler(onAccessLevelReceived));
					}
					readAccessLevel = true;
				}
				if (locSelectedDeviceConf.serialNumberFirstRegister >= 0)
				{
					ModbusInformation regType;
					ushort modbusReg;
					ModBusProtocol.getRealRegisterNumber(locSelectedDeviceConf.serialNumberFirstRegister, out regType, out modbusReg);
					if (regType == ModbusInformation.InputRegister)
					{
						locCommWrapper.ReadInputRegisters(modbusReg, (ushort) locSelectedDeviceConf.serialNumberNumRegisters, 1, 1000, new CommWrapper.BackgroundReceivedEventHandler(onSerialNumberReceived));
					}
					else
					{
						locCommWrapper.ReadHoldingRegisters(modbusReg, (ushort) locSelectedDeviceConf.serialNumberNumRegisters, 1, 1000, new CommWrapper.BackgroundReceivedEventHandler(onSerialNumberReceived));
					}
					// The flag is also set by the serial-number read, so it only records that at
					// least one background read was queued.
					readAccessLevel = true;
				}
				// When neither register is configured, a single input register is still polled
				// with no handler, so its answer is dropped.
				if (!readAccessLevel)
				{
					locCommWrapper.ReadInputRegisters(1,1,1,1000,null);
				}
			}

		}

		/// <summary>
		/// Applies a polled access level. Failed answers are ignored. The combined register number
		/// is rebuilt from the opcode and first address so that an answer for another register is
		/// logged and discarded.
		/// </summary>
		private void onAccessLevelReceived(ModbusAnswer answer)
		{
			if (answer.ExceptionCode != ModbusExceptionCode.ModbusOk)
				return;

			int completeReg = ModBusProtocol.getCompleteRegisterNumber(ModBusProtocol.getRegisterType(answer.Opcode), answer.FirstItem);
			if (locSelectedDeviceConf.accessLevelReg != completeReg)
			{
				Logger.LogError("register not correct");
				return;
			}

			// The cast through byte keeps only the low byte, e.g. a register value 0x0102 becomes
			// level 0x02.
			ProtectionLevel value = (ProtectionLevel) (byte) answer.NumericItems[0];
			// The UI is redrawn only when the level actually changes, not on every poll.
			if (locSelectedDeviceConf.accessLevel != value)
			{
				locSelectedDeviceConf.accessLevel = value;
				updateUI();
			}

		}

		/// <summary>
		/// Applies a polled serial number after the same success and register checks as the
		/// access-level handler, turning the configured number of registers from index 0 into a hex
		/// string.
		/// </summary>
		private void onSerialNumberReceived(ModbusAnswer answer)
		{
			if (answer.ExceptionCode != ModbusExceptionCode.ModbusOk)
				return;

			int completeReg = ModBusProtocol.getCompleteRegisterNumber(ModBusProtocol.getRegisterType(answer.Opcode), answer.FirstItem);
			if (locSelectedDeviceConf.serialNumberFirstRegister != completeReg)
			{
				Logger.LogError("register not correct");
				return;
			}
			int numRegs = locSelectedDeviceConf.serialNumberNumRegisters;
			string serial = ModBusProtocol.registersToHexString(answer.NumericItems, 0, numRegs, true);
			// serialNumber must be non-null here because Equals is called on it.
			if (!locSelectedDeviceConf.serialNumber.Equals(serial))
			{
				// An empty previous serial means this is the first read after connecting. A
				// non-empty, different serial triggers re-detection, which is queued on
				// locAsyncTask instead of running inside the answer handler.
				bool notEmpty = locSelectedDeviceConf.serialNumber.Length > 0;
				locSelectedDeviceConf.serialNumber = serial;
				updateStatusBar();
				if (notEmpty)
				{
					//connection changed to other unit?
					locAsyncTask.AddTask(onSerialNumberChanged, null);
				}
			}

		}

		/// <summary>
		/// Repeats autoDetect while it asks for another pass. The abort flag is cleared before the
		/// loop so a stale abort does not end it at once, and cleared again afterwards so it does
		/// not affect later operations.
		/// </summary>
		private void onSerialNumberChanged(object argument)
		{
			bool connected = false;
			bool again = true;
			locCommWrapper.abort = false;
			while (again)
			{
				autoDetect(false,out connected, out again, ConnectMode.standard);
				if (locCommWrapper.abort)
				{
					again = false;
				}
			}
			locCommWrapper.abort = false;
		}

		/// <summary>
		/// Writes the code to the access-code holding register through the login-aware preset, then
		/// reads the access-level register back to refresh accessLevel. Buttons are disabled and a
		/// status message is pushed for the whole call. Both are undone on every path because the
		/// method has no early return.
		/// </summary>
		private bool SendAccessCode(ushort code)
		{
			bool result = false;
			disableMenuButtons();
			locStatusMessages.push("MessageStatus#SendingAccesscode");

			ModbusInformation regType;
			ushort modbusReg;

			ModBusProtocol.getRealRegisterNumber(locSelectedDeviceConf.accessCodeReg, out regType, out modbusReg);
			List<ushort> dataSend = new List<ushort>();
			dataSend.Add(code);
			// The result depends only on the write; a failed read-back leaves accessLevel
			// unchanged but still counts as success.
			result = (locCommWrapper.presetHoldingRegistersWithLogin(locSelectedDeviceConf, AskForStringPassword, modbusReg, 1, dataSend, 3) == ModbusExceptionCode.ModbusOk);
			//now always read back
			if (result && locSelectedDeviceConf.accessLevelReg >= 0)
			{
				ModBusProtocol.getRealRegisterNumber(locSelectedDeviceConf.accessLevelReg, out regType, out modbusReg);
				// A fresh list receives the read-back, so index 0 is the access-level register.
				dataSend = new List<ushort>();
				ModbusExceptionCode returnCode = ModbusExceptionCode.ModbusOk;
				if (regType == ModbusInformation.InputRegister)
				{
					returnCode = locCommWrapper.ReadInputRegisters(modbusReg, 1, dataSend, 3);
				}
				else
				{
					returnCode = locCommWrapper.ReadHoldingRegisters(modbusReg, 1, dataSend, 3);
				}

				if (returnCode == ModbusExceptionCode.ModbusOk)
				{
					ProtectionLevel value = (ProtectionLevel)(byte)dataSend[0];
					if (locSelectedDeviceConf.accessLevel != value)
					{
						locSelectedDeviceConf.accessLevel = value;
						updateUI();
					}
				}
			}
			locStatusMessages.pop();
			enableMenuButtons(result);

			// On failure the UI is refreshed and the error message shown; the return value lets
			// callers such as the password loop carry on.
			if (!result)
			{
				updateUI();
				showResult("CommandNotExecuted", MessageBoxIcon.Error);
			}
			return result;
		}

		/// <summary>
		/// Password callback handed to the comm layer and to every read/write component.
		/// typedPassword is set first because it is an out parameter, and the method returns true
		/// only when the dialog ends with OK.
		/// </summary>
		private bool AskForStringPassword(out string typedPassword)
		{
			typedPassword = "";
			string question = locLanguages.getMessage("PasswordForm", "CommCode");
			return (PasswordForm.execute(this, question, false, false, out typedPassword, locSettings, locLanguages) == DialogResult.OK);
		}




		/// <summary>
		/// Reads one display category from the device. Auto-update and background messages are
		/// paused so polling does not interleave with the transfer, and they are restored after the
		/// switch. Each component's outcome is merged into result with DataReadWrite.join, and the
		/// chain stops at the first abort.
		/// </summary>
		private bool readFromDevice(bool silent, bool onlyModified, DisplayCategoryType categoryType, bool isReadBack)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			disableMenuButtons();
			IDataReadWriteResult result = IDataReadWriteResult.ok;
			locSelectedDeviceConf.disableAutoUpdate();
			locCommWrapper.suspendBackgroudMessages();
			ErrorUtil errors = new ErrorUtil();
			Object customObjectForPlc = null;
			Object customObjectForOthers = null;
			switch (categoryType)
			{
				// Order: PLC code, files, parameters, files again, alternative configurations,
				// then the device configuration itself. Both filesInfo reads share
				// customObjectForPlc, so the second read receives whatever the first one stored
				// there; every other call shares customObjectForOthers.
				case DisplayCategoryType.CONFIG:
					result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.plcCode).readFromDevice(onlyModified, "MessageStatus#ReadingPlc", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
					if (result != IDataReadWriteResult.abort)
					{
						result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.filesInfo).readFromDevice(onlyModified, "MessageStatus#ReadingFiles", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForPlc));
						if (result != IDataReadWriteResult.abort)
						{
							result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.parameters).readFromDevice(onlyModified, "MessageStatus#ReadingParameters", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
							if (result != IDataReadWriteResult.abort)
							{
								result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.filesInfo).readFromDevice(onlyModified, "MessageStatus#ReadingFiles", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForPlc));
								if (result != IDataReadWriteResult.abort)
								{
									result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.altConfig).readFromDevice(onlyModified, "MessageStatus#ReadingAlternativeConfigurations", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
									if (result != IDataReadWriteResult.abort)
									{
										result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf).readFromDevice(onlyModified, "MessageStatus#ReadingLogicCurveLogs", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
										if (result == IDataReadWriteResult.abort)
										{
											break;
										}
									}
								}
							}
						}
					}
	
					break;
				case DisplayCategoryType.COUNTERS:
					result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.counters).readFromDevice(onlyModified, "MessageStatus#ReadingCounters", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
					if (result == IDataReadWriteResult.abort)
					{
						break;
					}
	
	
					break;
				default:
					// An unknown category is reported as an error without any device traffic.
					result = IDataReadWriteResult.error;
					break;
			}
			locCommWrapper.restoreBackgroudMessages();
			locSelectedDeviceConf.enableAutoUpdate(true);
			// Any result other than ok, including a merged error, shows the failure message.
			if (result != IDataReadWriteResult.ok)
			{
				showResult("CommandNotExecuted", MessageBoxIcon.Error);
			}
			else
			{
				// A user-started read copies the device values into the edit copy when the
				// AutoCopyAfterRead option is on (default true). The read-back after a write
				// passes isReadBack and skips this copy.
				if ((!isReadBack) && programOptions.getBooleanOption("AutoCopyAfterRead", true))
					copyDeviceToEdit(true, categoryType);
			}
			enableMenuButtons(false);
			updateUI();
			return (result == IDataReadWriteResult.ok);

		}


		/// <summary>
		/// Writes one category after optional confirmation and password escalation, then reads it
		/// back unless the write was aborted. The silent flag skips both confirmation paths.
		/// </summary>
		private bool writeToDevice(bool askForPwd, bool silent, bool onlyModified, DisplayCategoryType categoryType)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			if (!silent)
			{
				// A full write asks a plain yes/no question. An only-modified write collects
				// differences from the same components the write chain uses and lists them. An
				// empty list ends the call with an information message and false.
				if (!onlyModified)
				{
					if (askConfirm("ConfirmWriteConfToDevice", "DoYouWantToDownloadToDevice", MessageBoxButtons.YesNo) != DialogResult.Yes)
					{
						return false;
					}
				}
				else
				{
					ListWithClose<DataReadWriteDifference> differences = new ListWithClose<DataReadWriteDifference>();
					switch (categoryType)
					{
						case DisplayCategoryType.CONFIG:
							((IDataReadWrite)locSelectedDeviceConf.plcCode).getDifferences(locSelectedDeviceConf, locLanguages, differences);
							((IDataReadWrite)locSelectedDeviceConf.filesInfo).getDifferences(locSelectedDeviceConf, locLanguages, differences);
							((IDataReadWrite)locSelectedDeviceConf.parameters).getDifferences(locSelectedDeviceConf, locLanguages, differences);
							((IDataReadWrite)locSelectedDeviceConf.altConfig).getDifferences(locSelectedDeviceConf, locLanguages, differences);
							((IDataReadWrite)locSelectedDeviceConf).getDifferences(locSelectedDeviceConf, locLanguages, differences);
							break;
						case DisplayCategoryType.COUNTERS:
							((IDataReadWrite)locSelectedDeviceConf.counters).getDifferences(locSelectedDeviceConf, locLanguages, differences);
							break;
					}
					if (differences.Count > 0)
					{
						// Only an explicit No cancels; any other dialog result proceeds to the
						// write.
						if (DifferencesForm.execute("ConfirmWriteDiffToDevice", this, locSettings, locLanguages, differences) == DialogResult.No)
							return false;
					}
					else
					{
						showResult("NothingToTransmit", MessageBoxIcon.Information);
						return false;
					}

				}

			}

			// Each component can raise neededPasswordLevel through the ref argument, so the loop
			// compares against the highest level any of them needs.
			if (askForPwd)
			{
				ProtectionLevel neededPasswordLevel = ProtectionLevel.None;
				switch (categoryType)
				{
					case DisplayCategoryType.CONFIG:
						((IDataReadWrite)locSelectedDeviceConf.plcCode).checkHigherPasswordLevel(ref neededPasswordLevel, onlyModified);
						((IDataReadWrite)locSelectedDeviceConf.filesInfo).checkHigherPasswordLevel(ref neededPasswordLevel, onlyModified);
						((IDataReadWrite)locSelectedDeviceConf.parameters).checkHigherPasswordLevel(ref neededPasswordLevel, onlyModified);
						((IDataReadWrite)locSelectedDeviceConf.altConfig).checkHigherPasswordLevel(ref neededPasswordLevel, onlyModified);
						((IDataReadWrite)locSelectedDeviceConf).checkHigherPasswordLevel(ref neededPasswordLevel, onlyModified);
						break;
					case DisplayCategoryType.COUNTERS:
						((IDataReadWrite)locSelectedDeviceConf.counters).checkHigherPasswordLevel(ref neededPasswordLevel, onlyModified);
						break;
				}
				// The loop re-checks after every SendAccessCode because that call reads the
				// device's new level back into accessLevel. It ends when the level is high enough,
				// when the user cancels (the write is dropped) or when the user ignores the prompt
				// (the write proceeds anyway).
				while (neededPasswordLevel > (locSelectedDeviceConf != null ? locSelectedDeviceConf.accessLevel : ProtectionLevel.PRIVENO))
				{
					string pwd = "";
					string question = locLanguages.getMessage("PasswordForm", "AccessCode");
					// %1 in the localized question is replaced by the enum name of the needed
					// level.
					question = question.Replace("%1", neededPasswordLevel.ToString());
					DialogResult res = PasswordForm.execute(this, question, true, true, out pwd, locSettings, locLanguages);
					if (res == DialogResult.Cancel)
						return false;
					if (res == DialogResult.Ignore)
						break;
					// An empty entry sends code 0; the TryParse result is not checked, so
					// codeToSend keeps whatever value TryParse leaves in it.
					ushort codeToSend = 0;
					if (!pwd.Equals(""))
					{
						NumberUtil.TryParse(pwd, out codeToSend);
					}
					SendAccessCode(codeToSend);
				}
			}
			disableMenuButtons();
			IDataReadWriteResult result = IDataReadWriteResult.ok;
			locSelectedDeviceConf.disableAutoUpdate();
			locCommWrapper.suspendBackgroudMessages();
			ErrorUtil errors = new ErrorUtil();

			Object customObjectForPlc = null;
			Object customObjectForOthers = null;
			// Unlike the read, files are written only once: PLC code, files, parameters,
			// alternative configurations, then the device configuration.
			switch (categoryType)
			{
				case DisplayCategoryType.CONFIG:
					result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.plcCode).writeToDevice(onlyModified, "MessageStatus#WritingPlc", locCommWrapper, locSelectedDeviceConf,  locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
					if (result != IDataReadWriteResult.abort)
					{
						result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.filesInfo).writeToDevice(onlyModified, "MessageStatus#WritingFiles", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForPlc));
						if (result != IDataReadWriteResult.abort)
						{
							result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.parameters).writeToDevice(onlyModified, "MessageStatus#WritingParameters", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
							if (result != IDataReadWriteResult.abort)
							{
								result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.altConfig).writeToDevice(onlyModified, "MessageStatus#WritingAlternativeConfigurations", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
								if (result != IDataReadWriteResult.abort)
								{
									result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf).writeToDevice(onlyModified, "MessageStatus#WritingLogicCurveLogs", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
									if (result == IDataReadWriteResult.abort)
									{
										break;
									}
								}
							}
						}
					}
					break;
				case DisplayCategoryType.COUNTERS:
					result = DataReadWrite.join(result, ((IDataReadWrite)locSelectedDeviceConf.counters).writeToDevice(onlyModified, "MessageStatus#WritingCounters", locCommWrapper, locSelectedDeviceConf, locProgressBar.progressCallback, AskForStringPassword, errors, locLanguages, ref customObjectForOthers));
					if (result == IDataReadWriteResult.abort)
					{
						break;
					}
					break;
				default:
					result = IDataReadWriteResult.error;
					break;
			}
			locCommWrapper.restoreBackgroudMessages();
			locSelectedDeviceConf.enableAutoUpdate(true);
			enableMenuButtons(false);
			// The read-back uses isReadBack so the edit copy is not overwritten, and it shows its
			// own message if it fails. Errors collected here are shown after it.
			if (result != IDataReadWriteResult.abort)
			{
				readFromDevice(false, onlyModified, categoryType, true);
			}

	
			if (errors.Count > 0)
				errors.showErrors();
			if (result != IDataReadWriteResult.ok)
				showResult("CommandNotExecuted", MessageBoxIcon.Error);
			updateUI();
			return (result == IDataReadWriteResult.ok);

		}
		/// <summary>
		/// Writes the local time into the configured RTC registers as one contiguous
		/// holding-register block. A register number of 0 or less means that field is not used, and
		/// with no fields configured the method returns before asking anything.
		/// </summary>
		private void syncClock(bool silent)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			List<int> regsToUpdate = new List<int>();
			if (locSelectedDeviceConf.RTC_SecondsRegister > 0)
				regsToUpdate.Add(locSelectedDeviceConf.RTC_SecondsRegister);
			if (locSelectedDeviceConf.RTC_MinutesRegister > 0)
				regsToUpdate.Add(locSelectedDeviceConf.RTC_MinutesRegister);
			if (locSelectedDeviceConf.RTC_HoursRegister > 0)
				regsToUpdate.Add(locSelectedDeviceConf.RTC_HoursRegister);
			if (locSelectedDeviceConf.RTC_DayOfMonthRegister > 0)
				regsToUpdate.Add(locSelectedDeviceConf.RTC_DayOfMonthRegister);
			if (locSelectedDeviceConf.RTC_DayOfWeekRegister > 0)
				regsToUpdate.Add(locSelectedDeviceConf.RTC_DayOfWeekRegister);
			if (locSelectedDeviceConf.RTC_MonthRegister > 0)
				regsToUpdate.Add(locSelectedDeviceConf.RTC_MonthRegister);
			if (locSelectedDeviceConf.RTC_YearRegister > 0)
				regsToUpdate.Add(locSelectedDeviceConf.RTC_YearRegister);
			if (regsToUpdate.Count <= 0)
				return;
			if (!silent)
			{
				if (askConfirm("ConfirmSyncClock", "ClockDoYouWantToUpdate", MessageBoxButtons.YesNo) != DialogResult.Yes)
				{
					return;
				}
			}
			disableMenuButtons();

			// The block spans the lowest to the highest configured register. For example, seconds
			// at 100, minutes at 101 and hours at 103 give minReg 100, maxReg 103 and numReg 4.
			int minReg = int.MaxValue;
			foreach (int reg in regsToUpdate)
			{
				if (minReg > reg)
					minReg = reg;
			}
			int maxReg = int.MinValue;
			foreach (int reg in regsToUpdate)
			{
				if (maxReg < reg)
					maxReg = reg;
			}
			int numReg = maxReg - minReg + 1;

			// Registers in gaps inside the block are written as 0; in the example above, register
			// 102 (index 2) receives 0.
			List<ushort> newValues = new List<ushort>();
			for (int i = 0; i < numReg; i++)
				newValues.Add(0);
			DateTime now = DateTime.Now;
			if (locSelectedDeviceConf.RTC_SecondsRegister > 0)
			{
				int index = locSelectedDeviceConf.RTC_SecondsRegister - minReg;
				newValues[index] = (ushort) now.Second;
			}
			if (locSelectedDeviceConf.RTC_MinutesRegister > 0)
			{
				int index = locSelectedDeviceConf.RTC_MinutesRegister - minReg;
				newValues[index] = (ushort) now.Minute;
			}
			if (locSelectedDeviceConf.RTC_HoursRegister > 0)
			{
				int index = locSelectedDeviceConf.RTC_HoursRegister - minReg;
				newValues[index] = (ushort) now.Hour;
			}
			if (locSelectedDeviceConf.RTC_DayOfWeekRegister > 0)
			{
				int index = locSelectedDeviceConf.RTC_DayOfWeekRegister - minReg;
				// DayOfWeek converts to 0 for Sunday through 6 for Saturday.
				newValues[index] = (ushort) now.DayOfWeek;
			}
			if (locSelectedDeviceConf.RTC_DayOfMonthRegister > 0)
			{
				int index = locSelectedDeviceConf.RTC_DayOfMonthRegister - minReg;
				newValues[index] = (ushort) now.Day;
			}
			if (locSelectedDeviceConf.RTC_MonthRegister > 0)
			{
				int index = locSelectedDeviceConf.RTC_MonthRegister - minReg;
				newValues[index] = (ushort) now.Month;
			}
			if (locSelectedDeviceConf.RTC_YearRegister > 0)
			{
				int index = locSelectedDeviceConf.RTC_YearRegister - minReg;
				// Only the last two digits of the year are written (the year modulo 100).
				newValues[index] = (ushort)(now.Year % 100);
			}

			ModbusInformation regType;
			ushort modbusReg;
			// The block's start address comes from the lowest register; the whole block is written
			// with the holding-register preset whatever table type is mapped.
			ModBusProtocol.getRealRegisterNumber(minReg, out regType, out modbusReg);
		
			ModbusExceptionCode returnCode = locCommWrapper.presetHoldingRegistersWithLogin(locSelectedDeviceConf, AskForStringPassword, modbusReg, (ushort)numReg, newValues, 3);
		
			enableMenuButtons(false);
			if (returnCode != ModbusExceptionCode.ModbusOk)
			{
				showResult("CommandNotExecuted", MessageBoxIcon.Error);
			}
			else
			{
				showResult("ClockUpdated", MessageBoxIcon.Information);
			}
			updateUI();
		}

		/// <summary>
		/// Uploads a language file to device flash. The ok flag gates each step: file choice,
		/// confirmation, parsing, configuration checks, progress start, erase and write. The exit
		/// command is sent whenever erase was attempted.
		/// </summary>
		private void uploadLanguage()
		{
			bool ok = true;
			bool flashStarted = false;
			string fileToUpload = "";
			string languageName = "";
			disableMenuButtons();
			locStatusMessages.push("MessageStatus#UploadLanguage");
			string langPath = Path.Combine(locDataFoldersPath, LANGUAGE_FOLDER);
			UploadLanguageForm.execute(this, locSettings, locLanguages, locSelectedDeviceConf, locSelectedDeviceConf.connected, langPath, out fileToUpload, out languageName);
			locStatusMessages.pop();
			// An empty path means the dialog returned no file, so no confirmation is shown.
			if (fileToUpload.Length == 0)
			{
				ok = false;
			}
			if (ok)
			{
				if (askConfirm("ConfirmWriteLanguageToDevice", "DoYouWantToUploadLanguage", new string[] {languageName}, MessageBoxButtons.YesNo) == DialogResult.No)
				{
					ok = false;
				}
			}

			List<byte> data = null;
			if (ok)
			{
				ErrorUtil errors = new ErrorUtil();

				// The file is parsed into the byte list that flashWrite sends; any parse error
				// stops the upload before the device is touched.
				data = MotFileUtility.fromFile(fileToUpload,errors);
				if (errors.Count > 0)
					ok = false;
			}
			if (ok)
			{
				// These checks only log and clear ok, so every invalid setting is logged, not just
				// the first.
				if (locCommWrapper == null)
				{
					Logger.LogError("this.locCommWrapper is null");
					ok = false;
					
				}
				if (locSelectedDeviceConf.flashCommandErase < 0)
				{
					Logger.LogError("flashCommandErase not valid");
					ok = false;
				}
				if (locSelectedDeviceConf.flashCommandWrite < 0)
				{
					Logger.LogError("flashCommandWrite not valid");
					ok = false;
				}
				if (locSelectedDeviceConf.flashCommandExit < 0)
				{
					Logger.LogError("flashCommandExit not valid");
					ok = false;
				}
			}
			if (ok)
			{
				locProgressBar.progressCallback(ProgressAction.show, "MessageStatus#UploadLanguage", 0, 10, 0);
				// A true return from the first progress update stops the upload before erase is
				// sent.
				if (locProgressBar.progressCallback(ProgressAction.update, null, 0, 0, 1))
				{
					ok = false;
				}
			}
			if (ok)
			{
				// Set before erase so that exit is still sent if erase or write fails.
				flashStarted = true;
				if ((int)locCommWrapper.flashErase(locSelectedDeviceConf.flashDataTypeRegister,
					locSelectedDeviceConf.flashDataTypeLanguage,
					locSelectedDeviceConf.flashCommandRegister,
					locSelectedDeviceConf.flashCommandErase,
					locSelectedDeviceConf.flashEraseDelayMs,
					locSelectedDeviceConf.flashStatusRegister,
					locSelectedDeviceConf.flashSequenceAnswerRegister,
					locSelectedDeviceConf.flashSequenceStatusRegister,
					locSelectedDeviceConf.sequenceStatusCompleted,
					3) != (int)ModbusExceptionCode.ModbusOk)
				{
					ok = false;
				}
			}
			if (ok)
			{
				bool aborted = false;
				if ((int)locCommWrapper.flashWrite(ref aborted, 
					locProgressBar.progressCallback,
					"MessageStatus#UploadLanguage",
					 data, 0,
					 locSelectedDeviceConf.flashDataTypeLanguage,
					locSelectedDeviceConf.flashDataTypeRegister,
					locSelectedDeviceConf.flashCommandRegister,
					locSelectedDeviceConf.flashCommandWrite,
					locSelectedDeviceConf.flashProgDelayMs,
					locSelectedDeviceConf.flashNumberOfDataBytes,
					locSelectedDeviceConf.flashSequenceAnswerRegister,
					locSelectedDeviceConf.flashSequenceStatusRegister,
					locSelectedDeviceConf.sequenceStatusCompleted,
					3) != (int)ModbusExceptionCode.ModbusOk)
				{
					ok = false;
				}
			}
			// The && short-circuit skips exit when erase was never attempted; an exit failure also
			// marks the upload as failed.
			if (flashStarted && (int)locCommWrapper.flashExit(locSelectedDeviceConf.flashCommandRegister,
					locSelectedDeviceConf.flashCommandExit,
					locSelectedDeviceConf.flashStatusRegister,
					locSelectedDeviceConf.flashSequenceAnswerRegister,
					locSelectedDeviceConf.flashSequenceStatusRegister,
					locSelectedDeviceConf.sequenceStatusCompleted,
					3) != (int)ModbusExceptionCode.ModbusOk)
			{
				ok = false;
			}
			// The progress bar is hidden on every path, including ones where it was never shown.
			locProgressBar.progressCallback(ProgressAction.hide, null, 0, 0, 0);
			enableMenuButtons(false);

			if (!ok)
			{
				showResult("CommandNotExecuted", MessageBoxIcon.Error);
			}
			updateUI();
		}

		/// <summary>
		/// After reporting the closed server, the form is closed through the normal CLOSE command
		/// path.
		/// </summary>
		private void onServerClosed()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			showResult("ServerClosed", MessageBoxIcon.Error);
			executeCommands(new UICommand(UICommandType.CLOSE, null, false));
		}

		/// <summary>
		/// Unlike the other handlers, this one returns without logging while closing. A disconnect
		/// resets accessLevel to PRIVENO, so a later write asks for a code again once reconnected.
		/// </summary>
		private void onConnectedStatusChanged(bool connected)
		{
			if (locClosing)
				return;
			if (locSelectedDeviceConf != null)
			{
				locSelectedDeviceConf.connected = connected;
				if (!connected)
					locSelectedDeviceConf.accessLevel = ProtectionLevel.PRIVENO;
			}
			updateUI();
		}

		/// <summary>
		/// The resource-list refresh is queued on locAsyncTask instead of running inside the event.
		/// </summary>
		private void onCurrentResourceListChanged()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locAsyncTask.AddTask(updateResList, null);
		}
	}
}
