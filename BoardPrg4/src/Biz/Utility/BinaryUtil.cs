/*
 * Reads and writes fields inside byte buffers held as List<byte>: byte sums, fixed-width strings,
 * 16- and 32-bit integers in either byte order, a 16-bit CRC and an inverted checksum, plus a
 * spaced hex text form of a buffer. Sum and the get/set methods first check that the buffer is
 * non-null and that the field lies inside it; on failure they log and return 0, an empty string or
 * nothing instead of throwing. The signed integer accessors reuse the unsigned ones and shift the
 * range by 2^16 or 2^32. Serialization turns an object into BinaryFormatter bytes and then into
 * toHexString text, and deserialization parses that text back with fromHexString. On both sides
 * fields of non-serializable type are left out, and while reading only a limited set of types may
 * be bound.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BoardPrg4.GenericBiz;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BoardPrg4.Biz.Utility
{
    public class BinaryUtil
    {
        /// <summary>
        /// Message templates: '%1' is replaced with the name of the offending parameter before
        /// logging.
        /// </summary>
        private const string ERR_FIELD_NULL = "'%1' field is null";
        private const string ERR_FIELD_OUT_OF_RANGE = "'%1' field is out of range";

        #region Sum, CRC, CkSum

        /// <summary>
        /// Adds size bytes from start as unsigned values; e.g. bytes 0x10, 0xFF, 0x01 with start 0
        /// and size 3 give 272. A refused range logs and returns 0, the same value as a real zero
        /// sum, so callers cannot tell the two apart; size 0 also gives 0.
        /// </summary>
        public static int Sum(List<byte> data, int start, int size)
        {
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return 0;
            }
            if (start >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start"));
                return 0;
            }
            // The last byte read is at start+size-1; e.g. with Count 10, start 8 and size 3 the
            // read needs index 10 and is refused.
            if ((start + size - 1) >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start+size"));
                return 0;
            }

            int resultSum = 0;
            while (size > 0)
            {
                resultSum += data[start];
                start++;
                size--;
            }
            return resultSum;
        }
        #endregion

        #region GET, SET

        /// <summary>
        /// Reads a fixed-size text field and cuts it at the first NUL. With a CustomCharSets the
        /// conversion is handed to it, with start passed by ref and the maxBytes limit. Without
        /// one, each byte becomes the char with the same code, so bytes map one to one onto the
        /// first 256 code points.
        /// </summary>
        public static string getString(List<byte> data, int start, int maxBytes, CustomCharSets customCharsets, string currentLanguage, ErrorUtil errorMessages, Languages languages)
        {
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return "";
            }
            if (start >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start"));
                return "";
            }
            // A maxBytes of 0 or less skips this range check; without a CustomCharSets the copy
            // loop below then runs no times and the result is an empty string.
            if (maxBytes > 0 && (start + maxBytes - 1) >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start+maxBytes"));
                return "";
            }

            string strFromDevice;
            if (customCharsets != null)
            {
                strFromDevice = customCharsets.convertFromDevice(data, ref start, maxBytes, errorMessages, languages);
            }
            else
            {
                StringBuilder strBuilder = new StringBuilder();
                int endIndex = start;
                // Copies exactly maxBytes bytes whatever they hold; e.g. 'A', 'B', 0, 'C' with
                // maxBytes 4 gives "AB\0C", which the NUL cut below turns into "AB".
                for (int counter = 0; counter < maxBytes; counter++)
                {
                    strBuilder.Append((char)data[endIndex++]);
                }
                strFromDevice = strBuilder.ToString();
            }

            // Text after the first NUL is dropped, so a zero-padded field written by setString
            // reads back as the value alone.
            int endStrIndex = strFromDevice.IndexOf('\0');
            if (endStrIndex >= 0)
            {
                strFromDevice = strFromDevice.Substring(0, endStrIndex);
            }
            return strFromDevice;
        }

        /*
         * 30/08/2022: added Languages languages parameter for getting custom languages for better error messages
         */
        public static void setString(string value, List<byte> data, int start, int maxBytes, CustomCharSets customCharsets, string currentLanguage, ErrorUtil errorMessages, Languages languages)
        {
            // Writes value into a field of maxBytes bytes at start: the encoded bytes first, then
            // 0x00 up to the end of the field.
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return;
            }
            if (start >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start"));
                return;
            }
            if (maxBytes > 0 && (start + maxBytes - 1) >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start+maxBytes"));
                return;
            }

            List<byte> toDevice;
            if (customCharsets != null)
            {
                // The CustomCharSets also receives maxBytes; a null result writes no text and
                // leaves only the zero fill below.
                toDevice = customCharsets.convertToDevice(value, maxBytes, errorMessages, languages);
            }
            else
            {
                // Without a charset each char is narrowed to its low byte, so code points above
                // 255 lose their high bits; at most maxBytes chars are taken.
                char[] strValue = value.ToCharArray();
                int dataSize = strValue.Length;
                if (dataSize > maxBytes)
                {
                    dataSize = maxBytes;
                }
                toDevice = new List<byte>();
                for (int counter = 0; counter < dataSize; counter++)
                {
                    toDevice.Add((byte)strValue[counter]);
                }
            }

            int writtenData = 0;
            if (toDevice != null)
            {
                writtenData = toDevice.Count;
                // When the encoded text fills the field, one byte is given up so that the field
                // ends with at least one 0x00; e.g. "ABCD" with maxBytes 4 stores 'A', 'B', 'C',
                // 0. A maxBytes of 0 or less sets no cap.
                if (maxBytes > 0 && writtenData >= maxBytes)
                {
                    writtenData = maxBytes - 1;
                }

                for (int counter = 0; counter < writtenData; counter++)
                {
                    data[start + counter] = toDevice[counter];
                }
            }

            // Pads the rest of the field with zeros so a shorter value leaves no bytes of an
            // earlier, longer one behind; e.g. "AB" in a 4-byte field gives 'A', 'B', 0, 0.
            if (maxBytes > 0)
            {
                for (int counter = writtenData; counter < maxBytes; counter++)
                {
                    data[start + counter] = 0x00;
                }
            }
        }


        /*
         * uint for getting a 16 bit value big endian parameters (like in C#, Java etc)
         **/
        public static int getUnsignedInt(List<byte> data, int start, bool bigEndian = false)
        {
            // Reads two bytes as an unsigned value in 0..65535. The default order is
            // little-endian: bytes 0x34, 0x12 give 0x1234 = 4660, while with bigEndian true the
            // same bytes give 0x3412 = 13364.
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return 0;
            }
            if (start >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start"));
                return 0;
            }
            // Both bytes must exist, so start can be at most Count-2.
            if ((start + 2 - 1) >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start+2"));
                return 0;
            }

            int resultValue = 0;
            int endPos;
            if (bigEndian)
            {
                endPos = start + 2;
                for (int counter = start; counter < endPos; counter++)
                {
                    resultValue <<= 8;
                    resultValue += (int)data[counter];
                }
            }
            else
            {
                // Little-endian walks from the high byte at start+1 down to start; the total is
                // shifted left by 8 before each add.
                endPos = start - 1;
                for (int counter = (start + 1); counter > endPos; counter--)
                {
                    resultValue <<= 8;
                    resultValue += (int)data[counter];
                }
            }
            return resultValue;
        }

        /*
         * uint for setting a 16 bit value big endian parameters (like in C#, Java etc)
         **/
        public static void setUnsignedInt(int value, List<byte> data, int start, bool bigEndian)
        {
            // Stores the low 16 bits of value, one byte per step: it writes value & 0xFF, then
            // shifts value right by 8. Higher bits are dropped, e.g. 0x12345 is stored as 0x2345.
            // Unlike getUnsignedInt, bigEndian has no default here.
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return;
            }
            if (start >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start"));
                return;
            }
            if ((start + 2 - 1) >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start+2"));
                return;
            }

            if (bigEndian)
            {
                // Big-endian fills start+1 first, so the least significant byte lands last: 0x1234
                // becomes 0x12, 0x34.
                int endPos = start - 1;
                for (int counter = (start + 1); counter > endPos; counter--)
                {
                    data[counter] = (byte)(value & 0xFF);
                    value >>= 8;
                }
            }
            else
            {
                int endPos = start + 2;
                for (int counter = start; counter < endPos; counter++)
                {
                    data[counter] = (byte)(value & 0xFF);
                    value >>= 8;
                }
            }
        }

        /*
         * int for getting a 16 bit value big endian parameters (like in C#, Java etc)
         **/
        public static int getSignedInt(List<byte> data, int start, bool bigEndian)
        {
            // Maps the unsigned reading onto -32768..32767 as two's complement: 0xFFFE = 65534
            // becomes -2. A refused field reads as 0 through getUnsignedInt.
            int resultValue = getUnsignedInt(data, start, bigEndian);
            if (resultValue > 32767)
            {
                resultValue -= 65536;
            }
            return resultValue;
        }

        /*
         * int for setting a 16 bit value big endian parameters (like in C#, Java etc)
         **/
        public static void setSignedInt(int value, List<byte> data, int start, bool bigEndian)
        {
            // A negative value is moved into 32768..65535; e.g. -2 becomes 65534, which is stored
            // as 0xFF, 0xFE big-endian.
            if (value < 0)
            {
                value += 65536;
            }
            setUnsignedInt(value, data, start, bigEndian);
        }


        /*
         * ulong for getting a 32 bit value big endian parameters (like in C#, Java etc)
         **/
        public static long getUnsignedLong(List<byte> data, int start, bool bigEndian)
        {
            // Uses the same scheme as getUnsignedInt over four bytes, summed in a long so that
            // values up to 0xFFFFFFFF = 4294967295 stay positive. Little-endian reads start+3
            // first, so bytes 0x78, 0x56, 0x34, 0x12 give 0x12345678.
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return 0;
            }
            if (start >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start"));
                return 0;
            }
            if ((start + 4 - 1) >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start+2"));
                return 0;
            }

            long resultValue = 0;
            int endPos;
            if (bigEndian)
            {
                endPos = start + 4;
                for (int counter = start; counter < endPos; counter++)
                {
                    resultValue <<= 8;
                    resultValue += (int)data[counter];
                }
            }
            else
            {
                endPos = start - 1;
                for (int counter = (start + 3); counter > endPos; counter--)
                {
                    resultValue <<= 8;
                    resultValue += (int)data[counter];
                }
            }
            return resultValue;
        }

        /*
         * uint for setting a 32 bit value big endian parameters (like in C#, Java etc)
         **/
        public static void setUnsignedLong(long value, List<byte> data, int start, bool bigEndian)
        {
            // Stores the low 32 bits of value one byte per step, shifting right by 8 each time;
            // bits above 32 are dropped. Big-endian fills start+3 first and little-endian fills
            // start first.
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return;
            }
            if (start >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start"));
                return;
            }
            if ((start + 4 - 1) >= data.Count)
            {
                Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "start+2"));
                return;
            }

            if (bigEndian)
            {
                int endPos = start - 1;
                for (int counter = (start + 3); counter > endPos; counter--)
                {
                    data[counter] = (byte)(value & 0xFF);
                    value >>= 8;
                }
            }
            else
            {
                int endPos = start + 4;
                for (int counter = start; counter < endPos; counter++)
                {
                    data[counter] = (byte)(value & 0xFF);
                    value >>= 8;
                }
            }
        }

        /*
         * int for getting a 32 bit value big endian parameters (like in C#, Java etc)
         **/
        public static long getSignedLong(List<byte> data, int start, bool bigEndian = false)
        {
            // A reading above 2147483647 is moved down by 2^32, so 0xFFFFFFFF = 4294967295 becomes
            // -1; the result is still a long but fits in an int.
            long resultValue = getUnsignedLong(data, start, bigEndian);
            if (resultValue > 2147483647)
            {
                resultValue -= 4294967296;
            }
            return resultValue;
        }

        /*
         * int for setting a 32 bit value big endian parameters (like in C#, Java etc)
         **/
        public static void setSignedLong(long value, List<byte> data, int start, bool bigEndian)
        {
            // Adds 2^32 to a negative value, so -1 is stored as four 0xFF bytes.
            if (value < 0)
            {
                value += 4294967296;
            }
            setUnsignedLong(value, data, start, bigEndian);
        }

        #endregion

        #region ASCII hex

        /*
         * human readable format: "11 22 33" -> 0x11 0x22 0x33
         */
        public static string toHexString(List<byte> data)
        {
            // Each byte becomes two uppercase hex digits followed by a space, trailing space
            // included: 0x0A, 0xFF gives "0A FF ". An empty list gives "".
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return "";
            }
            StringBuilder sb = new StringBuilder();
            for (int counter = 0; counter < data.Count; counter++)
            {
                sb.Append(data[counter].ToString("X2"));
                sb.Append(" ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses the text in 3-character steps, each a two-digit byte plus its separator. The step
        /// count (Length+1)/3 accepts the text with or without the trailing space: "0A FF" (5
        /// chars) and "0A FF " (6 chars) both give 2 steps. HexNumber allows surrounding
        /// whitespace, so "0A " parses. Any step that fails logs and returns an empty list, not the
        /// bytes read so far.
        /// </summary>
        public static List<byte> fromHexString(string data)
        {
            if (data == null)
            {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "data"));
                return new List<byte>();
            }
            int loop = (data.Length + 1) / 3;
            List<byte> resultData = new List<byte>();
            int position = 0;
            for (int loopIndex = 0; loopIndex < loop; loopIndex++)
            {
                string subString = data.Substring(position, Math.Min(3, data.Length - position));
                position += 3;
                byte value;
                if (!byte.TryParse(subString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    Logger.LogError(ERR_FIELD_OUT_OF_RANGE.Replace("%1", "data"));
                    return new List<byte>();
                }
                resultData.Add(value);
            }
            return resultData;
        }

        #endregion ASCII hex

        #region hash functions

        /// <summary>
        /// Compute the 16-bit CRC for an arbitrary block of data.
        /// </summary>
        /// <param name="buffer">The data block</param>
        /// <param name="offset">offset for buffer</param>
        /// <param name="size">Length of the data block</param>
        public static ushort calcCrc16(List<byte> buffer, ushort offset, ushort size)
        {
            // Starts from 0xFFFF and handles each byte low bit first. The byte is XORed into the
            // register; then, eight times over, the register shifts right and is XORed with 40961
            // whenever the bit shifted out was 1. There is no range check, so offset+size must
            // stay within buffer; size 0 returns 0xFFFF.
            ushort crc = 0xFFFF;
            ushort sizePtr = 0;
            ushort bufPtr = offset;

            /*
             * Loop over the buffer data.
             */
            while (sizePtr < size)
            {
                crc ^= buffer[bufPtr];
                byte shift = 0;
                while (shift < 8)
                {
                    byte shifted = (byte)(crc & 0x01);
                    crc = (ushort)(crc >> 1);
                    shift++;
                    if (shifted != 0)
                    {
                        crc ^= 40961;
                    }
                }
                sizePtr++;
                bufPtr++;
            }

            return crc;
        }

        /*
         * Calculate Checksum 
         * https://stackoverflow.com/questions/13139451/overflow-calculating-a-checksum/
         */
        public static ushort calcCheckSum(List<byte> buffer, ushort offset, ushort size)
        {
            // Clamps the range to the end of the list: when offset+size reaches Count, size
            // becomes Count-offset. E.g. Count 10, offset 4 and size 20 sum the 6 bytes at 4..9.
            if ((offset + size) >= buffer.Count)
            {
                size = (ushort)(buffer.Count - offset);
            }
            // The sum wraps modulo 65536 in the ushort and then all 16 bits are inverted; e.g.
            // bytes 0x01, 0x02 sum to 3 and give 0xFFFC.
            ushort csum = 0x0000;
            while (size > 0)
            {
                csum += buffer[offset++];
                size--;
            }
            csum ^= 0xFFFF;
            return csum;
        }

        #endregion hash functions

        #region serialization

        /// <summary>
        /// Serializes anyObject with BinaryFormatter into memory and returns toHexString of the
        /// bytes. The SkipUnserializable selector keeps fields of non-serializable type out of the
        /// stream, so such objects can still be written; any other exception from Serialize
        /// propagates.
        /// </summary>
        public static string serializeToAsciiHex(object anyObject)
        {
            BinaryFormatter fmt = new BinaryFormatter();
            fmt.SurrogateSelector = new SkipUnserializable();
            MemoryStream stm = new MemoryStream();
            fmt.Serialize(stm, anyObject);
            return toHexString(ListOfByteUtil.fromByteArray(stm.ToArray()));
        }

        /// <summary>
        /// Reverses serializeToAsciiHex. The same surrogate selector is needed here so that the
        /// index-keyed values written by GetObjectData are read back by SetObjectData. The binder
        /// throws SerializationException out of Deserialize for any type outside the accepted set.
        /// Text that fromHexString rejects leaves an empty stream for Deserialize.
        /// </summary>
        public static object deserializeFromAsciiHex(string asciiHex)
        {
            MemoryStream stm = new MemoryStream(fromHexString(asciiHex).ToArray(), false);
            BinaryFormatter fmt = new BinaryFormatter();
            fmt.SurrogateSelector = new SkipUnserializable();
            fmt.Binder = new PrintingTypesOnly();
            return fmt.Deserialize(stm);
        }

        /// <summary>
        /// lets through only the types that page and printer settings are made of: the printing types, the values they hold
        /// and the name-value collection of the printer's options; any other type stops the reading
        /// </summary>
        private class PrintingTypesOnly : SerializationBinder
        {
            /// <summary>
            /// Types accepted by exact match besides the printing namespace: the rectangle type,
            /// the name-value collection and three comparison-related types.
            /// </summary>
            private static readonly Type[] allowed = { typeof(System.Drawing.RectangleF), typeof(System.Collections.Specialized.NameValueCollection),
                typeof(System.Collections.CaseInsensitiveComparer), typeof(System.Collections.CaseInsensitiveHashCodeProvider), typeof(CompareInfo) };

            /// <summary>
            /// Resolves the type from its name and assembly, then accepts it only if it is in
            /// System.Drawing.Printing, in the allowed list, or a primitive, enum or string from
            /// the assembly that defines object. A name that does not resolve, or a type that does
            /// not qualify, throws, and that ends the whole Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type != null && (type.Namespace == "System.Drawing.Printing" || allowed.Contains(type)
                    || type.Assembly == typeof(object).Assembly && (type.IsPrimitive || type.IsEnum || type == typeof(string))))
                    return type;
                throw new SerializationException("'" + typeName + "' is not a type of the page or printer settings");
            }
        }

        /// <summary>
        /// leaves out the members whose type is not serializable (under Mono, the printing services and the
        /// printer's lists that PrinterSettings holds): they come back as a new object of the type has them
        /// </summary>
        private class SkipUnserializable : SurrogateSelector, ISerializationSurrogate
        {
            /// <summary>
            /// Splits the serializable fields of type into two groups. With kept true it returns
            /// fields whose declared type is a value type, an interface, object or a serializable
            /// class; with kept false it returns the rest, the class-typed fields that cannot be
            /// serialized. The index keys used below rely on both sides getting these fields in the
            /// same order.
            /// </summary>
            private static FieldInfo[] members(Type type, bool kept)
            {
                return FormatterServices.GetSerializableMembers(type).Cast<FieldInfo>()
                    .Where(f => kept == (!f.FieldType.IsClass || f.FieldType == typeof(object) || f.FieldType.IsSerializable)).ToArray();
            }

            /// <summary>
            /// Takes over only types that are marked serializable, do not implement ISerializable,
            /// and have at least one field that cannot be serialized. Every other type goes to the
            /// base SurrogateSelector, which has no surrogates registered here.
            /// </summary>
            public override ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
            {
                selector = this;
                if (type.IsSerializable && !typeof(ISerializable).IsAssignableFrom(type) && members(type, false).Length > 0)
                    return this;
                return base.GetSurrogate(type, context, out selector);
            }

            /// <summary>
            /// Writes only the kept fields, keyed by position as "0", "1" and so on; field names
            /// are not stored, so SetObjectData must match the values by the same order.
            /// </summary>
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                object[] values = FormatterServices.GetObjectData(obj, members(obj.GetType(), true));
                for (int i = 0; i < values.Length; i++)
                    info.AddValue(i.ToString(), values[i]);
            }

            /// <summary>
            /// First fills the kept fields from the indexed values, each converted to the field's
            /// declared type. The skipped fields are then copied from a freshly built instance, but
            /// only if the type has a public parameterless constructor; otherwise they stay as the
            /// formatter created them. The object passed in is the one filled and returned.
            /// </summary>
            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                FieldInfo[] kept = members(obj.GetType(), true), skipped = members(obj.GetType(), false);
                FormatterServices.PopulateObjectMembers(obj, kept, kept.Select((f, i) => info.GetValue(i.ToString(), f.FieldType)).ToArray());
                if (obj.GetType().GetConstructor(Type.EmptyTypes) != null)
                    FormatterServices.PopulateObjectMembers(obj, skipped, FormatterServices.GetObjectData(Activator.CreateInstance(obj.GetType()), skipped));
                return obj;
            }
        }

        #endregion
    }
}
