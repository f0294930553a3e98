/*
 * Describes one remote folder to check for updates. It holds the folder's FTP path and its local
 * target relative to the base folder, the update rule that applies, the file extensions to list,
 * and whether the folder is restricted to Priveno setups. Values are fixed at construction, and
 * the getters return neutral values after close().
 */
namespace BoardPrg4.GenericBiz
{
public class CheckForUpdatesFolder
{
	private const string ERR_OBJECT_CLOSED = "'CheckForUpdatesFolder' object already closed";
	#region Members Holding Property Values	
	// ========================================================================
	// === Members Holding Property Values  ===================================
	// ========================================================================
	
	private string locRemoteFolder;
	private string locLocalFolder;
	private UpdateFileType locFileType;
	private string[] locFileExtensions;
	/// <summary>
	/// When this is true, CheckForUpdates skips the folder unless the infos have isPriveno set.
	/// </summary>
	private bool locPrivenoOnly;

	#endregion

	#region Constructor & constructor functions & disasemblers
	// ========================================================================
	// === Constructor & constructor functions & disasemblers =================
	// ========================================================================
	
	public CheckForUpdatesFolder(string remoteFolder, string localFolder, UpdateFileType fileType, string[] fileExtensions, bool privenoOnly)
	{
		locClosing = false;
		locRemoteFolder = remoteFolder;
		locLocalFolder = localFolder;
		locFileType = fileType;
		locFileExtensions = fileExtensions;
		locPrivenoOnly = privenoOnly;
	}
	/// <summary>
	/// Drops the strings and the array. Later reads log an error and get fallback values, and a
	/// second call only logs.
	/// </summary>
	public void close()
	{
		if (locClosing)
		{
			Logger.LogError(ERR_OBJECT_CLOSED);
			return;
		}
		locClosing = true;
		locRemoteFolder = null;
		locLocalFolder = null;
		locFileExtensions = null;
	}
	#endregion
	
	#region Properties
	// ========================================================================
	// === Properties  ========================================================
	// ========================================================================
	
	private bool locClosing;
	
	public string remoteFolder
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locRemoteFolder;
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
	public UpdateFileType fileType
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				// A closed folder falls back to the rule that copies a file only when it is
				// missing locally.
				return UpdateFileType.filesWithoutVersion;
			}
			return locFileType;
		}
	}
	public string[] fileExtensions
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				// Callers that loop over the extensions would fail on this null.
				return null;
			}
			return locFileExtensions;
		}
	}
	public bool privenoOnly
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				// Returning true keeps a closed folder out of non-Priveno scans.
				return true;
			}
			return locPrivenoOnly;
		}
	}
	#endregion
}
}
