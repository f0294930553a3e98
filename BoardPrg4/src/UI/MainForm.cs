/*
 * Routes the main window's menu, toolbar, tab and status-bar events into the rest of the form.
 * Nearly every handler first checks locClosing, logging ERR_OBJECT_CLOSED and doing nothing once
 * it is set. It then either wraps the action in a UICommand for executeCommands or calls a dialog
 * or helper method. Most toolbar buttons forward to the matching menu handler, so both share one
 * code path. Handlers for check, selection and tab changes are skipped while locDisableUpdate is
 * positive. Setup is split between Load (RealCtor) and Shown (OnStart), and closing is vetoed
 * while locDisableUi or locDisableUpdate is positive.
 */
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;
using FluentFTP;
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using BoardPrg4.UI;
using System.Runtime.ExceptionServices;
using System.Security;
using BoardPrg4.UI.UserControls;

namespace BoardPrg4.UI
{
	public partial class MainForm : Form
		{
		/// <summary>
		/// Public image-key names; none of them is read by the handlers in this class body.
		/// </summary>
		public const string NULL_IMAGE_KEY						= "";
		public const string NO_IMAGE_KEY					    = "No";
		public const string OK_IMAGE_KEY						= "Ok";
		public const string DIFF_IMAGE_KEY						= "Different";

		/// <summary>
		/// Public folder-name constants, held as bare names rather than full paths.
		/// </summary>
		public const string COMMON_LANGUAGES_FOLDER				= "CommonLanguageFiles";
		public const string DEVICE_FOLDER						= "Brdu" ;
		public const string LANGUAGE_FOLDER						= "Languages";
		public const string FILES_FOLDER						= "Files";
		public const string SENSOR_FOLDER						= "SensorsU";

		/// <summary>
		/// Private option keys grouped by theme: language, device identity, communication setup
		/// (resource, address, phone, IP, TCP port, host, port, user, password, connect) and data
		/// actions (show, read, copy).
		/// </summary>
		private const string CLP_LANGUAGE						= "LANGUAGE";
		private const string CLP_DEVICE_NAME					= "TYPE";
		private const string CLP_DEVICE_CODE					= "CODE";
		private const string CLP_DEVICE_FW						= "RELEASE";
		private const string CLP_COMM_RES_NAME					= "RESOURCE";
		private const string CLP_COMM_RES_CFG					= "RESCONFIG";
		private const string CLP_COMM_MB_ADDR					= "ADDRESS";
		private const string CLP_COMM_PHONE						= "PHONE";
		private const string CLP_COMM_IP_MODE					= "IPMODE";
		private const string CLP_COMM_IP_ADDR					= "IPADDRESS";
		private const string CLP_COMM_TCP_PORT					= "TCPPORT";
		private const string CLP_COMM_SIMONE_HOST				= "SIMONE_ADDR";
		private const string CLP_COMM_SIMONE_PORT				= "SIMONE_PORT";
		private const string CLP_COMM_SIMONE_USER				= "SIMONE_USER";
		private const string CLP_COMM_SIMONE_PASW				= "SIMONE_PWD";
		private const string CLP_COMM_CONNECT					= "CONNECT";
		private const string CLP_DATA_SHOWCONFIG				= "SHOWPARAMETERS";
		private const string CLP_DATA_READ						= "READPARAMETERS";
		private const string CLP_DATA_COPY						= "COPYPARAMETERS";

