/*
 * Holds the settings for one update run: the FTP server and its login, the temporary folder used
 * for downloads, the base local folder, the Priveno flag and the list of folders. CheckForUpdates
 * reads these values through the getters on its worker thread. After close(), each getter logs an
 * error and returns an empty string, false or null.
 */
namespace BoardPrg4.GenericBiz
{
public class CheckForUpdatesInfos
{
	private const string ERR_OBJECT_CLOSED = "'CheckForUpdatesInfos' object already closed";
	#region Members Holding Property Values	
	// ========================================================================
	// === Members Holding Property Values  ===================================
	// ========================================================================
	
	private string locFtpUrl = "";
	private string locFtpUserName = "";
	private string locFtpPassword = "";
	/// <summary>
	/// This is the staging folder for downloads: the worker creates it when missing, and
	/// CheckForUpdates.close() removes it only when it is empty.
	/// </summary>
	private string locTemporaryFolder = "";
	/// <summary>
	/// Each folder's own localFolder is combined with this base path, and "." or an empty value
	/// means the base itself.
	/// </summary>
	private string locLocalFolder = "";
	private bool locIsPriveno;
	private CheckForUpdatesFolder[] locSubFolders;

	#endregion

	#region Constructor & constructor functions & disasemblers
	// ========================================================================
	// === Constructor & constructor functions & disasemblers =================
	// ========================================================================
	
	public CheckForUpdatesInfos(string ftpUrl, string ftpUserName, string ftpPassword, string temporaryFolder, 
						string localFolder, bool isPriveno, CheckForUpdatesFolder[] subFolders)
	{
		locFtpUrl = ftpUrl;
		locFtpUserName = ftpUserName;
		locFtpPassword = ftpPassword;
		locTemporaryFolder = temporaryFolder;
		locLocalFolder = localFolder;
		locIsPriveno = isPriveno;
		locSubFolders = subFolders;
	}
	/// <summary>
	/// Clears the stored strings and the folder array but not the local folder or the flag; their
	/// getters return fallbacks anyway. A second call only logs an error.
	/// </summary>
	public void close()
	{
		if (locClosing)
		{
			Logger.LogError(ERR_OBJECT_CLOSED);
			return;
		}
		locClosing = true;
		locFtpUrl = null;
		locFtpUserName = null;
		locFtpPassword = null;
		locTemporaryFolder = null;
		locSubFolders = null;
	}
	#endregion
	
	#region Properties
	// ========================================================================
	// === Properties  ========================================================
	// ========================================================================
	
	private bool locClosing;
	
	public string ftpUrl
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locFtpUrl;
		}
	}
	public string ftpUserName
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locFtpUserName;
			}
	}
	public string ftpPassword
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locFtpPassword;
		}
	}
	public string temporaryFolder
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locTemporaryFolder;
		}
	}
	public string localFolder
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locLocalFolder;
		}
	}
	public bool isPriveno
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			return locIsPriveno;
		}
	}
	public CheckForUpdatesFolder[] subFolders
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				// CheckForUpdates loops over this array directly, so it must not be null while a
				// run is active.
				return null;
			}
			return locSubFolders;
		}
	}
	#endregion
}
}
