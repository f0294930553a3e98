using System;
using System.Xml;
using System.Windows.Forms;

namespace BoardPrg4.GenericBiz
{

	/// <summary> Object to manage specific settings of the application </summary>
	public class SpecificSettings : Settings
	{

		/// <summary> Constant values referring settings sections node tags </summary>
		public const string NODE_CONFIGURATION = "Configuration";
		public const string NODE_USERDATA = "UserData";
		public const string NODE_POSANDSIZE = "PositionAndSize";

		/// <summary> Root node of configuration settings document  </summary>
		private XmlNode configurationNode;
		/// <summary> Root node of user data settings document  </summary>
		private XmlNode userData;
		/// <summary> Root node of the POs and size settings document  </summary>
		private XmlNode posAndSize;

		/// <summary> choice infos </summary>
		public static string[] choiceKeys = new string[] 
 		{
			KEY_CONFIRM_IMPORT,
			KEY_CONFIRM_COPY,
			KEY_CONFIRM_DEFAULT,
			KEY_CONFIRM_DEFAULT_OPTIONS,
			KEY_CONFIRM_UPDATE_PC_DEVICE,
			KEY_CONFIRM_WRITE_CONF,
			KEY_CONFIRM_WRITE_DIFF,
			KEY_CONFIRM_SYNC_CLOCK,
			KEY_CONFIRM_WRITE_LANGUAGE
		};

		#region Constants

		//-------- CONFIGURATION Values -------------

		// enhanced
		/// <summary>Constant value referring enhanced features code setting key</summary>
		public const string KEY_CONFDATA_ENHANCEDCODE = "EnhancedFeaturesCode";
		/// <summary>Constant value referring enhanced features code setting default value</summary>
		public const string DEF_CONFDATA_ENHANCEDCODE = "Missing";

		/// <summary>Constant value referring confirm code setting key</summary>
		public const string KEY_CONFDATA_HW_ID_CONFIRM_CODE = "ConfirmCode";
		/// <summary>Constant value referring confirm code features code setting default value</summary>
		public const string DEF_CONFDATA_HW_ID_CONFIRM_CODE = "Missing";

		/// <summary>Constant value referring update site features code setting key</summary>
		public const string KEY_CONFDATA_UPDATESITE = "UpdateSite";
		/// <summary>Constant value referring update site features code features code setting default value</summary>
		public const string DEF_CONFDATA_UPDATESITE = "download.example";

		// PRIVENO mode
		/// <summary>Constant value referring PRIVENO mode setting key</summary>
		public const string KEY_CONFDATA_SICESMODE = "PrivenoMode";
		/// <summary>Constant value referring PRIVENO mode setting default value</summary>
		public const string DEF_CONFDATA_SICESMODE = "0";

		// non empty if we must use the last option values
		/// <summary>Constant value referring forget my choices setting key</summary>
		public const string KEY_CONFDATA_FORGET_MY_CHOICES = "ForgetMyChoices";

		// non empty to hide product codes
		public const string KEY_CONFDATA_HIDE_PRODUCT_CODES = "HideProductCodes";

		// non empty to force the old visual style
		public const string KEY_CONFDATA_USE_OLD_VISUAL_STYLE = "UseOldVisualStyle";

		// non empty to show connection buttons in the main window
		public const string KEY_CONFDATA_SHOW_CONNECT_BUTTONS = "ShowConnectButtons";

		// non empty to show the "Default" button in the main window
		public const string KEY_CONFDATA_SHOW_DEFAULT_BUTTON = "ShowDefaultButton";

		// non empty to show bit parameters values in hexa in the main window
		public const string KEY_CONFDATA_SHOW_BITPARAMS_IN_HEX = "ShowBitParamsInHex";

		// non empty to show hidden settings like communication options
		public const string KEY_CONFDATA_EXPERT_MODE = "ExpertMode";

		// non empty to select the first available USB controller
		public const string KEY_CONFDATA_AUTO_SELECT_USB = "AutoSelectUsbController";

