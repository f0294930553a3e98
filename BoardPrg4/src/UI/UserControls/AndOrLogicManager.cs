/*
 * A Windows Forms control that shows a list of AND/OR conditions in a three-column grid and lets
 * the user switch the operator, add or insert a condition picked from a resource dialog, remove
 * one, and flip its inversion flag. The host first hands it the device configuration, settings,
 * languages, menus and condition lists through assigInfos, and then calls updateUI to rebuild the
 * whole grid. updateUI compares the list edited on the PC (onEdit) with the list on the device
 * (onDevice) and colors whatever differs. The locDisableUpdate counter mutes the event handlers
 * while the code itself changes check states or texts, and locClosing turns every later call into
 * a logged no-op. Edits change the lists directly and raise onModified or onStartEdit/onStopEdit;
 * the grid is rebuilt only when updateUI runs again.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;
using System.Drawing;
using BoardPrg4.Properties;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.UI.UserControls
{
    /// <summary>
    /// Implements Ilocalized for text reloading and IUiManager for the host's settings, visibility,
    /// enabling and refresh calls. Grid columns are addressed by position: 0 is the index, 1 the
    /// inversion check box, 2 the condition text.
    /// </summary>
    public class AndOrLogicManager : UserControl, Ilocalized, IUiManager
    {
        /// <summary>
        /// Set once by close(); after that every entry point logs ERR_OBJECT_CLOSED and returns.
        /// </summary>
        private bool locClosing;
        /// <summary>
        /// A nesting counter, not a flag: disableUpdate/enableUpdate calls must pair up, and
        /// handlers ignore events while it is above zero.
        /// </summary>
        private int locDisableUpdate;
        /// <summary>
        /// The array last passed to updateUI, kept so that switching the PC/device view can redraw
        /// with the same options.
        /// </summary>
        private bool [] locDisplayOptions;
        /// <summary>
        /// Taken from the first display option; when false, the PC/device buttons are hidden and
        /// the view is forced to the PC list.
        /// </summary>
        private bool locOpt_OldStyleUI;
        // Device configuration
        private DeviceConfiguration locDevConf;
        // Settings
        private SpecificSettings locSettings;
        // Languages
        private Languages locLanguages;
        // required level to unlock edition
        private ProtectionLevel locRequiredLevel;
        // is Enabled
        private bool locUiEnabled;
        // Current logic selected
        private bool locOnPc;
        /// <summary>
        /// Holds both condition lists: onEdit (edited on the PC) and onDevice (read from the
        /// device). Set by assigInfos and required by updateUI.
        /// </summary>
        private AndOrLogics locLogics;
        /// <summary>
        /// Menu tree passed to SelectResourceForm when the user picks a condition's resource.
        /// </summary>
        private Menus locResMenu;

        /// <summary>
        /// Raised with a status message key before the resource dialog opens; onStopEdit then
        /// follows with whether the dialog was accepted.
        /// </summary>
        public event MainForm.StartEditDelegate onStartEdit;
        public event MainForm.StopEditDelegate onStopEdit;
        /// <summary>
        /// Raised after any change to onEdit or to a condition's inversion, so the host can mark
        /// the data dirty and refresh.
        /// </summary>
        public event MainForm.ModifiedDelegate onModified;

        private const string ERR_OBJECT_CLOSED    = "'AndOrLogicManager' object already closed";

        public AndOrLogicManager()
        {
            locClosing = false;
            // The counter is raised while the designer code runs, so check-state events fired
            // during initialization reach the handlers and are ignored.
            locDisableUpdate = 1;
            InitializeComponent();
            locDisableUpdate = 0;
            locDisplayOptions = null;
            locOpt_OldStyleUI = false;
            locDevConf = null;
            locSettings = null;
            locLanguages = null;
            locRequiredLevel = ProtectionLevel.None;
            locUiEnabled = true;
            locOnPc = true;
            locLogics = null;
            locResMenu = null;
        }

        /// <summary>
        /// Drops references to shared objects and marks the control closed, without disposing any
        /// controls. A second call only logs an error.
        /// </summary>
        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locDisplayOptions = null;
            locDevConf = null;
            locSettings = null;
            locLanguages = null;
            locLogics = null;
            locResMenu = null;
        }

        /// <summary>
        /// CheckOnClick toggles the button on every click, so the handler lets onAndSelected keep
        /// exactly one of And/Or checked.
        /// </summary>
        private void toolStripButtonAnd_CheckedChanged(object sender, EventArgs e)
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
            // Passes the new state; if it is false (the user clicked an already checked button),
            // onAndSelected checks it again.
            onAndSelected(toolStripButtonAnd.Checked);
        }

        private void toolStripButtonOr_CheckedChanged(object sender, EventArgs e)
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
            onOrSelected(toolStripButtonOr.Checked);
        }

        /// <summary>
        /// Add/remove clicks are not muted by locDisableUpdate, because they are plain clicks that
        /// no code path raises itself.
        /// </summary>
        private void toolStripButtonAddCondition_Click(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            onAddCondition();
        }

        private void toolStripButtonRemoveCondition_Click(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            onRemoveCondition();
        }

        /// <summary>
        /// CheckStateChanged is muted while the other view button is being unchecked, so the pair
        /// cannot ping-pong between handlers.
        /// </summary>
        private void toolStripButtonOnPc_CheckStateChanged(object sender, EventArgs e)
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
            onLogicOnPcSelected(toolStripButtonOnPc.Checked);
        }

        private void toolStripButtonOnDevice_CheckStateChanged(object sender, EventArgs e)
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
            onLogicOnDeviceSelected(toolStripButtonOnDevice.Checked);
        }

        /// <summary>
        /// Only clicks on the check box column (index 1) of a data row count; header clicks come
        /// with RowIndex -1.
        /// </summary>
        private void dataGridViewLogic_CellContentClick(object sender, DataGridViewCellEventArgs e)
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
            if (e.ColumnIndex != 1)
            {
                return;
            }
            // The row Tag holds the condition object from the list that was being viewed when
            // updateUI built the row.
            AndOrCondition condition = (AndOrCondition)(dataGridViewLogic.Rows[e.RowIndex].Tag);
            if (condition == null)
            {
                Logger.LogError("row tag does not contain a resource");
                return;
            }
            // The condition is changed directly; with the grid in EditProgrammatically mode the
            // check box cell itself is not toggled, so it shows the new state only after updateUI
            // rebuilds the rows.
            condition.reverse = !condition.reverse;
            if (onModified != null)
            {
                onModified();
            }
        }

        /// <summary>
        /// Double-clicking the index or condition cell opens the resource dialog for that row; the
        /// inversion column is handled by CellContentClick instead.
        /// </summary>
        private void dataGridViewLogic_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (e.RowIndex < 0)
            {
                return;
            }
            // Column 1 is the inversion check box, which has its own click handler.
            if (e.ColumnIndex == 1)
            {
                return;
            }
            // Is cell is read-only, do nothing (cell under edition or NOT under edition)
            if (dataGridViewLogic.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
            {
                return;
            }
            if (onStartEdit != null)
            {
                // The key is passed to the host as a status message while the modal dialog is
                // open.
                onStartEdit("MessageStatus#EditingAndOrLogicCondition");
            }
            AndOrCondition condition = (AndOrCondition)(dataGridViewLogic.Rows[e.RowIndex].Tag);
            bool valid;
            // Returns false when the user cancels or the row has no condition; the condition keeps
            // its old resource in that case.
            valid = EditCondition(condition);
            if (onStopEdit != null)
            {
                onStopEdit(valid);
            }
            // Not to see selection cell color
            dataGridViewLogic.Focus();
        }

        // ------ Ilocalized interface ------------------
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            // A null languages argument keeps the previously stored languages, so texts can still
            // be reloaded with them.
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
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
            // Loading control texts can raise check-state or text events; muting them keeps the
            // handlers from treating the reload as a user edit.
            disableUpdate();
            locLanguages.loadControlText("AndOrLogic", "", "AndOrLogicManager", this);
            enableUpdate();
        }

        // ------ IUiManager interface ------------------
        void IUiManager.saveSettings(SpecificSettings settings, string tag)
        {
            // The grid column widths are stored under the caller's tag, so several instances of
            // this control can keep separate layouts.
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
            locSettings.saveDataGridViewColWidths(dataGridViewLogic, tag);
        }

        /// <summary>
        /// Restores the column widths saved under the same tag by saveSettings.
        /// </summary>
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
            locSettings.loadDataGridViewColWidths(dataGridViewLogic, tag);
        }

        void IUiManager.setVisible(bool value)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            this.Visible = value;
        }
        /// <summary>
        /// Rebuilds the toolbar state, the message label and every grid row from locLogics. It
        /// needs assigInfos to have run first, because locDevConf and locLanguages are read without
        /// null checks.
        /// </summary>
        void IUiManager.updateUI(bool[] displayOptions)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // The options are stored even when the control is hidden, so the next visible refresh
            // uses them.
            locDisplayOptions = displayOptions;
            if ((locDisplayOptions != null)
            && (locDisplayOptions.Length > 0))
            {
                locOpt_OldStyleUI = locDisplayOptions[(int)AllDisplayOptions.PROJECT];
            }
            // A hidden control is not rebuilt; the stored options are applied on the next call
            // once it is visible.
            if (!Visible)
            {
                return;
            }
            if (locLogics == null)
            {
                Logger.LogError("this.locLogics is null");
                return;
            }
            // Blocks re-entry: changing check states below raises events that could come back into
            // updateUI.
            if (locDisableUpdate > 0)
            {
                return;
            }
            disableUpdate();
            // Without the old-style UI there is no way to choose the device view, so the PC list
            // is always shown.
            if (!locOpt_OldStyleUI)
            {
                locOnPc = true;
            }
            toolStripButtonOnPc.Visible     = locOpt_OldStyleUI;
            toolStripButtonOnDevice.Visible = locOpt_OldStyleUI;

            // Test pour savoir si la dlesection de logique est autorisó
            AndOrLogic logic = locLogics.onEdit;
            // logic is the list shown in the grid; the other list is used only for comparison.
            if (!locOnPc)
            {
                logic = locLogics.onDevice;
            }
            bool enableAdd = false;
            bool enableDelete = false;
            // Adding and removing are allowed only in the PC view: add while fewer than 30
            // conditions (29 enables it, 30 disables it), remove while at least one exists.
            if (locOnPc)
            {
                // Si porte sur le pc
                enableAdd    = (logic.Count < 30);
                enableDelete = (logic.Count > 0);
            }
            Color backColor;
            Color foreColor;
            bool enabled;
            backColor = Color.White;
            foreColor = Color.White;
            // This call is made only to learn whether editing is allowed at all; the White colors
            // are placeholders and are not applied.
            MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled,
            locUiEnabled,
            locDevConf.connected,
            false,
            locDevConf.accessCodeReg > 0,
            locRequiredLevel,
            locDevConf.accessLevel);
            if (!enabled)
            {
                enableAdd    = false;
                enableDelete = false;
            }

            // The grid itself is disabled when the shown list is empty or when editing is locked.
            toolStripButtonAddCondition.Enabled    = enableAdd;
            toolStripButtonRemoveCondition.Enabled = enableDelete;
            toolStripButtonAnd.Enabled = enableDelete;
            toolStripButtonOr.Enabled  = enableDelete;
            dataGridViewLogic.Enabled = enableDelete;

            // Message indicate that logic is disabled
            if (!logic.messageKey.Equals(""))
            {
                // The message text is looked up under the name of the parent form, with the key
                // stored in the shown logic.
                labelMessage.Text = locLanguages.getMessage(FindForm().Name, logic.messageKey);
                labelMessage.Visible = true;
                // With the message visible the toolbar moves below the label; otherwise it takes
                // the label's place at the top.
                toolStripLogic.Top = labelMessage.Height;
            }
            else
            {
                labelMessage.Visible = false;
                toolStripLogic.Top = labelMessage.Top;
            }
            // The grid always starts right under the toolbar, whichever position the toolbar took.
            dataGridViewLogic.Top = toolStripLogic.Top + toolStripLogic.Height;

            // These assignments raise CheckStateChanged/CheckedChanged, which the counter raised
            // above keeps from reaching the handlers.
            toolStripButtonOnPc.Checked     = locOnPc;
            toolStripButtonOnDevice.Checked = !locOnPc;
            toolStripButtonAnd.Checked = !logic.orOperation;
            toolStripButtonOr.Checked  = logic.orOperation;

            // The operator is marked as different only when a device is connected and the PC and
            // device lists use different operators.
            bool modified = false;
            if (locDevConf.connected)
            {
                if (locLogics.onEdit.orOperation != locLogics.onDevice.orOperation)
                {
                    modified = true;
                }
            }
            // The operator buttons get the colors and enabled state returned for the operator
            // comparison, starting from the normal control colors; in the device view they stay
            // disabled.
            backColor = SystemColors.Control;
            foreColor = SystemColors.ControlText;
            MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled,
            locUiEnabled,
            locDevConf.connected,
            modified,
            locDevConf.accessCodeReg > 0,
            locRequiredLevel,
            locDevConf.accessLevel);
            toolStripButtonAnd.BackColor = backColor;
            toolStripButtonAnd.ForeColor = foreColor;
            toolStripButtonAnd.Enabled = enabled && locOnPc;
            toolStripButtonOr.BackColor  = backColor;
            toolStripButtonOr.ForeColor  = foreColor;
            toolStripButtonOr.Enabled  = enabled && locOnPc;

            // Suppression du contenu actuel
            int curRow;
            int curCol;
            // Clearing the rows loses the current cell, so its position is saved here and restored
            // once the rows are rebuilt.
            dataGridViewLogic.saveSelectedCell(out curRow, out curCol);
            dataGridViewLogic.SuspendLayout();
            dataGridViewLogic.Rows.Clear();

            // Remplissage avec le nouveau contenu
            int count;
            // One row per position in the longer of the two lists, so a condition present in only
            // one list still gets a row; e.g. 3 on the PC and 2 on the device give 3 rows.
            count = this.locLogics.onEdit.Count;
            if (count < this.locLogics.onDevice.Count)
            {
                count = this.locLogics.onDevice.Count;
            }
            // In the rebuilt rows, a null entry is treated as a condition missing from that list,
            // and every comparison checks for it.
            for (int item = 0; item < count; item++)
            {
                dataGridViewLogic.Rows.Add();
                // The row's Tag becomes the condition from the shown list at this position;
                // CellContentClick and CellDoubleClick later read it back.
                DataGridViewRow row = dataGridViewLogic.Rows[dataGridViewLogic.Rows.Count - 1];
                // Ajoute la resource associ╕
                row.Tag = logic[item];

                // True when connected and the other list has no entry at this position; e.g. PC
                // view, 3 edited and 2 on the device, item 2 gives 2 <= 2, so the row is marked as
                // changed.
                bool logicOnDevice = false;
                if (locDevConf.connected)
                {
                    if (locOnPc)
                    {
                        if (locLogics.onDevice.Count <= item)
                        {
                            logicOnDevice = true;
                        }
                    }
                    else
                    {
                        if (locLogics.onEdit.Count <= item)
                        {
                            logicOnDevice = true;
                        }
                    }
                }
                //-----------------------------
                // Colonne Index
                //-----------------------------
                DataGridViewCell cell = row.Cells[0];
                // Shown as a 1-based, two-digit number: item 0 gives "01", item 11 gives "12".
                cell.Value = (item + 1).ToString("00");
                //-----------------------------
                // Colonne Inversion
                //-----------------------------
                DataGridViewCheckBoxCell checkBox = (DataGridViewCheckBoxCell)row.Cells[1];
                // Rows past the end of the shown list show an unchecked box.
                bool reverse = false;
                if (logic[item] != null)
                {
                    reverse = logic[item].reverse;
                }
                checkBox.Value = reverse;

                // The inversion cell is colored on its own, because it can differ while the
                // condition text matches.
                cell = row.Cells[1];
                // Test si l'entr╕e vient d'╕tre ajout╕e
                modified = logicOnDevice;
                // When not connected, nothing is compared and only the access rules of
                // getEditingInfos decide colors and read-only state.
                if ((!modified) && locDevConf.connected)
                {
                    if (locLogics.onEdit[item] == null)
                    {
                        // When items are added in the list, modify the new item's color
                        modified = true;
                    }
                    else if (locLogics.onDevice[item] == null)
                    {
                        // When items are added in the list, modify the new item's color
                        modified = true;
                    }
                    else
                    {
                        // Both entries exist, so only their inversion flags are compared.
                        modified = (locLogics.onEdit[item].reverse != locLogics.onDevice[item].reverse);
                    }
                }
                // Each cell starts from the index cell's colors, which keep the row's default
                // style, before getEditingInfos adjusts them.
                backColor = row.Cells[0].Style.BackColor;
                foreColor = row.Cells[0].Style.ForeColor;                
                MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled,
                locUiEnabled,
                locDevConf.connected,
                modified,
                locDevConf.accessCodeReg > 0,
                locRequiredLevel,
                locDevConf.accessLevel);
                cell.Style.BackColor = backColor;
                cell.Style.ForeColor = foreColor;
                // A read-only cell also blocks the double-click edit, since CellDoubleClick
                // returns early on read-only cells.
                cell.ReadOnly = !enabled;

                //-----------------------------
                // Colonne Condition
                //-----------------------------
                cell = row.Cells[2];

                // Description of the shown list's resource; it stays empty when there is no
                // condition or no resource at this position.
                string desc = "";
                IResource resource = null;
                if (logic[item] != null)
                {
                    resource = logic[item].resource;
                }
                if (resource != null)
                {
                    desc = resource.description();
                }
                cell.Value = desc;

                //------------------------------------------
                // Recherche Si Modification a afficher -> Ressource
                //------------------------------------------
                modified = logicOnDevice;
                // The resource comparison uses the description strings, so two resources with the
                // same description count as equal.
                if ((!modified) && locDevConf.connected)
                {
                    string currentDesc = "";
                    if (locLogics.onEdit[item] != null)
                    {
                        if (locLogics.onEdit[item].resource == null)
                        {                            
                            Logger.LogError("'this.locLogics.onEdit[item].resource' is null");
                        }
                        else
                        {
                            currentDesc = locLogics.onEdit[item].resource.description();
                        }
                    }
                    string currentDevDesc = "";
                    if (locLogics.onDevice[item] != null)
                    {
                        if (locLogics.onDevice[item].resource == null)
                        {
                            Logger.LogError("this.locLogics.onDevice[item].resource' is null");
                        }
                        else
                        {
                            currentDevDesc = locLogics.onDevice[item].resource.description();
                        }
                    }
                    // An ordinal, case-sensitive comparison: any difference in the two description
                    // texts marks the cell as modified.
                    modified |= (String.Compare(currentDesc, currentDevDesc) != 0);
                }
                // D╕plac╕ ici car il faut connaitre si modified ou pas pour g╕n╕rer le bon message
                string toolTipText = "";
                // In the new-style UI there is no device view, so a changed cell's tooltip shows
                // the localized prefix followed by the device's description instead.
                if (modified && !locOpt_OldStyleUI)
                {
                    if (locLanguages != null)
                    {
                        toolTipText = locLanguages.getMessage("MainForm", "CurrentlyInTheDevice") + " ";
                    }
                    IResource resourceDevice = null;
                    if (locLogics.onDevice[item] != null)
                    {
                        resourceDevice = locLogics.onDevice[item].resource;
                    }
                    if (resourceDevice != null)
                    {
                        toolTipText += resourceDevice.description();
                    }
                }

                // The condition cell gets its own colors from the resource comparison, independent
                // of the inversion cell above.
                backColor = row.Cells[0].Style.BackColor;
                foreColor = row.Cells[0].Style.ForeColor;
                MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled,
                locUiEnabled,
                locDevConf.connected,
                modified,
                locDevConf.accessCodeReg > 0,
                locRequiredLevel,
                locDevConf.accessLevel);
                cell.Style.BackColor = backColor;
                cell.Style.ForeColor = foreColor;
                cell.ReadOnly = !enabled;
                // Met en place le tooltip
                cell.ToolTipText = toolTipText;
            }
            dataGridViewLogic.ResumeLayout();
            // Puts the selection back at the saved row and column after the rebuild.
            dataGridViewLogic.restoreSelectedCell(curRow, curCol);

            // Forces the operator buttons to repaint with the colors assigned above.
            toolStripButtonAnd.Invalidate();
            toolStripButtonOr.Invalidate();
            // Pairs with the disableUpdate call at the start of the rebuild; every early return
            // before that call leaves the counter untouched.
            enableUpdate();
        }

        /// <summary>
        /// All arguments are required: if any reference is null, the call logs an error and keeps
        /// every earlier value.
        /// </summary>
        void IUiManager.assigInfos(DeviceConfiguration devConf, SpecificSettings settings, string settingsTag, Languages languages, ProtectionLevel requiredLevel, object specificObject1, object specificObject2)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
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
                Logger.LogError("specificObject1 is null");
                return;
            }
            if (specificObject2 == null)
            {
                Logger.LogError("specificObject2 is null");
                return;
            }

            this.locDevConf = devConf;
            this.locSettings = settings;
            this.locLanguages = languages;
            // required level to unlock edition
            this.locRequiredLevel = requiredLevel;

            // The first specific object must be the Menus tree for the resource dialog, and the
            // second the AndOrLogics holding both lists; a wrong type throws InvalidCastException.
            this.locResMenu = (Menus)specificObject1;
            this.locLogics = (AndOrLogics)specificObject2;
        }

        void IUiManager.enableUi(bool value)
        {
            // Only stored; it affects colors and enabling the next time updateUI runs.
            this.locUiEnabled = value;
        }

        void IUiManager.enableControls(bool value)
        {
            // Acts at once, but the next updateUI sets the grid's Enabled again from its own
            // rules.
            this.toolStripLogic.Enabled = value;
            this.dataGridViewLogic.Enabled = value;
        }

        void IUiManager.selectItem(AMenu menu, Parameter parameter)
        {
            // nothing to do
        }

        // ------ private methods -----------------
        private void disableUpdate()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Calls nest: each one must be matched by enableUpdate, or handlers stay muted for
            // good.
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

        /// <summary>
        /// Makes the And/Or buttons behave like radio buttons and sets the edited list to AND. The
        /// update counter is held only while the buttons change, so the focus change afterwards is
        /// not muted.
        /// </summary>
        private void onAndSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                // Force toolStripButtonAnd to be checked
                toolStripButtonAnd.Checked = true;
            }
            // Un-check toolStripButtonOr
            toolStripButtonOr.Checked = false;
            enableUpdate();
            // Changes onEdit; the button is enabled only in the PC view.
            locLogics.onEdit.orOperation = false;
            if (onModified != null)
            {
                onModified();
            }
            // Moving focus to the grid takes the pressed look off the toolbar button.
            dataGridViewLogic.Focus();
        }

        private void onOrSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                // Force toolStripButtonOr to be checked
                toolStripButtonOr.Checked = true;
            }
            // Un-check toolStripButtonAnd
            toolStripButtonAnd.Checked = false;
            enableUpdate();
            locLogics.onEdit.orOperation = true;
            if (onModified != null)
            {
                onModified();
            }
            dataGridViewLogic.Focus();
        }

        /// <summary>
        /// Opens the resource dialog for a new condition and, if accepted, puts it into onEdit. The
        /// start and stop events wrap the dialog even when it is cancelled.
        /// </summary>
        private void onAddCondition()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            AndOrCondition condition = new AndOrCondition();
            if (onStartEdit != null)
            {
                onStartEdit("MessageStatus#EditingAndOrLogicCondition");
            }
            bool valid;
            valid = EditCondition(condition);
            if (valid)
            {
                int row = -1;
                // With more than one row the new condition goes just after the current row, unless
                // that row is the last one; e.g. with 4 rows and row 1 current it is inserted at
                // 2, with row 3 current it is appended. With 0 or 1 rows it is always appended.
                if (dataGridViewLogic.Rows.Count > 1)
                {
                    row = dataGridViewLogic.CurrentCell.RowIndex;
                    if (row == (dataGridViewLogic.Rows.Count - 1))
                    {
                        row = -1;
                    }
                    else
                    {
                        row++;
                    }
                }
                if (row < 0)
                {
                    // addCondition and insertCondition return the index of the new condition,
                    // which is then selected.
                    row = locLogics.onEdit.addCondition(condition);
                }
                else
                {
                    row = locLogics.onEdit.insertCondition(row, condition);
                }
                dataGridViewLogic.restoreSelectedCell(row, 0);
            }
            if (onStopEdit != null)
            {
                onStopEdit(valid);
            }

            // Not to see selection cell color
            dataGridViewLogic.Focus();
        }

        private void onRemoveCondition()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Removes the condition at the current grid row from onEdit; the returned index is the
            // row to select next.
            int index = locLogics.onEdit.removeCondition(dataGridViewLogic.CurrentCell.RowIndex);
            // A negative result turns the operator back to AND.
            if (index < 0)
            {
                // Not Enough conditions, inhibe AND/OR logic
                locLogics.onEdit.orOperation = false;
            }
            if (onModified != null)
            {
                onModified();
            }
            // The selection is restored before the grid is rebuilt, so it applies to the rows as
            // they are until the next updateUI.
            dataGridViewLogic.restoreSelectedCell(index, 0);

            // Not to see selection cell color
            dataGridViewLogic.Focus();
        }

        /// <summary>
        /// Forces the PC button to stay checked, clears the device button and redraws at once with
        /// the stored display options.
        /// </summary>
        private void onLogicOnPcSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                // Force toolStripButtonOnPc to be checked
                toolStripButtonOnPc.Checked = true;
            }
            // Un-check toolStripButtonOnDevice
            toolStripButtonOnDevice.Checked = false;
            enableUpdate();
            locOnPc = true;
            ((IUiManager)this).updateUI(locDisplayOptions);
        }

        /// <summary>
        /// Same as the PC case, but it switches the grid to the device list, where adding and
        /// removing are disabled.
        /// </summary>
        private void onLogicOnDeviceSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                // Force toolStripButtonOnDevice to be checked
                toolStripButtonOnDevice.Checked = true;
            }
            // Un-check toolStripButtonOnPc
            toolStripButtonOnPc.Checked = false;
            enableUpdate();
            locOnPc = false;
            ((IUiManager)this).updateUI(locDisplayOptions);
        }

        /// <summary>
        /// Shows SelectResourceForm preset with the condition's current resource; only an accepted
        /// dialog writes the chosen resource back.
        /// </summary>
        private bool EditCondition(AndOrCondition condition)
        {
            if (condition == null)
            {
                Logger.LogError("condition is null");
                return false;
            }
            IResource resource = condition.resource;
            // Affiche la liste de selection
            bool valid = SelectResourceForm.execute(FindForm(), locSettings, locLanguages, locResMenu, ref resource);
            if (valid)
            {
                condition.resource = resource;
            }
            return valid;
        }

        /// <summary>
        /// Sets the condition's inversion from the check box in the given row, treating an empty
        /// (null) cell value as not inverted.
        /// </summary>
        private void ReverseChanged(int rowIndex)
        {
            // Mise ñ jour de l'entrte
            AndOrCondition condition = (AndOrCondition)(dataGridViewLogic.Rows[rowIndex].Tag);
            if (condition == null)
            {
                Logger.LogError("row tag does not contain a resource");
                return;
            }
            DataGridViewCheckBoxCell checkBoxCell = (DataGridViewCheckBoxCell)dataGridViewLogic.Rows[rowIndex].Cells[1];
            if (checkBoxCell.Value == null)
            {
                // La checkbox vient dꞋtre cochꞋe
                condition.reverse = false;
            }
            else
            {
                // La checkbox vient d'╕tre d╕coch╕e
                condition.reverse = (bool)(checkBoxCell.Value);
            }
            if (onModified != null)
            {
                onModified();
            }
        }

        // ------ Designer part -----------------
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStripLogic;
        private System.Windows.Forms.ToolStripButton toolStripButtonAnd;
        private System.Windows.Forms.ToolStripButton toolStripButtonOr;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButtonAddCondition;
        private System.Windows.Forms.ToolStripButton toolStripButtonRemoveCondition;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButtonOnPc;
        private System.Windows.Forms.ToolStripButton toolStripButtonOnDevice;
        /// <summary>
        /// EnhancedDataGridView supplies saveSelectedCell and restoreSelectedCell, which updateUI
        /// and the add/remove code use to keep the selection.
        /// </summary>
        private BoardPrg4.UI.UserControls.EnhancedDataGridView dataGridViewLogic;
        private BoardPrg4.UI.UserControls.EnhancedLabel labelMessage;
        /// <summary>
        /// The column order Index, Inversion, Condition fixes the cell indices 0, 1 and 2 that the
        /// code uses.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Index;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Inversion;
        private System.Windows.Forms.DataGridViewTextBoxColumn Condition;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AndOrLogicManager));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.toolStripLogic = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonAnd = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonOr = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonAddCondition = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRemoveCondition = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonOnPc = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonOnDevice = new System.Windows.Forms.ToolStripButton();
            this.labelMessage = new BoardPrg4.UI.UserControls.EnhancedLabel();
            this.dataGridViewLogic = new BoardPrg4.UI.UserControls.EnhancedDataGridView();
            this.Index = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Inversion = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Condition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStripLogic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLogic)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStripLogic
            // 
            this.toolStripLogic.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.toolStripLogic.AutoSize = false;
            this.toolStripLogic.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripLogic.CanOverflow = false;
            this.toolStripLogic.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripLogic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLogic.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripLogic.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripLogic.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAnd,
            this.toolStripButtonOr,
            this.toolStripSeparator2,
            this.toolStripButtonAddCondition,
            this.toolStripButtonRemoveCondition,
            this.toolStripSeparator3,
            this.toolStripButtonOnPc,
            this.toolStripButtonOnDevice});
            this.toolStripLogic.Location = new System.Drawing.Point(0, 23);
            this.toolStripLogic.Name = "toolStripLogic";
            this.toolStripLogic.Size = new System.Drawing.Size(564, 31);
            this.toolStripLogic.TabIndex = 1;
            this.toolStripLogic.Text = "toolStripLogic";
            // 
            // toolStripButtonAnd
            // 
            this.toolStripButtonAnd.CheckOnClick = true;
            this.toolStripButtonAnd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonAnd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAnd.Name = "toolStripButtonAnd";
            this.toolStripButtonAnd.Size = new System.Drawing.Size(99, 28);
            this.toolStripButtonAnd.Text = "toolStripButtonAnd";
            this.toolStripButtonAnd.CheckedChanged += new System.EventHandler(this.toolStripButtonAnd_CheckedChanged);
            // 
            // toolStripButtonOr
            // 
            this.toolStripButtonOr.CheckOnClick = true;
            this.toolStripButtonOr.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonOr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonOr.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonOr.Name = "toolStripButtonOr";
            this.toolStripButtonOr.Size = new System.Drawing.Size(91, 28);
            this.toolStripButtonOr.Text = "toolStripButtonOr";
            this.toolStripButtonOr.CheckedChanged += new System.EventHandler(this.toolStripButtonOr_CheckedChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonAddCondition
            // 
            this.toolStripButtonAddCondition.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddCondition.Image = global::BoardPrg4.Properties.Resources.image_Add;
            this.toolStripButtonAddCondition.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAddCondition.Name = "toolStripButtonAddCondition";
            this.toolStripButtonAddCondition.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonAddCondition.Text = "toolStripButtonAddCondition";
            this.toolStripButtonAddCondition.Click += new System.EventHandler(this.toolStripButtonAddCondition_Click);
            // 
            // toolStripButtonRemoveCondition
            // 
            this.toolStripButtonRemoveCondition.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRemoveCondition.Image = global::BoardPrg4.Properties.Resources.image_Remove;
            this.toolStripButtonRemoveCondition.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRemoveCondition.Name = "toolStripButtonRemoveCondition";
            this.toolStripButtonRemoveCondition.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonRemoveCondition.Text = "toolStripButtonRemoveCondition";
            this.toolStripButtonRemoveCondition.Click += new System.EventHandler(this.toolStripButtonRemoveCondition_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonOnPc
            // 
            this.toolStripButtonOnPc.Checked = true;
            this.toolStripButtonOnPc.CheckOnClick = true;
            this.toolStripButtonOnPc.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonOnPc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonOnPc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonOnPc.Name = "toolStripButtonOnPc";
            this.toolStripButtonOnPc.Size = new System.Drawing.Size(107, 28);
            this.toolStripButtonOnPc.Text = "toolStripButtonOnPc";
            this.toolStripButtonOnPc.CheckStateChanged += new System.EventHandler(this.toolStripButtonOnPc_CheckStateChanged);
            // 
            // toolStripButtonOnDevice
            // 
            this.toolStripButtonOnDevice.CheckOnClick = true;
            this.toolStripButtonOnDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonOnDevice.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonOnDevice.Image")));
            this.toolStripButtonOnDevice.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonOnDevice.Name = "toolStripButtonOnDevice";
            this.toolStripButtonOnDevice.Size = new System.Drawing.Size(128, 28);
            this.toolStripButtonOnDevice.Text = "toolStripButtonOnDevice";
            this.toolStripButtonOnDevice.CheckStateChanged += new System.EventHandler(this.toolStripButtonOnDevice_CheckStateChanged);
            // 
            // labelMessage
            // 
            this.labelMessage.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMessage.Location = new System.Drawing.Point(0, 0);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(564, 23);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "labelMessage";
            this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dataGridViewLogic
            // 
            this.dataGridViewLogic.AllowUserToAddRows = false;
            this.dataGridViewLogic.AllowUserToDeleteRows = false;
            this.dataGridViewLogic.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.dataGridViewLogic.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewLogic.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewLogic.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewLogic.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewLogic.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewLogic.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Index,
            this.Inversion,
            this.Condition});
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.InactiveCaption;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewLogic.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewLogic.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewLogic.EnableHeadersVisualStyles = false;
            this.dataGridViewLogic.Location = new System.Drawing.Point(0, 54);
            this.dataGridViewLogic.Name = "dataGridViewLogic";
            this.dataGridViewLogic.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewLogic.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewLogic.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewLogic.Size = new System.Drawing.Size(564, 321);
            this.dataGridViewLogic.StandardTab = true;
            this.dataGridViewLogic.TabIndex = 2;
            this.dataGridViewLogic.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLogic_CellContentClick);
            this.dataGridViewLogic.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLogic_CellDoubleClick);
            // 
            // Index
            // 
            this.Index.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Index.HeaderText = "Index";
            this.Index.Name = "Index";
            this.Index.ReadOnly = true;
            this.Index.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Index.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Index.Width = 39;
            // 
            // Inversion
            // 
            this.Inversion.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Inversion.HeaderText = "Inversion";
            this.Inversion.Name = "Inversion";
            this.Inversion.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Inversion.Width = 56;
            // 
            // Condition
            // 
            this.Condition.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Condition.HeaderText = "Condition";
            this.Condition.Name = "Condition";
            this.Condition.ReadOnly = true;
            this.Condition.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // AndOrLogicManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.dataGridViewLogic);
            this.Controls.Add(this.toolStripLogic);
            this.Name = "AndOrLogicManager";
            this.Size = new System.Drawing.Size(564, 378);
            this.toolStripLogic.ResumeLayout(false);
            this.toolStripLogic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLogic)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
