/*
 * Loads the file parameters of a board file, reads the file table and file images from the
 * device's flash, and writes a rebuilt table plus images back. fromBrdFile is the only way to
 * build an instance and always gives it a parameter list. readFromDevice works in two phases keyed
 * on auxObject: a call with null reads the table into an ExtFilesTemporaryObject and hands it back
 * in auxObject, and a call with that object uses it to set the parameters' device values.
 * writeToDevice erases, writes and exits flash, then writes setpoints and index parameters as
 * ordinary parameters.
 */
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using BoardPrg4.UI;
using System;
using System.Collections.Generic;
using System.IO;

namespace BoardPrg4.Biz
{
	public class SpecificDeviceExtFileInfos : IDataReadWrite
	{
		/// <summary>
		/// Versions are stored in the table as 16-bit values 0x100 and 0x101; readFromDevice
		/// rejects any marked table above TABLE_VER_MAX.
		/// </summary>
		public const int TABLE_VER_100 = 256;
		public const int TABLE_VER_101 = 257;
		public const int TABLE_VER_MAX = TABLE_VER_101;

		/// <summary>
		/// Table layout: 16-bit size at 0, 16-bit CRC at 2 over every byte from 4 to the end, then
		/// rows, then the 4-byte trailer 00 FF AA 55. Version 100 rows start at 4 and hold a 16-bit
		/// type and 16-bit offset. Version 101 puts the same marker at 4..7 and the version at 8,
		/// then 6-byte rows with a 32-bit offset from 10.
		/// </summary>
		private const int OFFSET_TABLE_SIZE = 0;
		private const int OFFSET_TABLE_CRC = 2;
		private const int OFFSET_TABLE_100_FILE1_ID = 4;
		private const int OFFSET_TABLE_100_FILE1_OFFSET = 6;
		private const int TABLE_100_HEADER_TRAILER_SIZE = 8;
		private const int TABLE_100_FILE_SIZE = 4;
		private const int OFFSET_TABLE_101_0FA5 = 4;
		private const int OFFSET_TABLE_101_VER = 8;
		private const int OFFSET_TABLE_101_FILE1_ID = 10;
		private const int OFFSET_TABLE_101_FILE1_OFFSET = 12;
		private const int TABLE_101_HEADER_TRAILER_SIZE = 14;
		private const int TABLE_101_FILE_SIZE = 6;

		private const string ERR_OBJECT_CLOSED = "'SpecificDeviceExtFileInfos' object already closed";
		private bool locClosing;

		private int locMaxFileTableVersion;
		private int locSizeForFiles;
		private ExtFileParameters locFileParameters;
		private string locFilesFolder;

		private SpecificDeviceExtFileInfos()
		{
			this.locClosing = false;
			this.locMaxFileTableVersion = TABLE_VER_100;
			// Byte limit for table plus images; FlashSizeForFiles in the board file can replace
			// it, and writeToDevice leaves out any file that would exceed it.
			this.locSizeForFiles = 65536;
			this.locFileParameters = null;
		}

		public void close()
		{
			if (this.locClosing) {
				GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			this.locClosing = true;

			this.locFileParameters.close();
			this.locFileParameters = null;
		}

		/// <summary>
		/// Both paths are made absolute and the base gets a trailing separator, so a folder "files"
		/// does not match "files2"; the prefix test ignores case. A null or empty folder means the
		/// current directory.
		/// </summary>
		private bool isInsideFilesFolder(string fullName)
		{
			string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(this.locFilesFolder) ? "." : this.locFilesFolder);
			baseFolder = baseFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string target = Path.GetFullPath(fullName);
			return target.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
		}

		public int maxFileTableVersion
		{
			get {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return this.locMaxFileTableVersion;
			}
		}

		public int sizeForFiles
		{
			get {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return this.locSizeForFiles;
			}
		}

		public ExtFileParameters fileParameters
		{
			get {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locFileParameters;
			}
		}