		// non empty to automatically copy to PC after read
		public const string KEY_CONFDATA_AUTO_COPY_WHEN_READ = "AutoCopyAfterRead";

		//-------- USERDATA Values -------------

		// language
		/// <summary>Constant value referring language setting key</summary>
		public const string KEY_USERDATA_LANGUAGE = "Language";
		/// <summary>Constant value referring language setting default value</summary>
		public const string DEF_USERDATA_LANGUAGE = "1";

		/// <summary>Constant value referring last product name setting key</summary>
		public const string KEY_USERDATA_LAST_PRODUCTNAME = "LastProductName";
		/// <summary>Constant value referring last product name setting default value</summary>
		public const string DEF_USERDATA_LAST_PRODUCTNAME = "";
		/// <summary>Constant value referring last product code setting key</summary>
		public const string KEY_USERDATA_LAST_PRODUCTCODE = "LastProductCode";
		/// <summary>Constant value referring last product code setting default value</summary>
		public const string DEF_USERDATA_LAST_PRODUCTCODE = "";
		/// <summary>Constant value referring last firmware version setting key</summary>
		public const string KEY_USERDATA_LAST_FIRMWARE_VER = "LastFirmwareVer";
		/// <summary>Constant value referring last firmware version setting default value</summary>
		public const string DEF_USERDATA_LAST_FIRMWARE_VER = "1.00";
		/// <summary>Constant value referring last Par file version setting key</summary>
		public const string KEY_USERDATA_LAST_PAR_FILE = "LastParFile";
		/// <summary>Constant value referring last Par file version setting default value</summary>
		public const string DEF_USERDATA_LAST_PAR_FILE = "";
		/// <summary>Constant value referring last Pdf file setting key</summary>
		public const string KEY_USERDATA_LAST_PDF_FILE = "LastPdfFile";
		/// <summary>Constant value referring last Pdf file setting default value</summary>
		public const string DEF_USERDATA_LAST_PDF_FILE = "";
		/// <summary>Constant value referring last Plc file setting key</summary>
		public const string KEY_USERDATA_LAST_PLC_FILE = "LastPlcFile";
		/// <summary>Constant value referring last Plc file setting default value</summary>
		public const string DEF_USERDATA_LAST_PLC_FILE = "";
		/// <summary>Constant value referring last printer settings</summary>
		public const string KEY_USERDATA_LAST_PRINTER_SETTINGS = "LastPrinterSettings";
		/// <summary>Constant value referring last page settings (margins, paper orientation, fit to page)</summary>
		public const string KEY_USERDATA_LAST_PAGE_SETTINGS = "LastPageSettings";

		/// <summary>Constant value referring timeout setting key</summary>
		public const string KEY_USERDATA_TIMEOUT = "Timeout";
		/// <summary>Constant value referring default timeout setting default value</summary>
		public const int DEF_USERDATA_TIMEOUT = 2000;
		/// <summary>Constant value referring retry delay setting key</summary>
		public const string KEY_USERDATA_DELAY = "Delay";
		/// <summary>Constant value referring default retry delay setting default value</summary>
		public const int DEF_USERDATA_DELAY = 5;

		/// <summary>Constant value referring bus address setting key</summary>
		public const string KEY_USERDATA_BUS_ADDRESS = "LastBusAddress";
		/// <summary>Constant value referring bus address setting default value</summary>
		public const byte DEF_USERDATA_BUS_ADDRESS = 1;
		/// <summary>Constant value referring phone setting key</summary>
		public const string KEY_USERDATA_DEST_PHONE = "LastPhone";
		/// <summary>Constant value referring phone setting default value</summary>
		public const string DEF_USERDATA_DEST_PHONE = "";
		/// <summary>Constant value referring IP device mode setting key</summary>
		public const string KEY_USERDATA_DEST_IP_MODE = "LastIPMode";
		/// <summary>Constant value referring IP device mode setting default value</summary>
		public const byte DEF_USERDATA_DEST_IP_MODE = 0;
		/// <summary>Constant value referring IP device address setting key</summary>
		public const string KEY_USERDATA_DEST_IP_ADDRESS = "LastIPAddress";
		/// <summary>Constant value referring IP device address setting default value</summary>
		public const string DEF_USERDATA_DEST_IP_ADDRESS = "192.168.0.1";
		/// <summary>Constant value referring IP device port setting key</summary>
		public const string KEY_USERDATA_DEST_TCP_PORT = "LastTCPPort";
		/// <summary>Constant value referring IP device port setting default value</summary>
		public const int DEF_USERDATA_DEST_TCP_PORT = 502;

