/*
 * Menus form a tree in which each node has a code name, a display text, a parent link, child menus
 * and parameters. The recursive operations (visibility, difference, defaults, copy from device,
 * relocalizing, closing) walk a node's own parameters and then its children, down the whole
 * subtree. After close, every guarded member logs an error and returns an empty string, null or
 * false instead of touching the cleared fields. MainMenu is a root node that adopts a ready-built
 * menu list as its children.
 */
namespace BoardPrg4.Biz
{
	public abstract class AMenu : BoardPrg4.Biz.Ilocalized, BoardPrg4.Biz.IUiObject
	{
		#region SYSTEM KEYS
		/// <summary>
		/// These keys are the code names of IO container menus and also the message keys looked up
		/// under "SystemMenus". The Ditel, Divit, Ditemp and Danout keys get a two-digit index
		/// appended, so "Ditel" with 2 becomes "Ditel02". Several sub-keys share the same text,
		/// such as "OnController". This works for the DI list because it searches only its own
		/// secondary menus.
		/// </summary>
		public const string KEY_SYS_MENU = "SystemMenus";

		public const string KEY_SYS_MENU_EXPANSIONS = "Expansion";

		public const string KEY_SYS_MENU_DI = "DigInp";
		public const string KEY_SYS_MENU_DI_CONTROLLER = "OnController";
		public const string KEY_SYS_MENU_DI_VIRTUAL = "Virtual";
		public const string KEY_SYS_MENU_DI_DITEL = "Ditel";

		public const string KEY_SYS_MENU_DO = "DigOut";
		public const string KEY_SYS_MENU_DO_CONTROLLER = "OnController";
		public const string KEY_SYS_MENU_DO_DITEL = "Ditel";

		public const string KEY_SYS_MENU_AI = "AnaInp";
		public const string KEY_SYS_MENU_AI_CONTROLLER = "OnController";
		public const string KEY_SYS_MENU_AI_VIRTUAL = "Virtual";
		public const string KEY_SYS_MENU_AI_DIVIT = "Divit";
		public const string KEY_SYS_MENU_AI_DITEMP = "Ditemp";

		public const string KEY_SYS_MENU_AO = "AnaOut";
		public const string KEY_SYS_MENU_AO_CONTROLLER = "OnController";
		public const string KEY_SYS_MENU_AO_DANOUT = "Danout";

		public const string KEY_SYS_MENU_ALARM = "Alarms";
		public const string KEY_SYS_MENU_STATUSES = "Statuses";
		public const string KEY_SYS_MENU_THRESHOLD_STATUSES = "AnalogueThresholdsStatus";
		public const string KEY_SYS_MENU_TIMER = "Timers";
		public const string KEY_SYS_MENU_CALENDARS = "Calendars";
		public const string KEY_SYS_MENU_HISTORY = "History";

		#endregion

		#region private members
		/// <summary>
		/// Set by close; each guarded member checks it first, so a closed node returns empty, null
		/// or false values.
		/// </summary>
		protected bool locClosing;
		protected string locCodeName;
		protected string locLocalizedDescription;

		private AMenu locParent;
		/// <summary>
		/// Protected so that subclasses can fill it; MainMenu replaces it outright with the list it
		/// is given.
		/// </summary>
		protected Menus locChilds;
		private Parameters locParameters;
		#endregion

		#region ERROR STRING
		private const string ERR_OBJECT_CLOSED = "'Menu' object already closed";
		#endregion

		#region constructor
		protected AMenu()
		{
			this.locClosing = false;
			this.locCodeName = "";
			this.locLocalizedDescription = "";
			this.locParent = null;
			this.locChilds = new BoardPrg4.Biz.Menus();
			this.locParameters = new BoardPrg4.Biz.Parameters();
		}

		/// <summary>
		/// The name is read through the guarded property, so copying a closed node gives an empty
		/// name, while the description is read straight from the field.
		/// </summary>
		public AMenu(AMenu copy)
		{
			this.locClosing = false;
			this.locCodeName = copy.codeName;
			this.locLocalizedDescription = copy.locLocalizedDescription;
			this.locParent = null; //we should not copy it!
			this.locChilds = new BoardPrg4.Biz.Menus(); //we should not copy it!
			this.locParameters = new BoardPrg4.Biz.Parameters(); //we should not copy it!
		}

		#endregion

		#region GENERIC PUBLIC METHODS (from Control)

		/// <summary>
		/// Closes the whole subtree of child menus and every parameter held, then drops the
		/// references. A second call logs and returns false, which lets overrides skip their own
		/// cleanup.
		/// </summary>
		public virtual bool close()
		{
			const string METHOD_NAME = "close";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			this.locClosing = true;

			this.locCodeName = null;
			this.locLocalizedDescription = null;
			this.locParent = null; //we should not close it!
			if (this.locChilds != null)
			{
				foreach (AMenu child in this.locChilds)
				{
					child.close();
				}
			}
			this.locChilds = null;
			if (this.locParameters != null)
			{
				foreach (Parameter child in this.locParameters)
				{
					child.close();
				}
			}
			this.locParameters = null;

			return true;
		}
		#endregion

		#region PUBLIC PROPERTIES

		public string codeName
		{
			get
			{
				const string METHOD_NAME = "codeName";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return this.locCodeName;
			}
		}

		public string localizedDescription
		{
			get
			{
				const string METHOD_NAME = "displayText";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return this.locLocalizedDescription;
			}
			set
			{
				const string METHOD_NAME = "displayText";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				this.locLocalizedDescription = value;
			}
		}

