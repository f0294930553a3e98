/*
 * Encodes Modbus requests and decodes their replies for three framings chosen through the
 * protocolInfo array. TCP uses a six-byte header carrying transaction ID, protocol ID and length.
 * UDP uses an ASCII prefix, a marker byte, two MAC addresses and a CRC. Any other version gets a
 * default framing with only a trailing CRC. Callers describe a request as a boxed Object[] indexed
 * by the offset enums. CreateMessage turns it into bytes; CheckForCompleteAnswer decides whether
 * received bytes form a whole reply; isResponceCorrect matches it to the query;
 * getResponceDefinition turns it back into a boxed Object[]. The only shared state is the static
 * UDP header, set once in the static constructor.
 */
using System;
using System.Text;
using System.IO;

namespace FenreMex
{
    public class Modbus
    {
        /// <summary>
        /// Indices into the protocolInfo array. Each slot is unboxed with a fixed type where it is
        /// used: version as ModbusProtocolVersions, byteMSBF as bool, transactionID and protocolID
        /// as UInt16, and both MACs as byte arrays of at least six bytes. Boxing a different type,
        /// such as an int where a UInt16 is read, makes the unboxing cast throw
        /// InvalidCastException.
        /// </summary>
        public enum protocolInfoOffsets
        {
            version = 0,
            /// <summary>
            /// Only data words follow this flag; addresses, counts and header fields are always
            /// written most significant byte first.
            /// </summary>
            byteMSBF = 1,
            transactionID = 2,
            protocolID = 3,
            senderMac = 4,
            destMac = 5,
        }

        /// <summary>
        /// Every query array starts with slave address and opcode as boxed bytes; the
        /// opcode-specific enums below continue from index 2.
        /// </summary>
        public enum queryDefOffsets
        {
            slaveAddress = 0,
            opcode = 1,
        }

        /// <summary>
        /// onlyOneObject is unboxed as a byte and compared with 1; objectID is a 1-based object
        /// number, also a boxed byte.
        /// </summary>
        public enum queryReadDeviceIDOffsets
        {
            onlyOneObject = 2,
            objectID = 3,
        }

        /// <summary>
        /// Item numbers in query arrays are 1-based boxed UInt16 values. CreateMessage subtracts
        /// one before sending, so item 1 goes out as address 0.
        /// </summary>
        public enum querySimpleReadOffsets
        {
            firstItem = 2,
            numberOfItems = 3,
        }

        /// <summary>
        /// value is a boxed bool for ForceSingleCoil and a boxed UInt16 for PresetSingleRegister.
        /// </summary>
        public enum queryForceSingleItemOffsets
        {
            firstItem = 2,
            value = 3,
        }

        /// <summary>
        /// Values start at firstValue and fill numberOfItems slots: bools for coils, UInt16 for
        /// registers.
        /// </summary>
        public enum queryPresetMultipleItemsOffsets
        {
            firstItem = 2,
            numberOfItems = 3,
            firstValue = 4,
        }

        public enum queryMaskWriteOffsets
        {
            firstItem = 2,
            andMask = 3,
            orMask = 4,
        }

        /// <summary>
        /// numberOfWriteItems UInt16 values follow from firstValue; the read range carries no
        /// values.
        /// </summary>
        public enum queryReadWriteOffsets
        {
            firstReadItem = 2,
            numberOfReadItems = 3,
            firstWriteItem = 4,
            numberOfWriteItems = 5,
            firstValue = 6,
        }

        /// <summary>
        /// Layout of the arrays returned by getResponceDefinition and the timeout and error
        /// builders. Index 0 is the slave address and index 1 the opcode, both bytes; the read
        /// layout or the exception layout follows.
        /// </summary>
        public enum responseDefOffsets
        {
            slaveAddress = 0,
            opcode = 1,
        }

        /// <summary>
        /// infoType is a byte tag: 0 for coils, 1 for inputs, 3 for input registers, 4 for holding
        /// registers, 5 for identification text. firstInfo is the 1-based first item, numberOfInfos
        /// the count, and the values start at firstValue.
        /// </summary>
        public enum responseReadOffsets
        {
            infoType = 2,
            firstInfo = 3,
            numberOfInfos = 4,
            firstValue = 5,
        }

        /// <summary>
        /// Exception arrays have exactly three slots; the code is a byte.
        /// </summary>
        public enum responseExceptionOffsets
        {
            exceptionCode = 2,
        }

        #region UDP

        /// <summary>
        /// Shared by CreateMessage, which writes these bytes into UDP queries, and by
        /// CheckForCompleteAnswer and isResponceCorrect, which read replies at positions derived
        /// from the header length.
        /// </summary>
        static private byte[] UDP_HEADER;
        static private byte UDP_HEADER_QUERY;
        static private byte UDP_HEADER_ANSWER;

        #endregion UDP

        #region constructor

        static Modbus()
        {
            // The header is 13 ASCII bytes. Queries carry UDP_HEADER_QUERY right after it, and
            // CheckForCompleteAnswer requires UDP_HEADER_ANSWER at that same position in replies.
            UDP_HEADER = Encoding.ASCII.GetBytes("PRIVENO-MUDP-");
            UDP_HEADER_QUERY = 0x51;
            UDP_HEADER_ANSWER = 0x41;
        }

        #endregion constructor

        #region private functions

        #region basic functions

