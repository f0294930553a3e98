/*
 * Keeps the main window's menus, toolbar buttons, separators and status bar in step with the
 * current state, and drives page setup, printing and the reset of the configuration to defaults or
 * minimum values. updateMenuButtons reads the shared form state (the selected device
 * configuration, the category on display, the project display option, the UI-disable counter and
 * the communication wrapper) and sets each item's Visible and Enabled flags. It counts visible
 * items per group so that isSeparatorVisible can hide separators that would border an empty group.
 * updateStatusBar fills the device and job labels and then calls updateStatusBarComm for the
 * connection labels. The print and reset methods each call disableMenuButtons before their work
 * and enableMenuButtons afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using BoardPrg4.Properties;

namespace BoardPrg4.UI
{
    /// <summary>
    /// finestra principale del programma
    /// </summary>
	public partial class MainForm : Form
    {
        /// <summary>
        /// attiva e disattiva le voci di menu del programma
        /// </summary>
        private void updateMenuButtons()
        {
            // Paired with the enableUpdate call at the end of the method. No return statement lies
            // between the two calls.
            disableUpdate();

            // The UI counts as usable only when nothing holds it disabled. Every Enabled flag
            // below is combined with this value, so a nonzero counter greys out all items while
            // leaving their visibility unchanged.
            bool uiOn = (locDisableUi == 0);

            // mDataButton is true while the configuration is on display. mCntButton is true while
            // the counters are on display, and only if the device supports them. Both remain false
            // with no device or with nothing displayed.
            bool mDataButton = false;
            bool mCntButton = false;

            bool hasCounters = false;
            bool mDataChanged = false;

            if (locSelectedDeviceConf != null)
            {
                hasCounters = locSelectedDeviceConf.supportsCounters;
                mDataChanged = locSelectedDeviceConf.isModified();
            }

            switch (locCurrentOnDisplay)
            {
                case DisplayCategoryType.CONFIG: mDataButton = true; break;
                case DisplayCategoryType.COUNTERS: mCntButton = hasCounters; break;
            } // switch

            // Per-group counts of visible items. menuTab1Count covers the toolbar groups in this
            // order: data, view, comm, search, access level. menuTab2Count covers the File menu
            // groups in this order: data items, print, language, device, options, enhanced
            // features, exit. isSeparatorVisible reads these counts.
            byte[] menuTab1Count = new byte[5];
            byte[] menuTab2Count = new byte[7];

            toolStripMenuFile.Visible = true;
            toolStripMenuFile.Enabled = uiOn;

            bool currentVis = false;
            bool currentEn = false;

            // The New command exists only outside project mode.
            if (!locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                currentVis = true;
                currentEn = uiOn;
            }

            toolStripMenuFileNew.Visible = currentVis; toolStripMenuFileNew.Enabled = currentEn && currentVis; if (currentVis) menuTab2Count[0]++;
            toolStripButtonDataNew.Visible = currentVis; toolStripButtonDataNew.Enabled = currentEn && currentVis; if (currentVis) menuTab1Count[0]++;

            currentVis = false;
            currentEn = false;

            // In project mode, Load is offered only while the configuration is displayed. Outside
            // project mode it is always offered, but it is disabled while a configured link is
            // busy.
            if (locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                if (mDataButton)
                {
                    currentVis = true;
                    currentEn = uiOn;
                }
            }
            else
            {
                currentVis = true;
                currentEn = uiOn;
                if ((locCommWrapper.settings != null) && (!locCommWrapper.isIdle)) currentEn = false;
            }

            toolStripMenuFileLoad.Visible = currentVis; toolStripMenuFileLoad.Enabled = currentEn && currentVis; if (currentVis) menuTab2Count[0]++;
            toolStripButtonDataLoad.Visible = currentVis; toolStripButtonDataLoad.Enabled = currentEn && currentVis; if (currentVis) menuTab1Count[0]++;

            currentVis = false;
            currentEn = false;

            // Import is offered only outside project mode, and only while the configuration is
            // displayed.
            if (!locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                if (mDataButton)
                {
                    currentVis = true;
                    currentEn = uiOn;
                }
            }

            toolStripMenuFileImport.Visible = currentVis; toolStripMenuFileImport.Enabled = currentEn && currentVis; if (currentVis) menuTab2Count[0]++;
            toolStripButtonDataImport.Visible = currentVis; toolStripButtonDataImport.Enabled = currentEn && currentVis; if (currentVis) menuTab1Count[0]++;

            // Save is visible everywhere except in project mode with the configuration hidden. It
            // can be clicked only while the configuration is on display.
            currentVis = true;
            currentEn = uiOn && mDataButton;

            if (locDisplayOptions[(int)AllDisplayOptions.PROJECT] && !mDataButton) currentVis = false;

            toolStripMenuFileSave.Visible = currentVis; toolStripMenuFileSave.Enabled = currentEn && currentVis; if (currentVis) menuTab2Count[0]++;
            toolStripButtonDataSave.Visible = currentVis; toolStripButtonDataSave.Enabled = currentEn && currentVis;
            // The red icon and the bold font mark unsaved changes in the device configuration.
            toolStripButtonDataSave.Image = mDataChanged ? Resources.image_SaveRed : Resources.image_Save;
            // A new Font is built only when the bold state actually changes, so repeated refreshes
            // do not create fonts.
            if (toolStripButtonDataSave.Font.Bold != mDataChanged)
            {
                Font oldSaveFont = toolStripButtonDataSave.Font;
                toolStripButtonDataSave.Font = new Font(oldSaveFont, mDataChanged ? FontStyle.Bold : FontStyle.Regular);
                // A button with no font of its own returns its owning strip's font, which other
                // items still use. So the old font is disposed only when it is a different object
                // from the owner's font.
                if ((toolStripButtonDataSave.Owner != null) && !ReferenceEquals(oldSaveFont, toolStripButtonDataSave.Owner.Font)) oldSaveFont.Dispose();
            }
            if (currentVis) menuTab1Count[0]++;

            currentVis = false;
            currentEn = false;

            // The option ShowDefaultButton defaults to true when it is not set. The reset item
            // also needs some category on display.
            if (programOptions.getBooleanOption("ShowDefaultButton", true))
            {
                if (locCurrentOnDisplay != DisplayCategoryType.NONE)
                {
                    currentVis = true;
                    currentEn = uiOn;
                }
            }

            // The menu entry and the context-menu entry are shown only when they are also enabled.
            // The toolbar button stays visible, greyed, while the UI is disabled.
            toolStripMenuFileDefault.Visible = currentEn && currentVis; toolStripMenuFileDefault.Enabled = currentEn && currentVis; contextMenuDataDefault.Visible = currentEn && currentVis; contextMenuDataDefault.Enabled = currentEn && currentVis; if (currentEn && currentVis) menuTab2Count[0]++;
            toolStripButtonDataDefault.Visible = currentVis; toolStripButtonDataDefault.Enabled = currentEn && currentVis; if (currentVis) menuTab1Count[0]++;

            currentVis = false;
            currentEn = false;

            // Cancelling differences needs an actual connection to the device as well as something
            // on display.
            if ((locCurrentOnDisplay != DisplayCategoryType.NONE) && (locCommWrapper.isRealConnected))
            {
                currentVis = true;
                currentEn = uiOn;
            }

            toolStripMenuFileCancelDifferences.Visible = currentEn && currentVis; toolStripMenuFileCancelDifferences.Enabled = currentEn && currentVis; contextMenuDataCancelDifferences.Visible = currentEn && currentVis; contextMenuDataCancelDifferences.Enabled = currentEn && currentVis; if (currentEn && currentVis) menuTab2Count[0]++;
            toolStripButtonDataCancelDifferences.Visible = currentVis; toolStripButtonDataCancelDifferences.Enabled = currentEn && currentVis; if (currentVis) menuTab1Count[0]++;

            // Print setup and print follow the same rule as Save. However, their menu entries are
            // hidden rather than greyed when disabled, and they count toward the print group
            // (index 1).
            currentVis = true;
            currentEn = uiOn && mDataButton;

            if (locDisplayOptions[(int)AllDisplayOptions.PROJECT] && !mDataButton) currentVis = false;

            toolStripMenuFilePrintSetup.Visible = currentEn && currentVis; toolStripMenuFilePrintSetup.Enabled = currentEn && currentVis; if (currentEn && currentVis) menuTab2Count[1]++;

            currentVis = true;
            currentEn = uiOn && mDataButton;

            if (locDisplayOptions[(int)AllDisplayOptions.PROJECT] && !mDataButton) currentVis = false;

            toolStripMenuFilePrint.Visible = currentEn && currentVis; toolStripMenuFilePrint.Enabled = currentEn && currentVis; if (currentEn && currentVis) menuTab2Count[1]++;
            toolStripButtonDataPrint.Visible = currentVis; toolStripButtonDataPrint.Enabled = currentEn && currentVis; if (currentVis) menuTab1Count[0]++;

            toolStripMenuFileLang.Visible = true; toolStripMenuFileLang.Enabled = uiOn; menuTab2Count[2]++;

            currentVis = false;
            currentEn = uiOn;

            // Device selection appears only in project mode, and it is disabled while the
            // communication link is not idle.
            if (locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                currentVis = true;
                if (!locCommWrapper.isIdle) currentEn = false;
            }

            toolStripMenuFileSelectDevice.Visible = currentVis; toolStripMenuFileSelectDevice.Enabled = currentEn && currentVis; if (currentVis) menuTab2Count[3]++;

            toolStripMenuFileOptions.Visible = true;
            toolStripMenuFileOptions.Enabled = uiOn;
            menuTab2Count[4]++;

            currentVis = false;
            currentEn = uiOn;

            // The enhanced-features entry is offered only for devices that support counters and
            // only while the counters feature is not yet enabled. Once it is enabled, the entry
            // disappears.
            if (locSelectedDeviceConf != null)
            {
                if (locSelectedDeviceConf.supportsCounters)
                {
                    currentVis = !locEnhancedFeatures.countersEnabled;
                }
            }

            toolStripMenuFileSep4.Visible = currentVis;

            toolStripMenuFileEnhancedFeatures.Visible = currentVis; toolStripMenuFileEnhancedFeatures.Enabled = currentVis && currentEn; if (currentVis) menuTab2Count[5]++;

            toolStripMenuFileExit.Visible = true;
            toolStripMenuFileExit.Enabled = uiOn;
            menuTab2Count[6]++;

            // Each File menu separator is tied to the group before it. For example, Sep1 uses
            // index 0 (the data items) and Sep6 uses index 5 (enhanced features).
            toolStripMenuFileSep1.Visible = isSeparatorVisible(menuTab2Count, 0);
            toolStripMenuFileSep2.Visible = isSeparatorVisible(menuTab2Count, 1);
            toolStripMenuFileSep3.Visible = isSeparatorVisible(menuTab2Count, 2);
            toolStripMenuFileSep4.Visible = isSeparatorVisible(menuTab2Count, 3);
            toolStripMenuFileSep5.Visible = isSeparatorVisible(menuTab2Count, 4);
            toolStripMenuFileSep6.Visible = isSeparatorVisible(menuTab2Count, 5);

            // Outside project mode, both views are available whenever either category is on
            // display.
            bool isParamsAv = mDataButton || mCntButton;
            bool isCountersAv = mDataButton || mCntButton;

            // In project mode, availability comes from the device instead. Parameters depend on
            // what the device supports. Counters need both device support and the enhanced
            // counters feature.
            if (locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                isParamsAv = false;
                isCountersAv = false;

                if (locSelectedDeviceConf != null)
                {
                    isParamsAv = locSelectedDeviceConf.supportsParameters;

                    if (hasCounters) isCountersAv = locEnhancedFeatures.countersEnabled;
                }
            }

            toolStripMenuView.Visible = isParamsAv || isCountersAv;
            toolStripMenuView.Enabled = uiOn && (isParamsAv || isCountersAv);

            toolStripMenuViewConfiguration.Visible = isParamsAv; toolStripMenuViewConfiguration.Enabled = uiOn && isParamsAv; toolStripMenuViewConfiguration.Checked = mDataButton;
            toolStripButtonViewConfiguration.Visible = isParamsAv; toolStripButtonViewConfiguration.Enabled = uiOn; toolStripButtonViewConfiguration.Checked = mDataButton;
            if (isParamsAv) menuTab1Count[1]++;

            toolStripMenuViewCounters.Visible = isCountersAv; toolStripMenuViewCounters.Enabled = uiOn && isCountersAv; toolStripMenuViewCounters.Checked = mCntButton;
            toolStripButtonViewCounters.Visible = isCountersAv; toolStripButtonViewCounters.Enabled = uiOn; toolStripButtonViewCounters.Checked = mCntButton;
            if (isCountersAv) menuTab1Count[1]++;

            // From here on, currentEn may carry a value left over from a previous step. Every menu
            // Enabled flag below is ANDed with its own visibility flag, so a stale value cannot
            // enable a hidden item.
            currentVis = false;
            currentEn = uiOn;

            bool showResource = false;
            bool showAddress = false;
            bool showResChangeCb = false;
            bool showSettings = false;
            bool showConnect = false;
            bool showDisconnect = false;
            bool showRead = false;
            bool showWrite = false;

            // Groups of the Comm menu: index 0 holds resource, address and settings; index 1 holds
            // connect and disconnect; index 2 holds read and write. The menu itself is shown only
            // if some group is non-empty.
            byte[] toolBarItemsCount = new byte[3];

            // In project mode, resource and address selection are shown only while a link is
            // configured and idle.
            if ((locCommWrapper.settings != null) && locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                showResource = locCommWrapper.isIdle; currentEn = uiOn;
            }

            toolStripMenuCommSelectResource.Visible = showResource; toolStripMenuCommSelectResource.Enabled = currentEn && showResource; if (showResource) toolBarItemsCount[0]++;

            if ((locCommWrapper.settings != null) && locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                showAddress = locCommWrapper.isIdle; currentEn = uiOn;
            }

            toolStripMenuCommSelectAddress.Visible = showAddress; toolStripMenuCommSelectAddress.Enabled = currentEn && showAddress; if (showAddress) toolBarItemsCount[0]++;

            // Outside project mode, a combo box replaces the resource menu. Its selection is
            // synchronised to the entry whose text equals the current resource description, and
            // nothing is selected when no entry matches.
            if ((locCommWrapper.settings != null) && !locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                showResChangeCb = true; currentEn = uiOn && locCommWrapper.isIdle;

                string currResTxt = "";
                if (locCommWrapper != null) currResTxt = locCommWrapper.currentResourceDescription;

                foreach (string item in toolStripComboBoxCommRes.Items)
                {
                    if (item.Equals(currResTxt))
                    {
                        toolStripComboBoxCommRes.SelectedItem = item;
                        break;
                    }
                }
            }

            toolStripComboBoxCommRes.Visible = showResChangeCb; toolStripComboBoxCommRes.Enabled = currentEn && showResChangeCb; if (showResChangeCb) menuTab1Count[2]++;

            // The settings entry is disabled while the link is busy or while no resource name has
            // been chosen (an empty name).
            if ((locCommWrapper.settings != null) && !locDisplayOptions[(int)AllDisplayOptions.PROJECT])
            {
                showSettings = true;
                currentEn = uiOn;

                if (!locCommWrapper.isIdle) currentEn = false;
                if (locCommWrapper.currentResourceName.Length == 0) currentEn = false;
            }

            toolStripMenuCommSettings.Visible = showSettings; toolStripMenuCommSettings.Enabled = currentEn && showSettings; if (showSettings) toolBarItemsCount[0]++;
            toolStripButtonCommSettings.Visible = showSettings; toolStripButtonCommSettings.Enabled = currentEn && showSettings; if (showSettings) menuTab1Count[2]++;

            // Connect is shown while the link is idle. Outside project mode it is also hidden when
            // nothing is on display. It is disabled when no resource name is set.
            if (locCommWrapper.settings != null)
            {
                showConnect = locCommWrapper.isIdle;
                if (!locDisplayOptions[(int)AllDisplayOptions.PROJECT] && (locCurrentOnDisplay == DisplayCategoryType.NONE)) showConnect = false;
                currentEn = uiOn;
                if (locCommWrapper.currentResourceName.Length == 0) currentEn = false;
            }

            toolStripMenuCommConnect.Visible = showConnect; toolStripMenuCommConnect.Enabled = currentEn && showConnect; if (showConnect) toolBarItemsCount[1]++;

            // The menu entry has already been counted. The toolbar button is then hidden as well
            // when the option ShowConnectButtons is false (its default is true).
            if (!programOptions.getBooleanOption("ShowConnectButtons", true)) showConnect = false;

            toolStripButtonCommConnect.Visible = showConnect; toolStripButtonCommConnect.Enabled = currentEn && showConnect; if (showConnect) menuTab1Count[2]++;

            // Disconnect is shown while the link is not idle. When there is no actual connection,
            // it is enabled even if the UI counter is nonzero.
            if (locCommWrapper.settings != null)
            {
                showDisconnect = !locCommWrapper.isIdle;
                currentEn = uiOn;
                if (!locCommWrapper.isRealConnected) currentEn = true;
            }

            toolStripMenuCommDisconnect.Visible = showDisconnect; toolStripMenuCommDisconnect.Enabled = currentEn && showDisconnect; if (showDisconnect) toolBarItemsCount[1]++;
            if (!programOptions.getBooleanOption("ShowConnectButtons", true)) showDisconnect = false;

            toolStripButtonCommDisconnect.Visible = showDisconnect; toolStripButtonCommDisconnect.Enabled = currentEn && showDisconnect; if (showDisconnect) menuTab1Count[2]++;

            currentEn = false;

            // Read needs an actual connection in project mode. Outside project mode it needs only
            // a chosen resource name.
            if (locCommWrapper.settings != null)
            {
                currentEn = uiOn;

                if (locDisplayOptions[(int)AllDisplayOptions.PROJECT])
                {
                    showRead = locCommWrapper.isRealConnected;
                }
                else
                {
                    showRead = locCommWrapper.currentResourceName.Length != 0;
                }
            }

            toolStripMenuCommRead.Visible = showRead; toolStripMenuCommRead.Enabled = currentEn && showRead; if (showRead) toolBarItemsCount[2]++;

            // The toolbar button's Enabled flag uses currentEn alone. currentEn was reset to false
            // just above, so the button stays disabled when no link is configured.
            toolStripButtonCommRead.Visible = showRead; toolStripButtonCommRead.Enabled = currentEn; if (showRead) menuTab1Count[2]++;

            currentEn = false;

            // Write is visible whenever a link is configured. It is enabled only with something on
            // display, plus either an actual connection (project mode) or a chosen resource.
            if (locCommWrapper.settings != null)
            {
                showWrite = true;
                if (locCurrentOnDisplay != DisplayCategoryType.NONE)
                {
                    if (locDisplayOptions[(int)AllDisplayOptions.PROJECT])
                    {
                        if (locCommWrapper.isRealConnected) currentEn = uiOn;
                    }
                    else
                    {
                        if (locCommWrapper.currentResourceName.Length != 0) currentEn = uiOn;
                    }
                }
            }

            toolStripMenuCommWrite.Visible = showWrite; toolStripMenuCommWrite.Enabled = currentEn && showWrite; if (showWrite) toolBarItemsCount[2]++;
            toolStripButtonCommWrite.Visible = showWrite; toolStripButtonCommWrite.Enabled = currentEn; if (showWrite) menuTab1Count[2]++;

            toolStripMenuCommSep1.Visible = isSeparatorVisible(toolBarItemsCount, 0);
            toolStripMenuCommSep2.Visible = isSeparatorVisible(toolBarItemsCount, 1);

            bool showMenu = false;
            for (int i = 0; i < toolBarItemsCount.Length; i++)
            {
                if (toolBarItemsCount[i] > 0) { showMenu = true; break; }
            }

            toolStripMenuComm.Visible = showMenu;
            toolStripMenuComm.Enabled = uiOn && showMenu;

            {
                bool menuActive = false;
                {
                    bool subMenuActive = mDataButton;
                    {
                        bool subMenuEn = uiOn && mDataButton;
                        toolStripMenuDataJobInfo.Visible = subMenuActive; toolStripMenuDataJobInfo.Enabled = subMenuEn && subMenuActive; menuActive |= subMenuActive;

                        toolStripMenuData.Visible = menuActive;
                        toolStripMenuData.Enabled = uiOn && menuActive;

                        {
                            bool menuCmds = false;
                            {
                                bool subMenuCmds = false;
                                {
                                    bool subMenuEn0 = false;
                                    // The clock command needs a device with a valid seconds
                                    // register, that is, an index of zero or more. It is enabled
                                    // only while actually connected.
                                    if ((locSelectedDeviceConf != null) && (locSelectedDeviceConf.RTC_SecondsRegister >= 0))
                                    {
                                        subMenuCmds = true;
                                        if (locCommWrapper.isRealConnected) subMenuEn0 = uiOn;
                                    }

                                    toolStripMenuCommandsClock.Visible = subMenuCmds; toolStripMenuCommandsClock.Enabled = subMenuCmds && subMenuEn0; menuCmds |= subMenuCmds;

                                    {
                                        bool subMenuCmds1 = false;
                                        {
                                            bool subMenuEn1 = false;
                                            if (locSelectedDeviceConf != null)
                                            {
                                                // Uploading a language needs a valid
                                                // external-language version and a flash data type
                                                // for languages. It is enabled only while actually
                                                // connected.
                                                subMenuCmds1 = locSelectedDeviceConf.externalLanguages.version >= 0;

                                                if (locSelectedDeviceConf.flashDataTypeLanguage < 0)
                                                {
                                                    subMenuCmds1 = false; // in alcuni prodotti non c'è flash, quindi non è possibile caricare lingue esterne...
                                                }
                                                else
                                                {
                                                    if (locCommWrapper.isRealConnected) subMenuEn1 = uiOn;
                                                }
                                            }

                                            toolStripMenuCommandsUploadLanguge.Visible = subMenuCmds1; toolStripMenuCommandsUploadLanguge.Enabled = subMenuEn1 && subMenuCmds1; menuCmds |= subMenuCmds1;

                                            {
                                                // The search command, button and text box appear
                                                // whenever the configuration or the counters are on
                                                // display.
                                                bool subMenuCmds2 = mDataButton || mCntButton;
                                                {
                                                    bool subMenuEn2 = uiOn;
                                                    toolStripMenuCommandsFind.Visible = subMenuCmds2; toolStripMenuCommandsFind.Enabled = subMenuEn2 && subMenuCmds2;
                                                    toolStripButtonCommandsSearch.Visible = subMenuCmds2; toolStripButtonCommandsSearch.Enabled = subMenuEn2 && subMenuCmds2;
                                                    toolStripTextBoxSearch.Visible = subMenuCmds2; toolStripTextBoxSearch.Enabled = subMenuEn2 && subMenuCmds2;
                                                    if (subMenuCmds2) menuTab1Count[3]++;

                                                    menuCmds |= subMenuCmds2;

                                                    toolStripMenuCommands.Visible = menuCmds;
                                                    toolStripMenuCommands.Enabled = uiOn && menuCmds;
                                                    {
                                                        bool menuAccessLevel = false;
                                                        {
                                                            bool subMenuEn3 = uiOn;

                                                            ProtectionLevel currAccessLev = ProtectionLevel.PRIVENO;
                                                            if (locSelectedDeviceConf != null)
                                                            {
                                                                // The access-level selector appears only with the
                                                                // configuration displayed and a valid access-level
                                                                // register. It is greyed when a link is configured
                                                                // but there is no actual connection.
                                                                menuAccessLevel = mDataButton && (locSelectedDeviceConf.accessLevelReg >= 0);
                                                                currAccessLev = locSelectedDeviceConf.accessLevel;
                                                            }

                                                            if (locCommWrapper.settings != null)
                                                            {
                                                                if (!locCommWrapper.isRealConnected) subMenuEn3 = false;
                                                            }

                                                            toolStripLabelAccessLevel.Visible = menuAccessLevel; toolStripLabelAccessLevel.Enabled = menuAccessLevel && subMenuEn3;
                                                            toolStripComboAccessLevel.Visible = menuAccessLevel; toolStripComboAccessLevel.Enabled = menuAccessLevel && subMenuEn3;
                                                            // The combo box items must follow the order of the
                                                            // ProtectionLevel values, because the index is set
                                                            // directly from the enum value.
                                                            toolStripComboAccessLevel.SelectedIndex = (int)currAccessLev;
                                                            toolStripComboAccessLevel.FlatStyle = (currAccessLev == ProtectionLevel.Manufacturer) ? FlatStyle.Standard : FlatStyle.Flat;

                                                            // The back colour reflects the current level. Any
                                                            // level not listed falls back to red.
                                                            switch (currAccessLev)
                                                            {
                                                                case ProtectionLevel.PRIVENO: toolStripComboAccessLevel.BackColor = Color.LightBlue; break;
                                                                case ProtectionLevel.Manufacturer: toolStripComboAccessLevel.BackColor = SystemColors.Control; break;
                                                                case ProtectionLevel.Installer: toolStripComboAccessLevel.BackColor = Color.LightCoral; break;
                                                                case ProtectionLevel.User: toolStripComboAccessLevel.BackColor = Color.Orange; break;
                                                                default: toolStripComboAccessLevel.BackColor = Color.Red; break;
                                                            } // switch

                                                            if (menuAccessLevel) menuTab1Count[4]++;

                                                            // The toolbar separators follow the toolbar groups.
                                                            // For example, Sep3 depends on the comm group (index
                                                            // 2) and on some later group having items.
                                                            toolStripButtonSep1.Visible = isSeparatorVisible(menuTab1Count, 0);
                                                            toolStripButtonSep2.Visible = isSeparatorVisible(menuTab1Count, 1);
                                                            toolStripButtonSep3.Visible = isSeparatorVisible(menuTab1Count, 2);
                                                            toolStripButtonSep4.Visible = isSeparatorVisible(menuTab1Count, 3);

                                                            enableUpdate();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// calcola se un separatore nella toolbar o nella menubar deve essere visibile o meno
        /// </summary>
        /// <param name="itemCount"> array con il conto degli elementi visibili per ogni menu </param>
        /// <param name="beforeMenuIndex"> indice del separatare da considerare </param>
        private bool isSeparatorVisible(byte[] itemCount, int beforeMenuIndex)
        {
            // A separator is shown only when its own group has visible items and some later group
            // has visible items too. Example: counts {2,0,1,0,0,0,1} with index 0 give 1+0+0+0+1=2
            // items after, 2 before, and 2 in the group, so the result is true. With index 1, the
            // group count is 0, so the result is false.
            if (itemCount == null) return false;

            int ix = beforeMenuIndex + 1;
            int rac = 0;

            // When beforeMenuIndex is the last index or beyond, this loop adds nothing, so the
            // method returns false before the bounds check that follows.
            for (int i = ix; i < itemCount.Length; i++)
            {
                rac += itemCount[i];
            }

            if (rac == 0) // non ci sono oggetti visibili dopo il separatore!
            {
                return false;
            }

            if (beforeMenuIndex >= itemCount.Length) return false;

            int rac2 = 0;
            for (int i = 0; i <= beforeMenuIndex; i++)
            {
                rac2 += itemCount[i];
            }

            if (rac2 == 0) // non ci sono oggetti visibili prima del separatore!
            {
                return false;
            }

            if (itemCount[beforeMenuIndex] == 0) // se non ci sono toolbutton applicabili...
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// aggiorna la status bar
        /// </summary>
        private void updateStatusBar()
        {
            // The three builders hold the text for the device label ("name (version)"), the serial
            // number label and the job label.
            StringBuilder sb1 = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            StringBuilder sb3 = new StringBuilder();

            ErrorUtil err;

            if (locSelectedDeviceConf != null)
            {
                sb1.Append(locSelectedDeviceConf.specificDevice.device.name);
                sb1.Append(@" (");
                sb1.Append(VersionUtil.formatVersion(locSelectedDeviceConf.firmwareLevel));
                sb1.Append(@")");

                sb2.Append(locSelectedDeviceConf.serialNumber);

                // The job label joins the job number and the notes with " - ", and the separator
                // is added only when both are non-empty. The job number alone appears when there
                // are no notes. The notes alone appear when the number is blank.
                sb3.Append(locSelectedDeviceConf.jobInformation.onEdit.number.Trim());
                string aa = locSelectedDeviceConf.jobInformation.onEdit.notes.Trim();
                if (aa.Length > 0)
                {
                    if (sb3.Length > 0) sb3.Append(@" - ");
                    sb3.Append(aa);
                }
            }

            toolStripStatusDeviceInfo.Text = sb1.ToString();
            toolStripStatusDeviceSN.Text = sb2.ToString();

            // The job text is cut to 25 characters. Longer text is kept whole in the tooltip.
            setToolStripLabel(toolStripStatusJobInfos, sb3.ToString(), 25);
            // The status messages re-localise themselves here. Any errors collected along the way
            // are shown to the user, and then the collector is closed.
            err = new ErrorUtil();
            ((Ilocalized)locStatusMessages).onLanguageChange(null, null, err);
            if (err.Count > 0) err.showErrors();
            err.close();
            err = null;

            updateStatusBarComm();
        }

        /// <summary>
        /// mette in una toolstriplabel una stringa, accorciandola eventualmente alla dimensione massima (ma puo' anche stare vuota)
        /// </summary>
        /// <param name="label"> toolstriplabel da modificare </param>
        /// <param name="message"> stringa da mettere </param>
        /// <param name="maxSize"> massima lunghezza della stringa </param>
        public static void setToolStripLabel(ToolStripLabel label, string message, int maxSize)
        {
            // Example with maxSize 25 and a 30-character message: the label shows the first 22
            // characters plus "..." (25 in all), and the tooltip holds the full text. When maxSize
            // is below 3, the label shows only "...".
            if (message.Length <= maxSize)
            {
                // Short messages clear the tooltip, so a tooltip from an earlier long message does
                // not stay behind.
                label.ToolTipText = @"";
                label.Text = message.ToString();
            }
            else
            {
                label.ToolTipText = message.ToString();
                label.Text = message.ToString().Substring(0, Math.Max(0, maxSize - 3)) + @"...";
            }
        }

        /// <summary>
        /// aggiorna la status bar per la comunicazione col modulo
        /// </summary>
        private void updateStatusBarComm()
        {
            // questo viene chiamato alla chiusura del form principale: quindi se è true ritorna subito, perchè è tutto già stato deallocato
            if (locClosing)
            {
                // The closing state is logged, and the method then leaves the labels untouched.
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // With no communication settings configured, the comm labels are left as they are.
            if (locCommWrapper.settings == null) return;

            string resDesc = locCommWrapper.currentResourceDescription;
            ResourceType resType = locCommWrapper.currentResourceType;

            ResourceStatus resStatus = locCommWrapper.currentResourceStatus;
            Color col;

            // The colour is shared by all three comm labels: the normal control colour when no
            // resource is in use, light green after a successful data exchange, and yellow for any
            // other status.
            if ((resStatus == ResourceStatus.Disconnected) || (resStatus == ResourceStatus.Free)) // tutto ok, dato che nessuna risorsa è stata aperta, il colore è quello di background del form
            {
                col = SystemColors.Control;
            }
            else if (resStatus == ResourceStatus.DataExchanged) // successo!
            {
                col = Color.LightGreen;
            }
            else // altri tipi di errore
            {
                col = Color.Yellow;
            }

            string tx = resDesc;
            if (tx.Length > 0)
            {
                // For a serial port, the port configuration is appended only when bit 0 of the
                // resource options is clear.
                if ((resType == ResourceType.SerialPort) && (((locCommWrapper.currentResourceOptions & 1) == 0)))
                {
                    tx += @" (" + locCommWrapper.currentResourceConfig + @")";
                }

                tx += @": ";
                // The status text is looked up under the key "ResourceStatus." followed by the
                // enum name, for example "ResourceStatus.DataExchanged".
                tx += locLanguages.getMessage(@"ShowConnectStatusForm", @"ResourceStatus." + resStatus.ToString());
            }

            toolStripStatusCommRes.Text = tx;
            toolStripStatusCommRes.BackColor = col;

            // The address label always starts with the localised caption and the bus address. A
            // phone number (for a modem) or host:port (for Ethernet) is appended only when a
            // resource is described and those values are set.
            tx = locLanguages.getMessage(@"MainForm", @"toolStripStatus.toolStripStatusCommAddress") + @" " + locCommWrapper.configuredBusAddress.ToString();
            if (resDesc.Length > 0)
            {
                switch (resType)
                {
                    case ResourceType.Modem:
                        string phone = locCommWrapper.configuredPhoneNumber;
                        if (phone.Length > 0)
                        {
                            tx += @" - ";
                            tx += phone;
                        }
                        break;

                    case ResourceType.Ethernet:
                        string host = locCommWrapper.configuredIpAddress;
                        UInt16 port = locCommWrapper.configuredTcpPort;
                        // The host is added only when both a nonzero port and a non-empty host are
                        // set. Otherwise the text keeps just the bus address.
                        if ((port > 0) && (host.Length > 0))
                        {
                            tx += @" - ";
                            tx += host;
                            tx += @":";
                            tx += port.ToString();
                        }
                        break;
                } // switch
            }

            toolStripStatusCommAddress.Text = tx;
            toolStripStatusCommAddress.BackColor = col;

            // The counters text is cleared only when disconnected. While connected, it keeps
            // whatever value it had before.
            if (!locCommWrapper.isConnected) toolStripStatusCommCounters.Text = "";
            toolStripStatusCommCounters.BackColor = col;
        }

        /// <summary>
        /// carica il tipo e la versione dell'ultimo dispositivo aperto
        /// </summary>
        /// <param name="specifiDevice"> puntatore a dispositivo specifico da creare (null se non è compatibile) </param>
        /// <param name="lastFirmwareVer"> ultima versione di firmware aperta </param>
        private void loadSelectedDeviceInfos(out SpecificDevice specifiDevice, out int lastFirmwareVer)
        {
            // The device is rebuilt only when both the saved name and the saved code are present.
            // The result stays null otherwise, and also when the device list cannot create that
            // device.
            string lastProductName = locSettings.getSetting(SpecificSettings.BaseElements.UserData, @"LastProductName", "");
            string lastProductCode = locSettings.getSetting(SpecificSettings.BaseElements.UserData, @"LastProductCode", "");

            specifiDevice = null;
            if ((lastProductName.Length > 0) && (lastProductCode.Length > 0))
            {
                specifiDevice = locDevicesList.createSpecificDevice(lastProductName, lastProductCode); // magari non sarà più disponibile
            }

            // If no version has been saved, "1.00" is parsed as the default.
            lastFirmwareVer = VersionUtil.parseVersion(locSettings.getSetting(SpecificSettings.BaseElements.UserData, @"LastFirmwareVer", "1.00"));
        }

        /// <summary>
        /// salva il dispositivo corrente
        /// </summary>
        /// <param name="specifiDevice"> dispositivo specifico da salvare </param>
        /// <param name="lastFirmwareVer"> versione da salvare </param>
        private void saveSelectedDeviceInfos(SpecificDevice specifiDevice, int lastFirmwareVer)
        {
            // These are the same three keys that loadSelectedDeviceInfos reads. The version is
            // written as formatted text so that it can be parsed back later.
            locSettings.setSetting(SpecificSettings.BaseElements.UserData, @"LastProductName", specifiDevice.device.name);
            locSettings.setSetting(SpecificSettings.BaseElements.UserData, @"LastProductCode", specifiDevice.productCode);
            locSettings.setSetting(SpecificSettings.BaseElements.UserData, @"LastFirmwareVer", VersionUtil.formatVersion(lastFirmwareVer));
        }

        private void onPageSetup()
        {
            disableMenuButtons();

            // A fresh PageSettings is serialised as the fallback value, so deserialisation always
            // receives an encoded object even when no setting has been stored yet.
            string defaultDoc = BinaryUtil.serializeToAsciiHex(new PageSettings());

            PageSettings currDoc = (PageSettings)BinaryUtil.deserializeFromAsciiHex(locSettings.getSetting(SpecificSettings.BaseElements.UserData, @"LastPageSettings", defaultDoc));

            PageSetupDialog pageSetupDialog = new PageSetupDialog();
            pageSetupDialog.PageSettings = currDoc;
            pageSetupDialog.AllowMargins = true;
            pageSetupDialog.AllowOrientation = true;
            pageSetupDialog.AllowPaper = true;
            pageSetupDialog.AllowPrinter = true;
            pageSetupDialog.EnableMetric = true;

            DialogResult dr = pageSetupDialog.ShowDialog();

            if (dr == DialogResult.OK)
            {
                // A clone of the chosen page settings is stored only when the dialog is confirmed,
                // and cancelling keeps the previous value. onPrint later reads the same key.
                string currDocBin = BinaryUtil.serializeToAsciiHex(pageSetupDialog.PageSettings.Clone());
                locSettings.setSetting(SpecificSettings.BaseElements.UserData, @"LastPageSettings", currDocBin);
            }

            enableMenuButtons(true);
        }

        private void onPrint()
        {
            disableMenuButtons();

            PrintDialog printDialog = new PrintDialog();

            string defaultPrinterSettings = BinaryUtil.serializeToAsciiHex(new PrinterSettings());

            // The stored printer settings are restored, falling back to a freshly created
            // PrinterSettings object.
            PrinterSettings currPrinter = (PrinterSettings)BinaryUtil.deserializeFromAsciiHex(locSettings.getSetting(SpecificSettings.BaseElements.UserData, @"LastPrinterSettings", defaultPrinterSettings));

            printDialog.PrinterSettings = currPrinter;

            // If the stored printer is no longer valid, the first installed printer is tried
            // instead.
            if (!printDialog.PrinterSettings.IsValid)
            {
                if (PrinterSettings.InstalledPrinters.Count > 0) printDialog.PrinterSettings.PrinterName = PrinterSettings.InstalledPrinters[0];
            }

            // With still no valid printer, a warning is shown and the method returns. Each return
            // path in this method calls enableMenuButtons(true) first.
            if (!printDialog.PrinterSettings.IsValid)
            {
                showResult(@"NoPrinters", MessageBoxIcon.Warning);
                enableMenuButtons(true);
                return;
            }

            if (printDialog.ShowDialog() != DialogResult.OK)
            {
                enableMenuButtons(true);
                return;
            }

            // The chosen printer settings are stored as soon as the print dialog is confirmed,
            // even if the file dialog below is then cancelled.
            string saveDocBin = BinaryUtil.serializeToAsciiHex(printDialog.PrinterSettings.Clone());
            locSettings.setSetting(SpecificSettings.BaseElements.UserData, @"LastPrinterSettings", saveDocBin);

            bool doNothing = false;
            string pdfFileName = "";
            if (printDialog.PrintToFile || printDialog.PrinterSettings.PrintToFile) // Mono's dialog only sets the latter
            {
                SaveFileDialog doc = new SaveFileDialog();
                doc.AddExtension = true;
                doc.CheckPathExists = true;
                doc.DefaultExt = "pdf";
                doc.Filter = @"pdf files (*.pdf)|*.pdf";
                doc.FilterIndex = 0;

                // The last PDF path supplies both the starting folder and the proposed file name.
                // If GetDirectoryName throws, the starting folder stays empty.
                string rac = "";
                string rac2 = locSettings.getSetting(SpecificSettings.BaseElements.UserData, @"LastPdfFile", "");
                if (!rac2.Trim().Equals(@""))
                {
                    try
                    {
                        rac = System.IO.Path.GetDirectoryName(rac2);
                    }
                    catch (Exception) { }
                }

                doc.InitialDirectory = rac;
                doc.FileName = rac2;
                doc.OverwritePrompt = true;
                doc.RestoreDirectory = true;
                doc.SupportMultiDottedExtensions = true;

                DialogResult fileDialogResult = doc.ShowDialog();

                // Cancelling the file dialog stops the print. A confirmed name is remembered and
                // becomes the file the print output goes to.
                if (fileDialogResult != DialogResult.OK)
                {
                    doNothing = true;
                }
                else
                {
                    pdfFileName = doc.FileName;

                    locSettings.setSetting(SpecificSettings.BaseElements.UserData, @"LastPdfFile", pdfFileName);

                    printDialog.PrinterSettings.PrintFileName = pdfFileName;
                }
            }

            if (doNothing)
            {
                enableMenuButtons(true);
                return;
            }

            PrintDocument printDocument = new PrintDocument();
            printDocument.PrinterSettings = printDialog.PrinterSettings;

            // The page settings saved by onPageSetup are applied, falling back to this printer's
            // default page settings.
            string defaultDoc = BinaryUtil.serializeToAsciiHex(printDocument.DefaultPageSettings.Clone());

            PageSettings currDoc = (PageSettings)BinaryUtil.deserializeFromAsciiHex(locSettings.getSetting(SpecificSettings.BaseElements.UserData, @"LastPageSettings", defaultDoc));

            printDocument.DefaultPageSettings = currDoc;
            // The selected device configuration draws the pages through these three events. The
            // handlers are removed again after Print returns, so the document does not keep its
            // references to the configuration.
            printDocument.BeginPrint += locSelectedDeviceConf.onBeginPrint;
            printDocument.PrintPage += locSelectedDeviceConf.onPrintPage;
            printDocument.EndPrint += locSelectedDeviceConf.onEndPrint;
            try
            {
                printDocument.Print();
            }
            catch (Win32Exception)
            {
                showResult(@"FileAlreadyOpen", new string[] { printDocument.PrinterSettings.PrintFileName }, MessageBoxIcon.Error);
            }
            printDocument.BeginPrint -= locSelectedDeviceConf.onBeginPrint;
            printDocument.PrintPage -= locSelectedDeviceConf.onPrintPage;
            printDocument.EndPrint -= locSelectedDeviceConf.onEndPrint;

            enableMenuButtons(true);
        }

        /// <summary>
        /// inizializza la configurazione con default di fabbrica
        /// </summary>
        /// <param name="silent"> true se non richiede conferme </param>
        private void initDefault(bool silent)
        {
            // With no device selected, the call is only logged.
            if (locSelectedDeviceConf == null)
            {
                Logger.LogError("locSelectedDeviceConf is null");
                return;
            }

            // Unless silent, the user must answer Yes, and any other answer leaves the
            // configuration unchanged.
            if (!silent)
            {
                if (askConfirm(@"ConfirmDefault", @"DoYouWantToDefault", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }
            }

            disableMenuButtons();
            // The reset covers only the category currently on display. updateUI then refreshes the
            // window from the changed configuration.
            locSelectedDeviceConf.initDefault(locCurrentOnDisplay);
            enableMenuButtons(false);

            updateUI();
        }

        /// <summary>
        /// inizializza la configurazione con impostazioni minime
        /// </summary>
        /// <param name="silent"> true se non richiede conferme </param>
        private void initMin(bool silent)
        {
            // With no device selected, the call is only logged.
            if (locSelectedDeviceConf == null)
            {
                Logger.LogError("locSelectedDeviceConf is null");
                return;
            }

            // Unless silent, the user must answer Yes to load the minimum settings.
            if (!silent)
            {
                if (askConfirm(null, @"DoYouWantToLoadMin", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }
            }

            disableMenuButtons();
            // This follows the same sequence as initDefault, but loads the minimum settings for
            // the category on display and then refreshes the UI.
            locSelectedDeviceConf.initMin(locCurrentOnDisplay);
            enableMenuButtons(false);

            updateUI();
        }
    }
}