		public AMenu parent
		{
			get
			{
				const string METHOD_NAME = "parent";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locParent;
			}
			set
			{
				const string METHOD_NAME = "parent";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				this.locParent = value;
			}
		}

		/// <summary>
		/// Returns the live list, so adding to it changes the tree directly, as addMenu does when
		/// it attaches children.
		/// </summary>
		public Menus childs
		{
			get
			{
				const string METHOD_NAME = "childs";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locChilds;
			}
		}

		public BoardPrg4.Biz.Parameters parameters
		{
			get
			{
				const string METHOD_NAME = "parameters";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locParameters;
			}
		}
		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Searches only this node's own parameters, not child menus, comparing code names
		/// case-insensitively. The first match is written to the ref argument. On no match, or when
		/// the node is closed, the argument keeps the caller's value, so set it to null first to
		/// detect a miss.
		/// </summary>
		public virtual void search(string toSearch, ref Parameter parameter)
		{
			const string METHOD_NAME = "search";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (Parameter param in this.locParameters)
			{
				if (string.Compare(param.codeName, toSearch, true) == 0)
				{
					parameter = param;
					return;
				}
			}
		}

		/// <summary>
		/// A menu is visible when any child menu or any own parameter is visible for the given
		/// connection state. A node with neither reports hidden.
		/// </summary>
		public virtual bool isVisible(bool connected)
		{
			const string METHOD_NAME = "isVisible";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			if (childs.isVisible(connected))
			{
				return true;
			}
			foreach (Parameter parameter in parameters)
			{
				if (((BoardPrg4.Biz.IEditableItem)parameter).isVisible(connected))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same any-of rule as isVisible, applied to differences.
		/// </summary>
		public virtual bool isDifferent()
		{
			const string METHOD_NAME = "isDifferent";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			if (childs.isDifferent())
			{
				return true;
			}
			foreach (Parameter parameter in parameters)
			{
				if (((BoardPrg4.Biz.IEditableItem)parameter).isDifferent())
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region INTERFACES
		#region Ilocalized
		/// <summary>
		/// Forwards only to children. The ParamMenu and IO_ContainerMenu overrides set their own
		/// text first and then call this. After close the child list is null and the loop is
		/// skipped.
		/// </summary>
		public virtual void onLanguageChange(BrdFileManager brdFileManager, BoardPrg4.GenericBiz.Languages languages, BoardPrg4.Biz.Utility.ErrorUtil errorMessages)
		{
			const string METHOD_NAME = "onLanguageChange";
			//non faccio alcun controllo che sia chiuso perchè lo fanno anche i figli (e se lo fanno loro non lo faccio io!)
			if (this.locChilds != null)
			{
				foreach (BoardPrg4.Biz.Ilocalized child in this.locChilds)
				{
					child.onLanguageChange(brdFileManager, languages, errorMessages);
				}
			}
		}
		#endregion

		#region IUiObject
		/// <summary>
		/// Forwards to the virtual isDifferent, so subclass overrides apply when the menu is
		/// reached as an IUiObject.
		/// </summary>
		bool BoardPrg4.Biz.IUiObject.isDifferent()
		{
			const string METHOD_NAME = "isDifferent";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			return this.isDifferent();
		}

		bool BoardPrg4.Biz.IUiObject.isSupported()
		{
			const string METHOD_NAME = "isSupported";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			return true;
		}


		/// <summary>
		/// Parameters are reset before child menus, and each child recurses, so the whole subtree
		/// below this node is reset.
		/// </summary>
		public virtual void setToDefaultValue(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "setToDefaultValue";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			if(this.locParameters != null)
			{
				for (int index = 0; index < this.locParameters.Count; index++)
				{
					((BoardPrg4.Biz.IValue)this.locParameters[index]).setToDefaultValue(devConf);
				}
			}
			if(this.locChilds != null)
			{
				foreach (AMenu child in this.locChilds)
				{
					((BoardPrg4.Biz.IUiObject)child).setToDefaultValue(devConf);
				}
			}
		}

		/// <summary>
		/// Same walk as setToDefaultValue: own parameters first, then each child subtree.
		/// </summary>
		public virtual void copyDeviceToEdit(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "copyDeviceToEdit";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			if(this.locParameters != null)
			{
				for (int index = 0; index < this.locParameters.Count; index++)
				{
					((BoardPrg4.Biz.IEditableItem)this.locParameters[index]).copyDeviceToEdit(devConf);
				}
			}
			if(this.locChilds != null)
			{
				foreach (AMenu child in this.locChilds)
				{
					((BoardPrg4.Biz.IUiObject)child).copyDeviceToEdit(devConf);
				}
			}
		}
		#endregion

		#region Object
		public override string ToString()
		{
			const string METHOD_NAME = "ToString";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return ERR_OBJECT_CLOSED;
			}
			return this.locLocalizedDescription;
		}
		#endregion
		#endregion
	}

	//----------------------------------------------
	public class MainMenu : AMenu
	{
		/// <summary>
		/// Takes the given list as its children without setting each child's parent, and closing
		/// this menu closes every menu in that list.
		/// </summary>
		public MainMenu(BoardPrg4.Biz.Menus menu)
		{
			this.locChilds = menu;
		}

		public override bool close()
		{
			const string METHOD_NAME = "close";
			if (!base.close())
			{
				return false;
			}
			return true;
		}
	}
}
