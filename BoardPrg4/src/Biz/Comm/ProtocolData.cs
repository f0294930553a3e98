using System;
using System.Text;

namespace BoardPrg4.Biz.Comm {
    /// <summary>
    /// class which manages data exchanged by BoardPrg application and GMS servers (which should be based on GMS.Net common server, or which respect same communication protocol)
    /// </summary>
    public class ProtocolData {
        //a differenza dei messaggi hardware,qui gestisco i tipi in modo indipendente, quindi non dovrò fare tutte le non-uniformità dovute alla retro-compatibilità hardware
        public ProtocolDataType DataType;
        public byte UnsignedByteValue;
        public ushort UnsignedShortValue;
        public uint UnsignedLongValue;
        public string UnicodeStringValue;
        public ushort BufferSize;       //indica la dimensione del data

        /// <summary>
        /// create a protocol data which represents an unsigned byte
        /// </summary>
        /// <param name="value">unsigned byte value</param>
        /// <returns>created protocol data</returns>
        public static ProtocolData CreateUByte(byte value) {
            ProtocolData newData = new ProtocolData();
            newData.DataType = ProtocolDataType.UnsignedByte;
            newData.UnsignedByteValue = value;

            //imposto dimensione del buffer in cui mettero i miei dati
            newData.BufferSize = 2;
            return newData;
        }

        /// <summary>
        /// create a protocol data which represents an unsigned short
        /// </summary>
        /// <param name="value">unsigned short value</param>
        /// <returns>created protocol data</returns>
        public static ProtocolData CreateUShort(ushort value) {
            ProtocolData newData = new ProtocolData();
            newData.DataType = ProtocolDataType.UnsignedShort;
            newData.UnsignedShortValue = value;

            //imposto dimensione del buffer in cui mettero i miei dati
            newData.BufferSize = 3;
            return newData;
        }

        /// <summary>
        /// create a protocol data which represents an unsigned long
        /// </summary>
        /// <param name="value">unsigned long value</param>
        /// <returns>created protocol data</returns>
        public static ProtocolData CreateULong(uint value) {
            ProtocolData newData = new ProtocolData();
            newData.DataType = ProtocolDataType.UnsignedLong;
            newData.UnsignedLongValue = value;

            //imposto dimensione del buffer in cui mettero i miei dati
            newData.BufferSize = 5;
            return newData;
        }

        /// <summary>
        /// create a protocol data which represents an unicode string
        /// </summary>
        /// <param name="value">unicode string value</param>
        /// <returns>created protocol data</returns>
        public static ProtocolData CreateUnicodeString(string value) {
            ProtocolData newData = new ProtocolData();
            newData.DataType = ProtocolDataType.UnicodeString;
            newData.UnicodeStringValue = value;

            //imposto dimensione del buffer in cui mettero i miei dati
            newData.BufferSize = (ushort)(3 + (value.Length << 1));
            return newData;
        }

        /// <summary>
        /// create a protocol data which is contructed from received buffer
        /// </summary>
        /// <param name="buffer">message data, received from server</param>
        /// <param name="offset">data offset inside message data</param>
        /// <returns>created protocol object</returns>
        public static ProtocolData CreateFromDataBuffer(byte[] buffer, UInt16 offset) {
            ProtocolDataType type = (ProtocolDataType)buffer[offset];
            switch (type) {
                case ProtocolDataType.UnsignedByte:
                    return CreateUByte(buffer[offset + 1]);
                case ProtocolDataType.UnsignedShort:
                    return CreateUShort((ushort)((buffer[offset + 2] << 8) + buffer[offset + 1]));
                case ProtocolDataType.UnsignedLong:
                    return CreateULong((uint)((((((buffer[offset + 4] << 8) + buffer[offset + 3]) << 8) + buffer[offset + 2]) << 8) + buffer[offset + 1]));
                case ProtocolDataType.UnicodeString:
                default:
                    ushort size = buffer[offset + 2];
                    size <<= 8;
                    size += buffer[offset + 1];
                    if (size < 3 || offset + size > buffer.Length) {
                        throw new ArgumentOutOfRangeException("buffer", "Unicode string size does not fit inside the message data");
                    }
                    return CreateUnicodeString(ConvertByteArrayToUniString(buffer, (ushort)(offset + 3), (ushort)(size - 3)));
            }
        }

