/*
 * Encodes and decodes single tagged values for client-server messages. Each encoding is one type
 * byte followed by a little-endian payload. Numbers take one, two or four bytes. Strings carry a
 * 16-bit total size, header included, then UTF-16LE text. Constructors build a value either from a
 * native value or by parsing a buffer at an offset, and getDataBuffer turns the stored type, value
 * and size back into bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FenreMex
{
    public class ClientServerData
    {
        /// <summary>
        /// Each enum value is also the tag byte written first in every encoding.
        /// </summary>
        public enum ClientServerDataType { UnsignedByte = 0, UnsignedShort = 2, UnsignedLong = 4, UnicodeString = 10 };

        private ClientServerDataType type;
        private UInt64 unsignedValue;
        private string textValue;
        /// <summary>
        /// Total encoded length, tag and any header included; getDataBuffer allocates exactly this
        /// many bytes.
        /// </summary>
        private UInt16 dataSize;

        public ClientServerData(string value)
        {
            type = ClientServerDataType.UnicodeString;
            textValue = value;
            // The header is tag plus two size bytes, so "ab" gives 3 + 2*2 = 7; checked throws
            // OverflowException past 65535 bytes.
            dataSize = checked((UInt16)(3 + textValue.Length * 2));
        }

        public ClientServerData(byte value)
        {
            type = ClientServerDataType.UnsignedByte;
            unsignedValue = value;
            dataSize = 2;
        }
        
        public ClientServerData(UInt16 value)
        {
            type = ClientServerDataType.UnsignedShort;
            unsignedValue = value;
            dataSize = 3;
        }

        public ClientServerData(UInt32 value)
        {
            type = ClientServerDataType.UnsignedLong;
            unsignedValue = value;
            dataSize = 5;
        }

        public ClientServerData(byte[] buffer, UInt16 offset)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset >= buffer.Length)
                throw new ArgumentOutOfRangeException("offset");

            // Casting accepts any byte, so tags outside the enum only fail at the default case
            // below.
            type = (ClientServerDataType)buffer[offset];
            switch (type)
            {
                case ClientServerDataType.UnsignedByte:
                    dataSize = 2;
                    EnsureAvailable(buffer, offset, dataSize);
                    unsignedValue = buffer[offset + 1];
                    break;

                case ClientServerDataType.UnsignedShort:
                    // Example: bytes 02 34 12 read high byte first, giving 0x12 << 8 | 0x34 =
                    // 0x1234.
                    dataSize = 3;
                    EnsureAvailable(buffer, offset, dataSize);
                    unsignedValue = buffer[offset + 2];
                    unsignedValue <<= 8;
                    unsignedValue |= buffer[offset + 1];
                    break;

                case ClientServerDataType.UnsignedLong:
                    dataSize = 5;
                    EnsureAvailable(buffer, offset, dataSize);
                    unsignedValue = buffer[offset + 4];
                    unsignedValue <<= 8;
                    unsignedValue |= buffer[offset + 3];
                    unsignedValue <<= 8;
                    unsignedValue |= buffer[offset + 2];
                    unsignedValue <<= 8;
                    unsignedValue |= buffer[offset + 1];
                    break;

                case ClientServerDataType.UnicodeString:
                    EnsureAvailable(buffer, offset, 3);
                    // The stored size counts the three header bytes: 0A 07 00 gives 7, leaving
                    // four text bytes.
                    dataSize = buffer[offset + 2];
                    dataSize <<= 8;
                    dataSize += buffer[offset + 1];
                    // Without this check dataSize - 3 below would be negative.
                    if (dataSize < 3)
                        throw new ArgumentException("Encoded string size is smaller than its header.", "buffer");
                    EnsureAvailable(buffer, offset, dataSize);
                    textValue = Encoding.Unicode.GetString(buffer, offset + 3, dataSize - 3);
                    break;

                default:
                    throw new ArgumentException("Unknown encoded data type.", "buffer");
            }
        }

        private static void EnsureAvailable(byte[] buffer, UInt16 offset, int count)
        {
            // Offset is already below buffer.Length, so this subtraction stays non-negative.
            if (buffer.Length - offset < count)
                throw new ArgumentException("Buffer is too small for the encoded value.", "buffer");
        }

        public UInt16 getDataSize()
        {
            return dataSize;
        }

        /// <summary>
        /// Null for numeric values, because textValue is only set for strings.
        /// </summary>
        public string getStringDataValue()
        {
            return textValue;
        }

        /// <summary>
        /// Zero for strings, because unsignedValue is only set for numeric types.
        /// </summary>
        public UInt64 getUnsignedDataValue()
        {
            return unsignedValue;
        }

        public byte [] getDataBuffer()
        {
            byte[] returnData = new byte[dataSize];
            returnData[0] = (byte)type;

            switch (type)
            {
                case ClientServerDataType.UnsignedByte:
                    returnData[1] = (byte)unsignedValue;
                    break;

                case ClientServerDataType.UnsignedShort:
                    returnData[1] = (byte)(unsignedValue & 0xff);
                    returnData[2] = (byte)((unsignedValue >> 8) & 0xff);
                    break;

                case ClientServerDataType.UnsignedLong:
                    returnData[1] = (byte)(unsignedValue & 0xff);
                    returnData[2] = (byte)((unsignedValue >> 8) & 0xff);
                    returnData[3] = (byte)((unsignedValue >> 16) & 0xff);
                    // Only the low 32 bits are written, matching the four-byte payload the parser
                    // reads.
                    returnData[4] = (byte)((unsignedValue >> 24) & 0xff);
                    break;

                case ClientServerDataType.UnicodeString:
                    // Writes the same size, header included, that the parsing constructor expects
                    // at offset+1.
                    returnData[1] = (byte)(dataSize & 0xff);
                    returnData[2] = (byte)((dataSize >> 8) & 0xff);
                    Encoding.Unicode.GetBytes(textValue).CopyTo(returnData,3);
                    break;
            }
            return returnData;
        }
    }
}
