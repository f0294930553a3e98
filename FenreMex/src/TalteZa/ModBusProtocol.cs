/*
 * Builds Modbus requests as lists of ProtocolData, sends them through a TalteZa client inside
 * server messages built by Create_C_ADD_MESSAGE, and turns the replies into ModbusExceptionCode
 * results. Every request starts with the four-byte header from ModbusCreateMessage, followed by
 * the arguments of its opcode. Each operation has two overloads. The one taking
 * backGroundMessageID passes true and backGroundRateMs to Create_C_ADD_MESSAGE and only hands back
 * the message ID the server assigns. The other passes false and 0, waits for the device reply,
 * checks that it echoes the request, and copies any data into the caller's ref argument.
 * AnalizeAnswer separately decodes a received parameter list into a ModbusAnswer.
 */
using System;
using System.Collections.Generic;
using static FenreMex.ServerProtocol;

namespace FenreMex
{
	/// <summary>
	/// Has no fields, and every method is static, so calls share no state and can be made in any
	/// order; each one builds, sends and checks its own message.
	/// </summary>
	public class ModBusProtocol
	{
		/// <summary>
		/// Sent as the first unsigned byte of every request by ModbusCreateMessage, so the implicit
		/// values Rtu = 0, Tcp = 1 and Udp = 2 are what goes on the wire; reordering the members
		/// changes the request.
		/// </summary>
		public enum ModbusProtocolType
		{
			Rtu,
			Tcp,
			Udp
		}

		/// <summary>
		/// Values match the Modbus function codes and are sent as one byte, so each must stay below
		/// 0x80; AnalizeAnswer treats an opcode of 0x80 or more as an exception reply.
		/// </summary>
		public enum ModbusOpcode
		{
			ReadCoilStatus = 1,
			ReadInputStatus = 2,
			ReadHoldingRegisters = 3,
			ReadInputRegisters = 4,
			ForceSingleCoil = 5,
			PresetSingleRegister = 6,
			ForceMultipleCoils = 15,
			PresetMultipleRegisters = 16,
			ReportSlaveID = 17,
			MaskWriteHoldingRegisters = 22,
			ReadWriteHoldingRegisters = 23,
			ReadDeviceId = 43
		}

		/// <summary>
		/// Tells which of the ModbusAnswer lists holds the items. The values 0, 1, 3 and 4 follow
		/// the usual Modbus table prefixes for coils, discrete inputs, input registers and holding
		/// registers. DeviceInfo selects the text list.
		/// </summary>
		public enum ModbusInformation
		{
			CoilStatus = 0,
			InputStatus = 1,
			InputRegister = 3,
			HoldingRegister = 4,
			DeviceInfo = 5
		}

		/// <summary>
		/// One result type for two sources. Values 1 to 8 are exception codes copied from the
		/// device reply. 253 to 255 are set locally and sit above that range, so a caller can tell
		/// a device refusal from a local failure.
		/// </summary>
		public enum ModbusExceptionCode
		{
			ModbusOk,
			ModbusIllegalFunction,
			ModbusIllegalDataAddress,
			ModbusIllegalDataValue,
			ModbusSlaveDeviceFailure,
			ModbusAcknowledge,
			ModbusSlaveDeviceBusy,
			ModbusNegativeAcknowledge,
			ModbusMemoryParityError,
			/// <summary>
			/// Returned when the send reports an error, when the reply has an unexpected opcode, or
			/// when any of the identity or echo checks fails; every method starts from this value
			/// and only changes it once those checks pass.
			/// </summary>
			ModbusError = 253,
			ModbusTimeout = 254,
			ModbusServerClosed = 255,
		}