		/// <summary>Constant value referring simone host name setting key</summary>
		public const string KEY_USERDATA_SIMONE_NAME = "Simone_HostName";
		/// <summary>Constant value referring simone host name setting default value</summary>
		public const string DEF_USERDATA_SIMONE_NAME = "remote.example";
		/// <summary>Constant value referring simone host port setting key</summary>
		public const string KEY_USERDATA_SIMONE_PORT = "Simone_HostPort";
		/// <summary>Constant value referring simone host port setting default value</summary>
		public const int DEF_USERDATA_SIMONE_PORT = 53052;
		/// <summary>Constant value referring simone user name setting key</summary>
		public const string KEY_USERDATA_SIMONE_USER = "Simone_UserName";
		/// <summary>Constant value referring simone user name setting default value</summary>
		public const string DEF_USERDATA_SIMONE_USER = "";
		/// <summary>Constant value referring simone user password setting key</summary>
		public const string KEY_USERDATA_SIMONE_PWD = "Simone_Password";
		/// <summary>Constant value referring simone user password setting default value</summary>
		public const string DEF_USERDATA_SIMONE_PWD = "";

		// search
		/// <summary>Constant value referring last search setting key</summary>
		public const string KEY_USERDATA_LAST_SEARCH = "LastSearch";
		/// <summary>Constant value referring last search setting default value</summary>
		public const string DEF_USERDATA_LAST_SEARCH = "";

		// dialogs
		public const string KEY_CONFIRM_IMPORT= "ConfirmImport";
		public const string KEY_CONFIRM_COPY = "ConfirmCopyIntoPc";
		public const string KEY_CONFIRM_DEFAULT = "ConfirmDefault";
		public const string KEY_CONFIRM_DEFAULT_OPTIONS = "ConfirmDefaultOptions";
		public const string KEY_CONFIRM_UPDATE_PC_DEVICE= "ConfirmUpdatePcDevice";
		public const string KEY_CONFIRM_WRITE_CONF = "ConfirmWriteConfToDevice";
		public const string KEY_CONFIRM_WRITE_DIFF = "ConfirmWriteDiffToDevice";
		public const string KEY_CONFIRM_SYNC_CLOCK = "ConfirmSyncClock";
		public const string KEY_CONFIRM_WRITE_LANGUAGE = "ConfirmWriteLanguageToDevice";
		
		#endregion

		/// <summary> Constructor </summary>
		public SpecificSettings(string productName): base(productName)
		{
			XmlElement node = null;

			//read for configuration data
			try
			{
				node = (XmlElement)allUsersRootNode.SelectSingleNode(NODE_CONFIGURATION);
			}
			catch (Exception) {
				node = null;
			}
			if (node == null)
			{
				//allocate a new node
				node = allUsersSettingsDocument.CreateElement(string.Empty, NODE_CONFIGURATION, string.Empty);
				allUsersRootNode.AppendChild(node);
			}
			configurationNode = allUsersSettingsDocument.SelectSingleNode("//" + SpecificSettings.SETTING_ELEMENT + "//" + NODE_CONFIGURATION);

			//read for user data
			try
			{
				node = (XmlElement)currentUserRootNode.SelectSingleNode(NODE_USERDATA);
			}
			catch (Exception)
			{
				node = null;
			}
			if (node == null)
			{
				//allocate a new node
				node = currentUserSettingsDocument.CreateElement(string.Empty, NODE_USERDATA, string.Empty);
				currentUserRootNode.AppendChild(node);
			}
			userData = currentUserSettingsDocument.SelectSingleNode("//" + SpecificSettings.SETTING_ELEMENT + "//" + NODE_USERDATA);

			//read for screen infos
			try
			{
				node = (XmlElement)currentUserRootNode.SelectSingleNode(NODE_POSANDSIZE);
			}
			catch (Exception)
			{
				node = null;
			}
			if (node == null)
			{
				//allocate a new node
				node = currentUserSettingsDocument.CreateElement(string.Empty, NODE_POSANDSIZE, string.Empty);
				currentUserRootNode.AppendChild(node);
			}
			posAndSize = currentUserSettingsDocument.SelectSingleNode("//" + SpecificSettings.SETTING_ELEMENT + "//" + NODE_POSANDSIZE);

			
		}

