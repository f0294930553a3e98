/*
 * Shows a tree of menus on the left and, on the right, the selected menu's parameters in a grid,
 * stacked under a reverse-bit check box and above whichever curve, logic, calendar or log editor
 * that menu carries. assigInfos must supply the device, settings, languages and menu list before
 * updateUI is called. updateUI rebuilds the tree through updateMenuList, which then calls
 * updateGridFromMenu to fill the grid, configure the child editors and lay them out with
 * onResizeMenuGrid. A grid key press or double click goes through StartEdit, and the parameter
 * runs its own editor whose callbacks lock the controls and then refresh everything. The
 * locDisableUpdate counter silences event handlers while the code itself changes the tree, grid or
 * check box, and locClosing turns every guarded entry point into a logged no-op after close.
 */
namespace BoardPrg4.UI.UserControls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using BoardPrg4.Biz;
	using BoardPrg4.GenericBiz;
    using BoardPrg4.Biz.Utility;

    public partial class MenuGridManager : UserControl, Ilocalized, IUiManager
    {
        /// <summary>
        /// Set once by close; from then on each guarded method logs ERR_OBJECT_CLOSED and returns
        /// without touching the controls.
        /// </summary>
        private bool locClosing;
        /// <summary>
        /// A nesting counter, not a flag: handlers and updateMenuList ignore work while it is above
        /// zero, so every disableUpdate call must be matched by one enableUpdate call.
        /// </summary>
        private int locDisableUpdate;
        /// <summary>
        /// Last options passed to updateUI, kept so selectItem and the edit callbacks can repeat a
        /// refresh with the same options; index 0 feeds locOpt_OldStyleUI and index 1 feeds
        /// locOpt_ShowBitParamsInHex.
        /// </summary>
        private bool[] locDisplayOptions;
        /// <summary>
        /// When true, the device-value column is shown and the value header uses the onPc message;
        /// when false, the device value appears only as a tooltip on cells that differ.
        /// </summary>
        private bool locOpt_OldStyleUI;
        private bool locOpt_ShowBitParamsInHex;
        /// <summary>
        /// Its connected state, access level, access code and char sets decide icons, colours and
        /// editability; it is set only by assigInfos.
        /// </summary>
        private DeviceConfiguration locCurDev;
        private SpecificSettings locSettings;
        private Languages locLanguages;
        private bool locUiEnabled;
        /// <summary>
        /// Tag that setVisible uses to reload the splitter position; it is also handed to the child
        /// editors in assigInfos.
        /// </summary>
        private string locSettingsTag;
        /// <summary>
        /// Top-level menus enumerated by updateMenuList; it comes from specificObject1 in
        /// assigInfos.
        /// </summary>
        private Menus locMenus;
        private const string ERR_OBJECT_CLOSED = "'MenuGridManager' object already closed";

        /// <summary>
        /// Raised for this control's own parameter edits and also, through the childs* forwarders,
        /// for edits in any child editor.
        /// </summary>
        public event MainForm.StartEditDelegate onStartEdit;
        public event MainForm.StopEditDelegate	onStopEdit;
        public event MainForm.ModifiedDelegate	onModified;


        //--------------------------------------------------------------------------------
        public MenuGridManager()
		{
            locClosing = false;
			// The counter is held at 1 while InitializeComponent wires the designer handlers, so
			// selection and check changes raised during setup never reach updateGridFromMenu or
			// onReversePressed before any data is assigned.
			locDisableUpdate = 1;
			InitializeComponent();
			locDisableUpdate = 0;

			locDisplayOptions = null;
			locOpt_OldStyleUI = false;
			locOpt_ShowBitParamsInHex = false;
			locCurDev = null;
			locSettings = null;
			locLanguages = null;
			locUiEnabled = true;
			locSettingsTag = "";
			locMenus = null;

			//MainForm callbacks
			curveManager.onStartEdit += new MainForm.StartEditDelegate(childsOnStartEdit);
			curveManager.onStopEdit += new MainForm.StopEditDelegate(childsOnStopEdit);
			curveManager.onModified += new MainForm.ModifiedDelegate(childsOnModified);

			// Every child's three events go to the same forwarders, so the owner only needs to
			// subscribe to this control's events.
			andOrLogicManager1.onStartEdit += new MainForm.StartEditDelegate(childsOnStartEdit);
			andOrLogicManager1.onStopEdit += new MainForm.StopEditDelegate(childsOnStopEdit);
			andOrLogicManager1.onModified += new MainForm.ModifiedDelegate(childsOnModified);

			andOrLogicManager2.onStartEdit += new MainForm.StartEditDelegate(childsOnStartEdit);
			andOrLogicManager2.onStopEdit += new MainForm.StopEditDelegate(childsOnStopEdit);
			andOrLogicManager2.onModified += new MainForm.ModifiedDelegate(childsOnModified);

			calendarManager.onStartEdit += new MainForm.StartEditDelegate(childsOnStartEdit);
			calendarManager.onStopEdit += new MainForm.StopEditDelegate(childsOnStopEdit);
			calendarManager.onModified += new MainForm.ModifiedDelegate(childsOnModified);

			logManager.onStartEdit += new MainForm.StartEditDelegate(childsOnStartEdit);
			logManager.onStopEdit += new MainForm.StopEditDelegate(childsOnStopEdit);
			logManager.onModified += new MainForm.ModifiedDelegate(childsOnModified);
		}

        /// <summary>
        /// Drops the stored references and detaches the forwarders, so child events no longer reach
        /// this control's subscribers; a second call only logs. Removing with a new delegate works
        /// because delegates compare equal by target and method.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locClosing = true;

            //references
            locDisplayOptions = null;
            locCurDev = null;
            locSettings = null;
            locLanguages = null;
            locSettingsTag = null;
            locMenus = null;

            //MainForm callbacks
            curveManager.onStartEdit -= new MainForm.StartEditDelegate(childsOnStartEdit);
            curveManager.onStopEdit -= new MainForm.StopEditDelegate(childsOnStopEdit);
            curveManager.onModified -= new MainForm.ModifiedDelegate(childsOnModified);

            andOrLogicManager1.onStartEdit -= new MainForm.StartEditDelegate(childsOnStartEdit);
            andOrLogicManager1.onStopEdit -= new MainForm.StopEditDelegate(childsOnStopEdit);
            andOrLogicManager1.onModified -= new MainForm.ModifiedDelegate(childsOnModified);

            andOrLogicManager2.onStartEdit -= new MainForm.StartEditDelegate(childsOnStartEdit);
            andOrLogicManager2.onStopEdit -= new MainForm.StopEditDelegate(childsOnStopEdit);
            andOrLogicManager2.onModified -= new MainForm.ModifiedDelegate(childsOnModified);

            calendarManager.onStartEdit -= new MainForm.StartEditDelegate(childsOnStartEdit);
            calendarManager.onStopEdit -= new MainForm.StopEditDelegate(childsOnStopEdit);
            calendarManager.onModified -= new MainForm.ModifiedDelegate(childsOnModified);

            logManager.onStartEdit -= new MainForm.StartEditDelegate(childsOnStartEdit);
            logManager.onStopEdit -= new MainForm.StopEditDelegate(childsOnStopEdit);
            logManager.onModified -= new MainForm.ModifiedDelegate(childsOnModified);
        }


        /// <summary>
        /// Forwards a child's edit start unchanged; nothing happens when no one has subscribed.
        /// </summary>
        private void childsOnStartEdit(string msgKey)
		{
			onStartEdit?.Invoke(msgKey);
		}

		private void childsOnStopEdit(bool committed)
		{
			onStopEdit?.Invoke(committed);
		}

		private void childsOnModified()
		{
			onModified?.Invoke();
		}

		/// <summary>
		/// Relayout runs on every size change of the right panel; unlike the other handlers, it
		/// does not check locDisableUpdate.
		/// </summary>
		private void splitContainerMenuGrid_Panel2_Resize(object sender, EventArgs e)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            onResizeMenuGrid();
		}

		//--------------------------------------------------------------------------------
		private void treeViewMenus_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Any mouse button selects the node, so a right click also moves the selection and,
            // through AfterSelect, refreshes the grid.
            if (e.Node != null)
			{
				treeViewMenus.SelectedNode = e.Node;
			}
		}

		private void treeViewMenus_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Selections made while updateMenuList rebuilds the tree arrive here with the counter
            // raised and are skipped; updateMenuList refreshes the grid once at its end.
            if (locDisableUpdate > 0)
			{
				return;
			}

			updateGridFromMenu();
		}

		//--------------------------------------------------------------------------------
		private void dataGridViewParams_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locDisableUpdate > 0)
			{
				return;
			}

			// A negative row index means the column header was clicked.
			if (e.RowIndex < 0)
			{
				return;
			}

			// Whatever column is clicked, the current cell moves to the last column, the value
			// column COL_ONPC, so a following key press starts an edit on the value.
			dataGridViewParams.CurrentCell = dataGridViewParams.Rows[e.RowIndex].Cells[dataGridViewParams.Columns.Count - 1];
		}

		private void dataGridViewParams_KeyDown(object sender, KeyEventArgs e)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locDisableUpdate > 0)
			{
				return;
			}

			DataGridViewCell cell = dataGridViewParams.CurrentCell;

			// updateGridRow sets ReadOnly on each value cell from getEditingInfos, so parameters
			// it marks as not editable never start an edit.
			if (cell.ReadOnly)
			{
				return;
			}

			// The key event is passed on so the parameter's editor receives the key that opened
			// it; the double-click path passes null instead.
			StartEdit(cell, e);
		}

		private void dataGridViewParams_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locDisableUpdate > 0)
			{
				return;
			}

			if (e.RowIndex < 0)
			{
				return;
			}

			// Unlike the mouse-down handler, this keeps the clicked column, and StartEdit then
			// ignores any column other than the value column.
			DataGridViewCell cell = dataGridViewParams.Rows[e.RowIndex].Cells[e.ColumnIndex];

			if (cell.ReadOnly)
			{
				return;
			}

			StartEdit(cell, null);
		}

		private void checkBoxReverse_CheckedChanged(object sender, EventArgs e)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locDisableUpdate > 0)
			{
				return;
			}

			// updateGridFromMenu wraps its own Checked changes in disableUpdate, so only user
			// clicks reach onReversePressed.
			onReversePressed(checkBoxReverse.Checked);
		}

		//--------------------------------------------------------------------------------
		void Ilocalized.onLanguageChange(
			BrdFileManager brdFileManager,
			Languages languages,
			ErrorUtil errorMessages
		)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // A null argument keeps the previously stored languages rather than clearing them; if
            // none was ever stored, the method stops here.
            if (languages == null)
			{
				Logger.LogError("languages is null");
			}
			else
			{
				locLanguages = languages;
			}

			if (locLanguages == null)
			{
				return;
			}

			// Both control texts come from the MenuGrid section, and updateColumnHeaders runs
			// afterwards because the value header depends on the UI style as well as the language.
			locLanguages.loadControlText("MenuGrid", "menuGridManager", checkBoxReverse);
			locLanguages.loadControlText("MenuGrid", "menuGridManager", dataGridViewParams);

			updateColumnHeaders();

			((Ilocalized) curveManager).onLanguageChange(brdFileManager, locLanguages, errorMessages);
			((Ilocalized) andOrLogicManager1).onLanguageChange(brdFileManager, locLanguages, errorMessages);
			((Ilocalized) andOrLogicManager2).onLanguageChange(brdFileManager, locLanguages, errorMessages);
			((Ilocalized) calendarManager).onLanguageChange(brdFileManager, locLanguages, errorMessages);
			((Ilocalized) logManager).onLanguageChange(brdFileManager, locLanguages, errorMessages);
		}

		/// <summary>
		/// Builds the message id from the style: old style reads
		/// menuGridManager.dataGridViewParams.onPc and new style reads
		/// menuGridManager.dataGridViewParams.value; without languages the header becomes empty.
		/// </summary>
		private void updateColumnHeaders()
		{
			string onPcString = "";

			if (locLanguages != null)
			{
				string msgId = "menuGridManager.dataGridViewParams.";

				if (locOpt_OldStyleUI)
				{
					msgId += "onPc";
				}
				else
				{
					msgId += "value";
				}

				onPcString = locLanguages.getMessage("MenuGrid", msgId);
			}

            dataGridViewParams.Columns[(int) gridColumns.COL_ONPC].HeaderText = onPcString;
        }




        //--------------------------------------------------------------------------------
        void IUiManager.saveSettings(SpecificSettings settings, string tag)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (settings == null)
			{
				Logger.LogError("settings is null");
			}
			else
			{
				locSettings = settings;
			}

			if (locSettings == null)
			{
				return;
			}

			locSettings.saveSplitContainerPos(splitContainerMenuGrid, tag);
			locSettings.saveTreeViewExpanded(treeViewMenus, tag);
			// The device column is made visible before its width is saved; updateGridRow resets
			// its visibility from locOpt_OldStyleUI on the next row update.
			dataGridViewParams.Columns[(int)gridColumns.COL_ONDEV].Visible = true;
			// After the grid widths, each child editor saves under the same tag, except the two
			// logic editors, which get suffixes so their settings stay apart: tag "Menu" becomes
			// "Menu1" and "Menu2".
			locSettings.saveDataGridViewColWidths(dataGridViewParams, tag);

			((IUiManager) curveManager).saveSettings(locSettings, tag);
			((IUiManager) andOrLogicManager1).saveSettings(locSettings, tag + "1");
			((IUiManager) andOrLogicManager2).saveSettings(locSettings, tag + "2");
			((IUiManager) calendarManager).saveSettings(locSettings, tag);
			((IUiManager) logManager).saveSettings(locSettings, tag);
		}

		void IUiManager.loadSettings(SpecificSettings settings, string tag)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (settings == null)
			{
				Logger.LogError("settings is null");
			}
			else
			{
				locSettings = settings;
			}

			if (locSettings == null)
			{
				return;
			}

			// Loading mirrors saveSettings with the same tags and suffixes, so each value is read
			// from where it was written.
			locSettings.loadSplitContainerPos(splitContainerMenuGrid, tag);
			locSettings.loadTreeViewExpanded(treeViewMenus, tag);
			locSettings.loadDataGridViewColWidths(dataGridViewParams, tag);


			((IUiManager) curveManager).loadSettings(locSettings, tag);
			((IUiManager) andOrLogicManager1).loadSettings(locSettings, tag + "1");
			((IUiManager) andOrLogicManager2).loadSettings(locSettings, tag + "2");
			((IUiManager) calendarManager).loadSettings(locSettings, tag);
			((IUiManager) logManager).loadSettings(locSettings, tag);
		}

        void IUiManager.setVisible(bool value)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Showing the control reapplies the splitter position stored under the tag given to
            // assigInfos.
            Visible = value;
			if (value)
			{
				locSettings.loadSplitContainerPos(splitContainerMenuGrid, locSettingsTag);
			}
		}

        void IUiManager.updateUI(bool[] displayOptions)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // A hidden instance skips the whole refresh, including storing the new options.
            if (Visible == false)
			{
				return;
			}

			locDisplayOptions = displayOptions;

			if (locDisplayOptions != null)
			{
				if (locDisplayOptions.Length != 0)
				{
					// Headers are rebuilt only when option 0 changes. For example, {true, true}
					// arriving after {false} switches to the old style, rewrites the header and
					// turns on hex display for bit parameters.
					if (locOpt_OldStyleUI != locDisplayOptions[(int)AllDisplayOptions.PROJECT])
					{
						locOpt_OldStyleUI = locDisplayOptions[(int)AllDisplayOptions.PROJECT];
						updateColumnHeaders();
					}
				}
				if (locDisplayOptions.Length > 1)
				{
					locOpt_ShowBitParamsInHex = locDisplayOptions[1];
				}
			}

			// Rebuilding the tree also refreshes the grid and the child editors for the selected
			// menu; the child updateUI calls below then pass the options to every child, visible
			// or not.
			updateMenuList();

			((IUiManager) curveManager).updateUI(locDisplayOptions);
			((IUiManager) andOrLogicManager1).updateUI(locDisplayOptions);
			((IUiManager) andOrLogicManager2).updateUI(locDisplayOptions);
			((IUiManager) calendarManager).updateUI(locDisplayOptions);
			((IUiManager) logManager).updateUI(locDisplayOptions);
		}


        void IUiManager.assigInfos(DeviceConfiguration devConf, SpecificSettings settings, string settingsTag, Languages languages, ProtectionLevel requiredLevel, object specificObject1, object specificObject2)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // All four inputs are checked before anything is stored, so any null input leaves
            // every earlier reference in place.
            if (settings == null)
			{
				Logger.LogError("settings is null");
				return;
			}

			if (devConf == null)
			{
				Logger.LogError("devConf is null");
				return;
			}

			if (languages == null)
			{
				Logger.LogError("languages is null");
				return;
			}

			if (specificObject1 == null)
			{
				Logger.LogError("specificObject is null");
				return;
			}

			locCurDev = devConf;
			locSettings = settings;
			locLanguages = languages;
			locSettingsTag = settingsTag;
			// specificObject1 must be a Menus list; specificObject2 and requiredLevel are not
			// stored.
			locMenus = (Menus)specificObject1;
		}

        void IUiManager.enableUi(bool value)
		{
            // Only records the flag, which the grid code passes to getEditingInfos, so the new
            // state shows after the next refresh.
            locUiEnabled = value;

			((IUiManager) curveManager).enableUi(value);
			((IUiManager) andOrLogicManager1).enableUi(value);
			((IUiManager) andOrLogicManager2).enableUi(value);
			((IUiManager) calendarManager).enableUi(value);
			((IUiManager) logManager).enableUi(value);
		}

		void IUiManager.enableControls(bool value)
		{
            // Sets Enabled directly, independent of locUiEnabled; the edit callbacks use it to
            // lock the view while an edit is open.
            treeViewMenus.Enabled = value;
			dataGridViewParams.Enabled = value;
			checkBoxReverse.Enabled = value;

			((IUiManager) curveManager).enableControls(value);
			((IUiManager) andOrLogicManager1).enableControls(value);
			((IUiManager) andOrLogicManager2).enableControls(value);
			((IUiManager) calendarManager).enableControls(value);
			((IUiManager) logManager).enableControls(value);
		}



        void IUiManager.selectItem(AMenu menu, Parameter parameter)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Searches the whole tree by node Name, which updateMenu sets to the menu codeName,
            // and selects the first match.
            TreeNode[] nodes = treeViewMenus.Nodes.Find(menu.codeName, true);

			if (nodes.Length != 0)
			{
				// Selecting raises AfterSelect, and updateUI then rebuilds the tree and grid, so
				// the rows belong to the chosen menu before they are searched.
				treeViewMenus.SelectedNode = nodes[0];
				((IUiManager) this).updateUI(locDisplayOptions);

				// The reverse bit lives in the check box, not in a grid row, so the check box gets
				// the focus instead.
				if (menu is IO_Menu
				&& ((IO_Menu) menu).reverseParameter == parameter)
				{
					checkBoxReverse.Focus();
				}
				else
				{
					// The loop does not stop at a match, so if a parameter appeared in several
					// rows the last one would become current.
					foreach (DataGridViewRow row in dataGridViewParams.Rows)
					{
						if ((Parameter)row.Tag == parameter)
						{
							dataGridViewParams.CurrentCell = row.Cells[(int) gridColumns.COL_ONPC];
							dataGridViewParams.Focus();
						}
					}
				}
			}
		}

		//--------------------------------------------------------------------------------

		private void disableUpdate()
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // The counter allows nested disable and enable pairs; handlers act only when it is not
            // above zero.
            locDisableUpdate++;
		}

		private void enableUpdate()
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locDisableUpdate--;
		}

	#region Form templates
		//--------------------------------------------------------------------------------
		private void onResizeMenuGrid()
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Layout stacks the check box, the grid and one editor from top to bottom at the check
            // box X. Each takes the panel width less twice the grid's left margin: a panel 549
            // wide with the grid at left 3 gives width 543.
            int locX = checkBoxReverse.Location.X;
			int width = splitContainerMenuGrid.Panel2.Width;
			width -= (dataGridViewParams.Left * 2);
			int locY = checkBoxReverse.Location.Y;

			// A hidden check box takes no height, so the grid starts at the check box's top.
			if (checkBoxReverse.Visible)
			{
				locY += checkBoxReverse.Size.Height;
			}

			if (dataGridViewParams.Visible)
			{
				int height;

				// With an editor below, the grid shrinks to fit its rows exactly: a 23-pixel
				// header plus three 22-pixel rows plus 2 gives 91, plus the scroll bar height when
				// horizontal scroll bars are enabled. Otherwise the grid fills down to the bottom
				// of the container.
				if (curveManager.Visible
				|| andOrLogicManager1.Visible
				|| andOrLogicManager2.Visible
				|| calendarManager.Visible
				|| logManager.Visible)
				{
					height = dataGridViewParams.ColumnHeadersHeight;
					foreach (DataGridViewRow row in dataGridViewParams.Rows)
					{
						height += row.Height;
					}
					height += 2;
					if ((dataGridViewParams.ScrollBars & ScrollBars.Horizontal) != 0)
					{
						height += SystemInformation.HorizontalScrollBarHeight;
					}
				}
				else
				{
					height = splitContainerMenuGrid.Height;
					height -= locY;
				}

				Point p = new Point(locX, locY);
				Size s = new Size(width, height);
				dataGridViewParams.Location = p;
				dataGridViewParams.Size = s;

				locY += dataGridViewParams.Size.Height;
			}

			// Only one editor is laid out, in the order curve, log, calendar, logic. It fills the
			// height left under the grid and returns, so any lower-priority editor that is also
			// visible keeps its old bounds.
			if (curveManager.Visible)
			{
				int height = splitContainerMenuGrid.Height;
				height -= locY;

				Point p = new Point(locX, locY);
				Size s = new Size(width, height);
				curveManager.Location = p;
				curveManager.Size = s;
				return;
			}

			if (logManager.Visible)
			{
				int height = splitContainerMenuGrid.Height;
				height -= locY;

				Point p = new Point(locX, locY);
				Size s = new Size(width, height);
				logManager.Location = p;
				logManager.Size = s;
				return;
			}

			if (calendarManager.Visible)
			{
				int height = splitContainerMenuGrid.Height;
				height -= locY;

				Point p = new Point(locX, locY);
				Size s = new Size(width, height);
				calendarManager.Location = p;
				calendarManager.Size = s;
				return;
			}

			if (andOrLogicManager1.Visible)
			{
				if (andOrLogicManager2.Visible == false)
				{
					int height = splitContainerMenuGrid.Height;
					height -= locY;

					Point p = new Point(locX, locY);
					Size s = new Size(width, height);
					andOrLogicManager1.Location = p;
					andOrLogicManager1.Size = s;
				}
				else
				{
					// Two logic editors split the remaining height with integer division: 301
					// pixels left gives two editors of 150, the second placed right under the
					// first.
					int height = splitContainerMenuGrid.Height;
					height -= locY;
					height /= 2;

					Point p = new Point(locX, locY);
					Size s = new Size(width, height);
					andOrLogicManager1.Location = p;
					andOrLogicManager1.Size = s;

					locY += andOrLogicManager1.Size.Height;

					p = new Point(locX, locY);
					andOrLogicManager2.Location = p;
					andOrLogicManager2.Size = s;
				}
			}
		}
	#endregion Form templates


		//--------------------------------------------------------------------------------
		private void updateMenuList()
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Skipped while updates are disabled, so a rebuild requested during another rebuild
            // does nothing.
            if (locDisableUpdate > 0)
			{
				return;
			}

			// Whatever getTreeViewInfos records about the tree before clearing is reapplied to the
			// rebuilt nodes by setTreeViewInfos.
			string oldData = FormsUtil.getTreeViewInfos(treeViewMenus);

			// Clearing and repopulating can change the selection and raise AfterSelect. The raised
			// counter makes those events skip the grid, which is refreshed once after
			// enableUpdate.
			disableUpdate();
			treeViewMenus.BeginUpdate();

			treeViewMenus.Nodes.Clear();
			foreach (AMenu menu in locMenus)
			{
				updateMenu(treeViewMenus.Nodes, menu);
			}

			FormsUtil.setTreeViewInfos(treeViewMenus, oldData);
			oldData = null;

			treeViewMenus.EndUpdate();
			enableUpdate();

			updateGridFromMenu();
		}

		private void updateMenu(TreeNodeCollection nodes, AMenu newMenu)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // A menu hidden for the current connection state is skipped together with its whole
            // subtree.
            if (newMenu.isVisible(locCurDev.connected) == false)
			{
				return;
			}

			TreeNode node = nodes.Add(newMenu.localizedDescription);
			node.Tag = newMenu;
			node.Name = newMenu.codeName;

			// The keys match names given to imageListIcons. The Different icon needs both a
			// connection and a menu that differs; every other node gets No.
			string imageKey = "No";

			if (locCurDev.connected)
			{
				if (newMenu.isDifferent())
				{
					imageKey = "Different";
				}
			}

			node.ImageKey = imageKey;
			node.SelectedImageKey = imageKey;

			foreach (AMenu child in newMenu.childs)
			{
				updateMenu(node.Nodes, child);
			}
		}

		private void updateGridFromMenu()
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            bool isReverseVisible = false;
			bool isDataGridVisible = false;
			bool isCurveVisible = false;
			bool isLogic1Visible = false;
			bool isLogic2Visible = false;
			bool isCalendarVisible = false;
			bool isLogVisible = false;
			ProtectionLevel levelItem = ProtectionLevel.None;

			AMenu menu = null;
			if (treeViewMenus.SelectedNode != null)
			{
				menu = (AMenu) treeViewMenus.SelectedNode.Tag;
			}

			if (menu != null)
			{
				// This is an exact type comparison, so only IO_Menu itself, not a derived type,
				// gets the reverse box, the editors and the protection level; other menus show
				// only their parameters.
				if (menu.GetType() == typeof(IO_Menu))
				{
					IO_Menu ioMenu = (IO_Menu) menu;

					if (ioMenu.underlyingItem != null)
					{
						levelItem = ioMenu.underlyingItem.getProtectionLevel();
					}

					if (ioMenu.reverseParameter != null)
					{
						isReverseVisible = true;
						// The check box Tag keeps the parameter and the bit index, so
						// onReversePressed can write the bit back.
						BitParameter bitParam = new BitParameter();
						bitParam.param = ioMenu.reverseParameter;
						bitParam.bitIndex = ioMenu.reverseBitIndex;
						checkBoxReverse.Tag = bitParam;
					}
					if (ioMenu.curves != null)
					{
						curveManager.Tag = ioMenu.curves;
						isCurveVisible = true;
					}
					if (ioMenu.listOfLogics != null)
					{
						// At most two logics are shown; any beyond the second get no editor here.
						if (ioMenu.listOfLogics.Count > 0)
						{
							andOrLogicManager1.Tag = ioMenu.listOfLogics[0];
							isLogic1Visible = true;
						}
						if (ioMenu.listOfLogics.Count > 1)
						{
							andOrLogicManager2.Tag = ioMenu.listOfLogics[1];
							isLogic2Visible = true;
						}
					}
					if (ioMenu.calendar != null)
					{
						calendarManager.Tag = ioMenu.calendar;
						isCalendarVisible = true;
					}
					if (ioMenu.log != null)
					{
						logManager.Tag = ioMenu.log;
						isLogVisible = true;
					}
				}

				//parameters
				List<Parameter> parList = menu.parameters;
				// A null or empty list hides the grid but leaves its old rows in place until a
				// menu with parameters is selected.
				if (parList != null)
				{
					if (parList.Count > 0)
					{
						isDataGridVisible = true;
						
						dataGridViewParams.SuspendLayout();

						// The current cell is captured before the rows change, so the same row
						// index can be restored afterwards.
						DataGridViewCell cell = dataGridViewParams.CurrentCell;
						int rowNum = 0;
						DataGridViewRow row;
						foreach (Parameter param in parList)
						{
							// Existing rows are reused, and only the difference is added or
							// removed at the end: with 5 rows and 3 parameters, rows 0 to 2 are
							// reused and rows 4 then 3 are deleted.
							if (dataGridViewParams.Rows.Count > rowNum)
							{
								row = dataGridViewParams.Rows[rowNum];
							}
							else
							{
								dataGridViewParams.Rows.Add();
								row = dataGridViewParams.Rows[dataGridViewParams.Rows.Count - 1];
							}
							row.Tag = param;
							updateGridRow(row, param);
							rowNum++;
						}
						while (dataGridViewParams.Rows.Count > parList.Count)
						{
							dataGridViewParams.Rows.RemoveAt(dataGridViewParams.Rows.Count - 1);
						}

						// The old row index is kept if it is still in range, otherwise row 0: a
						// cell on row 4 after shrinking to 3 rows moves to row 0. The current cell
						// always lands on the value column.
						if (dataGridViewParams.Rows.Count > 0)
						{
							rowNum = 0;
							if (cell != null)
							{
								if (cell.RowIndex >= 0)
								{
									if (cell.RowIndex < dataGridViewParams.Rows.Count)
									{
										rowNum = cell.RowIndex;
									}
								}
							}

							dataGridViewParams.CurrentCell = dataGridViewParams.Rows[rowNum].Cells[(int) gridColumns.COL_ONPC];
						}
						dataGridViewParams.ResumeLayout();
					}
				}
			}

			//--------------------------------
			checkBoxReverse.Visible = isReverseVisible;
			if (isReverseVisible)
			{
				BitParameter bitParam = (BitParameter)checkBoxReverse.Tag;
				if (bitParam != null)
				{
					// Checked reflects the bit in the edited value. The change is wrapped in
					// disableUpdate, so it does not trigger onReversePressed and write the same
					// value back.
					bool boolValue = bitParam.param.getBit(bitParam.bitIndex, bitParam.param.editValue);
					disableUpdate();
					checkBoxReverse.Checked = boolValue;
					enableUpdate();

					bool isDeviceDifferent = false;
					// A difference is computed only when connected, by comparing the same bit of
					// the device value with the edited bit.
					if (locCurDev.connected)
					{
						if (bitParam.param.getBit(bitParam.bitIndex, bitParam.param.deviceValue) != boolValue)
						{
							isDeviceDifferent = true;
						}
					}

					Color backCol = SystemColors.Control;
					Color foreCol = SystemColors.ControlText;
					bool isEditable;

					// getEditingInfos fills in the colours and whether editing is allowed, from
					// the UI flag, the connection, the difference, whether an access code is
					// registered, and the parameter and device protection levels.
					MainForm.getEditingInfos(
						ref backCol,
						ref foreCol,
						out isEditable,
						locUiEnabled,
						locCurDev.connected,
						isDeviceDifferent,
						(locCurDev.accessCodeReg > 0),
						bitParam.param.protectionLevel,
						locCurDev.accessLevel
					);

					checkBoxReverse.BackColor = backCol;
					checkBoxReverse.ForeColor = foreCol;
					checkBoxReverse.Enabled = isEditable;
				}
			}

			if (locCurDev == null)
			{
				Logger.LogError("this.locCurDev is null");
			}

			dataGridViewParams.Visible = isDataGridVisible;

			// Each editor is shown or hidden to match the menu. A visible editor takes its data
			// object from its Tag and is reassigned before updateUI because the object changes
			// between menus, and levelItem is passed as its required protection level.
			curveManager.Visible = isCurveVisible;
			if (isCurveVisible)
			{
				((IUiManager) curveManager).assigInfos(locCurDev, locSettings, locSettingsTag, locLanguages, levelItem, null, (Curves)curveManager.Tag);
				((IUiManager) curveManager).updateUI(locDisplayOptions);
			}

			// The logic editors receive the device ResourcesMenu as their first specific object
			// and their AndOrLogics as the second; the log editor gets logsMenu, while the curve
			// and calendar editors get null.
			andOrLogicManager1.Visible = isLogic1Visible;
			if (isLogic1Visible)
			{
				((IUiManager) andOrLogicManager1).assigInfos(locCurDev, locSettings, locSettingsTag, locLanguages, levelItem, locCurDev.ResourcesMenu, (AndOrLogics)andOrLogicManager1.Tag);
				((IUiManager) andOrLogicManager1).updateUI(locDisplayOptions);
			}

			andOrLogicManager2.Visible = isLogic2Visible;
			if (isLogic2Visible)
			{
				((IUiManager) andOrLogicManager2).assigInfos(locCurDev, locSettings, locSettingsTag, locLanguages, levelItem, locCurDev.ResourcesMenu, (AndOrLogics)andOrLogicManager2.Tag);
				((IUiManager) andOrLogicManager2).updateUI(locDisplayOptions);
			}

			calendarManager.Visible = isCalendarVisible;
			if (isCalendarVisible)
			{
				((IUiManager) calendarManager).assigInfos(locCurDev, locSettings, locSettingsTag, locLanguages, levelItem, null, (Calendar)calendarManager.Tag);
				((IUiManager) calendarManager).updateUI(locDisplayOptions);
			}

			logManager.Visible = isLogVisible;
			if (isLogVisible)
			{
				((IUiManager) logManager).assigInfos(locCurDev, locSettings, locSettingsTag, locLanguages, levelItem, locCurDev.logsMenu, (Log)logManager.Tag);
				((IUiManager) logManager).updateUI(locDisplayOptions);
			}

			// Layout runs last, after visibility is final, because onResizeMenuGrid sizes controls
			// by which of them are visible.
			onResizeMenuGrid();
		}

		private void updateGridRow(DataGridViewRow newRow, Parameter param)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            //Colonna ONDEV: visibile solo con vecchia interfaccia
            dataGridViewParams.Columns[(int)gridColumns.COL_ONDEV].Visible = locOpt_OldStyleUI;
			
			//COL_ID, COL_DESCRIPTION, COL_UNIT, COL_ONDEV, COL_ONPC
			newRow.Cells[(int) gridColumns.COL_ID].Value = param.codeName;
            newRow.Cells[(int) gridColumns.COL_DESCR].Value = param.localizedDescription;
            newRow.Cells[(int) gridColumns.COL_UNIT].Value = param.convertedMeasurementlUnit;

			bool isGridBool = false;
			if (param is BitsParameter)
			{
				BitsParameter bitsParam = (BitsParameter)param;

                // Bit parameters are shown through getDisplayValue, in hex when option 1 of the
                // display options was set.
                newRow.Cells[(int) gridColumns.COL_ONDEV].Value = bitsParam.getDisplayValue(param.deviceValue, locOpt_ShowBitParamsInHex);

				string displayValue = bitsParam.getDisplayValue(param.editValue, locOpt_ShowBitParamsInHex);

				// An empty display text marks a parameter edited by picking options: the cell
				// shows the localized ClickToSelectOptions prompt, and its text is greyed further
				// down.
				if (displayValue.Length == 0)
				{
                    isGridBool = true;
					if (locLanguages != null)
					{
						displayValue = locLanguages.getMessage("MainForm", "ClickToSelectOptions");
					}
				}

                newRow.Cells[(int) gridColumns.COL_ONPC].Value = displayValue;
			}
			else
			{
				// Other parameters show their raw device and edited values.
				newRow.Cells[(int) gridColumns.COL_ONDEV].Value = param.deviceValue;
				newRow.Cells[(int) gridColumns.COL_ONPC].Value = param.editValue;
			}

			bool isDeviceDifferent = false;
			if (locCurDev.connected)
			{
				isDeviceDifferent = ((IEditableItem) param).isDifferent();
			}

			// The tooltip is reset on every update, so a reused row drops the tooltip of its
			// previous parameter. It is filled only in the new style, as the CurrentlyInTheDevice
			// text, a space and the device value.
			string toolTip = "";
			if (isDeviceDifferent)
			{
				if (locOpt_OldStyleUI == false)
				{
					if (locLanguages != null)
					{
						toolTip = locLanguages.getMessage("MainForm", "CurrentlyInTheDevice") + " ";
					}
					toolTip += param.deviceValue;
				}
			}
            newRow.Cells[(int) gridColumns.COL_ONPC].ToolTipText = toolTip;

			// Colours start from the ID cell's own style and getEditingInfos may replace them;
			// only the value cell receives the result and the read-only flag that the edit
			// handlers check.
			Color backCol = newRow.Cells[(int) gridColumns.COL_ID].Style.BackColor;
			Color foreCol = newRow.Cells[(int) gridColumns.COL_ID].Style.ForeColor;
			bool isEditable;

			MainForm.getEditingInfos(
				ref backCol,
				ref foreCol,
				out isEditable,
				locUiEnabled,
				locCurDev.connected,
				isDeviceDifferent,
				(locCurDev.accessCodeReg > 0),
				param.protectionLevel,
				locCurDev.accessLevel
			);

			if (isGridBool)
			{
				foreCol = SystemColors.GrayText;
			}

			newRow.Cells[(int) gridColumns.COL_ONPC].Style.BackColor = backCol;
			newRow.Cells[(int) gridColumns.COL_ONPC].Style.ForeColor = foreCol;
			newRow.Cells[(int) gridColumns.COL_ONPC].ReadOnly = (isEditable == false);
		}

		//--------------------------------------------------------------------------------
		private void onReversePressed(bool isChecked)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

			// updateGridFromMenu sets this Tag from the selected IO menu's reverse parameter.
			BitParameter bitParam = (BitParameter)checkBoxReverse.Tag;

			if (bitParam != null)
			{
				// setBit or resBit change a copy of the edited value, which setEditValue then
				// stores using the device character sets, or null when there is no device.
				string newBitsValue = bitParam.param.editValue;

				if (isChecked)
				{
					bitParam.param.setBit(bitParam.bitIndex, ref newBitsValue);
				}
				else
				{
					bitParam.param.resBit(bitParam.bitIndex, ref newBitsValue);
				}

				CustomCharSets charSet = null;
				if (locCurDev != null)
				{
					charSet = locCurDev.charSets;
				}
				bitParam.param.setEditValue(newBitsValue, charSet);
			}

			// onModified fires even when no bit parameter is attached.
			onModified?.Invoke();
		}

        private void treeViewMenus_MouseClick(object sender, MouseEventArgs e)
        {

        }

        //--------------------------------------------------------------------------------
        private void StartEdit(DataGridViewCell cell, KeyEventArgs e)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (cell == null)
			{
				return;
			}

			if (cell.RowIndex < 0)
			{
				return;
			}

			// 4 is COL_ONPC, the value column; other columns never open an editor.
			if (cell.ColumnIndex != 4)
			{
				return;
			}

			if (locCurDev == null)
			{
				Logger.LogError("this.locCurDev is null");
				return;
			}

			// The cell rectangle is relative to the grid. It is shifted by the grid location and
			// converted with RelativeToForm before being handed, with the owning form, to the
			// parameter's editor.
			Rectangle r1 = dataGridViewParams.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);

			//the widget lacks its Location == never set
			Point p = r1.Location;
			p.X += dataGridViewParams.Location.X;
			p.Y += dataGridViewParams.Location.Y;
			r1.Location = FormsUtil.RelativeToForm(p, dataGridViewParams);

			// The row Tag holds the Parameter set in updateGridFromMenu. The parameter must
			// implement IGridEditing and runs the edit itself, calling back editStarted,
			// editCompleted or editAborted.
			Parameter param = (Parameter) dataGridViewParams.Rows[cell.RowIndex].Tag;

			if (param != null)
			{
				((IGridEditing) param).startEdit(locSettings, locLanguages, this.FindForm(), r1, e, locCurDev.charSets,
					new IGridEditingRefresh(editStarted),
					new IGridEditingRefresh(editCompleted),
					new IGridEditingRefresh(editAborted));
			}
		}

		private void editStarted(object sender)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            ((IUiManager) this).enableControls(false);
			// Controls are locked before the owner is told, so no other edit can start meanwhile;
			// the message key goes to onStartEdit unchanged.
			onStartEdit?.Invoke("MessageStatus#EditingParameter");
		}

		private void editCompleted(object sender)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // A committed edit and an aborted one differ only in the flag given to onStopEdit.
            // Both re-enable the controls and rerun updateUI, so icons, colours and values reflect
            // the result.
            onStopEdit?.Invoke(true);
			((IUiManager) this).enableControls(true);
			((IUiManager) this).updateUI(locDisplayOptions);
			dataGridViewParams.Focus();
		}

		private void editAborted(object sender)
		{
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            onStopEdit?.Invoke(false);
			((IUiManager) this).enableControls(true);
			((IUiManager) this).updateUI(locDisplayOptions);
			dataGridViewParams.Focus();
		}
	}
}
