/*
 * Builds the parameter menu tree from a board file. Each "MENU_n" entry in the selected language's
 * section becomes a ParamMenu with its number n and a dotted numeric path. fromParametersList then
 * places each parameter under the menu its menuID names. addMenu pulls in the chain of ancestor
 * menus by path, so only branches holding parameters reach the tree. IO_ContainerMenu is the fixed
 * grouping node of the IO lists; it takes its text from "SystemMenus" with a two-digit index
 * filled in.
 */
namespace BoardPrg4.Biz
{
	#region MENU
	public class ParamMenu : AMenu
	{

		private int locInternalIndex;
		/// <summary>
		/// One byte per level, so "1.3.2" is stored as {1, 3, 2} and each level must be within
		/// 0..255.
		/// </summary>
		private byte[] locPath;

		#region ERROR STRING
		private const string ERR_OBJECT_CLOSED = "'ParamMenu' object already closed";
		#endregion

		#region constructor
		private ParamMenu()
		{
			this.locInternalIndex = 0;
			this.locPath = null;
		}
		#endregion

		#region GENERIC PUBLIC METHODS (from Control)

		public override bool close()
		{
			const string METHOD_NAME = "close";
			if (!base.close())
			{
				return false;
			}

			this.locPath = null;
			return true;
		}
		#endregion

		#region PUBLIC PROPERTIES
		public int internalIndex
		{
			get
			{
				const string METHOD_NAME = "internalIndex";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return this.locInternalIndex;
			}
		}

		public string path
		{
			get
			{
				const string METHOD_NAME = "path";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return this.getStringPath(false);
			}
		}
		public string parentPath
		{
			get
			{
				const string METHOD_NAME = "parentPath";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return this.getStringPath(true);
			}
		}

		/// <summary>
		/// Joins the bytes with dots, leaving out the last level when parent is set. For {1, 3, 2}
		/// this gives "1.3.2" or "1.3". A one-level path has "" as its parent path, which addMenu
		/// treats as top level.
		/// </summary>
		public string getStringPath(bool parent)
		{
			const string METHOD_NAME = "getStringPath";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			int limit = this.locPath.Length;
			if (parent) limit--;
			string result = null;
			for (int index = 0; index < limit; index++)
			{
				if (result == null)
				{
					result = "";
				}
				else
				{
					result += ".";
				}
				result += this.locPath[index].ToString();
			}
			if (result == null) result = "";
			return result;
		}
		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Key "MENU_12" with value "1.3.2 - Inputs" gives index 12, the whole trimmed value as
		/// description, and path {1, 3, 2}. The path comes from the text before the first space and
		/// before the first hyphen. Returns null when the key has no "_", its second part is not an
		/// integer, or any path part, including an empty value, is not a byte.
		/// </summary>
		public static ParamMenu fromBrdFile(string key, string description)
		{
			const string METHOD_NAME = "fromBrdFile";
			ParamMenu anInstance = new ParamMenu();
			anInstance.locCodeName = key.Trim(); //viene messo MENU_xx perchè va verificato dopo, in tutta la sezione
			string[] theKey = anInstance.locCodeName.Split('_');
			if (theKey.Length < 2) return null;
			if (!int.TryParse(theKey[1], out anInstance.locInternalIndex)) return null;

			description = description.Trim();
			anInstance.locLocalizedDescription = description;

			//devo togliere eventuali commenti
			int index = description.IndexOf(' ');
			if (index >= 0)
			{
				description = description.Substring(0, index);
			}
			index = description.IndexOf('-');
			if (index >= 0)
			{
				description = description.Substring(0, index);
			}

			string[] theDescription = description.Split('.');
			if (theDescription.Length == 0) return null;
			anInstance.locPath = new byte[theDescription.Length];
			for (int iPath = 0; iPath < theDescription.Length; iPath++)
			{
				if (!byte.TryParse(theDescription[iPath], out anInstance.locPath[iPath])) return null;
			}

			return anInstance;
		}

