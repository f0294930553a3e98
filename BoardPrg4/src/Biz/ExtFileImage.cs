/*
 * Wraps a byte image read from a .mot file or supplied directly, validates it, and decodes its
 * header, text messages and setpoint table. Both factories run checkImage and return null when the
 * size, trailer or CRC do not match. Header fields sit at fixed offsets. For each file type,
 * constants give the location of a 2-byte pointer to the text or setpoint table and the lowest
 * driver level at which that table exists. getMessage and fillSetpoint follow those pointers, and
 * fillSetpoint builds the ExtDevSetpoint objects that ExtDevSetpoints collects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
	public class ExtFileImage
	{
		/// <summary>
		/// Fixed header offsets, two bytes apart.
		/// </summary>
		const int OFFSET_SIZE                       = 0;
		const int OFFSET_CRC                        = 2;
		const int OFFSET_DRIVER_LEVEL               = 4;
		const int OFFSET_FILE_LEVEL                 = 6;

		/// <summary>
		/// For each type, *_TABLE is where the table pointer sits and *_DRIVER is the minimum
		/// normalized driver level at which the table is present.
		/// </summary>
		const int OFFSET_CANECU_TEXT_DRIVER         = 100;
		const int OFFSET_CANECU_TEXT_TABLE          = 12;
		const int OFFSET_CANECU_SETP_DRIVER         = 101;
		const int OFFSET_CANECU_SETP_TABLE          = 30;

		const int OFFSET_CANAVR_TEXT_DRIVER         = 100;
		const int OFFSET_CANAVR_TEXT_TABLE          = 12;
		const int OFFSET_CANAVR_SETP_DRIVER         = 101;
		const int OFFSET_CANAVR_SETP_TABLE          = 30;

		const int OFFSET_RNWINV_TEXT_DRIVER         = 100;
		const int OFFSET_RNWINV_TEXT_TABLE          = 8;
		const int OFFSET_RNWINV_SETP_DRIVER         = 100;
		const int OFFSET_RNWINV_SETP_TABLE          = 16;

		/// <summary>
		/// WebPage has text but no setpoint table, so it reports no setpoints.
		/// </summary>
		const int OFFSET_WEBPAG_TEXT_DRIVER         = 100;
		const int OFFSET_WEBPAG_TEXT_TABLE          = 18;

		bool locClosing;
		string locFileName;
		List<byte> locImage;

		const string ERR_OBJECT_CLOSED = "'ExtDevImage' object already closed";

		public ExtFileImage()
		{
			locClosing = false;
			locFileName = null;
			locImage = null;
		}

		public void close()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locClosing = true;
			locFileName = null;
			locImage = null;
		}

		public string filename
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return locFileName;
			}
		}

		public int size
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}

				return BinaryUtil.getUnsignedInt(locImage, OFFSET_SIZE);
			}
		}

		public int driverLevel
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}

				return normalizeLevel(BinaryUtil.getUnsignedInt(locImage, OFFSET_DRIVER_LEVEL));
			}
		}

		public int fileLevel
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}

				return normalizeLevel(BinaryUtil.getUnsignedInt(locImage, OFFSET_FILE_LEVEL));
			}
		}

		public List<byte> image
		{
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
		/// Reads the high byte as hundreds and the low byte as units: 0x0203 (515) becomes 2*100+3
		/// = 203.
		/// </summary>
		public static int normalizeLevel(int level)
		{
			return ((level >> 8) * 100) + (level & 0xFF);
		}

		public static ExtFileImage fromFile(string filename)
		{
			List<byte> readImage = MotFileUtility.fromFile(filename);
			if (readImage == null)
			{
				Logger.LogError("Error in reading file '" + filename + "'");
				return null;
			}
			ExtFileImage ret = fromImage(readImage);
			if (ret == null)
				Logger.LogError("Wrong file '" + filename + "'");
			else
				ret.locFileName = filename;
			return ret;
		}

		public static ExtFileImage fromImage(List<byte> image)
		{
			ExtFileImage ret = new ExtFileImage();
			ret.locImage = image;
			if (!ret.checkImage())
			{
				Logger.LogError("Wrong image ");
				return null;
			}
			return ret;
		}

		/// <summary>
		/// Accepts the image only if the size field equals the byte count, the last four bytes are
		/// 00 FF AA 55, and a CRC-16 over offset 4 to the end matches the value stored at offset 2.
		/// </summary>
		bool checkImage()
		{
			int sizeTarget = size;
			if (sizeTarget != locImage.Count)
				return false;
			if (locImage[sizeTarget-4] != 0)
				return false;
			if (locImage[sizeTarget-3] != 0xFF)
				return false;
			if (locImage[sizeTarget-2] != 0xAA)
				return false;
			if (locImage[sizeTarget-1] != 0x55)
				return false;

			ushort crcCalc = BinaryUtil.calcCrc16(locImage, 4, (UInt16)(sizeTarget - 4));
			ushort crcRead = (ushort)BinaryUtil.getUnsignedInt(locImage, OFFSET_CRC);
			if (crcCalc != crcRead)
				return false;

			return true;
		}

		/// <summary>
		/// Returns "" for a type without a text table or a driver level below its threshold, null
		/// when the record is not zero-terminated, and otherwise the text without its terminator.
		/// </summary>
		public string getMessage(ExtFileType fileType, int messageOffset)
		{
			int offsetMessageTable = -1;
			int offsetMessageText = -1;

			switch (fileType)
			{
				case ExtFileType.CAN_EngineControlUnit:
					offsetMessageTable = OFFSET_CANECU_TEXT_TABLE;
					offsetMessageText = OFFSET_CANECU_TEXT_DRIVER;
					break;
				case ExtFileType.CAN_AutomaticVoltageRegulator:
					offsetMessageTable = OFFSET_CANAVR_TEXT_TABLE;
					offsetMessageText = OFFSET_CANAVR_TEXT_DRIVER;
					break;
				case ExtFileType.MBUS_RenewableInverter:
					offsetMessageTable = OFFSET_RNWINV_TEXT_TABLE;
					offsetMessageText = OFFSET_RNWINV_TEXT_DRIVER;
					break;
				case ExtFileType.WebPage:
					offsetMessageTable = OFFSET_WEBPAG_TEXT_TABLE;
					offsetMessageText = OFFSET_WEBPAG_TEXT_DRIVER;
					break;
			}

			if (offsetMessageTable < 0)
				return "";
			if (offsetMessageText > driverLevel)
				return "";

			// messageOffset is relative to the table start; the record holds an encoding byte (0
			// ASCII, 1 UTF-8), a length byte, then that many bytes ending in zero, so 00 04 'A'
			// 'B' 'C' 00 gives "ABC".
			int pos = BinaryUtil.getUnsignedInt(locImage, offsetMessageTable);
			pos += messageOffset;

			int codif = locImage[pos++];
			int nbytes = locImage[pos++];

			List<byte> dataBytes = ListOfByteUtil.createEmpty(nbytes);
			for (int i = 0; i < nbytes; i++)
				dataBytes[i] = locImage[pos+i];
			if (dataBytes[nbytes-1] != 0)
				return null;

			string retStr = null;
			switch (codif)
			{
				case 0:
					retStr = System.Text.Encoding.ASCII.GetString(dataBytes.ToArray());
					break;
				case 1:
					retStr = System.Text.Encoding.UTF8.GetString(dataBytes.ToArray());
					break;
			}
			// An unknown encoding byte gives "" rather than null.
			if (retStr != null)
				return retStr.Substring(0, retStr.Length-1);
			return "";
		}

		/// <summary>
		/// Returns the offset of the setpoint table pointer, or -1 when the type has no table or
		/// the driver level is below its threshold.
		/// </summary>
		int getSetpointsOffset(ExtFileType fileType)
		{
			int offsetSetpoints = -1;
			int offsetDeviceLevel = -1;

			switch (fileType)
			{
				case ExtFileType.CAN_EngineControlUnit:
					offsetSetpoints = OFFSET_CANECU_SETP_TABLE;
					offsetDeviceLevel = OFFSET_CANECU_SETP_DRIVER;
					break;
				case ExtFileType.CAN_AutomaticVoltageRegulator:
					offsetSetpoints = OFFSET_CANAVR_SETP_TABLE;
					offsetDeviceLevel = OFFSET_CANAVR_SETP_DRIVER;
					break;
				case ExtFileType.MBUS_RenewableInverter:
					offsetSetpoints = OFFSET_RNWINV_SETP_TABLE;
					offsetDeviceLevel = OFFSET_RNWINV_SETP_DRIVER;
					break;
			}

			if (offsetSetpoints >= 0)
				if (offsetDeviceLevel > driverLevel)
					offsetSetpoints = -1;

			return offsetSetpoints;
		}

		public int getNumberOfSetpoints(ExtFileType fileType)
		{
			int offsetSetpoints = getSetpointsOffset(fileType);
			if (offsetSetpoints < 0)
				return 0;

			// The pointer leads to a 2-byte setpoint count that precedes the records.
			int pos = BinaryUtil.getUnsignedInt(locImage, offsetSetpoints);

			return BinaryUtil.getUnsignedInt(locImage, pos);
		}

		public ExtDevSetpoint fillSetpoint(ExtFileType fileType, int setpointIndex)
		{
			int offsetSetpoints = getSetpointsOffset(fileType);
			if (offsetSetpoints < 0)
				return null;

			int pos = BinaryUtil.getUnsignedInt(locImage, offsetSetpoints);
			int n = BinaryUtil.getUnsignedInt(locImage, pos);
			pos += 2;
			if (setpointIndex >= n)
			{
				Logger.LogError("Setpoint '" + setpointIndex + "' not available.");
				return null;
			}
			// Records are 18 bytes apart, the size of one record: a 2-byte description offset,
			// four single bytes and three 4-byte values.
			pos += setpointIndex * OFFSET_WEBPAG_TEXT_TABLE;

			int descriptionOffset = BinaryUtil.getUnsignedInt(locImage, pos);
			pos += 2;
			// The description offset is relative to the same text table that getMessage uses for
			// message 0.
			string descriptionText = getMessage(fileType, descriptionOffset);

			int numberOfDecimalBits = locImage[pos++];
			int numberOfIntegerDigits = locImage[pos++];
			int numberOfDecimalDigits = locImage[pos++];
			ProtectionLevel protectionLevel = ProtectionLevel.None;
			try
			{
				// A byte that is not a defined ProtectionLevel is logged and replaced by None
				// instead of dropping the setpoint.
				protectionLevel = (ProtectionLevel)locImage[pos++];
				if (!Enum.IsDefined(typeof(ProtectionLevel), protectionLevel))
					throw new InvalidCastException();
			}
			catch (Exception)
			{
				Logger.LogError("wronc protection level");
				protectionLevel = ProtectionLevel.None;
			}

			Double defaultValue = BinaryUtil.getSignedLong(locImage, pos);
			pos += 4;
			// Raw values are signed fixed-point: with 8 decimal bits, a raw 640 becomes 640/256 =
			// 2.5.
			defaultValue = defaultValue / Math.Pow(2, numberOfDecimalBits);
			Double minimumValue = BinaryUtil.getSignedLong(locImage, pos);
			pos += 4;
			minimumValue = minimumValue / Math.Pow(2, numberOfDecimalBits);
			Double maximumValue = BinaryUtil.getSignedLong(locImage, pos);
			pos += 4;
			maximumValue = maximumValue / Math.Pow(2, numberOfDecimalBits);

			return new ExtDevSetpoint(setpointIndex, 
				descriptionText, 
				numberOfDecimalBits, 
				numberOfIntegerDigits, 		
				numberOfDecimalDigits, 
				protectionLevel,
				defaultValue,
				minimumValue,
				maximumValue);
		}
	}
}
