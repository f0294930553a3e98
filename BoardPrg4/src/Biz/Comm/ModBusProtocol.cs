/*
 * Builds Modbus requests as ProtocolData lists, sends them through a CommClient inside a server
 * add-message command, and interprets the replies. It also has helpers for register numbering and
 * for packing numbers and text into 16-bit registers. Each request takes the four-item header from
 * ModbusCreateMessage, appends its operands, and goes through ServerProtocol.Create_C_ADD_MESSAGE
 * and SendMessageAndWaitForAnswer. Background overloads register the message with a rate and
 * return only its server ID. Send-and-wait overloads decode the reply with Elab_S_MESSAGE and
 * check it against the request. All members are static and share no state, so results travel only
 * through return codes and ref parameters.
 */
using BoardPrg4.Biz.Utility;
using System;
using System.Collections.Generic;

namespace BoardPrg4.Biz.Comm
{
    /// <summary>
    /// Each read or write operation exists twice under one name. The background overload ends with
    /// ref uint backGroundMessageID and a rate. The send-and-wait overload ends with a ref result
    /// holder or with its last operand. C# picks between them by parameter list, so adding a
    /// parameter to one overload can change which one a call binds to.
    /// </summary>
    public class ModBusProtocol
    {
        /// <summary>
        /// Splits a prefixed register number into its type and its offset inside that type. It
        /// tests the six-digit prefixes first and then the five-digit ones. For example, 40001
        /// yields HoldingRegister and 1, 400123 yields HoldingRegister and 123, and 30005 yields
        /// InputRegister and 5. The prefix table here is 4 for holding, 3 for input register, 2 for
        /// input status and 1 for coil status. getCompleteRegisterNumber uses the same table in
        /// reverse.
        /// </summary>
        public static void getRealRegisterNumber(int completeRegisterNumber, out ModbusInformation registerType, out ushort realRegisterNumber)
        {
            // The largest bound must be tested first, because 400123 also passes every lower test.
            // Checking 40000 before it would yield HoldingRegister 360123 instead of 123.
            if (completeRegisterNumber >= 400000)
            {
                realRegisterNumber = (ushort)(completeRegisterNumber - 400000);
                registerType = ModbusInformation.HoldingRegister;
            }
            else if (completeRegisterNumber >= 300000)
            {
                realRegisterNumber = (ushort)(completeRegisterNumber - 300000);
                registerType = ModbusInformation.InputRegister;
            }
            else if (completeRegisterNumber >= 200000)
            {
                realRegisterNumber = (ushort)(completeRegisterNumber - 200000);
                registerType = ModbusInformation.InputStatus;
            }
            else if (completeRegisterNumber >= 100000)
            {
                realRegisterNumber = (ushort)(completeRegisterNumber - 100000);
                registerType = ModbusInformation.CoilStatus;
            }
            else if (completeRegisterNumber >= 40000)
            {
                // Five-digit numbers reach this band only when they are below 100000; 40000 itself
                // yields register 0.
                realRegisterNumber = (ushort)(completeRegisterNumber - 40000);
                registerType = ModbusInformation.HoldingRegister;
            }
            else if (completeRegisterNumber >= 30000)
            {
                realRegisterNumber = (ushort)(completeRegisterNumber - 30000);
                registerType = ModbusInformation.InputRegister;
            }
            else if (completeRegisterNumber >= 20000)
            {
                realRegisterNumber = (ushort)(completeRegisterNumber - 20000);
                registerType = ModbusInformation.InputStatus;
            }
            else if (completeRegisterNumber >= 10000)
            {
                realRegisterNumber = (ushort)(completeRegisterNumber - 10000);
                registerType = ModbusInformation.CoilStatus;
            }
            else
            {
                // Numbers below 10000 carry no prefix and are taken as InputStatus with the number
                // unchanged, so 5 yields InputStatus 5.
                realRegisterNumber = (ushort)completeRegisterNumber;
                registerType = ModbusInformation.InputStatus;
            }
        }
        /// <summary>
        /// Rebuilds the prefixed number from a type and an offset. It uses the five-digit form when
        /// the offset is below 10000 and the six-digit form otherwise. HoldingRegister 123 gives
        /// 40123 and HoldingRegister 12345 gives 412345. Feeding either result back to
        /// getRealRegisterNumber returns the same type and offset.
        /// </summary>
        public static int getCompleteRegisterNumber(ModbusInformation registerType, ushort realRegisterNumber)
        {
            // HoldingRegister, InputRegister and InputStatus each have their own prefix; every
            // other type falls to the default branch.
            switch (registerType)
            {
                case ModbusInformation.HoldingRegister:
                    // The threshold 10000 matches the width of the five-digit band: offsets 0 to
                    // 9999 fit after one prefix digit, and larger offsets use the six-digit
                    // prefix.
                    if (realRegisterNumber < 10000)
                        return realRegisterNumber + 40000;
                    else
                        return realRegisterNumber + 400000;

                case ModbusInformation.InputRegister:
                    if (realRegisterNumber < 10000)
                        return realRegisterNumber + 30000;
                    else
                        return realRegisterNumber + 300000;

                case ModbusInformation.InputStatus:
                    if (realRegisterNumber < 10000)
                        return realRegisterNumber + 20000;
                    else
                        return realRegisterNumber + 200000;

                // CoilStatus and any other type, DeviceInfo included, take the 1 prefix, so
                // CoilStatus 7 gives 10007, which getRealRegisterNumber maps back to CoilStatus 7.
                default:
                    if (realRegisterNumber < 10000)
                        return realRegisterNumber + 10000;
                    else
                        return realRegisterNumber + 100000;

            }
        }
        /// <summary>
        /// Maps a Modbus function code to the kind of data it addresses. Coil codes map to
        /// CoilStatus, register reads and writes map to HoldingRegister or InputRegister, and
        /// ReportSlaveID maps to DeviceInfo.
        /// </summary>
        public static ModbusInformation getRegisterType(ModbusOpcode opcode)
        {
            switch (opcode)
            {
                case ModbusOpcode.ReadCoilStatus: return ModbusInformation.CoilStatus;
                case ModbusOpcode.ReadInputStatus: return ModbusInformation.InputStatus;
                case ModbusOpcode.ReadHoldingRegisters: return ModbusInformation.HoldingRegister;
                case ModbusOpcode.ReadInputRegisters: return ModbusInformation.InputRegister;
                case ModbusOpcode.ForceSingleCoil: return ModbusInformation.CoilStatus;
                case ModbusOpcode.PresetSingleRegister: return ModbusInformation.HoldingRegister;
                case ModbusOpcode.ForceMultipleCoils: return ModbusInformation.CoilStatus;
                case ModbusOpcode.PresetMultipleRegisters: return ModbusInformation.HoldingRegister;
                // ReportSlaveID is answered with device text rather than with bits or registers,
                // hence DeviceInfo.
                case ModbusOpcode.ReportSlaveID: return ModbusInformation.DeviceInfo;
                case ModbusOpcode.MaskWriteHoldingRegisters: return ModbusInformation.HoldingRegister;
                case ModbusOpcode.ReadWriteHoldingRegisters: return ModbusInformation.HoldingRegister;
                // Any opcode not listed, ReadDeviceId among them, is treated as DeviceInfo.
                default: return ModbusInformation.DeviceInfo;
            }
        }
        /// <summary>
        /// Turns the flat parameter list of a server reply into a ModbusAnswer. Items 0 to 5 form a
        /// fixed header. An exception reply adds one item holding the exception code. A read reply
        /// adds info type, first item and item count, then exactly that many data items from index
        /// 9. Correct becomes true only when every item the chosen path needs is present. A short
        /// list returns early with Correct still false and only the fields read so far filled in.
        /// </summary>
        public static ModbusAnswer AnalizeAnswer(List<ProtocolData> messageParameters)
        {
            ModbusAnswer ret = new ModbusAnswer();
            // Set first so that every early return below reports an unusable answer.
            ret.Correct = false;

            if (messageParameters == null)
                return ret;
            // Six items are the minimum for the header read next; null and shorter lists return
            // the empty answer.
            if (messageParameters.Count < 6)
                return ret;
            // Header layout is hardware ID, software ID and message ID as unsigned longs, then
            // protocol type, device address and opcode as unsigned bytes.
            ret.HardwareID = messageParameters[0].UnsignedLongValue;
            ret.SwID = messageParameters[1].UnsignedLongValue;
            ret.MessageID = messageParameters[2].UnsignedLongValue;
            ret.ProtocolType = (ProtocolTypes)messageParameters[3].UnsignedByteValue;
            ret.DeviceAddress = messageParameters[4].UnsignedByteValue;
            ret.Opcode = (ModbusOpcode)messageParameters[5].UnsignedByteValue;
            // Codes of 0x80 and above mark a Modbus exception reply, whose function code is the
            // request code with its high bit set.
            if ((int)ret.Opcode >= 0x80)
            {
                // An exception reply needs a seventh item for the code; without it the answer
                // stays incorrect.
                if (messageParameters.Count < 7)
                    return ret;
                ret.ExceptionCode = (ModbusExceptionCode)messageParameters[6].UnsignedByteValue;
                // Removing the flag restores the request's opcode, so 0x83 comes back as 0x03 and
                // callers can match the reply to what they asked for.
                ret.Opcode = ret.Opcode - 0x80;
                // An exception reply still counts as a correct answer; callers tell it apart
                // through ExceptionCode.
                ret.Correct = true;
            }
            else
            {
                // Normal replies carry ModbusOk, so callers can test ExceptionCode alone to tell
                // success from a device exception.
                ret.ExceptionCode = ModbusExceptionCode.ModbusOk;
                switch (ret.Opcode)
                {
                    // Opcodes that return data share one layout: item 6 is the info type, item 7
                    // the first item number, item 8 the item count, and the data items follow.
                    case ModbusOpcode.ReadCoilStatus:
                    case ModbusOpcode.ReadInputStatus:
                    case ModbusOpcode.ReadHoldingRegisters:
                    case ModbusOpcode.ReadInputRegisters:
                    case ModbusOpcode.ReadWriteHoldingRegisters:
                    case ModbusOpcode.ReportSlaveID:
                    case ModbusOpcode.ReadDeviceId:
                        // Nine items cover the data header; the data items themselves are counted
                        // only after the item count has been read.
                        if (messageParameters.Count < 9)
                            return ret;

                        // The reply states its own info type, and that value, not the opcode,
                        // decides how the data items are read.
                        ret.InfoType = (ModbusInformation)messageParameters[6].UnsignedByteValue;

                        // Only the list matching the info type is allocated, and the other lists
                        // are not touched here. An info type outside these five cases allocates
                        // nothing, and the item loop below then adds nothing.
                        switch (ret.InfoType)
                        {
                            case ModbusInformation.CoilStatus:
                            case ModbusInformation.InputStatus:
                                ret.BooleanItems = new List<bool>();
                                break;
                            case ModbusInformation.InputRegister:
                            case ModbusInformation.HoldingRegister:
                                ret.NumericItems = new List<ushort>();
                                break;
                            case ModbusInformation.DeviceInfo:
                                ret.TextItems = new List<string>();
                                break;
                        }

                        // First item and item count describe the range the device answered for;
                        // the send-and-wait methods compare them with the request.
                        ret.FirstItem = messageParameters[7].UnsignedShortValue;
                        ret.NumberOfItems = messageParameters[8].UnsignedShortValue;


                        // Data items sit from index 9 on, so a count of N needs at least 9 + N
                        // items. With N = 3, a list of 12 items passes and indices 9, 10 and 11
                        // are read. A shorter list returns with Correct false and the list
                        // allocated but empty.
                        if (messageParameters.Count < 9 + ret.NumberOfItems)
                            return ret;

                        // Each data item is read according to the info type chosen above, so every
                        // item in one reply is of the same kind.
                        for (ushort c = 0; c < ret.NumberOfItems; c++)
                        {
                            switch (ret.InfoType)
                            {
                                case ModbusInformation.CoilStatus:
                                case ModbusInformation.InputStatus:
                                    // Any nonzero byte counts as set, so 0x01 and 0xFF both give
                                    // true.
                                    if (messageParameters[9 + c].UnsignedByteValue != 0)
                                        ret.BooleanItems.Add(true);
                                    else
                                        ret.BooleanItems.Add(false);
                                    break;
                                case ModbusInformation.InputRegister:
                                case ModbusInformation.HoldingRegister:
                                    ret.NumericItems.Add(messageParameters[9 + c].UnsignedShortValue);
                                    break;
                                case ModbusInformation.DeviceInfo:
                                    // Device information arrives as one Unicode string per item,
                                    // kept in reply order.
                                    ret.TextItems.Add(messageParameters[9 + c].UnicodeStringValue);
                                    break;
                            }

                        }

                        // Also reached with a count of zero, which gives a correct answer with an
                        // empty list.
                        ret.Correct = true;
                        break;

                    // Write replies carry no data to decode here, so once the header is read they
                    // are accepted as correct. The default case treats any unlisted opcode the
                    // same way.
                    case ModbusOpcode.ForceSingleCoil:
                    case ModbusOpcode.PresetSingleRegister:
                    case ModbusOpcode.ForceMultipleCoils:
                    case ModbusOpcode.PresetMultipleRegisters:
                    case ModbusOpcode.MaskWriteHoldingRegisters:
                    default:
                        ret.Correct = true;
                        break;

                }

            }
            return ret;
        }
        /// <summary>
        /// Builds the header that every request in this class begins with: protocol type,
        /// word-order flag, bus address and opcode, each as one unsigned byte. Callers append their
        /// operands after these four items. Because the order is fixed, operands always start at
        /// index 4.
        /// </summary>
        public static List<ProtocolData> ModbusCreateMessage(ModbusProtocolType protocolType, bool mostSignificantWordFirst, byte busAddress, ModbusOpcode opcode)
        {
            // Word order travels as a byte: 1 when the most significant word comes first and 0
            // otherwise.
            byte great_word_first = 0;
            if (mostSignificantWordFirst)
                great_word_first = 1;

            return new List<ProtocolData>() { ProtocolData.CreateUByte((byte)protocolType), ProtocolData.CreateUByte(great_word_first), ProtocolData.CreateUByte(busAddress), ProtocolData.CreateUByte((byte)opcode) };
        }
        #region BackGround Message Functions
        /// <summary>
        /// Registers a read of numberOfCoils coils starting at firstCoil as a background message
        /// with rate backGroundRateMs. On success, the server's ID for the message goes into
        /// backGroundMessageID and ModbusOk is returned. No coil values come back through this
        /// call.
        /// </summary>
        public static ModbusExceptionCode ReadCoilStatuses(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                       bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            // Stays ModbusError unless every check below passes, so any unexpected reply ends as
            // an error.
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadCoilStatus);
            // Operands follow the header as the first coil number and then the number of coils,
            // each as a 16-bit item.
            message_parameters.Add(ProtocolData.CreateUShort(firstCoil));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfCoils));

            // Passing true together with backGroundRateMs registers the message as a background
            // one; the send-and-wait overloads pass false and 0 instead.
            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            // The reply is read from message.ReceivedData after this call returns.
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            // Only Error and ServerClosed end the call here; every other condition goes on to
            // check the received bytes.
            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            // Byte 4 of the received data holds the server opcode, which the code compares with
            // the command it expects.
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            // An acknowledgement of the add command is the only reply accepted for a background
            // registration.
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                // Elab_S_MESSAGE_ADDED decodes the acknowledgement. Its IDs are then compared with
                // the request, so an acknowledgement for another hardware or software ID is not
                // taken.
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        // backGroundMessageID is written only here; on every failure path the
                        // caller's value is left as it was.
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            // ModbusError at this point covers a wrong opcode, an acknowledgement that did not
            // decode, or mismatched IDs.
            return result;
        }
        /// <summary>
        /// Background registration of a discrete input read. It is built like the background
        /// ReadCoilStatuses, but uses ReadInputStatus with the first input and the count as
        /// operands.
        /// </summary>
        public static ModbusExceptionCode ReadInputStatuses(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                bool mostSignificantWordFirst, byte busAddress, ushort firstStatus, ushort numberOfStatuses, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputStatus);
            message_parameters.Add(ProtocolData.CreateUShort(firstStatus));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfStatuses));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a holding register read; the operands are the first register
        /// and the register count.
        /// </summary>
        public static ModbusExceptionCode ReadHoldingRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                              bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadHoldingRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegisters));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of an input register read, built the same way as the holding
        /// register read but with ReadInputRegisters.
        /// </summary>
        public static ModbusExceptionCode ReadInputRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                             bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegisters));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a single coil write; firstCoil names the coil and its state
        /// travels as a 16-bit operand.
        /// </summary>
        public static ModbusExceptionCode ForceSingleCoil(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                   bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, bool coilValue, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            // The coil state is sent as a ushort: 1 for on, 0 for off.
            ushort regVal = 0;
            if (coilValue)
                regVal = 1;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceSingleCoil);
            message_parameters.Add(ProtocolData.CreateUShort(firstCoil));
            message_parameters.Add(ProtocolData.CreateUShort(regVal));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a write of registerValue into the holding register
        /// firstRegister.
        /// </summary>
        public static ModbusExceptionCode PresetSingleRegister(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                    bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort registerValue, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetSingleRegister);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(registerValue));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a multi-coil write: first coil, count, then one 16-bit item
        /// per entry of coilValues.
        /// </summary>
        public static ModbusExceptionCode ForceMultipleCoils(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                  bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, List<bool> coilValues, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceMultipleCoils);
            message_parameters.Add(ProtocolData.CreateUShort(firstCoil));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfCoils));

            // Each coil takes a full 16-bit item, 1 or 0, in list order. The count sent above
            // comes from numberOfCoils, not from the list.
            foreach (var aCoil in coilValues)
            {
                ushort regVal = 0;
                if (aCoil)
                    regVal = 1;

                message_parameters.Add(ProtocolData.CreateUShort(regVal));
            }

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a multi-register write: first register, count, then each
        /// value of registerValues in order.
        /// </summary>
        public static ModbusExceptionCode PresetMultipleRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                   bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, List<ushort> registerValues, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetMultipleRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegisters));

            foreach (var aReg in registerValues)
            {
                message_parameters.Add(ProtocolData.CreateUShort(aReg));
            }

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a slave ID report; the request is the bare four-item header
        /// with no operands.
        /// </summary>
        public static ModbusExceptionCode ReportSlaveID(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                               bool mostSignificantWordFirst, byte busAddress, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReportSlaveID);

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a masked write: the register, the AND mask and the OR mask,
        /// in that order.
        /// </summary>
        public static ModbusExceptionCode MaskWriteHoldingRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                             bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort maskAnd, ushort maskOr, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.MaskWriteHoldingRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(maskAnd));
            message_parameters.Add(ProtocolData.CreateUShort(maskOr));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a combined read and write. The operands are read start and
        /// count, write start and count, then the values to write.
        /// </summary>
        public static ModbusExceptionCode ReadWriteHoldingRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                             bool mostSignificantWordFirst, byte busAddress, ushort firstRegisterToRead, ushort numberOfRegistersToRead, ushort firstRegisterToWrite, ushort numberOfRegistersToWrite, List<ushort> registerWriteValues, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadWriteHoldingRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegisterToRead));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegistersToRead));
            message_parameters.Add(ProtocolData.CreateUShort(firstRegisterToWrite));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegistersToWrite));
            foreach (var aReg in registerWriteValues)
            {
                message_parameters.Add(ProtocolData.CreateUShort(aReg));
            }

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Background registration of a device identification read; its operands are two unsigned
        /// bytes rather than 16-bit items.
        /// </summary>
        public static ModbusExceptionCode ReadDeviceID(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                               bool mostSignificantWordFirst, byte busAddress, byte firstObject, bool onlyOneObject, ref uint backGroundMessageID, ushort backGroundRateMs)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadDeviceId);
            // The flag byte precedes the object number and is 0x01 only when onlyOneObject is set.
            byte all_or_single = 0;
            if (onlyOneObject)
                all_or_single = 0x01;
            message_parameters.Add(ProtocolData.CreateUByte(all_or_single));
            message_parameters.Add(ProtocolData.CreateUByte(firstObject));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, true, backGroundRateMs, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_ADD_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE_ADDED(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        backGroundMessageID = msg_ans.MessageID;
                        result = ModbusExceptionCode.ModbusOk;
                    }
                }
            }
            return result;
        }
        #endregion

        #region Send and Wait on Timeout Functions
        /// <summary>
        /// Sends a coil read once, without background registration. On success it clears
        /// resultReadCoils and fills it with the coil values in reply order. The reply must come
        /// from the same hardware and software IDs and bus address, and must echo the coil type,
        /// first coil and count. Otherwise ModbusError is returned and the list is left untouched.
        /// A Modbus exception reply returns its exception code instead.
        /// </summary>
        public static ModbusExceptionCode ReadCoilStatuses(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                  bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, ref List<bool> resultReadCoils)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadCoilStatus);
            message_parameters.Add(ProtocolData.CreateUShort(firstCoil));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfCoils));

            // Passing false and rate 0 sends the message without registering it in the background.
            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            // The direct reply is expected under OP_C_REMOVE_MESSAGE, unlike the OP_C_ADD_MESSAGE
            // acknowledgement that background registrations check.
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                // Elab_S_MESSAGE decodes the whole reply, including the Modbus fields that the
                // checks below examine.
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        // Replies of another protocol type are not examined further and end as
                        // ModbusError.
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            // A reply from another bus address is treated as not answering this
                            // request.
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                // Any nonzero exception code is handed back as the result, so
                                // callers see the device's own error instead of a generic one.
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    // Type, first item and count must all echo the request before
                                    // any value is copied. For example, a reply for coils 10 to 14
                                    // does not satisfy a request for coils 10 to 19.
                                    if (modbus_ans.InfoType == ModbusInformation.CoilStatus)
                                    {
                                        if (modbus_ans.FirstItem == firstCoil)
                                        {
                                            if (modbus_ans.NumberOfItems == numberOfCoils)
                                            {
                                                // The caller's list is reused: it is cleared and
                                                // refilled in place, so it has to exist before the
                                                // call.
                                                resultReadCoils.Clear();
                                                foreach (var aCoil in modbus_ans.BooleanItems)
                                                {
                                                    resultReadCoils.Add(aCoil);
                                                }
                                                result = ModbusExceptionCode.ModbusOk;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait read of discrete inputs. It applies the same checks and copy as the coil
        /// read, with InputStatus as the expected info type and resultReadStatuses as the target.
        /// </summary>
        public static ModbusExceptionCode ReadInputStatuses(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                 bool mostSignificantWordFirst, byte busAddress, ushort firstStatus, ushort numberOfStatuses, ref List<bool> resultReadStatuses)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputStatus);
            message_parameters.Add(ProtocolData.CreateUShort(firstStatus));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfStatuses));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    // A reply typed as CoilStatus is rejected here, even if the
                                    // address and count match.
                                    if (modbus_ans.InfoType == ModbusInformation.InputStatus)
                                    {
                                        if (modbus_ans.FirstItem == firstStatus)
                                        {
                                            if (modbus_ans.NumberOfItems == numberOfStatuses)
                                            {
                                                resultReadStatuses.Clear();
                                                foreach (var aCoil in modbus_ans.BooleanItems)
                                                {
                                                    resultReadStatuses.Add(aCoil);
                                                }
                                                result = ModbusExceptionCode.ModbusOk;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait read of holding registers into resultReadRegisters. It succeeds only when
        /// the reply echoes HoldingRegister, firstRegister and numberOfRegisters.
        /// </summary>
        public static ModbusExceptionCode ReadHoldingRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                              bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref List<ushort> resultReadRegisters)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadHoldingRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegisters));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    if (modbus_ans.InfoType == ModbusInformation.HoldingRegister)
                                    {
                                        if (modbus_ans.FirstItem == firstRegister)
                                        {
                                            if (modbus_ans.NumberOfItems == numberOfRegisters)
                                            {
                                                resultReadRegisters.Clear();
                                                // Register values are copied in the order the reply
                                                // lists them, replacing whatever the list held
                                                // before.
                                                foreach (var aReg in modbus_ans.NumericItems)
                                                {
                                                    resultReadRegisters.Add(aReg);
                                                }
                                                result = ModbusExceptionCode.ModbusOk;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait read of input registers into resultReadRegisters, with the same echo
        /// checks as the holding register read.
        /// </summary>
        public static ModbusExceptionCode ReadInputRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                             bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, ref List<ushort> resultReadRegisters)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadInputRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegisters));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    // Input registers must come back typed as InputRegister; a
                                    // HoldingRegister reply with the same numbers is rejected.
                                    if (modbus_ans.InfoType == ModbusInformation.InputRegister)
                                    {
                                        if (modbus_ans.FirstItem == firstRegister)
                                        {
                                            if (modbus_ans.NumberOfItems == numberOfRegisters)
                                            {
                                                resultReadRegisters.Clear();
                                                foreach (var aReg in modbus_ans.NumericItems)
                                                {
                                                    resultReadRegisters.Add(aReg);
                                                }
                                                result = ModbusExceptionCode.ModbusOk;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait write of one coil. Success needs only a correct Modbus reply from the same
        /// IDs and bus address without an exception.
        /// </summary>
        public static ModbusExceptionCode ForceSingleCoil(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                   bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, bool coilValue)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;


            ushort regVal = 0;
            if (coilValue)
                regVal = 1;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceSingleCoil);
            message_parameters.Add(ProtocolData.CreateUShort(firstCoil));
            message_parameters.Add(ProtocolData.CreateUShort(regVal));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    // No echo of the coil number or value is compared here;
                                    // reaching this branch is enough for ModbusOk.
                                    result = ModbusExceptionCode.ModbusOk;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait write of one holding register, accepted on the same terms as the single
        /// coil write.
        /// </summary>
        public static ModbusExceptionCode PresetSingleRegister(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                   bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort registerValue)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetSingleRegister);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(registerValue));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    result = ModbusExceptionCode.ModbusOk;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait write of several coils; each coil is sent as a 16-bit 1 or 0 after the
        /// first coil and the count.
        /// </summary>
        public static ModbusExceptionCode ForceMultipleCoils(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                  bool mostSignificantWordFirst, byte busAddress, ushort firstCoil, ushort numberOfCoils, List<bool> coilValues)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ForceMultipleCoils);
            message_parameters.Add(ProtocolData.CreateUShort(firstCoil));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfCoils));

            // Coils are sent in list order; the count above is taken from numberOfCoils, not from
            // the list.
            foreach (var aCoil in coilValues)
            {
                ushort regVal = 0;
                if (aCoil)
                    regVal = 1;

                message_parameters.Add(ProtocolData.CreateUShort(regVal));
            }

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    result = ModbusExceptionCode.ModbusOk;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait write of several holding registers; the values follow the first register
        /// and count in list order.
        /// </summary>
        public static ModbusExceptionCode PresetMultipleRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                   bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort numberOfRegisters, List<ushort> registerValues)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.PresetMultipleRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegisters));

            foreach (var aReg in registerValues)
            {
                message_parameters.Add(ProtocolData.CreateUShort(aReg));
            }

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    result = ModbusExceptionCode.ModbusOk;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait slave ID request. On success, slaveID receives the first text item of a
        /// DeviceInfo reply, and any further items are ignored.
        /// </summary>
        public static ModbusExceptionCode ReportSlaveID(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                                  bool mostSignificantWordFirst, byte busAddress, ref string slaveID)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReportSlaveID);

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    // Only a DeviceInfo reply supplies the ID; other types leave
                                    // slaveID unchanged and return ModbusError.
                                    if (modbus_ans.InfoType == ModbusInformation.DeviceInfo)
                                    {
                                        slaveID = modbus_ans.TextItems[0];
                                        result = ModbusExceptionCode.ModbusOk;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait masked write of one holding register, with the AND mask sent before the OR
        /// mask.
        /// </summary>
        public static ModbusExceptionCode MaskWriteHoldingRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                            bool mostSignificantWordFirst, byte busAddress, ushort firstRegister, ushort maskAnd, ushort maskOr)
        {

            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.MaskWriteHoldingRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegister));
            message_parameters.Add(ProtocolData.CreateUShort(maskAnd));
            message_parameters.Add(ProtocolData.CreateUShort(maskOr));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    result = ModbusExceptionCode.ModbusOk;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait combined read and write. The reply is checked only against the read part,
        /// firstRegisterToRead and numberOfRegistersToRead, and its values go into
        /// resultReadRegisters.
        /// </summary>
        public static ModbusExceptionCode ReadWriteHoldingRegisters(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                              bool mostSignificantWordFirst, byte busAddress, ushort firstRegisterToRead, ushort numberOfRegistersToRead, ushort firstRegisterToWrite, ushort numberOfRegistersToWrite, List<ushort> registerWriteValues, ref List<ushort> resultReadRegisters)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadWriteHoldingRegisters);
            message_parameters.Add(ProtocolData.CreateUShort(firstRegisterToRead));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegistersToRead));
            message_parameters.Add(ProtocolData.CreateUShort(firstRegisterToWrite));
            message_parameters.Add(ProtocolData.CreateUShort(numberOfRegistersToWrite));
            // Write values follow the four range items in list order.
            foreach (var aReg in registerWriteValues)
            {
                message_parameters.Add(ProtocolData.CreateUShort(aReg));
            }

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }
            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    if (modbus_ans.InfoType == ModbusInformation.HoldingRegister)
                                    {
                                        // The write start and count take no part in this
                                        // comparison; only the read range must match.
                                        if (modbus_ans.FirstItem == firstRegisterToRead)
                                        {
                                            if (modbus_ans.NumberOfItems == numberOfRegistersToRead)
                                            {
                                                resultReadRegisters.Clear();
                                                foreach (var aReg in modbus_ans.NumericItems)
                                                {
                                                    resultReadRegisters.Add(aReg);
                                                }
                                                result = ModbusExceptionCode.ModbusOk;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Send-and-wait device identification read; every text item of a DeviceInfo reply is
        /// copied into resultDeviceIds in order.
        /// </summary>
        public static ModbusExceptionCode ReadDeviceID(CommClient client, uint hardwareID, uint softwareID, byte maxTry, ushort timeoutMs, ModbusProtocolType protocolType,
                               bool mostSignificantWordFirst, byte busAddress, byte firstObject, bool onlyOneObject, ref List<string> resultDeviceIds)
        {
            ModbusExceptionCode result = ModbusExceptionCode.ModbusError;

            var message_parameters = ModBusProtocol.ModbusCreateMessage(protocolType, mostSignificantWordFirst, busAddress, ModbusOpcode.ReadDeviceId);
            byte all_or_single = 0;
            if (onlyOneObject)
                all_or_single = 0x01;
            message_parameters.Add(ProtocolData.CreateUByte(all_or_single));
            message_parameters.Add(ProtocolData.CreateUByte(firstObject));

            var message = ServerProtocol.Create_C_ADD_MESSAGE(hardwareID, softwareID, false, 0, maxTry, timeoutMs, 0, message_parameters);
            ResultCondition res = client.SendMessageAndWaitForAnswer(message, true);

            switch (res)
            {
                case ResultCondition.Error: return ModbusExceptionCode.ModbusError;
                case ResultCondition.ServerClosed: return ModbusExceptionCode.ModbusServerClosed;
            }

            var opcode = (ProtocolOpcodes)message.ReceivedData[4];
            if (opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
            {
                var msg_ans = ServerProtocol.Elab_S_MESSAGE(message);
                if (msg_ans.Correct)
                {
                    if ((msg_ans.HardwareID == hardwareID) && (msg_ans.SwID == softwareID))
                    {
                        if (msg_ans.ProtocolType == ProtocolTypes.Modbus)
                        {
                            var modbus_ans = (ModbusAnswer)msg_ans;
                            if (modbus_ans.DeviceAddress == busAddress)
                            {
                                if (modbus_ans.ExceptionCode != 0)
                                {
                                    result = modbus_ans.ExceptionCode;
                                }
                                else
                                {
                                    // Unlike the register reads, no first item or count is
                                    // compared; any DeviceInfo reply from the right address is
                                    // accepted.
                                    if (modbus_ans.InfoType == ModbusInformation.DeviceInfo)
                                    {
                                        resultDeviceIds.Clear();
                                        foreach (var aDevId in modbus_ans.TextItems)
                                        {
                                            resultDeviceIds.Add(aDevId);
                                        }
                                        result = ModbusExceptionCode.ModbusOk;
                                    }


                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        #region Utility
        /// <summary>
        /// Combines numregs consecutive registers from offset into one number and moves offset past
        /// them, so several values can be read from one list in sequence. With Mswf set, the first
        /// register is the most significant word; otherwise the last one is. When signed is set, a
        /// one- or two-register value above the largest positive value is made negative by two's
        /// complement. For example, registers 0xFFFF, 0xFFFE with Mswf give 4294967294, which is
        /// above 2147483647, so 4294967296 is subtracted and the result is -2.
        /// </summary>
        public static double fromRegs(List<ushort> registers, ref int offset, int numregs, bool signed, bool Mswf)
        {

            ulong val = 0;

            for (int i = 0; i < numregs; i++)
            {
                int index;

                // With the low word first, the loop walks backwards so the highest word still
                // enters first: registers 0x0001, 0x0002 give 0x00020001, which is 131073.
                if (Mswf)
                    index = offset + i;
                else
                    index = offset + (numregs - 1 - i);

                // Shifting before each OR pushes earlier words up by 16 bits, so after the last
                // pass the first word taken sits highest.
                val <<= 16;
                val |= registers[index];
            }

            // Offset moves on before the signed check, so it advances even when that check fails.
            offset += numregs;

            // The unsigned total becomes a double, which is also the return type, so the signed
            // step below works in floating point.
            double result = val;

            if (signed)
            {
                int bits_number;
                switch (numregs)
                {
                    case 1:
                        bits_number = 16;
                        break;
                    case 2:
                        bits_number = 32;
                        break;
                    default:
                        // More than two registers cannot be read as signed; the error is logged
                        // and the unsigned value is returned.
                        GenericBiz.Logger.LogError("too much registers");
                        return result;
                }

                // The bound is 32767 for 16 bits and 2147483647 for 32 bits; anything above it is
                // a negative number in two's complement.
                double max_positive = Math.Pow(2, bits_number - 1) - 1;

                if (result > max_positive)
                {
                    double maxVal = Math.Pow(2, bits_number);
                    result = result - maxVal;
                }

            }

            return result;
        }
        /// <summary>
        /// Inverse of the numeric fromRegs: writes value into numregs existing entries from offset
        /// and moves offset past them. With Mswf set, the most significant word goes into the first
        /// slot, so fromRegs with the same flag reads it back; 0x00020001 over two registers
        /// becomes 0x0002, 0x0001. Only numregs words are written, so higher bits are dropped:
        /// 70000 in one register stores 4464.
        /// </summary>
        public static void toRegs(long value, List<ushort> registers, ref int offset, int numregs, bool Mswf)
        {
            // A negative value is first turned into its two's complement form for 16 or 32 bits.
            // For example, -2 over two registers becomes 4294967294, stored with Mswf as 0xFFFF
            // then 0xFFFE.
            if (value < 0)
            {
                int bits_number;
                switch (numregs)
                {
                    case 1:
                        bits_number = 16;
                        break;
                    case 2:
                        bits_number = 32;
                        break;
                    default:
                        // For more than two registers a negative value is refused: the error is
                        // logged, and neither the list nor offset changes.
                        GenericBiz.Logger.LogError("too much registers");
                        return;
                }
                // 2^16 or 2^32 is added as a long, and a power of two converts from the double
                // exactly.
                long minVal = (long)Math.Pow(2, bits_number);

                value = value + minVal;
            }

            ulong tempVal = (ulong)value;

            for (int i = 0; i < numregs; i++)
            {

                int index;

                // With Mswf the loop fills slots from the last one backwards, because each pass
                // takes the lowest remaining word.
                if (Mswf)
                    index = offset + (numregs - 1 - i);
                else
                    index = offset + i;

                // This assigns through the indexer instead of adding, so the list needs at least
                // offset + numregs entries already.
                registers[index] = (ushort)(tempVal & 0x0000FFFF);
                tempVal >>= 16;
            }

            offset += numregs;

        }
        /// <summary>
        /// Reads numregs registers from offset as text, two bytes per register, and converts them
        /// with the device character set. The low byte of each register comes before the high byte,
        /// so 0x4241 contributes 0x41 then 0x42. Offset always advances by numregs, even when no
        /// character set is given and an empty string is returned. The decoded text is cut at its
        /// first null character.
        /// </summary>
        public static String fromRegs(List<ushort> registers, ref int offset, int numregs, CustomCharSets charSets, ErrorUtil errorMessages, GenericBiz.Languages languages)
        {

            List<byte> sequence = new List<byte>();

            for (int i = 0; i < numregs; i++)
            {
                sequence.Add((byte)(registers[offset] & 0xff));
                sequence.Add((byte)((registers[offset] >> 8) & 0xff));
                offset++;
            }

            // The bytes are already consumed at this point, so a missing character set still moves
            // offset on.
            if (charSets == null)
            {
                GenericBiz.Logger.LogError("No charsets");
                return "";
            }

            int len = 0;

            String resVal;
            // len is passed by reference to convertFromDevice, and its value is not read
            // afterwards.
            resVal = charSets.convertFromDevice(sequence, ref len, sequence.Count, errorMessages, languages);

            // Everything from the first null character on is dropped, so a fixed-width field
            // returns only its text.
            int nullIndex = resVal.IndexOf('\0');

            if (nullIndex >= 0)
            {
                resVal = resVal.Substring(0, nullIndex);
            }

            return resVal;
        }
        /// <summary>
        /// Writes value as text into numregs registers from offset, two bytes per register with the
        /// low byte first, mirroring the text fromRegs. The registers are cleared before anything
        /// else, so a missing character set or a failed conversion leaves them zero. Offset
        /// advances by numregs on every path.
        /// </summary>
        public static void toRegs(String value, List<ushort> registers, ref int offset, int numregs, CustomCharSets charSets, ErrorUtil errorMessages, GenericBiz.Languages languages)
        {
            for (int i = 0; i < numregs; i++)
            {
                // Cleared first so that every exit path leaves defined register contents.
                registers[offset + i] = 0;
            }

            if (charSets == null)
            {
                GenericBiz.Logger.LogError("No charsets");
                offset += numregs;
                return;
            }

            // A null is appended so the stored text carries its own end marker.
            value = value + '\0';

            // One less than the field size in bytes, 7 for four registers; it goes to
            // convertToDevice with the text.
            int len = (numregs * 2) - 1;

            List<byte> sequence;

            //mi aspetto sempre un null terminator
            sequence = charSets.convertToDevice(value, len, errorMessages, languages);

            // A null conversion result leaves the cleared registers as they are and only moves
            // offset.
            if (sequence == null)
            {
                offset += numregs;
                return;
            }

            // Short results are padded with zero bytes to exactly two per register, so the packing
            // loop below never reads past the end.
            while (sequence.Count < (numregs * 2))
                sequence.Add(0x00); //la stringa e' sempre lunga il doppio del numero di registri (un carattere occupa 8 bit)

            // Each register takes a pair of bytes, the second as the high byte: bytes 0x41, 0x42
            // become 0x4241. Bytes beyond numregs * 2 are not used.
            int ii = 0;
            for (int i = 0; i < numregs; i++)
            {
                ushort val = sequence[ii + 1];
                val <<= 8;
                val |= (ushort)sequence[ii];
                ii = ii + 2;
                registers[offset++] = val;
            }
        }
        /// <summary>
        /// Renders numberOfRegister registers from startIndex as hexadecimal, two digits per byte.
        /// Each byte is prepended, so the result runs from the last register to the first, each
        /// register high byte then low byte: registers 0x1234, 0xABCD give ABCD1234. startIndex is
        /// a copy, so the caller's value does not move, unlike offset in fromRegs and toRegs.
        /// </summary>
        public static String registersToHexString(List<ushort> registers, int startIndex, int numberOfRegister, bool removeNull)
        {

            String resVal = "";

            for (int i = 0; i < numberOfRegister; i++)
            {
                resVal = (registers[startIndex] & 0xff).ToString("X2") + resVal;
                resVal = (registers[startIndex] >> 8).ToString("X2") + resVal;

                startIndex++;
            }

            if (removeNull)
            {
                int nullIndex = resVal.IndexOf('\0');

                if (nullIndex >= 0)
                {
                    resVal = resVal.Substring(0, nullIndex);
                }
            }


            return resVal;
        }


        #endregion
    }
}
