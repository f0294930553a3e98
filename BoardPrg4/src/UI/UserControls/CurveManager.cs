/*
 * Shows one sensor conversion curve as an editable point table, with unit, decimals and
 * sensor-name fields and a drawn graph, and writes user edits back into the curve being edited.
 * The host supplies the device configuration, languages and a Curves pair through assigInfos, then
 * calls updateUI to rebuild every control from that data. Toolbar actions, file loads and text-box
 * edits change the onEdit curve and raise onModified, while grid cells are edited through a popup
 * NumericParameter whose callbacks report back here. A nesting counter makes handlers and repaints
 * ignore changes the code makes itself, and a closed flag makes every handler log and return once
 * close has run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI.UserControls {
	/// <summary>
	/// Implements Ilocalized and IUiManager explicitly, so the host reaches the refresh, settings
	/// and language members only through those interfaces.
	/// </summary>
	public class CurveManager : UserControl, Ilocalized, IUiManager {
		private bool locClosing;
		/// <summary>
		/// Nesting counter: each disableUpdate adds one and each enableUpdate removes one. While it
		/// is above zero, the paint handler, updateUI and the two view toggles do nothing, so
		/// control changes made by the code do not feed back into it.
		/// </summary>
		private int locDisableUpdate;
		/// <summary>
		/// Options handed to updateUI. Only element 0 is read, as the old-style UI flag, and the
		/// array is kept so the view toggles can re-run updateUI with it.
		/// </summary>
		private bool[] locDisplayOptions;
		/// <summary>
		/// When true, the on-PC and on-device buttons are shown and the device curve can be viewed.
		/// When false, the grid merges both curves and shows device values in tooltips.
		/// </summary>
		private bool locOpt_OldStyleUI;
		private DeviceConfiguration locDevConf;
		private SpecificSettings locSettings;
		private Languages locLanguages;
		private ProtectionLevel locRequiredLevel;
		private bool locUiEnabled;
		/// <summary>
		/// True while the on-PC view is selected; editing is only allowed in that view.
		/// </summary>
		private bool locOnPc;
		/// <summary>
		/// Holds the onEdit curve, which all edits change, and the onDevice curve, which is used
		/// for comparison and for the device view.
		/// </summary>
		private Curves locCurves;
		private const string ERR_OBJECT_CLOSED = "'CurveManager' object already closed";
		private System.ComponentModel.IContainer components = null;
		private ToolStrip toolStripCurve;
		private ToolStripButton toolStripButtonNew;
		private ToolStripButton toolStripButtonOpen;
		private ToolStripButton toolStripButtonSave;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton toolStripButtonAddPoint;
		private ToolStripButton toolStripButtonRemovePoint;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripButton toolStripButtonOnPc;
		private ToolStripButton toolStripButtonOnDevice;
		private EnhancedDataGridView dataGridViewCurve;
		private DataGridViewTextBoxColumn Index;
		private DataGridViewTextBoxColumn Original;
		private DataGridViewTextBoxColumn Converted;
		private EnhancedTextBox textBoxDecimals;
		private Label labelDecimals;
		private EnhancedTextBox textBoxUnit;
		private Label labelUnit;
		private EnhancedTextBox textBoxSensor;
		private Label labelSensor;
		private Panel panelCurveGraph;
		private SplitContainer splitContainerCurve;
		public event MainForm.StartEditDelegate onStartEdit;
		public event MainForm.StopEditDelegate onStopEdit;
		public event MainForm.ModifiedDelegate onModified;

		public CurveManager() {
			this.locClosing = false;
			// The counter is raised around InitializeComponent so the CheckedChanged event fired
			// when the designer checks the on-PC button is ignored.
			this.locDisableUpdate = 1;
			this.InitializeComponent();
			this.locDisableUpdate = 0;
			this.locDisplayOptions = null;
			this.locOpt_OldStyleUI = false;
			this.locDevConf = null;
			this.locSettings = null;
			this.locLanguages = null;
			this.locRequiredLevel = ProtectionLevel.None;
			this.locUiEnabled = true;
			// Matches the on-PC button, which starts checked.
			this.locOnPc = true;
			this.locCurves = null;
		}

		/// <summary>
		/// Marks the control closed and drops its references. A second call only logs an error, and
		/// every later handler call logs and returns without touching the dropped fields.
		/// </summary>
		public void close() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.locClosing = true;
			this.locDisplayOptions = null;
			this.locDevConf = null;
			this.locSettings = null;
			this.locLanguages = null;
			this.locCurves = null;
		}

		private void toolStripButtonNew_Click(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.onCurveNew();
		}

		private void toolStripButtonOpen_Click(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.onCurveOpen();
		}

		private void toolStripButtonSave_Click(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.onCurveSave();
		}

		private void toolStripButtonAddPoint_Click(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.onCurveAddPoint();
		}

		private void toolStripButtonRemovePoint_Click(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.onCurveRemovePoint();
		}

		/// <summary>
		/// Both view buttons check on click, so this runs on every Checked change, including the
		/// ones the selection methods make themselves. The counter check stops those from
		/// recursing.
		/// </summary>
		private void toolStripButtonOnPc_CheckedChanged(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(this.locDisableUpdate > 0) {
				return;
			}
			this.onCurveOnPcSelected(this.toolStripButtonOnPc.Checked);
		}

		/// <summary>
		/// Despite its name, this handler is wired to CheckedChanged of the on-device button,
		/// mirroring the on-PC handler.
		/// </summary>
		private void toolStripButtonOnDevice_Click(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(this.locDisableUpdate > 0) {
				return;
			}
			this.onCurveOnDeviceSelected(this.toolStripButtonOnDevice.Checked);
		}

		/// <summary>
		/// Paint requests that arrive while the counter is raised are dropped, so the graph is
		/// drawn only outside a refresh.
		/// </summary>
		private void panelCurveGraph_Paint(object sender, PaintEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(this.locDisableUpdate > 0) {
				return;
			}
			this.drawCurveGraph(e);
		}

		/// <summary>
		/// A double-click opens the popup editor on an editable cell. Header clicks have RowIndex
		/// -1 and are ignored.
		/// </summary>
		private void dataGridViewCurve_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(e.RowIndex < 0) {
				return;
			}
			DataGridViewCell vCell = this.dataGridViewCurve.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if(vCell.ReadOnly) {
				return;
			}
			this.StartEdit(vCell, null);
		}

		/// <summary>
		/// Any key pressed on an editable current cell opens the popup editor, and the key event is
		/// passed along to it.
		/// </summary>
		private void dataGridViewCurve_KeyDown(object sender, KeyEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			DataGridViewCell vCell = this.dataGridViewCurve.CurrentCell;
			if(vCell.ReadOnly) {
				return;
			}
			this.StartEdit(vCell, e);
		}

		/// <summary>
		/// Which curve field the unit box edits depends on the resource type: AI curves store it as
		/// the converted unit, AO curves as the original unit. onModified is raised only when the
		/// trimmed text differs.
		/// </summary>
		private void textBoxUnit_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			String val = this.textBoxUnit.Text.Trim();
			if((this.locCurves.onEdit.resType == CurveResourceType.AI) && !val.Equals(this.locCurves.onEdit.convertedUnit)) {
				this.locCurves.onEdit.convertedUnit = val;
				this.onModified?.Invoke();
			}
			if((this.locCurves.onEdit.resType == CurveResourceType.AO) && !val.Equals(this.locCurves.onEdit.originalUnit)) {
				this.locCurves.onEdit.originalUnit = val;
				this.onModified?.Invoke();
			}
		}

		private void textBoxDecimals_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			// TryParse sets val to 0 when the text is not a whole number, so for example "abc" or
			// "2.5" stores 0 decimals.
			Int32 val = 0;
			Int32.TryParse(this.textBoxDecimals.Text, out val);
			// AI curves keep the decimals on the converted side and AO curves on the original
			// side, matching the unit box.
			if((this.locCurves.onEdit.resType == CurveResourceType.AI) && (this.locCurves.onEdit.convertedDecimals != val)) {
				this.locCurves.onEdit.convertedDecimals = val;
				this.onModified?.Invoke();
			}
			if((this.locCurves.onEdit.resType == CurveResourceType.AO) && (this.locCurves.onEdit.originalDecimals != val)) {
				this.locCurves.onEdit.originalDecimals = val;
				this.onModified?.Invoke();
			}
		}

		private void textBoxSensor_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			// Leading and trailing spaces are dropped, so " T1 " and "T1" count as the same name
			// and raise no modification.
			String val = this.textBoxSensor.Text.Trim();
			if(!val.Equals(this.locCurves.onEdit.sensorName)) {
				this.locCurves.onEdit.sensorName = val;
				this.onModified?.Invoke();
			}
		}

		private void splitContainerCurve_Panel1_Resize(object sender, EventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			// Fills the panel below the text boxes. With the grid's top at 121 and a panel 557
			// high, the grid becomes 436 high and as wide as the panel.
			this.dataGridViewCurve.Height = this.splitContainerCurve.Panel1.Height - this.dataGridViewCurve.Top;
			this.dataGridViewCurve.Width = this.splitContainerCurve.Panel1.Width;
		}

		void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			// A null languages argument keeps any previously stored set; text is loaded only if
			// one exists.
			if(languages == null) {
				Logger.LogError("languages is null");
			} else {
				this.locLanguages = languages;
			}
			if(this.locLanguages == null) {
				return;
			}
			// Text is loaded under the counter, so handlers that check it ignore any events the
			// loading raises.
			this.disableUpdate();
			this.locLanguages.loadControlText("Curve", "", this);
			this.enableUpdate();
		}

		/// <summary>
		/// Stores the splitter position and the grid column widths under the given tag;
		/// loadSettings restores them with the same tag.
		/// </summary>
		void IUiManager.saveSettings(SpecificSettings settings, String tag) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(settings == null) {
				Logger.LogError("settings is null");
			} else {
				this.locSettings = settings;
			}
			if(this.locSettings == null) {
				return;
			}
			this.locSettings.saveSplitContainerPos(this.splitContainerCurve, tag);
			this.locSettings.saveDataGridViewColWidths(this.dataGridViewCurve, tag);
		}

		void IUiManager.loadSettings(SpecificSettings settings, String tag) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(settings == null) {
				Logger.LogError("settings is null");
			} else {
				this.locSettings = settings;
			}
			if(this.locSettings == null) {
				return;
			}
			this.locSettings.loadSplitContainerPos(this.splitContainerCurve, tag);
			this.locSettings.loadDataGridViewColWidths(this.dataGridViewCurve, tag);
		}

		void IUiManager.setVisible(bool value) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.Visible = value;
		}

		/// <summary>
		/// Rebuilds every control from the curve data. It picks the curve to show, works out which
		/// actions are allowed, then fills the sensor, unit and decimals boxes and the grid,
		/// marking values that differ from the device. It does nothing while hidden, before
		/// assigInfos has supplied curves, or while the counter is raised, and it runs under the
		/// counter itself.
		/// </summary>
		void IUiManager.updateUI(bool[] displayOptions) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			// The options are stored even when the control is hidden, so the next visible refresh
			// uses them.
			this.locDisplayOptions = displayOptions;
			if((this.locDisplayOptions != null) && (this.locDisplayOptions.Length > 0)) {
				if(this.locOpt_OldStyleUI != this.locDisplayOptions[(int)AllDisplayOptions.PROJECT]) {
					this.locOpt_OldStyleUI = this.locDisplayOptions[(int)AllDisplayOptions.PROJECT];
				}
			}
			if(!this.Visible) {
				return;
			}
			if(this.locCurves == null) {
				Logger.LogError("this.locCurves is null");
				return;
			}
			if(this.locDisableUpdate > 0) {
				return;
			}
			this.disableUpdate();
			this.toolStripButtonOnDevice.Visible = this.locOpt_OldStyleUI;
			this.toolStripButtonOnPc.Visible = this.locOpt_OldStyleUI;
			// The onEdit curve is shown unless the old-style UI is active and the device view is
			// selected.
			Curve vCurve = this.locCurves.onEdit;
			if(this.locOpt_OldStyleUI && !this.locOnPc) {
				vCurve = this.locCurves.onDevice;
			}
			// Finds the first configurable unit whose source unit equals the curve's unit. When
			// one is found, values and headers are shown in its destination unit instead.
			ConfigurableUnit vOriginalUnitConfigurableUnit = null;
			foreach(ConfigurableUnit vCmpUnit in this.locDevConf.configurableUnits) {
				if(vCmpUnit.sourceUnit.Equals(vCurve.originalUnit)) {
					vOriginalUnitConfigurableUnit = vCmpUnit;
					break;
				}
			}
			ConfigurableUnit vConvertedUnitConfigurableUnit = null;
			foreach(ConfigurableUnit vCmpUnit in this.locDevConf.configurableUnits) {
				if(vCmpUnit.sourceUnit.Equals(vCurve.convertedUnit)) {
					vConvertedUnitConfigurableUnit = vCmpUnit;
					break;
				}
			}
			String vTmpUnit = "";
			String vBaseTmpUnit = "";
			Int32 vTmpDecimals = 0;
			// The unit and decimals boxes show the output side for AI curves and the input side
			// for AO curves. Other resource types leave them empty and zero.
			switch(vCurve.resType) {
				case CurveResourceType.AI:
					vTmpUnit = vCurve.convertedUnit;
					vBaseTmpUnit = vCurve.baseConvertedUnit;
					vTmpDecimals = vCurve.convertedDecimals;
					break;
				case CurveResourceType.AO:
					vTmpUnit = vCurve.originalUnit;
					vBaseTmpUnit = vCurve.baseOriginalUnit;
					vTmpDecimals = vCurve.originalDecimals;
					break;
			}
			String vLoc_DeviceInfo = "";
			if(this.locLanguages != null) {
				vLoc_DeviceInfo = $"{this.locLanguages.getMessage("MainForm", "CurrentlyInTheDevice")} ";
			}
			bool vCanOnPcBeEdited = false;
			bool vCanPointBeAdded = false;
			bool vCanPointBeRemoved = false;
			bool vUnitCanBeEdited = false;
			// Editing needs the on-PC view. For example, with 32 points adding is disabled, and
			// with 0 points removing is disabled. The unit may only be changed when at least one
			// point exists and the base unit for that side is empty.
			if(this.locOnPc) {
				vCanOnPcBeEdited = true;
				vCanPointBeAdded = (vCurve.numPoints < 32);
				vCanPointBeRemoved = (vCurve.numPoints > 0);
				if(vCanPointBeRemoved) {
					vUnitCanBeEdited = (vBaseTmpUnit.Length == 0);
				}
			}
			Color vBackColor = Color.White;
			Color vForeColor = Color.White;
			bool vEnabled = false;
			// This first call is used only for its enabled result, which combines UI enablement,
			// connection, access code and protection level. When it reports disabled, new, open,
			// add and remove are all turned off, while save still follows the on-PC view alone.
			MainForm.getEditingInfos(ref vBackColor, ref vForeColor, out vEnabled, this.locUiEnabled, this.locDevConf.connected, false, (this.locDevConf.accessCodeReg > 0), this.locRequiredLevel, this.locDevConf.accessLevel);
			bool vCanBeEdited = vCanOnPcBeEdited;
			if(!vEnabled) {
				vCanBeEdited = false;
				vCanPointBeAdded = false;
				vCanPointBeRemoved = false;
			}
			this.toolStripButtonNew.Enabled = vCanBeEdited;
			this.toolStripButtonOpen.Enabled = vCanBeEdited;
			this.toolStripButtonSave.Enabled = vCanOnPcBeEdited;
			this.toolStripButtonAddPoint.Enabled = vCanPointBeAdded;
			this.toolStripButtonRemovePoint.Enabled = vCanPointBeRemoved;
			// The grid and the sensor and decimals fields are enabled only while the curve has
			// points that could be removed.
			this.dataGridViewCurve.Enabled = vCanPointBeRemoved;
			this.labelSensor.Enabled = vCanPointBeRemoved;
			this.textBoxSensor.Enabled = vCanPointBeRemoved;
			this.labelDecimals.Enabled = vCanPointBeRemoved;
			this.textBoxDecimals.Enabled = vCanPointBeRemoved;
			this.labelUnit.Enabled = vUnitCanBeEdited;
			this.textBoxUnit.Enabled = vUnitCanBeEdited;
			// Column headers are the localized captions followed by the shown unit in parentheses,
			// using the configurable destination unit when one matched.
			String vTmp = this.locLanguages.getMessage("Curve", $"{this.Name}.splitContainerCurve..dataGridViewCurve.Original");
			if(vOriginalUnitConfigurableUnit != null) {
				vTmp = $"{vTmp} ({vOriginalUnitConfigurableUnit.destUnit})";
			} else {
				vTmp = $"{vTmp} ({vCurve.originalUnit})";
			}
			dataGridViewCurve.Columns[1].HeaderText = vTmp;
			vTmp = this.locLanguages.getMessage("Curve", $"{this.Name}.splitContainerCurve..dataGridViewCurve.Converted");
			if(vConvertedUnitConfigurableUnit != null) {
				vTmp = $"{vTmp} ({vConvertedUnitConfigurableUnit.destUnit})";
			} else {
				vTmp = $"{vTmp} ({vCurve.convertedUnit})";
			}
			this.dataGridViewCurve.Columns[2].HeaderText = vTmp;
			// Differences are only flagged while the device is connected. When it is disconnected,
			// vDataDiffer stays false for every field.
			bool vDataDiffer = (this.locDevConf.connected && (String.Compare(this.locCurves.onEdit.sensorName, this.locCurves.onDevice.sensorName) != 0));
			String vToolTipText = "";
			// Tooltips with the device value appear only in the new-style UI, prefixed by the
			// localized device-info text.
			if(vDataDiffer && !this.locOpt_OldStyleUI) {
				vToolTipText = $"{vLoc_DeviceInfo}{this.locCurves.onDevice.sensorName}";
			}
			vBackColor = SystemColors.Window;
			vForeColor = SystemColors.WindowText;
			// Each field passes its own difference flag so getEditingInfos can choose highlight
			// colors. The enabled result here replaces the sensor box's earlier Enabled setting.
			MainForm.getEditingInfos(ref vBackColor, ref vForeColor, out vEnabled, this.locUiEnabled, this.locDevConf.connected, vDataDiffer, (this.locDevConf.accessCodeReg > 0), this.locRequiredLevel, this.locDevConf.accessLevel);
			this.textBoxSensor.BackColor = vBackColor;
			this.textBoxSensor.ForeColor = vForeColor;
			this.textBoxSensor.Enabled = vEnabled;
			this.textBoxSensor.Text = vCurve.sensorName;
			this.textBoxSensor.ToolTipText = vToolTipText;
			vDataDiffer = false;
			switch(vCurve.resType) {
				case CurveResourceType.AI:
					vDataDiffer = (this.locDevConf.connected && (String.Compare(this.locCurves.onEdit.convertedUnit, this.locCurves.onDevice.convertedUnit) != 0));
					break;
				case CurveResourceType.AO:
					vDataDiffer = (this.locDevConf.connected && (String.Compare(this.locCurves.onEdit.originalUnit, this.locCurves.onDevice.originalUnit) != 0));
					break;
			}
			vToolTipText = "";
			if(vDataDiffer && !this.locOpt_OldStyleUI) {
				switch(vCurve.resType) {
					case CurveResourceType.AI:
						vToolTipText = $"{vLoc_DeviceInfo}{this.locCurves.onDevice.convertedUnit}";
						break;
					case CurveResourceType.AO:
						vToolTipText = $"{vLoc_DeviceInfo}{this.locCurves.onDevice.originalUnit}";
						break;
				}
			}
			vBackColor = SystemColors.Window;
			vForeColor = SystemColors.WindowText;
			MainForm.getEditingInfos(ref vBackColor, ref vForeColor, out vEnabled, this.locUiEnabled, this.locDevConf.connected, vDataDiffer, (this.locDevConf.accessCodeReg > 0), this.locRequiredLevel, this.locDevConf.accessLevel);
			// The unit box's final enabled state ignores the editing-info result and the point
			// count; it depends only on the on-PC view and an empty base unit.
			bool vCanUnitBeEdited = (vBaseTmpUnit.Length == 0);
			if(!vCanOnPcBeEdited) {
				vCanUnitBeEdited = false;
			}
			this.textBoxUnit.BackColor = vBackColor;
			this.textBoxUnit.ForeColor = vForeColor;
			this.textBoxUnit.Enabled = vCanUnitBeEdited;
			this.textBoxUnit.Text = vTmpUnit;
			this.textBoxUnit.ToolTipText = vToolTipText;
			vDataDiffer = false;
			switch(vCurve.resType) {
				case CurveResourceType.AI:
					vDataDiffer = (this.locDevConf.connected && (this.locCurves.onEdit.convertedDecimals != this.locCurves.onDevice.convertedDecimals));
					break;
				case CurveResourceType.AO:
					vDataDiffer = (this.locDevConf.connected && (this.locCurves.onEdit.originalDecimals != this.locCurves.onDevice.originalDecimals));
					break;
			}
			vToolTipText = "";
			// Unlike the sensor and unit boxes, the decimals tooltip is set whenever the values
			// differ, in either UI style.
			if(vDataDiffer) {
				switch(vCurve.resType) {
					case CurveResourceType.AI:
						vToolTipText = $"{vLoc_DeviceInfo}{this.locCurves.onDevice.convertedDecimals.ToString()}";
						break;
					case CurveResourceType.AO:
						vToolTipText = $"{vLoc_DeviceInfo}{this.locCurves.onDevice.originalDecimals.ToString()}";
						break;
				}
			}
			vBackColor = SystemColors.Window;
			vForeColor = SystemColors.WindowText;
			MainForm.getEditingInfos(ref vBackColor, ref vForeColor, out vEnabled, this.locUiEnabled, this.locDevConf.connected, vDataDiffer, (this.locDevConf.accessCodeReg > 0), this.locRequiredLevel, this.locDevConf.accessLevel);
			this.textBoxDecimals.BackColor = vBackColor;
			this.textBoxDecimals.ForeColor = vForeColor;
			this.textBoxDecimals.Enabled = vEnabled;
			this.textBoxDecimals.Text = vTmpDecimals.ToString();
			this.textBoxDecimals.ToolTipText = vToolTipText;
			// The selected cell is saved before the rows are cleared and restored after
			// rebuilding, so a refresh keeps the user's position.
			this.dataGridViewCurve.saveSelectedCell(out int vSelectedRow, out int vSelectedCol);
			this.dataGridViewCurve.SuspendLayout();
			this.dataGridViewCurve.Rows.Clear();
			Int32 vSize = vCurve.numPoints;
			// In the new-style UI the grid has as many rows as the longer of the two curves, so
			// points that exist only on the device still appear. For example, while connected,
			// onEdit with 3 points and onDevice with 5 give 5 rows; rows 4 and 5 have empty cells
			// flagged as differing, with the device values in their tooltips.
			if(!this.locOpt_OldStyleUI) {
				vSize = this.locCurves.onEdit.numPoints;
				if(vSize < this.locCurves.onDevice.numPoints) {
					vSize = this.locCurves.onDevice.numPoints;
				}
			}
			for(Int32 vPos = 0; vPos < vSize; vPos++) {
				this.dataGridViewCurve.Rows.Add();
				DataGridViewRow vRow = this.dataGridViewCurve.Rows[this.dataGridViewCurve.Rows.Count - 1];
				// The index is shown 1-based with two digits, so row 0 reads "01".
				vRow.Cells[0].Value = (vPos + 1).ToString("00");
				// While connected, marks rows that exist in the shown curve but not in the other
				// one: past the device's point count in the PC view, and past the edit curve's
				// count in the device view.
				bool vNotDefinedOnDev = false;
				if(this.locDevConf.connected) {
					if(this.locOnPc) {
						if(this.locCurves.onDevice.numPoints <= vPos) {
							vNotDefinedOnDev = true;
						}
					} else {
						if(this.locCurves.onEdit.numPoints <= vPos) {
							vNotDefinedOnDev = true;
						}
					}
				}
				DataGridViewCell vRowCell = vRow.Cells[1];
				vTmp = "";
				// Rows beyond the shown curve's point count get an empty cell.
				if(vPos < vCurve.numPoints) {
					float vOriginalPoint = vCurve.getOriginalPoint(vPos);
					if(vOriginalUnitConfigurableUnit != null) {
						vOriginalPoint = (float)ConfigurableUnits.convert(vOriginalPoint, vOriginalUnitConfigurableUnit.sourceUnit, vOriginalUnitConfigurableUnit.destUnit);
					}
					vTmp = vOriginalPoint.ToString(vCurve.originalFormat);
				}
				vDataDiffer = vNotDefinedOnDev;
				// Otherwise a row differs when either curve lacks the point or the stored original
				// values are not equal. The comparison uses raw values, before unit conversion.
				if(!vDataDiffer && this.locDevConf.connected) {
					if(vPos >= this.locCurves.onEdit.numPoints) {
						vDataDiffer = true;
					} else if(vPos >= this.locCurves.onDevice.numPoints) {
						vDataDiffer = true;
					} else {
						vDataDiffer = (vDataDiffer || (this.locCurves.onEdit.getOriginalPoint(vPos) != this.locCurves.onDevice.getOriginalPoint(vPos)));
					}
				}
				vToolTipText = "";
				if(vDataDiffer && !this.locOpt_OldStyleUI) {
					float vOriginalPoint = this.locCurves.onDevice.getOriginalPoint(vPos);
					if(vOriginalUnitConfigurableUnit != null) {
						vOriginalPoint = (float)ConfigurableUnits.convert(vOriginalPoint, vOriginalUnitConfigurableUnit.sourceUnit, vOriginalUnitConfigurableUnit.destUnit);
					}
					vToolTipText = $"{vLoc_DeviceInfo}{vOriginalPoint.ToString(this.locCurves.onDevice.originalFormat)}";
				}
				// Colors start from the index cell's style each time, so highlighting from one
				// cell does not carry into the next. A cell made read-only here is skipped by the
				// double-click and key handlers.
				vBackColor = vRow.Cells[0].Style.BackColor;
				vForeColor = vRow.Cells[0].Style.ForeColor;
				MainForm.getEditingInfos(ref vBackColor, ref vForeColor, out vEnabled, this.locUiEnabled, this.locDevConf.connected, vDataDiffer, (this.locDevConf.accessCodeReg > 0), this.locRequiredLevel, this.locDevConf.accessLevel);
				vRowCell.Style.BackColor = vBackColor;
				vRowCell.Style.ForeColor = vForeColor;
				vRowCell.ReadOnly = !vEnabled;
				vRowCell.Value = vTmp;
				vRowCell.ToolTipText = vToolTipText;
				// The converted column repeats the same steps using the converted values and
				// format.
				vRowCell = vRow.Cells[2];
				vTmp = "";
				if(vPos < vCurve.numPoints) {
					float vConvertedPoint = vCurve.getConvertedPoint(vPos);
					if(vConvertedUnitConfigurableUnit != null) {
						vConvertedPoint = (float)ConfigurableUnits.convert(vConvertedPoint, vConvertedUnitConfigurableUnit.sourceUnit, vConvertedUnitConfigurableUnit.destUnit);
					}
					vTmp = vConvertedPoint.ToString(vCurve.convertedFormat);
				}
				vDataDiffer = vNotDefinedOnDev;
				if(!vDataDiffer && this.locDevConf.connected) {
					if(vPos >= this.locCurves.onEdit.numPoints) {
						vDataDiffer = true;
					} else if(vPos >= this.locCurves.onDevice.numPoints) {
						vDataDiffer = true;
					} else {
						vDataDiffer = (vDataDiffer || (this.locCurves.onEdit.getConvertedPoint(vPos) != this.locCurves.onDevice.getConvertedPoint(vPos)));
					}
				}
				vToolTipText = "";
				if(vDataDiffer && !this.locOpt_OldStyleUI) {
					float vConvertedPoint = this.locCurves.onDevice.getConvertedPoint(vPos);
					if(vConvertedUnitConfigurableUnit != null) {
						vConvertedPoint = (float)ConfigurableUnits.convert(vConvertedPoint, vConvertedUnitConfigurableUnit.sourceUnit, vConvertedUnitConfigurableUnit.destUnit);
					}
					vToolTipText = $"{vLoc_DeviceInfo}{vConvertedPoint.ToString(this.locCurves.onDevice.convertedFormat)}";
				}
				vBackColor = vRow.Cells[0].Style.BackColor;
				vForeColor = vRow.Cells[0].Style.ForeColor;
				MainForm.getEditingInfos(ref vBackColor, ref vForeColor, out vEnabled, this.locUiEnabled, this.locDevConf.connected, vDataDiffer, (this.locDevConf.accessCodeReg > 0), this.locRequiredLevel, this.locDevConf.accessLevel);
				vRowCell.Style.BackColor = vBackColor;
				vRowCell.Style.ForeColor = vForeColor;
				vRowCell.ReadOnly = !vEnabled;
				vRowCell.Value = vTmp;
				vRowCell.ToolTipText = vToolTipText;
			}
			this.dataGridViewCurve.ResumeLayout();
			this.dataGridViewCurve.restoreSelectedCell(vSelectedRow, vSelectedCol);
			// An empty curve gives the graph the control color. Invalidate queues a repaint that
			// runs after the counter is lowered again.
			if(vCurve.numPoints > 0) {
				this.panelCurveGraph.BackColor = SystemColors.Window;
			} else {
				this.panelCurveGraph.BackColor = SystemColors.Control;
			}
			this.panelCurveGraph.Invalidate();
			this.enableUpdate();
		}

		/// <summary>
		/// All arguments are checked before any is stored, so a single null leaves the previous
		/// configuration in place. The second specific object must be the Curves pair.
		/// </summary>
		void IUiManager.assigInfos(DeviceConfiguration devConf, SpecificSettings settings, String settingsTag, Languages languages, ProtectionLevel requiredLevel, Object specificObject1, Object specificObject2) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(settings == null) {
				Logger.LogError("settings is null");
				return;
			}
			if(devConf == null) {
				Logger.LogError("devConf is null");
				return;
			}
			if(languages == null) {
				Logger.LogError("languages is null");
				return;
			}
			if(specificObject2 == null) {
				Logger.LogError("specificObject2 is null");
				return;
			}
			this.locDevConf = devConf;
			this.locSettings = settings;
			this.locLanguages = languages;
			this.locRequiredLevel = requiredLevel;
			this.locCurves = (Curves)specificObject2;
		}

		/// <summary>
		/// Only stores the flag; it takes effect the next time updateUI passes it to
		/// getEditingInfos.
		/// </summary>
		void IUiManager.enableUi(bool value) {
			this.locUiEnabled = value;
		}

		/// <summary>
		/// Used while the popup editor is open. Unlike updateUI, it ignores permissions and sets
		/// all inputs alike.
		/// </summary>
		void IUiManager.enableControls(bool value) {
			this.toolStripCurve.Enabled = value;
			this.textBoxSensor.Enabled = value;
			this.textBoxUnit.Enabled = value;
			this.textBoxDecimals.Enabled = value;
			this.dataGridViewCurve.Enabled = value;
		}

		void IUiManager.selectItem(AMenu menu, Parameter parameter) {
		}

		/// <summary>
		/// Calls must be paired with enableUpdate. An unmatched call leaves the counter raised, and
		/// the paint handler and updateUI stay silent.
		/// </summary>
		private void disableUpdate() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.locDisableUpdate++;
		}

		private void enableUpdate() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.locDisableUpdate--;
		}

		/// <summary>
		/// Draws the onEdit curve in red, or, in the old-style device view, the onDevice curve in
		/// blue, using the device's configurable units.
		/// </summary>
		private void drawCurveGraph(PaintEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(this.locCurves == null) {
				Logger.LogError("this.locCurves is null");
				return;
			}
			Curve vCurve = this.locCurves.onEdit;
			Color vClr = Color.Red;
			if(this.locOpt_OldStyleUI && !this.locOnPc) {
				vCurve = this.locCurves.onDevice;
				vClr = Color.Blue;
			}
			this.disableUpdate();
			vCurve.draw(e.Graphics, this.panelCurveGraph, vClr, this.locDevConf.configurableUnits);
			this.enableUpdate();
		}

		/// <summary>
		/// Resets the edit curve to its default value through IValue, then reports the change and
		/// returns focus to the grid.
		/// </summary>
		private void onCurveNew() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			((IValue)this.locCurves.onEdit).setToDefaultValue(null);
			this.onModified?.Invoke();
			this.dataGridViewCurve.Focus();
		}

		/// <summary>
		/// Loads a .sns or .crv file from the SensorsU folder under the data folders path into the
		/// edit curve. The load is bracketed by onStartEdit and onStopEdit, and completion is
		/// reported as true only when it produced no messages. Any messages are shown before the
		/// collector is closed.
		/// </summary>
		private void onCurveOpen() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			OpenFileDialog vOpenFileDialog = new OpenFileDialog();
			vOpenFileDialog.AddExtension = true;
			vOpenFileDialog.CheckFileExists = true;
			vOpenFileDialog.CheckPathExists = true;
			vOpenFileDialog.Filter = "sns files (*.sns)|*.sns|crv files (*.crv)|*.crv|All files (*.*)|*.*";
			vOpenFileDialog.FilterIndex = 0;
			String vTmpPath = Path.Combine(this.locDevConf.dataFoldersPath, "SensorsU");
			vOpenFileDialog.InitialDirectory = vTmpPath;
			vOpenFileDialog.Multiselect = false;
			vOpenFileDialog.SupportMultiDottedExtensions = true;
			if(vOpenFileDialog.ShowDialog() == DialogResult.OK) {
				String vFileName = vOpenFileDialog.FileName;
				this.onStartEdit?.Invoke("MessageStatus#LoadCurve");
				ErrorUtil vMessages = new ErrorUtil();
				this.locCurves.onEdit.fromSnsFile(vFileName, this.locDevConf.configurableUnits, vMessages, this.locLanguages);
				bool vCompleted = (vMessages.Count == 0);
				if(vMessages.Count > 0) {
					vMessages.showErrors();
				}
				vMessages.close();
				vMessages = null;
				this.onStopEdit?.Invoke(vCompleted);
				this.dataGridViewCurve.Focus();
			}
		}

		/// <summary>
		/// Writes the edit curve to an .sns file, starting in the SensorsU folder. The dialog asks
		/// before overwriting and adds the extension when the user leaves it out.
		/// </summary>
		private void onCurveSave() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			SaveFileDialog vSaveFileDialog = new SaveFileDialog();
			vSaveFileDialog.AddExtension = true;
			vSaveFileDialog.CheckPathExists = true;
			vSaveFileDialog.DefaultExt = "sns";
			vSaveFileDialog.Filter = "sns files (*.sns)|*.sns|All files (*.*)|*.*";
			vSaveFileDialog.FilterIndex = 0;
			String vTmpPath = Path.Combine(this.locDevConf.dataFoldersPath, "SensorsU");
			vSaveFileDialog.InitialDirectory = vTmpPath;
			vSaveFileDialog.OverwritePrompt = true;
			vSaveFileDialog.RestoreDirectory = true;
			vSaveFileDialog.SupportMultiDottedExtensions = true;
			if(vSaveFileDialog.ShowDialog() == DialogResult.OK) {
				String vFileName = vSaveFileDialog.FileName;
				ErrorUtil vMessages = new ErrorUtil();
				this.locCurves.onEdit.toSnsFile(vFileName, vMessages, this.locLanguages);
				if(vMessages.Count > 0) {
					vMessages.showErrors();
				}
				vMessages.close();
				vMessages = null;
			}
		}

		private void onCurveAddPoint() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			// newPoint returns the row of the added point, which is then selected in the first
			// column.
			Int32 vNewRow = this.locCurves.onEdit.newPoint();
			this.onModified?.Invoke();
			this.dataGridViewCurve.restoreSelectedCell(vNewRow, 0);
			this.dataGridViewCurve.Focus();
		}

		private void onCurveRemovePoint() {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			// Removes the point at the current grid row and selects the row that removePoint
			// returns.
			Int32 vNewRow = this.locCurves.onEdit.removePoint(this.dataGridViewCurve.CurrentCell.RowIndex);
			this.onModified?.Invoke();
			this.dataGridViewCurve.restoreSelectedCell(vNewRow, 0);
			this.dataGridViewCurve.Focus();
		}

		/// <summary>
		/// Keeps exactly one view button checked. If the user clicked the already checked PC
		/// button, which unchecked it, it is checked again, and the device button is cleared. The
		/// counter is raised while these changes fire CheckedChanged so they do not recurse, and
		/// the view flag is set after it is lowered, just before the refresh.
		/// </summary>
		private void onCurveOnPcSelected(bool isChecked) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.disableUpdate();
			if(!isChecked) {
				this.toolStripButtonOnPc.Checked = true;
			}
			this.toolStripButtonOnDevice.Checked = false;
			this.enableUpdate();
			this.locOnPc = true;
			((IUiManager)this).updateUI(this.locDisplayOptions);
		}

		/// <summary>
		/// Same as onCurveOnPcSelected with the roles of the two buttons swapped, and the view flag
		/// set to false.
		/// </summary>
		private void onCurveOnDeviceSelected(bool isChecked) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.disableUpdate();
			if(!isChecked) {
				this.toolStripButtonOnDevice.Checked = true;
			}
			this.toolStripButtonOnPc.Checked = false;
			this.enableUpdate();
			this.locOnPc = false;
			((IUiManager)this).updateUI(this.locDisplayOptions);
		}

		/// <summary>
		/// Opens a popup numeric editor over the given cell, which reports back through
		/// editStarted, editCompleted and editAborted. The header row and the index column are
		/// never edited.
		/// </summary>
		private void StartEdit(DataGridViewCell cell, KeyEventArgs e) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			if(cell == null) {
				Logger.LogError("cell is null");
				return;
			}
			if(cell.RowIndex < 0) {
				return;
			}
			if(cell.ColumnIndex == 0) {
				return;
			}
			// The cell rectangle is shifted by the grid's location and then converted to form
			// coordinates so the popup sits over the cell.
			Rectangle vDisplayRectangle = this.dataGridViewCurve.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
			Point vLocation = vDisplayRectangle.Location;
			vLocation.X += this.dataGridViewCurve.Location.X;
			vLocation.Y += this.dataGridViewCurve.Location.Y;
			vDisplayRectangle.Location = FormsUtil.RelativeToForm(vLocation, this.dataGridViewCurve);
			// Limits and scaling are the same for both columns. Only the view format and unit
			// depend on the column: original for column 1, converted otherwise. The current cell
			// text is the starting edit value.
			NumericParameter vParameter = new NumericParameter();
			vParameter.setLimits("-8388608;8388607", null, null, null);
			vParameter.setScalingAddend(0);
			vParameter.setScalingMultiplier(1.0 / 256);
			if(cell.ColumnIndex == 1) {
				vParameter.setViewFormat(this.locCurves.onEdit.originalFormat);
				vParameter.setMeasurementUnit(this.locCurves.onEdit.originalUnit);
			} else {
				vParameter.setViewFormat(this.locCurves.onEdit.convertedFormat);
				vParameter.setMeasurementUnit(this.locCurves.onEdit.convertedUnit);
			}
			vParameter.setEditValue((string)cell.Value, null);
			((IGridEditing)vParameter).startEdit(null, null, this.FindForm(), vDisplayRectangle, e, null, this.editStarted, this.editCompleted, this.editAborted);
		}

		/// <summary>
		/// Disables the toolbar, text boxes and grid while the popup is open, and tells the host an
		/// edit began.
		/// </summary>
		private void editStarted(object sender) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			((IUiManager)this).enableControls(false);
			this.onStartEdit?.Invoke("MessageStatus#EditingCurve");
		}

		/// <summary>
		/// Writes the edited value into the cell that is still selected. A value shown in a
		/// configurable destination unit is converted back to the curve's source unit before
		/// storing, the reverse of updateUI's display conversion, and then narrowed to float.
		/// </summary>
		private void editCompleted(object sender) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.dataGridViewCurve.saveSelectedCell(out int vRow, out int vColumn);
			double vValue = 0;
			NumericParameter vParameter = (NumericParameter)sender;
			vParameter.parseNumeric(vParameter.editValue, out vValue);
			if(vColumn == 1) {
				ConfigurableUnit vOriginalUnitConfigurableUnit = null;
				foreach(ConfigurableUnit vCmpUnit in this.locDevConf.configurableUnits) {
					if(vCmpUnit.sourceUnit.Equals(this.locCurves.onEdit.originalUnit)) {
						vOriginalUnitConfigurableUnit = vCmpUnit;
						break;
					}
				}
				if(vOriginalUnitConfigurableUnit != null) {
					vValue = ConfigurableUnits.convert(vValue, vOriginalUnitConfigurableUnit.destUnit, vOriginalUnitConfigurableUnit.sourceUnit);
				}
				// setOriginalPoint returns the row the point ends up in, which is reselected
				// afterwards.
				vRow = this.locCurves.onEdit.setOriginalPoint(vRow, (float)vValue);
			} else {
				// Any column other than 1 is treated as the converted column; StartEdit never
				// opens column 0.
				ConfigurableUnit vConvertedUnitConfigurableUnit = null;
				foreach(ConfigurableUnit vCmpUnit in this.locDevConf.configurableUnits) {
					if(vCmpUnit.sourceUnit.Equals(this.locCurves.onEdit.convertedUnit)) {
						vConvertedUnitConfigurableUnit = vCmpUnit;
						break;
					}
				}
				if(vConvertedUnitConfigurableUnit != null) {
					vValue = ConfigurableUnits.convert(vValue, vConvertedUnitConfigurableUnit.destUnit, vConvertedUnitConfigurableUnit.sourceUnit);
				}
				vRow = this.locCurves.onEdit.setConvertedPoint(vRow, (float)vValue);
			}
			// Reports a completed edit before re-enabling the controls.
			this.onStopEdit?.Invoke(true);
			((IUiManager)this).enableControls(true);
			this.dataGridViewCurve.restoreSelectedCell(vRow, vColumn);
			this.dataGridViewCurve.Focus();
		}

		/// <summary>
		/// For a cancelled edit the curve is untouched: the host is told the edit did not complete,
		/// and the controls are re-enabled.
		/// </summary>
		private void editAborted(object sender) {
			if(this.locClosing) {
				Logger.LogError("'CurveManager' object already closed");
				return;
			}
			this.onStopEdit?.Invoke(false);
			((IUiManager)this).enableControls(true);
			this.dataGridViewCurve.Focus();
		}

		/// <summary>
		/// Disposes the designer components only; close is separate and disposes nothing.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer setup. The grid edits only programmatically, so cells change only through the
		/// popup editor. Panel1 is fixed so that resizing the control grows the graph panel, and
		/// the on-PC button starts checked to match the initial view flag.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager vResources = new System.ComponentModel.ComponentResourceManager(typeof(CurveManager));
			DataGridViewCellStyle vAlternatingRowsCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle vColumnHeadersCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle vDefaultCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle vRowsCellStyle = new DataGridViewCellStyle();
			this.toolStripCurve = new ToolStrip();
			this.toolStripButtonNew = new ToolStripButton();
			this.toolStripButtonOpen = new ToolStripButton();
			this.toolStripButtonSave = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.toolStripButtonAddPoint = new ToolStripButton();
			this.toolStripButtonRemovePoint = new ToolStripButton();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.toolStripButtonOnPc = new ToolStripButton();
			this.toolStripButtonOnDevice = new ToolStripButton();
			this.splitContainerCurve = new SplitContainer();
			this.dataGridViewCurve = new EnhancedDataGridView();
			this.Index = new DataGridViewTextBoxColumn();
			this.Original = new DataGridViewTextBoxColumn();
			this.Converted = new DataGridViewTextBoxColumn();
			this.textBoxDecimals = new EnhancedTextBox();
			this.labelDecimals = new Label();
			this.textBoxUnit = new EnhancedTextBox();
			this.labelUnit = new Label();
			this.textBoxSensor = new EnhancedTextBox();
			this.labelSensor = new Label();
			this.panelCurveGraph = new Panel();
			this.toolStripCurve.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.splitContainerCurve).BeginInit();
			this.splitContainerCurve.Panel1.SuspendLayout();
			this.splitContainerCurve.Panel2.SuspendLayout();
			this.splitContainerCurve.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.dataGridViewCurve).BeginInit();
			this.SuspendLayout();
			// toolStripCurve
			this.toolStripCurve.BackColor = SystemColors.Control;
			this.toolStripCurve.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.toolStripCurve.ImageScalingSize = new Size(24, 24);
			this.toolStripCurve.Items.AddRange(new ToolStripItem[] {
				this.toolStripButtonNew,
				this.toolStripButtonOpen,
				this.toolStripButtonSave,
				this.toolStripSeparator2,
				this.toolStripButtonAddPoint,
				this.toolStripButtonRemovePoint,
				this.toolStripSeparator3,
				this.toolStripButtonOnPc,
				this.toolStripButtonOnDevice});
			this.toolStripCurve.Location = new Point(0, 0);
			this.toolStripCurve.Name = "toolStripCurve";
			this.toolStripCurve.Size = new Size(723, 31);
			this.toolStripCurve.TabIndex = 1;
			this.toolStripCurve.Text = "toolStripCurve";
			// toolStripButtonNew
			this.toolStripButtonNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonNew.Image = Properties.Resources.image_New;
			this.toolStripButtonNew.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonNew.Name = "toolStripButtonNew";
			this.toolStripButtonNew.Size = new Size(28, 28);
			this.toolStripButtonNew.Text = "toolStripButtonNew";
			this.toolStripButtonNew.Click += new EventHandler(this.toolStripButtonNew_Click);
			// toolStripButtonOpen
			this.toolStripButtonOpen.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonOpen.Image = Properties.Resources.image_Open;
			this.toolStripButtonOpen.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonOpen.Name = "toolStripButtonOpen";
			this.toolStripButtonOpen.Size = new Size(28, 28);
			this.toolStripButtonOpen.Text = "toolStripButtonOpen";
			this.toolStripButtonOpen.Click += new EventHandler(this.toolStripButtonOpen_Click);
			// toolStripButtonSave
			this.toolStripButtonSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSave.Image = Properties.Resources.image_Save;
			this.toolStripButtonSave.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonSave.Name = "toolStripButtonSave";
			this.toolStripButtonSave.Size = new Size(28, 28);
			this.toolStripButtonSave.Text = "toolStripButtonSave";
			this.toolStripButtonSave.Click += new EventHandler(this.toolStripButtonSave_Click);
			// toolStripSeparator2
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 31);
			// toolStripButtonAddPoint
			this.toolStripButtonAddPoint.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAddPoint.Image = Properties.Resources.image_Add;
			this.toolStripButtonAddPoint.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonAddPoint.Name = "toolStripButtonAddPoint";
			this.toolStripButtonAddPoint.Size = new Size(28, 28);
			this.toolStripButtonAddPoint.Text = "toolStripButtonAddPoint";
			this.toolStripButtonAddPoint.Click += new EventHandler(this.toolStripButtonAddPoint_Click);
			// toolStripButtonRemovePoint
			this.toolStripButtonRemovePoint.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRemovePoint.Image = Properties.Resources.image_Remove;
			this.toolStripButtonRemovePoint.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonRemovePoint.Name = "toolStripButtonRemovePoint";
			this.toolStripButtonRemovePoint.Size = new Size(28, 28);
			this.toolStripButtonRemovePoint.Text = "toolStripButtonRemovePoint";
			this.toolStripButtonRemovePoint.Click += new EventHandler(this.toolStripButtonRemovePoint_Click);
			// toolStripSeparator3
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new Size(6, 31);
			// toolStripButtonOnPc
			this.toolStripButtonOnPc.Checked = true;
			this.toolStripButtonOnPc.CheckOnClick = true;
			this.toolStripButtonOnPc.CheckState = CheckState.Checked;
			this.toolStripButtonOnPc.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButtonOnPc.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonOnPc.Name = "toolStripButtonOnPc";
			this.toolStripButtonOnPc.Size = new Size(107, 28);
			this.toolStripButtonOnPc.Text = "toolStripButtonOnPc";
			this.toolStripButtonOnPc.CheckedChanged += new EventHandler(this.toolStripButtonOnPc_CheckedChanged);
			// toolStripButtonOnDevice
			this.toolStripButtonOnDevice.CheckOnClick = true;
			this.toolStripButtonOnDevice.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButtonOnDevice.Image = (Image)vResources.GetObject("toolStripButtonOnDevice.Image");
			this.toolStripButtonOnDevice.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonOnDevice.Name = "toolStripButtonOnDevice";
			this.toolStripButtonOnDevice.Size = new Size(128, 28);
			this.toolStripButtonOnDevice.Text = "toolStripButtonOnDevice";
			this.toolStripButtonOnDevice.CheckedChanged += new EventHandler(this.toolStripButtonOnDevice_Click);
			// splitContainerCurve
			this.splitContainerCurve.Dock = DockStyle.Fill;
			this.splitContainerCurve.FixedPanel = FixedPanel.Panel1;
			this.splitContainerCurve.Location = new Point(0, 31);
			this.splitContainerCurve.Name = "splitContainerCurve";
			this.splitContainerCurve.Panel1.Controls.Add(this.dataGridViewCurve);
			this.splitContainerCurve.Panel1.Controls.Add(this.textBoxDecimals);
			this.splitContainerCurve.Panel1.Controls.Add(this.labelDecimals);
			this.splitContainerCurve.Panel1.Controls.Add(this.textBoxUnit);
			this.splitContainerCurve.Panel1.Controls.Add(this.labelUnit);
			this.splitContainerCurve.Panel1.Controls.Add(this.textBoxSensor);
			this.splitContainerCurve.Panel1.Controls.Add(this.labelSensor);
			this.splitContainerCurve.Panel1.Resize += new EventHandler(this.splitContainerCurve_Panel1_Resize);
			this.splitContainerCurve.Panel2.Controls.Add(this.panelCurveGraph);
			this.splitContainerCurve.Size = new Size(723, 557);
			this.splitContainerCurve.SplitterDistance = 281;
			this.splitContainerCurve.TabIndex = 2;
			// dataGridViewCurve
			this.dataGridViewCurve.AllowUserToAddRows = false;
			this.dataGridViewCurve.AllowUserToDeleteRows = false;
			this.dataGridViewCurve.AllowUserToResizeRows = false;
			vAlternatingRowsCellStyle.BackColor = Color.White;
			this.dataGridViewCurve.AlternatingRowsDefaultCellStyle = vAlternatingRowsCellStyle;
			this.dataGridViewCurve.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			vColumnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			vColumnHeadersCellStyle.BackColor = SystemColors.Control;
			vColumnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			vColumnHeadersCellStyle.ForeColor = SystemColors.ControlText;
			vColumnHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
			vColumnHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
			vColumnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
			this.dataGridViewCurve.ColumnHeadersDefaultCellStyle = vColumnHeadersCellStyle;
			this.dataGridViewCurve.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewCurve.Columns.AddRange(new DataGridViewColumn[] {
				this.Index,
				this.Original,
				this.Converted});
			vDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			vDefaultCellStyle.BackColor = SystemColors.Window;
			vDefaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			vDefaultCellStyle.ForeColor = SystemColors.ControlText;
			vDefaultCellStyle.SelectionBackColor = SystemColors.InactiveCaption;
			vDefaultCellStyle.SelectionForeColor = SystemColors.InactiveCaptionText;
			vDefaultCellStyle.WrapMode = DataGridViewTriState.False;
			this.dataGridViewCurve.DefaultCellStyle = vDefaultCellStyle;
			this.dataGridViewCurve.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dataGridViewCurve.EnableHeadersVisualStyles = false;
			this.dataGridViewCurve.Location = new Point(4, 121);
			this.dataGridViewCurve.Name = "dataGridViewCurve";
			this.dataGridViewCurve.RowHeadersVisible = false;
			vRowsCellStyle.BackColor = SystemColors.Control;
			this.dataGridViewCurve.RowsDefaultCellStyle = vRowsCellStyle;
			this.dataGridViewCurve.SelectionMode = DataGridViewSelectionMode.CellSelect;
			this.dataGridViewCurve.Size = new Size(275, 433);
			this.dataGridViewCurve.TabIndex = 7;
			this.dataGridViewCurve.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridViewCurve_CellDoubleClick);
			this.dataGridViewCurve.KeyDown += new KeyEventHandler(this.dataGridViewCurve_KeyDown);
			// Index
			this.Index.HeaderText = "Index";
			this.Index.Name = "Index";
			this.Index.Resizable = DataGridViewTriState.True;
			this.Index.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.Index.Width = 50;
			// Original
			this.Original.HeaderText = "Original";
			this.Original.Name = "Original";
			this.Original.SortMode = DataGridViewColumnSortMode.NotSortable;
			// Converted
			this.Converted.HeaderText = "Converted";
			this.Converted.Name = "Converted";
			this.Converted.SortMode = DataGridViewColumnSortMode.NotSortable;
			// textBoxDecimals
			this.textBoxDecimals.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxDecimals.Location = new Point(3, 95);
			this.textBoxDecimals.Name = "textBoxDecimals";
			this.textBoxDecimals.Size = new Size(275, 20);
			this.textBoxDecimals.TabIndex = 5;
			this.textBoxDecimals.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxDecimals_Validating);
			// labelDecimals
			this.labelDecimals.AutoSize = true;
			this.labelDecimals.Location = new Point(3, 79);
			this.labelDecimals.Name = "labelDecimals";
			this.labelDecimals.Size = new Size(72, 13);
			this.labelDecimals.TabIndex = 4;
			this.labelDecimals.Text = "labelDecimals";
			// textBoxUnit
			this.textBoxUnit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxUnit.Location = new Point(3, 56);
			this.textBoxUnit.Name = "textBoxUnit";
			this.textBoxUnit.Size = new Size(275, 20);
			this.textBoxUnit.TabIndex = 3;
			this.textBoxUnit.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxUnit_Validating);
			// labelUnit
			this.labelUnit.AutoSize = true;
			this.labelUnit.Location = new Point(3, 40);
			this.labelUnit.Name = "labelUnit";
			this.labelUnit.Size = new Size(48, 13);
			this.labelUnit.TabIndex = 2;
			this.labelUnit.Text = "labelUnit";
			// textBoxSensor
			this.textBoxSensor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxSensor.Location = new Point(3, 17);
			this.textBoxSensor.Name = "textBoxSensor";
			this.textBoxSensor.Size = new Size(275, 20);
			this.textBoxSensor.TabIndex = 1;
			this.textBoxSensor.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxSensor_Validating);
			// labelSensor
			this.labelSensor.AutoSize = true;
			this.labelSensor.Location = new Point(3, 0);
			this.labelSensor.Name = "labelSensor";
			this.labelSensor.Size = new Size(62, 13);
			this.labelSensor.TabIndex = 0;
			this.labelSensor.Text = "labelSensor";
			// panelCurveGraph
			this.panelCurveGraph.BorderStyle = BorderStyle.Fixed3D;
			this.panelCurveGraph.Dock = DockStyle.Fill;
			this.panelCurveGraph.Location = new Point(0, 0);
			this.panelCurveGraph.Name = "panelCurveGraph";
			this.panelCurveGraph.Size = new Size(438, 557);
			this.panelCurveGraph.TabIndex = 0;
			this.panelCurveGraph.Paint += new PaintEventHandler(this.panelCurveGraph_Paint);
			// CurveManager
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.splitContainerCurve);
			this.Controls.Add(this.toolStripCurve);
			this.Name = "CurveManager";
			this.Size = new Size(723, 588);
			this.toolStripCurve.ResumeLayout(false);
			this.toolStripCurve.PerformLayout();
			this.splitContainerCurve.Panel1.ResumeLayout(false);
			this.splitContainerCurve.Panel1.PerformLayout();
			this.splitContainerCurve.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.splitContainerCurve).EndInit();
			this.splitContainerCurve.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.dataGridViewCurve).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
