#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

#endregion

namespace BoardPrg4.UI
{
    /// <summary>
    /// Main program.
    /// </summary>
    public partial class MainForm : Form
    {
        private void RealCtor()
        {
            locClosing = false;

            locDisplayOptions = new bool[ 2 ];
            locCommonLanguages = null;

            locDevicesList = null;
            locSelectedDeviceConf = null;

            // common folders at program level
            locDataFoldersPath = new SpecialFolders( "Priveno", "BoardPrg3" ).commonFolder;

            // configuration file
            locSettings = new SpecificSettings( Application.ProductName );

#if !RESTRICTED
            programOptions.readFromFile( locSettings );
#endif
            manageOptions( );

            locSettings.loadWindowInfos( this );
            FormsUtil.checkOnScreen( this );

            locEnhancedFeatures = new EnhancedFeatures( locSettings );

            locLanguages = new Languages( Application.ProductName );
            int numLang = locLanguages.getNumberOfLanguages();
            ToolStripMenuItem[ ] lingue = new ToolStripMenuItem[ numLang ];
            for( int i = 0; i < numLang; i++ )
            {
                ToolStripMenuItem m = new ToolStripMenuItem( );
                m.Name = locLanguages.getLanguageName( i );
                m.Size = new Size( 0xC8, 0x16 );
                m.Text = m.Name;
                if( imageListFlags.Images.ContainsKey( m.Name ) )
                {
                    m.Image = imageListFlags.Images[ m.Name ];
                }
                m.Click += new EventHandler( toolStripMenuFileLang_Click );

                lingue[ i ] = m;
           }
            toolStripMenuFileLang.DropDownItems.AddRange( lingue );

            disableUpdate( );

            // access level
            toolStripComboAccessLevel.Items.Add( "" );
            toolStripComboAccessLevel.Items.Add( "" );
            toolStripComboAccessLevel.Items.Add( "" );
            toolStripComboAccessLevel.Items.Add( "" );
            toolStripComboAccessLevel.Items.Add( "" );

            enableUpdate( );

            // progress bar
            locStatusMessages = new StatusMessages( locLanguages, toolStripStatusInfo );
            locProgressBar = new StatusProgress( toolStripStatusProgressInfo, toolStripStatusProgressValue, toolStripStatusProgressAbort, locLanguages );
            locAsyncTask = new AsyncTasks( timerForTasks );

            // comandi
            locCommands = new UICommands( );
            locCommWrapper = new CommWrapper( );
            locCommWrapper.onServerClosed += onServerClosed;
            locCommWrapper.onCurrentResourceListChanged += onCurrentResourceListChanged;
            locCommWrapper.onCurrentResourceStatusChanged += onCurrentResourceStatusChanged;
            locCommWrapper.onConnectedStatusChanged += onConnectedStatusChanged;
            locCommWrapper.onMessageCountersChanged += onMessageCountersChanged;

            locAllDisplayCategories = new DisplayCategories( );
            locAllDisplayCategories.Add( new DisplayCategory( 0, "Parameters", DisplayCategoryType.CONFIG, tabPageParameters, menuGridManager ) );
            locAllDisplayCategories.Add( new DisplayCategory( 1, "InputsOutputs", DisplayCategoryType.CONFIG, tabPageIO, menuGridManager ) );
            locAllDisplayCategories.Add( new DisplayCategory( 2, "AuxConfigs", DisplayCategoryType.CONFIG, tabPageAuxConf, menuGridManager ) );
            locAllDisplayCategories.Add( new DisplayCategory( 3, "Timers", DisplayCategoryType.CONFIG, tabPageTimers, menuGridManager ) );
            locAllDisplayCategories.Add( new DisplayCategory( 4, "Calendars", DisplayCategoryType.CONFIG, tabPageCalendars, menuGridManager ) );
            locAllDisplayCategories.Add( new DisplayCategory( 5, "Logs", DisplayCategoryType.CONFIG, tabPageLogs, menuGridManager ) );
            locAllDisplayCategories.Add( new DisplayCategory( 6, "Plc", DisplayCategoryType.CONFIG, tabPagePlc, plcManager ) );
            locAllDisplayCategories.Add( new DisplayCategory( 99, "Counters", DisplayCategoryType.COUNTERS, tabPageCounters, menuGridManager ) );
            tabPageParameters.Tag = UICommandType.SHOW_CONFIG_PARAMS;
            tabPageIO.Tag = UICommandType.SHOW_CONFIG_IOs;
            tabPageAuxConf.Tag = UICommandType.SHOW_CONFIG_ALTCONF;
            tabPageTimers.Tag = UICommandType.SHOW_CONFIG_TIMERS;
            tabPageCalendars.Tag = UICommandType.SHOW_CONFIG_CALENDARS;
            tabPageLogs.Tag = UICommandType.SHOW_CONFIG_LOGS;
            tabPagePlc.Tag = UICommandType.SHOW_CONFIG_PLC;
            tabPageCounters.Tag = UICommandType.SHOW_COUNTERS;

            locCurrentCategory = null;
            locLastConfigCategory = null;
            locLastCountersCategory = null;

            locDisableUpdate = 0;
            locDisableUi = 0;

            locCurrentOnDisplay = DisplayCategoryType.NONE;
            tabPageParameters.Controls.Remove( menuGridManager );
            tabPageParameters.Controls.Remove( plcManager );
            while( tabControlCategories.TabPages.Count > 0 )
            {
                tabControlCategories.TabPages.Remove( tabControlCategories.TabPages[ 0 ] );
            }

            menuGridManager.treeViewMenus.ContextMenuStrip = contextMenuData;
            menuGridManager.dataGridViewParams.ContextMenuStrip = contextMenuData;
            menuGridManager.onModified += onModified;
            menuGridManager.onStartEdit += onStartEdit;
            menuGridManager.onStopEdit += onStopEdit;

            plcManager.onModified += onModified;
            plcManager.onStartEdit += onStartEdit;
            plcManager.onStopEdit += onStopEdit;
        }

