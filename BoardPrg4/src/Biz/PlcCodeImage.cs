/*
 * Validates and decodes a PLC code image held as a byte list, using the endianness fixed at
 * construction for every multi-byte read. setImage stores the bytes and runs checkImage, which
 * verifies the header checksum and section bounds. It then decodes the INFO block's versions and
 * its date, title and description, which come from the MESSAGES section through getMessage.
 * Finally it reads the 16-byte setpoint records into an ExtDevSetpoints collection, naming each
 * from the label table. If any check fails, all decoded fields are reset, and once close sets the
 * closing flag, every member logs an error and returns a neutral value. The IManage members
 * compare and copy only the raw bytes and endianness, and a copy is decoded again on the target.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;
using System.Collections.Generic;
using System.Text;

/* ******************************************************************************
 * Nivel arquitectura: Bussiness
 * Description: Contains all the information concerning the PLC code (image, name, version, date, CRC, etc)
****************************************************************************** */
namespace BoardPrg4.Biz
{
    /// <summary>
    /// Contains all the information concerning the PLC code (image, name, version, date, CRC, etc)
    /// </summary>
    public class PlcCodeImage : IManage<PlcCodeImage>
    {
        #region Constants

        /// <summary>
        /// Byte offsets within the image header: a 16-bit checksum at 0x00, then 32-bit sizes and
        /// offset/size pairs for each section; the header must span at least MAIN_OFS_MESG_SIZE + 4
        /// = 0x48 bytes.
        /// </summary>
        private const int MAIN_OFS_CHECKSUM = 0x00;
        private const int MAIN_OFS_PWD = 0x02;
        public const int MAIN_OFS_FLASH_SIZE = 0x04;
        private const int MAIN_OFS_RAM_SIZE = 0x08;
        private const int MAIN_OFS_INFO_OFFSET = 0x10;
        private const int MAIN_OFS_INFO_SIZE = 0x14;
        private const int MAIN_OFS_SETP_OFFSET = 0x28;
        private const int MAIN_OFS_SETP_SIZE = 0x2C;
        private const int MAIN_OFS_NAME_OFFSET = 0x30;
        private const int MAIN_OFS_NAME_SIZE = 0x34;
        private const int MAIN_OFS_MESG_OFFSET = 0x40;
        private const int MAIN_OFS_MESG_SIZE = 0x44;

        /// <summary>
        /// Offsets relative to the start of the INFO block: three 16-bit version levels, then three
        /// 32-bit message offsets into the MESSAGES section.
        /// </summary>
        private const int INFO_OFS_PLC_VER = 0x00;
        private const int INFO_OFS_COMPILER_VER = 0x02;
        private const int INFO_OFS_EDITOR_VER = 0x04;
        private const int INFO_OFS_DATE = 0x08;
        private const int INFO_OFS_TITLE = 0x0C;
        private const int INFO_OFS_DESCR = 0x10;

        /// <summary>
        /// Base id OR-ed with a setpoint's index to find its entry in the label table, e.g. index 5
        /// gives 0x3405.
        /// </summary>
        private const int RES_SETP = 0x3400;

        private const string ERR_OBJECT_CLOSED = "'PlcCodeImage' object already closed";

        #endregion
        #region Instance attributes

        /// <summary>
        /// Set once by close; every member checks it first and logs ERR_OBJECT_CLOSED instead of
        /// working.
        /// </summary>
        private bool locClosing;

        /// <summary>
        /// Byte order passed to every BinaryUtil read; copyTo must set it before setImage, because
        /// decoding depends on it.
        /// </summary>
        private bool locBigEndian;
        /// <summary>
        /// Raw image as given to setImage; it is kept even when checkImage rejects it, so it can be
        /// non-null while the decoded fields are zero.
        /// </summary>
        private List<byte> locImage;