		/// <summary> return the associated base node for the pass section  </summary>
		private XmlNode getBaseNode(BaseElements baseElement)
		{
			XmlNode baseNode = null;
			switch (baseElement)
			{
				case BaseElements.Configuration:
					baseNode = configurationNode;
					break;
				case BaseElements.UserData:
					baseNode = userData;
					break;
				case BaseElements.PositionAndSize:
					baseNode = posAndSize;
					break;
			}
			return baseNode;
		}

		/// <summary> Function gets the setting for the couple (base node, key) if exists, returns the default value and set it in document node </summary>
		public string getSetting(BaseElements baseElement, string key, string defaultValue)
		{
			return Settings.getSetting(getBaseNode(baseElement), key, defaultValue);
		}

		/// <summary> Function sets the setting for the couple (base node, key) </summary>
		public void setSetting(BaseElements baseElement, string key, string value)
		{
			Settings.setSetting(getBaseNode(baseElement), key, value);
		}

		/// <summary> Function loads the configuration to the passed form  </summary>
		public void loadWindowInfos(Form form)
		{
			base.loadWindowsInfos(getBaseNode(BaseElements.PositionAndSize), form);
		}
		
		/// <summary> Function saves the configuration for the passed form  </summary>
		public void saveWindowInfos(Form form)
		{
			base.saveWindowsInfos(getBaseNode(BaseElements.PositionAndSize), form);
		}

		/// <summary> Function loads the SplitContainer pos for the passed key  </summary>
		public void loadSplitContainerPos(SplitContainer splitContainer, string baseKey)
		{
			base.loadSplitContainerPos(getBaseNode(BaseElements.PositionAndSize), splitContainer, baseKey);
		}

		/// <summary> Function saves the SplitContainer pos for the passed key </summary>
		public void saveSplitContainerPos(SplitContainer splitContainer, string baseKey)
		{
			base.saveSplitContainerPos(getBaseNode(BaseElements.PositionAndSize), splitContainer, baseKey);
		}

		/// <summary> Function loads the TreeView expanded nodes for the passed key  </summary>
		public void loadTreeViewExpanded(TreeView treeView, string baseKey)
		{
			base.loadTreeViewInfos(getBaseNode(BaseElements.PositionAndSize), treeView, baseKey);
		}

		/// <summary> Function saves the TreeView expanded nodes for the passed key  </summary>
		public void saveTreeViewExpanded(TreeView treeView, string baseKey)
		{
			base.saveTreeViewExpanded(getBaseNode(BaseElements.PositionAndSize), treeView, baseKey);
		}

		/// <summary> Function loads the DataGridView column widths for the passed key  </summary>
		public void loadDataGridViewColWidths(DataGridView dataGridView, string baseKey)
		{
			base.loadDataGridViewColWidths(getBaseNode(BaseElements.PositionAndSize), dataGridView, baseKey);
		}

		/// <summary> Function saves the DataGridView column widths for the passed key  </summary>
		public void saveDataGridViewColWidths(DataGridView dataGridView, string baseKey)
		{
			base.saveDataGridViewColWidths(getBaseNode(BaseElements.PositionAndSize), dataGridView, baseKey);
		}

		/// <summary> Base nodes of specific settings           </summary>
		public enum BaseElements
		{
			Configuration,
			UserData,
			PositionAndSize
		}
	}
}