        private void RealDtor()
        {
            if( locClosing )
            {
                // (errore già visualizzato)
                Logger.LogError( ERR_OBJECT_CLOSED );
                return;
            }

            locClosing = true;

            if( locUpdateTask != null )
            {
                locUpdateTask.onNewProgramVersion -= onNewProgramVersion;
                locUpdateTask.onSomethingUpdated -= onSomethingUpdated;
                locUpdateTask.onCheckingFile -= onCheckingFile;
                locUpdateTask.close( );
                locUpdateTask = null;
            }

            locCommWrapper.terminate( );
            locCommWrapper.onServerClosed -= onServerClosed;
            locCommWrapper.onCurrentResourceListChanged -= onCurrentResourceListChanged;
            locCommWrapper.onCurrentResourceStatusChanged -= onCurrentResourceStatusChanged;
            locCommWrapper.onConnectedStatusChanged -= onConnectedStatusChanged;
            locCommWrapper.onMessageCountersChanged -= onMessageCountersChanged;
            locCommWrapper = null;

            menuGridManager.onModified -= onModified;
            menuGridManager.onStartEdit -= onStartEdit;
            menuGridManager.onStopEdit -= onStopEdit;

            plcManager.onModified -= onModified;
            plcManager.onStartEdit -= onStartEdit;
            plcManager.onStopEdit -= onStopEdit;

            locSettings.setSetting( SpecificSettings.BaseElements.UserData, "LastSearch", toolStripTextBoxSearch.Text );

            onNewDisplayCategory( -1 );

            locCurrentCategory = null;
            locLastConfigCategory = null;
            locLastCountersCategory = null;

            locAllDisplayCategories.close( );
            locAllDisplayCategories = null;

            menuGridManager.close( );
            plcManager.close( );

            locCommands.close();
            locCommands = null;

            locSelectedDeviceConf = null;
            if( locDevicesList != null )
            {
                locDevicesList.close( );
            }
            locDevicesList = null;

            if( locCommonLanguages != null )
            {
                locCommonLanguages.close( );
            }
            locCommonLanguages = null;

            locAsyncTask.close( );
            locAsyncTask = null;

            locProgressBar.close( );
            locProgressBar = null;

            locStatusMessages.close( );
            locStatusMessages = null;

            locLanguages.Dispose( );
            locLanguages = null;

            locEnhancedFeatures.close( );
            locEnhancedFeatures = null;

#if !RESTRICTED
            programOptions.writeToFile( locSettings );
#endif
            locSettings.saveWindowInfos( this );
            locSettings.Dispose();
            locSettings = null;

            locDisplayOptions = null;
            locDataFoldersPath = null;
        }