		/// <summary>
		/// Decoded reply to a Modbus request. AnalizeAnswer fills at most one of the three item
		/// lists, picked by InfoType, and leaves the other two null, so a reader must check
		/// InfoType before touching a list.
		/// </summary>
		public class ModbusAnswer : MessageAnswer
		{
			public byte DeviceAddress;
			public ModbusOpcode Opcode;
			/// <summary>
			/// ModbusOk for a normal reply; otherwise the code the device put in its exception
			/// reply, with Opcode already reduced to the base function code.
			/// </summary>
			public ModbusExceptionCode ExceptionCode;
			/// <summary>
			/// Echo of the requested start address; the synchronous read methods compare it with
			/// their own argument before trusting the data.
			/// </summary>
			public ushort FirstItem;
			/// <summary>
			/// Also bounds the item loop in AnalizeAnswer, and the synchronous reads require it to
			/// equal the count they asked for.
			/// </summary>
			public ushort NumberOfItems;
			public ModbusInformation InfoType;
			/// <summary>
			/// One entry per coil or input, true for any non-zero byte in the reply.
			/// </summary>
			public List<bool> BooleanItems;
			public List<UInt16> NumericItems;
			public List<string> TextItems;
		}

		/// <summary>
		/// Decodes a parameter list laid out as hardware ID, software ID, message ID, protocol
		/// type, device address and opcode, then either an exception code or an info type, first
		/// item, item count and the items themselves. Correct stays false on any list that is too
		/// short, so a caller should test Correct before reading the other fields. Example: a
		/// holding-register reply of two items needs 9 + 2 = 11 entries.
		/// </summary>
		public static ModbusAnswer AnalizeAnswer(List<ProtocolData> messageParameters)
		{
			ModbusAnswer answer = new ModbusAnswer();
			// Default for every early exit: null input, a short header, a short exception reply,
			// or a read reply without all its items.
			answer.Correct = false;
			// Indexes 0 to 5 are read unconditionally below, so six entries is the minimum; a null
			// list gives an answer with only Correct = false set.
			if ((messageParameters != null) && (messageParameters.Count >= 6))
			{
				answer.HardwareID = messageParameters[0].UnsignedLongValue;
				answer.SwID = messageParameters[1].UnsignedLongValue;
				answer.MessageID = messageParameters[2].UnsignedLongValue;
				// The byte is cast without range checks; an unknown value yields an undefined
				// ProtocolTypes member rather than an error.
				answer.ProtocolType = (ProtocolTypes)messageParameters[3].UnsignedByteValue;
				answer.DeviceAddress = messageParameters[4].UnsignedByteValue;
				answer.Opcode = (ModbusOpcode)messageParameters[5].UnsignedByteValue;
				// Modbus marks an exception reply by setting the top bit of the function code. The
				// byte cast keeps the value between 0 and 255, so anything from 0x80 up takes this
				// branch.
				if ((int)answer.Opcode >= 0x80)
				{
					// An exception reply is only accepted when it carries the exception code at
					// index 6; otherwise Opcode keeps its raw value of 0x80 or more and Correct
					// stays false.
					if (messageParameters.Count >= 7)
					{
						answer.ExceptionCode = (ModbusExceptionCode)messageParameters[6].UnsignedByteValue;
						// Example: an exception to ReadHoldingRegisters arrives as 0x83, and 0x83
						// - 0x80 gives back 3, so callers see the same Opcode as in a normal
						// reply.
						answer.Opcode = (ModbusOpcode)(answer.Opcode - 0x80);
						answer.Correct = true;
					}
				}
				else
				{
					// Normal replies always report ModbusOk, so a non-zero ExceptionCode can only
					// come from the exception branch above.
					answer.ExceptionCode = ModbusExceptionCode.ModbusOk;
					// Only the read-style opcodes listed first carry items; the write opcodes and
					// any unknown value fall to the branch that accepts the header alone.
					switch (answer.Opcode)
					{
						case ModbusOpcode.ReadCoilStatus:
						case ModbusOpcode.ReadInputStatus:
						case ModbusOpcode.ReadHoldingRegisters:
						case ModbusOpcode.ReadInputRegisters:
						case ModbusOpcode.ReportSlaveID:
						case ModbusOpcode.ReadWriteHoldingRegisters:
						case ModbusOpcode.ReadDeviceId:
							// Index 6 is the info type and indexes 7 and 8 are the range, so at
							// least nine entries are needed before any of them is read.
							if (messageParameters.Count >= 9)
							{
								answer.InfoType = (ModbusInformation)messageParameters[6].UnsignedByteValue;
								// Creates only the list the info type needs. An info type outside
								// the enum leaves all three lists null, and the item loop below
								// then skips every entry but still sets Correct.
								switch (answer.InfoType)
								{
									case ModbusInformation.CoilStatus:
									case ModbusInformation.InputStatus:
										answer.BooleanItems = new List<bool>();
										break;

									case ModbusInformation.InputRegister:
									case ModbusInformation.HoldingRegister:
										answer.NumericItems = new List<ushort>();
										break;

									case ModbusInformation.DeviceInfo:
										answer.TextItems = new List<string>();
										break;
								}
								// FirstItem and NumberOfItems are taken from the reply, not from
								// the request, so the callers compare them with what they asked
								// for.
								answer.FirstItem = messageParameters[7].UnsignedShortValue;
								answer.NumberOfItems = messageParameters[8].UnsignedShortValue;
								// 9 + NumberOfItems is computed as int, so a count of 65535 cannot
								// wrap; extra trailing entries are allowed and ignored. Example:
								// NumberOfItems = 3 needs at least 12 entries, with the items at
								// indexes 9, 10 and 11.
								if (messageParameters.Count >= (9 + answer.NumberOfItems))
								{
									// i is a ushort but stays below NumberOfItems, which is itself
									// a ushort, so the loop ends before i could wrap.
									for (ushort i = 0; i < answer.NumberOfItems; i++)
									{
										switch (answer.InfoType)
										{
											case ModbusInformation.CoilStatus:
											case ModbusInformation.InputStatus:
												// Each flag is read as an unsigned byte, and any
												// non-zero value counts as set, so 1 and 0xFF both
												// give true.
												if (messageParameters[9 + i].UnsignedByteValue != 0) answer.BooleanItems.Add(true);
												else answer.BooleanItems.Add(false);
												break;

											case ModbusInformation.InputRegister:
											case ModbusInformation.HoldingRegister:
												// Register values are read as unsigned 16-bit
												// entries and stored unchanged; word order for wider
												// values is left to the caller.
												answer.NumericItems.Add(messageParameters[9 + i].UnsignedShortValue);
												break;

											case ModbusInformation.DeviceInfo:
												// Each device-information object is one Unicode
												// string entry, kept in reply order.
												answer.TextItems.Add(messageParameters[9 + i].UnicodeStringValue);
												break;
										}
									}

									// Set only after all items are read; a reply whose count says
									// more items than it carries returns Correct = false, with a
									// partly set-up answer.
									answer.Correct = true;
								}
							}
							break;

						// Write replies need nothing beyond the six header entries. The default
						// label also puts any opcode not listed above here, so an unknown opcode
						// below 0x80 is reported as Correct.
						case ModbusOpcode.ForceSingleCoil:
						case ModbusOpcode.PresetSingleRegister:
						case ModbusOpcode.ForceMultipleCoils:
						case ModbusOpcode.PresetMultipleRegisters:
						case ModbusOpcode.MaskWriteHoldingRegisters:
						default:
							answer.Correct = true;
							break;
					}
				}
			}
			return (answer);
		}

