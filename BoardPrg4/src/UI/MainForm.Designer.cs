namespace BoardPrg4.UI
{
    partial class MainForm
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Liberare le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStripMain = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileImport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileCancelDifferences = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuFilePrintSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFilePrint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuFileLang = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileSep3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuFileSelectDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileSep4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuFileOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileSep5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuFileEnhancedFeatures = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuFileSep6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuView = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuViewConfiguration = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuViewCounters = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuComm = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommSelectResource = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommSelectAddress = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuCommConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuCommRead = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommWrite = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuData = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuDataJobInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommands = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommandsClock = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommandsUploadLanguge = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuCommandsFind = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControlCategories = new System.Windows.Forms.TabControl();
            this.contextMenuData = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuDataDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDataCancelDifferences = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPageParameters = new System.Windows.Forms.TabPage();
            this.menuGridManager = new UserControls.MenuGridManager();
            this.plcManager = new UserControls.PlcManager();
            this.tabPageIO = new System.Windows.Forms.TabPage();
            this.tabPageAuxConf = new System.Windows.Forms.TabPage();
            this.tabPageTimers = new System.Windows.Forms.TabPage();
            this.tabPageCounters = new System.Windows.Forms.TabPage();
            this.tabPagePlc = new System.Windows.Forms.TabPage();
            this.tabPageLogs = new System.Windows.Forms.TabPage();
            this.tabPageCalendars = new System.Windows.Forms.TabPage();
            this.imageListIcons = new System.Windows.Forms.ImageList(this.components);
            this.toolStripCommands = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonDataNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDataLoad = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDataImport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDataSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDataDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDataCancelDifferences = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDataPrint = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonViewConfiguration = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonViewCounters = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboBoxCommRes = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButtonCommSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCommConnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCommDisconnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCommRead = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCommWrite = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSep3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboAccessLevel = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabelAccessLevel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonSep4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripTextBoxSearch = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonCommandsSearch = new System.Windows.Forms.ToolStripButton();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.toolStripStatus = new System.Windows.Forms.ToolStrip();
            this.toolStripStatusDeviceInfo = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorDeviceInfo = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripStatusDeviceSN = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorDeviceSN = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelUpdate = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorUpdate = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripStatusJobInfos = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorJobInfos = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripStatusInfo = new System.Windows.Forms.ToolStripLabel();
            this.toolStripStatusProgressInfo = new System.Windows.Forms.ToolStripLabel();
            this.toolStripStatusProgressValue = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusProgressAbort = new System.Windows.Forms.ToolStripButton();
            this.toolStripStatusCommCounters = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorCommCounters = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripStatusCommAddress = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorCommAddress = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripStatusCommRes = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorCommRes = new System.Windows.Forms.ToolStripSeparator();
            this.timerForTasks = new System.Windows.Forms.Timer(this.components);
            this.imageListFlags = new System.Windows.Forms.ImageList(this.components);
            this.menuStripMain.SuspendLayout();
            this.tabControlCategories.SuspendLayout();
            this.contextMenuData.SuspendLayout();
            this.tabPageParameters.SuspendLayout();
            this.toolStripCommands.SuspendLayout();
            this.toolStripStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripMain
            // 
            this.menuStripMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuFile,
            this.toolStripMenuView,
            this.toolStripMenuComm,
            this.toolStripMenuData,
            this.toolStripMenuCommands});
            this.menuStripMain.Location = new System.Drawing.Point(0, 0);
            this.menuStripMain.Name = "menuStripMain";
            this.menuStripMain.Size = new System.Drawing.Size(1042, 24);
            this.menuStripMain.TabIndex = 0;
            this.menuStripMain.Text = "menuStripMain";
            // 
            // toolStripMenuFile
            // 
            this.toolStripMenuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuFileNew,
            this.toolStripMenuFileLoad,
            this.toolStripMenuFileImport,
            this.toolStripMenuFileSave,
            this.toolStripMenuFileDefault,
            this.toolStripMenuFileCancelDifferences,
            this.toolStripMenuFileSep1,
            this.toolStripMenuFilePrintSetup,
            this.toolStripMenuFilePrint,
            this.toolStripMenuFileSep2,
            this.toolStripMenuFileLang,
            this.toolStripMenuFileSep3,
            this.toolStripMenuFileSelectDevice,
            this.toolStripMenuFileSep4,
            this.toolStripMenuFileOptions,
            this.toolStripMenuFileSep5,
            this.toolStripMenuFileEnhancedFeatures,
            this.toolStripMenuFileSep6,
            this.toolStripMenuFileExit});
            this.toolStripMenuFile.Name = "toolStripMenuFile";
            this.toolStripMenuFile.Size = new System.Drawing.Size(100, 20);
            this.toolStripMenuFile.Text = "toolStripMenuFile";
            this.toolStripMenuFile.Visible = false;
            // 
            // toolStripMenuFileNew
            // 
            this.toolStripMenuFileNew.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuFileNew.Image")));
            this.toolStripMenuFileNew.Name = "toolStripMenuFileNew";
            this.toolStripMenuFileNew.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileNew.Text = "toolStripMenuFileNew";
            this.toolStripMenuFileNew.Visible = false;
            this.toolStripMenuFileNew.Click += new System.EventHandler(this.toolStripMenuFileNew_Click);
            // 
            // toolStripMenuFileLoad
            // 
            this.toolStripMenuFileLoad.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuFileLoad.Image")));
            this.toolStripMenuFileLoad.Name = "toolStripMenuFileLoad";
            this.toolStripMenuFileLoad.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.toolStripMenuFileLoad.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileLoad.Text = "toolStripMenuFileLoad";
            this.toolStripMenuFileLoad.Visible = false;
            this.toolStripMenuFileLoad.Click += new System.EventHandler(this.toolStripMenuFileLoad_Click);
            // 
            // toolStripMenuFileImport
            // 
            this.toolStripMenuFileImport.Image = global::BoardPrg4.Properties.Resources.image_Import;
            this.toolStripMenuFileImport.Name = "toolStripMenuFileImport";
            this.toolStripMenuFileImport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.toolStripMenuFileImport.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileImport.Text = "toolStripMenuFileImport";
            this.toolStripMenuFileImport.Visible = false;
            this.toolStripMenuFileImport.Click += new System.EventHandler(this.toolStripMenuFileImport_Click);
            // 
            // toolStripMenuFileSave
            // 
            this.toolStripMenuFileSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuFileSave.Image")));
            this.toolStripMenuFileSave.Name = "toolStripMenuFileSave";
            this.toolStripMenuFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.toolStripMenuFileSave.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileSave.Text = "toolStripMenuFileSave";
            this.toolStripMenuFileSave.Visible = false;
            this.toolStripMenuFileSave.Click += new System.EventHandler(this.toolStripMenuFileSave_Click);
            // 
            // toolStripMenuFileDefault
            // 
            this.toolStripMenuFileDefault.Image = global::BoardPrg4.Properties.Resources.image_Default;
            this.toolStripMenuFileDefault.Name = "toolStripMenuFileDefault";
            this.toolStripMenuFileDefault.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileDefault.Text = "toolStripMenuFileDefault";
            this.toolStripMenuFileDefault.Visible = false;
            this.toolStripMenuFileDefault.Click += new System.EventHandler(this.toolStripMenuFileDefault_Click);
            // 
            // toolStripMenuFileCancelDifferences
            // 
            this.toolStripMenuFileCancelDifferences.Image = global::BoardPrg4.Properties.Resources.image_Restore;
            this.toolStripMenuFileCancelDifferences.Name = "toolStripMenuFileCancelDifferences";
            this.toolStripMenuFileCancelDifferences.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileCancelDifferences.Text = "toolStripMenuFileCancelDifferences";
            this.toolStripMenuFileCancelDifferences.Visible = false;
            this.toolStripMenuFileCancelDifferences.Click += new System.EventHandler(this.toolStripMenuFileCancelDifferences_Click);
            // 
            // toolStripMenuFileSep1
            // 
            this.toolStripMenuFileSep1.Name = "toolStripMenuFileSep1";
            this.toolStripMenuFileSep1.Size = new System.Drawing.Size(251, 6);
            this.toolStripMenuFileSep1.Visible = false;
            // 
            // toolStripMenuFilePrintSetup
            // 
            this.toolStripMenuFilePrintSetup.Name = "toolStripMenuFilePrintSetup";
            this.toolStripMenuFilePrintSetup.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFilePrintSetup.Text = "toolStripMenuFilePrintSetup";
            this.toolStripMenuFilePrintSetup.Visible = false;
            this.toolStripMenuFilePrintSetup.Click += new System.EventHandler(this.toolStripMenuFilePrintSetup_Click);
            // 
            // toolStripMenuFilePrint
            // 
            this.toolStripMenuFilePrint.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuFilePrint.Image")));
            this.toolStripMenuFilePrint.Name = "toolStripMenuFilePrint";
            this.toolStripMenuFilePrint.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFilePrint.Text = "toolStripMenuFilePrint";
            this.toolStripMenuFilePrint.Visible = false;
            this.toolStripMenuFilePrint.Click += new System.EventHandler(this.toolStripMenuFilePrint_Click);
            // 
            // toolStripMenuFileSep2
            // 
            this.toolStripMenuFileSep2.Name = "toolStripMenuFileSep2";
            this.toolStripMenuFileSep2.Size = new System.Drawing.Size(251, 6);
            this.toolStripMenuFileSep2.Visible = false;
            // 
            // toolStripMenuFileLang
            // 
            this.toolStripMenuFileLang.Name = "toolStripMenuFileLang";
            this.toolStripMenuFileLang.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileLang.Text = "toolStripMenuFileLang";
            // 
            // toolStripMenuFileSep3
            // 
            this.toolStripMenuFileSep3.Name = "toolStripMenuFileSep3";
            this.toolStripMenuFileSep3.Size = new System.Drawing.Size(251, 6);
            // 
            // toolStripMenuFileSelectDevice
            // 
            this.toolStripMenuFileSelectDevice.Name = "toolStripMenuFileSelectDevice";
            this.toolStripMenuFileSelectDevice.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
            this.toolStripMenuFileSelectDevice.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileSelectDevice.Text = "toolStripMenuFileSelectDevice";
            this.toolStripMenuFileSelectDevice.Visible = false;
            this.toolStripMenuFileSelectDevice.Click += new System.EventHandler(this.toolStripMenuFileSelectDevice_Click);
            // 
            // toolStripMenuFileSep4
            // 
            this.toolStripMenuFileSep4.Name = "toolStripMenuFileSep4";
            this.toolStripMenuFileSep4.Size = new System.Drawing.Size(251, 6);
            this.toolStripMenuFileSep4.Visible = false;
            // 
            // toolStripMenuFileOptions
            // 
            this.toolStripMenuFileOptions.Image = global::BoardPrg4.Properties.Resources.options;
            this.toolStripMenuFileOptions.Name = "toolStripMenuFileOptions";
            this.toolStripMenuFileOptions.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.toolStripMenuFileOptions.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileOptions.Text = "toolStripMenuFileOptions";
            this.toolStripMenuFileOptions.Visible = false;
            this.toolStripMenuFileOptions.Click += new System.EventHandler(this.toolStripMenuFileOptions_Click);
            // 
            // toolStripMenuFileSep5
            // 
            this.toolStripMenuFileSep5.Name = "toolStripMenuFileSep5";
            this.toolStripMenuFileSep5.Size = new System.Drawing.Size(251, 6);
            this.toolStripMenuFileSep5.Visible = false;
            // 
            // toolStripMenuFileEnhancedFeatures
            // 
            this.toolStripMenuFileEnhancedFeatures.Name = "toolStripMenuFileEnhancedFeatures";
            this.toolStripMenuFileEnhancedFeatures.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileEnhancedFeatures.Text = "toolStripMenuFileEnhancedFeatures";
            this.toolStripMenuFileEnhancedFeatures.Visible = false;
            this.toolStripMenuFileEnhancedFeatures.Click += new System.EventHandler(this.toolStripMenuFileEnhancedFeatures_Click);
            // 
            // toolStripMenuFileSep6
            // 
            this.toolStripMenuFileSep6.Name = "toolStripMenuFileSep6";
            this.toolStripMenuFileSep6.Size = new System.Drawing.Size(251, 6);
            this.toolStripMenuFileSep6.Visible = false;
            // 
            // toolStripMenuFileExit
            // 
            this.toolStripMenuFileExit.Name = "toolStripMenuFileExit";
            this.toolStripMenuFileExit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.toolStripMenuFileExit.Size = new System.Drawing.Size(254, 22);
            this.toolStripMenuFileExit.Text = "toolStripMenuFileExit";
            this.toolStripMenuFileExit.Click += new System.EventHandler(this.toolStripMenuFileExit_Click);
            // 
            // toolStripMenuView
            // 
            this.toolStripMenuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuViewConfiguration,
            this.toolStripMenuViewCounters});
            this.toolStripMenuView.Name = "toolStripMenuView";
            this.toolStripMenuView.Size = new System.Drawing.Size(107, 20);
            this.toolStripMenuView.Text = "toolStripMenuView";
            this.toolStripMenuView.Visible = false;
            // 
            // toolStripMenuViewConfiguration
            // 
            this.toolStripMenuViewConfiguration.CheckOnClick = true;
            this.toolStripMenuViewConfiguration.Image = global::BoardPrg4.Properties.Resources.image_Wrench;
            this.toolStripMenuViewConfiguration.Name = "toolStripMenuViewConfiguration";
            this.toolStripMenuViewConfiguration.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.toolStripMenuViewConfiguration.Size = new System.Drawing.Size(259, 22);
            this.toolStripMenuViewConfiguration.Text = "toolStripMenuViewConfiguration";
            this.toolStripMenuViewConfiguration.Visible = false;
            this.toolStripMenuViewConfiguration.CheckedChanged += new System.EventHandler(this.toolStripMenuViewConfiguration_CheckedChanged);
            // 
            // toolStripMenuViewCounters
            // 
            this.toolStripMenuViewCounters.CheckOnClick = true;
            this.toolStripMenuViewCounters.Image = global::BoardPrg4.Properties.Resources.image_Counters;
            this.toolStripMenuViewCounters.Name = "toolStripMenuViewCounters";
            this.toolStripMenuViewCounters.Size = new System.Drawing.Size(259, 22);
            this.toolStripMenuViewCounters.Text = "toolStripMenuViewCounters";
            this.toolStripMenuViewCounters.Visible = false;
            this.toolStripMenuViewCounters.CheckedChanged += new System.EventHandler(this.toolStripMenuViewCounters_CheckedChanged);
            // 
            // toolStripMenuComm
            // 
            this.toolStripMenuComm.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuCommSelectResource,
            this.toolStripMenuCommSelectAddress,
            this.toolStripMenuCommSettings,
            this.toolStripMenuCommSep1,
            this.toolStripMenuCommConnect,
            this.toolStripMenuCommDisconnect,
            this.toolStripMenuCommSep2,
            this.toolStripMenuCommRead,
            this.toolStripMenuCommWrite});
            this.toolStripMenuComm.Name = "toolStripMenuComm";
            this.toolStripMenuComm.Size = new System.Drawing.Size(113, 20);
            this.toolStripMenuComm.Text = "toolStripMenuComm";
            this.toolStripMenuComm.Visible = false;
            // 
            // toolStripMenuCommSelectResource
            // 
            this.toolStripMenuCommSelectResource.Name = "toolStripMenuCommSelectResource";
            this.toolStripMenuCommSelectResource.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.toolStripMenuCommSelectResource.Size = new System.Drawing.Size(279, 22);
            this.toolStripMenuCommSelectResource.Text = "toolStripMenuCommSelectResource";
            this.toolStripMenuCommSelectResource.Click += new System.EventHandler(this.toolStripMenuCommSelectResource_Click);
            // 
            // toolStripMenuCommSelectAddress
            // 
            this.toolStripMenuCommSelectAddress.Name = "toolStripMenuCommSelectAddress";
            this.toolStripMenuCommSelectAddress.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.toolStripMenuCommSelectAddress.Size = new System.Drawing.Size(279, 22);
            this.toolStripMenuCommSelectAddress.Text = "toolStripMenuCommSelectAddress";
            this.toolStripMenuCommSelectAddress.Click += new System.EventHandler(this.toolStripMenuCommSelectAddress_Click);
            // 
            // toolStripMenuCommSettings
            // 
            this.toolStripMenuCommSettings.Name = "toolStripMenuCommSettings";
            this.toolStripMenuCommSettings.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
            this.toolStripMenuCommSettings.Size = new System.Drawing.Size(279, 22);
            this.toolStripMenuCommSettings.Text = "toolStripMenuCommSettings";
            this.toolStripMenuCommSettings.Click += new System.EventHandler(this.toolStripMenuCommSettings_Click);
            // 
            // toolStripMenuCommSep1
            // 
            this.toolStripMenuCommSep1.Name = "toolStripMenuCommSep1";
            this.toolStripMenuCommSep1.Size = new System.Drawing.Size(276, 6);
            // 
            // toolStripMenuCommConnect
            // 
            this.toolStripMenuCommConnect.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuCommConnect.Image")));
            this.toolStripMenuCommConnect.Name = "toolStripMenuCommConnect";
            this.toolStripMenuCommConnect.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.toolStripMenuCommConnect.Size = new System.Drawing.Size(279, 22);
            this.toolStripMenuCommConnect.Text = "toolStripMenuCommConnect";
            this.toolStripMenuCommConnect.Click += new System.EventHandler(this.toolStripMenuCommConnect_Click);
            // 
            // toolStripMenuCommDisconnect
            // 
            this.toolStripMenuCommDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuCommDisconnect.Image")));
            this.toolStripMenuCommDisconnect.Name = "toolStripMenuCommDisconnect";
            this.toolStripMenuCommDisconnect.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.toolStripMenuCommDisconnect.Size = new System.Drawing.Size(279, 22);
            this.toolStripMenuCommDisconnect.Text = "toolStripMenuCommDisconnect";
            this.toolStripMenuCommDisconnect.Click += new System.EventHandler(this.toolStripMenuCommDisconnect_Click);
            // 
            // toolStripMenuCommSep2
            // 
            this.toolStripMenuCommSep2.Name = "toolStripMenuCommSep2";
            this.toolStripMenuCommSep2.Size = new System.Drawing.Size(276, 6);
            // 
            // toolStripMenuCommRead
            // 
            this.toolStripMenuCommRead.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuCommRead.Image")));
            this.toolStripMenuCommRead.Name = "toolStripMenuCommRead";
            this.toolStripMenuCommRead.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.toolStripMenuCommRead.Size = new System.Drawing.Size(279, 22);
            this.toolStripMenuCommRead.Text = "toolStripMenuCommRead";
            this.toolStripMenuCommRead.Click += new System.EventHandler(this.toolStripMenuCommRead_Click);
            // 
            // toolStripMenuCommWrite
            // 
            this.toolStripMenuCommWrite.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuCommWrite.Image")));
            this.toolStripMenuCommWrite.Name = "toolStripMenuCommWrite";
            this.toolStripMenuCommWrite.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.toolStripMenuCommWrite.Size = new System.Drawing.Size(279, 22);
            this.toolStripMenuCommWrite.Text = "toolStripMenuCommWrite";
            this.toolStripMenuCommWrite.Click += new System.EventHandler(this.toolStripMenuCommWrite_Click);
            // 
            // toolStripMenuData
            // 
            this.toolStripMenuData.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuDataJobInfo});
            this.toolStripMenuData.Name = "toolStripMenuData";
            this.toolStripMenuData.Size = new System.Drawing.Size(107, 20);
            this.toolStripMenuData.Text = "toolStripMenuData";
            this.toolStripMenuData.Visible = false;
            // 
            // toolStripMenuDataJobInfo
            // 
            this.toolStripMenuDataJobInfo.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuDataJobInfo.Image")));
            this.toolStripMenuDataJobInfo.Name = "toolStripMenuDataJobInfo";
            this.toolStripMenuDataJobInfo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.toolStripMenuDataJobInfo.Size = new System.Drawing.Size(234, 22);
            this.toolStripMenuDataJobInfo.Text = "toolStripMenuDataJobInfo";
            this.toolStripMenuDataJobInfo.Click += new System.EventHandler(this.toolStripMenuDataJobInfo_Click);
            // 
            // toolStripMenuCommands
            // 
            this.toolStripMenuCommands.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuCommandsClock,
            this.toolStripMenuCommandsUploadLanguge,
            this.toolStripMenuCommandsFind});
            this.toolStripMenuCommands.Name = "toolStripMenuCommands";
            this.toolStripMenuCommands.Size = new System.Drawing.Size(136, 20);
            this.toolStripMenuCommands.Text = "toolStripMenuCommands";
            this.toolStripMenuCommands.Visible = false;
            // 
            // toolStripMenuCommandsClock
            // 
            this.toolStripMenuCommandsClock.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuCommandsClock.Image")));
            this.toolStripMenuCommandsClock.Name = "toolStripMenuCommandsClock";
            this.toolStripMenuCommandsClock.Size = new System.Drawing.Size(267, 22);
            this.toolStripMenuCommandsClock.Text = "toolStripMenuCommandsClock";
            this.toolStripMenuCommandsClock.Click += new System.EventHandler(this.toolStripMenuCommandsClock_Click);
            // 
            // toolStripMenuCommandsUploadLanguge
            // 
            this.toolStripMenuCommandsUploadLanguge.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuCommandsUploadLanguge.Image")));
            this.toolStripMenuCommandsUploadLanguge.Name = "toolStripMenuCommandsUploadLanguge";
            this.toolStripMenuCommandsUploadLanguge.Size = new System.Drawing.Size(267, 22);
            this.toolStripMenuCommandsUploadLanguge.Text = "toolStripMenuCommandsUploadLanguge";
            this.toolStripMenuCommandsUploadLanguge.Click += new System.EventHandler(this.toolStripMenuCommandsUploadLanguge_Click);
            // 
            // toolStripMenuCommandsFind
            // 
            this.toolStripMenuCommandsFind.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuCommandsFind.Image")));
            this.toolStripMenuCommandsFind.Name = "toolStripMenuCommandsFind";
            this.toolStripMenuCommandsFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.toolStripMenuCommandsFind.Size = new System.Drawing.Size(267, 22);
            this.toolStripMenuCommandsFind.Text = "toolStripMenuCommandsFind";
            this.toolStripMenuCommandsFind.Click += new System.EventHandler(this.toolStripMenuCommandsFind_Click);
            // 
            // tabControlCategories
            // 
            this.tabControlCategories.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlCategories.ContextMenuStrip = this.contextMenuData;
            this.tabControlCategories.Controls.Add(this.tabPageParameters);
            this.tabControlCategories.Controls.Add(this.tabPageIO);
            this.tabControlCategories.Controls.Add(this.tabPageAuxConf);
            this.tabControlCategories.Controls.Add(this.tabPageTimers);
            this.tabControlCategories.Controls.Add(this.tabPageCounters);
            this.tabControlCategories.Controls.Add(this.tabPagePlc);
            this.tabControlCategories.Controls.Add(this.tabPageLogs);
            this.tabControlCategories.Controls.Add(this.tabPageCalendars);
            this.tabControlCategories.ImageList = this.imageListIcons;
            this.tabControlCategories.Location = new System.Drawing.Point(0, 71);
            this.tabControlCategories.Name = "tabControlCategories";
            this.tabControlCategories.SelectedIndex = 0;
            this.tabControlCategories.Size = new System.Drawing.Size(1042, 634);
            this.tabControlCategories.TabIndex = 5;
            this.tabControlCategories.Visible = false;
            this.tabControlCategories.SelectedIndexChanged += new System.EventHandler(this.tabControlCategories_SelectedIndexChanged);
            this.tabControlCategories.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabControlCategories_MouseDown);
            // 
            // contextMenuData
            // 
            this.contextMenuData.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenuDataDefault,
            this.contextMenuDataCancelDifferences});
            this.contextMenuData.Name = "contextMenuStrip";
            this.contextMenuData.Size = new System.Drawing.Size(265, 48);
            // 
            // contextMenuDataDefault
            // 
            this.contextMenuDataDefault.Image = global::BoardPrg4.Properties.Resources.image_Default;
            this.contextMenuDataDefault.Name = "contextMenuDataDefault";
            this.contextMenuDataDefault.Size = new System.Drawing.Size(264, 22);
            this.contextMenuDataDefault.Text = "contextMenuDataDefault";
            this.contextMenuDataDefault.Click += new System.EventHandler(this.contextMenuDataDefault_Click);
            // 
            // contextMenuDataCancelDifferences
            // 
            this.contextMenuDataCancelDifferences.Image = global::BoardPrg4.Properties.Resources.image_Restore;
            this.contextMenuDataCancelDifferences.Name = "contextMenuDataCancelDifferences";
            this.contextMenuDataCancelDifferences.Size = new System.Drawing.Size(264, 22);
            this.contextMenuDataCancelDifferences.Text = "contextMenuDataCancelDifferences";
            this.contextMenuDataCancelDifferences.Click += new System.EventHandler(this.contextMenuDataCancelChanges_Click);
            // 
            // tabPageParameters
            // 
            this.tabPageParameters.Controls.Add(this.menuGridManager);
            this.tabPageParameters.Controls.Add(this.plcManager);
            this.tabPageParameters.Location = new System.Drawing.Point(4, 23);
            this.tabPageParameters.Name = "tabPageParameters";
            this.tabPageParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageParameters.Size = new System.Drawing.Size(1034, 607);
            this.tabPageParameters.TabIndex = 0;
            this.tabPageParameters.Text = "tabPageParameters";
            this.tabPageParameters.UseVisualStyleBackColor = true;
            // 
            // menuGridManager
            // 
            this.menuGridManager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.menuGridManager.Location = new System.Drawing.Point(3, 3);
            this.menuGridManager.Name = "menuGridManager";
            this.menuGridManager.Size = new System.Drawing.Size(1028, 601);
            this.menuGridManager.TabIndex = 14;
            // 
            // plcManager
            // 
            this.plcManager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plcManager.Location = new System.Drawing.Point(3, 3);
            this.plcManager.Name = "plcManager";
            this.plcManager.Size = new System.Drawing.Size(1028, 601);
            this.plcManager.TabIndex = 13;
            // 
            // tabPageIO
            // 
            this.tabPageIO.Location = new System.Drawing.Point(4, 23);
            this.tabPageIO.Name = "tabPageIO";
            this.tabPageIO.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageIO.Size = new System.Drawing.Size(1034, 607);
            this.tabPageIO.TabIndex = 1;
            this.tabPageIO.Text = "tabPageIO";
            this.tabPageIO.UseVisualStyleBackColor = true;
            // 
            // tabPageAuxConf
            // 
            this.tabPageAuxConf.Location = new System.Drawing.Point(4, 23);
            this.tabPageAuxConf.Name = "tabPageAuxConf";
            this.tabPageAuxConf.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAuxConf.Size = new System.Drawing.Size(1034, 607);
            this.tabPageAuxConf.TabIndex = 2;
            this.tabPageAuxConf.Text = "tabPageAuxConf";
            this.tabPageAuxConf.UseVisualStyleBackColor = true;
            // 
            // tabPageTimers
            // 
            this.tabPageTimers.Location = new System.Drawing.Point(4, 23);
            this.tabPageTimers.Name = "tabPageTimers";
            this.tabPageTimers.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTimers.Size = new System.Drawing.Size(1034, 607);
            this.tabPageTimers.TabIndex = 4;
            this.tabPageTimers.Text = "tabPageTimers";
            this.tabPageTimers.UseVisualStyleBackColor = true;
            // 
            // tabPageCounters
            // 
            this.tabPageCounters.Location = new System.Drawing.Point(4, 23);
            this.tabPageCounters.Name = "tabPageCounters";
            this.tabPageCounters.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCounters.Size = new System.Drawing.Size(1034, 607);
            this.tabPageCounters.TabIndex = 3;
            this.tabPageCounters.Text = "tabPageCounters";
            this.tabPageCounters.UseVisualStyleBackColor = true;
            // 
            // tabPagePlc
            // 
            this.tabPagePlc.Location = new System.Drawing.Point(4, 23);
            this.tabPagePlc.Name = "tabPagePlc";
            this.tabPagePlc.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePlc.Size = new System.Drawing.Size(1034, 607);
            this.tabPagePlc.TabIndex = 7;
            this.tabPagePlc.Text = "tabPagePlc";
            this.tabPagePlc.UseVisualStyleBackColor = true;
            // 
            // tabPageLogs
            // 
            this.tabPageLogs.Location = new System.Drawing.Point(4, 23);
            this.tabPageLogs.Name = "tabPageLogs";
            this.tabPageLogs.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLogs.Size = new System.Drawing.Size(1034, 607);
            this.tabPageLogs.TabIndex = 6;
            this.tabPageLogs.Text = "tabPageLogs";
            this.tabPageLogs.UseVisualStyleBackColor = true;
            // 
            // tabPageCalendars
            // 
            this.tabPageCalendars.Location = new System.Drawing.Point(4, 23);
            this.tabPageCalendars.Name = "tabPageCalendars";
            this.tabPageCalendars.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCalendars.Size = new System.Drawing.Size(1034, 607);
            this.tabPageCalendars.TabIndex = 5;
            this.tabPageCalendars.Text = "tabPageCalendars";
            this.tabPageCalendars.UseVisualStyleBackColor = true;
            // 
            // imageListIcons
            // 
            this.imageListIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListIcons.ImageStream")));
            this.imageListIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListIcons.Images.SetKeyName(0, DIFF_IMAGE_KEY);
            this.imageListIcons.Images.SetKeyName(1, "Ok");
            this.imageListIcons.Images.SetKeyName(2, "No");
            // 
            // toolStripCommands
            // 
            this.toolStripCommands.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripCommands.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripCommands.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripCommands.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonDataNew,
            this.toolStripButtonDataLoad,
            this.toolStripButtonDataImport,
            this.toolStripButtonDataSave,
            this.toolStripButtonDataDefault,
            this.toolStripButtonDataCancelDifferences,
            this.toolStripButtonDataPrint,
            this.toolStripButtonSep1,
            this.toolStripButtonViewConfiguration,
            this.toolStripButtonViewCounters,
            this.toolStripButtonSep2,
            this.toolStripComboBoxCommRes,
            this.toolStripButtonCommSettings,
            this.toolStripButtonCommConnect,
            this.toolStripButtonCommDisconnect,
            this.toolStripButtonCommRead,
            this.toolStripButtonCommWrite,
            this.toolStripButtonSep3,
            this.toolStripComboAccessLevel,
            this.toolStripLabelAccessLevel,
            this.toolStripButtonSep4,
            this.toolStripTextBoxSearch,
            this.toolStripButtonCommandsSearch});
            this.toolStripCommands.Location = new System.Drawing.Point(0, 24);
            this.toolStripCommands.Name = "toolStripCommands";
            this.toolStripCommands.Size = new System.Drawing.Size(1042, 31);
            this.toolStripCommands.TabIndex = 1;
            this.toolStripCommands.Text = "toolStripCommands";
            // 
            // toolStripButtonDataNew
            // 
            this.toolStripButtonDataNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDataNew.Enabled = false;
            this.toolStripButtonDataNew.Image = global::BoardPrg4.Properties.Resources.image_New;
            this.toolStripButtonDataNew.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonDataNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDataNew.Name = "toolStripButtonDataNew";
            this.toolStripButtonDataNew.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDataNew.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonDataNew.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonDataNew.Visible = false;
            this.toolStripButtonDataNew.Click += new System.EventHandler(this.toolStripButtonDataNew_Click);
            // 
            // toolStripButtonDataLoad
            // 
            this.toolStripButtonDataLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDataLoad.Enabled = false;
            this.toolStripButtonDataLoad.Image = global::BoardPrg4.Properties.Resources.image_Open;
            this.toolStripButtonDataLoad.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonDataLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDataLoad.Name = "toolStripButtonDataLoad";
            this.toolStripButtonDataLoad.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDataLoad.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonDataLoad.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonDataLoad.Visible = false;
            this.toolStripButtonDataLoad.Click += new System.EventHandler(this.toolStripButtonDataLoad_Click);
            // 
            // toolStripButtonDataImport
            // 
            this.toolStripButtonDataImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDataImport.Enabled = false;
            this.toolStripButtonDataImport.Image = global::BoardPrg4.Properties.Resources.image_Import;
            this.toolStripButtonDataImport.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonDataImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDataImport.Name = "toolStripButtonDataImport";
            this.toolStripButtonDataImport.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDataImport.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonDataImport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonDataImport.Visible = false;
            this.toolStripButtonDataImport.Click += new System.EventHandler(this.toolStripButtonDataImport_Click);
            // 
            // toolStripButtonDataSave
            // 
            this.toolStripButtonDataSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDataSave.Enabled = false;
            this.toolStripButtonDataSave.Image = global::BoardPrg4.Properties.Resources.image_Save;
            this.toolStripButtonDataSave.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonDataSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDataSave.Name = "toolStripButtonDataSave";
            this.toolStripButtonDataSave.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDataSave.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonDataSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonDataSave.Visible = false;
            this.toolStripButtonDataSave.Click += new System.EventHandler(this.toolStripButtonDataSave_Click);
            // 
            // toolStripButtonDataDefault
            // 
            this.toolStripButtonDataDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDataDefault.Enabled = false;
            this.toolStripButtonDataDefault.Image = global::BoardPrg4.Properties.Resources.image_Default;
            this.toolStripButtonDataDefault.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonDataDefault.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDataDefault.Name = "toolStripButtonDataDefault";
            this.toolStripButtonDataDefault.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDataDefault.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonDataDefault.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonDataDefault.Visible = false;
            this.toolStripButtonDataDefault.Click += new System.EventHandler(this.toolStripButtonDataDefault_Click);
            // 
            // toolStripButtonDataCancelDifferences
            // 
            this.toolStripButtonDataCancelDifferences.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDataCancelDifferences.Enabled = false;
            this.toolStripButtonDataCancelDifferences.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripButtonDataCancelDifferences.Image = global::BoardPrg4.Properties.Resources.image_Restore;
            this.toolStripButtonDataCancelDifferences.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonDataCancelDifferences.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDataCancelDifferences.Name = "toolStripButtonDataCancelDifferences";
            this.toolStripButtonDataCancelDifferences.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDataCancelDifferences.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonDataCancelDifferences.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonDataCancelDifferences.Visible = false;
            this.toolStripButtonDataCancelDifferences.Click += new System.EventHandler(this.toolStripButtonDataCancelDifferences_Click);
            // 
            // toolStripButtonDataPrint
            // 
            this.toolStripButtonDataPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDataPrint.Enabled = false;
            this.toolStripButtonDataPrint.Image = global::BoardPrg4.Properties.Resources.image_Print;
            this.toolStripButtonDataPrint.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonDataPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDataPrint.Name = "toolStripButtonDataPrint";
            this.toolStripButtonDataPrint.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDataPrint.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonDataPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonDataPrint.Visible = false;
            this.toolStripButtonDataPrint.Click += new System.EventHandler(this.toolStripButtonDataPrint_Click);
            // 
            // toolStripButtonSep1
            // 
            this.toolStripButtonSep1.Name = "toolStripButtonSep1";
            this.toolStripButtonSep1.Size = new System.Drawing.Size(6, 31);
            this.toolStripButtonSep1.Visible = false;
            // 
            // toolStripButtonViewConfiguration
            // 
            this.toolStripButtonViewConfiguration.CheckOnClick = true;
            this.toolStripButtonViewConfiguration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonViewConfiguration.Enabled = false;
            this.toolStripButtonViewConfiguration.Image = global::BoardPrg4.Properties.Resources.image_Wrench;
            this.toolStripButtonViewConfiguration.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonViewConfiguration.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonViewConfiguration.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
            this.toolStripButtonViewConfiguration.Name = "toolStripButtonViewConfiguration";
            this.toolStripButtonViewConfiguration.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonViewConfiguration.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripButtonViewConfiguration.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonViewConfiguration.Visible = false;
            this.toolStripButtonViewConfiguration.CheckedChanged += new System.EventHandler(this.toolStripButtonViewConfiguration_CheckedChanged);
            // 
            // toolStripButtonViewCounters
            // 
            this.toolStripButtonViewCounters.CheckOnClick = true;
            this.toolStripButtonViewCounters.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonViewCounters.Enabled = false;
            this.toolStripButtonViewCounters.Image = global::BoardPrg4.Properties.Resources.image_Counters;
            this.toolStripButtonViewCounters.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonViewCounters.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonViewCounters.Name = "toolStripButtonViewCounters";
            this.toolStripButtonViewCounters.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonViewCounters.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonViewCounters.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonViewCounters.Visible = false;
            this.toolStripButtonViewCounters.CheckedChanged += new System.EventHandler(this.toolStripButtonViewCounters_CheckedChanged);
            // 
            // toolStripButtonSep2
            // 
            this.toolStripButtonSep2.Name = "toolStripButtonSep2";
            this.toolStripButtonSep2.Size = new System.Drawing.Size(6, 31);
            this.toolStripButtonSep2.Visible = false;
            // 
            // toolStripComboBoxCommRes
            // 
            this.toolStripComboBoxCommRes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBoxCommRes.DropDownWidth = 300;
            this.toolStripComboBoxCommRes.Name = "toolStripComboBoxCommRes";
            this.toolStripComboBoxCommRes.Size = new System.Drawing.Size(200, 31);
            this.toolStripComboBoxCommRes.Visible = false;
            this.toolStripComboBoxCommRes.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxCommRes_SelectedIndexChanged);
            // 
            // toolStripButtonCommSettings
            // 
            this.toolStripButtonCommSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCommSettings.Enabled = false;
            this.toolStripButtonCommSettings.Image = global::BoardPrg4.Properties.Resources.image_Properties;
            this.toolStripButtonCommSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCommSettings.Name = "toolStripButtonCommSettings";
            this.toolStripButtonCommSettings.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonCommSettings.Text = "toolStripButtonCommSettings";
            this.toolStripButtonCommSettings.Visible = false;
            this.toolStripButtonCommSettings.Click += new System.EventHandler(this.toolStripButtonCommSettings_Click);
            // 
            // toolStripButtonCommConnect
            // 
            this.toolStripButtonCommConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCommConnect.Enabled = false;
            this.toolStripButtonCommConnect.Image = global::BoardPrg4.Properties.Resources.image_Connect;
            this.toolStripButtonCommConnect.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonCommConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCommConnect.Name = "toolStripButtonCommConnect";
            this.toolStripButtonCommConnect.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonCommConnect.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonCommConnect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonCommConnect.Visible = false;
            this.toolStripButtonCommConnect.Click += new System.EventHandler(this.toolStripButtonCommConnect_Click);
            // 
            // toolStripButtonCommDisconnect
            // 
            this.toolStripButtonCommDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCommDisconnect.Enabled = false;
            this.toolStripButtonCommDisconnect.Image = global::BoardPrg4.Properties.Resources.image_Disconnect;
            this.toolStripButtonCommDisconnect.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonCommDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCommDisconnect.Name = "toolStripButtonCommDisconnect";
            this.toolStripButtonCommDisconnect.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonCommDisconnect.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonCommDisconnect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonCommDisconnect.Visible = false;
            this.toolStripButtonCommDisconnect.Click += new System.EventHandler(this.toolStripButtonCommDisconnect_Click);
            // 
            // toolStripButtonCommRead
            // 
            this.toolStripButtonCommRead.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCommRead.Enabled = false;
            this.toolStripButtonCommRead.Image = global::BoardPrg4.Properties.Resources.image_Download;
            this.toolStripButtonCommRead.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonCommRead.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCommRead.Name = "toolStripButtonCommRead";
            this.toolStripButtonCommRead.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonCommRead.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonCommRead.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonCommRead.Visible = false;
            this.toolStripButtonCommRead.Click += new System.EventHandler(this.toolStripButtonCommRead_Click);
            // 
            // toolStripButtonCommWrite
            // 
            this.toolStripButtonCommWrite.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCommWrite.Enabled = false;
            this.toolStripButtonCommWrite.Image = global::BoardPrg4.Properties.Resources.image_Upload;
            this.toolStripButtonCommWrite.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.toolStripButtonCommWrite.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCommWrite.Name = "toolStripButtonCommWrite";
            this.toolStripButtonCommWrite.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonCommWrite.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolStripButtonCommWrite.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonCommWrite.Visible = false;
            this.toolStripButtonCommWrite.Click += new System.EventHandler(this.toolStripButtonCommWrite_Click);
            // 
            // toolStripButtonSep3
            // 
            this.toolStripButtonSep3.Name = "toolStripButtonSep3";
            this.toolStripButtonSep3.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripComboAccessLevel
            // 
            this.toolStripComboAccessLevel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripComboAccessLevel.BackColor = System.Drawing.Color.Red;
            this.toolStripComboAccessLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboAccessLevel.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.toolStripComboAccessLevel.Name = "toolStripComboAccessLevel";
            this.toolStripComboAccessLevel.Size = new System.Drawing.Size(121, 31);
            this.toolStripComboAccessLevel.SelectedIndexChanged += new System.EventHandler(this.toolStripComboAccessLevel_SelectedIndexChanged);
            // 
            // toolStripLabelAccessLevel
            // 
            this.toolStripLabelAccessLevel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabelAccessLevel.Name = "toolStripLabelAccessLevel";
            this.toolStripLabelAccessLevel.Size = new System.Drawing.Size(132, 28);
            this.toolStripLabelAccessLevel.Text = "toolStripLabelAccessLevel";
            // 
            // toolStripButtonSep4
            // 
            this.toolStripButtonSep4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonSep4.Name = "toolStripButtonSep4";
            this.toolStripButtonSep4.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripTextBoxSearch
            // 
            this.toolStripTextBoxSearch.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripTextBoxSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            this.toolStripTextBoxSearch.Size = new System.Drawing.Size(100, 31);
            this.toolStripTextBoxSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripTextBoxSearch_KeyPress);
            // 
            // toolStripButtonCommandsSearch
            // 
            this.toolStripButtonCommandsSearch.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonCommandsSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCommandsSearch.Image = global::BoardPrg4.Properties.Resources.image_Search;
            this.toolStripButtonCommandsSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCommandsSearch.Name = "toolStripButtonCommandsSearch";
            this.toolStripButtonCommandsSearch.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonCommandsSearch.Text = "toolStripButtonCommandsSearch";
            this.toolStripButtonCommandsSearch.Click += new System.EventHandler(this.toolStripButtonCommandsSearch_Click);
            // 
            // toolStripStatus
            // 
            this.toolStripStatus.AutoSize = false;
            this.toolStripStatus.CanOverflow = false;
            this.toolStripStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStripStatus.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusDeviceInfo,
            this.toolStripSeparatorDeviceInfo,
            this.toolStripStatusDeviceSN,
            this.toolStripSeparatorDeviceSN,
            this.toolStripLabelUpdate,
            this.toolStripSeparatorUpdate,
            this.toolStripStatusJobInfos,
            this.toolStripSeparatorJobInfos,
            this.toolStripStatusInfo,
            this.toolStripStatusProgressInfo,
            this.toolStripStatusProgressValue,
            this.toolStripStatusCommCounters,
            this.toolStripSeparatorCommCounters,
            this.toolStripStatusCommAddress,
            this.toolStripSeparatorCommAddress,
            this.toolStripStatusCommRes,
            this.toolStripSeparatorCommRes,
            this.toolStripStatusProgressAbort});
            this.toolStripStatus.Location = new System.Drawing.Point(0, 705);
            this.toolStripStatus.Name = "toolStripStatus";
            this.toolStripStatus.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripStatus.Size = new System.Drawing.Size(1042, 25);
            this.toolStripStatus.TabIndex = 6;
            // 
            // toolStripStatusDeviceInfo
            // 
            this.toolStripStatusDeviceInfo.Name = "toolStripStatusDeviceInfo";
            this.toolStripStatusDeviceInfo.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripSeparatorDeviceInfo
            // 
            this.toolStripSeparatorDeviceInfo.Name = "toolStripSeparatorDeviceInfo";
            this.toolStripSeparatorDeviceInfo.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripStatusDeviceSN
            // 
            this.toolStripStatusDeviceSN.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripStatusDeviceSN.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusDeviceSN.Name = "toolStripStatusDeviceSN";
            this.toolStripStatusDeviceSN.Size = new System.Drawing.Size(0, 22);
            this.toolStripStatusDeviceSN.Click += new System.EventHandler(this.toolStripStatusDeviceSN_Click);
            // 
            // toolStripSeparatorDeviceSN
            // 
            this.toolStripSeparatorDeviceSN.Name = "toolStripSeparatorDeviceSN";
            this.toolStripSeparatorDeviceSN.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabelUpdate
            // 
            this.toolStripLabelUpdate.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLabelUpdate.ForeColor = System.Drawing.Color.Blue;
            this.toolStripLabelUpdate.Name = "toolStripLabelUpdate";
            this.toolStripLabelUpdate.Size = new System.Drawing.Size(0, 22);
            this.toolStripLabelUpdate.Visible = false;
            // 
            // toolStripSeparatorUpdate
            // 
            this.toolStripSeparatorUpdate.Name = "toolStripSeparatorUpdate";
            this.toolStripSeparatorUpdate.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparatorUpdate.Visible = false;
            // 
            // toolStripStatusJobInfos
            // 
            this.toolStripStatusJobInfos.Name = "toolStripStatusJobInfos";
            this.toolStripStatusJobInfos.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripSeparatorJobInfos
            // 
            this.toolStripSeparatorJobInfos.Name = "toolStripSeparatorJobInfos";
            this.toolStripSeparatorJobInfos.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripStatusInfo
            // 
            this.toolStripStatusInfo.Name = "toolStripStatusInfo";
            this.toolStripStatusInfo.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripStatusProgressInfo
            // 
            this.toolStripStatusProgressInfo.Name = "toolStripStatusProgressInfo";
            this.toolStripStatusProgressInfo.Size = new System.Drawing.Size(0, 22);
            this.toolStripStatusProgressInfo.Visible = false;
            // 
            // toolStripStatusProgressValue
            // 
            this.toolStripStatusProgressValue.AutoSize = false;
            this.toolStripStatusProgressValue.Name = "toolStripStatusProgressValue";
            this.toolStripStatusProgressValue.Size = new System.Drawing.Size(20, 22);
            this.toolStripStatusProgressValue.Visible = false;
            // 
            // toolStripStatusProgressAbort
            // 
            this.toolStripStatusProgressAbort.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripStatusProgressAbort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusProgressAbort.ForeColor = System.Drawing.Color.Red;
            this.toolStripStatusProgressAbort.Image = ((System.Drawing.Image)(resources.GetObject("toolStripStatusProgressAbort.Image")));
            this.toolStripStatusProgressAbort.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripStatusProgressAbort.Name = "toolStripStatusProgressAbort";
            this.toolStripStatusProgressAbort.Size = new System.Drawing.Size(23, 22);
            this.toolStripStatusProgressAbort.Visible = false;
            // 
            // toolStripStatusCommCounters
            // 
            this.toolStripStatusCommCounters.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripStatusCommCounters.DoubleClickEnabled = true;
            this.toolStripStatusCommCounters.Name = "toolStripStatusCommCounters";
            this.toolStripStatusCommCounters.Size = new System.Drawing.Size(0, 22);
            this.toolStripStatusCommCounters.DoubleClick += new System.EventHandler(this.toolStripStatusCommCounters_DoubleClick);
            // 
            // toolStripSeparatorCommCounters
            // 
            this.toolStripSeparatorCommCounters.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparatorCommCounters.Name = "toolStripSeparatorCommCounters";
            this.toolStripSeparatorCommCounters.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripStatusCommAddress
            // 
            this.toolStripStatusCommAddress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripStatusCommAddress.Name = "toolStripStatusCommAddress";
            this.toolStripStatusCommAddress.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripSeparatorCommAddress
            // 
            this.toolStripSeparatorCommAddress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparatorCommAddress.Name = "toolStripSeparatorCommAddress";
            this.toolStripSeparatorCommAddress.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripStatusCommRes
            // 
            this.toolStripStatusCommRes.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripStatusCommRes.Name = "toolStripStatusCommRes";
            this.toolStripStatusCommRes.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripSeparatorCommRes
            // 
            this.toolStripSeparatorCommRes.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparatorCommRes.Name = "toolStripSeparatorCommRes";
            this.toolStripSeparatorCommRes.Size = new System.Drawing.Size(6, 25);
            // 
            // imageListFlags
            // 
            this.imageListFlags.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFlags.ImageStream")));
            this.imageListFlags.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListFlags.Images.SetKeyName(0, "Italiano");
            this.imageListFlags.Images.SetKeyName(1, "English");
            this.imageListFlags.Images.SetKeyName(2, "Francais");
            this.imageListFlags.Images.SetKeyName(3, "Portoguese");
            this.imageListFlags.Images.SetKeyName(4, "Espanol");
            this.imageListFlags.Images.SetKeyName(5, "Deutsche");
            this.imageListFlags.Images.SetKeyName(6, "Chinese");
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1042, 730);
            this.Controls.Add(this.toolStripStatus);
            this.Controls.Add(this.toolStripCommands);
            this.Controls.Add(this.menuStripMain);
            this.Controls.Add(this.tabControlCategories);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripMain;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            this.tabControlCategories.ResumeLayout(false);
            this.contextMenuData.ResumeLayout(false);
            this.tabPageParameters.ResumeLayout(false);
            this.toolStripCommands.ResumeLayout(false);
            this.toolStripCommands.PerformLayout();
            this.toolStripStatus.ResumeLayout(false);
            this.toolStripStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
