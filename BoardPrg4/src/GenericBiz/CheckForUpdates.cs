/*
 * Runs an update check over FTP on a worker thread that the constructor starts. The worker first
 * clears stale installers from a temporary folder. It then lists each configured remote folder,
 * downloads the files that pass a per-type rule into the temporary folder, and copies the ones
 * judged newer into the matching local folder. A setup package newer than the running program ends
 * the scan and is handed to onNewProgramVersion instead of being copied. The worker and close()
 * share two flags: close() keeps raising the stop request, which every FTP wait loop and file loop
 * checks, and then waits for the stop status the worker sets as its last step.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Net;
using System.Threading;
using FluentFTP;
using System.Xml;
using BoardPrg4.Biz.Utility;
using System.IO;

namespace BoardPrg4.GenericBiz
{
public class CheckForUpdates
{
	private const string ERR_OBJECT_CLOSED = "'CheckForUpdates' object already closed";
	#region Members Holding Property Values	
	// ========================================================================
	// === Members Holding Property Values  ===================================
	// ========================================================================
	
	#endregion

	#region Constructor & constructor functions & disasemblers
	// ========================================================================
	// === Constructor & constructor functions & disasemblers =================
	// ========================================================================
	
	public CheckForUpdates(CheckForUpdatesInfos info)
	{
		locClosing = false;
		locUpdateThreadStopRequest = false;
		locUpdateThreadStopStatus = false;
		locInfo = info;
		locUpdateIndex = 0;

		// The thread is not marked as a background thread, so it keeps the process alive until
		// checkForUpdate returns; the events below are raised on this thread, not on the caller's.
		Thread updateThread = new Thread(checkForUpdate);
		updateThread.Start();
	}
	/// <summary>
	/// Blocks until the worker has finished. The temporary folder is removed only when it is empty,
	/// so a kept setup package survives for the handler of onNewProgramVersion. A second call only
	/// logs an error.
	/// </summary>
	public void close()
	{
		if (locClosing)
		{
			Logger.LogError(ERR_OBJECT_CLOSED);
			return;
		}

		// The stop request is written again on each pass and the thread yields, until the worker
		// sets the stop status at the end of checkForUpdate.
		while(!locUpdateThreadStopStatus)
		{
			locUpdateThreadStopRequest = true;
			Thread.Yield();
		}
		
		DirectoryInfo di = new DirectoryInfo(locInfo.temporaryFolder);
		if(di.Exists)
		{
			if(di.GetFileSystemInfos().Length==0)
			{
				Directory.Delete(locInfo.temporaryFolder,true);
			}
		}
		
		// Set only after the worker has stopped, so updateIndex still returns live values while
		// close() is waiting.
		locClosing = true;
	}
		
	#endregion

	#region Properties
	// ========================================================================
	// === Properties  ========================================================
	// ========================================================================
	
	private bool locClosing;
	
		
	/// <summary>
	/// Raised by close() and also by the worker itself once a setup package is found; the FTP wait
	/// loops and all three scan loops poll it.
	/// </summary>
	private bool locUpdateThreadStopRequest;
	/// <summary>
	/// Written only as the last step of checkForUpdate; close() spins on it.
	/// </summary>
	private bool locUpdateThreadStopStatus;
	private CheckForUpdatesInfos locInfo;
		
	/// <summary>
	/// Counts the files the worker has started to download, for progress display; it returns 0 once
	/// closed.
	/// </summary>
	public int updateIndex
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return 0;
			}
			return locUpdateIndex;
		}
	}
	private int locUpdateIndex;
	
	public delegate void CheckingFileEventHandler(string fileName);
	public delegate void SomethingUpdatedEventHandler(List<string> untatedfileNames);
	public delegate void NewProgramVersionEvantHandler(string fileName);

	/// <summary>
	/// Raised with each file name just before its download, and once with an empty string when the
	/// scan ends.
	/// </summary>
	public event CheckingFileEventHandler onCheckingFile;
	public event SomethingUpdatedEventHandler onSomethingUpdated;
	public event NewProgramVersionEvantHandler onNewProgramVersion;
	
	#endregion
	
	#region Public functions
	// ========================================================================
	// === Public functions  ==================================================
	// ========================================================================
	
	private void checkForUpdate()
	{
		// Naming the thread lets it be recognised in a debugger's thread list.
		Thread.CurrentThread.Name="Check for updates";

		List<string> updatedFiles = new List<string>();
		// This four-part version is the reference for every comparison below; versions parsed from
		// file names always have revision 0.
		Version appVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
		
		if (!Directory.Exists(locInfo.temporaryFolder))
		{
			Directory.CreateDirectory(locInfo.temporaryFolder);
		}
		DirectoryInfo di = new DirectoryInfo(locInfo.temporaryFolder);
		if (di.Exists)
		{
			string[] delFilesSearchPatterns = new string[]{"*.exe", "*.msi"};
			foreach (string searchPattern in delFilesSearchPatterns)
			{
				FileInfo[] fileInfos = di.GetFiles(searchPattern);
				foreach (FileInfo fi in fileInfos)
				{
					Version version = getVersionFromFileName(fi.Name);
					if (version <= appVersion)
					{
						try
						{
							File.Delete(fi.FullName);
						}
						catch(Exception ex)
						{
							Logger.LogException(ex);
						}
					}
				}
			}
		}

		// Blocking on Result is fine here because this is the dedicated worker thread. If the
		// connection fails, the client comes back unconnected, and getFilesList and getFile then
		// return nothing.
		FtpClient ftpClient = connect(locInfo.ftpUrl, locInfo.ftpUserName, locInfo.ftpPassword).Result;
		if (ftpClient != null)
		{	
			foreach(CheckForUpdatesFolder subFolder in locInfo.subFolders)
			{
				// Folders flagged privenoOnly are processed only when the infos have isPriveno
				// set.
				if(!subFolder.privenoOnly  || locInfo.isPriveno )
				{
					string subFolderLocalFolder = locInfo.localFolder;
					string subSubFolder = subFolder.localFolder;
	
					// An empty or "." local folder means the base folder itself. Otherwise, taking
					// LocalPath through Uri normalises segments such as "..", which requires the
					// combined path to be absolute.
					if (subSubFolder.Length > 0 && !subSubFolder.Equals("."))
					{
						subFolderLocalFolder = new System.Uri(Path.Combine(subFolderLocalFolder, subSubFolder )).LocalPath;
					}
	
					List<string> files = getFilesList(ftpClient, subFolder.remoteFolder.Trim(), subFolder.fileExtensions).Result;
					if (files.Count > 0)
					{
						foreach (string filename in files)
						{
							string localSourceFileName = Path.Combine(subFolderLocalFolder, filename);
							string tempSourceFileName = Path.Combine(locInfo.temporaryFolder, filename);
							
							bool filesUpdated = true;
							// Decides whether to download. setupFiles needs a version newer than
							// the app's, and the current version in the name needs the same major,
							// minor and build. Either way, a copy already in the temporary folder
							// is not fetched again. filesWithoutVersion is fetched only when the
							// local target is missing. filesWithVersionInside falls to default and
							// is always fetched.
							switch (subFolder.fileType)
							{
								case UpdateFileType.setupFiles:
								if (File.Exists(tempSourceFileName))
								{
									filesUpdated = false;
								}
								else
								{
									filesUpdated = false;
									Version fileVersion = getVersionFromFileName(filename);
									if (fileVersion > appVersion)
									{
										filesUpdated = true;
									}
								}
								break;
								case UpdateFileType.filesWithCurrentVersionInTheName:
								if (File.Exists(tempSourceFileName))
								{
									filesUpdated = false;
								}
								else
								{
									filesUpdated = false;
									Version fileVersion = getVersionFromFileName(filename);
									if (fileVersion.Major == appVersion.Major 
									    && fileVersion.Minor == appVersion.Minor 
									    && fileVersion.Build == appVersion.Build )
									{
										filesUpdated = true;
									}
								}
								break;
								case UpdateFileType.filesWithoutVersion:
								if (File.Exists(localSourceFileName))
								{
									filesUpdated = false;
								}
								break;
							    default:
									break;
							}
							// A failed download leaves a partial file created by getFile, so that
							// file is deleted; the later File.Exists check then skips the file.
							if(filesUpdated)
							{
								locUpdateIndex++;
								if (onCheckingFile != null)
								{
									onCheckingFile(filename);
								}

								bool fileDownloaded = getFile(ftpClient, subFolder.remoteFolder.Trim(), filename, locInfo.temporaryFolder).Result;
								if (!fileDownloaded)
								{
									try
									{
										File.Delete(tempSourceFileName);
									}
									catch(Exception ex)
									{
										Logger.LogException(ex);
									}
								}
								// This break leaves the file loop before the just-downloaded file
								// is processed; the checks below carry the stop outward.
								if (locUpdateThreadStopRequest)
								{
									break;
								}
							}
							// This also runs for a file that was not downloaded in this pass but
							// is still in the temporary folder, such as a newer setup package kept
							// from an earlier run.
							if (File.Exists(tempSourceFileName))
							{
								bool fileIsUpdated = false;
								bool needToDeleteFile = true;
								switch (subFolder.fileType)
								{
									// The package is left in the temporary folder, and setting the
									// stop request ends the whole scan after this file.
									case UpdateFileType.setupFiles:
									needToDeleteFile = false;
									locUpdateThreadStopRequest=true;
									if (onNewProgramVersion != null)
									{
										onNewProgramVersion(tempSourceFileName);
									}
									break;
									case UpdateFileType.filesWithoutVersion:
									fileIsUpdated = true;
									break;
									// Only a file fetched in this pass is used. Its temporary copy
									// is renamed to drop the version, for example Cfg_1_2_3.ini
									// becomes Cfg.ini, so the later delete targets the renamed
									// path. Otherwise the leftover copy is just deleted below.
									case UpdateFileType.filesWithCurrentVersionInTheName:
									if(filesUpdated)
									{
										tempSourceFileName = removeVersionFromFileName(tempSourceFileName, true);
										localSourceFileName = removeVersionFromFileName(localSourceFileName, false);
										fileIsUpdated = true;
										fileIsUpdated = true;
										if (File.Exists(localSourceFileName))
										{
											// Levels are read from the text format first and from
											// the XML format only when the local file has no text
											// level. With local level 4, a temporary level of 5 is
											// copied and a level of 4 is not. A local file with no
											// readable level is always overwritten.
											int localVersion = getTextFileLevel(localSourceFileName);
											if (localVersion >= 0)
											{
												int tempVersion = getTextFileLevel(tempSourceFileName);
												if (tempVersion <= localVersion)
												{
													fileIsUpdated = false;
												}
											}
											else
											{
												localVersion = getXmlFileLevel(localSourceFileName);
												if (localVersion >= 0)
												{
													int tempVersion = getXmlFileLevel(tempSourceFileName);
													if (tempVersion <= localVersion)
													{
														fileIsUpdated = false;
													}
												}
											}
										}
									}
									break;
									case UpdateFileType.filesWithVersionInside:
									fileIsUpdated = true;
									if (File.Exists(localSourceFileName))
									{
										int localVersion = getTextFileLevel(localSourceFileName);
										if (localVersion >= 0)
										{
											int tempVersion = getTextFileLevel(tempSourceFileName);
											if (tempVersion <= localVersion)
											{
												fileIsUpdated = false;
											}
										}
										else
										{
											localVersion = getXmlFileLevel(localSourceFileName);
											if (localVersion >= 0)
											{
												int tempVersion = getXmlFileLevel(tempSourceFileName);
												if (tempVersion <= localVersion)
												{
													fileIsUpdated = false;
												}
											}
										}
									}
									break;
								    default:
										break;
								}
								// Any missing target folder is created before File.Copy, which
								// overwrites an existing file.
								if (fileIsUpdated)
								{
									updatedFiles.Add(filename);
									if (!Directory.Exists(subFolderLocalFolder))
									{
										Directory.CreateDirectory(subFolderLocalFolder);
									}
									try
									{
										File.Copy(tempSourceFileName, localSourceFileName, true);
									}
									catch(Exception ex)
									{
										Logger.LogException( ex);
										
									}
								}
								if (needToDeleteFile)
								{
									try
									{
										File.Delete(tempSourceFileName);
									}
									catch(Exception ex)
									{
										Logger.LogException( ex);
									}
								}
							}
							// Checked after each file and again after each folder, so a stop
							// request ends the scan at the next file boundary.
							if (locUpdateThreadStopRequest)
							{
								break;
							}
						}
						if(locUpdateThreadStopRequest)
						{
							break;
						}
					}
					
					if(locUpdateThreadStopRequest)
					{
						break;
					}
				}
			}
			// The empty name tells the handlers that checking is over.
			if (onCheckingFile != null)
			{
				onCheckingFile("");
			}
			
			if (updatedFiles.Count > 0)
			{
				if (onSomethingUpdated != null)
				{
					onSomethingUpdated(updatedFiles);
				}
			}
			ftpClient.Dispose();
		}
		// This must remain the final statement, because close() waits for it.
		locUpdateThreadStopStatus = true;
					
	}
	/// <summary>
	/// Returns everything after the first dot of the file name. For example, a.tar.gz gives tar.gz,
	/// while a name with no dot or with a leading dot is returned whole.
	/// </summary>
	private string getMultiDottedExtension(string filename)
	{
		string extension = Path.GetFileName(filename);
		int extPos = extension.IndexOf('.');
		if (extPos > 0)
		{
			extension = extension.Substring(extPos + 1);
		}
		return extension;
	}
	/// <summary>
	/// Keeps the directory and cuts the name at its first dot. For example, dir\a.b.c gives dir\a,
	/// and a name that starts with a dot leaves just the directory.
	/// </summary>
	private string getFileNameWithoutMultiDottedExtension(string filename)
	{
		string dir = Path.GetDirectoryName(filename);
		string fname = Path.GetFileName(filename);

		int extPos = fname.IndexOf('.');
		if (extPos == 0)
		{
			fname = "";
		}
		else if (extPos > 0)
		{
			fname = fname.Substring(0, extPos);
		}
		filename = Path.Combine(dir, fname);
		return filename;
	}	

	private Version getVersionFromFileName(string filename)
	{
		Version version = new Version(0,0,0,0);
		
		if(filename == null)
		{
			return version;
		}
		
		filename = getFileNameWithoutMultiDottedExtension(filename);

		string[] splited = filename.Split('_');
		if(splited.Length<4)
		{
			return version;
		}
		// The product name is compared without regard to case, and any mismatch, missing part or
		// non-integer part yields 0.0.0.0.
		if (string.Compare(splited[0], System.Windows.Forms.Application.ProductName,true) != 0)
		{
			return version;
		}
		int major = 0;
		if (!Int32.TryParse(splited[1], out major))
		{
			return version;
		}
		int minor = 0;
		if (!Int32.TryParse(splited[2], out minor))
		{
			return version;
		}
		int build = 0;
		if (!Int32.TryParse(splited[3], out build))
		{
			return version;
		}
		version = new Version(major, minor, build, 0);
		return version;
	}
	/// <summary>
	/// Cuts the name at the first underscore of the file-name part and keeps the extension. For
	/// example, C:\t\Cfg_1_2_3.ini gives C:\t\Cfg.ini. When renameFile is set, the file is also
	/// moved, and if the move throws, the original path is returned.
	/// </summary>
	private string removeVersionFromFileName(string filename, bool renameFile)
	{
		if (filename == null) return null;
		string extension = getMultiDottedExtension(filename);
		string version = getFileNameWithoutMultiDottedExtension(filename);

		// The search starts at the file name, so underscores in the directory part are ignored.
		int versionIndex = version.IndexOf("_", version.Length - Path.GetFileName(version).Length);
		if (versionIndex >= 0)
		{
			version = version.Substring(0, versionIndex);
		}
		string resVal = version + "." + extension;
		if (renameFile)
		{
			try
			{
				File.Move(filename, resVal);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				resVal = filename;
			}
		}
		return resVal;
	}
	
	/// <summary>
	/// Returns -1 in any of these cases: the file cannot be read, it has no [CONFIG] section, the
	/// section ends at the next line containing "[" without a FILELEVEL line, or the value is not
	/// an integer. The caller treats -1 as "not this format".
	/// </summary>
	private int getTextFileLevel(string fileName)
	{
		string[] fileLines;
		try
		{
			fileLines = File.ReadAllLines(fileName);
		}
		catch(Exception )
		{
			return -1;
		}
		bool reachConfigSection = false;
		foreach (string line in fileLines)
		{
			string nl = line.Trim().ToUpper();
			if (!reachConfigSection)
			{
				if (nl.Contains("[CONFIG]"))
				{
					reachConfigSection = true;
				}
			}
			else
			{
				// Lines are upper-cased above, so matching ignores case, and only the first
				// FILELEVEL line in the section is tried.
				if (nl.Contains("FILELEVEL"))
				{
					string[] split = Biz.Utility.StringUtil.splitOnFirstEqual(nl);
				    int fileLevel;
					if (split.Length == 2 && Int32.TryParse(split[1], out fileLevel))
					{
						return fileLevel;
					}
					break;
				}
				else if (nl.Contains("["))
				{
					break;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// Reads the level attribute from FileLevel under a PLC root or, failing that, from a Messages
	/// root. Any load or parse failure gives -1.
	/// </summary>
	private int getXmlFileLevel(string fileName)
	{
		XmlDocument xmlDoc = new XmlDocument();
		try
		{
			xmlDoc.Load(fileName);
			XmlNode node = null;
			// Try to load PLC File
			XmlNode plcMain = xmlDoc.SelectSingleNode("PLC");
			if (plcMain != null)
			{
				node = plcMain.SelectSingleNode("FileLevel");
			}
			else
			{
				// Try errors file
				node = xmlDoc.SelectSingleNode("Messages");
			}
			if (node != null)
			{
				XmlAttribute attr = node.Attributes["level"];
				int fileLevel;
				if (attr != null && Int32.TryParse(attr.Value, out fileLevel))
				{
					return fileLevel;
				}
			}
		}
		catch(Exception )
		{
		}
		return -1;
	}
	/// <summary>
	/// The loop polls the connect task and cancels it once a stop is requested. The task is awaited
	/// only when it was not cancelled, so that connection errors are rethrown and logged. The
	/// client is returned even when it did not connect.
	/// </summary>
	private async System.Threading.Tasks.Task<FtpClient> connect(string ftpHhost, string userName, string password)
	{
		FtpClient client = new FtpClient(ftpHhost);
		client.Credentials = new NetworkCredential(userName, password);
		
		using (var cancellationTokenSource = new System.Threading.CancellationTokenSource())
		{
			try
			{
				using (var cancelTask = client.ConnectAsync(cancellationTokenSource.Token))
				{
					while (true)
					{
						if (cancelTask.IsCompleted || cancelTask.IsCanceled)
						{
							break;
						}
						if (locUpdateThreadStopRequest)
						{
							cancellationTokenSource.Cancel();
						}
					}
					if (!cancelTask.IsCanceled)
					{
						await cancelTask;
					}
				}
			}
			catch( Exception ex)
			{
				Logger.LogException( ex);
			}
		}
		return client;
	}
	/// <summary>
	/// Returns the names that end with any of the given extensions, ignoring case, with each name
	/// added at most once. If the client is not connected, the listing fails or the listing is
	/// cancelled, the list is empty.
	/// </summary>
	private async System.Threading.Tasks.Task<List<string>> getFilesList(FtpClient ftpClient, string ftpFolder, string[] fileExtensions)
	{
		List<string> files = new List<string>();
		if (ftpClient == null) return files;
		if (!ftpClient.IsConnected) return files;
		FtpListItem[] ftpListItem = null;
		using (var cancellationTokenSource = new System.Threading.CancellationTokenSource())
		{
			try
			{
				using (var cancelTask = ftpClient.GetListingAsync(ftpFolder, cancellationTokenSource.Token))
				{
					while (true)
					{
						if (cancelTask.IsCompleted || cancelTask.IsCanceled)
						{
							break;
						}
						if (locUpdateThreadStopRequest)
						{
							cancellationTokenSource.Cancel();
						}
					}
					if (!cancelTask.IsCanceled)
					{
						FtpListItem[] list = await cancelTask;
						ftpListItem = list;
					}
				}
			}
			catch( Exception ex)
			{
				Logger.LogException( ex);
			}
		}
		if (ftpListItem != null)
		{
			foreach(FtpListItem item in ftpListItem)
			{
				foreach(string ext in fileExtensions)
				{
					if(item.Name.ToUpper().EndsWith(ext.ToUpper()))
					{
						files.Add(item.Name);
						break;
					}
				}
			}
		}
		return files;
	}
	/// <summary>
	/// FileMode.Create creates or truncates the local file before the transfer, so any failure or
	/// cancellation leaves a file behind; it returns false, and the caller deletes that file. The
	/// remote path joins folder and name with "/".
	/// </summary>
	private async System.Threading.Tasks.Task<bool> getFile(FtpClient ftpClient, string ftpFolder, string filename, string localFolder)
	{
		bool result = false;
		if (ftpClient == null) return result;
		if (!ftpClient.IsConnected) return result;
		string localFilename = System.IO.Path.Combine(localFolder, filename);
		using (var fileStream = new System.IO.FileStream(localFilename, System.IO.FileMode.Create))
		{
			using (var cancellationTokenSource = new System.Threading.CancellationTokenSource())
			{
				try
				{
					string ftpFilename = ftpFolder + "/" + filename;
					using (var cancelTask = ftpClient.DownloadAsync(fileStream, ftpFilename, 0, null, cancellationTokenSource.Token))
					{
						while (true)
						{
							if (cancelTask.IsCompleted || cancelTask.IsCanceled)
							{
								break;
							}
							if (locUpdateThreadStopRequest)
							{
								cancellationTokenSource.Cancel();
							}
						}
						if (!cancelTask.IsCanceled)
						{
							bool b = await cancelTask;
							result = b;
						}
					}
				}
				catch( Exception ex)
				{
					Logger.LogException( ex);
				}
			}
		}
		return result;
	}

	#endregion
}
}