		/// <summary>
		/// Reads MENU_ entries from the section named after the selected language in upper case. If
		/// errorMessages holds anything afterwards, it is cleared and the ENGLISH section is read
		/// instead. Messages that were already in the list before the call also trigger this and
		/// are cleared. Entries that fail to parse add a WrongMenu message with the row and file
		/// name.
		/// </summary>
		public static Menus fromBrdFile(BrdFileManager brdFileManager, BoardPrg4.Biz.Utility.ErrorUtil errorMessages, BoardPrg4.GenericBiz.Languages languages)
		{
			const string METHOD_NAME = "fromBrdFile";
			if (brdFileManager == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("brdFileManager is null");
				return null;
			}

			if (languages == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("languages is null");
				return null;
			}

			string lang = BoardPrg4.Biz.Utility.StringUtil.notNull(languages.getSelectedLanguageName()).Trim();
			if (lang.Equals(""))
			{
				BoardPrg4.GenericBiz.Logger.LogError("no selected language");
				return null;
			}

			Menus menus = new Menus();
			System.Collections.Generic.List<BrdFileEntry> entries = brdFileManager.getEntries(lang.ToUpper(), "MENU_", errorMessages, languages);
			//NOTA SULLA LOCALIZZAZIONE: in questo caso anche se il file brd ha delle differenze il messaggio che esce è quello inglese o italiano, ma non il codice stive fatto a loro volta
			if (errorMessages.Count > 0)
			{
				errorMessages.Clear();
				entries = brdFileManager.getEntries("ENGLISH", "MENU_", errorMessages, languages);
			}
			foreach (BrdFileEntry entry in entries)
			{
				ParamMenu menu = ParamMenu.fromBrdFile(entry.key, entry.value);
				if (menu == null)
				{
					if (errorMessages != null)
					{
						string message = languages.getMessage("MessageBrd", "WrongMenu");
						message = message.Replace("%1", entry.row.ToString());
						message = message.Replace("%2", brdFileManager.filename);
						errorMessages.Add(message);
					}
				}
				else
				{
					menus.Add(menu);
				}
			}
			return menus;
		}

		/// <summary>
		/// Parameters with menuID 0 are placed in no menu. Each other parameter's menu is found or
		/// added together with its ancestors, and menuIndex records the parameter's position at
		/// insertion. The parameters are re-sorted after each add, so the final order follows
		/// ParameterComparer. An unknown menuID adds a MissingMenu message and the parameter is
		/// dropped.
		/// </summary>
		public static Menus fromParametersList(Parameters parameters, Menus allMenus, BoardPrg4.Biz.Utility.ErrorUtil errorMessages, BoardPrg4.GenericBiz.Languages languages)
		{
			const string METHOD_NAME = "fromParameterList";
			if (parameters == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("parameters is null");
				return null;
			}
			if (allMenus == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("allMenus is null");
				return null;
			}

			Menus menus = new Menus();
			foreach (Parameter parameter in parameters)
			{
				if (parameter.menuID != 0)
				{
					ParamMenu menu = addMenu(allMenus, menus, parameter.menuID);
					if (menu == null)
					{
						if (errorMessages != null)
						{
							string message = languages.getMessage("MessageBrd", "MissingMenu");
							message = message.Replace("%1", parameter.menuID.ToString());
							errorMessages.Add(message);
						}
					}
					else
					{
						parameter.menuIndex = menu.parameters.Count;
						menu.parameters.Add(parameter);
						menu.parameters.Sort(new BoardPrg4.Biz.ParameterComparer());
					}
				}
			}
			return menus;
		}

		/// <summary>
		/// Returns the menu if it is already in the tree. Otherwise it takes the menu from allMenu,
		/// puts it at the root when its parent path is empty, or adds its parent first by recursion
		/// and hangs it under that parent. For "1.3.2", the menu at "1" is attached, then "1.3",
		/// then "1.3.2". A missing menu or ancestor yields null, and nothing below the gap is
		/// attached.
		/// </summary>
		public static ParamMenu addMenu(Menus allMenu, Menus menuTree, int menuIndex)
		{
			const string METHOD_NAME = "addMenu";
			//prima verifico se l'ho già aggiunto (facendo la sort dovrebbe essere l'ultimo inserito!
			ParamMenu theMenu = (ParamMenu)menuTree.find(menuIndex);
			if (theMenu != null)
			{
				return theMenu;
			}

			//se non è stato ancora aggiunto allora lo aggiungo per bene nella sequenza
			theMenu = (ParamMenu)allMenu.find(menuIndex);
			if (theMenu == null)
			{
				//il menu con quel valore non esiste, si tratta di un errore sul file brd
				return null;
			}
			if (theMenu.parentPath.Equals(""))
			{
				menuTree.Add(theMenu);
				return theMenu;
			}
			else
			{
				ParamMenu theParent = (ParamMenu)allMenu.find(theMenu.parentPath);
				if (theParent == null)
				{
					return null;
				}
				theParent = ParamMenu.addMenu(allMenu, menuTree, theParent.internalIndex);
				if (theParent == null)
				{
					return null;
				}
				theParent.childs.Add(theMenu);
				theMenu.parent = theParent;
				return theMenu;
			}
		}
		#endregion