		/// <summary>
		/// Prefers the FILES_101 section and falls back to FILES; newVersion tells each
		/// ExtFileParameter which one it came from. FlashSizeForFiles and FilesTableManagementMode
		/// are settings, every other entry is offered to ExtFileParameter.fromBrdFile and kept only
		/// if it returns non-null. With neither section the object has an empty parameter list.
		/// </summary>
		public static SpecificDeviceExtFileInfos fromBrdFile(BrdFileManager brdFileManager, string filesFolder, DeviceConfiguration devConf,
			ErrorUtil errorMessages, Languages languages)
		{
			if (brdFileManager == null) {
				Logger.LogError("brdFileManager is null");
				return null;
			}

			SpecificDeviceExtFileInfos ret = new SpecificDeviceExtFileInfos();
			ret.locFileParameters = new ExtFileParameters();
			ret.locFilesFolder = filesFolder;

			bool newVersion = true;

			BrdFileSection sect = brdFileManager.getSection("FILES_101", false, errorMessages, languages);
			if (sect == null) {
				newVersion = false;
				sect = brdFileManager.getSection("FILES", false, errorMessages, languages);
			}
			if (sect != null) {
				foreach (BrdFileEntry e in sect.Values) {
					bool done = false;

					if (!done && e.key.Equals("FlashSizeForFiles")) {
						done = true;
						// A bad value adds a localized message; exceptions while formatting it are
						// swallowed so parsing continues.
						if (!NumberUtil.TryParse(e.value, out ret.locSizeForFiles)) {
							try {
								errorMessages.Add(brdFileManager.formatError(languages, e.row, "WrongKeyValue").Replace("%1", e.key).Replace("%2", "FILES_101").Replace("%3", StringUtil.notNull(e.value)));
							} catch (Exception) {
							}
						}
					}
					if (!done && e.key.Equals("FilesTableManagementMode")) {
						done = true;
						// Parsing into a local keeps the version 100 default when the value is not
						// a number.
						int numberAux;
						if (NumberUtil.TryParse(e.value, out numberAux)) {
							ret.locMaxFileTableVersion = numberAux;
						} else {
							try {
								errorMessages.Add(brdFileManager.formatError(languages, e.row, "WrongKeyValue").Replace("%1", e.key).Replace("%2", "FILES_101").Replace("%3", StringUtil.notNull(e.value)));
							} catch (Exception) {
							}
						}
					}
					if (!done) {
						ExtFileParameter ep = ExtFileParameter.fromBrdFile(newVersion, filesFolder, e, brdFileManager, devConf, errorMessages, languages);
						if (ep != null) {
							ret.locFileParameters.Add(ep);
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Only raises level, to the highest protection level among all parameters or only the
		/// modified ones; it is never lowered.
		/// </summary>
		public void checkHigherPasswordLevel(ref ProtectionLevel level, bool onlyModified)
		{
			if (this.locClosing) {
				GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (this.fileParameters != null) {
				foreach (Parameter p in this.fileParameters) {
					if ((!onlyModified) || (p.isDifferent())) {
						if (level < p.protectionLevel) {
							level = p.protectionLevel;
						}
					}
				}
			}
		}

		public void getDifferences(DeviceConfiguration devConf, Languages languages, Utility.ListWithClose<DataReadWriteDifference> differences)
		{
			if (this.locClosing) {
				GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			if (devConf == null) {
				GenericBiz.Logger.LogError("devConf is null");
				return;
			}
			if (differences == null) {
				GenericBiz.Logger.LogError("differences is null");
				return;
			}

			// A negative register or data type means the device has no file support, so no
			// differences are reported.
			if ((devConf.flashInfoRegister >= 0) && (devConf.flashDataTypeFiles >= 0)) {
				if (this.fileParameters != null) {
					foreach (Parameter p in this.fileParameters) {
						if (p.isDifferent()) {
							DataReadWriteDifference diff = new DataReadWriteDifference(p.codeName + " - " + p.localizedDescription, p.deviceValue, p.editValue);
							differences.Add(diff);
						}
					}
				}
			}
		}

		public IDataReadWriteResult readFromDevice(bool onlyModified, string messagekey, Biz.Comm.CommWrapper commWrapper, DeviceConfiguration devConf,
			UI.ProgressDelegate progressCallback, Biz.Comm.CommWrapper.AskForStringPassword passwordCallback, Biz.Utility.ErrorUtil errorMessages, Languages languages,
			ref object auxObject)
		{
			// The temporary object is created and published before any check, so even after an
			// early error the next call takes the second phase; with managed still false that
			// phase changes nothing.
			if (auxObject == null) {
				ExtFilesTemporaryObject tmpObj = new ExtFilesTemporaryObject();
				auxObject = tmpObj;

				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return IDataReadWriteResult.error;
				}
				if (commWrapper == null) {
					Logger.LogError("commWrapper is null");
					return IDataReadWriteResult.error;
				}

				IDataReadWriteResult retResult = IDataReadWriteResult.ok;

				// The table is read for a full read, or for a partial read only when some file
				// parameter is modified.
				bool go = false;
				if ((devConf.flashInfoRegister >= 0) && (devConf.flashDataTypeFiles >= 0)) {
					if (!onlyModified) {
						go = true;
					} else {
						if (this.fileParameters != null) {
							foreach (Parameter p in this.fileParameters) {
								if (p.isDifferent()) {
									go = true;
									break;
								}
							}
						}
					}
				}
				if (!go) {
					return retResult;
				}

				// Set only once flash is actually read, so the second phase resets parameters to
				// defaults even when the table then proves empty or invalid.
				tmpObj.managed = true;

				if (progressCallback != null) {
					progressCallback.Invoke(ProgressAction.show, messagekey, 0, OFFSET_TABLE_101_FILE1_ID, 0);
				}
				if (progressCallback != null) {
					if (progressCallback.Invoke(ProgressAction.update, null, 0, 0, 1)) {
						progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
						return IDataReadWriteResult.abort;	//user has pressed the abort button
					}
				}
				// read gathers the table bytes; addr is the flash address and saddr the byte count
				// read so far.
				List<byte> read = new List<byte>();
				uint addr = 0;
				uint saddr = 0;
				List<UInt16> tmp = new List<ushort>();
				List<UInt16> parameter = tmp;

				// Each flash read writes three registers (data type, address low word, address
				// high word) to the data type register and then reads words from the data
				// register; this first read fetches 2 words, the size and CRC.
				List<UInt16> wb1 = new List<ushort>();
				wb1.Add((UInt16)devConf.flashDataTypeFiles);
				wb1.Add((UInt16)(addr & 0xFFFF));
				wb1.Add((UInt16)(addr >> 16));

				if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback, (UInt16)devConf.flashDataTypeRegister, 3, wb1, (UInt16)devConf.flashDataRegister, 2, parameter, 3) != CommError.none) {
					if (progressCallback != null) {
						progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
					}
					return IDataReadWriteResult.error;
				}
				addr += 4;
				saddr += 4;

				// Registers are unpacked low byte first.
				for (int i = 0; i < 2; i++) {
					read.Add((byte)(parameter[i] & 0xFF));
					read.Add((byte)(parameter[i] >> 8));
				}
				// The value 0xFFFF is checked before use, so an erased block yields no files.
				uint table_size = (uint)BinaryUtil.getUnsignedInt(read, 0, false);
				//if the value is 0xFFFF, it means the block is empty
				if (table_size == 0xFFFF) {
					if (progressCallback != null) {
						progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
					}
					return retResult;
				}
				uint table_remaining_data = (uint)(table_size - saddr);
				if (progressCallback != null) {
					progressCallback.Invoke(ProgressAction.show, messagekey, 0, (int)table_size, 0);
				}

				// Reads in chunks of at most flashNumberOfDataBytes. Registers hold two bytes, so
				// an odd last chunk is rounded up and the extra byte dropped: 7 bytes left reads 4
				// registers (8 bytes), removes one, and advances by 7.
				while (table_remaining_data > 0) {
					bool add1 = false;
					uint read_length;

					if (table_remaining_data > devConf.flashNumberOfDataBytes) {
						read_length = (uint)devConf.flashNumberOfDataBytes;
					} else {
						read_length = table_remaining_data;
						if ((read_length & 1) != 0) {
							read_length += 1;
							add1 = true;
						}
					}
					if (progressCallback != null) {
						if (progressCallback.Invoke(ProgressAction.update, null, 0, 0, (int)(saddr + read_length))) {
							progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
							return IDataReadWriteResult.abort;	//user has pressed the abort button
						}
					}

					wb1 = new List<ushort>();
					wb1.Add((UInt16)devConf.flashDataTypeFiles);
					wb1.Add((UInt16)(addr & 0xFFFF));
					wb1.Add((UInt16)(addr >> 16));
					if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback, (UInt16)devConf.flashDataTypeRegister, 3, wb1, (UInt16)devConf.flashDataRegister, (UInt16)(read_length >> 1), parameter, 3) != CommError.none) {
						if (progressCallback != null) {
							progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
						}
						return IDataReadWriteResult.error;
					}
					for (int i = 0; i < (read_length >> 1); i++) {
						read.Add((byte)(parameter[i] & 0xFF));
						read.Add((byte)(parameter[i] >> 8));
					}
					if (add1) {
						read.RemoveAt(read.Count - 1);
						read_length -= 1;
					}

					addr += (uint)read_length;
					saddr += (uint)read_length;

					table_remaining_data = (uint)(table_size - saddr);
				}

				if (progressCallback != null) {
					progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
				}

				// The CRC covers only the table, from byte 4 to table_size; the file images follow
				// the table and are not included. A mismatch returns ok with an empty file list.
				UInt16 crc1 = BinaryUtil.calcCrc16(read, 4, (ushort)(table_size - 4));
				UInt16 crc2 = (UInt16)BinaryUtil.getUnsignedInt(read, 2, false);

				if (crc1 != crc2) {
					//no valid file table found, use default value
					return retResult;
				}

				//check final marker; if not present, no valid file list is present
				if ((read[(int)(table_size - 4)] != 0x00) || (read[(int)(table_size - 3)] != 0xFF) || (read[(int)(table_size - 2)] != 0xAA) || (read[(int)(table_size - 1)] != 0x55)) {
					return retResult;
				}

				//table version is present only from table version '101'
				if ((table_size >= 14) && (read[(int)(4)] == 0x00) && (read[(int)(5)] == 0xFF) && (read[(int)(6)] == 0xAA) && (read[(int)(7)] == 0x55)) {
					tmpObj.tableVersion = BinaryUtil.getUnsignedInt(read, 8, false);
					if (tmpObj.tableVersion > TABLE_VER_MAX) {
						return retResult;
					}
					if (tmpObj.tableVersion < TABLE_VER_101) {
						return retResult;
					}
				}
				//check if file table and device support the same version
				if (tmpObj.tableVersion > devConf.filesInfo.maxFileTableVersion) {
					return retResult;
				}

				//reads all table rows
				int rowSize;
				int headerTrailerSize;
				int offsetFileType;
				switch (tmpObj.tableVersion) {
					case TABLE_VER_100:
						rowSize = 4;
						headerTrailerSize = 8;
						offsetFileType = 4;
						break;
					default:
						rowSize = 6;
						headerTrailerSize = 14;
						offsetFileType = 10;
						break;
				}
				// Row count from the table size, e.g. a 101 table of 26 bytes holds (26 - 14) / 6
				// = 2 rows.
				int maxNumFiles = (int)((table_size - headerTrailerSize) / rowSize);
				for (int ix = 0; ix < maxNumFiles; ix++) {

					if (progressCallback != null) {
						progressCallback.Invoke(ProgressAction.show, messagekey, 0, maxNumFiles, 0);
					}
					if (progressCallback != null) {
						if (progressCallback.Invoke(ProgressAction.update, null, 0, 0, (ix + 1))) {
							progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
							return IDataReadWriteResult.abort;	//user has pressed the abort button
						}
					}


					// offsetFileType walks from row to row. In version 100 the file's device index
					// is its type; in version 101 it is the row position.
					ExtFileType fileType = (ExtFileType)BinaryUtil.getUnsignedInt(read, offsetFileType, false);

					int offset;
					int ixRelatedFile;
					switch (tmpObj.tableVersion) {
						case TABLE_VER_100:
							offset = BinaryUtil.getUnsignedInt(read, offsetFileType + 2, false);
							offsetFileType += 4;
							ixRelatedFile = (int)fileType;
							break;
						default:
							offset = (int)BinaryUtil.getUnsignedLong(read, offsetFileType + 2, false);
							offsetFileType += 6;
							ixRelatedFile = ix;
							break;
					}

					// Writes the file index to the data type register and reads 20 info registers
					// describing the file; a failure discards the files gathered so far.
					List<UInt16> wb2 = new List<ushort>();
					wb2.Add((UInt16)ixRelatedFile);

					if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback, (UInt16)devConf.flashDataTypeRegister, 1, wb2, (UInt16)devConf.flashInfoRegister, 20, parameter, 3) != CommError.none) {
						if (progressCallback != null) {
							progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
						}
						tmpObj.fileList.Clear();
						return IDataReadWriteResult.error;
					}

					ExtFile fi = ExtFile.fromInfo(parameter);

					// Rows whose info reports size 0 are not added to the list.
					if (fi.fileSize != 0) {
						//read file image and store it in the file

						string fullNameImg = Path.Combine(locFilesFolder, fi.fileName);
						// The image is fetched only when no local copy exists, the path stays
						// inside the files folder and the device has a sequence answer register;
						// the table variables are reused for the image read, starting at the row's
						// flash offset.
						if (!File.Exists(fullNameImg) && isInsideFilesFolder(fullNameImg)) {
							//this file doesn't exist locally, recover it from device
							if (devConf.flashSequenceAnswerRegister > 0) {
								List<byte> imageLocal = new List<byte>();

								addr = (uint)offset;
								saddr = 0;
								table_size = (uint)fi.fileSize;
								table_remaining_data = (uint)(table_size - saddr);
								if (progressCallback != null) {
									progressCallback.Invoke(ProgressAction.show, messagekey, 0, (int)(table_size), 0);
								}

								while (table_remaining_data > 0) {
									bool add1 = false;
									uint read_length;

									if (table_remaining_data > devConf.flashNumberOfDataBytes) {
										read_length = (uint)devConf.flashNumberOfDataBytes;
									} else {
										read_length = table_remaining_data;
										if ((read_length & 1) != 0) {
											read_length += 1;
											add1 = true;
										}
									}
									if (progressCallback != null) {
										if (progressCallback.Invoke(ProgressAction.update, null, 0, 0, (int)(saddr + read_length))) {
											tmpObj.fileList.Clear();
											progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
											return IDataReadWriteResult.abort;	//user has pressed the abort button
										}
									}

									List<UInt16> wb3 = new List<ushort>();
									wb3.Add((UInt16)devConf.flashDataTypeFiles);
									wb3.Add((UInt16)(addr & 0xFFFF));
									wb3.Add((UInt16)(addr >> 16));
									if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback, (UInt16)devConf.flashDataTypeRegister, 3, wb3, (UInt16)devConf.flashDataRegister, (UInt16)(read_length >> 1), parameter, 3) != CommError.none) {
										if (progressCallback != null) {
											progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
										}
										tmpObj.fileList.Clear();
										return IDataReadWriteResult.error;
									}
									for (int ixx = 0; ixx < (read_length >> 1); ixx++) {
										imageLocal.Add((byte)(parameter[ixx] & 0xFF));
										imageLocal.Add((byte)(parameter[ixx] >> 8));
									}
									if (add1) {
										imageLocal.RemoveAt(imageLocal.Count - 1);
										read_length -= 1;
									}

									addr += (uint)read_length;
									saddr += (uint)read_length;

									table_remaining_data = (uint)(table_size - saddr);
								}

								// The file is rebuilt from the downloaded image, so its name may
								// differ; the storage path is recomputed and checked again before
								// MotFileUtility.toFile writes the image with the null-terminated
								// device name.
								fi = ExtFile.fromImage(fileType, imageLocal);
								if (fi == null) {
									if (progressCallback != null) {
										progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
									}
									tmpObj.fileList.Clear();
									return IDataReadWriteResult.error;
								}
	
								//store the file
								string fullNameStore = Path.Combine(locFilesFolder, fi.fileName);
								if (isInsideFilesFolder(fullNameStore)) {
									MotFileUtility.toFile(fullNameStore, imageLocal, fi.deviceName + "\0");
								} else {
									Logger.LogError("wrong file name");
								}

								if (progressCallback != null) {
									progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
								}
							}
						}
						// Added whether or not an image was downloaded; with a local copy the info
						// read from the registers is kept.
						tmpObj.fileList.Add(fi);
					}
				}