		/// <summary>
		/// Once true, FormClosing lets the close through without checks, and every other guarded
		/// handler only logs ERR_OBJECT_CLOSED and returns.
		/// </summary>
		private bool						locClosing;
		private CommonLanguages				locCommonLanguages;
		private Devices						locDevicesList;
		private DeviceConfiguration				locSelectedDeviceConf;
		private string						locDataFoldersPath;
		private GenericBiz.SpecificSettings	locSettings;
		private EnhancedFeatures			locEnhancedFeatures;
		private GenericBiz.Languages		locLanguages;
		private StatusMessages				locStatusMessages;
		private StatusProgress				locProgressBar;
		private	AsyncTasks					locAsyncTask;
		private CheckForUpdates				locUpdateTask;
		/// <summary>
		/// May be null; the disconnect handler then returns quietly, while the resource combo
		/// handler logs an error and returns.
		/// </summary>
		private CommWrapper					locCommWrapper;
		private UICommands					locCommands;
		private DisplayCategories			locAllDisplayCategories;
		private DisplayCategoryType			locCurrentOnDisplay;
		private DisplayCategory				locCurrentCategory;
		private DisplayCategory				locLastConfigCategory;
		private DisplayCategory				locLastCountersCategory;
		/// <summary>
		/// Compared with zero rather than used as a flag, so any positive value counts as disabled.
		/// While positive, the CheckedChanged, SelectedIndexChanged and tab handlers return early,
		/// so setting Checked, SelectedIndex or the selected tab from code does not send a command
		/// back through executeCommands. It also blocks closing.
		/// </summary>
		private int							locDisableUpdate;
		/// <summary>
		/// Read here only by FormClosing: any positive value cancels the close.
		/// </summary>
		private int							locDisableUi;
		/// <summary>
		/// Indexed by (int)AllDisplayOptions. The PROJECT entry decides whether New does anything
		/// and which commands Read and Write send.
		/// </summary>
		private bool[]						locDisplayOptions;

		private const string ERR_OBJECT_CLOSED = "'MainForm' object already closed";