        /// <summary>
        /// Decoded values below hold meaningful data only after a successful checkImage; any failed
        /// check resets them to zero or empty.
        /// </summary>
        private int locFlashSize;
        private int locRamSize;
        private int locPlcVersion;
        private int locCompilerVersion;
        private int locEditorVersion;
        private string locCompileDate;
        private string locTitle;
        private string locDescriptions;
        /// <summary>
        /// Refilled by each checkImage run; set to null by close.
        /// </summary>
        private ExtDevSetpoints locPlcSetpoints;

        #endregion

        #region Construction and destruction

        /// <summary>
        /// Constructor for class 'PlcCodeImage'
        /// </summary>
        /// <param name="bigEndian">true to indicate that the PLC is big endian</param>
        public PlcCodeImage(bool bigEndian)
        {
            // No image is held until setImage is called, so all decoded values start at zero or
            // empty.
            locClosing = false;

            locBigEndian = bigEndian;
            locImage = null;

            locFlashSize = 0;
            locRamSize = 0;
            locPlcVersion = 0;
            locCompilerVersion = 0;
            locEditorVersion = 0;
            locCompileDate = "";
            locTitle = "";
            locDescriptions = "";
            locPlcSetpoints = new ExtDevSetpoints();
        }

        /// <summary>
        /// Destroy this object
        /// </summary>
        public void close()
        {
            // A second call only logs an error, so the setpoint collection is closed exactly once.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            // Closing the setpoints first releases their contents; the reference is then dropped
            // so later calls cannot reach them.
            locPlcSetpoints.close();
            locPlcSetpoints = null;

            locCompileDate = "";
            locTitle = "";
            locDescriptions = "";
            locImage = null;
        }

        #endregion
        #region Public members

