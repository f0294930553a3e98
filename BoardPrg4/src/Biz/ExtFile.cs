/*
 * Describes one external device file, either a .mot file on disk or one reported by a device, with
 * its type, levels, device name, size and setpoints. fromFile parses the name pattern
 * type#minDriverLevel#deviceName#fileLevel and loads the image through ExtFileImage. It accepts
 * the file only if the image's levels and first message match the name. fromInfo and fromImage
 * derive the same data from device registers or raw bytes and rebuild the name with buildFileName.
 */
using System.Collections.Generic;
using System.IO;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
	public class ExtFile
	{
		bool locClosing;

		string locFileName;

		ExtFileType locFileType;
		int locMinDriverLevel;
		string locDeviceName;
		int locFileLevel;
		int locFileSize;
		ExtDevSetpoints locSetpoints;

		const string ERR_OBJECT_CLOSED = "'ExtFile' object already closed";
		/// <summary>
		/// Device name of the default-constructed placeholder entry; ToString returns it alone, so
		/// the placeholder sorts and is found by this text.
		/// </summary>
		public const string DISABLED_VALUE = "-";

		public ExtFile()
		{
			locClosing = false;

			locFileName = "";
			locFileType = ExtFileType.CAN_EngineControlUnit;
			locMinDriverLevel = 0;
			locDeviceName = DISABLED_VALUE;
			locFileLevel = 0;
			locFileSize = 0;
			locSetpoints = new ExtDevSetpoints();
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
			locDeviceName = null;
			locSetpoints.close();
			locSetpoints = null;
		}

		public string fileName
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

		public ExtFileType fileType
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return ExtFileType.CAN_EngineControlUnit;
				}
				return locFileType;
			}
		}

		public int minDriverLevel
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locMinDriverLevel;
			}
		}

		public string deviceName
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return locDeviceName;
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
				return locFileLevel;
			}
		}

		public int fileSize
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locFileSize;
			}
		}

		public ExtDevSetpoints setpoints
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return locSetpoints;
			}
		}

		public static ExtFile fromFile(string fileName)
		{
			if (!File.Exists(fileName))
			{
				Logger.LogError("File not found '" + fileName + "'");
				return null;
			}

			// Example: "01#0203#ABC#0105.mot" yields type 1, minimum driver level 203, device ABC
			// and file level 105; parts beyond the fourth are ignored.
			string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('#');
			if (parts.Length < 4)
			{
				Logger.LogError("Wrong file name '" + fileName + "'");
				return null;
			}

			int fileTypeInt = 0;
			if (!int.TryParse(parts[0], out fileTypeInt))
			{
				Logger.LogError("Wrong file name '" + fileName + "'");
				return null;
			}

			ExtFileType fileType = ExtFileType.CAN_AutomaticVoltageRegulator;
			try
			{
				fileType = (ExtFileType)fileTypeInt;
			}
			catch (System.Exception)
			{
				Logger.LogError("Wrong file type '" + fileName + "'");
				return null;
			}

			int minDriverLevel = 0;
			if (!int.TryParse(parts[1], out minDriverLevel))
			{
				Logger.LogError("Wrong file name '" + fileName + "'");
				return null;
			}
			string deviceName = parts[2].Trim();
			int fileLevel = 0;
			if (!int.TryParse(parts[3], out fileLevel))
			{
				Logger.LogError("Wrong file name '" + fileName + "'");
				return null;
			}

			ExtFileImage image = ExtFileImage.fromFile(fileName);
			if (image == null)
			{
				Logger.LogError("Wrong file content '" + fileName + "'");
				return null;
			}

			// Message 0 of the image holds the device name; null means an unterminated text
			// record, and the name comparison ignores case.
			string imageDeviceName = image.getMessage(fileType, 0);
			if (imageDeviceName == null
				|| image.driverLevel != minDriverLevel 
				|| image.fileLevel != fileLevel 
				|| !imageDeviceName.ToUpper().Equals(deviceName.ToUpper()))
			{
				Logger.LogError("File content different from file name in '" + fileName + "'");
				return null;
			}

			ExtFile ret = new ExtFile();
			ret.locFileName = fileName;
			ret.locFileType = fileType;
			ret.locMinDriverLevel = minDriverLevel;
			ret.locDeviceName = deviceName;
			ret.locFileLevel = fileLevel;
			ret.locFileSize = image.size;
			// fromDevFileImage returns null only for a null image; substituting an empty list
			// keeps setpoints non-null until close.
			ret.locSetpoints = ExtDevSetpoints.fromDevFileImage(fileType, image);
			if (ret.locSetpoints == null)
				ret.locSetpoints = new ExtDevSetpoints();

			// The image is released once size and setpoints are extracted; the ExtFile keeps no
			// reference to its bytes.
			image.close();
			image = null;

			return ret;
		}

		/// <summary>
		/// Expects at least 20 registers: type, minimum driver level and file level (both
		/// normalized), size, then 16 registers holding up to 32 name characters.
		/// </summary>
		public static ExtFile fromInfo(List<ushort> infoRegisters)
		{
			ExtFile ret = new ExtFile();

			ret.locFileType = (ExtFileType)infoRegisters[0];
			ret.locMinDriverLevel = ExtFileImage.normalizeLevel(infoRegisters[1]);
			ret.locFileLevel = ExtFileImage.normalizeLevel(infoRegisters[2]);
			ret.locFileSize = infoRegisters[3];

			string name = "";
			for (int n = 4; n < 20; n++)
			{
				// The low byte is the first character, so register 0x4241 yields "AB".
				name += ((char)(infoRegisters[n] & 255)).ToString();
				name += ((char)(infoRegisters[n] >> 8)).ToString();
			}
			// The name ends at the first NUL; an empty name is logged and the size set to 0, but
			// the entry is still returned.
			int pos0 = name.IndexOf('\0');
			if (pos0 >= 0)
				name = name.Substring(0, pos0);
			if (name.Length == 0)
			{
				Logger.LogError("wrong description");
				ret.locFileSize = 0;
			}
			ret.locDeviceName = name;

			ret.buildFileName();

			return ret;
		}

		public static ExtFile fromImage(ExtFileType fileType, List<byte> image)
		{
			ExtFileImage extFileImage = ExtFileImage.fromImage(image);
			// There is no file name to compare against here; the image only has to validate and
			// have a readable first message.
			if (extFileImage == null || extFileImage.getMessage(fileType, 0) == null)
			{
				Logger.LogError("Wrong image content");
				return null;
			}
			ExtFile ret = new ExtFile()
			{
				locFileType = fileType,
				locMinDriverLevel = extFileImage.driverLevel,
				locFileLevel = extFileImage.fileLevel,
				locFileSize = extFileImage.size,
				locDeviceName = extFileImage.getMessage(fileType, 0),
			};

			ret.buildFileName();

			return ret;
		}

		/// <summary>
		/// Produces the pattern fromFile parses: type 1, levels 203 and 105 and device ABC give
		/// "01#0203#ABC#0105.mot".
		/// </summary>
		void buildFileName()
		{
			string temp = ((byte)fileType).ToString("00");
			temp += "#"; 
			temp += locMinDriverLevel.ToString("0000");
			temp += "#"; 
			temp += locDeviceName;
			temp += "#"; 
			temp += locFileLevel.ToString("0000");
			temp += ".mot";
			locFileName = temp;
		}

		public override string ToString()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			if (deviceName.Equals(DISABLED_VALUE))
				return DISABLED_VALUE;
			// This "name (fileLevel)" text is the key for sorting and ExtFiles.find.
			return locDeviceName + " (" + fileLevel + ")";
		}
	}
}
