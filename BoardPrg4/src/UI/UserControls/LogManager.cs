/*
 * Shows and edits the record layout of one history log (a Log object): the configurable items
 * stored in each record after the log's fixed items, next to the list of items the device offers.
 * The host first calls assigInfos to supply the device configuration, settings, languages and the
 * Log, then calls updateUI. updateUI fills the record list from the log's edit list (or, in the
 * old-style device view, from its device list), colors every row that differs from the device
 * while connected, and shows the number of configurable items, the record size and the number of
 * records the log memory can hold. The toolbar restores the default layout and adds, replaces or
 * removes an item through the LogItems of the edit list; every change raises onModified. The
 * counter locDisableUpdate mutes the handlers whenever the code itself changes control state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI.UserControls
{
    /// <summary>
    /// Implements Ilocalized for control texts and IUiManager for the host's life cycle. After
    /// close() every guarded entry point only logs an error and returns.
    /// </summary>
    public class LogManager : UserControl, Ilocalized, IUiManager
    {
        /// <summary>
        /// Set once by close(); from then on every guarded method logs and does nothing.
        /// </summary>
        private bool locClosing;

        /// <summary>
        /// Nesting counter: handlers act only while it is zero. Each disableUpdate must be paired
        /// with one enableUpdate.
        /// </summary>
        private int locDisableUpdate;

        /// <summary>
        /// Last options passed to updateUI, kept so that internal refreshes can repeat the call;
        /// only element 0 (old-style UI) is read.
        /// </summary>
        private bool[] locDisplayOptions;

        /// <summary>
        /// Taken from display option 0. When true, the On PC / On Device buttons are shown, and the
        /// On Device view shows the device list with editing disabled.
        /// </summary>
        private bool locOpt_OldStyleUI;

        /// <summary>
        /// Supplies the connected state, access code, access level and the available log items.
        /// It is set only in assigInfos, together with locLog.
        /// </summary>
        private DeviceConfiguration locDevConf;

        private SpecificSettings locSettings;

        private Languages locLanguages;

        /// <summary>
        /// Edit level required for the log; it is passed to MainForm.getEditingInfos with the
        /// device's current access level.
        /// </summary>
        private ProtectionLevel locRequiredLevel;

        /// <summary>
        /// Stored by enableUi and applied on the next updateUI.
        /// </summary>
        private bool locUiEnabled;

        /// <summary>
        /// True shows the edit list and false the device list; it matters only in the old-style UI.
        /// </summary>
        private bool locOnPc;

        /// <summary>
        /// Result of the last updateUI: true when the shown list is the edit list and the user may
        /// change it. The toolbar buttons and the double click on an available item follow it.
        /// </summary>
        private bool locCanEdit;

        /// <summary>
        /// The log this panel edits. It is null until assigInfos runs, and updateUI hides the panel
        /// while it is null.
        /// </summary>
        private Log locLog;

        private const string ERR_OBJECT_CLOSED = "'LogManager' object already closed";

        private IContainer components;
        private ToolTip toolTipLog;
        private ToolStrip toolStripLog;
        private ToolStripButton toolStripButtonDefault;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButtonAdd;
        private ToolStripButton toolStripButtonReplace;
        private ToolStripButton toolStripButtonRemove;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonOnPc;
        private ToolStripButton toolStripButtonOnDevice;
        private Panel panelInfo;
        private Label labelNumItems;
        private Label labelNumItemsValue;
        private Label labelRecordSize;
        private Label labelRecordSizeValue;
        private Label labelRecords;
        private Label labelRecordsValue;
        private GroupBox groupBoxItems;
        private EnhancedDataGridView dataGridViewLogItems;
        private DataGridViewTextBoxColumn columnItemsIndex;
        private DataGridViewTextBoxColumn columnItemsDescription;
        private DataGridViewTextBoxColumn columnItemsSize;
        private GroupBox groupBoxAvailable;
        private EnhancedDataGridView dataGridViewLogAvailable;
        private DataGridViewTextBoxColumn columnAvailableDescription;
        private DataGridViewTextBoxColumn columnAvailableSize;

        /// <summary>
        /// Declared for the host, which wires the same three events on every editor. Changes here
        /// are single steps with no editor left open, so this panel never raises it.
        /// </summary>
        public event MainForm.StartEditDelegate onStartEdit;

        /// <summary>
        /// Declared for the host like onStartEdit; never raised by this panel.
        /// </summary>
        public event MainForm.StopEditDelegate onStopEdit;

        /// <summary>
        /// Raised after each change written into the log's edit list.
        /// </summary>
        public event MainForm.ModifiedDelegate onModified;

        public LogManager()
        {
            locClosing = false;

            // Held at 1 while the designer code sets the initial Checked states, so no setup-time
            // change reaches a handler.
            locDisableUpdate = 1;

            InitializeComponent();

            locDisplayOptions = null;

            locOpt_OldStyleUI = false;

            locDisableUpdate = 0;

            locDevConf = null;

            locSettings = null;

            locLanguages = null;

            locRequiredLevel = ProtectionLevel.None;

            locUiEnabled = true;

            locOnPc = true;

            locCanEdit = false;

            locLog = null;
        }

        /// <summary>
        /// Marks the panel closed and drops its references; a second call only logs. It disposes no
        /// controls, which is left to Dispose.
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

            locLog = null;
        }

        private void toolStripButtonDefault_Click(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogDefault();
        }

        private void toolStripButtonAdd_Click(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogAddItem();
        }

        private void toolStripButtonReplace_Click(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogReplaceItem();
        }

        private void toolStripButtonRemove_Click(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogRemoveItem();
        }

        private void toolStripButtonOnPc_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogOnPcSelected(toolStripButtonOnPc.Checked);
        }

        private void toolStripButtonOnDevice_CheckedChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            onLogOnDeviceSelected(toolStripButtonOnDevice.Checked);
        }

        /// <summary>
        /// Both grids enable or disable the toolbar buttons through their current row.
        /// </summary>
        private void dataGridViewLog_SelectionChanged(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            updateButtons();
        }

        /// <summary>
        /// A double click on an available item adds it like the Add button. Header clicks have
        /// RowIndex -1 and are ignored.
        /// </summary>
        private void dataGridViewLogAvailable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;
            if (e.RowIndex < 0) return;

            if (toolStripButtonAdd.Enabled)
            {
                onLogAddItem();
            }
        }

        /// <summary>
        /// The Delete key on a record item removes it like the Remove button.
        /// </summary>
        private void dataGridViewLogItems_KeyDown(object sender, KeyEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (locDisableUpdate > 0) return;

            if (e.KeyCode == Keys.Delete && toolStripButtonRemove.Enabled)
            {
                e.Handled = true;
                onLogRemoveItem();
            }
        }

        /// <summary>
        /// The available list takes the right half of the space under the info row, the record
        /// list the rest (it is docked to fill).
        /// </summary>
        private void LogManager_Resize(object sender, EventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            groupBoxAvailable.Width = ClientSize.Width / 2;
        }

        /// <summary>
        /// A null languages argument keeps the previous object. Texts load only if some languages
        /// object is known, under the muting counter.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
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
            if (locLanguages == null) return;

            disableUpdate();

            locLanguages.loadControlText("Log", "", "LogManager", this);

            enableUpdate();
        }

        /// <summary>
        /// Stores the column widths of both grids under the given tag; loadSettings restores them
        /// with the same tag.
        /// </summary>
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
            if (locSettings == null) return;

            locSettings.saveDataGridViewColWidths(dataGridViewLogItems, tag);
            locSettings.saveDataGridViewColWidths(dataGridViewLogAvailable, tag);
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
            if (locSettings == null) return;

            disableUpdate();
            locSettings.loadDataGridViewColWidths(dataGridViewLogItems, tag);
            locSettings.loadDataGridViewColWidths(dataGridViewLogAvailable, tag);
            enableUpdate();
        }

        void IUiManager.setVisible(bool value)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            Visible = value;
        }

        /// <summary>
        /// Rebuilds every control from the Log. The record list shows the edit list unless the
        /// old-style UI is on the device view; in the new-style UI, while connected, it has as many
        /// rows as the longer of the edit and device lists, so items that exist only on the device
        /// still appear. A row differs when the two lists hold different items at that position
        /// (only while connected), and its device item goes into the tooltip in the new-style UI.
        /// </summary>
        void IUiManager.updateUI(bool[] displayOptions)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // Options are stored before the visibility check, so a hidden panel still uses them
            // once it is shown and refreshed.
            locDisplayOptions = displayOptions;

            if (locDisplayOptions != null && locDisplayOptions.Length > 0)
            {
                if (locOpt_OldStyleUI != locDisplayOptions[(int)AllDisplayOptions.PROJECT])
                {
                    locOpt_OldStyleUI = locDisplayOptions[(int)AllDisplayOptions.PROJECT];
                }
            }

            if (!Visible)
            {
                return;
            }
            // locLog is set only together with locDevConf, so past this check locDevConf is usable
            // as well.
            if (locLog == null)
            {
                Visible = false;
                Logger.LogError("'locLog' is null");
                return;
            }
            if (locDisableUpdate > 0) return;

            disableUpdate();

            toolStripButtonOnPc.Visible = locOpt_OldStyleUI;
            toolStripButtonOnDevice.Visible = locOpt_OldStyleUI;
            toolStripButtonOnPc.Checked = locOnPc;
            toolStripButtonOnDevice.Checked = !locOnPc;

            bool connected = locDevConf.connected;
            bool isDeviceProtected = locDevConf.accessCodeReg > 0;

            // Edit list normally, device list only on the old-style device view.
            bool showEdit = locOnPc || !locOpt_OldStyleUI;
            LogItems onEdit = locLog.onEdit;
            LogItems onDevice = locLog.onDevice;
            LogItems shown = showEdit ? onEdit : onDevice;

            string deviceInfo = "";
            if (locLanguages != null) deviceInfo = locLanguages.getMessage("MainForm", "CurrentlyInTheDevice") + " ";

            // This first call is used only for its enabled result (UI enabled, access code and
            // protection level).
            Color backColor = SystemColors.Control;
            Color foreColor = SystemColors.ControlText;
            bool enabled;
            MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, connected,
                false, isDeviceProtected, locRequiredLevel, locDevConf.accessLevel);
            locCanEdit = showEdit && enabled;

            // Info row: configurable items, record size and number of records, each compared
            // with the device list.
            int maxItems = locLog.configurableItemsPerRecord;
            string shownText = shown.Count.ToString() + " / " + maxItems.ToString();
            string deviceText = onDevice.Count.ToString() + " / " + maxItems.ToString();
            setInfoLabel(labelNumItemsValue, shownText, onEdit.Count != onDevice.Count, deviceText, deviceInfo);

            shownText = getRecordSize(shown).ToString();
            deviceText = getRecordSize(onDevice).ToString();
            setInfoLabel(labelRecordSizeValue, shownText, getRecordSize(onEdit) != getRecordSize(onDevice), deviceText, deviceInfo);

            int editRecords = onEdit.getCapacity(locLog.maxSize, locLog.blockSize, locLog.fixedItemsSize);
            int deviceRecords = onDevice.getCapacity(locLog.maxSize, locLog.blockSize, locLog.fixedItemsSize);
            shownText = (showEdit ? editRecords : deviceRecords).ToString();
            setInfoLabel(labelRecordsValue, shownText, editRecords != deviceRecords, deviceRecords.ToString(), deviceInfo);

            // Record list.
            int selectedRow;
            int selectedCol;
            dataGridViewLogItems.saveSelectedCell(out selectedRow, out selectedCol);
            dataGridViewLogItems.SuspendLayout();
            dataGridViewLogItems.Rows.Clear();
            int rows = shown.Count;
            if (!locOpt_OldStyleUI && connected)
            {
                rows = Math.Max(onEdit.Count, onDevice.Count);
            }
            for (int pos = 0; pos < rows; pos++)
            {
                dataGridViewLogItems.Rows.Add();
                DataGridViewRow row = dataGridViewLogItems.Rows[dataGridViewLogItems.Rows.Count - 1];
                LogItem item = (pos < shown.Count) ? shown[pos] : null;
                row.Tag = item;

                // The index is the position among the configurable items, 1-based.
                row.Cells[0].Value = (pos + 1).ToString("00");
                row.Cells[1].Value = (item != null) ? getItemDescription(item) : "";
                row.Cells[2].Value = (item != null) ? item.sizeInBytes.ToString() : "";

                bool different = false;
                if (connected)
                {
                    if (pos >= onEdit.Count || pos >= onDevice.Count)
                    {
                        different = true;
                    }
                    else
                    {
                        different = !onEdit[pos].isEqualTo(onDevice[pos]);
                    }
                }
                string toolTipText = "";
                if (different && !locOpt_OldStyleUI)
                {
                    toolTipText = deviceInfo + ((pos < onDevice.Count) ? getItemDescription(onDevice[pos]) : "-");
                }

                for (int col = 1; col < row.Cells.Count; col++)
                {
                    backColor = row.Cells[0].Style.BackColor;
                    foreColor = row.Cells[0].Style.ForeColor;
                    MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, connected,
                        different, isDeviceProtected, locRequiredLevel, locDevConf.accessLevel);
                    row.Cells[col].Style.BackColor = backColor;
                    row.Cells[col].Style.ForeColor = foreColor;
                    row.Cells[col].ToolTipText = toolTipText;
                }
            }
            dataGridViewLogItems.ResumeLayout();
            dataGridViewLogItems.restoreSelectedCell(selectedRow, selectedCol);

            // Available items: those after the log's fixed items, which the log keeps at the head
            // of the available list.
            dataGridViewLogAvailable.saveSelectedCell(out selectedRow, out selectedCol);
            dataGridViewLogAvailable.SuspendLayout();
            dataGridViewLogAvailable.Rows.Clear();
            LogItems available = (locDevConf.logs != null) ? locDevConf.logs.availableItems : null;
            if (available != null)
            {
                for (int i = locLog.fixedItemsPerRecord; i < available.Count; i++)
                {
                    LogItem item = available[i];
                    dataGridViewLogAvailable.Rows.Add();
                    DataGridViewRow row = dataGridViewLogAvailable.Rows[dataGridViewLogAvailable.Rows.Count - 1];
                    row.Tag = item;
                    row.Cells[0].Value = getItemDescription(item);
                    row.Cells[1].Value = item.sizeInBytes.ToString();
                }
            }
            dataGridViewLogAvailable.ResumeLayout();
            dataGridViewLogAvailable.restoreSelectedCell(selectedRow, selectedCol);
            dataGridViewLogAvailable.Enabled = locCanEdit;

            updateButtons();

            enableUpdate();
        }

        /// <summary>
        /// Must run before updateUI. Any null among the checked arguments aborts without changing
        /// state. specificObject2 must be the Log, or the cast throws; specificObject1 (the logs
        /// menu) is not needed here.
        /// </summary>
        void IUiManager.assigInfos(DeviceConfiguration devConf, SpecificSettings settings, string settingsTag,
            Languages languages, ProtectionLevel requiredLevel, object specificObject1, object specificObject2)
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
            if (specificObject2 == null)
            {
                Logger.LogError("specificObject2 is null");
                return;
            }

            locDevConf = devConf;

            locSettings = settings;

            locLanguages = languages;

            locRequiredLevel = requiredLevel;

            locLog = (Log)specificObject2;
        }

        /// <summary>
        /// Only stores the flag; updateUI applies it.
        /// </summary>
        void IUiManager.enableUi(bool value)
        {
            locUiEnabled = value;
        }

        /// <summary>
        /// Turns all inputs on or off together while the host runs an edit elsewhere.
        /// </summary>
        void IUiManager.enableControls(bool value)
        {
            toolStripLog.Enabled = value;
            dataGridViewLogItems.Enabled = value;
            dataGridViewLogAvailable.Enabled = value && locCanEdit;
        }

        /// <summary>
        /// A log has no parameters to select.
        /// </summary>
        void IUiManager.selectItem(AMenu menu, Parameter parameter)
        {
        }

        private void disableUpdate()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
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
        /// The item's localized description, or its code name when the language file has none.
        /// </summary>
        private static string getItemDescription(LogItem item)
        {
            string text = item.localizedDescription;
            if (text == null || text.Trim().Length == 0)
            {
                text = item.codeName;
            }
            return text;
        }

        /// <summary>
        /// Bytes of one record: the fixed items plus the given configurable items.
        /// </summary>
        private int getRecordSize(LogItems items)
        {
            int size = locLog.fixedItemsSize;
            foreach (LogItem item in items)
            {
                size += item.sizeInBytes;
            }
            return size;
        }

        /// <summary>
        /// Shows a value of the info row, colored like a grid cell when it differs from the device
        /// (only while connected), with the device value in the tooltip in the new-style UI.
        /// </summary>
        private void setInfoLabel(Label label, string text, bool different, string deviceText, string deviceInfo)
        {
            different = different && locDevConf.connected;
            Color backColor = SystemColors.Window;
            Color foreColor = SystemColors.WindowText;
            bool enabled;
            MainForm.getEditingInfos(ref backColor, ref foreColor, out enabled, locUiEnabled, locDevConf.connected,
                different, locDevConf.accessCodeReg > 0, locRequiredLevel, locDevConf.accessLevel);
            label.BackColor = backColor;
            label.ForeColor = foreColor;
            label.Text = text;
            string toolTipText = "";
            if (different && !locOpt_OldStyleUI)
            {
                toolTipText = deviceInfo + deviceText;
            }
            toolTipLog.SetToolTip(label, toolTipText);
        }

        /// <summary>
        /// Row of the record list that holds an edit item, or -1.
        /// </summary>
        private int getSelectedItemIndex()
        {
            if (locLog == null) return -1;
            DataGridViewCell cell = dataGridViewLogItems.CurrentCell;
            if (cell == null) return -1;
            int index = cell.RowIndex;
            if (index < 0 || index >= locLog.onEdit.Count) return -1;
            return index;
        }

        /// <summary>
        /// The available item of the current row of the available list, or null.
        /// </summary>
        private LogItem getSelectedAvailableItem()
        {
            DataGridViewCell cell = dataGridViewLogAvailable.CurrentCell;
            if (cell == null) return null;
            if (cell.RowIndex < 0) return null;
            return dataGridViewLogAvailable.Rows[cell.RowIndex].Tag as LogItem;
        }

        /// <summary>
        /// Default needs only an editable view. Add also needs an available item and room in the
        /// record (configurableItemsPerRecord); Replace and Remove need a record item selected.
        /// </summary>
        private void updateButtons()
        {
            if (locLog == null)
            {
                toolStripButtonDefault.Enabled = false;
                toolStripButtonAdd.Enabled = false;
                toolStripButtonReplace.Enabled = false;
                toolStripButtonRemove.Enabled = false;
                return;
            }
            int selectedIndex = getSelectedItemIndex();
            LogItem availableItem = getSelectedAvailableItem();
            toolStripButtonDefault.Enabled = locCanEdit;
            toolStripButtonAdd.Enabled = locCanEdit && availableItem != null
                && locLog.onEdit.Count < locLog.configurableItemsPerRecord;
            toolStripButtonReplace.Enabled = locCanEdit && availableItem != null && selectedIndex >= 0;
            toolStripButtonRemove.Enabled = locCanEdit && selectedIndex >= 0;
        }

        /// <summary>
        /// Reports the change, redraws the panel and selects the given row of the record list.
        /// </summary>
        private void afterChange(int rowToSelect)
        {
            onModified?.Invoke();

            ((IUiManager)this).updateUI(locDisplayOptions);

            disableUpdate();
            dataGridViewLogItems.restoreSelectedCell(rowToSelect, 1);
            enableUpdate();
            updateButtons();

            dataGridViewLogItems.Focus();
        }

        /// <summary>
        /// Restores the log's default record layout through IValue.
        /// </summary>
        private void onLogDefault()
        {
            if (locLog == null || !locCanEdit) return;

            ((IValue)locLog).setToDefaultValue(locDevConf);

            afterChange(0);
        }

        /// <summary>
        /// Inserts the selected available item after the selected record item, or appends it when
        /// no record item is selected. Nothing happens when the record is full.
        /// </summary>
        private void onLogAddItem()
        {
            if (locLog == null || !locCanEdit) return;
            LogItem item = getSelectedAvailableItem();
            if (item == null) return;
            LogItems onEdit = locLog.onEdit;
            if (onEdit.Count >= locLog.configurableItemsPerRecord) return;

            int index = getSelectedItemIndex();
            if (index >= 0)
            {
                index++;
                onEdit.Insert(index, item);
            }
            else
            {
                onEdit.Add(item);
                index = onEdit.Count - 1;
            }

            afterChange(index);
        }

        /// <summary>
        /// Puts the selected available item in place of the selected record item.
        /// </summary>
        private void onLogReplaceItem()
        {
            if (locLog == null || !locCanEdit) return;
            LogItem item = getSelectedAvailableItem();
            if (item == null) return;
            int index = getSelectedItemIndex();
            if (index < 0) return;

            locLog.onEdit.ReplaceAt(index, item);

            afterChange(index);
        }

        /// <summary>
        /// Removes the selected record item; the row that takes its place stays selected.
        /// </summary>
        private void onLogRemoveItem()
        {
            if (locLog == null || !locCanEdit) return;
            int index = getSelectedItemIndex();
            if (index < 0) return;

            locLog.onEdit.RemoveAt(index);

            afterChange(index);
        }

        /// <summary>
        /// Makes the two view buttons behave like radio buttons, then switches the view and redraws.
        /// </summary>
        private void onLogOnPcSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                toolStripButtonOnPc.Checked = true;
            }
            toolStripButtonOnDevice.Checked = false;
            enableUpdate();

            locOnPc = true;

            ((IUiManager)this).updateUI(locDisplayOptions);
        }

        private void onLogOnDeviceSelected(bool isChecked)
        {
            disableUpdate();
            if (!isChecked)
            {
                toolStripButtonOnDevice.Checked = true;
            }
            toolStripButtonOnPc.Checked = false;
            enableUpdate();

            locOnPc = false;

            ((IUiManager)this).updateUI(locDisplayOptions);
        }

        /// <summary>
        /// Disposes the designer components; close() is separate and disposes nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: toolbar and info row on top, the available list docked right (half the
        /// width, see LogManager_Resize) and the record list filling the rest. Both grids are
        /// read-only with whole-row selection.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle availableColumnHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle availableDefaultCellStyle = new DataGridViewCellStyle();
            toolTipLog = new ToolTip(components);
            toolStripLog = new ToolStrip();
            toolStripButtonDefault = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripButtonAdd = new ToolStripButton();
            toolStripButtonReplace = new ToolStripButton();
            toolStripButtonRemove = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripButtonOnPc = new ToolStripButton();
            toolStripButtonOnDevice = new ToolStripButton();
            panelInfo = new Panel();
            labelNumItems = new Label();
            labelNumItemsValue = new Label();
            labelRecordSize = new Label();
            labelRecordSizeValue = new Label();
            labelRecords = new Label();
            labelRecordsValue = new Label();
            groupBoxItems = new GroupBox();
            dataGridViewLogItems = new EnhancedDataGridView();
            columnItemsIndex = new DataGridViewTextBoxColumn();
            columnItemsDescription = new DataGridViewTextBoxColumn();
            columnItemsSize = new DataGridViewTextBoxColumn();
            groupBoxAvailable = new GroupBox();
            dataGridViewLogAvailable = new EnhancedDataGridView();
            columnAvailableDescription = new DataGridViewTextBoxColumn();
            columnAvailableSize = new DataGridViewTextBoxColumn();
            toolStripLog.SuspendLayout();
            panelInfo.SuspendLayout();
            groupBoxItems.SuspendLayout();
            ((ISupportInitialize)dataGridViewLogItems).BeginInit();
            groupBoxAvailable.SuspendLayout();
            ((ISupportInitialize)dataGridViewLogAvailable).BeginInit();
            SuspendLayout();
            //
            // toolStripLog
            //
            toolStripLog.BackColor = SystemColors.Control;
            toolStripLog.GripStyle = ToolStripGripStyle.Hidden;
            toolStripLog.Items.AddRange(new ToolStripItem[] {
                toolStripButtonDefault,
                toolStripSeparator1,
                toolStripButtonAdd,
                toolStripButtonReplace,
                toolStripButtonRemove,
                toolStripSeparator2,
                toolStripButtonOnPc,
                toolStripButtonOnDevice});
            toolStripLog.Location = new Point(0, 0);
            toolStripLog.Name = "toolStripLog";
            toolStripLog.Size = new Size(560, 25);
            toolStripLog.TabIndex = 0;
            toolStripLog.Text = "toolStripLog";
            //
            // toolStripButtonDefault
            //
            toolStripButtonDefault.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonDefault.Name = "toolStripButtonDefault";
            toolStripButtonDefault.Size = new Size(49, 22);
            toolStripButtonDefault.Text = "Default";
            toolStripButtonDefault.Click += toolStripButtonDefault_Click;
            //
            // toolStripSeparator1
            //
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 25);
            //
            // toolStripButtonAdd
            //
            toolStripButtonAdd.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonAdd.Name = "toolStripButtonAdd";
            toolStripButtonAdd.Size = new Size(33, 22);
            toolStripButtonAdd.Text = "Add";
            toolStripButtonAdd.Click += toolStripButtonAdd_Click;
            //
            // toolStripButtonReplace
            //
            toolStripButtonReplace.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonReplace.Name = "toolStripButtonReplace";
            toolStripButtonReplace.Size = new Size(52, 22);
            toolStripButtonReplace.Text = "Replace";
            toolStripButtonReplace.Click += toolStripButtonReplace_Click;
            //
            // toolStripButtonRemove
            //
            toolStripButtonRemove.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonRemove.Name = "toolStripButtonRemove";
            toolStripButtonRemove.Size = new Size(54, 22);
            toolStripButtonRemove.Text = "Remove";
            toolStripButtonRemove.Click += toolStripButtonRemove_Click;
            //
            // toolStripSeparator2
            //
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 25);
            //
            // toolStripButtonOnPc
            //
            toolStripButtonOnPc.Checked = true;
            toolStripButtonOnPc.CheckOnClick = true;
            toolStripButtonOnPc.CheckState = CheckState.Checked;
            toolStripButtonOnPc.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonOnPc.Name = "toolStripButtonOnPc";
            toolStripButtonOnPc.Size = new Size(43, 22);
            toolStripButtonOnPc.Text = "On PC";
            toolStripButtonOnPc.CheckedChanged += toolStripButtonOnPc_CheckedChanged;
            //
            // toolStripButtonOnDevice
            //
            toolStripButtonOnDevice.CheckOnClick = true;
            toolStripButtonOnDevice.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripButtonOnDevice.Name = "toolStripButtonOnDevice";
            toolStripButtonOnDevice.Size = new Size(65, 22);
            toolStripButtonOnDevice.Text = "On device";
            toolStripButtonOnDevice.CheckedChanged += toolStripButtonOnDevice_CheckedChanged;
            //
            // panelInfo
            //
            panelInfo.Controls.Add(labelNumItems);
            panelInfo.Controls.Add(labelNumItemsValue);
            panelInfo.Controls.Add(labelRecordSize);
            panelInfo.Controls.Add(labelRecordSizeValue);
            panelInfo.Controls.Add(labelRecords);
            panelInfo.Controls.Add(labelRecordsValue);
            panelInfo.Dock = DockStyle.Top;
            panelInfo.Location = new Point(0, 25);
            panelInfo.Name = "panelInfo";
            panelInfo.Size = new Size(560, 28);
            panelInfo.TabIndex = 1;
            //
            // labelNumItems
            //
            labelNumItems.Location = new Point(3, 4);
            labelNumItems.Name = "labelNumItems";
            labelNumItems.Size = new Size(104, 20);
            labelNumItems.TabIndex = 0;
            labelNumItems.Text = "labelNumItems";
            labelNumItems.TextAlign = ContentAlignment.MiddleRight;
            //
            // labelNumItemsValue
            //
            labelNumItemsValue.BorderStyle = BorderStyle.Fixed3D;
            labelNumItemsValue.Location = new Point(110, 4);
            labelNumItemsValue.Name = "labelNumItemsValue";
            labelNumItemsValue.Size = new Size(64, 20);
            labelNumItemsValue.TabIndex = 1;
            labelNumItemsValue.TextAlign = ContentAlignment.MiddleCenter;
            //
            // labelRecordSize
            //
            labelRecordSize.Location = new Point(180, 4);
            labelRecordSize.Name = "labelRecordSize";
            labelRecordSize.Size = new Size(110, 20);
            labelRecordSize.TabIndex = 2;
            labelRecordSize.Text = "labelRecordSize";
            labelRecordSize.TextAlign = ContentAlignment.MiddleRight;
            //
            // labelRecordSizeValue
            //
            labelRecordSizeValue.BorderStyle = BorderStyle.Fixed3D;
            labelRecordSizeValue.Location = new Point(293, 4);
            labelRecordSizeValue.Name = "labelRecordSizeValue";
            labelRecordSizeValue.Size = new Size(64, 20);
            labelRecordSizeValue.TabIndex = 3;
            labelRecordSizeValue.TextAlign = ContentAlignment.MiddleCenter;
            //
            // labelRecords
            //
            labelRecords.Location = new Point(363, 4);
            labelRecords.Name = "labelRecords";
            labelRecords.Size = new Size(110, 20);
            labelRecords.TabIndex = 4;
            labelRecords.Text = "labelRecords";
            labelRecords.TextAlign = ContentAlignment.MiddleRight;
            //
            // labelRecordsValue
            //
            labelRecordsValue.BorderStyle = BorderStyle.Fixed3D;
            labelRecordsValue.Location = new Point(476, 4);
            labelRecordsValue.Name = "labelRecordsValue";
            labelRecordsValue.Size = new Size(64, 20);
            labelRecordsValue.TabIndex = 5;
            labelRecordsValue.TextAlign = ContentAlignment.MiddleCenter;
            //
            // groupBoxItems
            //
            groupBoxItems.Controls.Add(dataGridViewLogItems);
            groupBoxItems.Dock = DockStyle.Fill;
            groupBoxItems.Location = new Point(0, 53);
            groupBoxItems.Name = "groupBoxItems";
            groupBoxItems.Size = new Size(280, 283);
            groupBoxItems.TabIndex = 2;
            groupBoxItems.TabStop = false;
            groupBoxItems.Text = "groupBoxItems";
            //
            // dataGridViewLogItems
            //
            dataGridViewLogItems.AllowUserToAddRows = false;
            dataGridViewLogItems.AllowUserToDeleteRows = false;
            dataGridViewLogItems.AllowUserToResizeRows = false;
            dataGridViewLogItems.BackgroundColor = SystemColors.Control;
            columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            columnHeadersCellStyle.BackColor = SystemColors.Control;
            columnHeadersCellStyle.ForeColor = SystemColors.ControlText;
            columnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
            dataGridViewLogItems.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            dataGridViewLogItems.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewLogItems.Columns.AddRange(new DataGridViewColumn[] {
                columnItemsIndex,
                columnItemsDescription,
                columnItemsSize});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.InactiveCaption;
            defaultCellStyle.SelectionForeColor = SystemColors.InactiveCaptionText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            dataGridViewLogItems.DefaultCellStyle = defaultCellStyle;
            dataGridViewLogItems.Dock = DockStyle.Fill;
            dataGridViewLogItems.EditMode = DataGridViewEditMode.EditProgrammatically;
            dataGridViewLogItems.EnableHeadersVisualStyles = false;
            dataGridViewLogItems.Location = new Point(3, 16);
            dataGridViewLogItems.MultiSelect = false;
            dataGridViewLogItems.Name = "dataGridViewLogItems";
            dataGridViewLogItems.ReadOnly = true;
            dataGridViewLogItems.RowHeadersVisible = false;
            dataGridViewLogItems.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewLogItems.Size = new Size(274, 264);
            dataGridViewLogItems.TabIndex = 0;
            dataGridViewLogItems.SelectionChanged += dataGridViewLog_SelectionChanged;
            dataGridViewLogItems.KeyDown += dataGridViewLogItems_KeyDown;
            //
            // columnItemsIndex
            //
            columnItemsIndex.HeaderText = "#";
            columnItemsIndex.Name = "Index";
            columnItemsIndex.ReadOnly = true;
            columnItemsIndex.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnItemsIndex.Width = 40;
            //
            // columnItemsDescription
            //
            columnItemsDescription.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            columnItemsDescription.HeaderText = "Description";
            columnItemsDescription.Name = "Description";
            columnItemsDescription.ReadOnly = true;
            columnItemsDescription.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // columnItemsSize
            //
            columnItemsSize.HeaderText = "Bytes";
            columnItemsSize.Name = "Size";
            columnItemsSize.ReadOnly = true;
            columnItemsSize.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnItemsSize.Width = 50;
            //
            // groupBoxAvailable
            //
            groupBoxAvailable.Controls.Add(dataGridViewLogAvailable);
            groupBoxAvailable.Dock = DockStyle.Right;
            groupBoxAvailable.Location = new Point(280, 53);
            groupBoxAvailable.Name = "groupBoxAvailable";
            groupBoxAvailable.Size = new Size(280, 283);
            groupBoxAvailable.TabIndex = 3;
            groupBoxAvailable.TabStop = false;
            groupBoxAvailable.Text = "groupBoxAvailable";
            //
            // dataGridViewLogAvailable
            //
            dataGridViewLogAvailable.AllowUserToAddRows = false;
            dataGridViewLogAvailable.AllowUserToDeleteRows = false;
            dataGridViewLogAvailable.AllowUserToResizeRows = false;
            dataGridViewLogAvailable.BackgroundColor = SystemColors.Control;
            availableColumnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            availableColumnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            availableColumnHeadersCellStyle.BackColor = SystemColors.Control;
            availableColumnHeadersCellStyle.ForeColor = SystemColors.ControlText;
            availableColumnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
            dataGridViewLogAvailable.ColumnHeadersDefaultCellStyle = availableColumnHeadersCellStyle;
            dataGridViewLogAvailable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewLogAvailable.Columns.AddRange(new DataGridViewColumn[] {
                columnAvailableDescription,
                columnAvailableSize});
            availableDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            availableDefaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            availableDefaultCellStyle.BackColor = SystemColors.Window;
            availableDefaultCellStyle.ForeColor = SystemColors.ControlText;
            availableDefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            availableDefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            availableDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            dataGridViewLogAvailable.DefaultCellStyle = availableDefaultCellStyle;
            dataGridViewLogAvailable.Dock = DockStyle.Fill;
            dataGridViewLogAvailable.EditMode = DataGridViewEditMode.EditProgrammatically;
            dataGridViewLogAvailable.EnableHeadersVisualStyles = false;
            dataGridViewLogAvailable.Location = new Point(3, 16);
            dataGridViewLogAvailable.MultiSelect = false;
            dataGridViewLogAvailable.Name = "dataGridViewLogAvailable";
            dataGridViewLogAvailable.ReadOnly = true;
            dataGridViewLogAvailable.RowHeadersVisible = false;
            dataGridViewLogAvailable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewLogAvailable.Size = new Size(274, 264);
            dataGridViewLogAvailable.TabIndex = 0;
            dataGridViewLogAvailable.SelectionChanged += dataGridViewLog_SelectionChanged;
            dataGridViewLogAvailable.CellDoubleClick += dataGridViewLogAvailable_CellDoubleClick;
            //
            // columnAvailableDescription
            //
            columnAvailableDescription.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            columnAvailableDescription.HeaderText = "Description";
            columnAvailableDescription.Name = "Description";
            columnAvailableDescription.ReadOnly = true;
            columnAvailableDescription.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // columnAvailableSize
            //
            columnAvailableSize.HeaderText = "Bytes";
            columnAvailableSize.Name = "Size";
            columnAvailableSize.ReadOnly = true;
            columnAvailableSize.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnAvailableSize.Width = 50;
            //
            // LogManager
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBoxItems);
            Controls.Add(groupBoxAvailable);
            Controls.Add(panelInfo);
            Controls.Add(toolStripLog);
            Name = "LogManager";
            Size = new Size(560, 336);
            Visible = false;
            Resize += LogManager_Resize;
            toolStripLog.ResumeLayout(false);
            toolStripLog.PerformLayout();
            panelInfo.ResumeLayout(false);
            groupBoxItems.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewLogItems).EndInit();
            groupBoxAvailable.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewLogAvailable).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
