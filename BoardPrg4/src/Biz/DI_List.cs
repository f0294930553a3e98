/*
 * Holds the digital inputs read from the "DI" section of a board file. It also holds two parallel
 * menu sets, each made of a "DigInp" top menu plus secondary menus for OnController, Virtual and
 * sixteen Ditel groups. fromBrdFile builds both menu sets before reading entries. getSecondaryMenu
 * and getSecondaryResMenu map an input to a group by its virtual flag and Ditel index. The
 * interface members pass each call on to every input in list order.
 */
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
	public class DI_List : System.Collections.Generic.List<DI>, Ilocalized, IValue, IEditableItem
	{
		private bool locClosing;

		/// <summary>
		/// The Res pair and the plain pair are built from identical keys but are separate objects,
		/// so the two lookups never return the same menu.
		/// </summary>
		private IO_ContainerMenu locResMenu; //menu per gestire delle espansioni
		private System.Collections.Generic.List<IO_ContainerMenu> locRes2ndMenus; //menus per raggruppare gli elementi delle espansioni
		private IO_ContainerMenu locMenu; //menu per gestire delle espansioni
		private System.Collections.Generic.List<IO_ContainerMenu> loc2ndMenus; //menus per raggruppare gli elementi delle espansioni

		#region ERROR STRING
		private const string ERR_OBJECT_CLOSED = "'DI_List' object already closed";
		#endregion

		public DI_List()
		{
			this.locClosing = false;

			this.locResMenu = null;
			this.locRes2ndMenus = new System.Collections.Generic.List<IO_ContainerMenu>();
			this.locMenu = null;
			this.loc2ndMenus = new System.Collections.Generic.List<IO_ContainerMenu>();
		}

		#region GENERIC PUBLIC METHODS (from Control)
		/// <summary>
		/// For each set, the secondary menus are closed before their top menu; then every input is
		/// closed and the list is emptied. Both top menus are closed directly, so this relies on
		/// fromBrdFile having created them. A second call only logs.
		/// </summary>
		public void close()
		{
			const string METHOD_NAME = "close";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			this.locClosing = true;

			foreach(IO_ContainerMenu subMenu in this.locRes2ndMenus)
			{
				subMenu.close();
			}
			this.locRes2ndMenus = null;

			this.locResMenu.close();
			this.locResMenu = null;

			foreach(IO_ContainerMenu subMenu in this.loc2ndMenus)
			{
				subMenu.close();
			}
			this.loc2ndMenus = null;

			this.locMenu.close();
			this.locMenu = null;

			foreach (DI item in this)
			{
				item.close();
			}
			this.Clear();
		}

		/// <summary>
		/// Hides the List&lt;DI&gt; indexer. Through a DI_List reference, an out-of-range index or
		/// a closed list logs and returns null instead of throwing. Code holding the object as
		/// List&lt;DI&gt; still gets the base indexer.
		/// </summary>
		public new DI this[int index]
		{
			get
			{
				const string METHOD_NAME = "indexer";
				if(this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}

				if(index < 0)
				{
					BoardPrg4.GenericBiz.Logger.LogError("index less than zero");
					return null;
				}
				if(index >= this.Count)
				{
					BoardPrg4.GenericBiz.Logger.LogError("index bigger than size");
					return null;
				}
				return base[index];
			}
		}

		/// <summary>
		/// Matches either code name or alias, ignoring case. Items are checked in list order, code
		/// name before alias. The first hit wins, so an alias equal to a later input's code name
		/// resolves to the earlier input.
		/// </summary>
		public DI this[string key]
		{
			get
			{
				const string METHOD_NAME = "indexer";
				if(this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}

				foreach (DI item in this)
				{
					if(string.Compare(item.codeName, key, true) == 0) return item; //non sensitive case search!
					if(string.Compare(item.alias, key, true) == 0) return item; //non sensitive case search!
				}
				return null;
			}
		}

		public IO_ContainerMenu resMenu
		{
			get
			{
				const string METHOD_NAME = "resMenu";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locResMenu;
			}
		}

		public System.Collections.Generic.List<IO_ContainerMenu> secondaryResMenus
		{
			get
			{
				const string METHOD_NAME = "secondaryResMenus";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locRes2ndMenus;
			}
		}

		public IO_ContainerMenu menu
		{
			get
			{
				const string METHOD_NAME = "menu";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locMenu;
			}
		}

		public System.Collections.Generic.List<IO_ContainerMenu> secondaryMenus
		{
			get
			{
				const string METHOD_NAME = "secondaryMenus";
				if (this.locClosing)
				{
					BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.loc2ndMenus;
			}
		}

		#endregion

		#region CUSTOM PUBLIC METHODS
		/// <summary>
		/// Returns null only when no file manager is given. Both menu sets get 18 secondary menus,
		/// in the order OnController, Virtual, Ditel00 to Ditel15, so a file with no "DI" section
		/// still yields an empty list with complete menus. Entries that DI.fromBrdFile rejects are
		/// skipped without any message being added here.
		/// </summary>
		public static DI_List fromBrdFile(BrdFileManager brdFileManager, DI_SoftwareFunctions softwareFunctions, Parameters parameters, BoardPrg4.Biz.Utility.ErrorUtil errorMessages, BoardPrg4.GenericBiz.Languages languages)
		{
			const string METHOD_NAME = "fromBrdFile";
			if(brdFileManager == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("brdFileManager is null");
				return null;
			}

			DI_List anInstance = new DI_List();

			if(anInstance != null)
			{
				anInstance.locMenu = new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI, brdFileManager, errorMessages, languages);
				anInstance.loc2ndMenus.Add(new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_CONTROLLER, brdFileManager, errorMessages, languages));
				anInstance.loc2ndMenus.Add(new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_VIRTUAL, brdFileManager, errorMessages, languages));
				// t from 0 to 15 is formatted with two digits, giving "Ditel00" to "Ditel15".
				for(int t=0; t<16; t++)
				{
					anInstance.loc2ndMenus.Add(new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_DITEL + t.ToString("00"), brdFileManager, errorMessages, languages));
				}

				anInstance.locResMenu = new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI, brdFileManager, errorMessages, languages);
				anInstance.locRes2ndMenus.Add(new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_CONTROLLER, brdFileManager, errorMessages, languages));
				anInstance.locRes2ndMenus.Add(new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_VIRTUAL, brdFileManager, errorMessages, languages));
				for(int t=0; t<16; t++)
				{
					anInstance.locRes2ndMenus.Add(new IO_ContainerMenu(BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_DITEL + t.ToString("00"), brdFileManager, errorMessages, languages));
				}

				BrdFileSection theSection = brdFileManager.getSection("DI", false, errorMessages, languages);
				if(theSection != null)
				{
					foreach(BrdFileEntry entry in theSection.Values)
					{
						BoardPrg4.Biz.DI anIO = BoardPrg4.Biz.DI.fromBrdFile(entry.key, brdFileManager, softwareFunctions, parameters, errorMessages, languages);
						if(anIO != null)
						{
							anInstance.Add(anIO);
						}
					}
				}
			}

			return anInstance;
		}

		/// <summary>
		/// Virtual inputs go to Virtual whatever their Ditel index. Otherwise a positive ditelIndex
		/// is 1-based, so ditelIndex 3 gives "Ditel02", and 0 or less gives OnController. The key
		/// is matched case-sensitively. A ditelIndex above 16 names a menu that was never built, so
		/// the method logs and returns null.
		/// </summary>
		public IO_ContainerMenu getSecondaryMenu(DI item)
		{
			const string METHOD_NAME = "getSecondaryMenu";
			string keyToSearch = BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_CONTROLLER;
			if(item.isVirtual)
			{
				keyToSearch = BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_VIRTUAL;
			}
			else if (item.ditelIndex > 0)
			{
				keyToSearch = BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_DITEL + (item.ditelIndex - 1).ToString("00");
			}
			foreach (IO_ContainerMenu subMenu in this.loc2ndMenus)
			{
				if(subMenu.codeName.Equals(keyToSearch))
				{
					return subMenu;
				}
			}
			BoardPrg4.GenericBiz.Logger.LogError("'" + keyToSearch + "' menu is null");
			return null;
		}

		/// <summary>
		/// Same mapping as getSecondaryMenu, but it searches the Res set.
		/// </summary>
		public IO_ContainerMenu getSecondaryResMenu(DI item)
		{
			const string METHOD_NAME = "getSecondaryResMenu";
			string keyToSearch = BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_CONTROLLER;
			if(item.isVirtual)
			{
				keyToSearch = BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_VIRTUAL;
			}
			else if (item.ditelIndex > 0)
			{
				keyToSearch = BoardPrg4.Biz.AMenu.KEY_SYS_MENU_DI_DITEL + (item.ditelIndex - 1).ToString("00");
			}
			foreach (IO_ContainerMenu subMenu in this.locRes2ndMenus)
			{
				if(subMenu.codeName.Equals(keyToSearch))
				{
					return subMenu;
				}
			}
			BoardPrg4.GenericBiz.Logger.LogError("'" + keyToSearch + "' menu is null");
			return null;
		}
		#endregion

		#region INTERFACES
		#region Ilocalized
		/// <summary>
		/// Relocalizes only the inputs; the container menus keep the text they got when they were
		/// built.
		/// </summary>
		void BoardPrg4.Biz.Ilocalized.onLanguageChange(BrdFileManager brdFileManager, BoardPrg4.GenericBiz.Languages languages, BoardPrg4.Biz.Utility.ErrorUtil errorMessages)
		{
			const string METHOD_NAME = "onLanguageChange";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			if(brdFileManager == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("No brdFileManager");
				return;
			}
			if(languages == null)
			{
				BoardPrg4.GenericBiz.Logger.LogError("No brdFileManager");
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
			}
		}
		#endregion

		#region IValue
		/// <summary>
		/// The IValue and IEditableItem members are explicit, so they are reachable only through an
		/// interface reference.
		/// </summary>
		void BoardPrg4.Biz.IValue.setToDefaultValue(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "setToDefaultValue";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.IValue)item).setToDefaultValue(devConf);
			}
		}

		void BoardPrg4.Biz.IValue.setToMinimunValue(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "setToMinimunValue";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.IValue)item).setToMinimunValue(devConf);
			}
		}

		void BoardPrg4.Biz.IValue.setToMaximumValue(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "setToMaximumValue";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.IValue)item).setToMaximumValue(devConf);
			}
		}

		void BoardPrg4.Biz.IValue.setToRandomValue(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "setToRandomValue";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.IValue)item).setToRandomValue(devConf);
			}
		}

		/// <summary>
		/// True only when every input is at its default, so an empty list counts as default; the
		/// scan stops at the first input that is not.
		/// </summary>
		bool BoardPrg4.Biz.IValue.isDefault(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "isDefault";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			foreach (DI item in this)
			{
				if(!((BoardPrg4.Biz.IValue)item).isDefault(devConf))
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region IEditableItem
		void BoardPrg4.Biz.IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "copyEditToSaved";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.IEditableItem)item).copyEditToSaved(devConf);
			}
		}

		void BoardPrg4.Biz.IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "copyDeviceToEdit";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.IEditableItem)item).copyDeviceToEdit(devConf);
			}
		}

		/// <summary>
		/// All-of rule like isDefault: true for an empty list, false at the first unsaved input.
		/// </summary>
		bool BoardPrg4.Biz.IEditableItem.isSaved()
		{
			const string METHOD_NAME = "isSaved";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			foreach (DI item in this)
			{
				if(!((BoardPrg4.Biz.IEditableItem)item).isSaved()) return false;
			}
			return true;
		}

		/// <summary>
		/// Any-of rule: false for an empty list. isEnabled and isVisible below follow it too, so
		/// the list is enabled or visible when at least one input is.
		/// </summary>
		bool BoardPrg4.Biz.IEditableItem.isDifferent()
		{
			const string METHOD_NAME = "isDifferent";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			foreach (DI item in this)
			{
				if(((BoardPrg4.Biz.IEditableItem)item).isDifferent()) return true;
			}
			return false;
		}

		void BoardPrg4.Biz.IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
		{
			const string METHOD_NAME = "setEnabled";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (DI item in this)
			{
				((BoardPrg4.Biz.IEditableItem)item).setEnabled(value, setDefault, devConf);
			}
		}

		bool BoardPrg4.Biz.IEditableItem.isEnabled()
		{
			const string METHOD_NAME = "isEnabled";
			if(this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			foreach (DI item in this)
			{
				if(((BoardPrg4.Biz.IEditableItem)item).isEnabled())
				{
					return true;
				}
			}
			return false;
		}

		bool BoardPrg4.Biz.IEditableItem.isVisible(bool connected)
		{
			const string METHOD_NAME = "isVisible";
			if (this.locClosing)
			{
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			foreach (DI item in this)
			{
				if (((BoardPrg4.Biz.IEditableItem)item).isVisible(connected))
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#endregion
	}
}