        /// <summary>
        /// Determines if the PLP code image is in Big Endian format or not
        /// </summary>
        public bool bigEndian
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locBigEndian;
            }
        }

        /// <summary>
        /// Internal representation of the PLC code image
        /// </summary>
        public List<byte> image
        {
            // Returns the same list instance that is stored, so changes made through it alter the
            // raw bytes but not the already decoded fields.
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locImage;
            }
        }

        /// <summary>
        /// PLC Flash memory size
        /// </summary>
        public int flashSize
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locFlashSize;
            }
        }

        /// <summary>
        /// PLC RAM memory size
        /// </summary>
        public int ramSize
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locRamSize;
            }
        }

        /// <summary>
        /// PLC version (compatibility level)
        /// </summary>
        public int plcVersion
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locPlcVersion;
            }
        }

        /// <summary>
        /// Compiler version
        /// </summary>
        public int compilerVersion
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locCompilerVersion;
            }
        }

        /// <summary>
        /// Editor version
        /// </summary>
        public int editorVersion
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locEditorVersion;
            }
        }

        /// <summary>
        /// Compilation date
        /// </summary>
        public string compilationDate
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCompileDate;
            }
        }

        /// <summary>
        /// Title message
        /// </summary>
        public string title
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locTitle;
            }
        }

        /// <summary>
        /// Long description message
        /// </summary>
        public string description
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locDescriptions;
            }
        }

        /// <summary>
        /// Sets of PLC setpoints
        /// </summary>
        public ExtDevSetpoints plcSetpoints
        {
            // After close this returns null, so callers that index into it must check.
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locPlcSetpoints;
            }
        }

        /// <summary>
        /// Set the PLC code image
        /// </summary>
        /// <param name="image">PLC code image</param>
        /// <param name="errorMessages">Optional. error accumulator.</param>
        public void setImage(List<byte> image, ErrorUtil errorMessages)
        {
            // A closed object ignores the call entirely, leaving the old image and decoded values
            // in place.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // The caller's list reference is stored without copying; copyTo clones the list before
            // calling this method.
            locImage = image;
            // The boolean result is discarded; callers learn about failure only through
            // errorMessages, the log, or the zeroed decoded fields.
            checkImage(errorMessages);
        }

        /// <summary>
        /// Obtains a string representing this object, mainly for debugging purposes
        /// </summary>
        /// <returns>string representation of this object</returns>
        public override string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            StringBuilder content = new StringBuilder();

            // Joins title, description and date with ", ", skipping an empty title or description,
            // e.g. title "A", empty description, date "D" gives "A, D".
            string str = this.title.Trim();
            if (str.Length > 0)
            {
                if (content.Length > 0)
                {
                    content.Append(", ");
                }
                content.Append(str.Trim());
            }

            str = this.description.Trim();
            if (str.Length > 0)
            {
                if (content.Length > 0)
                {
                    content.Append(", ");
                }
                content.Append(str.Trim());
            }

            // The date is appended without a length check, unlike the two fields above.
            str = this.compilationDate.Trim();
            if (content.Length > 0)
            {
                content.Append(", ");
            }
            content.Append(str.Trim());
            return content.ToString();
        }

        /// <summary>
        /// Converts a level integer from its individual motherboad form (e.g. 1004) to its united form (e.g. 1.04)
        /// </summary>
        /// <param name="level">level integer in its individual motherboad form</param>
        /// <returns>level integer in its united form</returns>
        public static int normalizeLevel(int level)
        {
            // Treats the high byte as the major part and the low byte as the minor part, e.g.
            // 0x0104 gives 1 * 100 + 4 = 104.
            return (level >> 8) * 100 + (level & 0xFF);
        }

        #endregion
        #region Private members

        /// <summary>
        /// Check all data in the PLC image
        /// </summary>
        /// <param name="errorMessages">Optional. error accumulator.</param>
        /// <returns>true if the image seems right, false otherwise</returns>
        private bool checkImage(ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            bool result = false;
            int infoSetpOffset = 0;
            int setpOffset = 0;
            int setpSize = 0;
            int labelOffset = 0;
            int labelSize = 0;

            // The whole fixed header (0x48 bytes) must be present before any header field is read.
            if (locImage != null && isInImage(0, MAIN_OFS_MESG_SIZE + 4))
            {
                // The flash size field doubles as the declared length of the checksummed area.
                int plcMemorySize = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_FLASH_SIZE, locBigEndian);
                // The image may be shorter than the declared flash size but not longer; otherwise
                // the checksum is not even computed.
                if (plcMemorySize >= locImage.Count)
                {
                    // The checksum covers everything from MAIN_OFS_PWD up to the declared flash
                    // size, excluding the 2-byte checksum field itself; the length is cast to
                    // ushort.
                    int calcCrc = BinaryUtil.calcCheckSum(locImage, MAIN_OFS_PWD, (ushort)(plcMemorySize - MAIN_OFS_PWD));
                    // Only a matching stored 16-bit checksum lets decoding proceed.
                    if (BinaryUtil.getUnsignedInt(locImage, MAIN_OFS_CHECKSUM, locBigEndian) == calcCrc)
                    {
                        result = true;
                    }
                }
            }
            if (result)
            {
                // Header offsets and sizes are read as unsigned 32-bit values and cast to int, so
                // values above int.MaxValue become negative, which isInImage then rejects.
                infoSetpOffset = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_INFO_OFFSET, locBigEndian);
                int infoSetpSize = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_INFO_SIZE, locBigEndian);
                setpOffset = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_SETP_OFFSET, locBigEndian);
                setpSize = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_SETP_SIZE, locBigEndian);
                labelOffset = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_NAME_OFFSET, locBigEndian);
                labelSize = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_NAME_SIZE, locBigEndian);
                locFlashSize = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_FLASH_SIZE, locBigEndian);
                locRamSize = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_RAM_SIZE, locBigEndian);

                // Requires at least 0x14 (20) bytes, which is exactly the span INFO_OFS_DESCR + 4
                // needs to reach the last INFO field.
                if (infoSetpSize < MAIN_OFS_INFO_SIZE)
                {
                    string errorStr = "INFO section is too small";
                    if (errorMessages != null)
                    {
                        errorMessages.Add(errorStr);
                    }
                    else
                    {
                        Logger.LogError(errorStr);
                    }
                    result = false;
                }

                // Bounds use long arithmetic to avoid int overflow. Setpoints are checked as whole
                // 16-byte records, so setpSize 53 checks 3 records, or 48 bytes. Labels are
                // rounded up to 8-byte entries, so labelSize 20 checks 24 bytes, and an empty
                // label table is not checked at all.
                if (!isInImage(infoSetpOffset, INFO_OFS_DESCR + 4)
                    || !isInImage(setpOffset, (long)Math.Max(setpSize >> 4, 0) * 16)
                    || (labelSize > 0 && !isInImage(labelOffset, ((long)labelSize + 7) / 8 * 8)))
                {
                    string errorStr = "PLC image section out of range";
                    if (errorMessages != null)
                    {
                        errorMessages.Add(errorStr);
                    }
                    else
                    {
                        Logger.LogError(errorStr);
                    }
                    result = false;
                }
            }

            if (result)
            {
                // "decode" INFO block
                locPlcVersion = normalizeLevel(BinaryUtil.getUnsignedInt(locImage, infoSetpOffset + INFO_OFS_PLC_VER, locBigEndian));
                // Each version is a 16-bit level converted by normalizeLevel, e.g. a raw 0x0203 is
                // stored as 203.
                locCompilerVersion = normalizeLevel(BinaryUtil.getUnsignedInt(locImage, infoSetpOffset + INFO_OFS_COMPILER_VER, locBigEndian));
                locEditorVersion = normalizeLevel(BinaryUtil.getUnsignedInt(locImage, infoSetpOffset + INFO_OFS_EDITOR_VER, locBigEndian));
                // Date, title and description are stored as offsets into the MESSAGES section;
                // getMessage returns null on a bad offset, which fails the whole check without
                // stopping the other two reads.
                int messageOffset = (int)BinaryUtil.getUnsignedLong(locImage, infoSetpOffset + INFO_OFS_DATE, locBigEndian);
                locCompileDate = getMessage(messageOffset, errorMessages);
                if (locCompileDate == null)
                {
                    result = false;
                }
                messageOffset = (int)BinaryUtil.getUnsignedLong(locImage, infoSetpOffset + INFO_OFS_TITLE, locBigEndian);
                locTitle = getMessage(messageOffset, errorMessages);
                if (locTitle == null)
                {
                    result = false;
                }
                messageOffset = (int)BinaryUtil.getUnsignedLong(locImage, infoSetpOffset + INFO_OFS_DESCR, locBigEndian);
                locDescriptions = getMessage(messageOffset, errorMessages);
                if (locDescriptions == null)
                {
                    result = false;
                }

                // Setpoints
                locPlcSetpoints.Clear();
                // Only whole 16-byte records are processed; trailing bytes of a size that is not a
                // multiple of 16 are ignored.
                int iterations = setpSize >> 4;
                for (int setpIndex = 0; setpIndex < iterations; setpIndex++)
                {
                    int count = 0;
                    // Summing all 16 bytes detects an all-zero record, which is skipped as an
                    // empty slot while the index still advances, so setpoint indexes stay tied to
                    // record positions.
                    for (int idx1 = 0; idx1 < 16; idx1++)
                    {
                        count += locImage[setpOffset + idx1];
                    }
                    if (count != 0)
                    {
                        int incr = 0;
                        // Record layout: byte 0 is the type, byte 1 the protection level, byte 2
                        // the pid, and bytes 4, 8 and 12 hold signed 32-bit minimum, maximum and
                        // default values.
                        byte type = locImage[setpOffset];
                        if (type != 0)
                        {
                            // Type 0 keeps incr at 0, type 1 uses incr 8 and scaled values, and
                            // any other type is reported but still parsed to the end of this
                            // record before the loop stops.
                            if (type == 1)
                            {
                                incr = 8;
                            }
                            else
                            {
                                string errorStr = "Wrong format for PLC setpoint '" + (setpIndex + 1).ToString() + "'";
                                if (errorMessages != null)
                                {
                                    errorMessages.Add(errorStr);
                                }
                                else
                                {
                                    Logger.LogError(errorStr);
                                }
                                result = false;
                            }
                        }
                        ProtectionLevel protLevel = ProtectionLevel.None;
                        try
                        {
                            // A byte with no matching ProtectionLevel member is routed through the
                            // catch by throwing, so both failure paths report the same message.
                            protLevel = (ProtectionLevel)locImage[setpOffset + 1];
                            if (!Enum.IsDefined(typeof(ProtectionLevel), protLevel))
                            {
                                throw new InvalidCastException();
                            }
                        }
                        catch (Exception)
                        {
                            string errorStr = "Wrong protection level for PLC setpoint '" + (setpIndex + 1).ToString() + "'";
                            if (errorMessages != null)
                            {
                                errorMessages.Add(errorStr);
                            }
                            else
                            {
                                Logger.LogError(errorStr);
                            }
                            result = false;
                        }
                        int pid = locImage[setpOffset + 2];
                        int decimals = 10;
                        // For a nonzero type, values are fixed-point with 8 fractional bits, e.g.
                        // a raw 640 becomes 640 / 256.0 = 2.5; type 0 values are used as whole
                        // numbers.
                        double minValue = BinaryUtil.getSignedLong(locImage, setpOffset + 4, locBigEndian);
                        if (type != 0)
                        {
                            minValue /= 256.0;
                        }                        
                        double maxValue = BinaryUtil.getSignedLong(locImage, setpOffset + 8, locBigEndian);
                        if (type != 0)
                        {
                            maxValue /= 256.0;
                        }
                        double defaultValue = BinaryUtil.getSignedLong(locImage, setpOffset + 12, locBigEndian);
                        if (type != 0)
                        {
                            defaultValue /= 256.0;
                        }                        

                        // The label table is searched linearly for this id; if no entry matches,
                        // the mnemonic stays empty and the setpoint is still added.
                        int id = RES_SETP | setpIndex;
                        string mneumonic = "";
                        int labelPos = labelOffset;
                        // Each label entry is 8 bytes: a 16-bit id at +2 and a 32-bit message
                        // offset at +4; the variable named msgSize holds that id.
                        for (int labelLeft = labelSize; labelLeft > 0; labelLeft -= 8)
                        {
                            int msgSize = BinaryUtil.getUnsignedInt(locImage, labelPos + 2, locBigEndian);
                            if (msgSize == id)
                            {
                                messageOffset = (int)BinaryUtil.getUnsignedLong(locImage, labelPos + 4, locBigEndian);
                                mneumonic = getMessage(messageOffset, errorMessages);
                                if (mneumonic == null)
                                {
                                    result = false;
                                    break;
                                }
                                // The label text must contain "~", and only the part after the
                                // first one is kept, e.g. "A~B" gives "B".
                                int delimiterIndex = mneumonic.IndexOf("~");
                                if (delimiterIndex < 0)
                                {
                                    string errorStr = "Wrong description for PLC setpoint '" + (setpIndex + 1).ToString() + "'";
                                    if (errorMessages != null)
                                    {
                                        errorMessages.Add(errorStr);
                                    }
                                    else
                                    {
                                        Logger.LogError(errorStr);
                                    }
                                    result = false;
                                    break;
                                }
                                mneumonic = mneumonic.Substring(delimiterIndex + 1);
                                break;
                            }
                            labelPos += 8;
                        }
                        // Any error so far, including one from the INFO messages or from this
                        // record, stops the scan before the record is added; the reset below then
                        // discards all setpoints.
                        if (result == false)
                        {
                            break;
                        }

                        // The index passed is the record position, so skipped empty records leave
                        // gaps in the numbering.
                        ExtDevSetpoint setpoint = new ExtDevSetpoint(setpIndex, mneumonic, incr, decimals, pid, protLevel, minValue, maxValue, defaultValue);
                        locPlcSetpoints.Add(setpoint);
                    }
                    // The offset advances for empty records too, keeping record positions aligned.
                    setpOffset += 16;
                }
            }

            // Failure leaves no partly decoded state: every derived field returns to its
            // constructor value, though locImage itself is kept.
            if (result == false)
            {
                locFlashSize = 0;
                locRamSize = 0;
                locPlcVersion = 0;
                locCompilerVersion = 0;
                locEditorVersion = 0;
                locCompileDate = "";
                locTitle = "";
                locDescriptions = "";
                locPlcSetpoints.Clear();
            }
            return result;
        }

        /// <summary>
        /// Extract a message string from the PLC image
        /// </summary>
        /// <param name="messageOffset">message offset</param>
        /// <param name="errorMessages">Optional. error accumulator.</param>
        /// <returns>message string, null if it cannot be extracted</returns>
        public string getMessage(int messageOffset, ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            // Public entry point, so the image's presence and header size are checked here and not
            // just assumed from checkImage.
            if (locImage == null)
            {
                Logger.LogError("PLC image is null");
                return null;
            }

            if (!isInImage(0, MAIN_OFS_MESG_SIZE + 4))
            {
                Logger.LogError("PLC image is too small");
                return null;
            }

            // messageOffset is relative to the MESSAGES section base read from the header.
            int messageBase = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_MESG_OFFSET, locBigEndian);
            int messageSize = (int)BinaryUtil.getUnsignedLong(locImage, MAIN_OFS_MESG_SIZE, locBigEndian);
            // The offset must fall inside the declared section size, e.g. with size 0x200, offsets
            // 0 to 0x1FF are accepted.
            if (messageOffset < 0 || messageOffset >= messageSize)
            {
                string errorStr = "PLC MESSAGES section is too small";
                if (errorMessages != null)
                {
                    errorMessages.Add(errorStr);
                }
                else
                {
                    Logger.LogError(errorStr);
                }
                return null;
            }
            // Long addition prevents overflow when adding base and offset; at least the first byte
            // must lie in the image.
            if (!isInImage((long)messageBase + messageOffset, 1))
            {
                string errorStr = "PLC MESSAGES section out of range";
                if (errorMessages != null)
                {
                    errorMessages.Add(errorStr);
                }
                else
                {
                    Logger.LogError(errorStr);
                }
                return null;
            }
            // Converts the remaining section length and the absolute start position, e.g. base
            // 0x1000, size 0x200, offset 0x1F0 reads at most 16 bytes from 0x11F0.
            messageSize -= messageOffset;
            messageOffset += messageBase;
            // Clamps the read so that a section declared past the end of the image stops at the
            // last image byte.
            if (messageSize > locImage.Count - messageOffset)
            {
                messageSize = locImage.Count - messageOffset;
            }

            StringBuilder result = new StringBuilder();
            for (; (messageSize > 0); messageSize--)
            {
                // Each byte maps directly to the char with the same code (0 to 255); reading stops
                // at the first zero byte or when the remaining length runs out.
                char c = (char) locImage[messageOffset++];
                if (c == 0)
                {
                    break;
                }
                result.Append(c);
            }

            return result.ToString();
        }

        /// <summary>
        /// get the size of the PLC code image
        /// </summary>
        /// <param name="image">PLC image</param>
        /// <param name="bigEndian">true to indicate that the PLC is big endian</param>
        /// <returns>size of the PLC code image</returns>
        public static uint getSize(List<byte> image, bool bigEndian)
        {
            if (image == null)
            {
                Logger.LogError("image is null");
                return 0;
            }
            // Reads the flash size field without validating the image; a null image yields 0.
            return (uint)BinaryUtil.getUnsignedLong(image, MAIN_OFS_FLASH_SIZE, bigEndian);
        }

        /// <summary>
        /// get the CRC of the PLC code image
        /// </summary>
        /// <param name="image">PLC image</param>
        /// <param name="bigEndian">true to indicate that the PLC is big endian</param>
        /// <returns>CRC of the PLC code image</returns>
        public static ushort getCheckSum(List<byte> image, bool bigEndian)
        {
            if (image == null)
            {
                Logger.LogError("image is null");
                return 0;
            }

            // Reads the stored 16-bit checksum as is, without recomputing it; a null image yields
            // 0.
            return (ushort)BinaryUtil.getUnsignedInt(image, MAIN_OFS_CHECKSUM, bigEndian);
        }

        /// <summary>
        /// Determines if a region lies entirely inside the PLC code image
        /// </summary>
        /// <param name="offset">region offset</param>
        /// <param name="size">region size</param>
        /// <returns>true if the region is inside the image, false otherwise</returns>
        private bool isInImage(long offset, long size)
        {
            // Requires locImage to be non-null; both callers check for null first. Long parameters
            // let callers pass sums that would overflow int.
            return offset >= 0 && size >= 0 && offset + size <= locImage.Count;
        }

        /// <summary>
        /// Returns the image (if valid) in a MOT format
        /// </summary>
        /// <returns>MOT format file as a list of strings</returns>
        public string[] toStringArray()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            // The held bytes are converted whether or not checkImage accepted them.
            return MotFileUtility.toStringArray(locImage, null);
        }

        #endregion
        #region IManage Members

        /// <summary>
        /// Determines if the contents of this object are equal to the contents of 'item' object
        /// </summary>
        /// <param name="item">Object to be compared against this one</param>
        /// <returns>true if equal, false otherwise</returns>
        public bool isEqualTo(PlcCodeImage item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (item == null)
            {
                return false;
            }

            // Two objects without images are equal regardless of endianness; decoded fields are
            // never compared, since they derive from the bytes.
            if (locImage == null)
            {
                if (item.locImage != null)
                {
                    return false;
                }
            }
            else if (item.locImage == null)
            {
                return false;
            }
            else
            {
                // With images present, equality needs the same byte order and a byte-by-byte
                // identical list.
                if (this.locBigEndian != item.locBigEndian)
                {
                    return false;
                }
                if (this.locImage.Count != item.locImage.Count)
                {
                    return false;
                }
                for (int idx=0; idx<this.locImage.Count; idx++)
                {
                    if (this.locImage[idx] != item.locImage[idx])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the contents of this object into the 'item' object
        /// </summary>
        /// <param name="item">Object to copy this one to</param>
        public void copyTo(PlcCodeImage item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (item == null)
            {
                Logger.LogError("item is null");
                return;
            }
            // Endianness is copied first so that the setImage call below decodes the bytes with
            // the right byte order.
            item.locBigEndian = this.locBigEndian;

            List<byte> tmpList = null;
            if (this.locImage != null)
            {
                // The list is cloned so that the two objects do not share one byte list.
                tmpList = ListUtil<byte>.clone(this.locImage);
            }
            // The target decodes its own copy again; with a null accumulator, any decoding errors
            // go to the log.
            item.setImage(tmpList, null);
        }

        /// <summary>
        /// Clones the contens of this object into a new object of the same type
        /// </summary>
        /// <returns>New clone object</returns>
        PlcCodeImage IManage<PlcCodeImage>.clone()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            // The new object gets this object's endianness and is then filled through copyTo,
            // which also decodes the cloned bytes.
            PlcCodeImage tmpObj = new PlcCodeImage(locBigEndian);
            ((IManage<PlcCodeImage>)this).copyTo(tmpObj);
            return tmpObj;
        }

        #endregion
    }
}
