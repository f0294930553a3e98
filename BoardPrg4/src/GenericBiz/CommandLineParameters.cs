/*
 * Turns the program's argument array into key/value pairs. An argument starting with "/" (and not
 * an existing file) is a switch, split at its first "=" into an upper-cased key and a value. Any
 * other argument is stored whole as a value under the empty key. The list refuses duplicate keys,
 * and the string indexer looks keys up without regard to case.
 */
using System;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.GenericBiz
{
public class CommandLineParameter : BoardPrg4.Biz.ICloseable
{
	private const string ERR_OBJECT_CLOSED = "'CommadLineParameter' object already closed";
	#region Members Holding Property Values	
	// ========================================================================
	// === Members Holding Property Values  ===================================
	// ========================================================================
	
	#endregion

	#region Constructor & constructor functions & disasemblers
	// ========================================================================
	// === Constructor & constructor functions & disasemblers =================
	// ========================================================================
	
	public CommandLineParameter(string key, string value)
	{
		locClosing = false;
		locKey = key;
		locValue = value;
	}
	public void close()
	{
		if (locClosing)
		{
			Logger.LogError(ERR_OBJECT_CLOSED);
			return;
		}
		locClosing = true;
		locKey = null;
		locValue = null;
	}
	#endregion
	
	#region Properties
	// ========================================================================
	// === Properties  ========================================================
	// ========================================================================
	private bool locClosing;

	private string locKey;
	private string locValue;
	
	public string key
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locKey;
		}
	}
	public string value
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			return locValue;
			}
	}
	#endregion
}

public class CommandLineParameters : ListWithClose<CommandLineParameter>
{
	private const string ERR_OBJECT_CLOSED = "'CommadLineParameters' object already closed";
	#region Members Holding Property Values	
	// ========================================================================
	// === Members Holding Property Values  ===================================
	// ========================================================================
	
	#endregion

	#region Constructor & constructor functions & disasemblers
	// ========================================================================
	// === Constructor & constructor functions & disasemblers =================
	// ========================================================================
	
	private CommandLineParameters()
	{
		locClosing = false;
	}
	#endregion
	
	#region Properties
	// ========================================================================
	// === Properties  ========================================================
	// ========================================================================
	private bool locClosing;
	
	/// <summary>
	/// The lookup key is upper-cased and trimmed, then compared exactly with the stored keys, so
	/// "mode" finds a key stored as MODE. It returns null when no key matches or the list is
	/// closed.
	/// </summary>
	public CommandLineParameter this[string key]
	{
		get
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return null;
			}
			key = key.ToUpper().Trim();
			foreach (CommandLineParameter item in this)
			{
				if (item.key.Equals(key))
				{
					return item;
				}
			}
			return null;
		}
	}
	#endregion
	
	#region Public functions
	// ========================================================================
	// === Public functions  ==================================================
	// ========================================================================
	
	public static CommandLineParameters fromArguments(string[] arguments)
	{
		CommandLineParameters res = new CommandLineParameters();
		if (arguments != null)
		{
			foreach (string argument in arguments)
			{
				string arg = argument.Trim();
				string key = ""; 
				string value = "";
				if (arg.StartsWith("/") && !System.IO.File.Exists(arg)) // an absolute path of Linux is a file, not a switch
				{
					// The switch keeps the whole argument as its key when "=" is right after the
					// slash, because p must be greater than 0.
					int p = arg.IndexOf("=");
					if (p > 0)
					{
						key = arg.Substring(1, p-1).Trim().ToUpper();
						value = arg.Substring(p+1).Trim();
					}
					else
					{
						key = arg.Substring(1).ToUpper();
					}
				}
				else
				{
					value = arg;
				}
				// Plain arguments all share the empty key, so only the first one is kept; each
				// later one and each repeated switch is logged and dropped.
				if(res[key]!=null)
				{
					Logger.LogError("duplicate commad line parameter '" + key +"'");
					continue;
				}
				res.Add(new CommandLineParameter(key , value));
			}
		}
		return res;
	}
	#endregion
}
}