        /// <summary>
        /// Computes the Modbus CRC-16 over size bytes from offset. It starts at 0xFFFF; for each
        /// byte it XORs the byte in and then shifts right eight times, XORing 0xA001 whenever a 1
        /// bit falls out. Callers append the result low byte first and read received CRCs the same
        /// way. There is no bounds check: offset + size must lie within the buffer.
        /// </summary>
        static private UInt16 CalcCrc16(byte[] buffer, UInt16 offset, UInt16 size)
        {
            UInt16 crc16 = 0xffff;
            UInt16 i = 0;
            UInt16 j = offset;

            while (i < size)
            {
                crc16 ^= buffer[j];
                byte tmp = 0;
                while (tmp < 8)
                {
                    byte flag = (byte)(crc16 & 1);
                    crc16 = (UInt16)(crc16 >> 1);
                    tmp++;
                    if (flag != 0)
                    {
                        crc16 = (UInt16)(crc16 ^ 0xa001);
                    }
                }

                i++;
                j++;
            }

            return crc16;
        }

        #endregion basic functions

        /// <summary>
        /// True only when start through start + count - 1 lies inside data. A null array, a
        /// negative start or a negative count gives false; a zero count with start equal to the
        /// length gives true.
        /// </summary>
        static private bool HasBytes(byte[] data, int start, int count)
        {
            return data != null && start >= 0 && count >= 0 && data.Length >= start + count;
        }

        /// <summary>
        /// With the flag set, 0x1234 goes out as 12 34; otherwise it goes out as 34 12.
        /// </summary>
        static private void WriteWord(MemoryStream stream, UInt16 value, bool mostSignificantByteFirst)
        {
            if (mostSignificantByteFirst)
            {
                stream.WriteByte((byte)(value >> 8));
                stream.WriteByte((byte)(value & 0xff));
            }
            else
            {
                stream.WriteByte((byte)(value & 0xff));
                stream.WriteByte((byte)(value >> 8));
            }
        }


        #endregion private functions

        #region public functions

