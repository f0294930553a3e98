/*
 * Holds the editable model of one device type. fromBrdFile reads flash, Modbus, login, protection,
 * serial-number and clock settings from the CONFIG section, then builds parameters, menus, I/O
 * lists, alarms, statuses and logs in dependency order. Change events from I/O functions,
 * expansion counts, hiding operations, file parameters and PLC code call autoUpdate, which
 * recomputes enable states and rebuilds the container menus; disableAutoUpdate and
 * enableAutoUpdate nest around bulk edits so that rebuild runs once. Edit values are saved to and
 * loaded from a key=value file, printed page by page, and written to or read from device flash as
 * a checksummed image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.UI;
using System.Drawing.Printing;
using System.Drawing;

namespace BoardPrg4.Biz
{
	/// <summary>
	/// DeviceConfiguration (the complete configuration of a device).
	/// </summary>
	public class DeviceConfiguration : Ilocalized, IDataReadWrite
	{
		/// <summary>
		/// Every get...Infos method and getfrom read the CONFIG section. Each of the three HasXFrom
		/// keys holds a minimum firmware level, which getfrom compares with the loaded firmware
		/// level.
		/// </summary>
		private const string SECT_CONFIG = "CONFIG";
		private const string KEY_HAS_PARAMS = "HasParametersFrom";
		private const string KEY_HAS_STORES = "HasStoresFrom";
		private const string KEY_HAS_COUNTERS = "HasCountersFrom";
		/// <summary>
		/// Logged by every guarded member once close has run. Those members then return -1, 0,
		/// false, null or an empty string instead of touching released parts.
		/// </summary>
		private const string ERR_OBJECT_CLOSED = "'DeviceConfiguration' object already closed";
		public const int MAX_DITELS = 16;
		public const int MAX_DIVITS = 16;
		public const int MAX_DITEMPS = 16;
		public const int MAX_DANOUTS = 16;
		private const string SECT_PAR_PLC = "PLC";
		private const string KEY_PAR_BOARDPRG_VER = "ProgramVersion";
		public const string KEY_PAR_COMMESSA = "@COMMESSA";
		public const string KEY_PAR_NOTE = "@NOTE";
		private const string KEY_PAR_CODE = "@SCHEDA";
		private const string KEY_PAR_UNIQUE_ID = "@ID";
		// Flash configuration header layout
		private const int CONF_OFF_SIZE = 0;
		/// <summary>
		/// Byte offsets in the 128-byte flash header. Offset 0 holds the total image size. Each
		/// section (curves, logics, events, trends, triggers) has a 4-byte start offset, counted
		/// from the image start, followed by its 4-byte size. writeToDevice fills the header and
		/// readFromDevice reads it back, both using locFlashBigEndian for byte order.
		/// </summary>
		private const int CONF_OFF_CURVE_PNT = 4;
		private const int CONF_OFF_CURVE_SIZE = 8;
		private const int CONF_OFF_LOGIC_PNT = 12;
		private const int CONF_OFF_LOGIC_SIZE = 16;
		private const int CONF_OFF_EVENT_PNT = 20;
		private const int CONF_OFF_EVENT_SIZE = 24;
		private const int CONF_OFF_TREND_PNT = 28;
		private const int CONF_OFF_TREND_SIZE = 32;
		private const int CONF_OFF_TRIGGER_PNT = 36;
		private const int CONF_OFF_TRIGGER_SIZE = 40;
		/// <summary>
		/// Checksum word: the sum of header bytes 0 to 123, XOR 0xFFFF. Bytes summing to 0x1234
		/// store 0xEDCB. A sum above 0xFFFF keeps its upper bits, so 0x12345 stores 0x1DCBA.
		/// </summary>
		private const int CONF_OFF_CRC = 124;
		private const int CONF_HEADER_SIZE = 128;
		//
		private bool locClosing;
		/// <summary>
		/// Base folder for data files; fromBrdFile combines it with "Files" for the external file
		/// information.
		/// </summary>
		private string locDataFoldersPath;
		private SpecificDevice locSpecificDevice;
		/// <summary>
		/// Firmware level in use. getfrom and the login and parameter-protection readers compare
		/// description-file thresholds against it.
		/// </summary>
		private int locFirmwareLevel;
		private JobInformation locJobInfos;
		private BrdFileManager locBrdFileManager;
		//Serial device info
		private int locSequenceStatusCompleted; // FlashStatusOk
		private int locFlashCommandErase;		// FlashCmdErase
		private int locFlashCommandWrite;		// FlashCmdWrite
		private int locFlashCommandExit;		// FlashCmdExit
		/// <summary>
		/// Byte order for every multi-byte field of the flash image, both in the header and in the
		/// section encoders it is passed to.
		/// </summary>
		private bool locFlashBigEndian;			// FlashEndian
		private int locFlashEraseDelayMs;		// FlashEraseDelayMs
		private int locFlashProgDelayMs;		// FlashProgDelayMs
		/// <summary>
		/// Defaults to 1 when FlashMode is absent; passed unchanged to the curve encoder and
		/// decoder.
		/// </summary>
		private int locFlashConfigurationMode;	// FlashMode
		/// <summary>
		/// When positive, writeToDevice leaves out whatever would push the image past this many
		/// bytes. Zero or a negative value means no limit.
		/// </summary>
		private int locFlashConfMaxSize;		// FlashMaxSize
		/// <summary>
		/// Filled only when AnyFlashRegForSeqAnswer is present, which makes the next six keys
		/// mandatory. In this class these values are only exposed through their getters.
		/// </summary>
		private int locFlashSequenceAnswerRegister;	// AnyFlashRegForSeqAnswer
		private int locFlashSequenceStatusRegister;	// AnyFlashRegForSeqStatus
		private int locFlashStatusRegister;			// AnyFlashRegForStatus
		private int locFlashDataTypeRegister;		// AnyFlashRegForTypeOfData
		private int locFlashAddressRegister;		// AnyFlashRegForAddress
		private int locFlashDataRegister;			// AnyFlashRegForData
		private int locFlashNumberOfDataBytes;		// AnyFlashMaxRegsForData
		private int locFlashCommandRegister;		// AnyFlashRegForCmd
		private int locFlashInfoRegister;			// AnyFlashRegForInfo
		private int locFlashDataTypeLanguage;		// AnyFlashTypeLang
		private int locFlashDataTypeFiles;			// AnyFlashTypeFiles
		//Serial device info for some parameters
		private int locFlashConfSequenceAnswerRegister = -1;// FlashRegForSeqAnswer
		private int locFlashConfSequenceStatusRegister;		// FlashRegForSeqStatus
		private int locFlashConfStatusRegister;				// FlashRegForStatus
		private int locFlashConfAddressRegister;			// FlashRegForAddress
		private int locFlashConfDataRegister;				// FlashRegForData
		/// <summary>
		/// Treated as a byte count. readFromDevice asks for at most this many bytes per request,
		/// which is half as many registers, and writeToDevice passes it to flashWrite.
		/// </summary>
		private int locFlashConfNumberOfDataBytes;			// FlashMaxRegsForData
		private int locFlashConfCommandRegister;			// FlashRegForCmd
		//ModbusInfo
		private bool locModbusMSWF;	// MostSignificanWordFirst
		/// <summary>
		/// 80 unless MaxNumberOfRegister overrides it; a fractional value is truncated.
		/// </summary>
		private int locModbusMaxNumberOfRegs;	// MaxNumberOfRegister
		//ComProtectionInfo
		private int locCommPwdFirstReg;	// LoginFirstReg
		private int locCommPwdNumRegs;		// LoginNumRegs
		//ParameteresProtectionInfo
		private int locAccessLevelReg;	// AccessLevel
		private int locAccessCodeReg;		// AccessCode
		// Serial Number Info
		private int locSN_FirstReg;				// SerialNumberFirstReg
		private int locSN_NumRegs;				// SerialNumberNumRegs
		/// <summary>
		/// Parameter named by PlantNameParameter; initDefault copies the serial number into it.
		/// </summary>
		private Parameter locSN_RelatedParameter;	// PlantNameParameter
		//Rtc Info
		private int locRTC_SecondsRegister; // SecondsRegister
		private int locRTC_MinutesRegister; // MinutesRegister
		private int locRTC_HoursRegister; // HoursRegister
		private int locRTC_DayOfMonthRegister; // DayOfMonthRegister
		private int locRTC_DayOfWeekRegister; // DayOfWeekRegister
		private int locRTC_MonthRegister; // MonthRegister
		private int locRTC_YearRegister; // YearRegister
		//Sub Composision
		private CustomCharSets locCharSets;
		private ExternalLanguages locExternalLanguages;
		private Parameters locParameters;
		private Parameters locAltConfig;
		private Parameters locCounters;
		private HidingOperations locHidingOperations;
		private SpecificDeviceExtFileInfos locFilesInfo;
		private PlcCode locPlcCode;
		private ConfigurableUnits locConfigurableUnits;
		//
		private Menus locAllMenus;
		private Menus locParamsMenu;
		private Menus locAltConfigMenu;
		private Menus locCountersMenu;
		private DI_SoftwareFunctions locDI_SwFunctions;
		private DO_SoftwareFunctions locDO_SwFunctions;
		private AI_HardwareFunctions locAI_HwFunctions;
		private AI_SoftwareFunctions locAI_SwFunctions;
		private AO_HardwareFunctions locAO_HwFunctions;
		private AO_SoftwareFunctions locAO_SwFunctions;
		private Menus locIOsMenus;
		private ExpansionModules locExpansionModules;
		private DI_List locDI_ListOf;
		private DO_List locDO_ListOf;
		private AI_List locAI_ListOf;
		private AO_List locAO_ListOf;
		private Menus locTimersMenus;
		private Timer_List locTimer_ListOf;
		private Menus locCalendarsMenus;
		private Calendar_List locCalendar_ListOf;
		private Menus locResourcesMenu;
		private Alarms locAlarms;
		private InternalStatuses locStatuses;
		private ThresholdStatuses locThresholdStatuses;
		private Menus locLogsMenus;
		private Logs locLogs;
		/// <summary>
		/// Editable items that make up the CONFIG and COUNTERS categories. fromBrdFile fills them
		/// once and getItemsList hands them out. Bulk init, copy, saved-state and modified checks
		/// all walk these lists in this order.
		/// </summary>
		private List<IEditableItem> locConfigEditableItems;
		private List<IEditableItem> locCountersEditableItems;
		//
		private int locDisableAutoUpdate;
		/// <summary>
		/// Keeps the page state between the print callbacks: current category, menu, phase, line
		/// and page.
		/// </summary>
		private PrintObject locPrintObject;
		//
		private string locCurrentFilename;
		/// <summary>
		/// Set by callers. autoUpdate and printing pass it to the menu visibility checks, but
		/// setting it does not rebuild the menus.
		/// </summary>
		private bool locConnected;
		//
		private string locSerialNumber;
		private ProtectionLevel locAccessLevel;
		//
		private DeviceConfiguration()
		{
			this.locClosing = false;
			this.locDataFoldersPath = "";
			this.locSpecificDevice = null;
			this.locFirmwareLevel = 0;
			this.locJobInfos = null;
			this.locBrdFileManager = null;
			this.locFlashCommandErase = -1;
			this.locFlashCommandWrite = -1;
			this.locFlashCommandExit = -1;
			this.locSequenceStatusCompleted = -1;
			this.locFlashBigEndian = false;
			this.locFlashEraseDelayMs = -1;
			this.locFlashProgDelayMs = -1;
			this.locFlashConfigurationMode = 1;
			this.locFlashConfMaxSize = -1;
			this.locFlashSequenceAnswerRegister = -1;
			this.locFlashSequenceStatusRegister = -1;
			this.locFlashStatusRegister = -1;
			this.locFlashDataTypeRegister = -1;
			this.locFlashAddressRegister = -1;
			this.locFlashDataRegister = -1;
			this.locFlashNumberOfDataBytes = -1;
			this.locFlashCommandRegister = -1;
			this.locFlashInfoRegister = -1;
			this.locFlashDataTypeLanguage = -1;
			this.locFlashDataTypeFiles = -1;
			this.locFlashConfSequenceAnswerRegister = -1;
			this.locFlashConfSequenceStatusRegister = -1;
			this.locFlashConfStatusRegister = -1;
			this.locFlashConfAddressRegister = -1;
			this.locFlashConfDataRegister = -1;
			this.locFlashConfNumberOfDataBytes = -1;
			this.locFlashConfCommandRegister = -1;
			this.locModbusMSWF = false;
			this.locModbusMaxNumberOfRegs = 80;
			this.locCommPwdFirstReg = -1;
			this.locCommPwdNumRegs = -1;
			this.locAccessLevelReg = -1;
			this.locAccessCodeReg = -1;
			this.locSN_FirstReg = -1;
			this.locSN_NumRegs = 0;
			this.locSN_RelatedParameter = null;
			this.locRTC_SecondsRegister = -1;
			this.locRTC_MinutesRegister = -1;
			this.locRTC_HoursRegister = -1;
			this.locRTC_DayOfMonthRegister = -1;
			this.locRTC_DayOfWeekRegister = -1;
			this.locRTC_MonthRegister = -1;
			this.locRTC_YearRegister = -1;
			this.locCharSets = null;
			this.locExternalLanguages = null;
			this.locParameters = null;
			this.locAltConfig = null;
			this.locCounters = null;
			this.locHidingOperations = null;
			this.locFilesInfo = null;
			this.locPlcCode = null;
			this.locConfigurableUnits = null;
			this.locAllMenus = null;
			this.locParamsMenu = null;
			this.locAltConfigMenu = null;
			this.locCountersMenu = null;
			this.locDI_SwFunctions = null;
			this.locDO_SwFunctions = null;
			this.locAI_HwFunctions = null;
			this.locAI_SwFunctions = null;
			this.locAO_HwFunctions = null;
			this.locAO_SwFunctions = null;
			this.locIOsMenus = null;
			this.locExpansionModules = null;
			this.locDI_ListOf = null;
			this.locDO_ListOf = null;
			this.locAI_ListOf = null;
			this.locAO_ListOf = null;
			this.locTimersMenus = null;
			this.locTimer_ListOf = null;
			this.locCalendarsMenus = null;
			this.locCalendar_ListOf = null;
			this.locResourcesMenu = null;
			this.locAlarms = null;
			this.locStatuses = null;
			this.locThresholdStatuses = null;
			this.locLogsMenus = null;
			this.locLogs = null;
			this.locConfigEditableItems = new List<IEditableItem>();
			this.locCountersEditableItems = new List<IEditableItem>();
			this.locDisableAutoUpdate = 0;
			this.locPrintObject = null;
			this.locCurrentFilename = "";
			this.locConnected = false;
			this.locSerialNumber = "";
			this.locAccessLevel = ProtectionLevel.None;
		}
		/// <summary>
		/// close
		/// </summary>
		public void close()
		{
			// A second close only logs; without this check the released parts would be
			// dereferenced again.
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Set first, so change events raised while parts close reach autoUpdate or
			// someUnitModified, find the object closed and return.
			this.locClosing = true;
			this.locDataFoldersPath = null;
			this.locSerialNumber = null;
			this.locCurrentFilename = null;
			this.locPrintObject.close();
			this.locPrintObject = null;
			// Handlers are removed before the I/O lists, file infos and PLC code are closed,
			// because removeAutoAdaptHandlers walks those lists.
			this.removeAutoAdaptHandlers();
			this.locConfigEditableItems.Clear();
			this.locConfigEditableItems = null;
			this.locCountersEditableItems.Clear();
			this.locCountersEditableItems = null;
			this.locLogs.close();
			this.locLogs = null;
			this.locLogsMenus.close();
			this.locLogsMenus = null;
			this.locThresholdStatuses.close();
			this.locThresholdStatuses = null;
			this.locStatuses.close();
			this.locStatuses = null;
			this.locAlarms.close();
			this.locAlarms = null;
			this.locResourcesMenu.close();
			this.locResourcesMenu = null;
			this.locCalendar_ListOf.close();
			this.locCalendar_ListOf = null;
			this.locCalendarsMenus.close();
			this.locCalendarsMenus = null;
			this.locTimer_ListOf.close();
			this.locTimer_ListOf = null;
			this.locTimersMenus.close();
			this.locTimersMenus = null;
			this.locAO_ListOf.close();
			this.locAO_ListOf = null;
			this.locAI_ListOf.close();
			this.locAI_ListOf = null;
			this.locDO_ListOf.close();
			this.locDO_ListOf = null;
			this.locDI_ListOf.close();
			this.locDI_ListOf = null;
			this.locExpansionModules.close();
			this.locExpansionModules = null;
			this.locIOsMenus.close();
			this.locIOsMenus = null;
			this.locAO_SwFunctions.close();
			this.locAO_SwFunctions = null;
			this.locAO_HwFunctions.close();
			this.locAO_HwFunctions = null;
			this.locAI_SwFunctions.close();
			this.locAI_SwFunctions = null;
			this.locAI_HwFunctions.close();
			this.locAI_HwFunctions = null;
			this.locDO_SwFunctions.close();
			this.locDO_SwFunctions = null;
			this.locDI_SwFunctions.close();
			this.locDI_SwFunctions = null;
			this.locCountersMenu.close();
			this.locCountersMenu = null;
			this.locAltConfigMenu.close();
			this.locAltConfigMenu = null;
			this.locParamsMenu.close();
			this.locParamsMenu = null;
			this.locAllMenus.close();
			this.locAllMenus = null;
			// Unsubscribed before closing, so the units can no longer call someUnitModified on
			// this object.
			this.locConfigurableUnits.onModified -= this.someUnitModified;
			this.locConfigurableUnits.close();
			this.locConfigurableUnits = null;
			this.locPlcCode.close();
			this.locPlcCode = null;
			this.locFilesInfo.close();
			this.locFilesInfo = null;
			this.locHidingOperations.close();
			this.locHidingOperations = null;
			this.locCounters.close();
			this.locCounters = null;
			this.locAltConfig.close();
			this.locAltConfig = null;
			// Only dropped, not closed, because it is one of the parameters released just below.
			this.locSN_RelatedParameter = null;
			this.locParameters.close();
			this.locParameters = null;
			this.locCharSets.close();
			this.locCharSets = null;
			this.locExternalLanguages.close();
			this.locExternalLanguages = null;
			this.locBrdFileManager.close();
			this.locBrdFileManager = null;
			this.locJobInfos.close();
			this.locJobInfos = null;
		}
		/// <summary>
		/// specificDevice (Get, cannot be null)
		/// </summary>
		public SpecificDevice specificDevice
		{
			// Every getter below follows the same guard: after close it logs ERR_OBJECT_CLOSED and
			// returns a neutral value instead of the field.
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locSpecificDevice;
			}
		}
		/// <summary>
		/// firmwareLevel (Get)
		/// </summary>
		public int firmwareLevel
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return this.locFirmwareLevel;
			}
		}
		/// <summary>
		/// dataFoldersPath (Get, can be empty)
		/// </summary>
		public string dataFoldersPath
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return this.locDataFoldersPath;
			}
		}
		/// <summary>
		/// flashCommandErase (Get)
		/// </summary>
		public int flashCommandErase
		{
			// The flash, login, protection, serial-number and clock getters return -1 after close.
			// That is the same value the constructor uses for an unconfigured register.
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashCommandErase;
			}
		}
		/// <summary>
		/// flashCommandWrite (Get)
		/// </summary>
		public int flashCommandWrite
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashCommandWrite;
			}
		}
		/// <summary>
		/// flashCommandExit (Get)
		/// </summary>
		public int flashCommandExit
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashCommandExit;
			}
		}
		/// <summary>
		/// sequenceStatusCompleted (Get)
		/// </summary>
		public int sequenceStatusCompleted
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locSequenceStatusCompleted;
			}
		}
		/// <summary>
		/// flashBigEndian (Get)
		/// </summary>
		public bool flashBigEndian
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				return this.locFlashBigEndian;
			}
		}
		/// <summary>
		/// flashEraseDelayMs (Get)
		/// </summary>
		public int flashEraseDelayMs
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashEraseDelayMs;
			}
		}
		/// <summary>
		/// flashProgDelayMs (Get)
		/// </summary>
		public int flashProgDelayMs
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashProgDelayMs;
			}
		}
		/// <summary>
		/// flashConfigurationMode (Get)
		/// </summary>
		public int flashConfigurationMode
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfigurationMode;
			}
		}
		/// <summary>
		/// flashConfMaxSize (Get)
		/// </summary>
		public int flashConfMaxSize
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfMaxSize;
			}
		}
		/// <summary>
		/// flashSequenceAnswerRegister (Get)
		/// </summary>
		public int flashSequenceAnswerRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashSequenceAnswerRegister;
			}
		}
		/// <summary>
		/// flashSequenceStatusRegister (Get)
		/// </summary>
		public int flashSequenceStatusRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashSequenceStatusRegister;
			}
		}
		/// <summary>
		/// flashStatusRegister (Get)
		/// </summary>
		public int flashStatusRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashStatusRegister;
			}
		}
		/// <summary>
		/// flashDataTypeRegister (Get)
		/// </summary>
		public int flashDataTypeRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashDataTypeRegister;
			}
		}
		/// <summary>
		/// flashAddressRegister (Get)
		/// </summary>
		public int flashAddressRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashAddressRegister;
			}
		}
		/// <summary>
		/// flashDataRegister (Get)
		/// </summary>
		public int flashDataRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashDataRegister;
			}
		}
		/// <summary>
		/// flashNumberOfDataBytes (Get)
		/// </summary>
		public int flashNumberOfDataBytes
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashNumberOfDataBytes;
			}
		}
		/// <summary>
		/// flashCommandRegister (Get)
		/// </summary>
		public int flashCommandRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashCommandRegister;
			}
		}
		/// <summary>
		/// flashInfoRegister (Get)
		/// </summary>
		public int flashInfoRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashInfoRegister;
			}
		}
		/// <summary>
		/// flashDataTypeLanguage (Get)
		/// </summary>
		public int flashDataTypeLanguage
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashDataTypeLanguage;
			}
		}
		/// <summary>
		/// flashDataTypeFiles (Get)
		/// </summary>
		public int flashDataTypeFiles
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashDataTypeFiles;
			}
		}
		/// <summary>
		/// flashConfSequenceAnswerRegister (Get)
		/// </summary>
		public int flashConfSequenceAnswerRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfSequenceAnswerRegister;
			}
		}
		/// <summary>
		/// flashConfSequenceStatusRegister (Get)
		/// </summary>
		public int flashConfSequenceStatusRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfSequenceStatusRegister;
			}
		}
		/// <summary>
		/// flashConfStatusRegister (Get)
		/// </summary>
		public int flashConfStatusRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfStatusRegister;
			}
		}
		/// <summary>
		/// flashConfAddressRegister (Get)
		/// </summary>
		public int flashConfAddressRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfAddressRegister;
			}
		}
		/// <summary>
		/// flashConfDataRegister (Get)
		/// </summary>
		public int flashConfDataRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfDataRegister;
			}
		}
		/// <summary>
		/// flashConfNumberOfDataBytes (Get)
		/// </summary>
		public int flashConfNumberOfDataBytes
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfNumberOfDataBytes;
			}
		}
		/// <summary>
		/// flashConfCommandRegister (Get)
		/// </summary>
		public int flashConfCommandRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locFlashConfCommandRegister;
			}
		}
		// ****************************
		/// <summary>
		/// modbusMSWF (Get)
		/// </summary>
		public bool modbusMSWF
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				return this.locModbusMSWF;
			}
		}
		/// <summary>
		/// modbusMaxNumberOfRegs (Get)
		/// </summary>
		public int modbusMaxNumberOfRegs
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return this.locModbusMaxNumberOfRegs;
			}
		}
		/// <summary>
		/// commPwdFirstReg (Get)
		/// </summary>
		public int commPwdFirstReg
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locCommPwdFirstReg;
			}
		}
		/// <summary>
		/// commPwdNumRegs (Get)
		/// </summary>
		public int commPwdNumRegs
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locCommPwdNumRegs;
			}
		}
		/// <summary>
		/// accessLevelReg (Get)
		/// </summary>
		public int accessLevelReg
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locAccessLevelReg;
			}
		}
		/// <summary>
		/// accessCodeReg (Get)
		/// </summary>
		public int accessCodeReg
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locAccessCodeReg;
			}
		}
		/// <summary>
		/// serialNumberFirstRegister (Get)
		/// </summary>
		public int serialNumberFirstRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locSN_FirstReg;
			}
		}
		/// <summary>
		/// serialNumberNumRegisters (Get)
		/// </summary>
		public int serialNumberNumRegisters
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locSN_NumRegs;
			}
		}
		/// <summary>
		/// SN_RelatedParameter (Get)
		/// </summary>
		public Parameter SN_RelatedParameter
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locSN_RelatedParameter;
			}
		}
		/// <summary>
		/// RTC_SecondsRegister (Get)
		/// </summary>
		public int RTC_SecondsRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locRTC_SecondsRegister;
			}
		}
		/// <summary>
		/// RTC_MinutesRegister (Get)
		/// </summary>
		public int RTC_MinutesRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locRTC_MinutesRegister;
			}
		}
		/// <summary>
		/// RTC_HoursRegister (Get)
		/// </summary>
		public int RTC_HoursRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locRTC_HoursRegister;
			}
		}
		/// <summary>
		/// RTC_DayOfMonthRegister (Get)
		/// </summary>
		public int RTC_DayOfMonthRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locRTC_DayOfMonthRegister;
			}
		}
		/// <summary>
		/// RTC_DayOfWeekRegister (Get)
		/// </summary>
		public int RTC_DayOfWeekRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locRTC_DayOfWeekRegister;
			}
		}
		/// <summary>
		/// RTC_MonthRegister (Get)
		/// </summary>
		public int RTC_MonthRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locRTC_MonthRegister;
			}
		}
		/// <summary>
		/// RTC_YearRegister (Get)
		/// </summary>
		public int RTC_YearRegister
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return -1;
				}
				return this.locRTC_YearRegister;
			}
		}
		/// <summary>
		/// connected (Get/Set)
		/// </summary>
		public bool connected
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				return this.locConnected;
			}
			// Only stores the flag; menus reflect a new value at the next autoUpdate.
			set
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				this.locConnected = value;
			}
		}
		/// <summary>
		/// jobInformation (Get, cannot be null)
		/// </summary>
		public JobInformation jobInformation
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locJobInfos;
			}
		}
		/// <summary>
		/// brdFileManager (Get, cannot be null)
		/// </summary>
		public BrdFileManager brdFileManager
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locBrdFileManager;
			}
		}
		/// <summary>
		/// charSets (Get, cannot be null)
		/// </summary>
		public CustomCharSets charSets
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locCharSets;
			}
		}
		/// <summary>
		/// externalLanguages (Get, cannot be null)
		/// </summary>
		public ExternalLanguages externalLanguages
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locExternalLanguages;
			}
		}
		/// <summary>
		/// parameters (Get, cannot be null)
		/// </summary>
		public Parameters parameters
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locParameters;
			}
		}
		/// <summary>
		/// altConfig (Get, cannot be null)
		/// </summary>
		public Parameters altConfig
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAltConfig;
			}
		}
		/// <summary>
		/// counters (Get, cannot be null)
		/// </summary>
		public Parameters counters
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locCounters;
			}
		}
		/// <summary>
		/// hidingOperations (Get, cannot be null)
		/// </summary>
		public HidingOperations hidingOperations
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locHidingOperations;
			}
		}
		/// <summary>
		/// filesInfo (Get, cannot be null)
		/// </summary>
		public SpecificDeviceExtFileInfos filesInfo
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locFilesInfo;
			}
		}
		/// <summary>
		/// plcCode (Get, cannot be null)
		/// </summary>
		public PlcCode plcCode
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locPlcCode;
			}
		}
		/// <summary>
		/// configurableUnits (Get, cannot be null)
		/// </summary>
		public ConfigurableUnits configurableUnits
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locConfigurableUnits;
			}
		}
		/// <summary>
		/// allMenus (Get, cannot be null)
		/// </summary>
		public Menus allMenus
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAllMenus;
			}
		}
		/// <summary>
		/// parametersMenus (Get, cannot be null)
		/// </summary>
		public Menus parametersMenus
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locParamsMenu;
			}
		}
		/// <summary>
		/// altConfigMenu (Get, cannot be null)
		/// </summary>
		public Menus altConfigMenu
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAltConfigMenu;
			}
		}
		/// <summary>
		/// countersMenu (Get, cannot be null)
		/// </summary>
		public Menus countersMenu
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locCountersMenu;
			}
		}
		/// <summary>
		/// DI_SwFunctions (Get, cannot be null)
		/// </summary>
		public DI_SoftwareFunctions DI_SwFunctions
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locDI_SwFunctions;
			}
		}
		/// <summary>
		/// DO_SwFunctions (Get, cannot be null)
		/// </summary>
		public DO_SoftwareFunctions DO_SwFunctions
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locDO_SwFunctions;
			}
		}
		/// <summary>
		/// AI_HwFunctions (Get, cannot be null)
		/// </summary>
		public AI_HardwareFunctions AI_HwFunctions
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAI_HwFunctions;
			}
		}
		/// <summary>
		/// AI_SwFunctions (Get, cannot be null)
		/// </summary>
		public AI_SoftwareFunctions AI_SwFunctions
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAI_SwFunctions;
			}
		}
		/// <summary>
		/// AO_HwFunctions (Get, cannot be null)
		/// </summary>
		public AO_HardwareFunctions AO_HwFunctions
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAO_HwFunctions;
			}
		}
		/// <summary>
		/// AO_SwFunctions (Get, cannot be null)
		/// </summary>
		public AO_SoftwareFunctions AO_SwFunctions
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAO_SwFunctions;
			}
		}
		/// <summary>
		/// IOsMenus (Get, cannot be null)
		/// </summary>
		public Menus IOsMenus
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locIOsMenus;
			}
		}
		/// <summary>
		/// expansionModules (Get, cannot be null)
		/// </summary>
		public ExpansionModules expansionModules
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locExpansionModules;
			}
		}
		/// <summary>
		/// DI_ListOf (Get, cannot be null)
		/// </summary>
		public DI_List DI_ListOf
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locDI_ListOf;
			}
		}
		/// <summary>
		/// DO_ListOf (Get, cannot be null)
		/// </summary>
		public DO_List DO_ListOf
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locDO_ListOf;
			}
		}
		/// <summary>
		/// AI_ListOf (Get, cannot be null)
		/// </summary>
		public AI_List AI_ListOf
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAI_ListOf;
			}
		}
		/// <summary>
		/// AO_ListOf (Get, cannot be null)
		/// </summary>
		public AO_List AO_ListOf
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAO_ListOf;
			}
		}
		/// <summary>
		/// timersMenu (Get, cannot be null)
		/// </summary>
		public Menus timersMenu
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locTimersMenus;
			}
		}
		/// <summary>
		/// Timer_ListOf (Get, cannot be null)
		/// </summary>
		public Timer_List Timer_ListOf
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locTimer_ListOf;
			}
		}
		/// <summary>
		/// calendarsMenu (Get, cannot be null)
		/// </summary>
		public Menus calendarsMenu
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locCalendarsMenus;
			}
		}
		/// <summary>
		/// Calendar_ListOf (Get, cannot be null)
		/// </summary>
		public Calendar_List Calendar_ListOf
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locCalendar_ListOf;
			}
		}
		/// <summary>
		/// ResourcesMenu (Get, cannot be null)
		/// </summary>
		public Menus ResourcesMenu
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locResourcesMenu;
			}
		}
		/// <summary>
		/// alarms (Get, cannot be null)
		/// </summary>
		public Alarms alarms
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locAlarms;
			}
		}
		/// <summary>
		/// statuses (Get, cannot be null)
		/// </summary>
		public InternalStatuses statuses
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locStatuses;
			}
		}
		/// <summary>
		/// thresholdStatuses (Get, cannot be null)
		/// </summary>
		public ThresholdStatuses thresholdStatuses
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locThresholdStatuses;
			}
		}
		/// <summary>
		/// logsMenu (Get, cannot be null)
		/// </summary>
		public Menus logsMenu
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locLogsMenus;
			}
		}
		/// <summary>
		/// logs (Get, cannot be null)
		/// </summary>
		public Logs logs
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locLogs;
			}
		}
		/// <summary>
		/// supportsParameters (Get)
		/// </summary>
		public bool supportsParameters
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				// True only when the description file has a HasParametersFrom level and the
				// firmware level reaches it; see getfrom.
				return this.getfrom(SECT_CONFIG, KEY_HAS_PARAMS);
			}
		}
		/// <summary>
		/// supportsAltConfig (Get)
		/// </summary>
		public bool supportsAltConfig
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				// Same test using HasStoresFrom.
				return this.getfrom(SECT_CONFIG, KEY_HAS_STORES);
			}
		}
		/// <summary>
		/// supportsCounters (Get)
		/// </summary>
		public bool supportsCounters
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				// Same test using HasCountersFrom.
				return this.getfrom(SECT_CONFIG, KEY_HAS_COUNTERS);
			}
		}
		// ***
		/// <summary>
		/// serialNumber (Get/Set, can be empty)
		/// </summary>
		public string serialNumber
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return this.locSerialNumber;
			}
			set
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				// Stored as given. saveToFile writes it as the @ID line, initDefault copies it
				// into the plant-name parameter, and the first printed page shows it.
				this.locSerialNumber = value;
			}
		}
		/// <summary>
		/// accessLevel (Get/Set)
		/// </summary>
		public ProtectionLevel accessLevel
		{
			get
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return ProtectionLevel.None;
				}
				return this.locAccessLevel;
			}
			set
			{
				if (this.locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				this.locAccessLevel = value;
			}
		}
		/// <summary>
		/// onLanguageChange (from Ilocalized)
		/// </summary>
		/// <param name="brdFileManager">brd file manager object</param>
		/// <param name="languages">languages object</param>
		/// <param name="errorMessages">ErrorUtil object</param>
		void Ilocalized.onLanguageChange
			(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
		{
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Sets the device language on the character sets first, then forwards the change to
			// each localized part. Each part receives this object's own brdFileManager, not the
			// argument. The final autoUpdate rebuilds the menus so their texts follow the new
			// language, unless auto update is currently held off.
			this.charSets.currentDeviceLanguage = languages.getSelectedLanguageName();
			((Ilocalized)this.locParameters).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAltConfig).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locCounters).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locFilesInfo.fileParameters).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locPlcCode).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAllMenus).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locDI_SwFunctions).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locDO_SwFunctions).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAI_HwFunctions).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAI_SwFunctions).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAO_HwFunctions).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAO_SwFunctions).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locIOsMenus).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locDI_ListOf).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locDO_ListOf).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAI_ListOf).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAO_ListOf).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locTimersMenus).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locTimer_ListOf).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locCalendarsMenus).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locCalendar_ListOf).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locResourcesMenu).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locAlarms).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locStatuses).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locThresholdStatuses).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locLogsMenus).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			((Ilocalized)this.locLogs).onLanguageChange(this.locBrdFileManager, languages, errorMessages);
			//
			this.autoUpdate(null, null);
		}
		/// <summary>
		/// disableAutoUpdate (from other objects)
		/// </summary>
		public void disableAutoUpdate()
		{
			// Calls nest: each must be matched by one enableAutoUpdate, and only the call that
			// brings the depth back to zero can trigger the rebuild.
			this.locDisableAutoUpdate++;
		}
		/// <summary>
		/// enableAutoUpdate (from other objects)
		/// </summary>
		public void enableAutoUpdate(bool exec)
		{
			// Two disables give a depth of 2. The first enableAutoUpdate(true) lowers it to 1 and
			// does nothing; the second reaches 0 and runs autoUpdate. With exec false the call
			// only lowers the depth; autoUpdate uses this on exit so it does not run again. An
			// extra call at depth 0 is logged and ignored.
			if (this.locDisableAutoUpdate > 0)
			{
				this.locDisableAutoUpdate--;
				if (this.locDisableAutoUpdate == 0)
				{
					if (exec)
						this.autoUpdate(null, null);
				}
			}
			else
			{
				Logger.LogError("Too many enableAutoUpdate");
			}
		}
		/// <summary>
		/// Reads a firmware threshold from the description file. A missing or unparsable entry
		/// means unsupported; otherwise the feature is on when the firmware level is at least the
		/// value. For example, entry "120" gives true at level 130 and false at level 110.
		/// </summary>
		private bool getfrom(string section, string key)
		{
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}
			BrdFileEntry entry = this.brdFileManager.getEntry(section, key, true, null, null);
			if (entry == null)
				return false;
			Int32 version;
			if (!NumberUtil.TryParse(entry.value, out version))
				return false;
			return this.firmwareLevel >= version;
		}
		/// <summary>
		/// fromBrdFile (new)
		/// </summary>
		/// <param name="specificDevice">specific devices</param>
		/// <param name="firmwareLevel">device firmware level</param>
		/// <param name="dataFolderPath">has data folder</param>
		/// <param name="commonLanguages">common language</param>
		/// <param name="errorMessages">ErrorUtil object</param>
		/// <param name="languages">Languages (brd file texts)</param>
		/// <returns>new device configuration parameter</returns>
		public static DeviceConfiguration fromBrdFile(
			SpecificDevice specificDevice, ref int firmwareLevel,
			string dataFolderPath, CommonLanguages commonLanguages,
			ErrorUtil errorMessages, Languages languages)
		{
			// Prepare null return object
			if (specificDevice == null)
			{
				// Each missing required argument is logged and construction returns null;
				// commonLanguages and dataFolderPath are not checked here.
				Logger.LogError("specificDevice is null");
				return null;
			}
			if (errorMessages == null)
			{
				Logger.LogError("errorMessages is null");
				return null;
			}
			if (languages == null)
			{
				Logger.LogError("languages is null");
				return null;
			}
			// From here on any failure returns null, so callers get either a complete
			// configuration or nothing.
			DeviceConfiguration devConf = new DeviceConfiguration();
			devConf.locSpecificDevice = specificDevice;
			devConf.locFirmwareLevel = firmwareLevel;
			devConf.locDataFoldersPath = dataFolderPath;
			// The font is disposed when the using block ends, right after PrintObject is
			// constructed with it.
			using (Font printFont = new Font("Arial", 8))
			{
				devConf.locPrintObject = new PrintObject(languages, printFont);
			}
			// Holds auto update off (depth 1) while parts are created, because autoUpdate walks
			// every part. The matching enableAutoUpdate(true) near the end runs the first rebuild.
			devConf.disableAutoUpdate();
			//				
			devConf.locJobInfos = new JobInformation();
			// parseBrdFile may change firmwareLevel through ref. The caller therefore sees the
			// level actually used, and it is stored again below.
			devConf.locBrdFileManager = BrdFileManager.parseBrdFile(
				specificDevice.device.fileName, specificDevice.versionMask, ref firmwareLevel, 
				commonLanguages, errorMessages, languages);
			// The checks test the total count, so errors already in errorMessages on entry also
			// end construction.
			if (errorMessages.Count > 0)
				return null;
			devConf.locFirmwareLevel = firmwareLevel;
			// Each of these readers fetches the CONFIG section again and fills its register and
			// command fields. Each returns false after adding its error.
			if (!devConf.getModbusInfos(errorMessages, languages))
				return null;
			// Flash info
			if (!devConf.getFlashInfos(errorMessages, languages))
				return null;
			// Com Protection info
			if (!devConf.getCommProtectionInfos(errorMessages, languages))
				return null;
			// Parameters Protection info
			if (!devConf.getParametersProtectionInfos(errorMessages, languages))
				return null;
			// RTC
			if (!devConf.getRTCInfos(errorMessages, languages))
				return null;
			//
			devConf.locCharSets = CustomCharSets.fromBrdFile(
				devConf.locBrdFileManager, errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locExternalLanguages = ExternalLanguages.fromBrdFile(
				devConf.locBrdFileManager, errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locHidingOperations = HidingOperations.fromBrdFile(
				devConf.locBrdFileManager, errorMessages, languages);
			if(errorMessages.Count > 0)
				return null;
			// The same Parameters loader builds the PARAMETERS, STORES and COUNTERS sections. All
			// three share the character sets and hiding operations made just before.
			devConf.locParameters = Parameters.fromBrdFile("PARAMETERS", devConf.locBrdFileManager, 
				devConf.locCharSets, devConf.locHidingOperations,
				errorMessages, languages);
			// Serial-number info is read only after the parameters exist, because
			// PlantNameParameter is resolved by name in this.parameters.
			if (errorMessages.Count > 0)
				return null;
			// Serial and Plant number
			if (!devConf.getSerialNumberInfos(errorMessages, languages))
				return null;
			//
			devConf.locAltConfig = Parameters.fromBrdFile("STORES", devConf.locBrdFileManager, 
				devConf.locCharSets, devConf.locHidingOperations,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locCounters = Parameters.fromBrdFile("COUNTERS", devConf.locBrdFileManager, 
				devConf.locCharSets, devConf.locHidingOperations,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			string filesPath = Path.Combine(devConf.locDataFoldersPath, "Files");
			devConf.locFilesInfo = SpecificDeviceExtFileInfos.fromBrdFile(
				devConf.locBrdFileManager, filesPath, devConf, errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locPlcCode = PlcCode.fromBrdFile(devConf.locBrdFileManager, 
				devConf,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//					
			devConf.locConfigurableUnits = ConfigurableUnits.fromBrdFile(
				devConf.locBrdFileManager, devConf.locParameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			// From now on any unit change recomputes converted units through someUnitModified;
			// close removes this subscription.
			devConf.locConfigurableUnits.onModified += devConf.someUnitModified;
			//
			devConf.locAllMenus = ParamMenu.fromBrdFile(
				devConf.locBrdFileManager, errorMessages, languages);
			// allMenus must exist before the parameter, alternate-configuration and counter menus,
			// which are built by placing each parameter list into it.
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locParamsMenu = ParamMenu.fromParametersList(
				devConf.locParameters, devConf.locAllMenus,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAltConfigMenu = ParamMenu.fromParametersList(
				devConf.locAltConfig, devConf.locAllMenus,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locCountersMenu = ParamMenu.fromParametersList(
				devConf.locCounters, devConf.locAllMenus,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locDI_SwFunctions = DI_SoftwareFunctions.fromBrdFile(
				devConf.locBrdFileManager, 
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locDO_SwFunctions = DO_SoftwareFunctions.fromBrdFile(
				devConf.locBrdFileManager,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAI_HwFunctions = AI_HardwareFunctions.fromBrdFile(
				devConf.locBrdFileManager,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAI_SwFunctions = AI_SoftwareFunctions.fromBrdFile(
				devConf.locBrdFileManager, devConf.parameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAO_HwFunctions = AO_HardwareFunctions.fromBrdFile(
				devConf.locBrdFileManager,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAO_SwFunctions = AO_SoftwareFunctions.fromBrdFile(
				devConf.locBrdFileManager, devConf.parameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locExpansionModules = ExpansionModules.fromBrdFile(
				devConf.locBrdFileManager, devConf.locParameters,
				errorMessages, languages);
			// The I/O lists below depend on the software and hardware function sets and on the
			// parameters already built. Alarms depend on the DI and AI lists, and threshold
			// statuses on the AI list, so this order cannot be changed freely.
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locDI_ListOf = DI_List.fromBrdFile(
				devConf.locBrdFileManager, devConf.DI_SwFunctions, devConf.locParameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locDO_ListOf = DO_List.fromBrdFile(
				devConf.locBrdFileManager, devConf.DO_SwFunctions, devConf.locParameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAI_ListOf = AI_List.fromBrdFile(devConf.locBrdFileManager,
				devConf.locAI_HwFunctions, devConf.locAI_SwFunctions, devConf.locParameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAO_ListOf = AO_List.fromBrdFile(devConf.locBrdFileManager,
				devConf.locAO_HwFunctions, devConf.locAO_SwFunctions, devConf.locParameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locTimer_ListOf = Timer_List.fromBrdFile(
				devConf.locBrdFileManager, devConf.locParameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locCalendar_ListOf = Calendar_List.fromBrdFile(
				devConf.locBrdFileManager, devConf.locParameters,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locAlarms = Alarms.fromBrdFile(
				devConf.locBrdFileManager, devConf.locDI_ListOf, devConf.locAI_ListOf,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locStatuses = InternalStatuses.fromBrdFile(
				devConf.locBrdFileManager, errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locThresholdStatuses = ThresholdStatuses.fromAI_List(
				devConf.locBrdFileManager, devConf.locAI_ListOf,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			devConf.locLogs = Logs.fromBrdFile(
				devConf.locBrdFileManager,
				errorMessages, languages);
			if (errorMessages.Count > 0)
				return null;
			//
			//
			// Final check for hiding operations
			//
			devConf.locHidingOperations.finalCheck(devConf.locParameters,
				errorMessages, languages);
			// The hiding check runs last, once every parameter that hiding may refer to is known.
			if (errorMessages.Count > 0)
				return null;
			//
			//
			// Create default data items list
			//
			devConf.locConfigEditableItems.Clear();
			devConf.locConfigEditableItems.Add(devConf.locJobInfos);
			devConf.locConfigEditableItems.Add(devConf.locFilesInfo.fileParameters);
			devConf.locConfigEditableItems.Add(devConf.locPlcCode);
			devConf.locConfigEditableItems.Add(devConf.locParameters);
			devConf.locConfigEditableItems.Add(devConf.locDI_ListOf);
			devConf.locConfigEditableItems.Add(devConf.locDO_ListOf);
			devConf.locConfigEditableItems.Add(devConf.locAI_ListOf);
			devConf.locConfigEditableItems.Add(devConf.locAO_ListOf);
			devConf.locConfigEditableItems.Add(devConf.locTimer_ListOf);
			devConf.locConfigEditableItems.Add(devConf.locCalendar_ListOf);
			devConf.locConfigEditableItems.Add(devConf.locLogs);
			devConf.locConfigEditableItems.Add(devConf.locAltConfig);
			//
			devConf.locCountersEditableItems.Clear();
			// The COUNTERS category holds only the counters parameter set.
			devConf.locCountersEditableItems.Add(devConf.locCounters);
			// Aux Menus
			devConf.locIOsMenus = new Menus();
			devConf.locResourcesMenu = new Menus();
			devConf.locTimersMenus = new Menus();
			devConf.locCalendarsMenus = new Menus();
			devConf.locLogsMenus = new Menus();
			// Enable auto update
			devConf.enableAutoUpdate(true);
			// Register auto update
			devConf.addAutoAdaptHandlers();
			// Copy data to initial value
			devConf.copyEditToSaved(DisplayCategoryType.CONFIG);
			// Called after the first autoUpdate, so the enable states and hiding defaults it
			// applied are part of the saved baseline; a fresh configuration starts with its edit
			// values marked saved.
			devConf.copyEditToSaved(DisplayCategoryType.COUNTERS);
			return devConf;
		}
		/// <summary>
		/// Both keys are optional. A missing key keeps the constructor default. A value that does
		/// not parse as a number adds a WrongKeyValue error naming the key, section and value, and
		/// the method returns false.
		/// </summary>
		private bool getModbusInfos(ErrorUtil errorMessages, Languages languages)
		{
			BrdFileSection section = this.locBrdFileManager.getSection(SECT_CONFIG, true,
				errorMessages, languages);
			if (section == null)
				return false;
			double value;
			// MostSignificanWordFirst
			BrdFileEntry entry = section["MostSignificanWordFirst"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "MostSignificanWordFirst").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				// Any nonzero number, such as 1 or -1, means most significant word first.
				this.locModbusMSWF = (value != 0.0);
			}

			// MaxNumberOfRegister
			value = 0.0;
			entry = section["MaxNumberOfRegister"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "MaxNumberOfRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				// Parsed as a double and truncated, so "80.9" yields 80.
				this.locModbusMaxNumberOfRegs = (int)value;
			}
			//
			return true;
		}
		/// <summary>
		/// Optional keys keep their -1 defaults when absent. Two groups are all-or-nothing. With
		/// AnyFlashRegForSeqAnswer present, the other Any register keys are mandatory. With
		/// FlashRegForSeqAnswer present, the other FlashRegFor keys and FlashMaxRegsForData are
		/// mandatory.
		/// </summary>
		private bool getFlashInfos(ErrorUtil errorMessages, Languages languages)
		{
			BrdFileSection section = this.locBrdFileManager.getSection(SECT_CONFIG, true,
				errorMessages, languages);
			if (section == null)
				return false;
			double value;
			// FlashEndian
			BrdFileEntry entry = section["FlashEndian"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashEndian").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				// Any nonzero value selects big-endian encoding of the flash image.
				this.locFlashBigEndian = (value != 0.0);
			}
			// FlashEraseDelayMs
			entry = section["FlashEraseDelayMs"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
						.Replace("%1", "FlashEraseDelayMs").Replace("%2", SECT_CONFIG)
						.Replace("%3", entry.value));
					return false;
				}
				this.locFlashEraseDelayMs = (int)value;
			}
			// FlashProgDelayMs
			entry = section["FlashProgDelayMs"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashProgDelayMs")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locFlashProgDelayMs = (int)value;
			}
			// FlashMode
			entry = section["FlashMode"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashMode")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				// Overrides the constructor default of 1.
				this.locFlashConfigurationMode = (int)value;
			}
			// FlashMaxSize
			entry = section["FlashMaxSize"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashMaxSize")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locFlashConfMaxSize = (int)value;
			}
			// FlashCmdErase
			entry = section["FlashCmdErase"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashCmdErase")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locFlashCommandErase = (int)value;
			}
			// FlashCmdWrite
			entry = section["FlashCmdWrite"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashCmdWrite")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locFlashCommandWrite = (int)value;
			}
			// FlashCmdExit
			entry = section["FlashCmdExit"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashCmdExit")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locFlashCommandExit = (int)value;
			}
			// FlashStatusOk
			entry = section["FlashStatusOk"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashStatusOk")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locSequenceStatusCompleted = (int)value;
			}
			// AnyFlashRegForSeqAnswer
			entry = section["AnyFlashRegForSeqAnswer"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
						.Replace("%1", "AnyFlashRegForSeqAnswer").Replace("%2", SECT_CONFIG)
						.Replace("%3", entry.value));
					return false;
				}
				// This key switches on the Any register group, so its status, type, address, data,
				// size and command keys must all follow.
				this.locFlashSequenceAnswerRegister = (int)value;
				// AnyFlashRegForSeqStatus	: Mandatory
				entry = section["AnyFlashRegForSeqStatus"];
				if (entry == null)
				{
					// A missing mandatory key adds a MissingKey error naming the key and the
					// section.
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "AnyFlashRegForSeqStatus")
						.Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "AnyFlashRegForSeqStatus")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashSequenceStatusRegister = (int)value;
				// AnyFlashRegForStatus		: Mandatory
				entry = section["AnyFlashRegForStatus"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "AnyFlashRegForStatus")
						.Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "AnyFlashRegForStatus")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locFlashStatusRegister = (int)value;
				// AnyFlashRegForTypeOfData	: Mandatory
				entry = section["AnyFlashRegForTypeOfData"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "AnyFlashRegForTypeOfData")
						.Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
						.Replace("%1", "AnyFlashRegForTypeOfData")
						.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashDataTypeRegister = (int)value;
				// AnyFlashRegForAddress	: Mandatory
				entry = section["AnyFlashRegForAddress"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "AnyFlashRegForAddress").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
						.Replace("%1", "AnyFlashRegForAddress")
						.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashAddressRegister = (int)value;
				// AnyFlashRegForData		: Mandatory
				entry = section["AnyFlashRegForData"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "AnyFlashRegForData")
						.Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "AnyFlashRegForData")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashDataRegister = (int)value;
				// AnyFlashMaxRegsForData	: Mandatory
				entry = section["AnyFlashMaxRegsForData"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "AnyFlashMaxRegsForData").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "AnyFlashMaxRegsForData")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashNumberOfDataBytes = (int)value;
				// AnyFlashRegForCmd		: Mandatory
				entry = section["AnyFlashRegForCmd"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "AnyFlashRegForCmd").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "AnyFlashRegForCmd")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashCommandRegister = (int)value;
				// AnyFlashRegForInfo
				entry = section["AnyFlashRegForInfo"];
				// The info register and the two type codes stay optional even inside this group.
				if (entry != null)
				{
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "AnyFlashRegForInfo")
								.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
						return false;
					}
					this.locFlashInfoRegister = (int)value;
				}
				// AnyFlashTypeLang
				entry = section["AnyFlashTypeLang"];
				if (entry != null)
				{
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "AnyFlashTypeLang")
								.Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locFlashDataTypeLanguage = (int)value;
				}
				// AnyFlashTypeFiles
				entry = section["AnyFlashTypeFiles"];
				if (entry != null)
				{
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "AnyFlashTypeFiles")
								.Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locFlashDataTypeFiles = (int)value;
				}
			}
			//
			// FlashRegForSeqAnswer
			entry = section["FlashRegForSeqAnswer"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashRegForSeqAnswer").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				// This key switches on the registers used for configuration flash reads and
				// writes; without it they stay at -1.
				this.locFlashConfSequenceAnswerRegister = (int)value;
				// FlashRegForSeqStatus	: Mandatory
				entry = section["FlashRegForSeqStatus"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "FlashRegForSeqStatus").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashRegForSeqStatus")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashConfSequenceStatusRegister = (int)value;
				// FlashRegForStatus	: Mandatory
				entry = section["FlashRegForStatus"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "FlashRegForStatus").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashRegForStatus")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashConfStatusRegister = (int)value;
				// FlashRegForAddress	: Mandatory
				entry = section["FlashRegForAddress"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "FlashRegForAddress").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashRegForAddress").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locFlashConfAddressRegister = (int)value;
				// FlashRegForData	: Mandatory
				entry = section["FlashRegForData"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "FlashRegForData")
						.Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashRegForData")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashConfDataRegister = (int)value;
				// FlashMaxRegsForData	: Mandatory
				entry = section["FlashMaxRegsForData"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "FlashMaxRegsForData").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashMaxRegsForData")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashConfNumberOfDataBytes = (int)value;
				// FlashRegForCmd 	: Mandatory
				entry = section["FlashRegForCmd"];
				if (entry == null)
				{
					errorMessages.Add(this.brdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "FlashRegForCmd").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "FlashRegForCmd")
							.Replace("%2", SECT_CONFIG).Replace("%3", entry.value));
					return false;
				}
				this.locFlashConfCommandRegister = (int)value;
			}
			//
			return true;
		}
		/// <summary>
		/// HasSerialNumber decides two things. A positive value makes SerialNumberFirstReg and
		/// SerialNumberNumRegs mandatory. Its mere presence, whatever the value, enables the
		/// optional PlantNameParameter lookup.
		/// </summary>
		private bool getSerialNumberInfos(ErrorUtil errorMessages, Languages languages)
		{
			// Keys: HasSerialNumber, SerialNumberFirstReg,
			//		 SerialNumberNumRegs, PlantNameParameter
			BrdFileSection section = this.locBrdFileManager.getSection(SECT_CONFIG, true,
				errorMessages, languages);
			if (section == null)
				return false;
			double value;
			BrdFileEntry entry = section["HasSerialNumber"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "HasSerialNumber")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				// Zero or a negative value leaves the serial-number registers unset but still
				// allows the PlantNameParameter lookup below.
				if (value > 0.0)
				{
					entry = section["SerialNumberFirstReg"];
					if (entry == null)
					{
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "MissingKey")
							.Replace("%1", "SerialNumberFirstReg").Replace("%2", SECT_CONFIG));
						return false;
					}
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "SerialNumberFirstReg").Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locSN_FirstReg = (int)value;
					//
					entry = section["SerialNumberNumRegs"];
					if (entry == null)
					{
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "MissingKey")
							.Replace("%1", "SerialNumberNumRegs").Replace("%2", SECT_CONFIG));
						return false;
					}
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "SerialNumberNumRegs").Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locSN_NumRegs = (int)value;
				}
				//
				entry = section["PlantNameParameter"];
				if (entry != null)
				{
					String parCodeName = entry.value.Trim();
					// The name is trimmed before lookup; an unknown name is reported as a
					// WrongKeyValue error.
					Parameter par = this.parameters[parCodeName];
					if (par == null)
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "PlantNameParameter")
								.Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locSN_RelatedParameter = par;
				}
			}
			return true;
		}
		/// <summary>
		/// SecondsRegister is the switch: when it is present the other six clock registers are
		/// mandatory, and when it is absent all stay at -1.
		/// </summary>
		private bool getRTCInfos(ErrorUtil errorMessages, Languages languages)
		{
			//
			// Keys: SecondsRegister, MinutesRegister, HoursRegister,
			//		 DayOfMonthRegister, DayOfWeekRegister, MonthRegister, YearRegister
			BrdFileSection section = this.locBrdFileManager.getSection(SECT_CONFIG, true,
				errorMessages, languages);
			if (section == null)
				return false;
			double value;
			BrdFileEntry entry = section["SecondsRegister"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "SecondsRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locRTC_SecondsRegister = (int)value;
				//
				entry = section["MinutesRegister"];
				if (entry == null)
				{
					errorMessages.Add(this.locBrdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "MinutesRegister").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "MinutesRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locRTC_MinutesRegister = (int)value;
				//
				entry = section["HoursRegister"];
				if (entry == null)
				{
					errorMessages.Add(this.locBrdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "HoursRegister").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "HoursRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locRTC_HoursRegister = (int)value;
				//
				entry = section["DayOfMonthRegister"];
				if (entry == null)
				{
					errorMessages.Add(this.locBrdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "DayOfMonthRegister").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "DayOfMonthRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locRTC_DayOfMonthRegister = (int)value;
				//
				entry = section["DayOfWeekRegister"];
				if (entry == null)
				{
					errorMessages.Add(this.locBrdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "DayOfWeekRegister").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "DayOfWeekRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locRTC_DayOfWeekRegister = (int)value;
				//
				entry = section["MonthRegister"];
				if (entry == null)
				{
					errorMessages.Add(this.locBrdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "MonthRegister").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "MonthRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locRTC_MonthRegister = (int)value;
				//
				entry = section["YearRegister"];
				if (entry == null)
				{
					errorMessages.Add(this.locBrdFileManager.formatError(
						languages, 0, "MissingKey")
						.Replace("%1", "YearRegister").Replace("%2", SECT_CONFIG));
					return false;
				}
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "YearRegister").Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				this.locRTC_YearRegister = (int)value;
			}
			//
			return true;
		}
		/// <summary>
		/// SupportLoginFrom is a firmware threshold; LoginFirstReg and LoginNumRegs are required
		/// only when the loaded level reaches it.
		/// </summary>
		private bool getCommProtectionInfos(ErrorUtil errorMessages, Languages languages)
		{
			//
			// Keys: SupportLoginFrom, LoginFirstReg, LoginNumRegs
			BrdFileSection section = this.locBrdFileManager.getSection(SECT_CONFIG, true,
				errorMessages, languages);
			if (section == null)
				return false;
			double value;
			BrdFileEntry entry = section["SupportLoginFrom"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "SupportLoginFrom")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				// With SupportLoginFrom=200 and firmware level 150, the login keys are skipped and
				// both registers stay at -1. At level 200 both keys must be present.
				if (this.locFirmwareLevel >= value)
				{
					entry = section["LoginFirstReg"];
					if (entry == null)
					{
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "MissingKey")
							.Replace("%1", "LoginFirstReg").Replace("%2", SECT_CONFIG));
						return false;
					}
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "LoginFirstReg").Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locCommPwdFirstReg = (int)value;
					//
					entry = section["LoginNumRegs"];
					if (entry == null)
					{
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "MissingKey")
							.Replace("%1", "LoginNumRegs").Replace("%2", SECT_CONFIG));
						return false;
					}
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "LoginNumRegs").Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locCommPwdNumRegs = (int)value;
				}
			}
			return true;
		}
		/// <summary>
		/// Same pattern as the login info, with ParametersProtectedFrom as the threshold for
		/// AccessLevel and AccessCode.
		/// </summary>
		private bool getParametersProtectionInfos(ErrorUtil errorMessages, Languages languages)
		{
			// 
			// Keys: ParametersProtectedFrom, AccessLevel, AccessCode
			BrdFileSection section = this.locBrdFileManager.getSection(SECT_CONFIG, true,
				errorMessages, languages);
			if (section == null)
				return false;
			double value;
			BrdFileEntry entry = section["ParametersProtectedFrom"];
			if (entry != null)
			{
				value = 0.0;
				if (!NumberUtil.TryParse(entry.value, out value))
				{
					if (errorMessages != null)
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "WrongKeyValue")
							.Replace("%1", "ParametersProtectedFrom")
							.Replace("%2", SECT_CONFIG)
							.Replace("%3", entry.value));
					return false;
				}
				if (this.locFirmwareLevel >= value)
				{
					entry = section["AccessLevel"];
					if (entry == null)
					{
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "MissingKey")
							.Replace("%1", "AccessLevel").Replace("%2", SECT_CONFIG));
						return false;
					}
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "AccessLevel").Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locAccessLevelReg = (int)value;
					//
					entry = section["AccessCode"];
					if (entry == null)
					{
						errorMessages.Add(this.locBrdFileManager.formatError(
							languages, 0, "MissingKey")
							.Replace("%1", "AccessCode").Replace("%2", SECT_CONFIG));
						return false;
					}
					value = 0.0;
					if (!NumberUtil.TryParse(entry.value, out value))
					{
						if (errorMessages != null)
							errorMessages.Add(this.locBrdFileManager.formatError(
								languages, 0, "WrongKeyValue")
								.Replace("%1", "AccessCode").Replace("%2", SECT_CONFIG)
								.Replace("%3", entry.value));
						return false;
					}
					this.locAccessCodeReg = (int)value;
				}
			}
			return true;
		}		
		//
		//	Add Handlers
		//
		private void addAutoAdaptHandlers()
		{
			// Subscribes autoUpdate to every source whose change can alter enable states or menus.
			// removeAutoAdaptHandlers must unsubscribe exactly the same set, or a released
			// configuration stays subscribed.
			if (this.hidingOperations != null)
			{
				this.hidingOperations.onSomeHidingModifiedEventHandler += this.autoUpdate;
			}
			if (this.locExpansionModules.numberOfDitels != null)
				this.locExpansionModules.numberOfDitels.onModified += this.autoUpdate;
			if (this.locExpansionModules.numberOfDivits != null)
				this.locExpansionModules.numberOfDivits.onModified += this.autoUpdate;
			if (this.locExpansionModules.numberOfDitemps != null)
				this.locExpansionModules.numberOfDitemps.onModified += this.autoUpdate;
			if (this.locExpansionModules.numberOfDanouts != null)
				this.locExpansionModules.numberOfDanouts.onModified += this.autoUpdate;
			if (this.locExpansionModules.numberOfDipros != null)
				this.locExpansionModules.numberOfDipros.onModified += this.autoUpdate;
			// Each I/O reacts through its function parameter. AI message and threshold option
			// parameters are optional and hooked only when present.
			foreach (DI di in this.locDI_ListOf)
			{
				di.functionParam.onModified += this.autoUpdate;
			}
			foreach (DO lDO in this.locDO_ListOf)
			{
				lDO.functionParam.onModified += this.autoUpdate;
			}
			foreach (AI ai in this.locAI_ListOf)
			{
				ai.functionParam.onModified += this.autoUpdate;
				if (ai.messageParam != null)
					ai.messageParam.onModified += this.autoUpdate;
				for (int p = 0; p < ai.threshods.Count; p++)
				{
					if (ai.threshods[p].optionsParam != null)
						ai.threshods[p].optionsParam.onModified += this.autoUpdate;
				}
			}
			foreach (AO ao in this.locAO_ListOf)
			{
				ao.functionParam.onModified += this.autoUpdate;
			}
			foreach (Timer timer in this.locTimer_ListOf)
			{
				timer.functionParam.onModified += this.autoUpdate;
			}
			foreach (ExtFileParameter file in this.locFilesInfo.fileParameters)
			{
				file.onModified += this.autoUpdate;
				if (file.relatedEnableParameter != null)
					file.relatedEnableParameter.onModified += this.autoUpdate;
			}
			this.locPlcCode.onModified += this.autoUpdate;
		}
		/// <summary>
		/// Mirror of addAutoAdaptHandlers; close calls it before the lists are released.
		/// </summary>
		private void removeAutoAdaptHandlers()
		{
			if (this.hidingOperations != null)
			{
				this.hidingOperations.onSomeHidingModifiedEventHandler -= this.autoUpdate;
			}
			if (this.locExpansionModules.numberOfDitels != null)
				this.locExpansionModules.numberOfDitels.onModified -= this.autoUpdate;
			if (this.locExpansionModules.numberOfDivits != null)
				this.locExpansionModules.numberOfDivits.onModified -= this.autoUpdate;
			if (this.locExpansionModules.numberOfDitemps != null)
				this.locExpansionModules.numberOfDitemps.onModified -= this.autoUpdate;
			if (this.locExpansionModules.numberOfDanouts != null)
				this.locExpansionModules.numberOfDanouts.onModified -= this.autoUpdate;
			if (this.locExpansionModules.numberOfDipros != null)
				this.locExpansionModules.numberOfDipros.onModified -= this.autoUpdate;
			foreach (DI di in this.locDI_ListOf)
			{
				di.functionParam.onModified -= this.autoUpdate;
			}
			foreach (DO lDO in this.locDO_ListOf)
			{
				lDO.functionParam.onModified -= this.autoUpdate;
			}
			foreach (AI ai in this.locAI_ListOf)
			{
				ai.functionParam.onModified -= this.autoUpdate;
				if (ai.messageParam != null)
					ai.messageParam.onModified -= this.autoUpdate;
				for (int p = 0; p < ai.threshods.Count; p++)
				{
					if (ai.threshods[p].optionsParam != null)
						ai.threshods[p].optionsParam.onModified -= this.autoUpdate;
				}
			}
			foreach (AO ao in this.locAO_ListOf)
			{
				ao.functionParam.onModified -= this.autoUpdate;
			}
			foreach (Timer timer in this.locTimer_ListOf)
			{
				timer.functionParam.onModified -= this.autoUpdate;
			}
			foreach (ExtFileParameter file in this.locFilesInfo.fileParameters)
			{
				file.onModified -= this.autoUpdate;
				if (file.relatedEnableParameter != null)
					file.relatedEnableParameter.onModified -= this.autoUpdate;
			}
			this.locPlcCode.onModified -= this.autoUpdate;
		}
		//
		//	Auto Update
		//
		private void autoUpdate(Object sender, ParameterModifiedEventArgs e)
		{
			// Rebuilds derived state from the current edit values: PLC and file parameters in the
			// parameter menus, enable states of every I/O part, all container menus, alarm and
			// status flags, and hiding. Raising the depth first keeps the many setEnabled and
			// setEditValue calls below, whose change events also reach autoUpdate, from
			// re-entering.
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Returns silently while a caller holds auto update off; that caller's final
			// enableAutoUpdate(true) runs the rebuild.
			if (this.locDisableAutoUpdate > 0)
				return;
			this.disableAutoUpdate();
			// Check PLC Parameters
			if (this.locPlcCode.supported)
			{
				foreach (Parameter par in this.locPlcCode.setpoints)
				{
					if (par.menuID != 0)
					{
						// addMenu returns the parameter menu for menuID, placed under
						// locParamsMenu; a null result is only logged.
						ParamMenu menu = ParamMenu.addMenu(this.allMenus,
							this.locParamsMenu, par.menuID);
						if (menu == null)
						{
							Logger.LogError("missing menu");
						}
						else
						{
							Parameter curPar = menu.parameters[par.codeName];
							// Disabled setpoints are removed from the menu. Enabled ones missing
							// from it are added and the menu is re-sorted with ParameterComparer;
							// enabled setpoints already present stay where they are.
							if (!par.isEnabled())
							{
								if (curPar != null)
									menu.parameters.Remove(curPar);
							}
							else if (curPar == null)
							{
								menu.parameters.Add(par);
								menu.parameters.Sort(new ParameterComparer());
							}
						}
					}
				}
			}
			//
			// Check files parameters
			//
			foreach (ExtFileParameter par in this.locFilesInfo.fileParameters)
			{
				// A file parameter is visible unless it has an enable parameter whose numeric edit
				// value is not among relatedEnableParameterValues. With allowed values {1,3}, an
				// edit value of 2 hides it.
				bool visible = true;
				if (par.relatedEnableParameter != null)
				{
					visible = false;
					double index;
					if (par.relatedEnableParameter.parseNumeric(par.relatedEnableParameter.editValue,
						out index) && par.relatedEnableParameterValues.Contains((int)index))
					{
						visible = true;
					}
				}
				// The computed visibility is applied and the setpoints adjusted before the menu is
				// updated.
				par.setEnabled(visible, true, this);
				par.adjustSetpoints(this);
				//
				if (par.menuID != 0)
				{
					ParamMenu menu = ParamMenu.addMenu(this.allMenus,
						this.locParamsMenu, par.menuID);
					if (menu == null)
					{
						Logger.LogError("missing menu");
					}
					else
					{
						Parameter curPar = menu.parameters[par.codeName];
						if (!visible)
						{
							if (curPar != null)
								menu.parameters.Remove(curPar);
						}
						else if (curPar == null)
						{
							// Without an enable parameter, the file parameter goes first in the
							// menu. With one, it goes right after it: [A, R, B], with R the enable
							// parameter, becomes [A, R, P, B]. When R is last or not in the menu,
							// the parameter is appended and the menu sorted instead.
							if (par.relatedEnableParameter == null)
							{
								menu.parameters.Insert(0, par);
							}
							else
							{
								int index = 0;
								while (index < menu.parameters.Count)
								{
									if (menu.parameters[index] == par.relatedEnableParameter)
										break;
									index++;
								}
								if (index >= (menu.parameters.Count - 1))
								{
									menu.parameters.Add(par);
									menu.parameters.Sort(new ParameterComparer());
								}
								else
								{
									menu.parameters.Insert(index + 1, par);
								}
							}
						}
						//
						foreach (Parameter setp in par.setpoints)
						{
							// Setpoints follow their file parameter. Each is hidden when the file
							// parameter is hidden or the setpoint itself is disabled; otherwise it
							// is appended and the menu sorted.
							curPar = menu.parameters[setp.codeName];
							if (!visible || !setp.isEnabled())
							{
								if (curPar != null)
									menu.parameters.Remove(curPar);
							}
							else if (curPar == null)
							{
								menu.parameters.Add(setp);
								menu.parameters.Sort(new ParameterComparer());
							}
						}
					}
				}
			}
			//
			// Adjust IOs
			//
			int numDitels = 0;
			// Expansion counts come from edit values. A missing parameter or an unparsable value
			// counts as 0, which then disables every I/O with a nonzero expansion index.
			GenericNumericParameter numDitelsParam = (GenericNumericParameter)
				this.locExpansionModules.numberOfDitels;
			if (numDitelsParam != null)
			{
				Double value;
				if (numDitelsParam.parseNumeric(numDitelsParam.editValue, out value))
					numDitels = (int)value;
			}
			int numDivits = 0;
			GenericNumericParameter numDivitsParam = (GenericNumericParameter)
				this.locExpansionModules.numberOfDivits;
			if (numDivitsParam != null)
			{
				Double value;
				if (numDivitsParam.parseNumeric(numDivitsParam.editValue, out value))
					numDivits = (int)value;
			}
			int numDitemps = 0;
			GenericNumericParameter numDitempsParam = (GenericNumericParameter)
				this.locExpansionModules.numberOfDitemps;
			if (numDitempsParam != null)
			{
				Double value;
				if (numDitempsParam.parseNumeric(numDitempsParam.editValue, out value))
					numDitemps = (int)value;
			}
			int numDanouts = 0;
			GenericNumericParameter numDanoutsParam = (GenericNumericParameter)
				this.locExpansionModules.numberOfDanouts;
			if (numDanoutsParam != null)
			{
				Double value;
				if (numDanoutsParam.parseNumeric(numDanoutsParam.editValue, out value))
					numDanouts = (int)value;
			}
			int numDipros = 0;
			GenericNumericParameter numDiprosParam = (GenericNumericParameter)
				this.locExpansionModules.numberOfDipros;
			if (numDiprosParam != null)
			{
				Double value;
				if (numDiprosParam.parseNumeric(numDiprosParam.editValue, out value))
					numDipros = (int)value;
			}
			// 1. Clear all IOs Menus
			this.locIOsMenus.Clear();
			// The top-level lists (IOs emptied just above) are rebuilt from scratch. Container
			// menus keep their children until they are re-added in this pass, at which point their
			// child lists are cleared.
			this.locResourcesMenu.Clear();
			this.locTimersMenus.Clear();
			this.locCalendarsMenus.Clear();
			this.locLogsMenus.Clear();
			// The expansion-module menu goes first in the IOs menus when it exists and is visible.
			IO_ContainerMenu menuExpModules = this.locExpansionModules.updateMenu(
				this.locCharSets, this.locConnected);
			if((menuExpModules != null) && menuExpModules.isVisible(this.locConnected))
				this.locIOsMenus.Add(menuExpModules);
			// 2. DIs
			foreach (DI di in this.locDI_ListOf)
			{
				GenericNumericParameter par;
				bool enabled = true;
				// A DI tied to an analogue function parameter is enabled only when the selected AI
				// software function, matched by localized description, selects a digital input; an
				// empty or unmatched selection disables it. Otherwise a nonzero ditelIndex enables
				// the DI only within the configured count.
				par = (GenericNumericParameter)di.anaFunParam;
				if (par != null)
				{
					enabled = false;
					String selected = par.editValue;
					if ((selected != null) && !selected.Equals(""))
					{
						foreach (AI_SoftwareFunction func in this.AI_SwFunctions)
						{
							if (String.Compare(func.localizedDescription, selected) == 0)
							{
								enabled = func.selectsDigital;
								break;
							}
						}
					}
				}
				else if (di.ditelIndex != 0)
				{
					// With 2 expansion units, ditelIndex 1 and 2 stay enabled and 3 is disabled.
					enabled = (di.ditelIndex <= numDitels);
				}
				((IEditableItem)di).setEnabled(enabled, true, this);
				//
				enabled = (!((IIOItem)di).isFunAtDisabledValue());
				// Sub-parameters follow the function: when the function is at its disabled value,
				// delay, message and reverse are disabled.
				if (di.delayParam != null)
					((IEditableItem)di.delayParam).setEnabled(enabled, true, this);
				if (di.messageParam != null)
					((IEditableItem)di.messageParam).setEnabled(enabled, true, this);
				if (di.reverseParam != null)
				{
					// Before the reverse parameter is disabled, this DI's bit is cleared in its
					// edit value, so the disabled input leaves no reverse flag set.
					if (!enabled)
					{
						String value = di.reverseParam.editValue;
						di.reverseParam.resBit(di.reverseBitIndex, ref value);
						di.reverseParam.setEditValue(value, this.charSets);
					}
					((IEditableItem)di.reverseParam).setEnabled(enabled, false, this);
				}
				// Logics are enabled only for DIs that support them. Virtual DIs always get
				// enabled logics, overriding both this rule and the function state.
				if (!di.supportsAndOrLogics)
					enabled = false;
				if (di.isVirtual)
					enabled = true;
				((IEditableItem)di.logics).setEnabled(enabled, true, this);
				// Only visible menus are placed. The DI container is added once per pass and its
				// children cleared on first add; then each DI menu goes into its secondary group.
				// A DI without a secondary group gets no menu entry.
				IO_Menu menu = di.updateMenu(this.locCharSets, this.locConnected);
				if (menu != null && menu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuDIs = this.locDI_ListOf.menu;
					if (!this.locIOsMenus.Contains(menuDIs))
					{
						menuDIs.childs.Clear();
						this.locIOsMenus.Add(menuDIs);
					}
					IO_ContainerMenu menuDIsSec = this.locDI_ListOf.getSecondaryMenu(di);
					if (menuDIsSec != null)
					{
						if (!menuDIs.childs.Contains(menuDIsSec))
						{
							menuDIsSec.childs.Clear();
							menuDIs.childs.Add(menuDIsSec);
						}
						menuDIsSec.childs.Add(menu);
					}
				}
				// The resource menu tree is built the same way under the DI resource container.
				Res_Menu rescMenu = di.updateResourceMenu();
				if (rescMenu != null && rescMenu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuRescDIs = this.locDI_ListOf.resMenu;
					if (!this.ResourcesMenu.Contains(menuRescDIs))
					{
						menuRescDIs.childs.Clear();
						this.ResourcesMenu.Add(menuRescDIs);
					}
					IO_ContainerMenu menuRescDIsSec = this.locDI_ListOf.getSecondaryResMenu(di);
					if (menuRescDIsSec != null)
					{
						if (!menuRescDIs.childs.Contains(menuRescDIsSec))
						{
							menuRescDIsSec.childs.Clear();
							menuRescDIs.childs.Add(menuRescDIsSec);
						}
						menuRescDIsSec.childs.Add(rescMenu);
					}
				}
			}
			// 3. DOs
			foreach (DO lDO in this.locDO_ListOf)
			{
				bool enabled = true;
				// A DO is enabled unless its ditelIndex exceeds the configured expansion count.
				if (lDO.ditelIndex != 0)
					enabled = (lDO.ditelIndex <= numDitels);
				((IEditableItem)lDO).setEnabled(enabled, true, this);
				//
				enabled = (!((IIOItem)lDO).isFunAtDisabledValue());
				bool anableMap = enabled;
				bool enableAndOrLogic = enabled;
				// With the function active, mapping and logics depend on the current software
				// function; with no software function both are disabled.
				if (enabled)
				{
					if (lDO.curSoftwareFunction == null)
					{
						anableMap = false;
						enableAndOrLogic = false;
					}
					else
					{
						anableMap = lDO.curSoftwareFunction.selectsMaps;
						enableAndOrLogic = lDO.curSoftwareFunction.selectsAndOrLogics;
					}
				}
				foreach (GenericNumericParameter par in lDO.mappingParams)
				{
					((IEditableItem)par).setEnabled(anableMap, true, this);
				}
				// As for DIs, the reverse bit is cleared before the reverse parameter is disabled.
				if (lDO.reverseParam != null)
				{
					if (!enabled)
					{
						String value = lDO.reverseParam.editValue;
						lDO.reverseParam.resBit(lDO.reverseBitIndex, ref value);
						lDO.reverseParam.setEditValue(value, this.charSets);
					}
					((IEditableItem)lDO.reverseParam).setEnabled(enabled, false, this);
				}
				((IEditableItem)lDO.logics).setEnabled(enableAndOrLogic, true, this);
				//
				IO_Menu menu = lDO.updateMenu(this.charSets, this.locConnected);
				if (menu != null && menu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuDOs = this.locDO_ListOf.menu;
					if (!this.locIOsMenus.Contains(menuDOs))
					{
						menuDOs.childs.Clear();
						this.locIOsMenus.Add(menuDOs);
					}
					IO_ContainerMenu menuDOsSec = this.locDO_ListOf.getSecondaryMenu(lDO);
					if (menuDOsSec != null)
					{
						if (!menuDOs.childs.Contains(menuDOsSec))
						{
							menuDOsSec.childs.Clear();
							menuDOs.childs.Add(menuDOsSec);
						}
						menuDOsSec.childs.Add(menu);
					}
				}
				Res_Menu rescMenu = lDO.updateResourceMenu();
				if (rescMenu != null && rescMenu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuRescDOs = this.locDO_ListOf.resMenu;
					if (!this.ResourcesMenu.Contains(menuRescDOs))
					{
						menuRescDOs.childs.Clear();
						this.ResourcesMenu.Add(menuRescDOs);
					}
					IO_ContainerMenu menuRescDOsSec = this.locDO_ListOf.getSecondaryResMenu(lDO);
					if (menuRescDOsSec != null)
					{
						if (!menuRescDOs.childs.Contains(menuRescDOsSec))
						{
							menuRescDOsSec.childs.Clear();
							menuRescDOs.childs.Add(menuRescDOsSec);
						}
						menuRescDOsSec.childs.Add(rescMenu);
					}
				}
			}
			// 4. AIs
			foreach (AI ai in this.locAI_ListOf)
			{
				bool enabled = true;
				// divitIndex is checked first, so an AI with both indices set is governed by
				// divitIndex only.
				if (ai.divitIndex != 0)
				{
					enabled = (ai.divitIndex <= numDivits);
				}
				else if (ai.ditempIndex != 0)
				{
					enabled = (ai.ditempIndex <= numDitemps);
				}
				((IEditableItem)ai).setEnabled(enabled, true, this);
				enabled = (!((IIOItem)ai).isFunAtDisabledValue());
				if (ai.hardwareParam != null)
					((IEditableItem)ai.hardwareParam).setEnabled(enabled, true, this);
				if (ai.messageParam != null)
					((IEditableItem)ai.messageParam).setEnabled(enabled, true, this);
				foreach (AI_Threshold th in ai.threshods)
				{
					if (th.thresholdParam != null)
						((IEditableItem)th.thresholdParam).setEnabled(enabled, true, this);
					if (th.delayParam != null)
						((IEditableItem)th.delayParam).setEnabled(enabled, true, this);
					if (th.optionsParam != null)
						((IEditableItem)th.optionsParam).setEnabled(enabled, true, this);
				}
				// Scaling parameters follow the function state. Thresholds enabled just above are
				// disabled again when the current function does not support thresholds.
				if (ai.curSoftwareFunction != null)
				{
					if (ai.curSoftwareFunction.directScaling1Param != null)
						((IEditableItem)ai.curSoftwareFunction.directScaling1Param)
							.setEnabled(enabled, true, this);
					if (ai.curSoftwareFunction.directScaling2Param != null)
						((IEditableItem)ai.curSoftwareFunction.directScaling2Param)
							.setEnabled(enabled, true, this);
					//
					if (!ai.curSoftwareFunction.supportsThresholds)
					{
						enabled = false;
						foreach (AI_Threshold th in ai.threshods)
						{
							if (th.thresholdParam != null)
								((IEditableItem)th.thresholdParam).setEnabled(enabled, true, this);
							if (th.delayParam != null)
								((IEditableItem)th.delayParam).setEnabled(enabled, true, this);
							if (th.optionsParam != null)
								((IEditableItem)th.optionsParam).setEnabled(enabled, true, this);
						}
					}
				}
				//
				enabled = (!((IIOItem)ai).isFunAtDisabledValue());
				// Curves need all three conditions: the AI supports curves, a software function is
				// selected, and that function supports curves.
				if (!ai.supportsCurve)
					enabled = false;
				else if (ai.curSoftwareFunction == null)
					enabled = false;
				else if (!ai.curSoftwareFunction.supportsCurve)
					enabled = false;
				((IEditableItem)ai.curves).setEnabled(enabled, true, this);
				IO_Menu menu = ai.updateMenu(this.locCharSets, this.locConnected);
				if (menu != null && menu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuAIs = this.locAI_ListOf.menu;
					if (!this.locIOsMenus.Contains(menuAIs))
					{
						menuAIs.childs.Clear();
						this.locIOsMenus.Add(menuAIs);
					}
					IO_ContainerMenu menuAIsSec = this.locAI_ListOf.getSecondaryMenu(ai);
					if (menuAIsSec != null)
					{
						if (!menuAIs.childs.Contains(menuAIsSec))
						{
							menuAIsSec.childs.Clear();
							menuAIs.childs.Add(menuAIsSec);
						}
						menuAIsSec.childs.Add(menu);
					}
				}
			}
			// 5. AOs
			foreach (AO ao in this.locAO_ListOf)
			{
				bool enabled = true;
				// AOs use the analogue-output expansion count. The other enable rules mirror the
				// AIs, without thresholds or messages.
				if (ao.danoutIndex != 0)
				{
					enabled = (ao.danoutIndex <= numDanouts);
				}
				((IEditableItem)ao).setEnabled(enabled, true, this);
				//
				enabled = (!((IIOItem)ao).isFunAtDisabledValue());
				if (ao.hardwareParam != null)
					((IEditableItem)ao.hardwareParam).setEnabled(enabled, true, this);
				if (ao.curSoftwareFunction != null)
				{
					if (ao.curSoftwareFunction.reverseParam != null)
						((IEditableItem)ao.curSoftwareFunction.reverseParam)
							.setEnabled(enabled, true, this);
					if (ao.curSoftwareFunction.directScaling1Param != null)
						((IEditableItem)ao.curSoftwareFunction.directScaling1Param)
							.setEnabled(enabled, true, this);
					if (ao.curSoftwareFunction.directScaling2Param != null)
						((IEditableItem)ao.curSoftwareFunction.directScaling2Param)
							.setEnabled(enabled, true, this);
				}
				//
				enabled = (!((IIOItem)ao).isFunAtDisabledValue());
				if (!ao.supportsCurve)
					enabled = false;
				else if (ao.curSoftwareFunction == null)
					enabled = false;
				else if (!ao.curSoftwareFunction.supportsCurve)
					enabled = false;
				((IEditableItem)ao.curves).setEnabled(enabled, true, this);
				IO_Menu menu = ao.updateMenu(this.locCharSets, this.locConnected);
				if (menu != null && menu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuAOs = this.locAO_ListOf.menu;
					if (!this.locIOsMenus.Contains(menuAOs))
					{
						menuAOs.childs.Clear();
						this.locIOsMenus.Add(menuAOs);
					}
					IO_ContainerMenu menuAOsSec = this.locAO_ListOf.getSecondaryMenu(ao);
					if (menuAOsSec != null)
					{
						if (!menuAOs.childs.Contains(menuAOsSec))
						{
							menuAOsSec.childs.Clear();
							menuAOs.childs.Add(menuAOsSec);
						}
						menuAOsSec.childs.Add(menu);
					}
				}
			}
			// 6. Timers
			foreach (Timer timer in this.locTimer_ListOf)
			{
				// Timers are always enabled; their condition format, delay and logics follow the
				// function state. Timer menus are added only when the list has a container menu.
				bool enabled = true;
				((IEditableItem)timer).setEnabled(enabled, true, this);
				enabled = (!((IIOItem)timer).isFunAtDisabledValue());
				foreach (TIMER_condition cond in timer.conditions)
				{
					if (cond.formatParam != null)
						((IEditableItem)cond.formatParam).setEnabled(enabled, true, this);
					if (cond.delayParam != null)
						((IEditableItem)cond.delayParam).setEnabled(enabled, true, this);
					if (cond.logics != null)
						((IEditableItem)cond.logics).setEnabled(enabled, true, this);
				}
				IO_Menu menu = timer.updateMenu(this.locCharSets, this.locConnected);
				if (menu != null && menu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuTmr = this.locTimer_ListOf.menu;
					if (menuTmr != null)
					{
						if (!this.locTimersMenus.Contains(menuTmr))
						{
							menuTmr.childs.Clear();
							this.locTimersMenus.Add(menuTmr);
						}
						menuTmr.childs.Add(menu);
					}
				}
			}
			// 7. Calendars
			foreach (Calendar cal in this.locCalendar_ListOf)
			{
				// Calendars are always enabled; only their menus are rebuilt.
				bool enabled = true;
				((IEditableItem)cal).setEnabled(enabled, true, this);
				IO_Menu menu = cal.updateMenu(this.locCharSets, this.locConnected);
				if (menu != null && menu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuCal = this.locCalendar_ListOf.menu;
					if (menuCal != null)
					{
						if (!this.locCalendarsMenus.Contains(menuCal))
						{
							menuCal.childs.Clear();
							this.locCalendarsMenus.Add(menuCal);
						}
						menuCal.childs.Add(menu);
					}
				}
			}
			// 7. Logs
			foreach (Log log in this.locLogs)
			{
				// Logs are likewise always enabled; their menus go under the logs container.
				bool enabled = true;
				((IEditableItem)log).setEnabled(enabled, true, this);
				IO_Menu menu = log.updateMenu(this.locCharSets, this.locConnected);
				if (menu != null && menu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuLog = this.locLogs.menu;
					if (menuLog != null)
					{
						if (!this.locLogsMenus.Contains(menuLog))
						{
							menuLog.childs.Clear();
							this.locLogsMenus.Add(menuLog);
						}
						menuLog.childs.Add(menu);
					}
				}
			}
			// 8. Alarms
			foreach (Alarm alarm in this.locAlarms)
			{
				// An alarm with a related item takes its enabled state from that item for its
				// threshold index. Disabled alarms get no resource menu.
				bool enabled = true;
				if (alarm.relatedItem != null)
					enabled = alarm.relatedItem.isAlarmEnabled(alarm.thresholdIndex);
				alarm.isEnabled = enabled;
				if (!enabled)
					continue;
				Res_Menu rescMenu = alarm.updateResourceMenu();
				if (rescMenu != null && rescMenu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuRescAlarm = this.locAlarms.resourceMenu;
					if (menuRescAlarm != null)
					{
						if (!this.ResourcesMenu.Contains(menuRescAlarm))
						{
							menuRescAlarm.childs.Clear();
							this.ResourcesMenu.Add(menuRescAlarm);
						}
						menuRescAlarm.childs.Add(rescMenu);
					}
				}
			}
			// 8. Statuses
			foreach (InternalStatus status in this.locStatuses)
			{
				// Internal statuses are always enabled and listed under the status resource
				// container.
				status.isEnabled = true;
				Res_Menu rescMenu = status.updateResourceMenu();
				if ((rescMenu != null) && rescMenu.isVisible(this.locConnected))
				{
					IO_ContainerMenu menuRescStatus = this.locStatuses.resourceMenu;
					if (menuRescStatus != null)
					{
						if (!this.ResourcesMenu.Contains(menuRescStatus))
						{
							menuRescStatus.childs.Clear();
							this.ResourcesMenu.Add(menuRescStatus);
						}
						menuRescStatus.childs.Add(rescMenu);
					}
				}
			}
			// 9. Threshold Statuses
			foreach (ThresholdStatus status in this.locThresholdStatuses)
			{
				// A threshold status is enabled only when its AI is active and the option values
				// of its first two thresholds differ in both low bits.
				bool enabled = false;
				AI ai = status.relatedItem;
				if(ai != null)
				{
					if(!((IIOItem)ai).isFunAtDisabledValue())
					{
						double index = 0.0;
						if (ai.threshods.Count > 0)
						{
							GenericNumericParameter par0 = ai.threshods[0].optionsParam;
							if(par0 != null)
							{
								if(par0.parseNumeric(par0.editValue, out index))
								{
									int n0 = (int)index;
									index = 0.0;
									GenericNumericParameter par1 = ai.threshods[1].optionsParam;
									if(par1 != null)
									{
										if (par1.parseNumeric(par1.editValue, out index))
										{
											int n1 = (int)index;
											// Options 1 (binary 01) and 2 (10) give 01 XOR 10 =
											// 11, so the status is enabled. Options 1 and 1 give
											// 00, and 0 and 1 give 01, so both are disabled.
											if (((n0 ^ n1) & 0x03) == 0x03)
												enabled = true;
										}
									}
								}
							}
						}
					}
				}
				status.isEnabled = enabled;
				if (enabled)
				{
					Res_Menu rescMenu = status.updateResourceMenu();
					if (rescMenu != null && rescMenu.isVisible(this.locConnected))
					{
						IO_ContainerMenu menuRescStatus = this.locThresholdStatuses.resourceMenu;
						if(menuRescStatus != null)
						{
							if (!this.ResourcesMenu.Contains(menuRescStatus))
							{
								menuRescStatus.childs.Clear();
								this.ResourcesMenu.Add(menuRescStatus);
							}
							menuRescStatus.childs.Add(rescMenu);
						}
					}
				}
			}
			// 10. Hiding
			foreach (Parameter par in this.parameters)
			{
				if (par != null)
				{
					HidingOperation hide = par.hidingOperation;
					if (hide != null)
					{
						// A zero hiding value resets the parameter to its default and removes it
						// from its menu. A nonzero value puts it back and re-sorts the menu.
						bool value = (hide.getValue() != 0.0);
						if(!value)
						{
							((IValue)par).setToDefaultValue(this);
						}
						if (par.menuID != 0)
						{
							ParamMenu menu = ParamMenu.addMenu(this.allMenus,
								this.locParamsMenu, par.menuID);
							if (menu != null)
							{
								Parameter curPar = menu.parameters[par.codeName];
								if (!value)
								{
									if (curPar != null)
										menu.parameters.Remove(curPar);
								}
								else if (curPar == null)
								{
									menu.parameters.Add(par);
									menu.parameters.Sort(new ParameterComparer());
								}
							}
						}
					}
				}
			}
			//
			this.locIOsMenus.notifyModification();
			this.locResourcesMenu.notifyModification();
			this.locTimersMenus.notifyModification();
			this.locCalendarsMenus.notifyModification();
			this.locLogsMenus.notifyModification();
			// exec is false because the rebuild just ran; this only undoes the increment made at
			// the start.
			this.enableAutoUpdate(false);
		}
		/// <summary>
		/// Applies every configurable unit whose source unit equals a parameter's measurement unit,
		/// across file, normal, alternate and counter parameters. When several units share a
		/// source, the last one in the list wins. Curves are not touched here.
		/// </summary>
		private void someUnitModified()
		{
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			foreach (Parameter par in this.locFilesInfo.fileParameters)
			{
				foreach (ConfigurableUnit cur in this.locConfigurableUnits)
				{
					if (String.Compare(cur.sourceUnit, par.measurementUnit) == 0)
						par.setConvertedMeasurementlUnit(cur.destUnit);
				}
			}
			foreach (Parameter par in this.locParameters)
			{
				foreach (ConfigurableUnit cur in this.locConfigurableUnits)
				{
					if (String.Compare(cur.sourceUnit, par.measurementUnit) == 0)
						par.setConvertedMeasurementlUnit(cur.destUnit);
				}
			}
			foreach (Parameter par in this.locAltConfig)
			{
				foreach (ConfigurableUnit cur in this.locConfigurableUnits)
				{
					if (String.Compare(cur.sourceUnit, par.measurementUnit) == 0)
						par.setConvertedMeasurementlUnit(cur.destUnit);
				}
			}
			foreach (Parameter par in this.locCounters)
			{
				foreach (ConfigurableUnit cur in this.locConfigurableUnits)
				{
					if (String.Compare(cur.sourceUnit, par.measurementUnit) == 0)
						par.setConvertedMeasurementlUnit(cur.destUnit);
				}
			}
		}
		//
		//	ToString
		//
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>a string which represents this object</returns>
		public override String ToString()
		{
			if (this.locClosing)
			{
				String retVal = ERR_OBJECT_CLOSED;
				Logger.LogError(retVal);
				return retVal;
			}
			// versionMask 161 and firmware level 7 give "Name (0x00A1) -> 007".
			return this.locSpecificDevice.device.name + " (0x" + 
				this.locSpecificDevice.versionMask.ToString("X4") +  ") -> " +
				this.locFirmwareLevel.ToString("000");
		}
		//
		//	High level operations
		//
		/// <summary>
		/// setExpertMode
		/// </summary>
		/// <param name="expert">expert enabled state</param>
		public void setExpertMode(bool expert)
		{
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			this.disableAutoUpdate();
			// The first hiding operation acts as the expert switch. Auto update is held while it
			// is set, so any rebuild it triggers is deferred to the single run at
			// enableAutoUpdate(true).
			this.hidingOperations[0].setValue(expert ? 1 : 0);
			this.enableAutoUpdate(true);
		}
		/// <summary>
		/// getItemsList
		/// </summary>
		/// <param name="category">type of items list</param>
		/// <returns>the items list object for the specified tab</returns>
		public List<IEditableItem> getItemsList(DisplayCategoryType category)
		{
			// Only CONFIG and COUNTERS have item lists. Any other category yields null, which
			// every caller in this class treats as nothing to do.
			switch (category)
			{
				case DisplayCategoryType.CONFIG:
					return this.locConfigEditableItems;
				case DisplayCategoryType.COUNTERS:
					return this.locCountersEditableItems;
				default:
					return null;
			}
		}
		/// <summary>
		/// initDefault
		/// </summary>
		/// <param name="category">type of items list</param>
		public void initDefault(DisplayCategoryType category)
		{
			// Resets every item of the category to defaults with auto update held, then copies the
			// serial number into the plant-name parameter. It runs one rebuild, marks the result
			// saved and forgets the file name.
			List<IEditableItem> items = this.getItemsList(category);
			if (items == null)
				return;
			this.disableAutoUpdate();
			foreach (IEditableItem item in items)
			{
				((IValue)item).setToDefaultValue(this);
			}
			// 
			if (this.locSN_RelatedParameter != null)
				this.locSN_RelatedParameter.setEditValue(this.serialNumber, this.charSets);
			//
			this.enableAutoUpdate(true);
			// The baseline is taken after the rebuild, so defaults applied by hiding are included.
			this.copyEditToSaved(category);
			this.locCurrentFilename = "";
		}
		/// <summary>
		/// initMin
		/// </summary>
		/// <param name="category">type of items list</param>
		public void initMin(DisplayCategoryType category)
		{
			// Same flow as initDefault with minimum values, without the serial-number copy.
			List<IEditableItem> items = this.getItemsList(category);
			if (items == null)
				return;
			this.disableAutoUpdate();
			foreach (IEditableItem item in items)
			{
				((IValue)item).setToMinimunValue(this);
			}
			this.enableAutoUpdate(true);
			this.copyEditToSaved(category);
			this.locCurrentFilename = "";
		}
		/// <summary>
		/// initMax
		/// </summary>
		/// <param name="category">type of items list</param>
		public void initMax(DisplayCategoryType category)
		{
			// Same flow with maximum values.
			List<IEditableItem> items = this.getItemsList(category);
			if (items == null)
				return;
			this.disableAutoUpdate();
			foreach (IEditableItem item in items)
			{
				((IValue)item).setToMaximumValue(this);
			}
			this.enableAutoUpdate(true);
			this.copyEditToSaved(category);
			this.locCurrentFilename = "";
		}
		/// <summary>
		/// initRandom
		/// </summary>
		/// <param name="category">type of items list</param>
		public void initRandom(DisplayCategoryType category)
		{
			// Same flow with random values.
			List<IEditableItem> items = this.getItemsList(category);
			if (items == null)
				return;
			this.disableAutoUpdate();
			foreach (IEditableItem item in items)
			{
				((IValue)item).setToRandomValue(this);
			}
			//
			this.enableAutoUpdate(true);
			this.copyEditToSaved(category);
			this.locCurrentFilename = "";
		}
		//
		//	Static operation
		//
		/// <summary>
		/// loadDevInfoFromFile (static)
		/// </summary>
		/// <param name="devicesList">list of specific devices</param>
		/// <param name="fileName">parameters file</param>
		/// <param name="foundDevices">list of found devices</param>
		/// <param name="firmwareVer">found device firmware</param>
		/// <param name="errors">errors string list</param>
		/// <param name="languages">language</param>
		/// <returns>operation result</returns>
		public static DeviceConfErrorCodes loadDevInfoFromFile(Devices devicesList,
			String fileName, ref List<SpecificDevice> foundDevices, ref int firmwareVer,
			ErrorUtil errors, Languages languages)
		{
			// Reads only the device line of a parameter file to find which devices and firmware it
			// was saved for. A missing file or failed read sets the error code. A file without a
			// usable device line still returns none, with an empty list and level 0.
			DeviceConfErrorCodes retVal = DeviceConfErrorCodes.none;
			foundDevices.Clear();
			firmwareVer = 0;
			if (fileName.Equals(""))
				retVal = DeviceConfErrorCodes.fileNotFound;
			else if (!File.Exists(fileName))
				retVal = DeviceConfErrorCodes.fileNotFound;
			else
			{
				String[] lines = null;
				try
				{
					// Read exceptions are swallowed; a null lines array is reported as
					// errorLoading.
					lines = File.ReadAllLines(fileName);
				}
				catch (Exception)
				{
				}
				if (lines == null)
					retVal = DeviceConfErrorCodes.errorLoading;
				else
				{
					foreach (String line in lines)
					{
						if (line.StartsWith(KEY_PAR_CODE))
						{
							// @SCHEDA=<name> <product code> (<version>)
							String[] splittedString = line.Substring(KEY_PAR_CODE.Length + 1).Split(' ');
							// "@SCHEDA=Board AB12 (1.05)" splits into "Board", "AB12" and
							// "(1.05)". The second token is the product code, and the first later
							// token starting with "(" gives the version. A line with fewer than
							// three tokens is skipped.
							if (splittedString.Length >= 3)
							{
								String productCode = splittedString[1].Trim().ToUpper();
								String parStr = "";
								for (int i = 2; i < splittedString.Length; i++)
								{
									parStr = splittedString[i].Trim().ToUpper();
									// Parentheses are stripped before VersionUtil.parseVersion. If
									// no token starts with "(", the level stays 0.
									if (parStr.StartsWith("("))
									{
										parStr = parStr.Substring(1);
										if (parStr.EndsWith(")"))
											parStr = parStr.Substring(0, parStr.Length - 1);
										firmwareVer = VersionUtil.parseVersion(parStr);
										break;
									}
								}
								
                                // foundDevices is replaced by the lookup result, and only the
                                // first usable device line is used.
                                foundDevices = devicesList.findByProductCode(ref productCode);
                                break;
							}
						}
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// loadFromFile
		/// </summary>
		/// <param name="fileName">configuration file</param>
		/// <param name="fileDevConf">confiugration file device info</param>
		/// <param name="errorMessages">error list</param>
		/// <returns>operation result</returns>
		public DeviceConfErrorCodes loadFromFile(String fileName,
			DeviceConfiguration fileDevConf, ErrorUtil errorMessages)
		{
			// Loads a parameter file written by saveToFile into the edit values. The PLC section
			// is read first, then the key=value lines up to the first section header. The whole
			// load runs with auto update held and ends with one rebuild.
			DeviceConfErrorCodes retVal = DeviceConfErrorCodes.none;
			this.disableAutoUpdate();
			// 0.1. File Name
			if (fileName.Equals("") && !this.locCurrentFilename.Equals(""))
			{
				// An empty name reloads the current file; if both are empty the result is
				// fileNotFound.
				fileName = this.locCurrentFilename;
			}
			// 0.2. Unexisting File name
			if (fileName.Equals(""))
				retVal = DeviceConfErrorCodes.fileNotFound;
			else if (!File.Exists(fileName))
				retVal = DeviceConfErrorCodes.fileNotFound;
			else
			{
                //
                // 1.1. File exists
                //
                this.locCurrentFilename = fileName;
				String[] lines = null;
				try
				{
					lines = File.ReadAllLines(this.locCurrentFilename);
				}
				catch (Exception)
				{
				}
				// reading failed
				if (lines == null)
					retVal = DeviceConfErrorCodes.errorLoading;
				else
				{
					//
					// 1.2. Device read
					//
					List<byte> image = null;
					// The current PLC image is copied before initDefault resets everything, so it
					// can be restored when the file has no usable PLC section.
					if (this.locPlcCode.supported)
					{
						if(this.locPlcCode.onEdit.flashSize != 0)
						{
							int indx = this.locPlcCode.onEdit.image.Count;
							image = ListUtil<byte>.clone(this.locPlcCode.onEdit.image);
						}
					}
					// initDefault runs inside the outer hold, so its own enable only lowers the
					// depth. It also clears the file name, which is why the name is set again
					// right after.
					this.initDefault(DisplayCategoryType.CONFIG);
					this.locCurrentFilename = fileName;
					// Job information gets every line of the file and picks its own keys.
					this.locJobInfos.fromParFile(lines);
					//
					//	Read PLC
					//
					if (plcCode.supported)
					{
						bool found = false;
						List<String> localLines = new List<String>();
						bool fixEndianness = false;
						// The PLC section is taken only when no file device is given or the file's
						// device has the same flash byte order as this one; otherwise it is
						// treated as absent.
						if (fileDevConf == null)
							fixEndianness = true;
						else if (this.flashBigEndian == fileDevConf.flashBigEndian)
							fixEndianness = true;
						if (fixEndianness)
						{
							foreach (String lin in lines)
							{
								String curLine = lin.Trim();
								if (curLine.Length <= 0)
									continue;
								// A header line ending in "]" and containing PLC starts the
								// section, and the next header ends it. Blank lines are dropped.
								if (curLine.StartsWith("["))
								{
									if (found)
										break;
									if(curLine.EndsWith("]") && curLine.Contains(SECT_PAR_PLC))
										found = true;
								}
								else if (found)
								{
									localLines.Add(curLine);
								}
							}
						}
						// With no PLC section the saved image is restored; a section with no lines
						// leaves the defaults.
						if (!found)
						{
							if(image != null)
							{
								this.locPlcCode.onEdit.setImage(image, errorMessages);
							}
						}
						else if (localLines.Count > 0)
						{
							this.locPlcCode.fromParFile(localLines.ToArray(), this, errorMessages);
						}
					}
					//
					//	Read normal config
					//
					List<String> filesLines = new List<String>();
					// Stops at the first header, so only the plain key=value block is read here.
					// Lines without "=", or starting with it, are skipped; keys are trimmed and
					// upper-cased.
					foreach (String lin in lines)
					{
						String curLine = lin.Trim();
						if (curLine.StartsWith("["))
							break;
						//
						int idx = curLine.IndexOf("=");
						if (idx > 0)
						{
							String keyStr = curLine.Substring(0, idx).Trim().ToUpper();
							String valStr = curLine.Substring(idx + 1).Trim();
							//
							bool found = false;
							// Store parameters
							if (!found && this.locParameters != null)
							{
								// Each key is tried against the targets in order, and the first
								// match wins: parameters, file parameters, alternate
								// configuration, DI logics, DO logics, timer logics, AI curves, AO
								// curves, logs. Unmatched keys are ignored.
								Parameter par = this.locParameters[keyStr];
								if (par != null)
								{
									par.setEditValue(valStr, this.locCharSets);
									found = true;
								}
							}
							// Add other key to the buffer list
							if (!found && this.locFilesInfo.fileParameters != null)
							{
								// File parameter lines are kept and applied after the whole block,
								// once all other keys are set.
								if (this.locFilesInfo.fileParameters[keyStr] != null)
								{
									filesLines.Add(lin);
									found = true;
								}
							}
							// Store other parameters
							if (!found && this.locAltConfig != null)
							{
								Parameter par = this.locAltConfig[keyStr];
								if (par != null)
								{
									par.setEditValue(valStr, this.locCharSets);
									found = true;
								}
							}
							// Is a DI AndOrLogic?
							if (!found && this.DI_ListOf != null)
							{
								// A DI key is taken only when that DI supports logics; otherwise
								// matching continues with the later targets.
								DI di = this.DI_ListOf[keyStr];
								if (di != null && di.supportsAndOrLogics)
								{
									di.logics.onEdit.fromParFile(valStr, this);
									found = true;
								}
							}
							// Is a DO AndOrLogic?
							if (!found && this.DO_ListOf != null)
							{
								DO lDO = this.DO_ListOf[keyStr];
								if (lDO != null)
								{
									lDO.logics.onEdit.fromParFile(valStr, this);
									found = true;
								}
							}
							// Is a Timer Logic?
							if (!found && this.Timer_ListOf != null)
							{
								Timer tmr = this.Timer_ListOf[keyStr];
								// Timer values are "S;..." for the start condition and "R;..." for
								// the reset condition. The part after ";" goes to that condition's
								// logic; any other prefix is consumed without effect.
								if (tmr != null)	// S=20;65535
								{
									AndOrLogic logic = null;
									idx = valStr.IndexOf(";");
									String cond = valStr.Substring(0, idx);
									valStr = valStr.Substring(idx + 1);
									if (cond.Equals("S"))
										logic = tmr.conditions[0].logics.onEdit;
									else if (cond.Equals("R"))
										logic = tmr.conditions[1].logics.onEdit;
									if (logic != null)
										logic.fromParFile(valStr, this);
									found = true;
								}
							}
							// Is an AI Curve?
							if (!found && this.AI_ListOf != null)
							{
								AI ai = this.AI_ListOf[keyStr];
								// Curves are read only when the AI and its current software
								// function both support curves. The result depends on
								// curSoftwareFunction at the moment the line is read.
								if (ai != null && ai.supportsCurve &&
									ai.curSoftwareFunction != null && ai.curSoftwareFunction.supportsCurve)
								{
									ai.curves.onEdit.fromParFile(valStr, this.locConfigurableUnits,
										null, null);
									ai.updateCurveOriginalUnit(false);
									ai.updateCurveConvertedUnit(false);
									found = true;
								}
							}
							// Is an AO Curve?
							if (!found && this.AO_ListOf != null)
							{
								AO ao = this.AO_ListOf[keyStr];
								if (ao != null && ao.supportsCurve &&
									ao.curSoftwareFunction != null && ao.curSoftwareFunction.supportsCurve)
								{
									ao.curves.onEdit.fromParFile(valStr, this.locConfigurableUnits,
										null, null);
									ao.updateCurveConvertedUnit(false);
									ao.updateCurveOriginalUnit(false);
									found = true;
								}
							}
							// Is an Archive?
							if (!found && this.logs != null)
							{
								foreach (Log log in this.logs)
								{
									// keyForParFile is compared case-sensitively with the
									// upper-cased key.
									if (log.keyForParFile.Equals(keyStr))
									{
										log.fromParFile(valStr, fileDevConf, null, null);
										found = true;
										break;
									}
								}
							}
						}
					}
					//
					//	Read Custom Files
					//
					if (this.locFilesInfo.fileParameters != null)
					{
						// Each stored line is parsed the same way again and applied to its file
						// parameter.
						foreach (String lin in filesLines)
						{
							int idx = lin.IndexOf("=");
							if (idx > 0)
							{
								String keyStr = lin.Substring(0, idx).Trim().ToUpper();
								String valStr = lin.Substring(idx + 1).Trim();
								Parameter par = this.locFilesInfo.fileParameters[keyStr];
								if (par != null)
									par.setEditValue(valStr, this.locCharSets);
							}
						}
					}
				} // not error loading
			} // unexisting file name
			// Ends the hold and runs one rebuild. On success the loaded values become the saved
			// baseline.
			this.enableAutoUpdate(true);
			if (retVal == DeviceConfErrorCodes.none)
				this.copyEditToSaved(DisplayCategoryType.CONFIG);
			return retVal;
		}
		/// <summary>
		/// saveToFile
		/// </summary>
		/// <param name="fileName">configuration file</param>
		/// <returns>operation result</returns>
		public DeviceConfErrorCodes saveToFile(ref String fileName)
		{
			// Writes every edit value in the format that loadFromFile and loadDevInfoFromFile
			// read. An empty name falls back to the current file, and the name actually used is
			// returned through ref.
			DeviceConfErrorCodes retVal = DeviceConfErrorCodes.none;
			this.disableAutoUpdate();
			// 0.1. File Name
			if (fileName.Equals("") && !this.locCurrentFilename.Equals(""))
			{
				fileName = this.locCurrentFilename;
			}
			// 0.2. Unexisting File name
			if (fileName.Equals(""))
				retVal = DeviceConfErrorCodes.fileNotFound;
			else
			{
                //
                // 1. Write file
                //
                this.locCurrentFilename = fileName;
				List<String> lines = new List<String>();
				// 1.2. Current program version
				Version ver = Assembly.GetEntryAssembly().GetName().Version;
				// An entry assembly version of 4.3 is written as "ProgramVersion=4.03".
				lines.Add("ProgramVersion=" + ver.Major.ToString() + "." +
					ver.Minor.ToString("00"));
				// 1.1. Job informations
				IList<String> jobLines = this.locJobInfos.toParFile();
				foreach (String jobLine in jobLines)
				{
					lines.Add(jobLine);
				}
				// 1.1.1. Device info
				StringBuilder devName = new StringBuilder(
					this.locSpecificDevice.device.name);
				devName.Append(" ");
				devName.Append(this.locSpecificDevice.productCode);
				devName.Append(" (");
				devName.Append(VersionUtil.formatVersion(this.locFirmwareLevel));
				devName.Append(")");
				// loadDevInfoFromFile splits this device line by spaces to get the product code
				// and version.
				lines.Add("@SCHEDA=" + devName.ToString());
				lines.Add("@ID=" + this.locSerialNumber);
				lines.Add("");
				// 1.2. Files parameters
				if (this.locFilesInfo.fileParameters != null)
				{
					foreach (Parameter par in this.locFilesInfo.fileParameters)
					{
						StringBuilder sb = new StringBuilder(par.codeName);
						sb.Append("=");
						sb.Append(par.editValue);
						lines.Add(sb.ToString());
					}
				}
				// 1.3. Device parameters
				if (this.locParameters != null)
				{
					foreach (Parameter par in this.locParameters)
					{
						StringBuilder sb = new StringBuilder(par.codeName);
						sb.Append("=");
						sb.Append(par.editValue);
						lines.Add(sb.ToString());
					}
				}
				lines.Add("");
				// 1.4. AltConfig parameters
				if (this.locAltConfig != null)
				{
					foreach (Parameter par in this.locAltConfig)
					{
						// Alternate-configuration parameters are written only when visible; normal
						// and file parameters are always written.
						if (((IEditableItem)par).isVisible(false))
						{
							StringBuilder sb = new StringBuilder(par.codeName);
							sb.Append("=");
							sb.Append(par.editValue);
							lines.Add(sb.ToString());
						}
					}
				}
				// 1.5. DIs AndOrLogic
				bool added = false;
				// Each logic, curve and log group below is written only when non-empty, with one
				// blank separator before its first entry.
				if (this.locDI_ListOf != null)
				{
					foreach (DI di in this.locDI_ListOf)
					{
						if (di.supportsAndOrLogics)
						{
							AndOrLogic logic = di.logics.onEdit;
							if (logic.Count > 0)
							{
								if (!added)
								{
									lines.Add("");
									added = true;
								}
								StringBuilder sb = new StringBuilder(di.codeName);
								sb.Append("=");
								sb.Append(logic.toParFile());
								lines.Add(sb.ToString());
							}
						}
					}
				}
				// 1.6. DOs AndOrLogic
				added = false;
				if (this.locDO_ListOf != null)
				{
					foreach (DO lDO in this.locDO_ListOf)
					{
						AndOrLogic logic = lDO.logics.onEdit;
						if (logic.Count > 0)
						{
							if (!added)
							{
								lines.Add("");
								added = true;
							}
							StringBuilder sb = new StringBuilder(lDO.codeName);
							sb.Append("=");
							sb.Append(logic.toParFile());
							lines.Add(sb.ToString());
						}
					}
				}
				// 1.7. Timers Logic
				added = false;
				if (this.locTimer_ListOf != null)
				{
					foreach (Timer tmr in this.locTimer_ListOf)
					{
						for (int i = 0; i < tmr.conditions.Count; i++)
						{
							TIMER_condition cond = tmr.conditions[i];
							AndOrLogic logic = cond.logics.onEdit;
							if (logic.Count > 0)
							{
								if (!added)
								{
									lines.Add("");
									added = true;
								}
								StringBuilder sb = new StringBuilder(tmr.codeName);
								sb.Append("=");
								// Condition 0 is written as "S;" and every later condition as
								// "R;", matching the two prefixes loadFromFile accepts.
								if (i == 0)
									sb.Append("S;");
								else
									sb.Append("R;");
								sb.Append(logic.toParFile());
								lines.Add(sb.ToString());
							}
						}
					}
				}
				// 1.8. AIs curves
				added = false;
				if (this.locAI_ListOf != null)
				{
					foreach (AI ai in this.locAI_ListOf)
					{
						if(ai.supportsCurve)
						{
							Curve curv = ai.curves.onEdit;
							if (curv.numPoints > 0)
							{
								if (!added)
								{
									lines.Add("");
									added = true;
								}
								StringBuilder sb = new StringBuilder(ai.codeName);
								sb.Append("=");
								sb.Append(curv.toParFile());
								lines.Add(sb.ToString());
							}
						}
					}
				}
				// 1.9. AOs curves
				added = false;
				if (this.locAO_ListOf != null)
				{
					foreach (AO ao in this.locAO_ListOf)
					{
						if (ao.supportsCurve)
						{
							Curve curv = ao.curves.onEdit;
							if (curv.numPoints > 0)
							{
								if (!added)
								{
									lines.Add("");	
									added = true;
								}
								StringBuilder sb = new StringBuilder(ao.codeName);
								sb.Append("=");
								sb.Append(curv.toParFile());
								lines.Add(sb.ToString());
							}
						}
					}
				}
				// 1.10. Logs
				added = false;
				if (this.logs != null)
				{
					foreach (Log log in this.locLogs)
					{
						if (!added)
						{
							lines.Add("");
							added = true;
						}
						StringBuilder sb = new StringBuilder(log.keyForParFile);
						sb.Append("=");
						sb.Append(log.toParFile());
						lines.Add(sb.ToString());
					}
				}
				//
				// Add PLC code
				//
				lines.Add("");
				// The [PLC] header is always written, even without PLC code, and it ends the
				// key=value block for loadFromFile.
				lines.Add("[PLC]");
				if (this.locPlcCode.supported)
				{
					if(this.locPlcCode.onEdit.flashSize != 0)
					{
						IList<String> plcLines = this.locPlcCode.toParFile();
						foreach (String plcLine in plcLines)
						{
							lines.Add(plcLine);
						}
					}
				}
				//
				try
				{
					// Encoding.Unicode writes UTF-16 with a byte-order mark; any write exception
					// becomes errorSaving.
					File.WriteAllLines(fileName, lines.ToArray(), Encoding.Unicode);
				}
				catch (Exception)
				{
					retVal = DeviceConfErrorCodes.errorSaving;
				}
			}
			this.enableAutoUpdate(true);
			// On success the written values become the saved baseline.
			if (retVal == DeviceConfErrorCodes.none)
				this.copyEditToSaved(DisplayCategoryType.CONFIG);
			return retVal;
		}
		/// <summary>
		/// search
		/// </summary>
		/// <param name="menusList">menus list</param>
		/// <param name="toSearch">key to search</param>
		/// <param name="mainMenu">menu set, can be null</param>
		/// <param name="realMenu">root menu, can be null</param>
		/// <param name="parameter">parameter / tag / alarm / status, can be null</param>
		public void search(List<Menus> menusList, String toSearch,
			ref Menus mainMenu, ref AMenu realMenu, 
			ref Parameter parameter)
		{
			// Searches each menu set in order and stops at the first set with a hit, returning
			// that set, the matching menu and the found item. realMenu and parameter must be null
			// on entry, because the loops stop as soon as they are set.
			foreach (Menus menus in menusList)
			{
				this.searchInMenus(toSearch, menus, ref realMenu, ref parameter);
				if (realMenu != null)
				{
					mainMenu = menus;
					return;
				}
			}
		}
		private void searchInMenus(String toSearch, Menus menus, 
			ref AMenu realMenu, ref Parameter parameter)
		{
			foreach (AMenu menu in menus)
			{
				this.searchInMenu(toSearch, menu, ref realMenu, ref parameter);
				if (parameter != null)
					break;
			}
		}
		private void searchInMenu(String toSearch, AMenu menu, 
			ref AMenu realMenu, ref Parameter parameter)
		{
			// Depth-first: a menu's own items are searched before its children, so a match higher
			// in the tree wins.
			menu.search(toSearch, ref parameter);
			if (parameter != null)
			{
				realMenu = menu;
				return;
			}
			foreach (AMenu child in menu.childs)
			{
				this.searchInMenu(toSearch, child, ref realMenu, ref parameter);
				if (parameter != null)
					break;
			}
		}
		//
		//	Edits operation
		//
		/// <summary>
		/// copyEditToSaved
		/// </summary>
		/// <param name="category">type of items list</param>
		public void copyEditToSaved(DisplayCategoryType category)
		{
			// Marks the current edit values of the category as saved; isModified asks each item
			// whether it is saved.
			List<IEditableItem> items = this.getItemsList(category);
			if (items == null)
				return;
			foreach (IEditableItem item in items)
			{
				item.copyEditToSaved(this);
			}
		}
		/// <summary>
		/// copyDeviceToEdit
		/// </summary>
		/// <param name="category">type of items list</param>
		public void copyDeviceToEdit(DisplayCategoryType category)
		{
			// Replaces the edit values with the last values read from the device, under one
			// rebuild. The file name is cleared because the values no longer come from a file.
			List<IEditableItem> items = this.getItemsList(category);
			if (items == null)
				return;
			this.disableAutoUpdate();
			foreach (IEditableItem item in items)
			{
				item.copyDeviceToEdit(this);
			}
			this.enableAutoUpdate(true);
			this.locCurrentFilename = "";
		}
		//
		//	Other operations
		//
		/// <summary>
		/// isModified
		/// </summary>
		/// <returns>operation result</returns>
		public bool isModified()
		{
			// Only the CONFIG category counts; counters never make the configuration modified.
			List<IEditableItem> items = this.getItemsList(DisplayCategoryType.CONFIG);
			if (items == null)
				return false;
			foreach (IEditableItem item in items)
			{
				if (!item.isSaved())
					return true;
			}
			return false;
		}
		/// <summary>
		/// findResourceByTag
		/// </summary>
		/// <param name="tag">resource tag</param>
		/// <returns>the resource which has the specified tag or null</returns>
		public IResource findResourceByTag(String tag)
		{
			// Search on DIs
			if (this.DI_ListOf != null)
			{
				// Lookup order is DI, DO, AI, AO, internal status, alarm, threshold status. When a
				// tag exists in several lists, the first match wins.
				DI di = this.DI_ListOf[tag];
				if (di != null)
					return di;
			}
			// Search on DOs
			if (this.DO_ListOf != null)
			{
				DO lDO = this.DO_ListOf[tag];
				if (lDO != null)
					return lDO;
			}
			// Search on AIs
			if (this.AI_ListOf != null)
			{
				AI ai = this.AI_ListOf[tag];
				if (ai != null)
					return ai;
			}
			// Search on AOs
			if (this.AO_ListOf != null)
			{
				AO ao = this.AO_ListOf[tag];
				if (ao != null)
					return ao;
			}
			// Search on internal statuses
			if (this.statuses != null)
			{
				InternalStatus status = this.statuses[tag];
				if (status != null)
					return status;
			}
			// Search on internal alarms
			if (this.alarms != null)
			{
				Alarm alarm = this.alarms[tag];
				if (alarm != null)
					return alarm;
			}
			// Search on threshold statuses
			if (this.thresholdStatuses != null)
			{
				ThresholdStatus status = this.thresholdStatuses[tag];
				if (status != null)
					return status;
			}
			return null;
		}
		/// <summary>
		/// findSourceResourceByNumericCode
		/// </summary>
		/// <param name="code">resource code</param>
		/// <returns>the resource which has the specified code or null</returns>
		public IResource findSourceResourceByNumericCode(int code)
		{
			// The code packs a type in bits 10 to 14 and an index in bits 0 to 9: 0x0805 gives
			// type 0x0800 (DO) and index 5. A type without a case returns null. Threshold statuses
			// match by the index of their related AI.
			int type = code & 0x7C00;
			int index = code & 0x3FF;
			switch(type)
			{
				case 0x0000:	// DI
					foreach(DI di in this.DI_ListOf)
					{
						if (di.internalIndex == index)
							return di;
					}
					break;
				case 0x0800:	// DO
					foreach (DO lDO in this.DO_ListOf)
					{
						if (lDO.internalIndex == index)
							return lDO;
					}
					break;
				case 0x1000:	// Alarm
					foreach (Alarm alarm in this.alarms)
					{
						if (alarm.internalIndex == index)
							return alarm;
					}
					break;
				case 0x1800:	// Internal status
					foreach (InternalStatus status in this.statuses)
					{
						if (status.internalIndex == index)
							return status;
					}
					break;
				case 0x2000:	// Threshold status
					foreach (ThresholdStatus status in this.thresholdStatuses)
					{
						if (status.relatedItem.internalIndex == index)
							return status;
					}
					break;
			}
			return null;
		}
		//
		//	Print
		//
		/// <summary>
		/// onBeginPrint
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="ev">event params</param>
		public void onBeginPrint(Object sender, PrintEventArgs ev)
		{
			// Print start and end are delegated to PrintObject, which holds the page state that
			// onPrintPage advances.
			this.locPrintObject.onBeginPrint();
		}
		/// <summary>
		/// onPrintPage
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="ev">event params</param>
		public void onPrintPage(Object sender, PrintPageEventArgs ev)
		{
			// Prints one page by resuming the state kept in PrintObject: categories, then menus
			// within a category, then phases within a menu. Each helper returns true when the page
			// is full or a new category must start on a fresh page. The page then ends, and the
			// same step resumes on the next call.
			this.printPageHeader(ev);
			int maxCategories = 6;
			// Reset for each page, so the column header is drawn once per page, just before the
			// first item.
			bool headerRequired = true;
			bool exitRequired = false;
			// Set when a category after the first starts. The next item that would print ends the
			// page instead, so that category begins on a new page.
			bool newCategory = false;
			while (this.locPrintObject.categoryIndex < maxCategories)
			{
				if (exitRequired)
					break;
				PrintObjectMenu menu = this.locPrintObject.currentPrintingMenu;
				if (menu == null)
				{
					Menus menus = null;
					// The next category is index = categoryIndex + 1: 0 parameters, 1 IOs, 2
					// alternate configuration, 3 timers, 4 calendars, 5 logs. The loop ends when
					// categoryIndex reaches maxCategories.
					int index = this.locPrintObject.categoryIndex + 1;
					switch (index)
					{
						case 0:
							menus = this.locParamsMenu;
							break;
						case 1:
							menus = this.locIOsMenus;
							break;
						case 2:
							menus = this.locAltConfigMenu;
							break;
						case 3:
							menus = this.locTimersMenus;
							break;
						case 4:
							menus = this.locCalendarsMenus;
							break;
						case 5:
							menus = this.locLogsMenus;
							break;
					}
					this.locPrintObject.newCategory(index, menus);
					if (index > 0)
						newCategory = true;
					continue;
				}
				// Hidden menus are skipped entirely.
				if (!menu.menu.isVisible(false))
				{
					this.locPrintObject.nextMenu();
					continue;
				}
				IO_Menu ioMenu = null;
				if (menu.menu is IO_Menu)
					ioMenu = (IO_Menu)menu.menu;
				// Phase 0 with index 0 prints the menu title first; if it does not fit, the page
				// ends and the title is retried on the next page.
				if (menu.menuPhase == 0)
				{
					if (menu.menuPhaseIndex == 0)
					{
						if (this.printMenu(menu.menu, ref headerRequired, ref newCategory, ev))
						{
							exitRequired = true;
							continue;
						}
					}
				}
				if (exitRequired)
					continue;
				// Phases per menu: 0 reverse parameter, 1 each parameter by menuPhaseIndex, 2 and
				// 3 the first and second logic, 4 curve, 5 calendar, 6 log. A phase moves on when
				// its helper reports it done. Any phase past 6 falls through to the next menu.
				switch (menu.menuPhase)
				{
					case 0:
						if (ioMenu == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.reverseParameter == null)
						{
							menu.menuPhase++;
							continue;
						}
						Parameter par0 = ioMenu.reverseParameter;
						if (!this.printParameter(par0, ref headerRequired, ref newCategory, ev))
						{
							menu.menuPhase++;
							continue;
						}
						exitRequired = true;
						continue;
					case 1:
						if (menu.menu.parameters == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (menu.menuPhaseIndex >= menu.menu.parameters.Count)
						{
							menu.menuPhase++;
							continue;
						}
						Parameter par1 = menu.menu.parameters[menu.menuPhaseIndex];
						if (!this.printParameter(par1, ref headerRequired, ref newCategory, ev))
						{
							menu.menuPhaseIndex++;
							continue;
						}
						exitRequired = true;
						continue;
					case 2:
						if (ioMenu == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.listOfLogics == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.listOfLogics.Count < 1)
						{
							menu.menuPhase++;
							continue;
						}
						String desc = "";
						String messageKey = ioMenu.listOfLogics[0].messageKey;
						if (messageKey != null && !messageKey.Equals(""))
							desc = this.locPrintObject.languages.getMessage("MainForm", messageKey);
						AndOrLogic logic = ioMenu.listOfLogics[0].onEdit;
						if (!this.printLogic(desc, logic, 
							ref headerRequired, ref newCategory, ev))
						{
							menu.menuPhase++;
							continue;
						}
						exitRequired = true;
						continue;
					case 3:
						if (ioMenu == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.listOfLogics == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.listOfLogics.Count < 2)
						{
							menu.menuPhase++;
							continue;
						}
						desc = "";
						messageKey = ioMenu.listOfLogics[1].messageKey;
						if (messageKey != null && !messageKey.Equals(""))
							desc = this.locPrintObject.languages.getMessage("MainForm", messageKey);
						logic = ioMenu.listOfLogics[1].onEdit;
						if (!this.printLogic(desc, logic, 
							ref headerRequired, ref newCategory, ev))
						{
							menu.menuPhase++;
							continue;
						}
						exitRequired = true;
						continue;
					case 4:
						if (ioMenu == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.curves == null)
						{
							menu.menuPhase++;
							continue;
						}
						Curve curv = ioMenu.curves.onEdit;
						if (!this.printCurve(curv, ref headerRequired, ref newCategory, ev))
						{
							menu.menuPhase++;
							continue;
						}
						exitRequired = true;
						continue;
					case 5:
						if (ioMenu == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.calendar == null)
						{
							menu.menuPhase++;
							continue;
						}
						Calendar cal = ioMenu.calendar;
						if (!this.printCalendar(cal, ref headerRequired, ref newCategory, ev))
						{
							menu.menuPhase++;
							continue;
						}
						exitRequired = true;
						continue;
					case 6:
						if (ioMenu == null)
						{
							menu.menuPhase++;
							continue;
						}
						if (ioMenu.log == null)
						{
							menu.menuPhase++;
							continue;
						}
						Log log = ioMenu.log;
						// menuPhaseIndex is saved and restored, so when the log does not fit, the
						// next page reprints it from the index it had at the start of this page.
						int index6 = menu.menuPhaseIndex;
						if (!this.printLog(log, ref headerRequired, ref newCategory, ev))
						{
							menu.menuPhase++;
							continue;
						}
						menu.menuPhaseIndex = index6;
						exitRequired = true;
						continue;
				}
				this.locPrintObject.nextMenu();
			}
			this.printPageTrailer(ev);
			// More pages remain until every category has been done.
			ev.HasMorePages = (this.locPrintObject.categoryIndex < maxCategories);
		}
		/// <summary>
		/// Draws a rule and a bold column header row once per page, then clears the flag.
		/// </summary>
		private void printTableHeader(ref bool headerRequired, PrintPageEventArgs ev)
		{
			if (headerRequired)
			{
				headerRequired = false;
				//
				this.locPrintObject.onBeginLine();
				ev.Graphics.DrawLine(Pens.Black, ev.MarginBounds.Left, this.locPrintObject.yPosition,
					ev.MarginBounds.Right, this.locPrintObject.yPosition);
				Languages lang = this.locPrintObject.languages;
				this.printParamLine(new String[] {"", 
					lang.getMessage("MainForm", "Report.Description").Trim(),
					lang.getMessage("MainForm", "Report.UM").Trim(),
					lang.getMessage("MainForm", "Report.Value").Trim(),
					lang.getMessage("MainForm", "Report.Note").Trim()},
					ev, this.locPrintObject.boldFont, Brushes.Black);
			}
		}
		/// <summary>
		/// Prints a blank line and the bold menu title only for menus that have a description and
		/// either parameters or a calendar. Returns true when the page must end first.
		/// </summary>
		private bool printMenu(AMenu menu, 
			ref bool headerRequired, ref bool newCat,
			PrintPageEventArgs ev)
		{
			if (menu.localizedDescription.Equals(""))
				return false;
			bool printIt = false;
			if (menu.parameters.Count > 0)
				printIt = true;
			if (menu is IO_Menu)
			{
				if (((IO_Menu)menu).calendar != null)
					printIt = true;
			}
			if (printIt)
			{
				if (newCat)
				{
					newCat = false;
					return true;
				}
				this.printTableHeader(ref headerRequired, ev);
				Font baseF = this.locPrintObject.baseFont;
				Font boldF = this.locPrintObject.boldFont;
				Languages lang = this.locPrintObject.languages;
				// At least four lines must remain. With 60 lines per page and line index 57, the
				// test gives 60-57-1 = 2, so the page ends.
				if (2 >= (this.locPrintObject.linesPerPage - this.locPrintObject.lineIndex - 1))
					return true;
				this.locPrintObject.onBeginLine();
				this.printParamLine(new String[] { 
						"", 
						"",
						"", 
						"", 
						"" },
					ev, baseF, Brushes.Blue);
				this.locPrintObject.onBeginLine();
				this.printParamLine(new String[] { 
						"", 
						menu.localizedDescription,
						"", 
						"", 
						"" },
					ev, this.locPrintObject.boldFont, Brushes.Blue);
			}
			return false;
		}
		private bool printParameter(Parameter parameter,
			ref bool headerRequired, ref bool newCat,
			PrintPageEventArgs ev)
		{
			if (parameter != null)
			{
				// In parameter menus, parameters without a menu ID are skipped.
				if ((this.locPrintObject.currentPrintingMenu.menu is ParamMenu) &&
					parameter.menuID == 0)
					return false;
				if (parameter.isVisible(this.locConnected))
				{
					if (newCat)
					{
						newCat = false;
						return true;
					}
					this.printTableHeader(ref headerRequired, ev);
					Font baseF = this.locPrintObject.baseFont;
					Font boldF = this.locPrintObject.boldFont;
					Languages lang = this.locPrintObject.languages;
					int num = parameter.getNumberOfRequiredLines();
					// The parameter prints only if all its lines fit with one line to spare. The
					// first line uses the base font and any further lines bold.
					if (num >= (this.locPrintObject.linesPerPage - this.locPrintObject.lineIndex - 1))
						return true;
					//
					// One line < lines per page & > 0
					//
					for (int i = 0; i < num; i++)
					{
						String[] reqs = parameter.getRequiredLines(i);
						Font curFont = baseF;
						if (i > 0)
							curFont = boldF;
						this.locPrintObject.onBeginLine();
						this.printParamLine(reqs, ev, curFont, Brushes.Black);
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Prints the logic's title, its AND/OR mode and one line per condition. Each printed line
		/// advances menuPhaseIndex, so printing resumes mid-logic on the next page. An empty logic
		/// prints nothing.
		/// </summary>
		private bool printLogic(String description, AndOrLogic logic,
			ref bool headerRequired, ref bool newCat,
			PrintPageEventArgs ev)
		{
			if (logic != null && logic.Count > 0)
			{
				if (newCat)
				{
					newCat = false;
					return true;
				}
				this.printTableHeader(ref headerRequired, ev);
				Font baseF = this.locPrintObject.baseFont;
				Font boldF = this.locPrintObject.boldFont;
				Languages lang = this.locPrintObject.languages;
				//
				// One line < lines per page & > 0
				//
				bool endPage = false;
				while(!endPage)
				{
					// Fewer than two free lines ends the page, e.g. line index 59 of 60.
					if (2 > (this.locPrintObject.linesPerPage - this.locPrintObject.lineIndex))
						return true;
					int phase1 = this.locPrintObject.currentPrintingMenu.menuPhaseIndex;
					switch (phase1)
					{
						case 0:
							this.locPrintObject.onBeginLine();
							this.printParamLine(new String[] { 
								"", 
								description, 
								"", 
								"  " + lang.getMessage("MainForm", "Report.AndOrLogic").Trim(), 
								"" },
								ev, boldF, Brushes.Black);
							break;
						case 1:
							this.locPrintObject.onBeginLine();
							this.printParamLine(new String[] { 
								"", 
								"", 
								"", 
								"  " + lang.getMessage("MainForm", 
									logic.orOperation ? "Report.Or" : "Report.And").Trim(), 
								"" },
								ev, boldF, Brushes.Black);
							break;
						default:
							// Indices 0 and 1 are the two heading lines, so index i prints
							// condition i-2, numbered from 01; "(X)" marks a reversed condition.
							// With three conditions, index 5 ends the logic.
							int logicIndx = this.locPrintObject.currentPrintingMenu.menuPhaseIndex - 2;
							if(logicIndx >= logic.Count)
							{
								endPage = true;
								break;
							}
							AndOrCondition condit = logic[logicIndx];
							phase1 = logicIndx + 1;
							String condDesc = phase1.ToString("00");
							condDesc += " (";
							condDesc += (condit.reverse ? "X" : " ");
							condDesc += ") ";
							condDesc += condit.resource.shortDescription();
							this.locPrintObject.onBeginLine();
							this.printParamLine(new String[] { 
								"", 
								"", 
								"", 
								"  " + condDesc, 
								"" },
								ev, boldF, Brushes.Black);
							break;
					}
					this.locPrintObject.currentPrintingMenu.menuPhaseIndex++;
				}
			}
			return false;
		}
		private bool printCurve(Curve curve,
			ref bool headerRequired, ref bool newCat,
			PrintPageEventArgs ev)
		{
			if (curve != null && curve.numPoints > 0)
			{
				if (newCat)
				{
					newCat = false;
					return true;
				}
				this.printTableHeader(ref headerRequired, ev);
				Font baseF = this.locPrintObject.baseFont;
				Font boldF = this.locPrintObject.boldFont;
				Languages lang = this.locPrintObject.languages;
				ConfigurableUnit confUnit = null;
				// A configurable unit whose source equals the curve's converted unit makes each
				// converted point print in that unit's destination unit.
				foreach (ConfigurableUnit cur in this.locConfigurableUnits)
				{
					if (cur.sourceUnit.Equals(curve.convertedUnit))
					{
						confUnit = cur;
						break;
					}
				}
				//
				// One line < lines per page & > 0
				//
				bool endCurve = false;
				while (!endCurve)
				{
					if (2 > (this.locPrintObject.linesPerPage - this.locPrintObject.lineIndex))
						return true;
					int phase1 = this.locPrintObject.currentPrintingMenu.menuPhaseIndex;
					switch (phase1)
					{
						case 0:
							this.locPrintObject.onBeginLine();
							this.printParamLine(new String[] { 
								"", 
								"", 
								"", 
								"  " + lang.getMessage("MainForm", "Report.Curve").Trim(), 
								"" },
								ev, boldF, Brushes.Black);
							break;
						case 1:
							this.locPrintObject.onBeginLine();
							this.printParamLine(new String[] { 
								"", 
								"", 
								"", 
								"  " + lang.getMessage("MainForm", "Report.prtName").Trim() + " " + curve.sensorName.Trim(),
								"" },
								ev, boldF, Brushes.Black);
							break;
						default:
							int idx = this.locPrintObject.currentPrintingMenu.menuPhaseIndex - 2;
							if (idx >= curve.numPoints)
							{
								endCurve = true;
								break;
							}
							String desc = "";
							// Each point prints as "original (unit) - converted (unit)", leaving
							// out empty units.
							String um = curve.originalUnit;
							float val = curve.getOriginalPoint(idx);
							desc += val.ToString(curve.originalFormat);
							if (!um.Equals(""))
							{
								desc += " (";
								desc += um;
								desc += ")";
							}
							desc += " - ";
							um = curve.convertedUnit;
							val = curve.getConvertedPoint(idx);
							if (confUnit != null)
							{
								um = confUnit.destUnit;
								val = (float)ConfigurableUnits.convert(val,
									confUnit.sourceUnit, confUnit.destUnit);
							}
							desc += val.ToString(curve.convertedFormat);
							if (!um.Equals(""))
							{
								desc += " (";
								desc += um;
								desc += ")";
							}
							this.locPrintObject.onBeginLine();
							this.printParamLine(new String[] { 
								"", 
								"", 
								"", 
								"  " + desc, 
								"" },
								ev, boldF, Brushes.Black);
							break;
					}
					this.locPrintObject.currentPrintingMenu.menuPhaseIndex++;
				}
			}
			return false;
		}
		/// <summary>
		/// Prints the weekly/monthly line, then the months, days, begin-time and end-time
		/// parameters, one per menuPhaseIndex step. A parameter that does not fit ends the page
		/// without advancing, so it is retried.
		/// </summary>
		private bool printCalendar(Calendar calendar,
			ref bool headerRequired, ref bool newCat,
			PrintPageEventArgs ev)
		{
			if (calendar != null)
			{
				if (newCat)
				{
					newCat = false;
					return true;
				}
				this.printTableHeader(ref headerRequired, ev);
				Font baseF = this.locPrintObject.baseFont;
				Font boldF = this.locPrintObject.boldFont;
				Languages lang = this.locPrintObject.languages;
				//
				// One line < lines per page & > 0
				//
				bool exitCal = false;
				while (!exitCal)
				{
					if (2 > (this.locPrintObject.linesPerPage - this.locPrintObject.lineIndex))
						return true;
					BitsParameter wmPar = calendar.weeklyMontlyParameter;
					// The calendar type is the bit at weeklyMontlyBitIndex of the edit value; a
					// set bit means weekly.
					bool isWeek = wmPar.getBit(calendar.weeklyMontlyBitIndex, wmPar.editValue);
					int phase = this.locPrintObject.currentPrintingMenu.menuPhaseIndex;
					switch (phase)
					{
						case 0:
							String[] values = new String[5];
							values[0] = wmPar.codeName + "_" + calendar.internalIndex;
							values[1] = wmPar.localizedDescription.Trim();
							values[2] = "";
							values[3] = lang.getMessage("MainForm", (isWeek) ? 
													"Report.CAL_WEEKLY_CALENDAR" : "Report.CAL_MONTLY_CALENDAR");
							values[4] = "";
							this.locPrintObject.onBeginLine();
							this.printParamLine(values, ev, baseF, Brushes.Black);
							break;
						case 1:
							if (this.printParameter(calendar.monthsParameter,
								ref headerRequired, ref newCat, ev))
							{
								return true;
							}
							break;
						case 2:
							if (this.printParameter(calendar.daysParameter,
								ref headerRequired, ref newCat, ev))
							{
								return true;
							}
							break;
						case 3:
							if (this.printParameter(calendar.beginTimeParameter,
								ref headerRequired, ref newCat, ev))
							{
								return true;
							}
							break;
						default:
							if (this.printParameter(calendar.endTimeParameter,
								ref headerRequired, ref newCat, ev))
							{
								return true;
							}
							exitCal = true;
							break;
					}
					phase = this.locPrintObject.currentPrintingMenu.menuPhaseIndex;
					this.locPrintObject.currentPrintingMenu.menuPhaseIndex = phase + 1;
				}
			}
			return false;
		}
		/// <summary>
		/// Prints the log title as a blank line plus a bold line, which needs three free lines.
		/// Then it prints one "#n - description" line per entry, using menuPhaseIndex - 1 as the
		/// entry index.
		/// </summary>
		private bool printLog(Log log,
			ref bool headerRequired, ref bool newCat,
			PrintPageEventArgs ev)
		{
			if (log != null)
			{
				if (newCat)
				{
					newCat = false;
					return true;
				}
				this.printTableHeader(ref headerRequired, ev);
				Font baseF = this.locPrintObject.baseFont;
				Font boldF = this.locPrintObject.boldFont;
				Languages lang = this.locPrintObject.languages;
				//
				// One line < lines per page & > 0
				//
				bool exitLog = false;
				while (!exitLog)
				{
					if (2 > (this.locPrintObject.linesPerPage - this.locPrintObject.lineIndex))
						return true;
					int phase = this.locPrintObject.currentPrintingMenu.menuPhaseIndex;
					if (phase == 0)
					{
						if (3 > (this.locPrintObject.linesPerPage - this.locPrintObject.lineIndex))
							return true;
						//
						this.locPrintObject.onBeginLine();
						this.printParamLine(new String[] { 
								"", 
								"", 
								"", 
								"", 
								"" },
							ev, boldF, Brushes.Blue);
						//
						this.locPrintObject.onBeginLine();
						this.printParamLine(new String[] { 
								"", 
								log.localizedDescription, 
								"", 
								"", 
								"" },
							ev, boldF, Brushes.Blue);
					}
					else
					{
						int idx = this.locPrintObject.currentPrintingMenu.menuPhaseIndex - 1;
						if (idx >= log.onEdit.Count)
						{
							exitLog = true;
						}
						else
						{
							String[] values = new String[5];
							values[0] = "";
							values[1] = "";
							values[2] = "";
							values[3] = "#" + (idx + 1).ToString() + " - ";
							values[3] += log.onEdit[idx].localizedDescription;
							values[4] = "";
							this.locPrintObject.onBeginLine();
							this.printParamLine(values, ev, baseF, Brushes.Black);
						}
					}
					this.locPrintObject.currentPrintingMenu.menuPhaseIndex++;
				}
			}
			return false;
		}
		private void printPageHeader(PrintPageEventArgs ev)
		{
			Font boldF = this.locPrintObject.boldFont;
			Languages lang = this.locPrintObject.languages;
			//
			//	First page
			//
			this.locPrintObject.onBeginPage(ev);
			// Job number, print date, notes and board line appear only on the first page; later
			// pages just advance one line.
			if (this.locPrintObject.pageIndex == 1)
			{
				// Job number
				this.locPrintObject.onBeginLine();
				String line = lang.getMessage("MainForm", "Report.Commessa");
				line += ": ";
				line += this.jobInformation.onEdit.number;
				float xPos = ev.MarginBounds.Left;
				ev.Graphics.DrawString(line, boldF, Brushes.Black, xPos,
					this.locPrintObject.yPosition);
				// Date
				line = lang.getMessage("MainForm", "Report.Date");
				line += " ";
				line += DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
				// The date is right-aligned by measuring its width and subtracting it from the
				// right margin.
				float xWidth = ev.Graphics.MeasureString(line, boldF).Width;
				xPos = ev.MarginBounds.Right - xWidth;
				ev.Graphics.DrawString(line, boldF, Brushes.Black, xPos,
					this.locPrintObject.yPosition);
				// Note
				this.locPrintObject.onBeginLine();
				line = lang.getMessage("MainForm", "Report.Note");
				line += ": ";
				line += this.jobInformation.onEdit.notes;
				xPos = ev.MarginBounds.Left;
				ev.Graphics.DrawString(line, boldF, Brushes.Black, xPos,
					this.locPrintObject.yPosition);
				// Specific device
				this.locPrintObject.onBeginLine();
				line = lang.getMessage("MainForm", "Report.Board");
				line += ": ";
				line += this.specificDevice.device.name.Trim();
				line += " ";
				line += this.specificDevice.productCode.Trim();
				line += " (";
				line += VersionUtil.formatVersion(this.locFirmwareLevel).Trim();
				line += " ) ";
				line += lang.getMessage("MainForm", "Report.SN").Trim();
				line += " ";
				line += this.locSerialNumber.Trim();
				xPos = ev.MarginBounds.Left;
				ev.Graphics.DrawString(line, boldF, Brushes.Black, xPos,
					this.locPrintObject.yPosition);
			}
			//
			this.locPrintObject.onBeginLine();
		}
		/// <summary>
		/// Moves to the last line, then prints the page number on the left and the current file
		/// name right-aligned.
		/// </summary>
		private void printPageTrailer(PrintPageEventArgs ev)
		{
			Font boldF = this.locPrintObject.boldFont;
			Languages lang = this.locPrintObject.languages;
			//
			this.locPrintObject.onSkipToLastLine();
			this.locPrintObject.onBeginLine();
			// Page
			String line = lang.getMessage("MainForm", "Report.Page");
			line += " ";
			line += this.locPrintObject.pageIndex.ToString();
			float xPos = ev.MarginBounds.Left;
			ev.Graphics.DrawString(line, boldF, Brushes.Black, xPos,
				this.locPrintObject.yPosition);
			// File name
			line = lang.getMessage("MainForm", "Report.Filename");
			line += " ";
			line += this.locCurrentFilename;
			float xWidth = ev.Graphics.MeasureString(line, boldF).Width;
			xPos = ev.MarginBounds.Right - xWidth;
			ev.Graphics.DrawString(line, boldF, Brushes.Black, xPos,
				this.locPrintObject.yPosition);
		}
		private void printParamLine(String[] values, 
			PrintPageEventArgs ev, Font font, Brush textBrush)
		{
			//
			float xTmp = ev.MarginBounds.Width / 11;
			float[] rectWidthes = new float[5];
			rectWidthes[0] = xTmp * 1;
			rectWidthes[1] = xTmp * 5;
			rectWidthes[2] = xTmp * 1;
			rectWidthes[3] = xTmp * 3;
			//
			float xPos = 0.0f;
			for (int i = 0; i <= 3; i++)
				xPos += rectWidthes[i];
			rectWidthes[4] = ev.MarginBounds.Width - xPos;
			float yPos1 = this.locPrintObject.yPosition;
			float yPos2 = yPos1 + this.locPrintObject.lineHeight;
			xPos = ev.MarginBounds.Left;
			ev.Graphics.DrawLine(Pens.Black, xPos, yPos1, xPos, yPos2);
			for (int i = 0; i < 5; i++)
			{
				RectangleF layoutRectangle = new RectangleF(xPos + 2, yPos1 + 1, rectWidthes[i] - 4,
					this.locPrintObject.lineHeight - 2);
				ev.Graphics.DrawString(values[i].TrimEnd(), font, textBrush, layoutRectangle);
				xPos += rectWidthes[i];
				ev.Graphics.DrawLine(Pens.Black, xPos, yPos1, xPos, yPos2);
			}
			ev.Graphics.DrawLine(Pens.Black, ev.MarginBounds.Left, yPos2,
				ev.MarginBounds.Right, yPos2);
		}
		/// <summary>
		/// onEndPrint
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="ev">event params</param>
		public void onEndPrint(Object sender, PrintEventArgs ev)
		{
			this.locPrintObject.onEndPrint();
		}
		//
		//	Check operations
		//
		private bool areAndOrLogicsSupported()
		{
			// True when any DI supports logics, when DOs exist and some DO software function
			// selects logics, or when any timer exists. The read, write, difference and password
			// checks all use it.
			bool retVal = false;
			foreach (DI di in this.locDI_ListOf)
			{
				if (di.supportsAndOrLogics)
				{
					retVal = true;
					break;
				}
			}
			if (!retVal)
			{
				if (this.locDO_ListOf.Count > 0)
				{
					foreach (DO_SoftwareFunction loFun in this.locDO_SwFunctions)
					{
						if (loFun.selectsAndOrLogics)
						{
							retVal = true;
							break;
						}
					}
				}
			}
			if (!retVal)
			{
				if (this.locTimer_ListOf.Count > 0)
				{
					retVal = true;
				}
			}
			return retVal;
		}
		/// <summary>
		/// True when some AI or AO software function supports curves and the matching I/O list has
		/// entries.
		/// </summary>
		private bool areCurveSupported()
		{
			bool retVal = false;
			if (this.locAI_ListOf.Count > 0)
			{
				foreach (AI_SoftwareFunction loFun in this.locAI_SwFunctions)
				{
					if (loFun.supportsCurve)
					{
						retVal = true;
						break;
					}
				}
			}
			if (!retVal)
			{
				if (this.locAO_ListOf.Count > 0)
				{
					foreach (AO_SoftwareFunction loFun in this.locAO_SwFunctions)
					{
						if (loFun.supportsCurve)
						{
							retVal = true;
							break;
						}
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Any log means archives are part of the flash image.
		/// </summary>
		private bool areArchivesSupported()
		{
			return (this.locLogs.Count > 0);
		}
		/// <summary>
		/// checkHigherPasswordLevel
		/// </summary>
		/// <param name="level">higher level</param>
		/// <param name="onlyModified">operate only on modified parameters</param>
		public void checkHigherPasswordLevel(ref ProtectionLevel level, bool onlyModified)
		{
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// Only raises level, to Installer, when logics, curves or archives exist; a higher
			// level passed in is kept.
			if (areAndOrLogicsSupported())
			{
				if (level < ProtectionLevel.Installer)
					level = ProtectionLevel.Installer;
			}
			if (this.areCurveSupported())
			{
				if (level < ProtectionLevel.Installer)
					level = ProtectionLevel.Installer;
			}
			if (areArchivesSupported())
			{
				if (level < ProtectionLevel.Installer)
					level = ProtectionLevel.Installer;
			}
		}
		/// <summary>
		/// getDifferences
		/// </summary>
		/// <param name="devConf">the other device configuration</param>
		/// <param name="languages">localized texts</param>
		/// <param name="differences">the list of the differences</param>
		public void getDifferences(DeviceConfiguration devConf, Languages languages,
			ListWithClose<DataReadWriteDifference> differences)
		{
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			if (devConf == null)
			{
				Logger.LogError("devConf is null");
				return;
			}
			if (differences == null)
			{
				Logger.LogError("differences is null");
				return;
			}
			//
			if (areAndOrLogicsSupported())
			{
				String andOrLog = languages.getMessage("DifferencesForm", "AndOrLogic");
				//
				foreach (DI di in this.DI_ListOf)
				{
					if(((IEditableItem)di.logics).isDifferent())
					{
						// Each differing logic, curve or log adds one entry that carries only a
						// label, with empty value strings.
						DataReadWriteDifference dif = new DataReadWriteDifference(
							di.ToString() + ": " + andOrLog, "", "");
						differences.Add(dif);
					}
				}
				foreach (DO lDO in this.DO_ListOf)
				{
					if (((IEditableItem)lDO.logics).isDifferent())
					{
						DataReadWriteDifference dif = new DataReadWriteDifference(
							lDO.ToString() + ": " + andOrLog, "", "");
						differences.Add(dif);
					}
				}
				foreach (Timer tmr in this.Timer_ListOf)
				{
					foreach (TIMER_condition cond in tmr.conditions)
					{
						if (((IEditableItem)cond.logics).isDifferent())
						{
							String condLabel = languages.getMessage("MainForm",
								cond.logics.messageKey);
							DataReadWriteDifference dif = new DataReadWriteDifference(
								tmr.ToString() + ": " + andOrLog + " (" + condLabel + ")", "", "");
							differences.Add(dif);
						}
					}
				}
			}
			//
			if (areCurveSupported())
			{
				String cur = languages.getMessage("DifferencesForm", "Curve");
				//
				foreach (AI ai in this.AI_ListOf)
				{
					if(((IEditableItem)ai.curves).isDifferent())
					{
						DataReadWriteDifference dif = new DataReadWriteDifference(
							ai.ToString() + ": " + cur , "", "");
						differences.Add(dif);
					}
				}
				foreach (AO ao in this.AO_ListOf)
				{
					if (((IEditableItem)ao.curves).isDifferent())
					{
						DataReadWriteDifference dif = new DataReadWriteDifference(
							ao.ToString() + ": " + cur, "", "");
						differences.Add(dif);
					}
				}
			}
			//
			if (areArchivesSupported())
			{
				foreach (Log log in this.logs)
				{
					if (((IEditableItem)log).isDifferent())
					{
						DataReadWriteDifference dif = new DataReadWriteDifference(
							log.localizedDescription, "", "");
						differences.Add(dif);
					}
				}
			}
		}
		/// <summary>
		/// readFromDevice
		/// </summary>
		/// <param name="onlyModified">read only modified parameters</param>
		/// <param name="messagekey">title key for progress bar</param>
		/// <param name="commWrapper">communication wrapper</param>
		/// <param name="devConf">the DeviceConfiguration object</param>
		/// <param name="progressCallback">progress bar callback</param>
		/// <param name="passwordCallback">password callback</param>
		/// <param name="errorMessages">error list</param>
		/// <param name="languages">localized texts</param>
		/// <param name="auxObject">auxiliary object to get or return data</param>
		/// <returns>operation result</returns>
		public IDataReadWriteResult readFromDevice(bool onlyModified, String messagekey,
			CommWrapper commWrapper, DeviceConfiguration devConf,
			ProgressDelegate progressCallback,
			CommWrapper.AskForStringPassword passwordCallback,
			ErrorUtil errorMessages, Languages languages, ref Object auxObject)
		{
			// No auxiliary object used/returned
			auxObject = null;
			// Reads the flash configuration image and rebuilds every device-side logic, curve and
			// log from it. Nothing is read when no such feature exists, or when onlyModified is
			// set and no edit value differs.
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return IDataReadWriteResult.error;
			}
			if (commWrapper == null)
			{
				Logger.LogError("commWrapper is null");
				return IDataReadWriteResult.error;
			}
			IDataReadWriteResult retVal = IDataReadWriteResult.ok;
			//
			//  Normal parameters
			//
			bool proceed = false;
			//
			// And or logics
			//
			if (!proceed && this.areAndOrLogicsSupported())
			{
				// Without onlyModified, any supported feature triggers the read; with it, the
				// first differing item does.
				if (!onlyModified)
				{
					proceed = true;
				}
				else
				{
					// DIs
					foreach(DI di in this.locDI_ListOf)
					{
						if (((IEditableItem)di.logics).isDifferent())
						{
							proceed = true;
							break;
						}
					}
					// DOs
					if (!proceed)
					{
						foreach (DO lDO in this.locDO_ListOf)
						{
							if (((IEditableItem)lDO.logics).isDifferent())
							{
								proceed = true;
								break;
							}
						}
					}
					// Timers
					if (!proceed)
					{
						foreach (Timer timer in this.locTimer_ListOf)
						{
							foreach (TIMER_condition cond in timer.conditions)
							{
								if (((IEditableItem)cond.logics).isDifferent())
								{
									proceed = true;
									break;
								}
							}
							if (proceed)
								break;
						}
					}
				}
			}
			//
			// Curves
			//
			if (!proceed && this.areCurveSupported())
			{
				if (!onlyModified)
				{
					proceed = true;
				}
				else
				{
					// AIs
					foreach(AI ai in this.locAI_ListOf)
					{
						if (((IEditableItem)ai.curves).isDifferent())
						{
							proceed = true;
							break;
						}
					}
					// AOs
					if (!proceed)
					{
						foreach (AO ao in this.locAO_ListOf)
						{
							if (((IEditableItem)ao.curves).isDifferent())
							{
								proceed = true;
								break;
							}
						}
					}
				}
			}
			//
			// Archives directly
			//
			if (!proceed && this.areArchivesSupported())
			{
				if (!onlyModified)
				{
					proceed = true;
				}
				else
				{
					// Standard archive
					foreach (Log log in this.locLogs)
					{
						if (((IEditableItem)log).isDifferent())
						{
							proceed = true;
							break;
						}
					}
				}
			}
			//
			//  Any normal parameter to read?
			//
			if (!proceed)
				return retVal;
			//
			//  Reset existing data
			//
			//  And or logics
			foreach (DI item in this.locDI_ListOf)
			{
				((IValue)item.logics.onDevice).setToDefaultValue(this);
			}
			// Device-side copies (DI logics just above) are reset to defaults first, so items
			// absent from the image end up at their defaults.
			foreach (DO item in this.locDO_ListOf)
			{
				((IValue)item.logics.onDevice).setToDefaultValue(this);
			}
			foreach (Timer item in this.locTimer_ListOf)
			{
				foreach(TIMER_condition cond in item.conditions)
				{
					((IValue)cond.logics.onDevice).setToDefaultValue(this);
				}
			}
			// Curves
			foreach (AI item in this.locAI_ListOf)
			{
				((IValue)item.curves.onDevice).setToDefaultValue(this);
			}
			foreach (AO item in this.locAO_ListOf)
			{
				((IValue)item.curves.onDevice).setToDefaultValue(this);
			}
			// Archives
			foreach (Log item in this.locLogs)
			{
				item.initDeviceAsDefault();
			}
			//
			//	Read Flash
			//
			proceed = true;
			// Up to 10 attempts. A communication failure sets proceed and retries after a
			// one-second pause; format errors end the loop at once.
			int attempt = 0;
			while (proceed && attempt < 10)
			{
				attempt++;
				proceed = false;
				// show
				if (progressCallback != null)
					progressCallback(ProgressAction.show, messagekey, 0, 10, 0);
				if (progressCallback != null)
				{
					if (progressCallback(ProgressAction.update, null, 0, 0, 1))
					{
						retVal = IDataReadWriteResult.abort;
						break;
					}
				}
				//
				if(attempt > 1)
				{
					Thread.Sleep(1000);
				}
				//
				List<Byte> image = new List<byte>();
				UInt32 totSizeIndx = 0;
				UInt32 sizeIndx = 0;
				List<UInt16> readData = new List<ushort>();
				List<UInt16> writeData = new List<ushort>();
				// The byte offset to read is written as two registers, low word first, to the
				// address register; data are then read from the data register.
				writeData.Add((UInt16)(totSizeIndx & 0xFFFF));
				writeData.Add((UInt16)(totSizeIndx >> 16));
				// The first request reads 64 registers, which is the 128-byte header at offset 0.
				if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback,
					(UInt16)this.locFlashConfAddressRegister, 2, writeData,
					(UInt16)this.locFlashConfDataRegister, 64, readData, 
					3) != CommRetVal.ok)
				{
					// error: retry
					proceed = true;
					continue;
				}
				//
				//  Header
				//
				for (int i = 0; i < 64; i++)
				{
					// Each register yields its low byte, then its high byte.
					image.Add((byte)(readData[i] & 0xFF));
					image.Add((byte)(readData[i] >> 8));
				}
				int byteCur = 0;
				// Recomputes the header checksum exactly as writeToDevice does. A mismatch stops
				// reading and leaves the device copies at their defaults.
				for (int i = 0; i < CONF_OFF_CRC; i++)
				{
					byteCur += image[i];
				}
				byteCur ^= (0xFFFF);
				if (BinaryUtil.getUnsignedLong(image, CONF_OFF_CRC, locFlashBigEndian) != byteCur)
				{
					// error
					break;
				}
				totSizeIndx = 128;
				sizeIndx = 128;
				// Total image size, header and trailer included. Below 132 bytes (header plus
				// trailer) or above Int32.MaxValue it is an error.
				UInt32 curTot = (UInt32)BinaryUtil.getUnsignedLong(image, CONF_OFF_SIZE, this.locFlashBigEndian);
				if (curTot < (UInt32)(CONF_HEADER_SIZE + 4) || curTot > (UInt32)Int32.MaxValue)
				{
					// error
					retVal = IDataReadWriteResult.error;
					break;
				}
				UInt32 curSizeIndx = curTot - sizeIndx;
				if (progressCallback != null)
					progressCallback(ProgressAction.show, messagekey, 0, (int)curTot, 0);
				while (curSizeIndx > 0)
				{
					UInt32 curSize;
					bool exitByte = false;
					// Chunks are at most FlashMaxRegsForData bytes, and an odd last chunk reads
					// one extra byte and drops it. A total of 301 with chunks of 64 leaves 173
					// bytes after the header, read as 64, 64 and 45 (46 requested).
					if (curSizeIndx > this.locFlashConfNumberOfDataBytes)
						curSize = (UInt32)this.locFlashConfNumberOfDataBytes;
					else
					{
						curSize = curSizeIndx;
						if ((curSize & 1) != 0)
						{
							curSize++;
							exitByte = true;
						}
					}
				
					if (progressCallback != null)
					{
						// A cancel from the progress callback returns abort right away.
						if (progressCallback(ProgressAction.update, null, 0, 0, (int)sizeIndx + (int)curSize))
							return IDataReadWriteResult.abort;
					}
					writeData = new List<ushort>();
					writeData.Add((UInt16)(totSizeIndx & 0xFFFF));
					writeData.Add((UInt16)(totSizeIndx >> 16));
					if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback,
						(UInt16)this.locFlashConfAddressRegister, 2, writeData,
						(UInt16)this.locFlashConfDataRegister, (UInt16)(curSize >> 1),
						readData, 3) != CommRetVal.ok)
					{
						// A failed chunk discards this attempt and starts over from the header.
						proceed = true;
						// error
						break;
					}
					for (int i = 0; i < curSize >> 1; i++)
					{
						image.Add((byte)(readData[i] & 0xFF));
						image.Add((byte)(readData[i] >> 8));
					}
					if (exitByte)
					{
						// Drops the padding byte, so the image length matches the bytes counted.
						image.RemoveAt(image.Count - 1);
						// adjust
						curSize--;
					}
					totSizeIndx += curSize;
					sizeIndx += curSize;
					curSizeIndx = curTot - sizeIndx;
				}
				if (progressCallback != null)
					progressCallback(ProgressAction.hide, null, 0, 0, 0);
				// next
				if(!proceed)
				{
					// Check trailer
					if (image[(int)curTot - 4] != 0x00)
					{
						retVal = IDataReadWriteResult.error;
						break;
					}
					// Together with the zero check before it, these checks require the last four
					// bytes to match the trailer that writeToDevice appends; otherwise the image
					// is rejected as an error.
					if (image[(int)curTot - 3] != 0xFF)
					{
						retVal = IDataReadWriteResult.error;
						break;
					}
					if (image[(int)curTot - 2] != 0xAA)
					{
						retVal = IDataReadWriteResult.error;
						break;
					}
					if (image[(int)curTot - 1] != 0x55)
					{
						retVal = IDataReadWriteResult.error;
						break;
					}
					//
					int curVal = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_CURVE_PNT, this.locFlashBigEndian);
					// Sections are found from their header offsets and sizes. The decoders take
					// both by ref, and each loop ends only when its decoder has used up the size.
					int curSz = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_CURVE_SIZE, this.locFlashBigEndian);

					while (curSz > 0)
					{
						Curve curve = new Curve(CurveResourceType.AI);
						Byte index = 0;
						curve.fromBynary(image, ref curVal, ref curSz, this.locFlashConfigurationMode,
							this.locFlashBigEndian, out index, devConf.charSets,
							this.locConfigurableUnits, languages.getSelectedLanguageName(),
							errorMessages, languages);
						// Index 0xFF marks a curve entry not tied to a resource; it is skipped.
						if (index == 0xFF)
							continue;
						// A curve is copied into the device copy of the AI or AO whose internal
						// index matches, then the units are updated.
						switch (curve.resType)
						{
							case CurveResourceType.AI:
								foreach (AI ai in this.locAI_ListOf)
								{
									if (ai.internalIndex == index)
									{
										((IManage<Curve>)curve).copyTo(ai.curves.onDevice);
										ai.updateCurveOriginalUnit(true);
										ai.updateCurveConvertedUnit(true);
										break;
									}
								}
								break;
							case CurveResourceType.AO:
								foreach (AO ao in this.locAO_ListOf)
								{
									if (ao.internalIndex == index)
									{
										((IManage<Curve>)curve).copyTo(ao.curves.onDevice);
										ao.updateCurveConvertedUnit(true);
										ao.updateCurveOriginalUnit(true);
										break;
									}
								}
								break;
						}
					}
					// Logics
					curVal = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_LOGIC_PNT, this.locFlashBigEndian);
					int logSz = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_LOGIC_SIZE, this.locFlashBigEndian);
					while (logSz > 0)
					{
						AndOrLogic logic = new AndOrLogic();
						int fakeResType = 0;
						int fakeIndex = 0;
						logic.fromBynary(image, ref curVal, ref logSz, this.locFlashBigEndian,
							out fakeResType, out fakeIndex, this);
						// Resource codes match those writeToDevice uses: 0x0800 DI, 0x0000 DO,
						// 0x2800 timer start (condition 0), 0x3000 timer reset (condition 1).
						// Unknown codes are ignored.
						switch (fakeResType)
						{
							case 0x0800:	// DI
								foreach (DI di in this.locDI_ListOf)
								{
									if (di.internalIndex == fakeIndex)
									{
										((IManage<AndOrLogic>)logic).copyTo(di.logics.onDevice);
										break;
									}
								}
								break;
							case 0x0000:	// DO
								foreach (DO lDO in this.locDO_ListOf)
								{
									if (lDO.internalIndex == fakeIndex)
									{
										((IManage<AndOrLogic>)logic).copyTo(lDO.logics.onDevice);
										break;
									}
								}
								break;
							case 0x2800:	// Timer start
								foreach(Timer tmr in this.locTimer_ListOf)
								{
									if (tmr.internalIndex == fakeIndex)
									{
										TIMER_condition cond = tmr.conditions[0];
										((IManage<AndOrLogic>)logic).copyTo(cond.logics.onDevice);
										break;
									}
								}
								break;
							case 0x3000:	// Timer reset
								foreach (Timer tmr in this.locTimer_ListOf)
								{
									if (tmr.internalIndex == fakeIndex)
									{
										TIMER_condition cond = tmr.conditions[1];
										((IManage<AndOrLogic>)logic).copyTo(cond.logics.onDevice);
										break;
									}
								}
								break;
						}
					}
					// Events / Trends
					if (this.logs.Count > 0)
					{
						// logs[0], logs[1] and logs[2] map to the event, trend and trigger
						// sections, each read only when that log exists.
						curVal = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_EVENT_PNT, 
							this.locFlashBigEndian);
						curSz = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_EVENT_SIZE, 
							this.locFlashBigEndian);
						this.logs[0].fromBynary(image, ref curVal, ref curSz, this.locFlashBigEndian);
					}
					if (this.logs.Count > 1)
					{
						curVal = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_TREND_PNT, 
							this.locFlashBigEndian);
						curSz = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_TREND_SIZE, 
							this.locFlashBigEndian);
						this.logs[1].fromBynary(image, ref curVal, ref curSz, this.locFlashBigEndian);
					}
					// Triggers
					if (this.logs.Count > 2)
					{
						curVal = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_TRIGGER_PNT, 
							this.locFlashBigEndian);
						curSz = (int)BinaryUtil.getUnsignedLong(image, CONF_OFF_TRIGGER_SIZE, 
							this.locFlashBigEndian);
						this.logs[2].fromBynary(image, ref curVal, ref curSz, this.locFlashBigEndian);
					}
				}
			}
			// every attempt failed
			if (proceed)
				retVal = IDataReadWriteResult.error;
			// proceed still true means every attempt failed in communication, which is reported as
			// an error.
			if (progressCallback != null)
				progressCallback(ProgressAction.hide, null, 0, 0, 0);
			return retVal;
		}
		/// <summary>
		/// writeToDevice
		/// </summary>
		/// <param name="onlyModified">write only modified parameters</param>
		/// <param name="messagekey">title key for progress bar</param>
		/// <param name="commWrapper">communication wrapper</param>
		/// <param name="devConf">the DeviceConfiguration object</param>
		/// <param name="progressCallback">progress bar callback</param>
		/// <param name="passwordCallback">password callback</param>
		/// <param name="errorMessages">error list</param>
		/// <param name="languages">localized texts</param>
		/// <param name="auxObject">auxiliary object to get or return data</param>
		/// <returns>operation result</returns>
		public IDataReadWriteResult writeToDevice(bool onlyModified, String messagekey,
			CommWrapper commWrapper, DeviceConfiguration devConf,
			ProgressDelegate progressCallback,
			CommWrapper.AskForStringPassword passwordCallback,
			ErrorUtil errorMessages, Languages languages, ref Object auxObject)
		{
			// No auxiliary object used/returned
			auxObject = null;
			// Builds the flash image from the edit values, then erases, writes and closes the
			// configuration flash. Returns ok without communicating when no feature exists, or
			// when onlyModified is set and nothing differs.
			if (this.locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return IDataReadWriteResult.error;
			}
			IDataReadWriteResult retVal = IDataReadWriteResult.ok;
			//
			bool proceed = false;
			//
			// And or logics
			//
			if (!proceed && this.areAndOrLogicsSupported())
			{
				if (!onlyModified)
				{
					proceed = true;
				}
				else
				{
					// DIs
					foreach (DI di in this.locDI_ListOf)
					{
						if (((IEditableItem)di.logics).isDifferent())
						{
							proceed = true;
							break;
						}
					}
					// DOs
					if (!proceed)
					{
						foreach (DO lDO in this.locDO_ListOf)
						{
							if (((IEditableItem)lDO.logics).isDifferent())
							{
								proceed = true;
								break;
							}
						}
					}
					// Timers
					if (!proceed)
					{
						foreach (Timer timer in this.locTimer_ListOf)
						{
							foreach (TIMER_condition cond in timer.conditions)
							{
								if (((IEditableItem)cond.logics).isDifferent())
								{
									proceed = true;
									break;
								}
							}
							if (proceed)
								break;
						}
					}
				}
			}
			//
			// Curves
			//
			if (!proceed && this.areCurveSupported())
			{
				if (!onlyModified)
				{
					proceed = true;
				}
				else
				{
					// AIs
					foreach (AI ai in this.locAI_ListOf)
					{
						if (((IEditableItem)ai.curves).isDifferent())
						{
							proceed = true;
							break;
						}
					}
					// AOs
					if (!proceed)
					{
						foreach (AO ao in this.locAO_ListOf)
						{
							if (((IEditableItem)ao.curves).isDifferent())
							{
								proceed = true;
								break;
							}
						}
					}
				}
			}
			//
			// Archives directly
			//
			if (!proceed && this.areArchivesSupported())
			{
				if (!onlyModified)
				{
					proceed = true;
				}
				else
				{
					// Standard archive
					foreach (Log log in this.locLogs)
					{
						if (((IEditableItem)log).isDifferent())
						{
							proceed = true;
							break;
						}
					}
				}
			}
			//
			//  Anything to write?
			//
			if (!proceed)
				return retVal;
			// commWrapper and the passed configuration's commands are checked only once something
			// is to be written.
			if (commWrapper == null)
			{
				Logger.LogError("commWrapper is null");
				return IDataReadWriteResult.error;
			}
			if (devConf.flashCommandErase < 0)
			{
				Logger.LogError("flashCommandErase not valid");
				return IDataReadWriteResult.error;
			}
			if (devConf.flashCommandWrite < 0)
			{
				Logger.LogError("flashCommandWrite not valid");
				return IDataReadWriteResult.error;
			}
			if (devConf.flashCommandExit < 0)
			{
				Logger.LogError("flashCommandExit not valid");
				return IDataReadWriteResult.error;
			}
			//
			//  Normal parameters
			//
			List<byte> buffer = new List<byte>();
			// Each section is encoded separately so its offset and size can be put in the header.
			List<byte> logicData = new List<byte>();
			List<byte> curveData = new List<byte>();
			List<byte> eventData = new List<byte>();
			List<byte> trendData = new List<byte>();
			List<byte> triggerData = new List<byte>();
			//
			int maxSize = CONF_HEADER_SIZE;
			//
			// Curves
			//
			foreach (AI ai in this.locAI_ListOf)
			{
				// maxSize counts the header plus the sections so far. With a positive
				// FlashMaxSize, an item that would overflow stops the rest of its list, but later
				// lists are still tried.
				if (ai.supportsCurve)
				{
					Curve curve = ai.curves.onEdit;
					if (curve.numPoints > 0)
					{
						List<byte> curvBuffer = curve.toBynary(this.locFlashConfigurationMode,
							this.locFlashBigEndian, (byte)ai.internalIndex,
							devConf.charSets, languages.getSelectedLanguageName(),
							errorMessages, languages);
						if (devConf.flashConfMaxSize > 0)
						{
							if ((maxSize + curvBuffer.Count) > devConf.flashConfMaxSize)
								break;
						}
						maxSize += curvBuffer.Count;
						curveData.AddRange(curvBuffer);
					}
				}
			}
			//
			foreach (AO ao in this.locAO_ListOf)
			{
				if (ao.supportsCurve)
				{
					Curve curve = ao.curves.onEdit;
					if (curve.numPoints > 0)
					{
						List<byte> curvBuffer = curve.toBynary(this.locFlashConfigurationMode,
							this.locFlashBigEndian, (byte)ao.internalIndex,
							devConf.charSets, languages.getSelectedLanguageName(),
							errorMessages, languages);
						if (devConf.flashConfMaxSize > 0)
						{
							if ((maxSize + curvBuffer.Count) > devConf.flashConfMaxSize)
								break;
						}
						maxSize += curvBuffer.Count;
						curveData.AddRange(curvBuffer);
					}
				}
			}
			//
			// And or logics
			//
			// DIs
			foreach (DI di in this.locDI_ListOf)
			{
				if (di.supportsAndOrLogics)
				{
					AndOrLogic logic = di.logics.onEdit;
					if (logic.Count > 0)
					{
						List<byte> logBuffer = logic.toBynary(this.locFlashBigEndian,
							0x0800, di.internalIndex);
						if (devConf.flashConfMaxSize > 0)
						{
							if ((maxSize + logBuffer.Count) > devConf.flashConfMaxSize)
								break;
						}
						maxSize += logBuffer.Count;
						logicData.AddRange(logBuffer);
					}
				}
			}
			// DOs
			foreach (DO lDO in this.locDO_ListOf)
			{
				AndOrLogic logic = lDO.logics.onEdit;
				if (logic.Count > 0)
				{
					List<byte> logBuffer = logic.toBynary(this.locFlashBigEndian,
						0x0000, lDO.internalIndex);
					if (devConf.flashConfMaxSize > 0)
					{
						if ((maxSize + logBuffer.Count) > devConf.flashConfMaxSize)
							break;
					}
					maxSize += logBuffer.Count;
					logicData.AddRange(logBuffer);
				}
			}
			// Timers
			foreach (Timer tmr in this.locTimer_ListOf)
			{
				for (int i = 0; i < tmr.conditions.Count; i++)
				{
					TIMER_condition cond = tmr.conditions[i];
					// Condition 0 is tagged 0x2800 and later conditions 0x3000. An overflow here
					// skips only the remaining conditions of this timer.
					int code = 0x2800;
					if (i > 0)
						code = 0x3000;
					AndOrLogic logic = cond.logics.onEdit;
					if (logic.Count > 0)
					{
						List<byte> logBuffer = logic.toBynary(this.locFlashBigEndian,
							code, tmr.internalIndex);
						if (devConf.flashConfMaxSize > 0)
						{
							if ((maxSize + logBuffer.Count) > devConf.flashConfMaxSize)
								break;
						}
						maxSize += logBuffer.Count;
						logicData.AddRange(logBuffer);
					}
				}
			}
			//
			// Events
			//
			if (this.logs.Count > 0)
			{
				// Event, trend and trigger data are each all-or-nothing: a section is left out
				// when it would exceed FlashMaxSize.
				List<byte> logBuffer = this.logs[0].toBynary(this.locFlashBigEndian);
				if (devConf.flashConfMaxSize <= 0 ||
					((maxSize + logBuffer.Count) <= devConf.flashConfMaxSize))
				{
					maxSize += logBuffer.Count;
					eventData.AddRange(logBuffer);
				}
			}
			//
			// Trends
			//
			if (this.logs.Count > 1)
			{
				List<byte> logBuffer = this.logs[1].toBynary(this.locFlashBigEndian);
				if (devConf.flashConfMaxSize <= 0 ||
					((maxSize + logBuffer.Count) <= devConf.flashConfMaxSize))
				{
					maxSize += logBuffer.Count;
					trendData.AddRange(logBuffer);
				}
			}
			//
			// Triggers
			//
			if (this.logs.Count > 2)
			{
				List<byte> logBuffer = this.logs[2].toBynary(this.locFlashBigEndian);
				if (devConf.flashConfMaxSize <= 0 ||
					((maxSize + logBuffer.Count) <= devConf.flashConfMaxSize))
				{
					maxSize += logBuffer.Count;
					triggerData.AddRange(logBuffer);
				}
			}
			//
			if(maxSize > CONF_HEADER_SIZE)
			{
				// Curves of 40 bytes, logics of 20 and events of 10, with no trends or triggers,
				// give 128+70 = 198; the 4-byte trailer makes 202. The offsets become curves 128,
				// logics 168, events 188, and trends and triggers 198. With no data at all the
				// buffer stays empty.
				maxSize += 4;
				//
				int logPnt = CONF_HEADER_SIZE;
				List<byte> header = ListOfByteUtil.createEmpty(CONF_HEADER_SIZE);
				BinaryUtil.setUnsignedLong(maxSize, header, CONF_OFF_SIZE, this.locFlashBigEndian);
				//
				BinaryUtil.setUnsignedLong(logPnt, header, CONF_OFF_CURVE_PNT, this.locFlashBigEndian);
				BinaryUtil.setUnsignedLong(curveData.Count, header, CONF_OFF_CURVE_SIZE, this.locFlashBigEndian);
				//
				int curPnt = logPnt + curveData.Count;
				BinaryUtil.setUnsignedLong(curPnt, header, CONF_OFF_LOGIC_PNT, this.locFlashBigEndian);
				BinaryUtil.setUnsignedLong(logicData.Count, header, CONF_OFF_LOGIC_SIZE, this.locFlashBigEndian);
				int curMax = curPnt + logicData.Count;
				BinaryUtil.setUnsignedLong(curMax, header, CONF_OFF_EVENT_PNT, this.locFlashBigEndian);
				BinaryUtil.setUnsignedLong(eventData.Count, header, CONF_OFF_EVENT_SIZE, this.locFlashBigEndian);
				int curTrg = curMax + eventData.Count;
				BinaryUtil.setUnsignedLong(curTrg, header, CONF_OFF_TREND_PNT, this.locFlashBigEndian);
				BinaryUtil.setUnsignedLong(trendData.Count, header, CONF_OFF_TREND_SIZE, this.locFlashBigEndian);
				BinaryUtil.setUnsignedLong(curTrg + trendData.Count, header, CONF_OFF_TRIGGER_PNT, this.locFlashBigEndian);
				BinaryUtil.setUnsignedLong(triggerData.Count, header, CONF_OFF_TRIGGER_SIZE, this.locFlashBigEndian);
				//
				int byteCheck = 0;
				// Same checksum that readFromDevice verifies: the sum of bytes 0 to 123, XOR
				// 0xFFFF.
				for (int i = 0; i < CONF_OFF_CRC; i++)
				{
					byteCheck += header[i];
				}
				byteCheck ^= 0xFFFF;
				BinaryUtil.setUnsignedLong(byteCheck, header, CONF_OFF_CRC, this.locFlashBigEndian);
				//
				buffer.AddRange(header);
				buffer.AddRange(curveData);
				buffer.AddRange(logicData);
				buffer.AddRange(eventData);
				buffer.AddRange(trendData);
				buffer.AddRange(triggerData);
				// Four-byte trailer that readFromDevice checks at the end of the image.
				buffer.Add(0x00);
				buffer.Add(0xFF);
				buffer.Add(0xAA);
				buffer.Add(0x55);
			}
			//
			//	Write Flash
			//
			if (progressCallback != null)
				progressCallback(ProgressAction.show, messagekey, 0, maxSize, 0);
			if (progressCallback != null)
			{
				if (progressCallback(ProgressAction.update, null, 0, 0, 1))
					retVal = IDataReadWriteResult.abort;
			}
			if (retVal == IDataReadWriteResult.ok)
			{
				// Erase uses this object's configuration registers with the erase command, delay
				// and completed value of devConf.
				if (commWrapper.flashErase(0, 0,
					this.locFlashConfCommandRegister, devConf.flashCommandErase, devConf.flashEraseDelayMs,
					this.locFlashConfStatusRegister, this.locFlashConfSequenceAnswerRegister,
					this.locFlashConfSequenceStatusRegister, devConf.sequenceStatusCompleted,
					3) != CommRetVal.ok)
				{
					retVal = IDataReadWriteResult.error;
				}
			}
			if (retVal == IDataReadWriteResult.ok)
			{
				bool forceExit = false;
				// A write failure returns error, or abort when flashWrite set forceExit.
				if (commWrapper.flashWrite(ref forceExit, 
					progressCallback, messagekey,
					buffer, 0, 0,
					this.locFlashConfAddressRegister,
					this.locFlashConfCommandRegister,
					devConf.flashCommandWrite, 
					devConf.flashProgDelayMs,
					this.locFlashConfNumberOfDataBytes,
					this.locFlashConfSequenceAnswerRegister,
					this.locFlashConfSequenceStatusRegister,
					devConf.sequenceStatusCompleted, 3) != CommRetVal.ok)
				{
					retVal = IDataReadWriteResult.error;
					if (forceExit)
						retVal = IDataReadWriteResult.abort;
				}
			}
			// Exit is sent even after a failed or aborted step; its own failure also makes the
			// result an error.
			if (commWrapper.flashExit(this.locFlashConfCommandRegister, devConf.flashCommandExit,
				this.locFlashConfStatusRegister, this.locFlashConfSequenceAnswerRegister,
				this.locFlashConfSequenceStatusRegister,
				devConf.sequenceStatusCompleted, 3) != CommRetVal.ok)
			{
				retVal = IDataReadWriteResult.error;
			}
			// One-second pause before the progress bar is hidden.
			Thread.Sleep(1000);
			if (progressCallback != null)
				progressCallback(ProgressAction.hide, null, 0, 0, 0);
			//
			return retVal;
		}
	}
}