        /// <summary>
        /// convert a byte array into an unicode 16 bit string
        /// </summary>
        /// <param name="buffer">byte array buffer which contains data</param>
        /// <param name="offset">index inside buffer which indicates, starting position of string</param>
        /// <param name="size">string size in bytes</param>
        /// <returns>built unicode string</returns>
        private static string ConvertByteArrayToUniString(byte[] buffer, UInt16 offset, UInt16 size) {
            StringBuilder sb = new StringBuilder(2048);
            for (int iLoop = 0; iLoop + 1 < size; iLoop += 2) {
                UInt16 bTemp = buffer[offset + iLoop + 1];
                bTemp <<= 8;
                bTemp += buffer[offset + iLoop];
                sb.Append(Convert.ToChar(bTemp));
            }
            return sb.ToString();
        }

        /// <summary>
        /// convert an unicode 16 bit string into a byte array
        /// </summary>
        /// <param name="unicodeString">unicode string to convert</param>
        /// <param name="destinationArray">destination array buffer</param>
        /// <param name="destinationOffset">offset inside destination array</param>
        private static UInt16 ConvertUniStringToByteArray(string unicodeString, byte[] destinationArray, UInt16 destinationOffset) {
            UInt16 sizeRes = 0;
            for (UInt16 iLoop = 0; iLoop < unicodeString.Length; iLoop++) {
                UInt16 temp;
                temp = Convert.ToUInt16(unicodeString[iLoop]);
                destinationArray[destinationOffset++] = (byte)(temp & 0x00FF);
                destinationArray[destinationOffset++] = (byte)((temp >> 8) & 0x00FF);
                sizeRes += 2;
            }
            return sizeRes;
        }

        /// <summary>
        /// create a buffer to send current data to server, and return it
        /// </summary>
        /// <returns>byte array which contains data to send to server</returns>
        public byte[] CreateDataBuffer() {
            byte[] buffer = new byte[2048];
            ushort buffersize = 0;
            buffer[buffersize++] = (byte)DataType;

            switch (DataType) {
                case ProtocolDataType.UnsignedByte:
                    buffer[buffersize++] = UnsignedByteValue;
                    break;
                case ProtocolDataType.UnsignedShort:
                    buffer[buffersize++] = (byte)(UnsignedShortValue & 0x00FF);
                    buffer[buffersize++] = (byte)((UnsignedShortValue >> 8) & 0x00FF);
                    break;
                case ProtocolDataType.UnsignedLong:
                    buffer[buffersize++] = (byte)(UnsignedLongValue & 0x0000FF);
                    buffer[buffersize++] = (byte)((UnsignedLongValue >> 8) & 0x0000FF);
                    buffer[buffersize++] = (byte)((UnsignedLongValue >> 16) & 0x0000FF);
                    buffer[buffersize++] = (byte)((UnsignedLongValue >> 24) & 0x0000FF);
                    break;
                case ProtocolDataType.UnicodeString:
                default:
                    buffer[buffersize++] = (byte)(BufferSize & 0x00FF);
                    buffer[buffersize++] = (byte)((BufferSize >> 8) & 0x00FF);
                    buffersize += ConvertUniStringToByteArray(UnicodeStringValue, buffer, buffersize);
                    break;
            }
            byte[] dataBuffer = new byte[buffersize];
            Array.Copy(buffer, 0, dataBuffer, 0, buffersize);
            return dataBuffer;
        }
    }
}