        /// <summary>
        /// Returns the request bytes, or null for an opcode it does not encode; both arrays must
        /// hold the boxed types named on the offset enums. The frame is built in three passes: the
        /// protocol header with its length left at zero, then the PDU for the opcode, then the
        /// length or CRC once the size is known.
        /// </summary>
        static public byte[] CreateMessage(Object[] protocolInfo, Object[] queryDef)
        {
            MemoryStream stream = new MemoryStream();

            ModbusProtocolVersions protocolVersion = (ModbusProtocolVersions)protocolInfo[(byte)protocolInfoOffsets.version];
            bool byteMSBF = (bool)protocolInfo[(byte)protocolInfoOffsets.byteMSBF];

            switch (protocolVersion)
            {
                case ModbusProtocolVersions.tcp:
                    {
                        // Transaction ID and protocol ID go out MSB first, followed by two zero
                        // bytes that hold the length until it is patched at the end.
                        UInt16 protocolTransactionIdentifier = (UInt16)protocolInfo[(byte)protocolInfoOffsets.transactionID];
                        stream.WriteByte((byte)(protocolTransactionIdentifier >> 8));
                        stream.WriteByte((byte)(protocolTransactionIdentifier & 0xff));
                        UInt16 protocolIdentifier = (UInt16)protocolInfo[(byte)protocolInfoOffsets.protocolID];
                        stream.WriteByte((byte)(protocolIdentifier >> 8));
                        stream.WriteByte((byte)(protocolIdentifier & 0xff));
                        stream.WriteByte(0);
                        stream.WriteByte(0);
                    }
                    break;
                case ModbusProtocolVersions.udp:
                    {
                        // Writes the ASCII prefix, the query marker, the first six bytes of the
                        // sender and destination MACs, the transaction ID, and two zero bytes.
                        stream.Write(UDP_HEADER, 0, UDP_HEADER.Length);
                        stream.WriteByte(UDP_HEADER_QUERY);
                        stream.Write((byte[])protocolInfo[(byte)protocolInfoOffsets.senderMac], 0, 6);
                        stream.Write((byte[])protocolInfo[(byte)protocolInfoOffsets.destMac], 0, 6);
                        UInt16 protocolTransactionIdentifier = (UInt16)protocolInfo[(byte)protocolInfoOffsets.transactionID];
                        stream.WriteByte((byte)(protocolTransactionIdentifier >> 8));
                        stream.WriteByte((byte)(protocolTransactionIdentifier & 0xff));
                        stream.WriteByte(0);
                        stream.WriteByte(0);
                    }
                    break;
            }

            // The slave address and opcode come first in the PDU for every framing; the response
            // decoders rely on this when they read both at the PDU offset.
            stream.WriteByte((byte)queryDef[(byte)queryDefOffsets.slaveAddress]);
            byte opcode = (byte)queryDef[(byte)queryDefOffsets.opcode];
            stream.WriteByte(opcode);

            // The unknown-opcode branch below returns null, so the partly written stream is never
            // turned into a frame.
            switch ((ModbusOpcode)opcode)
            {
                case ModbusOpcode.ReadCoilStatus:
                case ModbusOpcode.ReadInputStatus:
                case ModbusOpcode.ReadHoldingRegisters:
                case ModbusOpcode.ReadInputRegisters:
                    {
                        // For example, first item 1 and count 10 add 00 00 00 0A after the opcode.
                        UInt16 firstItem = (UInt16)queryDef[(byte)querySimpleReadOffsets.firstItem];
                        firstItem--;
                        stream.WriteByte((byte)(firstItem >> 8));
                        stream.WriteByte((byte)(firstItem & 0xff));
                        UInt16 numberOfItems = (UInt16)queryDef[(byte)querySimpleReadOffsets.numberOfItems];
                        stream.WriteByte((byte)(numberOfItems >> 8));
                        stream.WriteByte((byte)(numberOfItems & 0xff));
                    }
                    break;

                case ModbusOpcode.ForceSingleCoil:
                    {
                        UInt16 firstItem = (UInt16)queryDef[(byte)queryForceSingleItemOffsets.firstItem];
                        firstItem--;
                        stream.WriteByte((byte)(firstItem >> 8));
                        stream.WriteByte((byte)(firstItem & 0xff));
                        UInt16 newValue;
                        // A true coil is sent as 0xFF00 and a false one as 0; with byteMSBF false
                        // they go out as 00 FF and 00 00.
                        if ((bool)queryDef[(byte)queryForceSingleItemOffsets.value])
                        {
                            newValue = 0xff00;
                        }
                        else
                        {
                            newValue = 0x0000;
                        }
                        WriteWord(stream, newValue, byteMSBF);
                    }
                    break;

                case ModbusOpcode.PresetSingleRegister:
                    {
                        UInt16 firstItem = (UInt16)queryDef[(byte)queryForceSingleItemOffsets.firstItem];
                        firstItem--;
                        stream.WriteByte((byte)(firstItem >> 8));
                        stream.WriteByte((byte)(firstItem & 0xff));
                        // The register value honours byteMSBF, while the address just before it is
                        // always MSB first.
                        UInt16 newValue = (UInt16)queryDef[(byte)queryForceSingleItemOffsets.value];
                        WriteWord(stream, newValue, byteMSBF);
                    }
                    break;

                case ModbusOpcode.ForceMultipleCoils:
                    {
                        UInt16 firstItem = (UInt16)queryDef[(byte)queryPresetMultipleItemsOffsets.firstItem];
                        firstItem--;
                        stream.WriteByte((byte)(firstItem >> 8));
                        stream.WriteByte((byte)(firstItem & 0xff));
                        UInt16 numberOfItems = (UInt16)queryDef[(byte)queryPresetMultipleItemsOffsets.numberOfItems];
                        stream.WriteByte((byte)(numberOfItems >> 8));
                        stream.WriteByte((byte)(numberOfItems & 0xff));
                        // The byte count is the item count divided by eight, rounded up: 10 coils
                        // give 2 and 8 coils give 1.
                        byte numberOfBytes = 0;
                        UInt16 nbtmp = numberOfItems;
                        while (nbtmp != 0)
                        {
                            numberOfBytes++;
                            if (nbtmp >= 8)
                            {
                                nbtmp -= 8;
                            }
                            else
                            {
                                nbtmp = 0;
                            }
                        }
                        stream.WriteByte(numberOfBytes);
                        UInt16 j = 0;
                        // Packs the bool values least significant bit first. The inner loop ends
                        // when the flag shifts out after eight bits or the values run out. With 10
                        // coils, values 0 to 7 fill the first byte and values 8 and 9 land in bits
                        // 0 and 1 of the second. j carries on across bytes, so it always indexes
                        // the next value.
                        while (numberOfItems > 0)
                        {
                            byte tmp = 0;
                            byte flag = 0x01;
                            while (numberOfItems > 0)
                            {
                                if ((bool)queryDef[(byte)queryPresetMultipleItemsOffsets.firstValue + j])
                                {
                                    tmp |= flag;
                                }
                                numberOfItems--;
                                j++;
                                flag <<= 1;
                                if (flag == 0)
                                {
                                    break; //goto next byte
                                }
                            }
                            stream.WriteByte(tmp);
                        }
                    }
                    break;

                case ModbusOpcode.PresetMultipleRegisters:
                    {
                        UInt16 firstItem = (UInt16)queryDef[(byte)queryPresetMultipleItemsOffsets.firstItem];
                        firstItem--;
                        stream.WriteByte((byte)(firstItem >> 8));
                        stream.WriteByte((byte)(firstItem & 0xff));
                        UInt16 numberOfItems = (UInt16)queryDef[(byte)queryPresetMultipleItemsOffsets.numberOfItems];
                        stream.WriteByte((byte)(numberOfItems >> 8));
                        stream.WriteByte((byte)(numberOfItems & 0xff));
                        // Two bytes per register, stored in a single byte.
                        stream.WriteByte((byte)(numberOfItems * 2));
                        for (UInt16 i = 0; i < numberOfItems; i++)
                        {
                            UInt16 newValue = (UInt16)queryDef[(byte)queryPresetMultipleItemsOffsets.firstValue + i];
                            WriteWord(stream, newValue, byteMSBF);
                        }
                    }
                    break;

                case ModbusOpcode.MaskWriteHoldingRegisters:
                    {
                        UInt16 firstItem = (UInt16)queryDef[(byte)queryMaskWriteOffsets.firstItem];
                        firstItem--;
                        stream.WriteByte((byte)(firstItem >> 8));
                        stream.WriteByte((byte)(firstItem & 0xff));
                        UInt16 andMask = (UInt16)queryDef[(byte)queryMaskWriteOffsets.andMask];
                        WriteWord(stream, andMask, byteMSBF);
                        UInt16 orMask = (UInt16)queryDef[(byte)queryMaskWriteOffsets.orMask];
                        WriteWord(stream, orMask, byteMSBF);
                    }
                    break;

                // The read range is written before the write range. getResponceDefinition relies
                // on this when it takes the register count from the same query position as for a
                // plain read.
                case ModbusOpcode.ReadWriteHoldingRegisters:
                    {
                        UInt16 firstReadItem = (UInt16)queryDef[(byte)queryReadWriteOffsets.firstReadItem];
                        firstReadItem--;
                        stream.WriteByte((byte)(firstReadItem >> 8));
                        stream.WriteByte((byte)(firstReadItem & 0xff));
                        UInt16 numberOfReadItems = (UInt16)queryDef[(byte)queryReadWriteOffsets.numberOfReadItems];
                        stream.WriteByte((byte)(numberOfReadItems >> 8));
                        stream.WriteByte((byte)(numberOfReadItems & 0xff));
                        UInt16 firstWriteItem = (UInt16)queryDef[(byte)queryReadWriteOffsets.firstWriteItem];
                        firstWriteItem--;
                        stream.WriteByte((byte)(firstWriteItem >> 8));
                        stream.WriteByte((byte)(firstWriteItem & 0xff));
                        UInt16 numberOfWriteItems = (UInt16)queryDef[(byte)queryReadWriteOffsets.numberOfWriteItems];
                        stream.WriteByte((byte)(numberOfWriteItems >> 8));
                        stream.WriteByte((byte)(numberOfWriteItems & 0xff));
                        stream.WriteByte((byte)(numberOfWriteItems * 2));
                        for (UInt16 i = 0; i < numberOfWriteItems; i++)
                        {
                            UInt16 newValue = (UInt16)queryDef[(byte)queryReadWriteOffsets.firstValue + i];
                            WriteWord(stream, newValue, byteMSBF);
                        }
                    }
                    break;

                // Builds the read-device-identification request: 14 as the MEI type byte, then a
                // read code, then the 0-based object ID. Object 1 (wire 0) gives code 1, object 5
                // (wire 4) gives code 2, and object 128 (wire 127) gives code 3. onlyOneObject
                // equal to 1 overrides all of these with code 4.
                case ModbusOpcode.ReadDeviceId:
                    {
                        byte objId = (byte)queryDef[(byte)queryReadDeviceIDOffsets.objectID];
                        objId--;
                        byte code = 0;
                        if (objId < 3)
                        {
                            code = 1;
                        }
                        else if (objId < 127)
                        {
                            code = 2;
                        }
                        else
                        {
                            code = 3;
                        }

                        if((byte)queryDef[(byte)queryReadDeviceIDOffsets.onlyOneObject] == 1)
                        {
                            code = 4;
                        }

                        stream.WriteByte(14);
                        stream.WriteByte(code);
                        stream.WriteByte(objId);
                    }
                    break;

                // Report Slave ID has no data beyond slave address and opcode.
                case ModbusOpcode.ReportSlaveId:
                    break;

                default:
                    return null;
            }

            byte[] frame;
            UInt16 length;
            UInt16 crc16 = 0;
            switch (protocolVersion)
            {
                case ModbusProtocolVersions.tcp:
                    {
                        // The length counts everything after the six-byte header: slave, opcode
                        // and data. A 12-byte register read gets length 6.
                        frame = stream.ToArray();
                        length = (UInt16)(frame.Length - 6);
                        frame[4] = (byte)(length >> 8);
                        frame[5] = (byte)(length & 0xff);
                        return frame;
                    }

                case ModbusProtocolVersions.udp:
                    {
                        // The CRC covers byte 28 to the end and is appended low byte first. The
                        // stored length includes the two CRC bytes and is written into bytes 26
                        // and 27.
                        frame = stream.ToArray();
                        length = (UInt16)(frame.Length - 28);
                        crc16 = CalcCrc16(frame, 28, length);

                        stream.WriteByte((byte)(crc16 & 0xff));
                        stream.WriteByte((byte)(crc16 >> 8));
                        length += 2;

                        frame = stream.ToArray();
                        frame[26] = (byte)(length >> 8);
                        frame[27] = (byte)(length & 0xff);
                    }
                    return frame;

                default:
                    {
                        // The default framing has no header. The CRC over the whole frame is
                        // appended low byte first, so slave 1 reading 10 registers yields 6 + 2 =
                        // 8 bytes.
                        frame = stream.ToArray();
                        length = (UInt16)frame.Length;
                        crc16 = CalcCrc16(frame, 0, length);
                        stream.WriteByte((byte)(crc16 & 0xff));
                        stream.WriteByte((byte)(crc16 >> 8));

                        frame = stream.ToArray();
                    }
                    return frame;
            }
        }