        private void onStartEdit( string msgKey )
        {
            disableMenuButtons( );
            locStatusMessages.push( msgKey );
        }

        private void onStopEdit( bool committed )
        {
            locStatusMessages.pop( );
            enableMenuButtons( !committed );
            if( committed && ( locDisableUpdate == 0 ) )
            {
                updateUI( );
            }
        }

        private void onModified()
        {
            if (locDisableUpdate > 0)
            {
                return;
            }

            updateUI();
        }

        private bool OnStart()
        {
            if (locClosing)
            {
                // (errore già visualizzato)
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            // rinomina thread main
            Thread.CurrentThread.Name = "UI thread";

            // lettura della riga di comando
            CommandLineParameters cmdLine = CommandLineParameters.fromArguments(EntryPoint.commandLineArguments);

            bool executed = false;

            // lingua
            CommandLineParameter cmdLangu = cmdLine[CLP_LANGUAGE];
            if (cmdLangu != null)
            {
                executed = executeCommands(new UICommand(UICommandType.SELECT_LANGUAGE, cmdLangu.value, true));
            }

            if (!executed)
            {
                onNewSelectedLanguage( );
            }

#if !RESTRICTED
            ErrorUtil errUtil = new ErrorUtil();
            string commonLanguagesFolderPath = Path.Combine(locDataFoldersPath, COMMON_LANGUAGES_FOLDER);
            locCommonLanguages = CommonLanguages.fromFolder(commonLanguagesFolderPath, errUtil, locLanguages);
            if (errUtil.Count > 0)
            {
                errUtil.showErrors();
                // errore già visualizzato
                return false;
            }
            errUtil.close();
            errUtil = null;
#endif

            // legge la lista device
            if (!LoadDevicesList(false))
            {
                // errore già visualizzato
                return false;
            }

            disableMenuButtons();

            // avvio del collegamento col server
            locStatusMessages.push("MessageStatus#ConectingServer");
            bool startOk = locCommWrapper.initialize(Application.ProductName, this, locSettings, locLanguages, checkAbort);
            locStatusMessages.pop();
            enableMenuButtons( false );
            if (!startOk)
            {
                showResult("CannotStartServer", MessageBoxIcon.Error);
                // errore già visualizzato
                return false;
            }

            toolStripTextBoxSearch.Text = locSettings.getSetting(SpecificSettings.BaseElements.UserData, "LastSearch", "");

            // device
            executed = false;
            CommandLineParameter cmdDevice = cmdLine[CLP_DEVICE_NAME];
            if (cmdDevice != null)
            {
                Device device = null;
                for (int i = 0; i < locDevicesList.Count; i++)
                {
                    if (string.Compare(cmdDevice.value, locDevicesList[i].name, true) == 0)
                    {
                        device = locDevicesList[i];
                        break;
                    }
                }

                if (device != null)
                {
                    string productCode = "";
                    CommandLineParameter p = cmdLine[CLP_DEVICE_CODE];
                    if (p != null)
                    {
                        string pc = p.value.ToUpper().Trim();
                        foreach (SofwareCode s in device)
                        {
                            foreach (string c in s)
                            {
                                if (productCode.Length == 0 && c.Trim().ToUpper().StartsWith(pc))
                                {
                                    productCode = c;
                                    break;
                                }
                            }
                        }
                    }

                    if (productCode.Length == 0)
                    {
                        productCode = device[0][0];
                    }

                    int fwVersion = 0;
                    p = cmdLine[CLP_DEVICE_FW];
                    if (p != null)
                    {
                        NumberUtil.TryParse(p.value, out fwVersion);
                    }

                    executed = executeCommands(new UICommand(UICommandType.SELECT_DEVICE, new string[] { device.name, productCode, fwVersion.ToString() }, true));
                }
            }

            if (!executed)
            {
                SpecificDevice device;
                int fwVersion;
                loadSelectedDeviceInfos(out device, out fwVersion);
                if (device != null)
                {
                    executeCommands(new UICommand(UICommandType.SELECT_DEVICE, new string[] { device.device.name, device.productCode, fwVersion.ToString() }, false));
                }
            }

            // risorsa comunicazione
            CommandLineParameter cmdComResName = cmdLine[CLP_COMM_RES_NAME];
            if (cmdComResName != null)
            {
                string commCfgStr = "";
                CommandLineParameter p = cmdLine[CLP_COMM_RES_CFG];
                if (p != null)
                {
                    commCfgStr = p.value;
                }

                locCommWrapper.selectCommResource(cmdComResName.value, commCfgStr);
            }

            // numero di bus
            byte busAddress;
            CommandLineParameter p2 = cmdLine[CLP_COMM_MB_ADDR];
            if (p2 != null)
            {
                busAddress = 1;
                if (NumberUtil.TryParse(p2.value, out busAddress))
                {
                    locCommWrapper.configuredBusAddress = busAddress;
                }
            }

            // numero telefono
            p2 = cmdLine[CLP_COMM_PHONE];
            if (p2 != null)
            {
                locCommWrapper.configuredPhoneNumber = p2.value;
            }

            // ip mode
            p2 = cmdLine[CLP_COMM_IP_MODE];
            if (p2 != null)
            {
                int ipMode = 0;
                if (NumberUtil.TryParse(p2.value, out ipMode))
                {
                    locCommWrapper.configuredIpType = (IpAddressType)ipMode;
                }
            }

            // ip address
            p2 = cmdLine[CLP_COMM_IP_ADDR];
            if (p2 != null)
            {
                locCommWrapper.configuredIpAddress = p2.value;
            }

            // tcp port
            p2 = cmdLine[CLP_COMM_TCP_PORT];
            if (p2 != null)
            {
                ushort tcpPort = 0;
                if (NumberUtil.TryParse(p2.value, out tcpPort))
                {
                    locCommWrapper.configuredTcpPort = tcpPort;
                }
            }

            // simone host name
            p2 = cmdLine[CLP_COMM_SIMONE_HOST];
            if (p2 != null)
            {
                locCommWrapper.configuredSimoneServer = p2.value;
            }

            // simone host port
            p2 = cmdLine[CLP_COMM_SIMONE_PORT];
            if (p2 != null)
            {
                ushort port = 0;
                if (NumberUtil.TryParse(p2.value, out port))
                {
                    locCommWrapper.configuredSimonePort = port;
                }
            }

            // simone username
            p2 = cmdLine[CLP_COMM_SIMONE_USER];
            if (p2 != null)
            {
                locCommWrapper.configuredSimoneUserName = p2.value;
            }

            // simone password
            p2 = cmdLine[CLP_COMM_SIMONE_PASW];
            if (p2 != null)
            {
                locCommWrapper.configuredSimonePassword = p2.value;
            }

            if (cmdLine[CLP_COMM_CONNECT] != null)
            {
                executeCommands(new UICommand(UICommandType.CONNECT, null, true));
            }

            CommandLineParameter p7 = cmdLine[""];
            if (p7 != null)
            {
                executeCommands(new UICommand(UICommandType.LOAD_FILE, new object[] { p7.value, false }, true));
                executeCommands(new UICommand(UICommandType.SHOW_CONFIG, null, true));
            }

            updateUI();
#if !RESTRICTED
            updateResList( null );
#endif

            if( cmdLine[ CLP_DATA_SHOWCONFIG ] != null )
            {
                executeCommands( new UICommand( UICommandType.SHOW_CONFIG, null, true ) );
            }

            if( cmdLine[ CLP_DATA_READ ] != null )
            {
                executeCommands( new UICommand( UICommandType.READ_FROM_DEVICE, null, true ) );
            }

            if( cmdLine[ CLP_DATA_COPY ] != null )
            {
                executeCommands( new UICommand( UICommandType.COPY_EDIT_TO_DEVICE, null, true ) );
            }

#if !RESTRICTED
            string site = locSettings.getSetting( SpecificSettings.BaseElements.Configuration, "UpdateSite", "update.priveno.example" );
            locSettings.setSetting( SpecificSettings.BaseElements.Configuration, "UpdateSite", site );
            string prodMode = locSettings.getSetting( SpecificSettings.BaseElements.Configuration, "PrivenoMode", "0" );
            int m = 0;
            Int32.TryParse( prodMode, out m );
            // storicamente questo numero à un bit, quindi con altri valori derrivati andiamo a cion di problemi,
            // con questa patch, quindi settiamo un valore intero un solo bit come era nel setting dalla 1.10.02
            // (anno e mese di aggiuta della configurazione)
            prodMode = m.ToString( "0" );
            locSettings.setSetting( SpecificSettings.BaseElements.Configuration, "PrivenoMode", prodMode );
            string pathToTemp = Path.Combine( locDataFoldersPath, "temp" );
            CheckForUpdatesInfos info = new CheckForUpdatesInfos(
                site,
                "ftp-update",
                "<FTP_PASSWORD>",
                pathToTemp,
                locDataFoldersPath,
                ( ( m != 0 ) ),
                new CheckForUpdatesFolder[] { 
                    new CheckForUpdatesFolder( "boardprg4/CommonLanguageFiles", COMMON_LANGUAGES_FOLDER, UpdateFileType.filesWithVersionInside, new string[] { "ini" }, false ),
                    new CheckForUpdatesFolder( "boardprg3/brdu", DEVICE_FOLDER, UpdateFileType.filesWithVersionInside, new string[] { "brd" }, false ),
                    new CheckForUpdatesFolder( "boardprg3/sicesbrdu", DEVICE_FOLDER, UpdateFileType.filesWithVersionInside, new string[] { "brd" }, true ),
                    new CheckForUpdatesFolder( "boardprg3/sensorsu", SENSOR_FOLDER, UpdateFileType.filesWithVersionInside, new string[] { "sns" }, false ),
                    new CheckForUpdatesFolder( "boardprg3/plc", "plc", UpdateFileType.filesWithVersionInside, new string[] { "plc.xml" }, false ),
                    new CheckForUpdatesFolder( "boardprg3/files", FILES_FOLDER, UpdateFileType.filesWithoutVersion, new string[] { "mot" }, false ),
                    new CheckForUpdatesFolder( "boardprg3/languages", LANGUAGE_FOLDER, UpdateFileType.filesWithoutVersion, new string[] { "mot" }, false ),
                    new CheckForUpdatesFolder( "boardprg4", @"..\BoardPrg4", UpdateFileType.setupFiles, new string[] { "msi", "exe" }, false ),
                    new CheckForUpdatesFolder( "boardprg4/Language", @"..\..\PRIVENO\BoardPrg4", UpdateFileType.filesWithCurrentVersionInTheName, new string[] { "lang.xml" }, false ),
                }
            );
            locUpdateTask = new CheckForUpdates( info );
            locUpdateTask.onCheckingFile += onCheckingFile;
            locUpdateTask.onSomethingUpdated += onSomethingUpdated;
            locUpdateTask.onNewProgramVersion += onNewProgramVersion;
#endif
            return true;
        }

        private void disableUpdate()
        {
            locDisableUpdate++;
        }

        private void enableUpdate()
        {
            locDisableUpdate--;
        }

        private void disableMenuButtons()
        {
            locDisableUi++;
            if( locDisableUi == 1 )
            {
                ( (IUiManager) menuGridManager ).enableUi( false );
                ( (IUiManager )plcManager ).enableUi( false );
                updateUI();
            }
        }

        private void enableMenuButtons( bool update )
        {
            if( locDisableUi > 0 )
            {
                locDisableUi--;
            }
            if( locDisableUi == 0 )
            {
                ( (IUiManager) menuGridManager ).enableUi( true );
                ( (IUiManager )plcManager ).enableUi( true );
                locProgressBar.clear();
                if( update )
                {
                    updateUI();
                }
            }
        }

        private void manageOptions()
        {
            locDisplayOptions[ 0 ] = programOptions.getBooleanOption( "UseOldVisualStyle", false );
            locDisplayOptions[ 1 ] = programOptions.getBooleanOption( "ShowBitParamsInHex", false );
        }

        // ret: false su chiusura (veloce)
        private bool executeCommands( UICommand command )
        {
            bool returnVal = true;

            // probabilmente non potrà mai accadere
            if( locClosing )
            {
                // (errore già visualizzato)
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if( command != null )
            {
                locCommands.Push( command );
            }

            for( ; ; )
            {
                command = locCommands.Pop( );
                if( command == null )
                {
                    break;
                }

                switch( command.type )
                {
                    case UICommandType.NOP:
                    {
                        break;
                    }

                    case UICommandType.SELECT_LANGUAGE:
                    {
                        if( !newLanguageSelected( (string)command.parameters ) )
                        {
                            returnVal = false;
                        }
                        break;
                    }

                    case UICommandType.CLOSE:
                    {
                        if( !command.silent && !checkModifiedAndSave() )
                        {
                            returnVal = false;
                            break;
                        }

                        RealDtor();
                        Close();
                        return true;
                    }

                    case UICommandType.SELECT_DEVICE:
                    {
                        string[ ] parameters = (string[])command.parameters;
                        if( parameters.Length < 3 )
                        {
                            Logger.LogError("Few parameters in SELECT_DEVICE command");
                            break;
                        }

                        SpecificDevice device = locDevicesList.createSpecificDevice(parameters[0], parameters[1]);
                        if (device == null)
                        {
                            Logger.LogError("Error in device name or product code in SELECT_DEVICE command");
                            break;
                        }

                        int fwVersion = 0;
                        if (!NumberUtil.TryParse(parameters[2], out fwVersion))
                        {
                            Logger.LogError("Error in firmware version in SELECT_DEVICE command");
                            break;
                        }

                        if (!SelectDevice(device, fwVersion, command.silent))
                        {
                            // errore gia visualizzato
                            return false;
                        }
                        break;
                    }

                    case UICommandType.SHOW_CONFIG_PARAMS:
                    {
                        if( locCurrentOnDisplay != DisplayCategoryType.CONFIG ){break;}
                        onNewDisplayCategory(0);
                        break;
                    }

                    case UICommandType.SHOW_CONFIG_IOs:
                    {
                        if( locCurrentOnDisplay != DisplayCategoryType.CONFIG ){break;}
                        onNewDisplayCategory(1);
                        break;
                    }

                    case UICommandType.SHOW_CONFIG_ALTCONF:
                    {
                        if( locCurrentOnDisplay != DisplayCategoryType.CONFIG ){break;}
                        onNewDisplayCategory(2);
                        break;
                    }

                    case UICommandType.SHOW_CONFIG_TIMERS:
                    {
                        if( locCurrentOnDisplay != DisplayCategoryType.CONFIG ){break;}
                        onNewDisplayCategory(3);
                        break;
                    }

                    case UICommandType.SHOW_CONFIG_CALENDARS:
                    {
                        if( locCurrentOnDisplay != DisplayCategoryType.CONFIG ){break;}
                        onNewDisplayCategory(4);
                        break;
                    }

                    case UICommandType.SHOW_CONFIG_LOGS:
                    {
                        if( locCurrentOnDisplay != DisplayCategoryType.CONFIG ){break;}
                        onNewDisplayCategory(5);
                        break;
                    }

                    case UICommandType.SHOW_CONFIG_PLC:
                    {
                        if( locCurrentOnDisplay != DisplayCategoryType.CONFIG ){break;}
                        onNewDisplayCategory(6);
                        break;
                    }

                    case UICommandType.HIDE_ALL:
                    {
                        ShowCategories(DisplayCategoryType.NONE);
                        break;
                    }

                    case UICommandType.SHOW_CONFIG:
                    {
                        ShowCategories(DisplayCategoryType.CONFIG);
                        break;
                    }

                    case UICommandType.SHOW_COUNTERS:
                    {
                        ShowCategories(DisplayCategoryType.COUNTERS);
                        break;
                    }

                    case UICommandType.INIT_DEF:
                    {
                        initDefault(command.silent);
                        break;
                    }

                    case UICommandType.INIT_MIN:
                    {
                        initMin(command.silent);
                        break;
                    }

                    case UICommandType.INIT_MAX:
                    {
                        initMax(command.silent);
                        break;
                    }

                    case UICommandType.INIT_RND:
                    {
                        initRandom(command.silent);
                        break;
                    }

                    case UICommandType.LOAD_FILE:
                    {
                        string fileName = null;
                        bool resetCounters = false;
                        if( command.parameters != null )
                        {
                            object[] parameters = (object[])command.parameters;
                            if( parameters != null )
                            {
                                if( parameters.Length > 0 )
                                {
                                    fileName = (string)parameters[0];
                                }
                                if( parameters.Length > 1 )
                                {
                                    resetCounters = (bool)parameters[1];
                                }
                            }
                        }
                        loadFromFile(fileName, command.silent, resetCounters);
                        break;
                    }

                    case UICommandType.SAVE_FILE:
                    {
                        saveToFile((string) command.parameters, command.silent);
                        break;
                    }

                    case UICommandType.COPY_EDIT_TO_DEVICE:
                    {
                        copyDeviceToEdit(command.silent, locCurrentOnDisplay);
                        break;
                    }

                    case UICommandType.CONNECT:
                    {
                        connect(command.silent, ConnectMode.standard);
                        break;
                    }

                    case UICommandType.DISCONNECT:
                    {
                        disconnect(command.silent);
                        break;
                    }

                    case UICommandType.ABORT_COMM:
                    {
                        abort(command.silent);
                        break;
                    }

                    case UICommandType.READ_FROM_DEVICE:
                    {
                        readFromDevice(command.silent, false, locCurrentOnDisplay, false);
                        break;
                    }

                    case UICommandType.WRITE_TO_DEVICE:
                    {
                        bool startStop = (bool)command.parameters;
                        writeToDevice(command.silent, command.silent, startStop, locCurrentOnDisplay);
                        break;
                    }

                    case UICommandType.SYNC_CLOCK:
                    {
                        syncClock(command.silent);
                        break;
                    }

                    case UICommandType.CLEAR_CHOICES:
                    {
                        clearChoices();
                        break;
                    }

                    case UICommandType.MULTI_NEW_PROJECT:
                    {
                        newProject(command.silent);
                        break;
                    }

                    case UICommandType.CONNECT_READ_AND_COPY:
                    {
                        connectReadAndCopy(command.silent);
                        break;
                    }

                    case UICommandType.CONNECT_AND_WRITE:
                    {
                        bool startStop = (bool)command.parameters;
                        connectAndWrite(command.silent, startStop);
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }
            }

            return returnVal;
        }

        private bool newLanguageSelected( string newLangName )
        {
            // probabilmente non potrà mai accadere
            if (locClosing)
            {
                // (errore già visualizzato)
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            bool langFound = false;
            for (int i = 0, icnt = locLanguages.getNumberOfLanguages(); i < icnt; i++)
            {
                if ( string.Compare( locLanguages.getLanguageName( i ), newLangName, true ) == 0)
                {
                    // seleziona come lingua di default
                    langFound = true;
                    locSettings.setSetting(SpecificSettings.BaseElements.UserData, "Language", i.ToString());

                    onNewSelectedLanguage();
                    break;
                }
            }

            return langFound;
        }
    }
}
