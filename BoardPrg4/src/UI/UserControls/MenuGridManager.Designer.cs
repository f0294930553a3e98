namespace BoardPrg4.UI.UserControls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using BoardPrg4.Biz;
	using BoardPrg4.GenericBiz;


	partial class MenuGridManager
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainerMenuGrid;
		private LogManager logManager;
		private CalendarManager calendarManager;


		private enum gridColumns
		{
			COL_ID = 0,
			COL_DESCR,
			COL_UNIT,
			COL_ONDEV,
			COL_ONPC
		};

		
		protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Codice generato da Progettazione componenti

		/// <summary> 
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuGridManager));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainerMenuGrid = new System.Windows.Forms.SplitContainer();
            this.treeViewMenus = new System.Windows.Forms.TreeView();
            this.imageListIcons = new System.Windows.Forms.ImageList(this.components);
            this.logManager = new BoardPrg4.UI.UserControls.LogManager();
            this.calendarManager = new BoardPrg4.UI.UserControls.CalendarManager();
            this.andOrLogicManager2 = new BoardPrg4.UI.UserControls.AndOrLogicManager();
            this.andOrLogicManager1 = new BoardPrg4.UI.UserControls.AndOrLogicManager();
            this.curveManager = new BoardPrg4.UI.UserControls.CurveManager();
            this.checkBoxReverse = new System.Windows.Forms.CheckBox();
            this.dataGridViewParams = new EnhancedDataGridView();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Units = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.onDevice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.onPc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMenuGrid)).BeginInit();
            this.splitContainerMenuGrid.Panel1.SuspendLayout();
            this.splitContainerMenuGrid.Panel2.SuspendLayout();
            this.splitContainerMenuGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParams)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerMenuGrid
            // 
            this.splitContainerMenuGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMenuGrid.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMenuGrid.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMenuGrid.Name = "splitContainerMenuGrid";
            // 
            // splitContainerMenuGrid.Panel1
            // 
            this.splitContainerMenuGrid.Panel1.Controls.Add(this.treeViewMenus);
            // 
            // splitContainerMenuGrid.Panel2
            // 
            this.splitContainerMenuGrid.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerMenuGrid.Panel2.Controls.Add(this.logManager);
            this.splitContainerMenuGrid.Panel2.Controls.Add(this.calendarManager);
            this.splitContainerMenuGrid.Panel2.Controls.Add(this.andOrLogicManager2);
            this.splitContainerMenuGrid.Panel2.Controls.Add(this.andOrLogicManager1);
            this.splitContainerMenuGrid.Panel2.Controls.Add(this.curveManager);
            this.splitContainerMenuGrid.Panel2.Controls.Add(this.checkBoxReverse);
            this.splitContainerMenuGrid.Panel2.Controls.Add(this.dataGridViewParams);
            this.splitContainerMenuGrid.Panel2.Resize += new System.EventHandler(splitContainerMenuGrid_Panel2_Resize);
            this.splitContainerMenuGrid.Size = new System.Drawing.Size(827, 583);
            this.splitContainerMenuGrid.SplitterDistance = 274;
            this.splitContainerMenuGrid.TabIndex = 4;
            // 
            // treeViewMenus
            // 
            this.treeViewMenus.BackColor = System.Drawing.SystemColors.Window;
            this.treeViewMenus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewMenus.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewMenus.HideSelection = false;
            this.treeViewMenus.ImageIndex = 0;
            this.treeViewMenus.ImageList = this.imageListIcons;
            this.treeViewMenus.Location = new System.Drawing.Point(0, 0);
            this.treeViewMenus.Name = "treeViewMenus";
            this.treeViewMenus.SelectedImageIndex = 0;
            this.treeViewMenus.Size = new System.Drawing.Size(274, 583);
            this.treeViewMenus.TabIndex = 6;
            this.treeViewMenus.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(treeViewMenus_AfterSelect);
            this.treeViewMenus.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(treeViewMenus_NodeMouseClick);
            this.treeViewMenus.MouseClick += new System.Windows.Forms.MouseEventHandler(treeViewMenus_MouseClick);
            // 
            // imageListIcons
            // 
            this.imageListIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListIcons.ImageStream")));
            this.imageListIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListIcons.Images.SetKeyName(0, "Different");
            this.imageListIcons.Images.SetKeyName(1, "Ok");
            this.imageListIcons.Images.SetKeyName(2, "No");
            // 
            // logManager
            // 
            this.logManager.Location = new System.Drawing.Point(70, 136);
            this.logManager.Name = "logManager";
            this.logManager.Size = new System.Drawing.Size(480, 336);
            this.logManager.TabIndex = 11;
            // 
            // calendarManager
            // 
            this.calendarManager.AutoScroll = true;
            this.calendarManager.Location = new System.Drawing.Point(175, 94);
            this.calendarManager.Name = "calendarManager";
            this.calendarManager.Size = new System.Drawing.Size(424, 327);
            this.calendarManager.TabIndex = 10;
            this.calendarManager.Visible = false;
            // 
            // andOrLogicManager2
            // 
            this.andOrLogicManager2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.andOrLogicManager2.Location = new System.Drawing.Point(232, 441);
            this.andOrLogicManager2.Name = "andOrLogicManager2";
            this.andOrLogicManager2.Size = new System.Drawing.Size(322, 123);
            this.andOrLogicManager2.TabIndex = 9;
            // 
            // andOrLogicManager1
            // 
            this.andOrLogicManager1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.andOrLogicManager1.Location = new System.Drawing.Point(18, 384);
            this.andOrLogicManager1.Name = "andOrLogicManager1";
            this.andOrLogicManager1.Size = new System.Drawing.Size(322, 123);
            this.andOrLogicManager1.TabIndex = 8;
            // 
            // curveManager
            // 
            this.curveManager.Location = new System.Drawing.Point(4, 241);
            this.curveManager.Name = "curveManager";
            this.curveManager.Size = new System.Drawing.Size(422, 117);
            this.curveManager.TabIndex = 7;
            // 
            // checkBoxReverse
            // 
            this.checkBoxReverse.AutoSize = true;
            this.checkBoxReverse.Location = new System.Drawing.Point(4, 1);
            this.checkBoxReverse.Name = "checkBoxReverse";
            this.checkBoxReverse.Size = new System.Drawing.Size(114, 17);
            this.checkBoxReverse.TabIndex = 6;
            this.checkBoxReverse.Text = "checkBoxReverse";
            this.checkBoxReverse.UseVisualStyleBackColor = true;
            this.checkBoxReverse.CheckedChanged += new System.EventHandler(checkBoxReverse_CheckedChanged);
            // 
            // dataGridViewParams
            // 
            this.dataGridViewParams.AllowUserToAddRows = false;
            this.dataGridViewParams.AllowUserToDeleteRows = false;
            this.dataGridViewParams.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.dataGridViewParams.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewParams.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewParams.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewParams.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewParams.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ID,
            this.Description,
            this.Units,
            this.onDevice,
            this.onPc});
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.InactiveCaption;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewParams.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewParams.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewParams.EnableHeadersVisualStyles = false;
            this.dataGridViewParams.Location = new System.Drawing.Point(3, 30);
            this.dataGridViewParams.Name = "dataGridViewParams";
            this.dataGridViewParams.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewParams.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewParams.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewParams.Size = new System.Drawing.Size(543, 193);
            this.dataGridViewParams.TabIndex = 5;
            this.dataGridViewParams.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(dataGridViewParams_CellDoubleClick);
            this.dataGridViewParams.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(dataGridViewParams_CellMouseDown);
            this.dataGridViewParams.KeyDown += new System.Windows.Forms.KeyEventHandler(dataGridViewParams_KeyDown);
            // 
            // ID
            // 
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ID.Width = 50;
            // 
            // Description
            // 
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Units
            // 
            this.Units.HeaderText = "Units";
            this.Units.Name = "Units";
            this.Units.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // onDevice
            // 
            this.onDevice.HeaderText = "onDevice";
            this.onDevice.Name = "onDevice";
            this.onDevice.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // onPc
            // 
            this.onPc.HeaderText = "onPc";
            this.onPc.Name = "onPc";
            this.onPc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // MenuGridManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMenuGrid);
            this.Name = "MenuGridManager";
            this.Size = new System.Drawing.Size(827, 583);
            this.splitContainerMenuGrid.Panel1.ResumeLayout(false);
            this.splitContainerMenuGrid.Panel2.ResumeLayout(false);
            this.splitContainerMenuGrid.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMenuGrid)).EndInit();
            this.splitContainerMenuGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParams)).EndInit();
            this.ResumeLayout(false);

		}

    #endregion
    private CurveManager curveManager;
    private System.Windows.Forms.CheckBox checkBoxReverse;
		

		private AndOrLogicManager andOrLogicManager2;
		private AndOrLogicManager andOrLogicManager1;
		private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.DataGridViewTextBoxColumn Units;
        private System.Windows.Forms.DataGridViewTextBoxColumn onDevice;
        private System.Windows.Forms.DataGridViewTextBoxColumn onPc;
        public TreeView treeViewMenus;
        private ImageList imageListIcons;
        public EnhancedDataGridView dataGridViewParams;
    }
}