        /// <summary>
        /// Returns 0 when responceData holds a complete reply; for the default framing, 0 is the
        /// offset where the reply starts. Returns -2 for a TCP reply whose transaction ID differs
        /// from the query's. Returns -1 otherwise, including when bytes are still missing and when
        /// the CRC is wrong, so a caller cannot tell an incomplete reply from a corrupt one. TCP
        /// and UDP need an exact length; the default framing ignores bytes after the CRC.
        /// </summary>
        static public int CheckForCompleteAnswer(Object[] protocolInfo, byte[] queryData, byte[] responceData)
        {
            ModbusProtocolVersions protocolVersion = (ModbusProtocolVersions)protocolInfo[(byte)protocolInfoOffsets.version];

            switch (protocolVersion)
            {
                case ModbusProtocolVersions.tcp:
                    {
                        if (responceData.Length < 6)
                        {
                            return -1;
                        }

                        // The length in bytes 4 and 5 must account for every byte after the
                        // header. Length 6 means a 12-byte reply, and both fewer and more bytes
                        // return -1.
                        UInt16 answerlength = responceData[4];
                        answerlength = (UInt16)(answerlength << 8);
                        answerlength |= responceData[5];

                        if (responceData.Length != (answerlength + 6))
                        {
                            return -1;
                        }

                        // The query's transaction ID is read from bytes 0 and 1, where
                        // CreateMessage wrote it.
                        UInt16 queryTransaction = (UInt16)((queryData[0] << 8) | queryData[1]);
                        UInt16 respTransaction = responceData[0];
                        respTransaction = (UInt16)(respTransaction << 8);
                        respTransaction |= responceData[1];

                        if (queryTransaction != respTransaction)
                        {
                            return -2;
                        }

                        return 0;
                    }

                case ModbusProtocolVersions.udp:
                    {
                        if (responceData.Length < 28)
                        {
                            return -1;
                        }

                        // Same exact-length rule as TCP, with the length in bytes 26 and 27
                        // counting the bytes from 28 on. The prefix and answer marker must also
                        // match. No transaction ID is compared for UDP.
                        UInt16 answerlength = responceData[26];
                        answerlength = (UInt16)(answerlength << 8);
                        answerlength |= responceData[27];

                        if (responceData.Length != (answerlength + 28))
                        {
                            return -1;
                        }

                        UInt16 i;
                        for (i = 0; i < UDP_HEADER.Length; i++)
                        {
                            if (UDP_HEADER[i] != responceData[i])
                            {
                                return -1;
                            }
                        }

                        if (responceData[UDP_HEADER.Length] != UDP_HEADER_ANSWER)
                        {
                            return -1;
                        }

                        return 0;
                    }

                default:
                    {
                        // For the default framing, the data length is inferred from the opcode and
                        // the CRC is read low byte first right after those bytes.
                        UInt16 offset = 0;
                        if (responceData.Length < offset + 2)
                        {
                            return -1;
                        }

                        byte responceOpcode = responceData[offset + 1];
                        UInt16 size;
                        UInt16 calccrc16;
                        UInt16 responcecrc16;
                        // An exception reply is slave, opcode with bit 0x80, exception code, then
                        // CRC: 5 bytes in all.
                        if ((responceOpcode & 0x80) != 0)
                        {
                            size = 3;
                            if (responceData.Length >= offset + size + 2)
                            {
                                responcecrc16 = responceData[offset + size + 1];
                                responcecrc16 = (UInt16)(responcecrc16 << 8);
                                responcecrc16 |= responceData[offset + size];
                                calccrc16 = CalcCrc16(responceData, offset, size);
                                if (calccrc16 == responcecrc16)
                                {
                                    return offset;
                                }
                            }
                        }
                        else
                        {
                            switch (responceOpcode)
                            {
                                case (byte)ModbusOpcode.ReadCoilStatus:
                                case (byte)ModbusOpcode.ReadInputStatus:
                                case (byte)ModbusOpcode.ReadHoldingRegisters:
                                case (byte)ModbusOpcode.ReadInputRegisters:
                                case (byte)ModbusOpcode.ReportSlaveId:
                                case (byte)ModbusOpcode.ReadWriteHoldingRegisters:
                                    {
                                        // Size is the byte count at index 2 plus the three header
                                        // bytes. Reading two registers gives count 4, size 7 and a
                                        // 9-byte reply.
                                        if (responceData.Length >= offset + 3)
                                        {
                                            size = responceData[offset + 2];
                                            size += 3;
                                            if (responceData.Length >= offset + size + 2)
                                            {
                                                responcecrc16 = responceData[offset + size + 1];
                                                responcecrc16 = (UInt16)(responcecrc16 << 8);
                                                responcecrc16 |= responceData[offset + size];
                                                calccrc16 = CalcCrc16(responceData, offset, size);
                                                if (calccrc16 == responcecrc16)
                                                {
                                                    return offset;
                                                }
                                            }
                                        }
                                    }
                                    break;

                                case (byte)ModbusOpcode.ForceSingleCoil:
                                case (byte)ModbusOpcode.PresetSingleRegister:
                                case (byte)ModbusOpcode.ForceMultipleCoils:
                                case (byte)ModbusOpcode.PresetMultipleRegisters:
                                    {
                                        // These write confirmations echo an address and a quantity
                                        // or value: six bytes plus CRC.
                                        size = 6;
                                        if (responceData.Length >= offset + size + 2)
                                        {
                                            responcecrc16 = responceData[offset + size + 1];
                                            responcecrc16 = (UInt16)(responcecrc16 << 8);
                                            responcecrc16 |= responceData[offset + size];
                                            calccrc16 = CalcCrc16(responceData, offset, size);
                                            if (calccrc16 == responcecrc16)
                                            {
                                                return offset;
                                            }
                                        }
                                    }
                                    break;

                                case (byte)ModbusOpcode.MaskWriteHoldingRegisters:
                                    {
                                        // Mask write echoes the address and both masks: eight
                                        // bytes plus CRC.
                                        size = 8;
                                        if (responceData.Length >= offset + size + 2)
                                        {
                                            responcecrc16 = responceData[offset + size + 1];
                                            responcecrc16 = (UInt16)(responcecrc16 << 8);
                                            responcecrc16 |= responceData[offset + size];
                                            calccrc16 = CalcCrc16(responceData, offset, size);
                                            if (calccrc16 == responcecrc16)
                                            {
                                                return offset;
                                            }
                                        }
                                    }
                                    break;

                                case (byte)ModbusOpcode.ReadDeviceId:
                                    {
                                        // The object count is at index 7, and objects start at
                                        // index 8, each as ID, length and data. The walk stops
                                        // early if an object is not fully present, which leaves
                                        // firstObj below nbObj, so the reply counts as incomplete.
                                        // For example, objects of 3 and 4 bytes end at 8 + 5 + 6 =
                                        // 19, so 21 bytes are needed with the CRC.
                                        if (responceData.Length >= offset + 8)
                                        {
                                            byte nbObj = (byte)(responceData[offset + 7]);
                                            byte firstObj = 0;
                                            UInt16 startpos = 8;
                                            while(firstObj < nbObj)
                                            {
                                                if(responceData.Length < offset + startpos + 2)
                                                {
                                                    break;
                                                }
                                                byte objSize = (byte)(responceData[offset + startpos + 1]);

                                                if (responceData.Length < offset + startpos + 2 + objSize)
                                                {
                                                    break;
                                                }

                                                firstObj++;
                                                startpos += objSize;
                                                startpos += 2;
                                            }

                                            if(firstObj >= nbObj)
                                            { 
                                                size = startpos;
                                                if (responceData.Length >= offset + size + 2)
                                                {
                                                    responcecrc16 = responceData[offset + size + 1];
                                                    responcecrc16 = (UInt16)(responcecrc16 << 8);
                                                    responcecrc16 |= responceData[offset + size];
                                                    calccrc16 = CalcCrc16(responceData, offset, size);
                                                    if (calccrc16 == responcecrc16)
                                                    {
                                                        return offset;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    break;
            }
            // Reached on a short reply, a CRC mismatch, or a default-framing opcode that is not
            // listed.
            return -1;
        }

        /// <summary>
        /// Matches a reply to its query without checking lengths, so both arrays must be long
        /// enough for every index read here. The opcode comparison masks bit 0x80 out of the reply.
        /// An exception reply from the same slave for the same function therefore still counts as
        /// correct.
        /// </summary>
        static public bool isResponceCorrect(Object[] protocolInfo, byte[] queryData, byte[] responceData)
        {
            ModbusProtocolVersions protocolVersion = (ModbusProtocolVersions)protocolInfo[(byte)protocolInfoOffsets.version];

            UInt16 queryTransaction;
            UInt16 respTransaction;

            switch (protocolVersion)
            {
                case ModbusProtocolVersions.tcp:

                    queryTransaction = (UInt16)((queryData[0] << 8) | queryData[1]);

                    respTransaction = responceData[0];
                    respTransaction = (UInt16)(respTransaction << 8);
                    respTransaction |= responceData[1];

                    if (queryTransaction != respTransaction)
                    {
                        return false;
                    }

                    // Bytes 6 and 7 are the unit ID and opcode written after the six-byte header.
                    if (queryData[6] != responceData[6])
                    {
                        return false;
                    }

                    if (queryData[7] != (responceData[7] & 0x7f))
                    {
                        return false;
                    }
                    break;

                case ModbusProtocolVersions.udp:

                    // The 13 prefix bytes, the marker and two six-byte MACs put the transaction ID
                    // at 26.
                    UInt16 offset = (UInt16)UDP_HEADER.Length;
                    offset++;//UDP_HEADER_QUERY
                    offset += 6;//Mac source
                    offset += 6;//Mac dest

                    queryTransaction = (UInt16)((queryData[offset] << 8) | queryData[offset + 1]);

                    respTransaction = responceData[offset];
                    respTransaction = (UInt16)(respTransaction << 8);
                    respTransaction |= responceData[offset + 1];

                    if (queryTransaction != respTransaction)
                    {
                        return false;
                    }

                    if (queryData[28] != responceData[28])
                    {
                        return false;
                    }

                    if (queryData[29] != (responceData[29] & 0x7f))
                    {
                        return false;
                    }
                    break;

                default:

                    // The default framing has no transaction ID, so only the slave address and
                    // opcode tie a reply to its query.
                    if (queryData[0] != responceData[0])
                    {
                        return false;
                    }

                    if (queryData[1] != (responceData[1] & 0x7f))
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Decodes a reply into the response array layout. It uses the query to get the first item
        /// and count, because read replies do not echo them. Returns null when the reply is too
        /// short, or when its opcode is unknown and lacks bit 0x80. byteMSBF decides how register
        /// values are assembled.
        /// </summary>
        static public Object[] getResponceDefinition(Object[] protocolInfo, byte[] queryData, byte[] responceData)
        {
            Object[] retObj = null;
            ModbusProtocolVersions protocolVersion = (ModbusProtocolVersions)protocolInfo[(byte)protocolInfoOffsets.version];
            bool byteMSBF = (bool)protocolInfo[(byte)protocolInfoOffsets.byteMSBF];

            UInt16 offset;
            // The offset points at the slave address in both the query and the reply, since both
            // use the same framing.
            switch (protocolVersion)
            {
                case ModbusProtocolVersions.tcp:
                    offset = 6;
                    break;
                case ModbusProtocolVersions.udp:
                    offset = 28;
                    break;
                default:
                    offset = 0;
                    break;
            }

            if (!HasBytes(responceData, offset, 2))
            {
                return null;
            }

            ModbusOpcode responceOpcode = (ModbusOpcode)responceData[offset + 1];
            switch (responceOpcode)
            {
                case ModbusOpcode.ReadCoilStatus:
                case ModbusOpcode.ReadInputStatus:
                    {
                        // Quantity and first address are read back from the query, MSB first, as
                        // CreateMessage wrote them; adding one restores the caller's 1-based
                        // numbering.
                        UInt16 number = (UInt16)(queryData[offset + 4]);
                        number = (UInt16)(number << 8);
                        number |= (UInt16)(queryData[offset + 5]);
                        UInt16 item = (UInt16)(queryData[offset + 2]);
                        item = (UInt16)(item << 8);
                        item |= (UInt16)(queryData[offset + 3]);
                        item++;

                        // One bit per coil, rounded up to whole bytes, must follow the byte count:
                        // 10 coils need 2 bytes.
                        if (!HasBytes(responceData, offset + 3, (number + 7) / 8))
                        {
                            return null;
                        }

                        // Five fixed slots plus one per item.
                        retObj = new Object[5 + number];
                        retObj[(byte)responseDefOffsets.slaveAddress] = (Byte)responceData[offset + (byte)responseDefOffsets.slaveAddress];
                        retObj[(byte)responseDefOffsets.opcode] = (Byte)responceData[offset + (byte)responseDefOffsets.opcode];
                        if (responceOpcode == ModbusOpcode.ReadCoilStatus)
                        {
                            retObj[(byte)responseReadOffsets.infoType] = (Byte)0;
                        }
                        else
                        {
                            retObj[(byte)responseReadOffsets.infoType] = (Byte)1;
                        }
                        retObj[(byte)responseReadOffsets.firstInfo] = (UInt16)item;
                        retObj[(byte)responseReadOffsets.numberOfInfos] = (UInt16)number;

                        UInt16 curPos = (UInt16)(offset + 3);
                        byte tmp = 0x01;

                        // Value i comes from bit i % 8 of data byte i / 8, least significant bit
                        // first, mirroring how CreateMessage packs coils. With 10 coils, the ninth
                        // and tenth values come from bits 0 and 1 of the second byte.
                        for (UInt16 i = 0; i < number; i++)
                        {
                            bool status = false;
                            if ((byte)(responceData[curPos] & tmp) != 0)
                            {
                                status = true;
                            }
                            retObj[(byte)responseReadOffsets.firstValue + i] = (bool)status;
                            tmp <<= 1;
                            if (tmp == 0)
                            {
                                tmp = 0x01;
                                curPos++;
                            }
                        }
                    }
                    break;

                case ModbusOpcode.ReadHoldingRegisters:
                case ModbusOpcode.ReadInputRegisters:
                case ModbusOpcode.ReadWriteHoldingRegisters:
                    {
                        UInt16 number = (UInt16)(queryData[offset + 4]);
                        number = (UInt16)(number << 8);
                        number |= (UInt16)(queryData[offset + 5]);
                        UInt16 item = (UInt16)(queryData[offset + 2]);
                        item = (UInt16)(item << 8);
                        item |= (UInt16)(queryData[offset + 3]);
                        item++;

                        // Two bytes per register must follow the byte count.
                        if (!HasBytes(responceData, offset + 3, number * 2))
                        {
                            return null;
                        }

                        retObj = new Object[5 + number];
                        retObj[(byte)responseDefOffsets.slaveAddress] = (Byte)responceData[offset + (byte)responseDefOffsets.slaveAddress];
                        retObj[(byte)responseDefOffsets.opcode] = (Byte)responceData[offset + (byte)responseDefOffsets.opcode];
                        if (responceOpcode == ModbusOpcode.ReadInputRegisters)
                        {
                            retObj[(byte)responseReadOffsets.infoType] = (Byte)3;
                        }
                        else
                        {
                            retObj[(byte)responseReadOffsets.infoType] = (Byte)4;
                        }
                        retObj[(byte)responseReadOffsets.firstInfo] = (UInt16)item;
                        retObj[(byte)responseReadOffsets.numberOfInfos] = (UInt16)number;

                        UInt16 curPos = (UInt16)(offset + 3);
                        for (UInt16 i = 0; i < number; i++)
                        {
                            UInt16 value;
                            // With byteMSBF set, bytes 12 34 decode to 0x1234; otherwise they
                            // decode to 0x3412.
                            if (byteMSBF)
                            {
                                value = (UInt16)(responceData[curPos]);
                                value = (UInt16)(value << 8);
                                value |= (UInt16)(responceData[curPos + 1]);
                            }
                            else
                            {
                                value = (UInt16)(responceData[curPos + 1]);
                                value = (UInt16)(value << 8);
                                value |= (UInt16)(responceData[curPos]);
                            }
                            retObj[(byte)responseReadOffsets.firstValue + i] = (UInt16)value;
                            curPos += 2;
                        }
                    }
                    break;

                case ModbusOpcode.ReportSlaveId:
                    {
                        // The byte count at offset + 2 must be at least 1. The byte at offset + 3
                        // is skipped, and the count minus one bytes after it must all be present.
                        if (!HasBytes(responceData, offset, 3) || responceData[offset + 2] < 1
                            || !HasBytes(responceData, offset + 4, responceData[offset + 2] - 1))
                        {
                            return null;
                        }

                        // Six slots: the usual five header slots plus a single string value.
                        retObj = new Object[6];
                        retObj[(byte)responseDefOffsets.slaveAddress] = (Byte)responceData[offset + (byte)responseDefOffsets.slaveAddress];
                        retObj[(byte)responseDefOffsets.opcode] = (Byte)responceData[offset + (byte)responseDefOffsets.opcode];
                        retObj[(byte)responseReadOffsets.infoType] = (Byte)5;
                        retObj[(byte)responseReadOffsets.firstInfo] = (UInt16)3;
                        retObj[(byte)responseReadOffsets.numberOfInfos] = (UInt16)1;

                        // Each byte becomes at least two decimal digits after the literal prefix.
                        // Bytes 1 and 12 give "EB00112", and a byte of 200 adds three digits.
                        UInt16 size = (UInt16)(responceData[offset + 2] - 1);
                        UInt16 pos = (UInt16)(offset + 4);
                        String str = "EB0";
                        for (UInt16 i = 0; i < size; i++)
                        {
                            str += responceData[pos + i].ToString("D2");
                        }
                        retObj[(byte)responseReadOffsets.firstValue] = (String)str;
                    }
                    break;

                case ModbusOpcode.ReadDeviceId:
                    {
                        if (!HasBytes(responceData, offset, 9))
                        {
                            return null;
                        }

                        // firstObj is the ID of the first object in the reply, made 1-based to
                        // match the query's objectID.
                        UInt16 nbObj = (UInt16)(responceData[offset + 7]);
                        UInt16 firstObj = (UInt16)(responceData[offset + 8]);
                        firstObj++;

                        // An object count of 0 yields only the five header slots.
                        retObj = new Object[5 + nbObj];
                        retObj[(byte)responseDefOffsets.slaveAddress] = (Byte)responceData[offset + (byte)responseDefOffsets.slaveAddress];
                        retObj[(byte)responseDefOffsets.opcode] = (Byte)responceData[offset + (byte)responseDefOffsets.opcode];
                        retObj[(byte)responseReadOffsets.infoType] = (Byte)5;
                        retObj[(byte)responseReadOffsets.firstInfo] = (UInt16)firstObj;
                        retObj[(byte)responseReadOffsets.numberOfInfos] = (UInt16)nbObj;

                        // Walks the same ID, length and data records as CheckForCompleteAnswer and
                        // decodes each as ASCII. Any truncated record makes the whole result null.
                        UInt16 startpos = 8;
                        for(UInt16 i = 0; i < nbObj; i++)
                        {
                            if (!HasBytes(responceData, offset + startpos, 2))
                            {
                                return null;
                            }
                            UInt16 objSize = (byte)(responceData[offset + startpos + 1]);
                            if (!HasBytes(responceData, offset + startpos + 2, objSize))
                            {
                                return null;
                            }
                            retObj[(byte)responseReadOffsets.firstValue + i] = (string)System.Text.Encoding.ASCII.GetString(responceData, offset + startpos + 2, objSize);
                            startpos += objSize;
                            startpos += 2;
                        }
                    }
                    break;

                case ModbusOpcode.ForceSingleCoil:
                case ModbusOpcode.PresetSingleRegister:
                case ModbusOpcode.ForceMultipleCoils:
                case ModbusOpcode.PresetMultipleRegisters:
                case ModbusOpcode.MaskWriteHoldingRegisters:
                    // Write confirmations return only slave address and opcode; the echoed address
                    // and values are not decoded.
                    retObj = new Object[2];
                    retObj[(byte)responseDefOffsets.slaveAddress] = (Byte)responceData[offset + (byte)responseDefOffsets.slaveAddress];
                    retObj[(byte)responseDefOffsets.opcode] = (Byte)responceData[offset + (byte)responseDefOffsets.opcode];
                    break;

                default:
                    // Exception replies carry bit 0x80 in the opcode. Any other unknown opcode
                    // leaves retObj null.
                    if (((byte)responceOpcode & 0x80) != 0)
                    {
                        if (!HasBytes(responceData, offset, 3))
                        {
                            return null;
                        }
                        retObj = new Object[3];
                        retObj[(byte)responseDefOffsets.slaveAddress] = (Byte)responceData[offset + (byte)responseDefOffsets.slaveAddress];
                        retObj[(byte)responseDefOffsets.opcode] = (Byte)responceData[offset + (byte)responseDefOffsets.opcode];
                        retObj[(byte)responseExceptionOffsets.exceptionCode] = (Byte)responceData[offset + (byte)responseExceptionOffsets.exceptionCode];
                    }
                    break;
            }

            return retObj;
        }

        /// <summary>
        /// Builds an exception-layout array from the query alone: the query's slave address, its
        /// opcode with bit 0x80 set, and code 0xFE. A null query gives null.
        /// </summary>
        static public Object[] getTimeoutDefinition(Object[] protocolInfo, byte[] queryData)
        {
            Object[] retObj = null;
            if (queryData != null)
            {
                UInt16 offset;
                ModbusProtocolVersions protocolVersion = (ModbusProtocolVersions)protocolInfo[(byte)protocolInfoOffsets.version];

                switch (protocolVersion)
                {
                    case ModbusProtocolVersions.tcp:
                        offset = 6;
                        break;

                    case ModbusProtocolVersions.udp:
                        offset = 28;
                        break;

                    default:
                        offset = 0;
                        break;
                }

                retObj = new Object[3];
                retObj[(byte)responseDefOffsets.slaveAddress] = (byte)(queryData[offset]);
                retObj[(byte)responseDefOffsets.opcode] = (byte)(queryData[offset + 1] | 0x80);
                retObj[(byte)responseExceptionOffsets.exceptionCode] = (byte)(0xfe);
            }

            return retObj;
        }

        /// <summary>
        /// Same shape as getTimeoutDefinition but with code 0xFD. Unlike getTimeoutDefinition, it
        /// does not check queryData for null, so a null query throws when it is indexed.
        /// </summary>
        static public Object[] getErrorDefinition(Object[] protocolInfo, byte[] queryData)
        {
            UInt16 offset;
            ModbusProtocolVersions protocolVersion = (ModbusProtocolVersions)protocolInfo[(byte)protocolInfoOffsets.version];

            switch (protocolVersion)
            {
                case ModbusProtocolVersions.tcp:
                    offset = 6;
                    break;

                case ModbusProtocolVersions.udp:
                    offset = 28;
                    break;

                default:
                    offset = 0;
                    break;
            }

            Object[] retObj = new Object[3];
            retObj[(byte)responseDefOffsets.slaveAddress] = (byte)(queryData[offset]);
            retObj[(byte)responseDefOffsets.opcode] = (byte)(queryData[offset + 1] | 0x80);
            retObj[(byte)responseExceptionOffsets.exceptionCode] = (byte)(0xfd);
            return retObj;
        }

        #endregion public functions
    }
}
