/*
 * Shows, in an eight-row grid, the controller logic program held in the device beside the one
 * being edited, and offers three toolbar actions: load a program file, remove the program, or
 * reset its setpoints. The host drives it through IUiManager. assigInfos must supply the device
 * configuration, settings, languages and the PlcCode before updateUI draws anything, and
 * loadSettings/saveSettings carry the grid column widths. Each toolbar action raises onStartEdit,
 * opens a dialog, may change the PlcCode, then raises onStopEdit with whether the user confirmed,
 * followed by onModified. Once close() has run, every guarded member only logs and returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.UI.UserControls 
{
	/// <summary>
	/// Ilocalized supplies the column header text and the control captions. IUiManager supplies the
	/// host's setup, visibility and refresh calls.
	/// </summary>
	public class PlcManager : UserControl, Ilocalized, IUiManager
	{
		// Member variables
		bool locClosing;                // true when close() was called
		/// <summary>
		/// This is a counter rather than a flag, so disable/enable pairs can nest. updateUI returns
		/// at once while it is above zero.
		/// </summary>
		int  locDisableUpdate;          // !=0: disable update to user interface
		bool[] locDisplayOptions;       // see MainWindow.displayOptions
		/// <summary>
		/// Mirrors displayOptions[0]. When true, the device column is shown and column 2 gets the
		/// 'onPc' header. Otherwise the device column is hidden and a differing device value moves
		/// into a tooltip.
		/// </summary>
		bool locOpt_OldStyleUI;         // see MainWindow.displayOptions
		DeviceConfiguration locDevConf; // assigned at assigInfos()
		SpecificSettings locSettings;   // assigned at assigInfos() or at saveSettings() or loadSettings()
		Languages locLanguages;         // assigned at assigInfos() or at onLanguageChange()
		/// <summary>
		/// Starts true. It is only read by updateUI, which passes it to MainForm.getEditingInfos.
		/// </summary>
		bool locUiEnabled;              // assigned at assigInfos() or at enableUi() (@see UiEnabler)
		/// <summary>
		/// Holds the onDevice and onEdit program images. updateUI draws nothing while this is null.
		/// </summary>
		PlcCode locPlcCode;             // assigned at assigInfos()
		// Constants
		const string ERR_OBJECT_CLOSED  = "'PlcManager' object already closed";
		// Designer members
		private System.ComponentModel.IContainer components = null;
		private ToolStrip toolStripPlc;
		private ToolStripButton toolStripButtonLoadPlc;
		private ToolStripButton toolStripButtonRemovePlc;
		private EnhancedDataGridView dataGridViewPlc;
		private DataGridViewTextBoxColumn Description;
		private DataGridViewTextBoxColumn onDevice;
		private DataGridViewTextBoxColumn onPc;
		private ToolStripButton toolStripButtonDefaultSetpointsPlc;
		// Events
		public event MainForm.StartEditDelegate onStartEdit; 
		public event MainForm.StopEditDelegate onStopEdit;
		public event MainForm.ModifiedDelegate onModified;
		// -----------

		public PlcManager()
		{
			locClosing = false;
			// Held at 1 while InitializeComponent creates the controls, so any updateUI reached
			// during that time returns without touching half-built controls.
			locDisableUpdate = 1;
			// -----------
			InitializeComponent(); // When this return, event handlers may be raised (o_O)
			// -----------
			locDisableUpdate = 0;
			locDisplayOptions = null;
			locOpt_OldStyleUI = false;
			locDevConf = null;
			locSettings = null;
			locLanguages = null;
			locUiEnabled = true;
			locPlcCode = null;
		}

		/// <summary>
		/// Only marks the control closed and drops its references; it does not dispose the
		/// controls. A second call logs and returns.
		/// </summary>
		public void close()
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			locDisplayOptions = null;
			locClosing = true;
			locDevConf = null;
			locSettings = null;
			locLanguages = null;
			locPlcCode = null;
		}
		// User interface events ---------------------------

		private void toolStripButtonRemovePlc_Click(object sender, EventArgs e)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			onRemovePlc();
		}

		private void toolStripButtonLoadPlc_Click(object sender, EventArgs e)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			onLoadPlc();
		}

		private void toolStripButtonDefaultSetpointsPlc_Click(object sender, EventArgs e)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			onDefaultSetpoint();
		}

		// Ilocalized implementation ---------------------------

		void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// A null languages is logged, but the previously saved instance is still used. Text is
			// therefore reloaded whenever any Languages has been seen before.
			if (languages == null) 
			{
				Logger.LogError("languages is null");
			}
			else 
			{
				locLanguages = languages; // Save new language
			}
			// -----------
			if (locLanguages == null) return;
			// -----------
			locLanguages.loadControlText("Plc", "", "PlcManager", this);
			// -----------
			updateColumnHeaders();
		}

		/// <summary>
		/// Only the third column's header is localized here. Its key ends in 'onPc' in old-style
		/// mode and 'value' otherwise, e.g. 'PlcManager.dataGridViewPlc.value'. With no languages
		/// the header becomes empty.
		/// </summary>
		void updateColumnHeaders()
		{
			string s = "";
			if (locLanguages != null) 
			{
				var tag = "PlcManager.dataGridViewPlc.";
	            if (locOpt_OldStyleUI) tag += "onPc";
	            else tag += "value";
				s = locLanguages.getMessage("Plc", tag);
			}
            // Index 2 is the onPc column, which InitializeComponent adds third.
            dataGridViewPlc.Columns[2].HeaderText = s;
		}

		// IUiManager implementation ---------------------------

		void IUiManager.saveSettings(SpecificSettings settings, string tag)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			if (settings == null) 
			{
				Logger.LogError("settings is null");
			}
			else locSettings = settings; 
			// -----------
			if (locSettings == null) return;
			// -----------
			dataGridViewPlc.Columns[1].Visible = true;
			// Column 1 is forced visible just before the widths are stored under tag. This undoes
			// the hiding that updateUI applies in new-style mode, until the next updateUI.
			locSettings.saveDataGridViewColWidths(dataGridViewPlc, tag);
		}

		/// <summary>
		/// Restores the column widths that saveSettings stored under the same tag.
		/// </summary>
		void IUiManager.loadSettings(SpecificSettings settings, string tag)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			if (settings == null) 
			{
				Logger.LogError("settings is null");
			}
			else locSettings = settings; 
			// -----------
			if (locSettings == null) return;
			// -----------
			locSettings.loadDataGridViewColWidths(dataGridViewPlc, tag);
		}

		void IUiManager.setVisible(bool value)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			Visible = value;
		}

		void IUiManager.updateUI(bool[] displayOptions)
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			locDisplayOptions = displayOptions;
            // Only displayOptions[0] is read. A change to it re-localizes the column 2 header even
            // while the control is hidden or not yet assigned.
            if (locDisplayOptions != null && locDisplayOptions.Length > 0)
            {
                if (locOpt_OldStyleUI != locDisplayOptions[(int)AllDisplayOptions.PROJECT]) // For IUiManager
                {
                    locOpt_OldStyleUI = locDisplayOptions[(int)AllDisplayOptions.PROJECT]; 
                    updateColumnHeaders();
                }
            }
			// -----------
			if (!Visible) return; // Do not spend time
			// -----------
			if (locPlcCode == null) return; // Not yet assigned
			// -----------
			if (locDisableUpdate > 0) return; // UI is not ready for update
			// -----------
			disableUpdate();
			// ----------
            bool canLoad = true;
            // Remove is offered only when the edited image has flash content. Default is offered
            // only when it has setpoints. Load is always offered.
            bool canRemove = locPlcCode.onEdit.flashSize > 0;
			bool canDefault = locPlcCode.onEdit.plcSetpoints.Count > 0;
            // ----------
            Color back = Color.White, fore = Color.White;
            bool editable;
            // This first call only decides editability for the current connection, access code and
            // Manufacturer level. The colours it returns are discarded, because each row
            // recomputes them with its own difference flag.
            MainForm.getEditingInfos(ref back, ref fore, out editable, locUiEnabled, locDevConf.connected, false,
                (locDevConf.accessCodeReg > 0),
                ProtectionLevel.Manufacturer, locDevConf.accessLevel 
            );
            // When editing is not allowed, all three buttons are disabled together, whatever the
            // program content.
            if (!editable)
            {
                canLoad = false;
				canRemove = false;
				canDefault = false;
            }
            // ----------
			toolStripButtonLoadPlc.Enabled = canLoad;
			toolStripButtonRemovePlc.Enabled = canRemove;
			toolStripButtonDefaultSetpointsPlc.Enabled = canDefault;
			// The grid is re-enabled on every redraw, which overrides an earlier
			// enableControls(false).
			dataGridViewPlc.Enabled = true;
			// ----------
			var s1 = ""; var s2 = ""; var s3 = ""; 
            bool spec;
			int iRow;
			// ---
			int savedCol, savedRow;
			// The selected cell is saved before Rows.Clear and restored after ResumeLayout, so a
			// redraw does not move the user's selection.
			dataGridViewPlc.saveSelectedCell(out savedCol, out savedRow); // [+]20190223
			dataGridViewPlc.SuspendLayout();
            // ---
			dataGridViewPlc.Rows.Clear();
            // There are eight fixed rows, in this order: title, description, compilation date, the
            // three versions formatted by VersionUtil, flash size, and RAM size. Index 7 falls to
            // the default case.
            for (int iData = 0; iData < 8; iData++)
			{
				switch (iData)
				{
					case 0: 
						s1 = "PlcManager.property.Title";
						s2 = locPlcCode.onDevice.title;
						s3 = locPlcCode.onEdit.title;
						break;
					case 1: 
						s1 = "PlcManager.property.Description";
						s2 = locPlcCode.onDevice.description;
						s3 = locPlcCode.onEdit.description;
						break;
					case 2: 
						s1 = "PlcManager.property.Date";
						s2 = locPlcCode.onDevice.compilationDate;
						s3 = locPlcCode.onEdit.compilationDate;
						break;
					case 3: 
						s1 = "PlcManager.property.PlcLevel";
						s2 = VersionUtil.formatVersion(locPlcCode.onDevice.plcVersion);
						s3 = VersionUtil.formatVersion(locPlcCode.onEdit.plcVersion);
						break;
					case 4: 
						s1 = "PlcManager.property.EditorLevel";
						s2 = VersionUtil.formatVersion(locPlcCode.onDevice.editorVersion);
						s3 = VersionUtil.formatVersion(locPlcCode.onEdit.editorVersion);
						break;
					case 5: 
						s1 = "PlcManager.property.CompilerLevel";
						s2 = VersionUtil.formatVersion(locPlcCode.onDevice.compilerVersion);
						s3 = VersionUtil.formatVersion(locPlcCode.onEdit.compilerVersion);
						break;
					case 6: 
						s1 = "PlcManager.property.FlashSize";
						s2 = locPlcCode.onDevice.flashSize.ToString();
						s3 = locPlcCode.onEdit.flashSize.ToString();
						break;
					default: 
						s1 = "PlcManager.property.RamSize";
						s2 = locPlcCode.onDevice.ramSize.ToString();
						s3 = locPlcCode.onEdit.ramSize.ToString();
						break;
				}
				// -----------
				if (locPlcCode.onDevice.flashSize == 0) s2 = "";
				// A side whose flashSize is 0 counts as holding no program, so every row on that
				// side is blank, size rows included. For example, with nothing on the device, the
				// whole of column 1 is empty.
				if (locPlcCode.onEdit.flashSize == 0) s3 = "";
				// -----------
				dataGridViewPlc.Rows.Add();
				// Rows.Add appends a row at the end, so the new row is always the last index.
				iRow = dataGridViewPlc.Rows.Count - 1;
				var ren = dataGridViewPlc.Rows[iRow];
                spec = false;
                // spec marks a row whose device text differs from its edited text under a
                // culture-sensitive String.Compare. It is computed only while connected, so
                // offline no row is flagged.
                if (locDevConf.connected)
					spec = String.Compare(s2, s3) != 0; 
                // The row's current style colours are passed by ref, so getEditingInfos starts
                // from them and may replace them according to spec and access.
                back = ren.Cells[0].Style.BackColor;
                fore = ren.Cells[0].Style.ForeColor;
                MainForm.getEditingInfos(ref back, ref fore, out editable, locUiEnabled, locDevConf.connected, spec,
                    (locDevConf.accessCodeReg > 0),
                    ProtectionLevel.Manufacturer, locDevConf.accessLevel 
                );
				// Column 1 is shown only in old-style mode, where device and edited values sit
				// side by side.
				dataGridViewPlc.Columns[1].Visible = locOpt_OldStyleUI;
                //--- Column 0
				ren.Cells[0].Value = locLanguages.getMessage("Plc", s1);
                ren.Cells[0].Style.ForeColor = fore;
                //--- Column 1
				ren.Cells[1].Value = s2;
                //--- Column 2
				ren.Cells[2].Value = s3;
				var ss = "";
                // In new-style mode the device value is hidden. A differing row's edited cell
                // therefore gets a tooltip: the localized 'CurrentlyInTheDevice' text, a space,
                // then the device value. All other rows get an empty tooltip, which clears any
                // earlier one.
                if (spec && !locOpt_OldStyleUI)
                {
					if (locLanguages != null)
	                    ss = locLanguages.getMessage("MainForm", "CurrentlyInTheDevice") + " ";
                    ss += s2;
                }
                ren.Cells[2].ToolTipText = ss;
                //--- Column 1
                ren.Cells[1].Style.BackColor = back;
                ren.Cells[1].Style.ForeColor = fore;
                //--- Column 2
                ren.Cells[2].Style.BackColor = back;
                ren.Cells[2].Style.ForeColor = fore;
			}
			// ---
			dataGridViewPlc.ResumeLayout();
			dataGridViewPlc.restoreSelectedCell(savedCol, savedRow);  // [+]20190223
			// ---
			enableUpdate();
		}

        /// <summary>
        /// Every input is checked before any is stored, so one null argument leaves all previous
        /// assignments in place. specificObject1 must be a PlcCode, or the cast throws. Nothing is
        /// redrawn here; the host must call updateUI afterwards.
        /// </summary>
        void IUiManager.assigInfos(DeviceConfiguration devConf, SpecificSettings settings, string settingsTag,
            Languages languages,
            ProtectionLevel requiredLevel, object specificObject1, object specificObject2
        )
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			if (settings == null)
			{
				Logger.LogError("settings is null");
				return;
			}
			// -----------
			if (devConf == null)
			{
				Logger.LogError("devConf is null");
				return;
			}
			// -----------
			if (languages == null)
			{
				Logger.LogError("languages is null");
				return;
			}
			// -----------
			if (specificObject1 == null)
			{
				Logger.LogError("specificObject is null");
				return;
			}
			// -----------
			locDevConf = devConf;
			locSettings = settings;
			locLanguages = languages;
			locPlcCode = (PlcCode)specificObject1;
		}

		/// <summary>
		/// The value is only stored. It takes effect at the next updateUI, through getEditingInfos.
		/// </summary>
		void IUiManager.enableUi(bool value)
        {
            locUiEnabled = value;
		}
			
		/// <summary>
		/// Acts immediately on the toolbar and the grid, unlike enableUi. The next updateUI turns
		/// the grid back on.
		/// </summary>
		void IUiManager.enableControls(bool value)
		{
			toolStripPlc.Enabled = value;
			dataGridViewPlc.Enabled = value;
		}

		void IUiManager.selectItem(AMenu menu, Parameter parameter)
		{
		}

		// Private members ------------------------

		private void disableUpdate()
		{
			// Must be paired with enableUpdate. If the count stays raised, every later updateUI
			// returns without drawing.
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			locDisableUpdate++;
		}

		private void enableUpdate()
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			locDisableUpdate--;
		}

		private void onLoadPlc()
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			if (onStartEdit != null) onStartEdit("MessageStatus#SelectPlcFile");
			// ----------------
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.AddExtension = true;
			dialog.CheckFileExists = true;
			dialog.CheckPathExists = true;
			dialog.Filter = "mot files (*.mot)|*.mot|All files (*.*)|*.*";
			dialog.FilterIndex = 0;
            // The dialog opens in the folder of the last chosen file, kept under
            // UserData/LastPlcFile. If GetDirectoryName rejects the stored path, the path stays
            // empty and the dialog opens in its default folder.
            string path = "";
            string last = locSettings.getSetting( SpecificSettings.BaseElements.UserData, 
                "LastPlcFile", "");
            if (last.Trim().Equals("") == false)
            {
                try
                {
                    path = System.IO.Path.GetDirectoryName(last);
                }
                catch (Exception)
                {
                }
            }
            dialog.InitialDirectory = path;
			dialog.Multiselect = false;
			dialog.SupportMultiDottedExtensions = true;
            // ret only reports whether a file was picked. It is true even when parsing later
            // reports errors.
            bool ret = dialog.ShowDialog() == DialogResult.OK;
            if (ret)
            {
                var fileName = dialog.FileName;
                // --------------
                locSettings.setSetting( SpecificSettings.BaseElements.UserData, 
                    "LastPlcFile", fileName
                );
                // -----------
                var err = new ErrorUtil();
                // Parse errors are collected in ErrorUtil and shown only if there are any.
                locPlcCode.fromMotFile(fileName, locDevConf, err);
                if (err.Count > 0) 
                    err.showErrors();
                err.close(); err = null;
            }
            // -----------
            if (onStopEdit != null) onStopEdit(ret);
			// -----------
			if (onModified != null) onModified();
			// -----------
			dataGridViewPlc.Focus();
		}

		private void onRemovePlc()
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			if (onStartEdit != null) onStartEdit("MessageStatus#DeletePlc");
			// -----------
			string s = locLanguages.getMessage("Confirm", "Title");
            // Only Yes counts as confirmation; No and Cancel both leave the program in place.
            bool ret = MessageBox.Show(
                locLanguages.getMessage("Confirm", "DoYouWantToDeletePlc"), s,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question) == DialogResult.Yes;
            if (ret)
			{
				var err = new ErrorUtil();
				locPlcCode.removePlc(locDevConf, err);
				// On errors they are shown and the grid is left as it was. On success the grid is
				// redrawn at once with the last display options.
				if (err.Count > 0)
				{
					err.showErrors();
				}
				else
				{
					((IUiManager)this).updateUI(locDisplayOptions);
				}
				err.close(); err = null;
            }
			// -----------
			if (onStopEdit != null) onStopEdit(ret);
			// -----------
			if (onModified != null) onModified();
			// -----------
			dataGridViewPlc.Focus();
		}

		private void onDefaultSetpoint()
		{
			if (locClosing) 
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// -----------
			if (onStartEdit != null) onStartEdit("Plc#PlcManager.toolStripPlc.toolStripButtonDefaultSetpointsPlc");
			// -----------
			string s = locLanguages.getMessage("Confirm", "Title");
			bool ret = MessageBox.Show( 
                locLanguages.getMessage("Confirm", "DoYouWantToSetDefaultPlcPlc"), s,
				MessageBoxButtons.YesNoCancel, 
				MessageBoxIcon.Question) == DialogResult.Yes;
			if (ret)
			{
				// foreach casts each entry to NumericParameter, so every setpoint must be one. The
				// grid is not redrawn, since setpoint values are not among its rows.
				foreach (NumericParameter prm in locPlcCode.setpoints)
					((IValue)prm).setToDefaultValue(locDevConf);
            }
			// -----------
			if (onStopEdit != null) onStopEdit(ret);
			// -----------
			if (onModified != null) onModified();
			// -----------
			dataGridViewPlc.Focus();
		}

		// Designer members ------------------------

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The columns are created in the order Description (0), onDevice (1), onPc (2), which
		/// updateUI and the settings methods address by index. EditProgrammatically keeps the cells
		/// from being edited by the user.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			this.toolStripPlc = new ToolStrip();
			this.toolStripButtonLoadPlc = new ToolStripButton();
			this.toolStripButtonRemovePlc = new ToolStripButton();
			this.toolStripButtonDefaultSetpointsPlc = new ToolStripButton();
			this.dataGridViewPlc = new EnhancedDataGridView();
			this.Description = new DataGridViewTextBoxColumn();
			this.onDevice = new DataGridViewTextBoxColumn();
			this.onPc = new DataGridViewTextBoxColumn();
			this.toolStripPlc.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPlc)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStripPlc
			// 
			this.toolStripPlc.AutoSize = false;
			this.toolStripPlc.BackColor = SystemColors.Control;
			this.toolStripPlc.CanOverflow = false;
			this.toolStripPlc.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.toolStripPlc.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStripPlc.ImageScalingSize = new Size(24, 24);
			this.toolStripPlc.Items.AddRange(new ToolStripItem[] {
				this.toolStripButtonLoadPlc,
				this.toolStripButtonRemovePlc,
				this.toolStripButtonDefaultSetpointsPlc});
			this.toolStripPlc.Location = new Point(0, 0);
			this.toolStripPlc.Name = "toolStripPlc";
			this.toolStripPlc.Size = new Size(435, 47);
			this.toolStripPlc.TabIndex = 2;
			this.toolStripPlc.Text = "toolStripPlc";
			// 
			// toolStripButtonLoadPlc
			// 
			this.toolStripButtonLoadPlc.Image = BoardPrg4.Properties.Resources.image_Open;
			this.toolStripButtonLoadPlc.ImageAlign = ContentAlignment.TopCenter;
			this.toolStripButtonLoadPlc.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonLoadPlc.Name = "toolStripButtonLoadPlc";
			this.toolStripButtonLoadPlc.Size = new Size(119, 44);
			this.toolStripButtonLoadPlc.Text = "toolStripButtonLoadPlc";
			this.toolStripButtonLoadPlc.TextAlign = ContentAlignment.BottomCenter;
			this.toolStripButtonLoadPlc.TextImageRelation = TextImageRelation.ImageAboveText;
			this.toolStripButtonLoadPlc.Click += new EventHandler(this.toolStripButtonLoadPlc_Click);
			// 
			// toolStripButtonRemovePlc
			// 
			this.toolStripButtonRemovePlc.Image = BoardPrg4.Properties.Resources.image_Remove;
			this.toolStripButtonRemovePlc.ImageAlign = ContentAlignment.TopCenter;
			this.toolStripButtonRemovePlc.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonRemovePlc.Name = "toolStripButtonRemovePlc";
			this.toolStripButtonRemovePlc.Size = new Size(135, 44);
			this.toolStripButtonRemovePlc.Text = "toolStripButtonRemovePlc";
			this.toolStripButtonRemovePlc.TextAlign = ContentAlignment.BottomCenter;
			this.toolStripButtonRemovePlc.TextImageRelation = TextImageRelation.ImageAboveText;
			this.toolStripButtonRemovePlc.Click += new EventHandler(this.toolStripButtonRemovePlc_Click);
			// 
			// toolStripButtonDefaultSetpointsPlc
			// 
			this.toolStripButtonDefaultSetpointsPlc.Image = BoardPrg4.Properties.Resources.image_New;
			this.toolStripButtonDefaultSetpointsPlc.ImageAlign = ContentAlignment.TopCenter;
			this.toolStripButtonDefaultSetpointsPlc.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonDefaultSetpointsPlc.Name = "toolStripButtonDefaultSetpointsPlc";
			this.toolStripButtonDefaultSetpointsPlc.Size = new Size(173, 44);
			this.toolStripButtonDefaultSetpointsPlc.Text = "toolStripButtonDefaultSetpointsPlc";
			this.toolStripButtonDefaultSetpointsPlc.TextAlign = ContentAlignment.BottomCenter;
			this.toolStripButtonDefaultSetpointsPlc.TextImageRelation = TextImageRelation.ImageAboveText;
			this.toolStripButtonDefaultSetpointsPlc.Click += new EventHandler(this.toolStripButtonDefaultSetpointsPlc_Click);
			// 
			// dataGridViewPlc
			// 
			this.dataGridViewPlc.AllowUserToAddRows = false;
			this.dataGridViewPlc.AllowUserToDeleteRows = false;
			this.dataGridViewPlc.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.BackColor = Color.White;
			this.dataGridViewPlc.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Control;
			dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
			this.dataGridViewPlc.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.dataGridViewPlc.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewPlc.Columns.AddRange(new DataGridViewColumn[] {
				this.Description,
				this.onDevice,
				this.onPc});
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = SystemColors.Window;
			dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle3.SelectionBackColor = SystemColors.InactiveCaption;
			dataGridViewCellStyle3.SelectionForeColor = SystemColors.InactiveCaptionText;
			dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
			this.dataGridViewPlc.DefaultCellStyle = dataGridViewCellStyle3;
			this.dataGridViewPlc.Dock = DockStyle.Fill;
			this.dataGridViewPlc.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dataGridViewPlc.EnableHeadersVisualStyles = false;
			this.dataGridViewPlc.Location = new Point(0, 47);
			this.dataGridViewPlc.Name = "dataGridViewPlc";
			this.dataGridViewPlc.RowHeadersVisible = false;
			dataGridViewCellStyle4.BackColor = SystemColors.Control;
			this.dataGridViewPlc.RowsDefaultCellStyle = dataGridViewCellStyle4;
			this.dataGridViewPlc.SelectionMode = DataGridViewSelectionMode.CellSelect;
			this.dataGridViewPlc.Size = new Size(435, 103);
			this.dataGridViewPlc.TabIndex = 7;
			// 
			// Description
			// 
			this.Description.HeaderText = "Description";
			this.Description.Name = "Description";
			this.Description.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// onDevice
			// 
			this.onDevice.HeaderText = "onDevice";
			this.onDevice.Name = "onDevice";
			this.onDevice.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// onPc
			// 
			this.onPc.HeaderText = "onPc";
			this.onPc.Name = "onPc";
			this.onPc.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// PlcManager
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.dataGridViewPlc);
			this.Controls.Add(this.toolStripPlc);
			this.Name = "PlcManager";
			this.Size = new Size(435, 150);
			this.toolStripPlc.ResumeLayout(false);
			this.toolStripPlc.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPlc)).EndInit();
			this.ResumeLayout(false);
		}
    }
}