		/// <summary>
		/// Builds the common request header of four unsigned bytes: protocol type, word-order flag,
		/// bus address and opcode. Every request method starts from this list and appends its own
		/// arguments in a fixed order, so the order here and there must not change.
		/// </summary>
		public static List<ProtocolData> ModbusCreateMessage(ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ModbusOpcode opcode)
		{
			byte msw = 0;
			// The flag goes out as 1 or 0 rather than as a bool entry.
			if (mostSignificantWordFirst) msw = 1;
			return (new List<ProtocolData> { ProtocolData.CreateUByte((byte)protocolType), ProtocolData.CreateUByte(msw), ProtocolData.CreateUByte(busAddress), ProtocolData.CreateUByte((byte)opcode) });
		}

		/// <summary>
		/// Adds a coil-status read for firstCoil and numberOfCoils with backGroundRateMs, and on
		/// success returns ModbusOk and the server's message ID in backGroundMessageID. No coil
		/// data comes back from this call; backGroundMessageID is left unchanged on any failure.
		/// </summary>
		public static ModbusExceptionCode ReadCoilStatuses(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			// Every path that does not pass all checks below returns this value.
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadCoilStatus);
			param.Add(ProtocolData.CreateUShort(firstCoil));
			param.Add(ProtocolData.CreateUShort(numberOfCoils));
			// true and backGroundRateMs are what set this call apart from the synchronous
			// overload, which passes false and 0.
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			// Blocks until SendMessageAndWaitForAnswer returns; only Error and ServerClosed are
			// handled explicitly, and every other result goes on to read the reply.
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					// Byte 4 of the raw received data is taken as the server opcode; the data must
					// hold at least five bytes or this indexing throws.
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					// The background form expects an OP_C_ADD_MESSAGE reply; any other opcode
					// leaves ret at ModbusError.
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						// Hardware and software IDs must match the request, so a reply meant for
						// another device or program is rejected.
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Reads numberOfCoils coil states starting at firstCoil and waits for the device's reply.
		/// On success resultReadCoils is replaced with one bool per coil and ModbusOk is returned.
		/// A device exception returns its code and leaves the list untouched, as does any failed
		/// check.
		/// </summary>
		public static ModbusExceptionCode ReadCoilStatuses(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, ref List<bool> resultReadCoils)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadCoilStatus);
			param.Add(ProtocolData.CreateUShort(firstCoil));
			param.Add(ProtocolData.CreateUShort(numberOfCoils));
			// false and 0 ask for a single request rather than a repeated one, which is why the
			// reply is read as device data below.
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					// Here the reply must carry OP_C_REMOVE_MESSAGE; an OP_C_ADD_MESSAGE reply is
					// not accepted on this path.
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						// Besides the IDs, the protocol type must be Modbus, since the next line
						// treats the answer as a ModbusAnswer.
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							// A direct cast, so if Elab_S_MESSAGE returns an object that is not a
							// ModbusAnswer this throws InvalidCastException instead of returning
							// an error code.
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							// Rejects replies from another slave on the same bus; ret stays
							// ModbusError.
							if (ans.DeviceAddress == busAddress)
							{
								// Device exception codes are returned as they are, for example
								// ModbusIllegalDataAddress (2) for an address the device does not
								// have.
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else
								{
									// The reply must be coil data for exactly the requested range.
									// Example: asking for 8 coils from 100 and getting FirstItem
									// 100 with NumberOfItems 7 is rejected as ModbusError.
									if ((ans.InfoType == ModbusInformation.CoilStatus) && (ans.FirstItem == firstCoil) && (ans.NumberOfItems == numberOfCoils))
									{
										// resultReadCoils must already refer to a list, because
										// Clear on null throws NullReferenceException. It is
										// emptied only after every check has passed.
										resultReadCoils.Clear();
										foreach (var item in ans.BooleanItems)
										{
											resultReadCoils.Add(item);
										}
										ret = ModbusExceptionCode.ModbusOk;
									}
								}
							}
						}
					}
					break;
			}
			return (ret);
		}


		/// <summary>
		/// Same flow as the background coil read, with the ReadInputStatus opcode and firstStatus
		/// and numberOfStatuses as the range.
		/// </summary>
		public static ModbusExceptionCode ReadInputStatuses(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstStatus, ushort numberOfStatuses, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputStatus);
			param.Add(ProtocolData.CreateUShort(firstStatus));
			param.Add(ProtocolData.CreateUShort(numberOfStatuses));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					// Same reply check as the other background forms: byte 4 must be
					// OP_C_ADD_MESSAGE, and the IDs must match before the message ID is stored.
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Synchronous input-status read. Success needs a Modbus reply from busAddress with
		/// InputStatus data whose range equals firstStatus and numberOfStatuses.
		/// </summary>
		public static ModbusExceptionCode ReadInputStatuses(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstStatus, ushort numberOfStatuses, ref List<bool> resultReadStatuses)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputStatus);
			param.Add(ProtocolData.CreateUShort(firstStatus));
			param.Add(ProtocolData.CreateUShort(numberOfStatuses));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else
								{
									// A reply tagged as CoilStatus is refused here even if the
									// range matches; the info type has to fit the request.
									if ((ans.InfoType == ModbusInformation.InputStatus) && (ans.FirstItem == firstStatus) && (ans.NumberOfItems == numberOfStatuses))
									{
										// resultReadStatuses must be non-null; the list is
										// refilled only on full success.
										resultReadStatuses.Clear();
										foreach (var item in ans.BooleanItems)
										{
											resultReadStatuses.Add(item);
										}
										ret = ModbusExceptionCode.ModbusOk;
									}
								}
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background holding-register read. The two range fields are 16-bit entries in the order
		/// start, count, and only the server message ID comes back.
		/// </summary>
		public static ModbusExceptionCode ReadHoldingRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadHoldingRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(numberOfRegisters));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					// As in the other background forms, any reply opcode other than
					// OP_C_ADD_MESSAGE returns ModbusError with backGroundMessageID untouched.
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Reads numberOfRegisters holding registers starting at firstRegister and returns them as
		/// raw 16-bit values in resultReadRegisters. Combining words into wider values is left to
		/// the caller.
		/// </summary>
		public static ModbusExceptionCode ReadHoldingRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref List<UInt16> resultReadRegisters)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadHoldingRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(numberOfRegisters));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else
								{
									// Requires HoldingRegister data for exactly the requested
									// range; an InputRegister reply or a shorter count gives
									// ModbusError.
									if ((ans.InfoType == ModbusInformation.HoldingRegister) && (ans.FirstItem == firstRegister) && (ans.NumberOfItems == numberOfRegisters))
									{
										// resultReadRegisters must be non-null. After success it
										// holds NumberOfItems values in reply order.
										resultReadRegisters.Clear();
										foreach (var item in ans.NumericItems)
										{
											resultReadRegisters.Add(item);
										}
										ret = ModbusExceptionCode.ModbusOk;
									}
								}
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background input-register read; built the same way as the holding-register form, but
		/// with opcode ReadInputRegisters.
		/// </summary>
		public static ModbusExceptionCode ReadInputRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(numberOfRegisters));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Synchronous input-register read; differs from the holding-register version only in the
		/// opcode and in requiring InputRegister data in the reply.
		/// </summary>
		public static ModbusExceptionCode ReadInputRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref List<UInt16> resultReadRegisters)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(numberOfRegisters));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else
								{
									// Example: firstRegister 10 with numberOfRegisters 4 succeeds
									// only if the reply says InputRegister, FirstItem 10 and
									// NumberOfItems 4.
									if ((ans.InfoType == ModbusInformation.InputRegister) && (ans.FirstItem == firstRegister) && (ans.NumberOfItems == numberOfRegisters))
									{
										resultReadRegisters.Clear();
										foreach (var item in ans.NumericItems)
										{
											resultReadRegisters.Add(item);
										}
										ret = ModbusExceptionCode.ModbusOk;
									}
								}
							}
						}
					}
					break;
			}
			return (ret);
		}
		/// <summary>
		/// Background single-coil write. The coil state is sent as a 16-bit 1 or 0 after the coil
		/// address.
		/// </summary>
		public static ModbusExceptionCode ForceSingleCoil(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, bool coilValue, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			ushort cv = 0;
			// true becomes 1 and false stays 0; no other value is ever sent.
			if (coilValue) cv = 1;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceSingleCoil);
			param.Add(ProtocolData.CreateUShort(firstCoil));
			param.Add(ProtocolData.CreateUShort(cv));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					// Success here only means the server accepted the request and returned its
					// message ID.
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Writes one coil and waits for the device's reply. Success needs only matching IDs,
		/// protocol type and bus address plus ModbusOk; the reply's data is not compared with the
		/// written value.
		/// </summary>
		public static ModbusExceptionCode ForceSingleCoil(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, bool coilValue)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			ushort cv = 0;
			if (coilValue) cv = 1;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceSingleCoil);
			param.Add(ProtocolData.CreateUShort(firstCoil));
			param.Add(ProtocolData.CreateUShort(cv));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								// No info-type or range check on a write reply, so any
								// non-exception reply from busAddress counts as ModbusOk.
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else ret = ModbusExceptionCode.ModbusOk;
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background single-register write: the register address and the new 16-bit value, in that
		/// order.
		/// </summary>
		public static ModbusExceptionCode PresetSingleRegister(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort registerValue, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetSingleRegister);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(registerValue));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Synchronous single-register write. The outcome depends only on the reply's IDs,
		/// protocol, address and exception code, not on an echo of registerValue.
		/// </summary>
		public static ModbusExceptionCode PresetSingleRegister(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort registerValue)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetSingleRegister);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(registerValue));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else ret = ModbusExceptionCode.ModbusOk;
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background multi-coil write. numberOfCoils is sent as given, followed by one 16-bit 1 or
		/// 0 for each entry of coilValues; nothing here compares the count with coilValues.Count.
		/// </summary>
		public static ModbusExceptionCode ForceMultipleCoils(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, List<bool> coilValues, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceMultipleCoils);
			param.Add(ProtocolData.CreateUShort(firstCoil));
			param.Add(ProtocolData.CreateUShort(numberOfCoils));
			// coilValues must be non-null; each bool adds one entry, so the request grows by one
			// item per coil.
			foreach (var item in coilValues)
			{
				ushort tv = 0;
				if (item) tv = 1;
				param.Add(ProtocolData.CreateUShort(tv));
			}
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Synchronous multi-coil write; the request is built the same way as the background form,
		/// and success is judged the same way as for the single writes.
		/// </summary>
		public static ModbusExceptionCode ForceMultipleCoils(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, List<bool> coilValues)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceMultipleCoils);
			param.Add(ProtocolData.CreateUShort(firstCoil));
			param.Add(ProtocolData.CreateUShort(numberOfCoils));
			foreach (var item in coilValues)
			{
				ushort tv = 0;
				if (item) tv = 1;
				param.Add(ProtocolData.CreateUShort(tv));
			}
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								// A device exception is passed on as it is; otherwise any reply
								// that passed the checks above is ModbusOk.
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else ret = ModbusExceptionCode.ModbusOk;
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background multi-register write. numberOfRegisters is sent as given, and every entry of
		/// registerValues follows as a 16-bit item in list order.
		/// </summary>
		public static ModbusExceptionCode PresetMultipleRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, List<ushort> registerValues, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetMultipleRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(numberOfRegisters));
			// registerValues must be non-null; its length is not compared with numberOfRegisters
			// here.
			foreach (var item in registerValues)
			{
				param.Add(ProtocolData.CreateUShort(item));
			}
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Synchronous multi-register write, checked like the other write replies without any echo
		/// of the written values.
		/// </summary>
		public static ModbusExceptionCode PresetMultipleRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, List<ushort> registerValues)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetMultipleRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(numberOfRegisters));
			foreach (var item in registerValues)
			{
				param.Add(ProtocolData.CreateUShort(item));
			}
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else ret = ModbusExceptionCode.ModbusOk;
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background ReportSlaveID request. It carries only the header, with no extra arguments.
		/// </summary>
		public static ModbusExceptionCode ReportSlaveID(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReportSlaveID);
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Requests the slave ID and, on success, stores the first text item of the reply in
		/// slaveID; other text items are ignored, and slaveID is left as it was on any failure.
		/// </summary>
		public static ModbusExceptionCode ReportSlaveID(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ref string slaveID)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReportSlaveID);
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else
								{
									// Only the info type is checked; there are no range arguments
									// to compare for this request.
									if (ans.InfoType == ModbusInformation.DeviceInfo)
									{
										// Reads index 0 without checking the count, so a
										// DeviceInfo reply with no items throws
										// ArgumentOutOfRangeException.
										slaveID = ans.TextItems[0];
										ret = ModbusExceptionCode.ModbusOk;
									}
								}
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background mask-write of one holding register; sends the register address, maskAnd and
		/// maskOr as three 16-bit items in that order.
		/// </summary>
		public static ModbusExceptionCode MaskWriteHoldingRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort maskAnd, ushort maskOr, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.MaskWriteHoldingRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(maskAnd));
			param.Add(ProtocolData.CreateUShort(maskOr));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Synchronous mask-write. The device applies the masks, and this method reports only
		/// whether the reply was a valid non-exception answer from busAddress.
		/// </summary>
		public static ModbusExceptionCode MaskWriteHoldingRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort maskAnd, ushort maskOr)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.MaskWriteHoldingRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegister));
			param.Add(ProtocolData.CreateUShort(maskAnd));
			param.Add(ProtocolData.CreateUShort(maskOr));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else ret = ModbusExceptionCode.ModbusOk;
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background combined read and write of holding registers. It sends the read range, the
		/// write range and then each value of registerWriteValues; numberOfRegistersToWrite is not
		/// compared with the list length.
		/// </summary>
		public static ModbusExceptionCode ReadWriteHoldingRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegisterToRead, ushort numberOfRegistersToRead, ushort firstRegisterToWrite, ushort numberOfRegistersToWrite, List<ushort> registerWriteValues, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;

			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadWriteHoldingRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegisterToRead));
			param.Add(ProtocolData.CreateUShort(numberOfRegistersToRead));
			param.Add(ProtocolData.CreateUShort(firstRegisterToWrite));
			param.Add(ProtocolData.CreateUShort(numberOfRegistersToWrite));
			// registerWriteValues must be non-null; its entries follow the four range items in
			// list order.
			foreach (var item in registerWriteValues)
			{
				param.Add(ProtocolData.CreateUShort(item));
			}
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Writes registerWriteValues and reads back holding registers in one request. On success
		/// resultReadRegisters holds the values read from the read range; the write range plays no
		/// part in checking the reply.
		/// </summary>
		public static ModbusExceptionCode ReadWriteHoldingRegisters(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ushort firstRegisterToRead, ushort numberOfRegistersToRead, ushort firstRegisterToWrite, ushort numberOfRegistersToWrite, List<ushort> registerWriteValues, ref List<UInt16> resultReadRegisters)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadWriteHoldingRegisters);
			param.Add(ProtocolData.CreateUShort(firstRegisterToRead));
			param.Add(ProtocolData.CreateUShort(numberOfRegistersToRead));
			param.Add(ProtocolData.CreateUShort(firstRegisterToWrite));
			param.Add(ProtocolData.CreateUShort(numberOfRegistersToWrite));
			foreach (var item in registerWriteValues)
			{
				param.Add(ProtocolData.CreateUShort(item));
			}
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else
								{
									// Only the read half is checked: HoldingRegister data starting
									// at firstRegisterToRead with numberOfRegistersToRead items.
									if ((ans.InfoType == ModbusInformation.HoldingRegister) && (ans.FirstItem == firstRegisterToRead) && (ans.NumberOfItems == numberOfRegistersToRead))
									{
										// resultReadRegisters must be non-null; it is refilled
										// only after every check passes.
										resultReadRegisters.Clear();
										foreach (var item in ans.NumericItems)
										{
											resultReadRegisters.Add(item);
										}
										ret = ModbusExceptionCode.ModbusOk;
									}
								}
							}
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Background device-identification request. Unlike the other requests, its arguments are
		/// two unsigned bytes: the onlyOneObject flag as 1 or 0, then firstObject.
		/// </summary>
		public static ModbusExceptionCode ReadDeviceID(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, byte firstObject, bool onlyOneObject, ref uint backGroundMessageID, ushort backGroundRateMs)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadDeviceId);
			byte oneObj = 0;
			if (onlyOneObject) oneObj = 1;
			// The flag comes before the object number; swapping these two appends would change the
			// request.
			param.Add(ProtocolData.CreateUByte(oneObj));
			param.Add(ProtocolData.CreateUByte(firstObject));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE_ADDED(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID))
						{
							backGroundMessageID = resMsg.MessageID;
							ret = ModbusExceptionCode.ModbusOk;
						}
					}
					break;
			}
			return (ret);
		}

		/// <summary>
		/// Reads device-identification strings starting at firstObject. On success resultDeviceIds
		/// is replaced with every text item of the reply, in reply order.
		/// </summary>
		public static ModbusExceptionCode ReadDeviceID(TalteZa client, UInt32 hardwareID, UInt32 softwareID, byte maxTry, UInt16 timeoutMs, ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, byte firstObject, bool onlyOneObject, ref List<string> resultDeviceIds)
		{
			ModbusExceptionCode ret = ModbusExceptionCode.ModbusError;
			var param = ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadDeviceId);
			byte oneObj = 0;
			if (onlyOneObject) oneObj = 1;
			param.Add(ProtocolData.CreateUByte(oneObj));
			param.Add(ProtocolData.CreateUByte(firstObject));
			ServerMessage msg = Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, param);
			TalteZa.ResultCondition result = client.SendMessageAndWaitForAnswer(msg, true);
			switch (result)
			{
				case TalteZa.ResultCondition.Error:
					return (ModbusExceptionCode.ModbusError);

				case TalteZa.ResultCondition.ServerClosed:
					return (ModbusExceptionCode.ModbusServerClosed);

				default:
					ProtocolOpcodes receivedOpcode = (ProtocolOpcodes)msg.ReceivedData[4];
					if (receivedOpcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
					{
						MessageAnswer resMsg = Elab_S_MESSAGE(msg);
						if ((resMsg.Correct) && (resMsg.HardwareID == hardwareID) && (resMsg.SwID == softwareID) && (resMsg.ProtocolType == ProtocolTypes.Modbus))
						{
							ModbusAnswer ans = (ModbusAnswer)resMsg;
							if (ans.DeviceAddress == busAddress)
							{
								if (ans.ExceptionCode != ModbusExceptionCode.ModbusOk) ret = ans.ExceptionCode;
								else
								{
									// Any DeviceInfo reply is accepted, whatever its FirstItem or
									// item count, so the returned list may hold more or fewer
									// entries than expected, or none.
									if (ans.InfoType == ModbusInformation.DeviceInfo)
									{
										// resultDeviceIds must be non-null. A reply with zero
										// items leaves it empty and still returns ModbusOk.
										resultDeviceIds.Clear();
										foreach (var item in ans.TextItems)
										{
											resultDeviceIds.Add(item);
										}
										ret = ModbusExceptionCode.ModbusOk;
									}
								}
							}
						}
					}
					break;
			}
			return (ret);
		}
	}
}
