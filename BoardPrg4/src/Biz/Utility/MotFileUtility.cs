/*
 * Converts between byte images and Motorola S-record text. Reading keeps only the data bytes of
 * S1, S2 and S3 lines and appends them in line order, without using the addresses or checking the
 * checksums. Writing emits an optional S0 header holding the description, then S2 records of up to
 * 16 bytes with 24-bit addresses counting up from 0, an S5 record count and an S8 end record. Each
 * output line is built in motLine while motCheckSum adds up its bytes, so the add helpers must run
 * in record order: type and length with first set, then address and data, and finally
 * addCksumToMot.
 */
using BoardPrg4.GenericBiz;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace BoardPrg4.Biz.Utility
{
    public class MotFileUtility
    {
        /// <summary>
        /// Shared by all callers: the running byte sum of the current line and the line being
        /// built. Because they are static, toStringArray calls must not run at the same time or
        /// their lines would mix.
        /// </summary>
        private static byte motCheckSum = 0;
        private static StringBuilder motLine = new StringBuilder();

        /// <summary>
        /// A read failure is reported to errorMessages when one is given, otherwise logged, and
        /// returns null; a successful read is parsed by fromStringArray.
        /// </summary>
        public static List<byte> fromFile(string filename, ErrorUtil errorMessages = null)
        {
            string[] Lines = null;

            try
            {
                Lines = System.IO.File.ReadAllLines(filename);
            }
            catch (Exception ex)
            {
                string errorMsg = "Error in reading file '" + filename + "': " + ex.Message;
                if (errorMessages != null)
                {
                    errorMessages.Add(errorMsg);
                }
                else
                {
                    Logger.LogError(errorMsg);
                }

                return null;
            }

            return fromStringArray(Lines, errorMessages);
        }

        /*
         * 13/05/2021: support for mot file with address section 3 bytes
         */
        public static List<byte> fromStringArray(string[] lines, ErrorUtil errorMessages)
        {
            // Lines shorter than two characters are skipped. For the rest, the digit after 'S'
            // picks the record type; a digit that does not parse leaves cmd at 0, so the line is
            // skipped like a header.
            List<byte> motFile;
            int cmd;
            int startRecord;
            byte value;

            if (lines == null)
            {
                string errorMsg = "Empty array";
                if (errorMessages != null)
                {
                    errorMessages.Add(errorMsg);
                }
                else
                {
                    Logger.LogError(errorMsg);
                }

                return null;
            }

            motFile = new List<byte>();
            foreach (string line in lines)
            {
                if (line.Length < 2)
                {
                    continue;
                }
                int.TryParse(line.Substring(1, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out cmd);
                switch (cmd)
                {
                    case 0: // S0 - Header
                    case 5: // S5 - Record count
                    case 6: // S6 - Record count
                    case 7: // S7 - Termination record
                    case 8: // S8 - Termination record
                    case 9: // S9 - Termination record
                        continue;
                    default:
                        // S1, S2, S3 - Data
                        break;
                }

                int totalSize;
                // The length field counts the byte pairs after it: address, data and checksum.
                // E.g. "S1130000..." has length 0x13 = 19; taking away 2 address bytes and 1
                // checksum leaves 16 data bytes, read from character 8 (2 type, 2 length and 4
                // address characters).
                int.TryParse(line.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out totalSize);

                switch (cmd)
                {
                    case 1:
                        startRecord = 8;     // Skip leader and 2 bytes address
                        totalSize -= 3;      // minus address and cksum
                        break;
                    case 2:
                        startRecord = 10;    // Skip leader and 3 bytes address
                        totalSize -= 4;      // minus address and cksum
                        break;
                    case 3:
                        startRecord = 12;    // Skip leader and 4 bytes address
                        totalSize -= 5;      // minus address and cksum
                        break;
                    default:
                        startRecord = 0;
                        break;
                }

                for (int counter = 0; counter < totalSize; counter++)
                {
                    // A pair that fails to parse adds 0x00 instead of stopping the read.
                    value = 0x00;
                    byte.TryParse(line.Substring(startRecord, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
                    motFile.Add(value);
                    startRecord += 2;
                }
            }
            return motFile;
        }

        /*
         * https://en.wikipedia.org/wiki/SREC_(file_format)
        Record Field    Sample Value	Description

        Type	        S1		Record type (S0, S1, etc.)
        Length	        13		Number of character pairs in the record, excluding the type and length fields.
        Address	        0000		Four hex digits specifying the address where the data should be loaded.
        Data	        48 70 08 18 	The data, often representing program code.
        Checksum	    93		Least significant byte of the one's complement of the sum of values represented by pairs of characters making up the length, address and data fields.

        'S': line start
        'S0': info section

         */

        /*
         * 13/05/2021: support for mot file with address section 3 bytes
         */
        public static string[] toStringArray(List<byte> image, string description)
        {
            List<string> motFile = new List<string>();
            motLine.Clear();

            if (description != null)
            {
                description = description.Trim();
                if (description.Length > 0)
                {
                    addStringToMot("S0", true);                 // Record type
                    // The length counts 2 address bytes, one byte per description char and the
                    // checksum, so it is 3 + n; e.g. a 4-char description gives 7.
                    addByteToMot((byte)(3 + description.Length), true);        // Total Length = Address + Data.length
                    addWordToMot(0x0000);                       // Address
                    addDataStringToMot(description);            // Data
                    addCksumToMot();
                    motFile.Add(motLine.ToString());
                }
            }

            int startAddress = 0;
            int totalData = image.Count;
            int startData = 0;
            int blocksWritten = 0;
            // Splits the image into records of 16 bytes: 40 bytes give S2 records of 16, 16 and 8
            // bytes at addresses 0x000000, 0x000010 and 0x000020, and blocksWritten ends at 3.
            while (totalData > 0)
            {
                int chunckSize;
                if (totalData >= 16)
                {
                    chunckSize = 16;
                }
                else
                {
                    chunckSize = totalData;
                }
                blocksWritten++;
                addStringToMot("S2", true);                 // Record type
                // The length is 3 address bytes plus the data plus 1 checksum byte, so 0x14 for a
                // full 16-byte record.
                addByteToMot((byte)(4 + chunckSize), true); // Total Length = Address + Data.length
                addAddressToMot((uint)startAddress);        // Address
                for (int counter = 0; counter < chunckSize; counter++)
                {
                    addByteToMot(image[startData + counter]);    // Data
                }
                addCksumToMot();
                motFile.Add(motLine.ToString());

                startAddress += chunckSize;
                startData += chunckSize;
                totalData -= chunckSize;
            }

            // S5 holds the number of S2 records in its 2-byte field; the S0 header is not counted.
            // With one record the line is "S5030001FB": 0x03+0x00+0x01 = 4, which inverts to 0xFB.
            addStringToMot("S5", true);                     // Record type
            addByteToMot(0x03, true);                       // Total Length
            addWordToMot((UInt16)blocksWritten);            // Data = Blocks written
            addCksumToMot();
            motFile.Add(motLine.ToString());

            // S8 ends the file with a 24-bit address of 0, giving "S804000000FB".
            addStringToMot("S8", true);                     // Record type
            addByteToMot(0x04, true);                       // Total Length
            addAddressToMot(0x00000000);                        // Address
            addCksumToMot();
            motFile.Add(motLine.ToString());

            return motFile.ToArray();
        }

        /// <summary>
        /// Writes the lines as UTF-16LE; any exception while writing is caught and shows up only as
        /// the false result.
        /// </summary>
        public static bool toFile(string filename, List<byte> image, string description)
        {
            string[] Lines = toStringArray(image, description);

            if (Lines == null)
            {
                return false;
            }

            try
            {
                System.IO.File.WriteAllLines(filename, Lines, System.Text.Encoding.Unicode); // UTF-16LE
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        #region private

        private static void addStringToMot(string toAdd)
        {
            addStringToMot(toAdd, false);
        }

        /// <summary>
        /// first set to true starts a new line; each record begins this way.
        /// </summary>
        private static void addStringToMot(string toAdd, bool first)
        {
            if (first)
            {
                motLine.Clear();
            }
            motLine.Append(toAdd);
        }

        private static void addDataStringToMot(string toAdd)
        {
            addDataStringToMot(toAdd, false);
        }

        private static void addDataStringToMot(string toAdd, bool first)
        {
            if (first)
            {
                motLine.Clear();
            }
            if (toAdd == null)
            {
                Logger.LogError("toAdd is null");
                return;
            }
            if (!toAdd.Equals(""))
            {
                string dataToAdd = toAdd;
                for (int i = 0; i < dataToAdd.Length; i++)
                {
                    // Each char is stored as its low byte, written as two hex digits.
                    addByteToMot((byte)dataToAdd[i]);
                }
            }
        }

        private static void addByteToMot(byte toAdd)
        {
            addByteToMot(toAdd, false);
        }

        /// <summary>
        /// first set to true resets the running sum, so the sum covers the length byte and
        /// everything after it, but not the type characters.
        /// </summary>
        private static void addByteToMot(byte toAdd, bool first)
        {
            if (first)
            {
                motCheckSum = 0;
            }
            motCheckSum += toAdd;
            motLine.Append(toAdd.ToString("X2"));
        }

        private static void addWordToMot(UInt16 toAdd)
        {
            addWordToMot(toAdd, false);
        }

        private static void addWordToMot(UInt16 toAdd, bool first)
        {
            // High byte first, the order in which S-record addresses and counts are written.
            addByteToMot((byte)(toAdd >> 8), first);
            addByteToMot((byte)(toAdd & 0xFF));
        }

        private static void addCksumToMot()
        {
            // The byte sum has already wrapped modulo 256, and inverting it gives the checksum,
            // e.g. a sum of 0x04 gives 0xFB. addByteToMot then adds the checksum to the sum, which
            // has no effect because the next line resets it.
            motCheckSum ^= 0xFF;
            addByteToMot(motCheckSum);
        }

        private static void addAddressToMot(uint toAdd)
        {
            addAddressToMot(toAdd, false);
        }

        private static void addAddressToMot(uint toAdd, bool first)
        {
            // Writes the low 24 bits, high byte first; bits above 24 are dropped.
            addByteToMot((byte)(toAdd >> 16), first);
            addByteToMot((byte)(toAdd >> 8));
            addByteToMot((byte)(toAdd & 0xFF));
        }

        #endregion
    }
}