				if (progressCallback != null) {
					progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
				}

				switch (tmpObj.tableVersion) {
					case TABLE_VER_100:
						//nothing to do
						break;
					default:
						//some extFileParameter has a related extFileIndexParameter parameter, containing the index of current file in file table
						//the extfileParameter represents the available file list 
						//in this case the related parameter value must be set in accord with current extFileParameter value

						if (this.locFileParameters != null) {
							foreach (ExtFileParameter epa in this.locFileParameters) {
								if (epa.relatedIndexParameter != null) {
									// Index parameters the user has edited are left as they are.
									if (!epa.relatedIndexParameter.isDifferent()) {
										int ep_value = 0xFF;
										if (epa.deviceValue.Equals("255")) {
											ep_value = 0;
										}
										epa.relatedIndexParameter.setDeviceValue(ep_value.ToString(), devConf.charSets);//does nothing if not modified
									}
								}
							}
						}
						break;
				}

				return retResult;
			} else {
				// Clearing auxObject makes the next call start a fresh read.
				ExtFilesTemporaryObject tmpObj = (ExtFilesTemporaryObject)auxObject;
				auxObject = null;

				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return IDataReadWriteResult.error;
				}
				IDataReadWriteResult retResult = IDataReadWriteResult.ok;


				//updates relative device value with value currently read from device
				if (tmpObj.managed) {
					if ((this.locFileParameters != null) && (tmpObj.fileList != null)) {
						foreach (ExtFileParameter epa in this.locFileParameters) {
							// Every parameter is first reset to its default, so one with no
							// matching file in the table shows no file.
							epa.setDeviceValue(epa.defaultValue, devConf.charSets);//part of the managing process: keep default value
							switch (tmpObj.tableVersion) {
								case TABLE_VER_100:
									// Version 100 matches by file type; the first matching file
									// wins.
									foreach (ExtFile f in tmpObj.fileList) {
										if (epa.fileType == f.fileType) {
											epa.setDeviceValue(f.ToString(), devConf.charSets);
											break;
										}
									}
									break;
								default:
									if (epa.relatedIndexParameter != null) {
										// An unparsable index keeps 0xFF; with fewer than 256
										// files 0xFF is past the list and the default stays. With
										// two files, index 1 selects the second.
										int value = 0xFF;
										double v2;
										if (epa.relatedIndexParameter.parseNumeric(epa.relatedIndexParameter.deviceValue, out v2)) {
											value = (int)v2;
										} else {
											Logger.LogError("wrong file index");
										}
										if (value < tmpObj.fileList.Count) {
											//remark: consider the two following cases:
											//               (1) file reference parameter with file index = 0xFF meaning no file
											//               (2) file reference parameter with file index = 0x00, there's a file
											ExtFile f = tmpObj.fileList[value];
											epa.setDeviceValue(f.ToString(), devConf.charSets);
										}
									}
									break;
							}
						}
					}
				}