		/// <summary>
		/// Controls of the form that the handlers below read or drive: menus, toolbars, tabs,
		/// status labels, image lists, print document and timer.
		/// </summary>
		private MenuStrip						menuStripMain;
		private ToolStripMenuItem				toolStripMenuFile;
		private ToolStripMenuItem				toolStripMenuFileLang;
		private ToolStripSeparator				toolStripMenuFileSep3;
		private ToolStripMenuItem				toolStripMenuFileExit;
		private TabControl						tabControlCategories;
		private TabPage							tabPageParameters;
		private TabPage							tabPageIO;
		private ToolStrip						toolStripCommands;
		private ToolStripButton					toolStripButtonViewConfiguration;
		private TabPage							tabPageAuxConf;
		private ToolStripMenuItem				toolStripMenuView;
		private ToolStripMenuItem				toolStripMenuViewConfiguration;
		private TabPage							tabPageCounters;
		private ToolStripMenuItem				toolStripMenuViewCounters;
		private ToolStripButton					toolStripButtonViewCounters;
		private ToolStripMenuItem				toolStripMenuFileSelectDevice;
		private ToolStripSeparator				toolStripMenuFileSep6;
		private ToolStripMenuItem				toolStripMenuData;
		private ToolStripSeparator				toolStripButtonSep1;
		private ToolStripButton					toolStripButtonDataNew;
		private ToolStripButton					toolStripButtonDataLoad;
		private ToolStripButton					toolStripButtonDataSave;
		private ToolStripMenuItem				toolStripMenuFileEnhancedFeatures;
		private ToolStripSeparator				toolStripMenuFileSep4;
		private TabPage							tabPageTimers;
		private TabPage							tabPageCalendars;
		private TabPage							tabPageLogs;
		private TabPage							tabPagePlc;
		private PlcManager						plcManager;
		private MenuGridManager					menuGridManager;
		private ToolStripMenuItem				toolStripMenuDataJobInfo;
		private ToolStripButton					toolStripButtonDataPrint;
		private PrintDocument					printDocument1;
		private ToolStripMenuItem				toolStripMenuComm;
		private ToolStripMenuItem				toolStripMenuCommSelectResource;
		private ToolStripMenuItem				toolStripMenuCommSelectAddress;
		private ToolStripSeparator				toolStripMenuCommSep1;
		private ToolStripMenuItem				toolStripMenuCommConnect;
		private ToolStripMenuItem				toolStripMenuCommDisconnect;
		private ToolStripSeparator				toolStripMenuCommSep2;
		private ToolStripMenuItem				toolStripMenuCommRead;
		private ToolStripMenuItem				toolStripMenuCommWrite;
		private ToolStripSeparator				toolStripButtonSep2;
		private ToolStripButton					toolStripButtonCommConnect;
		private ToolStripButton					toolStripButtonCommDisconnect;
		private ToolStripButton					toolStripButtonCommRead;
		private ToolStripButton					toolStripButtonCommWrite;
		private ToolStripButton					toolStripButtonDataCancelDifferences;
		private ImageList						imageListIcons;
		private ToolStripComboBox				toolStripComboAccessLevel;
		private ToolStripLabel					toolStripLabelAccessLevel;
		private ToolStrip						toolStripStatus;
		private ToolStripLabel					toolStripStatusDeviceInfo;
		private ToolStripSeparator				toolStripSeparatorDeviceInfo;
		private ToolStripLabel					toolStripStatusDeviceSN;
		private ToolStripSeparator				toolStripSeparatorDeviceSN;
		private ToolStripLabel					toolStripStatusJobInfos;
		private ToolStripSeparator				toolStripSeparatorJobInfos;
		private ToolStripLabel					toolStripStatusInfo;
		private ToolStripLabel					toolStripStatusCommCounters;
		private ToolStripSeparator				toolStripSeparatorCommCounters;
		private ToolStripLabel					toolStripStatusCommAddress;
		private ToolStripSeparator				toolStripSeparatorCommAddress;
		private ToolStripLabel					toolStripStatusCommRes;
		private ToolStripSeparator				toolStripSeparatorCommRes;
		private ToolStripLabel					toolStripStatusProgressInfo;
		private ToolStripProgressBar			toolStripStatusProgressValue;
		private ToolStripButton					toolStripStatusProgressAbort;
		private ToolStripMenuItem				toolStripMenuCommands;
		private ToolStripMenuItem				toolStripMenuCommandsClock;
		private ToolStripMenuItem				toolStripMenuCommandsUploadLanguge;
		private ToolStripMenuItem				toolStripMenuCommandsFind;
		private ToolStripSeparator				toolStripButtonSep4;
		private ToolStripTextBox				toolStripTextBoxSearch;
		private ToolStripButton					toolStripButtonCommandsSearch;
		private ContextMenuStrip				contextMenuData;
		private ToolStripMenuItem				contextMenuDataDefault;
		private ToolStripMenuItem				contextMenuDataCancelDifferences;
		private System.Windows.Forms.Timer		timerForTasks;
		private ToolStripLabel					toolStripLabelUpdate;
		private ToolStripSeparator				toolStripSeparatorUpdate;
		private ImageList						imageListFlags;
		private ToolStripComboBox				toolStripComboBoxCommRes;
		private ToolStripMenuItem				toolStripMenuFileOptions;
		private ToolStripButton					toolStripButtonCommSettings;
		private ToolStripMenuItem				toolStripMenuCommSettings;
		private ToolStripMenuItem				toolStripMenuFileNew;
		private ToolStripMenuItem				toolStripMenuFileLoad;
		private ToolStripMenuItem				toolStripMenuFileSave;
		private ToolStripMenuItem				toolStripMenuFileCancelDifferences;
		private ToolStripSeparator				toolStripMenuFileSep1;
		private ToolStripMenuItem				toolStripMenuFilePrintSetup;
		private ToolStripMenuItem				toolStripMenuFilePrint;
		private ToolStripSeparator				toolStripMenuFileSep2;
		private ToolStripSeparator				toolStripMenuFileSep5;
		private ToolStripSeparator				toolStripButtonSep3;
		private ToolStripButton					toolStripButtonDataImport;
		private ToolStripMenuItem				toolStripMenuFileImport;
		private ToolStripMenuItem				toolStripMenuFileDefault;
		private ToolStripButton					toolStripButtonDataDefault;

		/// <summary>
		/// Only builds the controls; the rest of the setup runs later, in Load through RealCtor.
		/// </summary>
		public MainForm( )
			{
			InitializeComponent( );
			}

		/// <summary>
		/// Runs RealCtor once the form is loading, after the constructor has already built the
		/// controls.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{

		RealCtor( );
			}

