/*
 * Holds ExtFile entries; instances come only from the two factories. fromFolder loads each valid
 * .mot file plus a leading disabled placeholder and sorts them by display text. fromDeviceInfo
 * filters such a list for one type and driver range, keeping one entry per device name. Clear and
 * close close every contained file.
 */
using System.Collections.Generic;
using System.IO;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
	public class ExtFiles : List<ExtFile>
	{
		bool locClosing;

		const string ERR_OBJECT_CLOSED = "'ExtFiles' object already closed";

		ExtFiles()
		{
			locClosing = false;
		}

		public void close()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locClosing = true;
			Clear();
		}

		/// <summary>
		/// Out-of-range or closed access logs and returns null or skips the write instead of
		/// throwing, only when called through ExtFiles.
		/// </summary>
		new public ExtFile this[int index]
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				if (index < 0)
				{
					Logger.LogError("index less than zero");
					return null;
				}
				if (index >= Count)
				{
					Logger.LogError("index bigger than size");
					return null;
				}
				return base[index];
			}
			set
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				if (index < 0)
				{
					Logger.LogError("index less than zero");
					return;
				}
				if (index >= Count)
				{
					Logger.LogError("index bigger than size");
					return;
				}
				base[index] = value;
			}
		}

		new public void Clear()
		{
			foreach (ExtFile extFile in this)
				extFile.close();
			base.Clear();
		}

		/// <summary>
		/// Returns the first entry whose ToString text equals key, or null.
		/// </summary>
		public ExtFile find(string key)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return null;
			}

			foreach (ExtFile extFile in this)
				if (extFile.ToString().Equals(key))
					return extFile;
			return null;
		}

		public static ExtFiles fromFolder(string folderName)
		{
			if (!Directory.Exists(folderName))
			{
				Logger.LogError("Folder not found '" + folderName + "'");
				return null;
			}

			ExtFiles ret = new ExtFiles();
			ExtFile extFile = new ExtFile();
			ret.Add(extFile);
			List<string> files = new List<string>(Directory.GetFiles(folderName, "*.mot"));
			foreach (string fileName in files)
			{
				ExtFile newExtFile = ExtFile.fromFile(fileName);
				if (newExtFile != null)
					ret.Add(newExtFile);
			}
			ret.Sort(new ExtFileComparer());

			return ret;
		}

		public static ExtFiles fromDeviceInfo(ExtFiles fullList, ExtFileType fileType, int minimumDriverLevel, int maximumDriverLevel)
		{
			// The result shares ExtFile objects with fullList, so clearing or closing it also
			// closes them there.
			ExtFiles ret = new ExtFiles();
			foreach (ExtFile extFile in fullList)
			{
				bool selectFile = false;
				// The placeholder is selected regardless of type; other files need the same type
				// and a minimum driver level within the inclusive range.
				if (extFile.deviceName.Equals(ExtFile.DISABLED_VALUE))
					selectFile = true;
				if (extFile.fileType == fileType)
				{
					int driverlevel = extFile.minDriverLevel;
					if (driverlevel >= minimumDriverLevel && driverlevel <= maximumDriverLevel)
						selectFile = true;
				}
				if (selectFile)
				{
					bool alreadyAdded = false;
					for (int i = 0; i < ret.Count; i++)
					{
						if (extFile.deviceName.Equals(ret[i].deviceName))
						{
							// For a repeated device name the higher file level replaces the
							// earlier entry in its position; with equal levels the first one
							// stays.
							if (extFile.fileLevel > ret[i].fileLevel)
								ret[i] = extFile;
							alreadyAdded = true;
							break;
						}
					}
					if (!alreadyAdded)
						ret.Add(extFile);
				}
			}
			return ret;
		}
	}
}