		#region INTERFACES
		#region Ilocalized
		/// <summary>
		/// Replaces the load-time text, which still held the path and any comment, with the message
		/// found under the code name, such as "MENU_12". The path and the internal index are
		/// unchanged.
		/// </summary>
		public override void onLanguageChange(BrdFileManager brdFileManager, BoardPrg4.GenericBiz.Languages languages, BoardPrg4.Biz.Utility.ErrorUtil errorMessages)
		{
			const string METHOD_NAME = "onLanguageChange";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			if (brdFileManager == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("No brdFileManager");
				return;
			}
			if (languages == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("No languages");
				return;
			}
			this.locLocalizedDescription = brdFileManager.getMessage(languages, this.locCodeName, true, errorMessages);
			base.onLanguageChange(brdFileManager, languages, errorMessages);
		}
		#endregion
		#endregion
	}

	public class IO_ContainerMenu : AMenu
	{

		#region ERROR STRING
		private const string ERR_OBJECT_CLOSED = "'IO_ContainerMenu' object already closed";
		#endregion

		public IO_ContainerMenu(AMenu copy)
		{

		}

		/// <summary>
		/// The display text is set at once through onLanguageChange; without languages it stays
		/// empty.
		/// </summary>
		public IO_ContainerMenu(string key, BrdFileManager brdFileManager, BoardPrg4.Biz.Utility.ErrorUtil errorMessages, BoardPrg4.GenericBiz.Languages languages)
		{
			const string METHOD_NAME = "IO_ContainerMenu";
			this.locCodeName = key.Trim();
			((BoardPrg4.Biz.Ilocalized)this).onLanguageChange(brdFileManager, languages, errorMessages);
		}

		#region INTERFACES
		#region Ilocalized
		/// <summary>
		/// For indexed keys, the last two characters are parsed as a 0-based index and cut off. For
		/// example, "Ditel02" is looked up as "Ditel" and its "%1" becomes "03", so a DI with
		/// ditelIndex 3 shows 03. Keys with no suffix, or a suffix that fails to parse, keep index
		/// 0, so "%1" becomes "01".
		/// </summary>
		public override void onLanguageChange(BrdFileManager brdFileManager, BoardPrg4.GenericBiz.Languages languages, BoardPrg4.Biz.Utility.ErrorUtil errorMessages)
		{
			const string METHOD_NAME = "onLanguageChange";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			if (languages == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("No languages");
				return;
			}

			string key = this.locCodeName;
			int index = 0;
			if (key.StartsWith(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_AI_DIVIT))
			{
				int.TryParse(key.Substring(key.Length - 2), out index);
				key = key.Substring(0, key.Length - 2);
			}
			if (key.StartsWith(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_AI_DITEMP))
			{
				int.TryParse(key.Substring(key.Length - 2), out index);
				key = key.Substring(0, key.Length - 2);
			}
			if (key.StartsWith(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_AO_DANOUT))
			{
				int.TryParse(key.Substring(key.Length - 2), out index);
				key = key.Substring(0, key.Length - 2);
			}
			if (key.StartsWith(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_DITEL) || key.StartsWith(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_DITEL))
			{
				int.TryParse(key.Substring(key.Length - 2), out index);
				key = key.Substring(0, key.Length - 2);
			}

			string text = languages.getMessage(BoardPrg4.Biz.AMenu.KEY_SYS_MENU, key);
			text = text.Replace("%1", (index + 1).ToString("00"));
			this.locLocalizedDescription = text;

			base.onLanguageChange(brdFileManager, languages, errorMessages);
		}
		#endregion
		#endregion
	}
	#endregion
}