		/// <summary>
		/// Handles the first display of the form and decides whether it stays open.
		/// </summary>
		private void MainForm_Shown(object sender, EventArgs e)
		{
			// Forces a paint first, so the form is drawn before OnStart runs.
			Refresh( );

			// A false result from OnStart closes the form, which goes through MainForm_FormClosing
			// like any other close.
			if (!OnStart( ))
				Close( );
		}


		/// <summary>
		/// Decides whether the window may close; a cancelled close leaves the form open.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A close already approved passes straight through. Without this check, a second close
			// would run the CLOSE command again.
			if (locClosing)
				return;

			// Any close request is refused while the UI is disabled.
			if (locDisableUi > 0)
				{
				e.Cancel = true;
				return;
				}

			if (locDisableUpdate > 0)
				{
				e.Cancel = true;
				return;
				}

			// The CLOSE command decides; a false result from executeCommands keeps the window
			// open.
			if (!executeCommands(new UICommand(UICommandType.CLOSE)))
				e.Cancel = true;
		} // MainForm_FormClosing

		private void toolStripMenuFileNew_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			// In project mode the item does nothing; otherwise it sends MULTI_NEW_PROJECT.
			if (!locDisplayOptions[(int)AllDisplayOptions.PROJECT])
				{
				UICommand command = new UICommand(UICommandType.MULTI_NEW_PROJECT);
				executeCommands(command);
				}
		} // toolStripMenuFileNew_Click

		private void toolStripMenuFileLoad_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// LOAD_FILE takes a two-element array. Its second element is false here and true in
			// the Import handler, and that is the only difference between the two.
			executeCommands(new UICommand(UICommandType.LOAD_FILE, new object[2] { null, false}));
		} // toolStripMenuFileLoad_Click

		private void toolStripMenuFileImport_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			executeCommands(new UICommand(UICommandType.LOAD_FILE, new object[2] { null, true }));
		} // toolStripMenuFileImport_Click

		private void toolStripMenuFileSave_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			executeCommands(new UICommand(UICommandType.SAVE_FILE));
		} // toolStripMenuFileSave_Click

		private void toolStripMenuFileDefault_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			UICommand	command;

			// The combined Shift+Control test must come first, because the Shift-only and
			// Control-only tests would also match that case. Holding both gives INIT_RND, Shift
			// alone INIT_MIN, Control alone INIT_MAX, and neither INIT_DEF. Other keys such as Alt
			// are masked out and ignored.
			if ((ModifierKeys & (Keys.Shift | Keys.Control)) == (Keys.Shift|Keys.Control))
				command = new UICommand(UICommandType.INIT_RND);
			else if ((ModifierKeys & Keys.Shift) == Keys.Shift)
				command = new UICommand(UICommandType.INIT_MIN);
			else if ((ModifierKeys & Keys.Control) == Keys.Control)
				command = new UICommand(UICommandType.INIT_MAX);
			else
				command = new UICommand(UICommandType.INIT_DEF);

			executeCommands(command);
		} // toolStripMenuFileDefault_Click

		private void toolStripMenuFileCancelDifferences_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			// Clearing differences is sent as the COPY_EDIT_TO_DEVICE command.
			executeCommands(new UICommand(UICommandType.COPY_EDIT_TO_DEVICE));
		} // toolStripMenuFileCancelDifferences_Click

		private void toolStripMenuFilePrintSetup_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			onPageSetup();

			} // toolStripMenuFilePrintSetup_Click

		private void toolStripMenuFilePrint_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			onPrint();
			} // toolStripMenuFilePrint_Click

		private void toolStripMenuFileLang_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			// The clicked item's Text is the language argument. The cast assumes this handler is
			// wired only to ToolStripMenuItem senders; any other sender throws
			// InvalidCastException.
			executeCommands(new UICommand(UICommandType.SELECT_LANGUAGE, ((ToolStripMenuItem) sender).Text));

		} // toolStripMenuFileLang_Click

		private void toolStripMenuFileSelectDevice_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			ShowSelectDevice();
		} // toolStripMenuFileSelectDevice_Click

		private void toolStripMenuFileOptions_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			ShowOptions();
			} // toolStripMenuFileOptions_Click

		private void toolStripMenuFileEnhancedFeatures_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			ShowEnableEhnancedFeatures();
			} // toolStripMenuFileEnhancedFeatures_Click

		private void toolStripMenuFileExit_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			executeCommands(new UICommand(UICommandType.CLOSE));
			} // toolStripMenuFileExit_Click

		private void toolStripMenuViewConfiguration_CheckedChanged(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			// Skipped while locDisableUpdate is positive, so a Checked change made from code does
			// not send a command.
			if (locDisableUpdate > 0)
				return;

			UICommand	command;

			// Checking shows the configuration view; unchecking sends HIDE_ALL rather than
			// switching to another view.
			if (toolStripMenuViewConfiguration.Checked)
				command = new UICommand(UICommandType.SHOW_CONFIG);
			else
				command = new UICommand(UICommandType.HIDE_ALL);

			executeCommands(command);

			} // toolStripMenuViewConfiguration_CheckedChanged

		private void toolStripMenuViewCounters_CheckedChanged(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			if (locDisableUpdate > 0)
				return;

			UICommand	command;

			// Same rule as the configuration item: checked sends SHOW_COUNTERS, unchecked sends
			// HIDE_ALL.
			if (toolStripMenuViewCounters.Checked)
				command = new UICommand(UICommandType.SHOW_COUNTERS);
			else
				command = new UICommand(UICommandType.HIDE_ALL);

			executeCommands(command);

			} // toolStripMenuViewCounters_CheckedChanged

		private void toolStripMenuCommSelectResource_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			ShowSelectCommResource();
			} // toolStripMenuCommSelectResource_Click

		private void toolStripMenuCommSelectAddress_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			// Opens the address dialog with false; the Comm settings item calls the same method
			// with true.
			ShowSelectAddress(false);
			} // toolStripMenuCommSelectAddress_Click

		private void toolStripMenuCommSettings_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			ShowSelectAddress(true);
			} // toolStripMenuCommSettings_Click

		private void toolStripMenuCommConnect_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			executeCommands(new UICommand(UICommandType.CONNECT));
			} // toolStripMenuCommConnect_Click

		private void toolStripMenuCommDisconnect_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// With no communication wrapper there is nothing to disconnect, so the handler returns
			// without logging.
			if (locCommWrapper == null)
				return;
			// A real connection is closed with DISCONNECT; in any other state ABORT_COMM is sent
			// instead.
			if (locCommWrapper.isRealConnected)
				executeCommands(new UICommand(UICommandType.DISCONNECT));
			else
				executeCommands(new UICommand(UICommandType.ABORT_COMM));
			} // toolStripMenuCommDisconnect_Click

		private void toolStripMenuCommRead_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// In project mode a plain READ_FROM_DEVICE is sent; otherwise CONNECT_READ_AND_COPY.
			if (locDisplayOptions[(int)AllDisplayOptions.PROJECT])
				executeCommands(new UICommand(UICommandType.READ_FROM_DEVICE));
			else
				executeCommands(new UICommand(UICommandType.CONNECT_READ_AND_COPY));
			} // toolStripMenuCommRead_Click

		private void toolStripMenuCommWrite_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// Masked test: holding Shift, with or without other modifiers, makes normalWrite
			// false. Without Shift it is true.
			bool normalWrite = (ModifierKeys & Keys.Shift) == 0;
			// The same flag goes with either command; project mode picks WRITE_TO_DEVICE,
			// otherwise CONNECT_AND_WRITE.
			if (locDisplayOptions[(int)AllDisplayOptions.PROJECT])
				executeCommands(new UICommand(UICommandType.WRITE_TO_DEVICE, normalWrite));
			else
				executeCommands(new UICommand(UICommandType.CONNECT_AND_WRITE, normalWrite));
			} // toolStripMenuCommWrite_Click

		private void toolStripMenuDataJobInfo_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			ShowSelectJobInfo();
			} // toolStripMenuDataJobInfo_Click



		private void toolStripMenuCommandsClock_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			executeCommands(new UICommand(UICommandType.SYNC_CLOCK));
			} // toolStripMenuCommandsClock_Click

		private void toolStripMenuCommandsUploadLanguge_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			uploadLanguage();
			} // toolStripMenuCommandsUploadLanguge_Click

		private void toolStripMenuCommandsFind_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Find only moves focus to the search box; the search itself runs from the button or
			// from Enter.
			toolStripTextBoxSearch.Focus();
		}

		private void contextMenuDataDefault_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Both context items call manageContextMenu with their own sender, so that method
			// works out which item was clicked.
			manageContextMenu(sender);
		} // contextMenuDataDefault_Click

		private void contextMenuDataCancelChanges_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			manageContextMenu(sender);
		} // contextMenuDataCancelChanges_Click

		private void toolStripButtonDataNew_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// The toolbar button reuses the menu handler, so the project-mode rule for New applies
			// to both.
			toolStripMenuFileNew_Click(sender, e);
		} // toolStripButtonDataNew_Click

		private void toolStripButtonDataLoad_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			toolStripMenuFileLoad_Click(sender, e);
		} // toolStripButtonDataLoad_Click

		private void toolStripButtonDataImport_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			toolStripMenuFileImport_Click(sender, e);
		} // toolStripButtonDataImport_Click


		private void toolStripButtonDataSave_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			toolStripMenuFileSave_Click(sender, e);
		} // toolStripButtonDataSave_Click

		private void toolStripButtonDataDefault_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			// The modifier keys are read inside the menu handler at click time, so Shift and
			// Control choose the init mode for the button too.
			toolStripMenuFileDefault_Click(sender, e);

		} // toolStripButtonDataDefault_Click

		private void toolStripButtonDataCancelDifferences_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			toolStripMenuFileCancelDifferences_Click(sender, e);

		} // toolStripButtonDataCancelDifferences_Click

		private void toolStripButtonDataPrint_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			toolStripMenuFilePrint_Click(sender, e);
			} // toolStripButtonDataPrint_Click

		private void toolStripButtonViewConfiguration_CheckedChanged(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			if (locDisableUpdate > 0)
				return;

			UICommand	command;

			// Reads the button's own Checked state; this handler does not change the matching menu
			// item's check mark.
			if (toolStripButtonViewConfiguration.Checked)
				command = new UICommand(UICommandType.SHOW_CONFIG);
			else
				command = new UICommand(UICommandType.HIDE_ALL);

			executeCommands(command);

			} // toolStripButtonViewConfiguration_CheckedChanged

		private void toolStripButtonViewCounters_CheckedChanged(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			if (locDisableUpdate > 0)
				return;

			UICommand	command;

			// Same as the counters menu item, but driven by the button's Checked state.
			if (toolStripButtonViewCounters.Checked)
				command = new UICommand(UICommandType.SHOW_COUNTERS);
			else
				command = new UICommand(UICommandType.HIDE_ALL);

			executeCommands(command);

			} // toolStripButtonViewCounters_CheckedChanged

		/// <summary>
		/// Selects the communication resource whose description matches the combo text, then
		/// refreshes the UI.
		/// </summary>
		private void toolStripComboBoxCommRes_SelectedIndexChanged(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// Selection changes made from code while updates are disabled are ignored.
			if (locDisableUpdate > 0)
				return;

			// Hide box dropdown items
			menuStripMain.Focus();
				
			if (locCommWrapper == null)
				{
				Logger.LogError("'locCommWrapper' is null");
				return;
				}

			string			currName;
			CommResource	resource;

			// The combo holds resource descriptions, not names, so the chosen text must be mapped
			// back to a resource.
			currName = (string) toolStripComboBoxCommRes.Items[toolStripComboBoxCommRes.SelectedIndex];

			// Linear search through availableResourceList. If two resources share a description,
			// the first one wins. If none matches, nothing is selected, but updateUI still runs.
			for (int ind = 0 ; ind < locCommWrapper.commClient.availableResourceList.Count ; ++ind)
				{
				resource = locCommWrapper.commClient.availableResourceList[ind];

				if (resource.Description.Equals(currName))
					{
					// Selection is made by Name, the key the wrapper uses, even though the match
					// was made on Description.
					locCommWrapper.selectCommResource(resource.Name);
					break;
					}
				} // for ind

			// Runs after the loop whether or not a match was found.
			updateUI();
			
			} // toolStripComboBoxCommRes_SelectedIndexChanged

		private void toolStripButtonCommSettings_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			toolStripMenuCommSettings_Click(sender, e);
			} // toolStripButtonCommSettings_Click

		private void toolStripButtonCommConnect_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			toolStripMenuCommConnect_Click(sender, e);
			} // toolStripButtonCommConnect_Click

		private void toolStripButtonCommDisconnect_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			toolStripMenuCommDisconnect_Click(sender, e);
			} // toolStripButtonCommDisconnect_Click

		private void toolStripButtonCommRead_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			toolStripMenuCommRead_Click(sender, e);
			} // toolStripButtonCommRead_Click

		private void toolStripButtonCommWrite_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}

			toolStripMenuCommWrite_Click(sender, e);
			} // toolStripButtonCommWrite_Click

		private void toolStripButtonCommandsSearch_Click(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// Delegates the search to searchItem.
			searchItem();
			} // toolStripButtonCommandsSearch_Click

		private void toolStripTextBoxSearch_KeyPress(object sender, KeyPressEventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// Character 13 is carriage return, so pressing Enter in the search box runs the same
			// search as the button.
			if (e.KeyChar == 13)
				{
				// Marks the key as handled so the text box does not also process the Enter
				// character.
				e.Handled = true;
				toolStripButtonCommandsSearch_Click(sender, e);
				}
			} // toolStripTextBoxSearch_KeyPress

		private void toolStripComboAccessLevel_SelectedIndexChanged(object sender, EventArgs e)
			{
			if (locClosing)
				{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
				}
			// Skipped while updates are disabled, so setting the access level from code does not
			// start a new access-level request.
			if (locDisableUpdate > 0)
				return;

			onNewAccessLevelRequired();
			} //	 toolStripComboAccessLevel_SelectedIndexChanged

		private void toolStripStatusDeviceSN_Click(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Clicking the serial-number label copies its current text to the clipboard.
			Clipboard.SetText(toolStripStatusDeviceSN.Text);
		} // toolStripStatusDeviceSN_Click

		private void toolStripStatusCommCounters_DoubleClick(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Double-clicking the communication counters label resets them through clearCounters.
			clearCounters();
		} // toolStripStatusCommCounters_DoubleClick

		/// <summary>
		/// Right-clicking a tab header selects that tab before any context menu is used, which a
		/// TabControl does not do by itself. It does not check locClosing.
		/// </summary>
		private void tabControlCategories_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				for (int index = 0 ; index < tabControlCategories.TabCount ; index++)
				{
					// GetTabRect gives each header's bounds, and the first header containing the
					// pointer is selected. A click outside every header changes nothing.
					if (this.tabControlCategories.GetTabRect(index).Contains(e.Location))
					{
						// When the index differs from the current one, this raises
						// SelectedIndexChanged, so a right-click also runs that tab's command.
						tabControlCategories.SelectedIndex = index;
						return;
					} // if tabControlCategories
				} // for index
			}
		} // tabControlCategories_MouseDown

		private void tabControlCategories_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			
			// Skipped during programmatic updates and when no tab is selected; SelectedTab is
			// null, for example, when the control has no tabs.
			if (locDisableUpdate > 0 || tabControlCategories.SelectedTab == null)
				return;

			// Each tab's Tag must hold a UICommandType. A null or differently typed Tag makes this
			// unboxing cast throw. Selecting a tab whose Tag is SHOW_COUNTERS, for example, sends
			// that command.
			UICommandType cmdType = (UICommandType)tabControlCategories.SelectedTab.Tag;
			executeCommands(new UICommand(cmdType));

		} // tabControlCategories_SelectedIndexChanged


	} // class MainForm
} // namespace BoardPrg4.UI