				return retResult;
			}
		}

		/// <summary>
		/// Builds a list of distinct files and gives every parameter an index into it, 0xFF meaning
		/// no file, before touching the device.
		/// </summary>
		public IDataReadWriteResult writeToDevice(bool onlyModified, string messagekey, Biz.Comm.CommWrapper commWrapper, DeviceConfiguration devConf,
			UI.ProgressDelegate progressCallback, Biz.Comm.CommWrapper.AskForStringPassword passwordCallback, Biz.Utility.ErrorUtil errorMessages, Languages languages,
			ref object auxObject)
		{
			auxObject = null;

			if (this.locClosing) {
				GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return IDataReadWriteResult.error;
			}

			IDataReadWriteResult retResult = IDataReadWriteResult.ok;

			bool go = false;
			int maxTableSize = this.locSizeForFiles;

			List<ExtFile> fileList = new List<ExtFile>();
			List<int> fileListSize = new List<int>();
			List<byte> fileListImage = new List<byte>();
			//create list of files, removing duplicates
			foreach (ExtFileParameter fp in this.fileParameters) {
				if (!onlyModified) {
					go = true;
				} else {
					if (fp.isDifferent()) {
						go = true;
					}
				}

				int index = 0xFF;
				if (!fp.isDefault(devConf)) {
					ExtFile f = fp.getRelatedExtFile(fp.editValue);
					if (f != null) {
						for (int i = 0; i < fileList.Count; i++) {
							// Files are compared by ToString, so parameters naming the same file
							// share one index and one image.
							if (fileList[i].ToString().Equals(f.ToString())) {
								index = i;
								break;
							}
						}
						if (index == 0xFF) {
							//the file isn't already in list
							ExtFileImage fimg = ExtFileImage.fromFile(Path.Combine(this.locFilesFolder, f.fileName));
							if (fimg == null) {
								return IDataReadWriteResult.error;
							}
							// Projected size with one more file, e.g. version 101 with one
							// 1000-byte file and a new 500-byte one: 14 + 2 * 6 + 1000 + 500 =
							// 1526. If it exceeds the limit a message is added, the file is left
							// out and the index stays 0xFF.
							int nextSize;
							switch (devConf.filesInfo.maxFileTableVersion) {
								case TABLE_VER_100:
									nextSize = TABLE_100_HEADER_TRAILER_SIZE + (fileList.Count + 1) * TABLE_100_FILE_SIZE;
									break;
								default:
									nextSize = TABLE_101_HEADER_TRAILER_SIZE + (fileList.Count + 1) * TABLE_101_FILE_SIZE;
									break;
							}
							nextSize += fileListImage.Count;
							nextSize += fimg.image.Count;
							if (nextSize > maxTableSize) {
								string estr = "";
								try {
									estr = languages.getMessage("MessageWrite", "TooMuchFiles");
								} catch (Exception) {
								}
								errorMessages.Add(estr);
							} else {
								fileList.Add(f);
								index = fileList.Count - 1;
								fileListSize.Add(fimg.image.Count);
								fileListImage.AddRange(fimg.image);
							}
						}
					}
				}

				//modifies the parameter which defines the 'file reference' relative index
				switch (devConf.filesInfo.maxFileTableVersion) {
					case TABLE_VER_100:
						//nothing to do
						break;
					default:
						// In version 101 the related index parameter gets the file's position in
						// the list, or 0xFF.
						NumericParameter np = (NumericParameter)fp.relatedIndexParameter;
						if (np != null) {
							np.setEditValue(np.formatNumeric(index), devConf.charSets);//function does nothing if this goes to set a value equal to current one
						}
						break;
				}
			}

			// Without a files data type nothing is written, even when parameters changed.
			if ((devConf.flashDataTypeFiles < 0) && go) {
				Logger.LogError("No info registers");
				go = false;
			}
			if (!go) {
				return retResult;
			}

			if (commWrapper == null) {
				Logger.LogError("commWrapper is null");
				return IDataReadWriteResult.error;
			}

			if (devConf.flashCommandErase < 0) {
				Logger.LogError("flashCommandErase not valid");
				return IDataReadWriteResult.error;
			}
			if (devConf.flashCommandWrite < 0) {
				Logger.LogError("flashCommandWrite not valid");
				return IDataReadWriteResult.error;
			}
			if (devConf.flashCommandExit < 0) {
				Logger.LogError("flashCommandExit not valid");
				return IDataReadWriteResult.error;
			}

			// With no files fl stays empty, so the erase runs and an empty image goes to
			// flashWrite.
			List<byte> fl = new List<byte>();

			if (fileList.Count > 0) {
				int headerSize;
				int incIndexFile;
				switch (devConf.filesInfo.maxFileTableVersion) {
					case TABLE_VER_100:
						headerSize = TABLE_100_HEADER_TRAILER_SIZE + fileList.Count * TABLE_100_FILE_SIZE;
						incIndexFile = OFFSET_TABLE_100_FILE1_ID;
						break;
					default:
						headerSize = TABLE_101_HEADER_TRAILER_SIZE + fileList.Count * TABLE_101_FILE_SIZE;
						incIndexFile = OFFSET_TABLE_101_FILE1_ID;
						break;
				}
				// headerSize doubles as the running file offset: the loop's increment adds each
				// file's size after its row is written, so the first file starts right after the
				// table. Version 100 with files of 100 and 50 bytes: table 8 + 2 * 4 = 16, offsets
				// 16 and 116.
				List<byte> header = ListOfByteUtil.createEmpty(headerSize);
				for (int index = 0; index < fileList.Count; headerSize += fileListSize[index], index++) {
					ExtFile epfi = fileList[index];
					switch (devConf.filesInfo.maxFileTableVersion) {
						case TABLE_VER_100:
							BinaryUtil.setUnsignedInt((int)epfi.fileType, header, incIndexFile, false);
							BinaryUtil.setUnsignedInt(headerSize, header, incIndexFile + 2, false);
							incIndexFile += TABLE_100_FILE_SIZE;
							break;
						default:
							BinaryUtil.setUnsignedInt((int)epfi.fileType, header, incIndexFile, false);
							BinaryUtil.setUnsignedLong(headerSize, header, incIndexFile + 2, false);
							incIndexFile += TABLE_101_FILE_SIZE;
							break;
					}
				}
				//zeroTerminator
				header[incIndexFile++] = (byte)0x00;
				header[incIndexFile++] = (byte)0xFF;
				header[incIndexFile++] = (byte)0xAA;
				header[incIndexFile++] = (byte)0x55;
				switch (devConf.filesInfo.maxFileTableVersion) {
					case TABLE_VER_100:
						//nothing to do
						break;
					default:
						int offsetSubheader = 4;
						header[offsetSubheader++] = (byte)0x00;
						header[offsetSubheader++] = (byte)0xFF;
						header[offsetSubheader++] = (byte)0xAA;
						header[offsetSubheader++] = (byte)0x55;
						offsetSubheader = 8;
						BinaryUtil.setUnsignedInt(devConf.filesInfo.maxFileTableVersion, header, offsetSubheader, false);
						break;
				}
				//set crc
				BinaryUtil.setUnsignedInt(BinaryUtil.calcCrc16(header, 4, (UInt16)(header.Count - 4)), header, 2, false);
				//set size
				BinaryUtil.setUnsignedInt(header.Count, header, 0, false);
				//combine header with data
				fl.AddRange(header);
				fl.AddRange(fileListImage);
			}

			if (progressCallback != null) {
				progressCallback.Invoke(ProgressAction.show, messagekey, 0, OFFSET_TABLE_101_FILE1_ID, 0);
			}
			if (progressCallback != null) {
				if (progressCallback.Invoke(ProgressAction.update, null, 0, 0, 1)) {
					// An abort here skips erase and write, but the exit step still runs.
					retResult = IDataReadWriteResult.abort;	//user has pressed the abort button; leave flash' erase, write and exit procedures
				}
			}

			// ** clear all files ..
			if (retResult == IDataReadWriteResult.ok) {
				if (commWrapper.flashErase(devConf.flashDataTypeRegister, devConf.flashDataTypeFiles,
						devConf.flashCommandRegister, devConf.flashCommandErase, devConf.flashEraseDelayMs,
						devConf.flashStatusRegister, devConf.flashSequenceAnswerRegister, devConf.flashSequenceStatusRegister, devConf.sequenceStatusCompleted, 3) != CommError.none) {
					retResult = IDataReadWriteResult.error;
				}
			}
			// .. then writes files
			if (retResult == IDataReadWriteResult.ok) {
				bool pressedAbort = false;
				if (commWrapper.flashWrite(ref pressedAbort, progressCallback, messagekey, fl, 0, devConf.flashDataTypeFiles, devConf.flashDataTypeRegister,
						devConf.flashCommandRegister, devConf.flashCommandWrite, devConf.flashProgDelayMs, devConf.flashNumberOfDataBytes,
						devConf.flashSequenceAnswerRegister, devConf.flashSequenceStatusRegister, devConf.sequenceStatusCompleted, 3) != CommError.none) {
					retResult = IDataReadWriteResult.error;
					if (pressedAbort) {
						retResult = IDataReadWriteResult.abort;	//user has pressed the abort button, but at least a flash cell has been deleted; so a retry is necessary
					}
				}
			}
			// .. and finally exit
			if (commWrapper.flashExit(devConf.flashCommandRegister, devConf.flashCommandExit, devConf.flashStatusRegister, devConf.flashSequenceAnswerRegister, devConf.flashSequenceStatusRegister, devConf.sequenceStatusCompleted, 3) != CommError.none) {
				retResult = IDataReadWriteResult.error;
			}

			// Setpoints of the selected file's parameter that the file itself does not define (by
			// internal index) are written as ordinary parameters; on success their device values
			// take the edit values.
			if (retResult != IDataReadWriteResult.abort) {
				//write files parameters, which aren't write by the procedure above (they are written as 'normal' extended float parameters)
				Parameters extSetpoints = new Parameters();
				foreach (ExtFileParameter fp in this.fileParameters) {
					ExtFile f = fp.getRelatedExtFile(fp.editValue);
					if (f == null) {
						continue;
					}
					for (int i = 0; i < fp.setpoints.Count; i++) {
						bool found = false;
						foreach (ExtDevSetpoint sp in f.setpoints) {
							if (sp.internalIndex == i) {
								found = true;
								break;
							}
						}
						if (!found) {
							extSetpoints.Add((Parameter)fp.setpoints[i]);
						}
					}
				}
				if (extSetpoints.Count > 0) {
					object aux = null;
					IDataReadWriteResult spResult = ((IDataReadWrite)extSetpoints).writeToDevice(onlyModified, messagekey, commWrapper, devConf, progressCallback, passwordCallback, null, languages, ref aux);
					if (spResult == IDataReadWriteResult.ok) {
						foreach (Parameter p in extSetpoints) {
							p.setDeviceValue(p.editValue, devConf.charSets);
						}
					} else {
						retResult = spResult;
					}
				}
			}

			if (retResult != IDataReadWriteResult.abort) {
				//write files relative indices, if any
				Parameters parsAux = new Parameters();
				foreach (ExtFileParameter fp in this.fileParameters) {
					if (fp.relatedIndexParameter != null) {
						parsAux.Add((Parameter)fp.relatedIndexParameter);
					}
				}
				if (parsAux.Count > 0) {
					object aux = null;
					IDataReadWriteResult idxResult = ((IDataReadWrite)parsAux).writeToDevice(onlyModified, messagekey, commWrapper, devConf, progressCallback, passwordCallback, errorMessages, languages, ref aux);
					if (retResult == IDataReadWriteResult.ok) {
						retResult = idxResult;
					}
				}
			}


			System.Threading.Thread.Sleep(1000);
			if (progressCallback != null) {
				progressCallback.Invoke(ProgressAction.hide, null, 0, 0, 0);
			}

			return retResult;
		}
	}
}
