/*
 * Handles the form's file, confirmation and connection actions: loading and saving parameter
 * files, filling values with maximum, random or device values, searching items, and connecting to
 * a device and matching it with the configuration selected on the PC. Most actions follow one
 * pattern: disable the menu buttons, push a status message while the slow call runs, pop it, then
 * re-enable the buttons and refresh the UI. The shared state is the selected device configuration,
 * the settings store, the status message stack and the communication wrapper, whose abort flag is
 * set by abort and cleared at both ends of connect. Questions go through askConfirm, which can
 * skip the dialog by replaying an answer stored in the settings. Results go through showResult,
 * and both fill %1, %2 placeholders in localized text. Loading a file and detecting a connected
 * device can both switch the selected device through executeCommands before the configuration is
 * read.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.Biz.Comm;

namespace BoardPrg4.UI
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Fills the configuration of the displayed category with its maximum values. With silent
        /// set the Yes/No question is skipped. askConfirm gets no settings key, so the dialog
        /// offers no remember check and its answer is never stored.
        /// </summary>
        private void initMax(bool silent)
        {
            // With no selected configuration the error is only logged; the user sees no message
            // and the buttons are left untouched.
            if (locSelectedDeviceConf == null)
            {
                Logger.LogError("locSelectedDeviceConf is null");
                return;
            }
            if (!silent)
            {
                DialogResult result = askConfirm(null, "DoYouWantToLoadMax", MessageBoxButtons.YesNo);
                if (result != DialogResult.Yes) return;
            }
            // The menu buttons stay disabled while the configuration changes, then are re-enabled
            // and the view refreshed to show the new values.
            disableMenuButtons();
            locSelectedDeviceConf.initMax(locCurrentOnDisplay);
            enableMenuButtons(false);
            updateUI();
        }

        /// <summary>
        /// Same flow as initMax, but fills the displayed category with random values.
        /// </summary>
        private void initRandom(bool silent)
        {
            if (locSelectedDeviceConf == null)
            {
                Logger.LogError("locSelectedDeviceConf is null");
                return;
            }
            if (!silent)
            {
                DialogResult result = askConfirm(null, "DoYouWantToLoadRandom", MessageBoxButtons.YesNo);
                if (result != DialogResult.Yes) return;
            }
            disableMenuButtons();
            locSelectedDeviceConf.initRandom(locCurrentOnDisplay);
            enableMenuButtons(false);
            updateUI();
        }

        /// <summary>
        /// Returns whether the caller may go on and drop the current configuration. It returns true
        /// when nothing is selected, nothing is modified, the user answers No, or the user answers
        /// Yes and the save succeeds. It returns false on Cancel, or when the save fails or its
        /// file dialog is cancelled.
        /// </summary>
        private bool checkModifiedAndSave()
        {
            if (locSelectedDeviceConf == null) return true;
            if (!locSelectedDeviceConf.isModified()) return true;
            DialogResult result = askConfirm(null, "DoYouWantToSave", MessageBoxButtons.YesNoCancel);
            if (result == DialogResult.Yes)
            {
                // saveToFile runs non-silently here, so the user picks the file name. A cancelled
                // save dialog returns false and blocks the caller just like Cancel.
                if (saveToFile(null, false)) return true;
            }
            else if (result == DialogResult.No)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads a .par file into the selected configuration. The file's device description is read
        /// first. It is then compared with the product code and firmware level selected on the PC,
        /// and the connection and import state are checked. From that the method may ask the user,
        /// switch to another device, or only read the parameter blocks. silent skips the file
        /// dialog and every question. calledByImport keeps the current device instead of switching
        /// it.
        /// </summary>
        private void loadFromFile(string filename, bool silent, bool calledByImport)
        {
            // Every exit below re-enables the buttons. Only the cancelled file dialog passes true
            // to enableMenuButtons; all other exits pass false.
            disableMenuButtons();
            if (!silent)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.AddExtension = true;
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.DefaultExt = "par";
                dlg.Filter = "par files (*.par)|*.par|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                string initialDirectory = "";
                // The last used file, stored under LastParFile, sets both the dialog's starting
                // folder and the preselected name.
                string laspParFile = locSettings.getSetting(SpecificSettings.BaseElements.UserData, "LastParFile", "");
                if (!laspParFile.Trim().Equals(""))
                {
                    // If Path.GetDirectoryName throws on a malformed stored path, the dialog opens
                    // with no starting folder instead of failing.
                    try
                    {
                        initialDirectory = Path.GetDirectoryName(laspParFile);
                    }
                    catch (Exception) { }
                }
                dlg.InitialDirectory = initialDirectory;
                dlg.FileName = laspParFile;
                dlg.Multiselect = false;
                dlg.SupportMultiDottedExtensions = true;
                DialogResult result = dlg.ShowDialog();
                if (result != DialogResult.OK)
                {
                    enableMenuButtons(true);
                    return;
                }
                filename = dlg.FileName;
            }
            // The path is stored before any loading, and also for silent calls. A load that fails
            // later still updates LastParFile.
            locSettings.setSetting(SpecificSettings.BaseElements.UserData, "LastParFile", filename);

            List<SpecificDevice> specificDevices = new List<SpecificDevice>();
            int selectedVersion = 0;
            locStatusMessages.push("MessageStatus#LoadingDeviceInfo");
            ErrorUtil error = new ErrorUtil();
            // Reads only the device description from the file. The candidate devices go into
            // specificDevices and the file's version into selectedVersion, both by ref. Any error
            // code ends the load here.
            DeviceConfErrorCodes error_code = DeviceConfiguration.loadDevInfoFromFile(locDevicesList, filename, ref specificDevices, ref selectedVersion, error, locLanguages);
            locStatusMessages.pop();
            if (error_code != DeviceConfErrorCodes.none)
            {
                if (!silent)
                {
                    showResult(error_code.ToString(), MessageBoxIcon.Error);
                }
                enableMenuButtons(false);
                updateUI();
                return;
            }

            bool read_block_file = false;
            DeviceConfiguration blockConf = null;
            // A file naming no device is read straight into the current configuration by silent
            // and import calls. An interactive call must confirm FileWithoutDeviceInfo first.
            if (specificDevices.Count == 0)
            {
                //nessun device specificato
                if (silent || calledByImport)
                {
                    read_block_file = true;
                }
                else
                {
                    DialogResult result = askConfirm(null, "FileWithoutDeviceInfo", MessageBoxButtons.YesNo);
                    if (result != DialogResult.Yes)
                    {
                        enableMenuButtons(false);
                        updateUI();
                        return;
                    }
                    read_block_file = true;
                }
            }
            else
            {
                bool isDifferentFile = false;
                bool deviceIdentifiedOnPc = false;
                // Only the first listed device is compared. The file counts as different when
                // nothing is selected, when the product code differs, or when the code matches but
                // the firmware level does not. deviceIdentifiedOnPc records that the product code
                // matched.
                if (locSelectedDeviceConf == null)
                {
                    isDifferentFile = true;
                }
                else if (!locSelectedDeviceConf.specificDevice.productCode.Equals(specificDevices[0].productCode))
                {
                    isDifferentFile = true;
                }
                else
                {
                    deviceIdentifiedOnPc = true;
                    if (locSelectedDeviceConf.firmwareLevel != selectedVersion)
                    {
                        isDifferentFile = true;
                    }
                }

                // Same device and level: the blocks are read directly, and blockConf stays null.
                if (!isDifferentFile)
                {
                    read_block_file = true;
                }
                else
                {
                    bool selectDevice = false;
                    SpecificDevice selectedSpecificDevice = specificDevices[0];
                    bool connected = false;
                    if (locSelectedDeviceConf != null) connected = locSelectedDeviceConf.connected;
                    // A switch to the file's device is considered only when no device is connected
                    // and this is not an import. Otherwise the current device is kept and only the
                    // blocks are read.
                    if (!connected && !calledByImport)
                    {
                        // Same product code with another firmware level re-selects the device at
                        // the file's level without asking.
                        if (deviceIdentifiedOnPc)
                        {
                            selectDevice = true;
                        }
                        else
                        {
                            // With several candidates, the user picks one and a version in
                            // SelectDeviceForm, which overwrites selectedSpecificDevice and
                            // selectedVersion by ref. A silent call takes the first candidate.
                            if (specificDevices.Count > 1)
                            {
                                if (silent)
                                {
                                    selectDevice = true;
                                }
                                else
                                {
                                    disableMenuButtons();
                                    locStatusMessages.push("MessageStatus#SelectDevice");
                                    SelectDeviceForm dlg = new SelectDeviceForm();
                                    bool result = dlg.Execute(this, locLanguages, locSettings, locDevicesList, programOptions, specificDevices, ref selectedSpecificDevice, ref selectedVersion);
                                    locStatusMessages.pop();
                                    // A cancelled selection leaves selectDevice false, so the
                                    // current device is kept and the file is still read into it
                                    // below.
                                    enableMenuButtons(!result);
                                    selectDevice = result;
                                }
                            }
                            else
                            {
                                if (silent)
                                {
                                    selectDevice = true;
                                }
                                else
                                {
                                    // With a single candidate, the switch is automatic when the
                                    // PROJECT display option is off or nothing is selected.
                                    // Otherwise the user compares both devices, each shown as
                                    // name, product code and formatted version.
                                    if (!locDisplayOptions[(int)AllDisplayOptions.PROJECT] || locSelectedDeviceConf == null)
                                    {
                                        selectDevice = true;
                                    }
                                    else
                                    {
                                        StringBuilder selectedDevice = new StringBuilder();
                                        selectedDevice.Append(selectedSpecificDevice.device.name);
                                        selectedDevice.Append(" ");
                                        selectedDevice.Append(selectedSpecificDevice.productCode);
                                        selectedDevice.Append(" (");
                                        selectedDevice.Append(
                                            VersionUtil.formatVersion(selectedVersion));
                                        selectedDevice.Append(")");
                                        StringBuilder actualDevice = new StringBuilder();
                                        actualDevice.Append(locSelectedDeviceConf.specificDevice.device.name);
                                        actualDevice.Append(" ");
                                        actualDevice.Append(locSelectedDeviceConf.specificDevice.productCode);
                                        actualDevice.Append(" (");
                                        actualDevice.Append(
                                            VersionUtil.formatVersion(locSelectedDeviceConf.firmwareLevel));
                                        actualDevice.Append(")");
                                        string caption = locLanguages.getMessage("Confirm", "Title");
                                        // Yes switches to the file's device. No keeps the PC
                                        // device and still loads the file into it. Cancel, or
                                        // closing the box, aborts the load.
                                        switch (MessageBox.Show(
                                            locLanguages.getMessage("Confirm", "DifferentDeviceOnFile").Replace("%1", selectedDevice.ToString()).Replace("%2", actualDevice.ToString()),
                                            caption,
                                            MessageBoxButtons.YesNoCancel,
                                            MessageBoxIcon.Question))
                                        {
                                            case DialogResult.Yes:
                                                selectDevice = true;
                                                break;
                                            case DialogResult.No: break;
                                            default:
                                                //cancel
                                                enableMenuButtons(false);
                                                updateUI();
                                                return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With a connected device or an import, the device is never switched.
                        // Silent calls or an empty selection skip the question; otherwise
                        // declining DifferentDeviceOnFile2 aborts.
                        if (silent || locSelectedDeviceConf == null)
                        {
                            read_block_file = true;
                        }
                        else
                        {
                            StringBuilder selectedDevice = new StringBuilder();
                            selectedDevice.Append(selectedSpecificDevice.device.name);
                            selectedDevice.Append(" ");
                            selectedDevice.Append(selectedSpecificDevice.productCode);
                            selectedDevice.Append(" (");
                            selectedDevice.Append(
                                VersionUtil.formatVersion(selectedVersion));
                            selectedDevice.Append(")");
                            StringBuilder actualDevice = new StringBuilder();
                            actualDevice.Append(locSelectedDeviceConf.specificDevice.device.name);
                            actualDevice.Append(" ");
                            actualDevice.Append(locSelectedDeviceConf.specificDevice.productCode);
                            actualDevice.Append(" (");
                            actualDevice.Append(
                                VersionUtil.formatVersion(locSelectedDeviceConf.firmwareLevel));
                            actualDevice.Append(")");
                            string[] replace = new string[2];
                            replace[0] = selectedDevice.ToString();
                            replace[1] = actualDevice.ToString();
                            // This question uses the ConfirmImport settings key, so a remembered
                            // Yes skips it on later loads.
                            DialogResult result = askConfirm("ConfirmImport", "DifferentDeviceOnFile2", replace, MessageBoxButtons.YesNo);
                            if (result != DialogResult.Yes)
                            {
                                enableMenuButtons(false);
                                updateUI();
                                return;
                            }
                            read_block_file = true;
                        }
                    }

                    // Every branch that reaches here builds the block definitions for the chosen
                    // device and version through fromBrdFile, which may update selectedVersion by
                    // ref. The expert mode from the program options is applied to the result.
                    locStatusMessages.push("MessageStatus#LoadingDeviceInfo");
                    error = new ErrorUtil();
                    blockConf = DeviceConfiguration.fromBrdFile(selectedSpecificDevice, ref selectedVersion, locDataFoldersPath, locCommonLanguages, error, locLanguages);
                    if (blockConf != null)
                    {
                        blockConf.setExpertMode(programOptions.getBooleanOption("ExpertMode", false));
                    }
                    locStatusMessages.pop();
                    // Any collected error aborts before a device switch happens, so a failed build
                    // never changes the selected device.
                    if (error.Count > 0)
                    {
                        enableMenuButtons(false);
                        updateUI();
                        return;
                    }

                    // The switch goes through the SELECT_DEVICE command, with name, product code
                    // and version passed as strings. If the command fails, the file is not read.
                    if (selectDevice)
                    {
                        if (!executeCommands(new UICommand(UICommandType.SELECT_DEVICE,
                            new string[] { selectedSpecificDevice.device.name, selectedSpecificDevice.productCode, selectedVersion.ToString() }, silent)))
                        {
                            enableMenuButtons(false);
                            updateUI();
                            return;
                        }
                    }
                    read_block_file = true;
                }
            }

            // read_block_file is set on every path that gets here, so the else branch is reached
            // only when no configuration is selected. Its CommandNotExecuted message is shown even
            // for silent calls.
            if (read_block_file && locSelectedDeviceConf != null)
            {
                locStatusMessages.push("MessageStatus#LoadConfigFromFile");
                // blockConf is null when the file named no device or matched the PC. Otherwise it
                // carries the block layout built above for the file's device.
                error_code = locSelectedDeviceConf.loadFromFile(filename, blockConf, error);
                locStatusMessages.pop();
                if (error_code == DeviceConfErrorCodes.none)
                {
                    // After a successful load outside the PROJECT display, the configuration view
                    // is opened silently if it is not already checked.
                    if (!locDisplayOptions[(int)AllDisplayOptions.PROJECT])
                    {
                        if (!toolStripMenuViewConfiguration.Checked)
                        {
                            UICommand command = new UICommand(UICommandType.SHOW_CONFIG, null, true);
                            executeCommands(command);
                        }
                    }
                }
                else
                {
                    if (!silent)
                    {
                        showResult(error_code.ToString(), MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                string caption = locLanguages.getMessage("Result", "Title");
                showResult("CommandNotExecuted", MessageBoxIcon.Error);
            }

            enableMenuButtons(false);
            updateUI();
        }

        /// <summary>
        /// Writes the selected configuration to a .par file. Returns true only when saveToFile
        /// reports no error; it also returns false when nothing is selected or the dialog is
        /// cancelled. With silent set, the given filename is used as is and neither dialog nor
        /// error message appears.
        /// </summary>
        private bool saveToFile(string filename, bool silent)
        {
            if (locSelectedDeviceConf == null)
            {
                Logger.LogError("locSelectedDeviceConf is null");
                return false;
            }
            disableMenuButtons();
            if (!silent)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.AddExtension = true;
                dlg.CheckPathExists = true;
                dlg.DefaultExt = "par";
                dlg.Filter = "par files (*.par)|*.par|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                string initialDirectory = "";
                string laspParFile = locSettings.getSetting(SpecificSettings.BaseElements.UserData, "LastParFile", "");
                if (!laspParFile.Trim().Equals(""))
                {
                    try
                    {
                        initialDirectory = Path.GetDirectoryName(laspParFile);
                    }
                    catch (Exception) { }
                }
                dlg.InitialDirectory = initialDirectory;
                dlg.FileName = laspParFile;
                dlg.OverwritePrompt = true;
                dlg.RestoreDirectory = true;
                dlg.SupportMultiDottedExtensions = true;
                // ShowDialog is wrapped so that an exception leaves the result at Cancel and the
                // save is treated as cancelled.
                DialogResult result = DialogResult.Cancel;
                try
                {
                    result = dlg.ShowDialog();
                }
                catch (Exception) { }
                if (result != DialogResult.OK)
                {
                    enableMenuButtons(true);
                    return false;
                }
                filename = dlg.FileName;
                // Unlike loading, LastParFile is updated only when the user picked the file.
                // Silent saves, such as the temporary file written by autoDetect, leave it
                // unchanged.
                locSettings.setSetting(SpecificSettings.BaseElements.UserData, "LastParFile", filename);
            }

            locStatusMessages.push("MessageStatus#SaveConfigToFile");
            // filename is passed by ref, so the configuration can change the final path. Only the
            // error code is used afterwards.
            DeviceConfErrorCodes error_code = locSelectedDeviceConf.saveToFile(ref filename);
            locStatusMessages.pop();
            if (error_code != DeviceConfErrorCodes.none)
            {
                if (!silent)
                {
                    showResult(error_code.ToString(), MessageBoxIcon.Error);
                }
            }

            enableMenuButtons(false);
            updateUI();
            return (error_code == DeviceConfErrorCodes.none);
        }

        /// <summary>
        /// Copies the values read from the device over the edited values of the given category. The
        /// question uses the ConfirmCopyIntoPc key, which it shares with the context menu's
        /// cancel-differences item, so one remembered Yes skips both.
        /// </summary>
        private void copyDeviceToEdit(bool silent, DisplayCategoryType categoryType)
        {
            if (locSelectedDeviceConf == null)
            {
                Logger.LogError("locSelectedDeviceConf is null");
                return;
            }
            if (!silent)
            {
                DialogResult result = askConfirm("ConfirmCopyIntoPc", "DoYouWantToCopyDeviceIntoPc", MessageBoxButtons.YesNo);
                if (result != DialogResult.Yes) return;
            }
            disableMenuButtons();
            locSelectedDeviceConf.copyDeviceToEdit(categoryType);
            enableMenuButtons(false);
            updateUI();
        }

        /// <summary>
        /// Searches the menus of the displayed category for the text in the search box, switches to
        /// the tab showing the matching menu and selects the item there. CONFIG searches six menu
        /// groups and COUNTERS only the counters menu; any other category passes an empty list.
        /// </summary>
        private void searchItem()
        {
            string searchString = this.toolStripTextBoxSearch.Text.Trim();
            // The trimmed text is written back so the box shows exactly what was searched. An
            // empty search only refreshes the UI.
            this.toolStripTextBoxSearch.Text = searchString;
            if (searchString.Length > 0)
            {
                //cerco l'oggetto da selezionare
                bool found = false;
                Menus menu_found = null;
                AMenu item_found = null;
                Parameter param_found = null;
                List<Menus> menus = new List<Menus> { };
                switch (locCurrentOnDisplay)
                {
                    case DisplayCategoryType.CONFIG:
                        menus.Add(locSelectedDeviceConf.parametersMenus);
                        menus.Add(locSelectedDeviceConf.IOsMenus);
                        menus.Add(locSelectedDeviceConf.altConfigMenu);
                        menus.Add(locSelectedDeviceConf.timersMenu);
                        menus.Add(locSelectedDeviceConf.calendarsMenu);
                        menus.Add(locSelectedDeviceConf.logsMenu);
                        break;
                    case DisplayCategoryType.COUNTERS:
                        menus.Add(locSelectedDeviceConf.countersMenu);
                        break;
                }
                // search fills menu_found, item_found and param_found by ref; only item_found
                // decides whether a match was found.
                locSelectedDeviceConf.search(menus, searchString, ref menu_found, ref item_found, ref param_found);
                if (item_found != null)
                {

                    // Finds the category whose connected object is the very Menus instance found,
                    // compared by reference.
                    foreach (DisplayCategory cat in locAllDisplayCategories)
                    {
                        if ((cat.connectedObject is Menus) && ((Menus)cat.connectedObject == menu_found))
                        {
                            // If that category is not current, the Tag of its tab holds the
                            // command that opens it. That command runs non-silently before the
                            // item is selected.
                            if (locCurrentCategory != cat && cat.container is TabPage)
                            {
                                TabPage myPage = (TabPage)cat.container;
                                if (myPage.Tag is UICommandType)
                                {
                                    UICommandType ct = (UICommandType)myPage.Tag;
                                    UICommand command = new UICommand(ct, null, false);
                                    executeCommands(command);
                                }
                            }
                            cat.uiManager.selectItem(item_found, param_found);
                            found = true;
                            break;
                        }
                    }
                }
                // This is also reached when an item was found but no category shows its menu.
                if (!found)
                {
                    showResult("ElementNotFound", MessageBoxIcon.Information);
                }
            }
            updateUI();
        }

        /// <summary>
        /// Writes -1 under every key in SpecificSettings.choiceKeys. For any of these keys that
        /// askConfirm reads, -1 means no stored answer, so that question is asked again.
        /// </summary>
        private void clearChoices()
        {
            disableMenuButtons();
            if (locSettings != null)
            {
                foreach (string key in SpecificSettings.choiceKeys)
                {
                    locSettings.setSetting(SpecificSettings.BaseElements.UserData, key, "-1");
                }
            }
            enableMenuButtons(false);
            updateUI();
        }

        /// <summary>
        /// Handles the Default and Cancel Differences context menu items. It walks from the clicked
        /// item to its ContextMenuStrip and then to the control the menu was opened on. From there
        /// it picks the target: the whole category of the selected tab, the menu in the selected
        /// tree node, or the parameter in the current grid row. The chosen action is applied to
        /// that one target only.
        /// </summary>
        private void manageContextMenu(object sender)
        {
            if (locSelectedDeviceConf == null)
            {
                Logger.LogError("locSelectedDeviceConf is null");
                return;
            }
            if (sender == null)
            {
                Logger.LogError("menuItemsender is null");
                return;
            }
            if (!(sender is ToolStripItem))
            {
                Logger.LogError("sender isn't ToolStripItem");
                return;
            }
            ToolStripItem menuItem = (ToolStripItem)sender;
            if (menuItem.Owner == null)
            {
                Logger.LogError("menuItem.Owner is null");
                return;
            }
            if (!(menuItem.Owner is ContextMenuStrip))
            {
                Logger.LogError("menuItem.Owner isn't ContextMenuStrip");
                return;
            }
            ContextMenuStrip owner = (ContextMenuStrip)menuItem.Owner;
            if (owner.SourceControl == null)
            {
                Logger.LogError("owner.SourceControl is null");
                return;
            }
            Control mySourceControl = owner.SourceControl;
            IUiObject container = null;
            AMenu menu = null;
            Parameter parameter = null;
            // Tabs map to categories by comparing each category's container with the selected tab.
            // The category's connected object then acts on the whole category.
            if (mySourceControl == this.tabControlCategories)
            {
                TabPage selectedTab = this.tabControlCategories.SelectedTab;
                foreach (DisplayCategory category in locAllDisplayCategories)
                {
                    if (category.container == selectedTab)
                    {
                        container = category.connectedObject;
                        break;
                    }
                }
            }
            else if (mySourceControl is TreeView)
            {
                // Only a selected node whose Tag is an AMenu gives a target; any other node leaves
                // menu null.
                TreeNode node = ((TreeView)mySourceControl).SelectedNode;
                if (node != null)
                {
                    if (node.Tag != null)
                    {
                        if (node.Tag is AMenu)
                        {
                            menu = (AMenu)node.Tag;
                        }
                    }
                }
            }
            else if (mySourceControl is DataGridView)
            {
                DataGridView dgv = (DataGridView)mySourceControl;
                if (dgv.CurrentCell != null)
                {
                    // Only the row of the current cell matters, and a row whose Tag is not a
                    // Parameter gives no target.
                    int currentRow = dgv.CurrentCell.RowIndex;
                    DataGridViewRow row = dgv.Rows[currentRow];
                    if (row.Tag != null)
                    {
                        if (row.Tag is Parameter)
                        {
                            parameter = (Parameter)row.Tag;
                        }
                    }
                }
            }

            //chiedo conferma
            if (container != null || menu != null || parameter != null)
            {
                // A question is asked only when a target was found. Any sender other than the two
                // items leaves result at No and returns. With no target, the code below runs with
                // all three null and changes nothing.
                DialogResult result = DialogResult.No;
                if (sender == this.contextMenuDataDefault)
                {
                    // ConfirmDefault and ConfirmCopyIntoPc are settings keys, so a remembered Yes
                    // skips these questions.
                    result = askConfirm("ConfirmDefault", "DoYouWantToDefault", MessageBoxButtons.YesNo);
                }
                else if (sender == this.contextMenuDataCancelDifferences)
                {
                    result = askConfirm("ConfirmCopyIntoPc", "DoYouWantToCopyDeviceIntoPc", MessageBoxButtons.YesNo);
                }
                if (result != DialogResult.Yes) return;
            }
            disableMenuButtons();
            // Auto update is suspended while values change and resumed with
            // enableAutoUpdate(true). No early return sits between the two calls.
            locSelectedDeviceConf.disableAutoUpdate();
            if (sender == this.contextMenuDataDefault)
            {
                if (container != null)
                {
                    container.setToDefaultValue(locSelectedDeviceConf);
                }
                else if (menu != null)
                {
                    menu.setToDefaultValue(locSelectedDeviceConf);
                }
                else if (parameter != null)
                {
                    parameter.setToDefaultValue(locSelectedDeviceConf);
                }
            }
            else if (sender == this.contextMenuDataCancelDifferences)
            {
                if (container != null)
                {
                    container.copyDeviceToEdit(locSelectedDeviceConf);
                }
                else if (menu != null)
                {
                    menu.copyDeviceToEdit(locSelectedDeviceConf);
                }
                else if (parameter != null)
                {
                    parameter.copyDeviceToEdit(locSelectedDeviceConf);
                }
            }
            locSelectedDeviceConf.enableAutoUpdate(true);
            enableMenuButtons(false);
            updateUI();
        }

        /// <summary>
        /// Public overload with no placeholder values.
        /// </summary>
        public DialogResult askConfirm(string settingsKey, string msgKey, MessageBoxButtons buttons)
        {
            return this.askConfirm(settingsKey, msgKey, null, buttons);
        }

        /// <summary>
        /// Shows a localized confirmation or returns a remembered answer. When settingsKey is
        /// given, the value stored under it is read. A non-negative number is cast to DialogResult
        /// and returned without a dialog if the offered buttons include it. Otherwise ConfirmForm
        /// is shown, with a remember check only when a key exists.
        /// </summary>
        private DialogResult askConfirm(string settingsKey, string msgKey, string[] replace, MessageBoxButtons buttons)
        {
            string caption = locLanguages.getMessage("Confirm", "Title");
            string msg = locLanguages.getMessage("Confirm", msgKey);
            if (replace != null)
            {
                for (int i = 0; i < replace.Length; i++)
                {
                    // %1 takes replace[0], %2 takes replace[1], and so on, in order. With ten or
                    // more values, replacing %1 would also hit the start of %10.
                    string to_replace = "%" + (i + 1).ToString("0");
                    msg = msg.Replace(to_replace, replace[i]);
                }
            }
            DialogResult result = DialogResult.Cancel;
            bool showMessage = true;

            //verifico se deve visualizzare il messaggio
            if (settingsKey != null)
            {
                // The default -1 means nothing is stored. Text that fails TryParse leaves value at
                // 0, which is DialogResult.None; it matches no case, so the dialog is shown.
                string storedResult = locSettings.getSetting(SpecificSettings.BaseElements.UserData, settingsKey, "-1").Trim();
                int value;
                int.TryParse(storedResult, out value);
                if(value >= 0)
                {
                    try
                    {
                        // Casting an int to an enum does not throw, so any number gets here and
                        // the switch below filters it. For example, a stored 6 is Yes: with YesNo
                        // buttons, Yes is returned without a dialog.
                        result = (DialogResult)value;
                        switch(result)
                        {
                            // A stored answer is replayed only if the current buttons offer it. A
                            // stored Cancel (2) is replayed for YesNoCancel, but for YesNo the
                            // dialog is shown instead.
                            case DialogResult.Retry:
                                if (buttons == MessageBoxButtons.AbortRetryIgnore || buttons == MessageBoxButtons.RetryCancel)
                                    showMessage = false;
                                break;
                            case DialogResult.Ignore:
                                if (buttons == MessageBoxButtons.AbortRetryIgnore)
                                    showMessage = false;
                                break;
                            case DialogResult.Abort:
                                if (buttons == MessageBoxButtons.AbortRetryIgnore)
                                    showMessage = false;
                                break;
                            case DialogResult.OK:
                                if (buttons == MessageBoxButtons.OK || buttons == MessageBoxButtons.OKCancel)
                                    showMessage = false;
                                break;
                            case DialogResult.Cancel:
                                if (buttons == MessageBoxButtons.RetryCancel ||
                                    buttons == MessageBoxButtons.OKCancel ||
                                    buttons == MessageBoxButtons.YesNoCancel)
                                    showMessage = false;
                                break;
                            case DialogResult.Yes:
                            case DialogResult.No:
                                if (buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel)
                                    showMessage = false;
                                break;
                        }
                    }
                    catch (Exception) { }
                }
            }

            if (showMessage)
            {
                bool saveresult = false;
                // The remember check is offered only when there is a key to store the answer
                // under.
                bool showCheck = (settingsKey != null);
                result = ConfirmForm.execute(this, caption, msg, buttons, showCheck, ref saveresult, locSettings, locLanguages);
                if(saveresult)
                {
                    // Only positive answers are stored. No and Cancel are never remembered, so a
                    // declined question is asked again next time.
                    if (result == DialogResult.OK || result == DialogResult.Yes)
                    {
                        int value = (int)result;
                        locSettings.setSetting(SpecificSettings.BaseElements.UserData, settingsKey, value.ToString());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Overload without placeholder values.
        /// </summary>
        public void showResult(string msgKey, MessageBoxIcon icon)
        {
            this.showResult(msgKey, null, icon);
        }

        /// <summary>
        /// Shows a localized OK message from the Result section, with %n placeholders filled the
        /// same way as in askConfirm. Stored settings never suppress it.
        /// </summary>
        public void showResult(string msgKey, string[] replace, MessageBoxIcon icon)
        {
            string caption = locLanguages.getMessage("Result", "Title");
            string msg = locLanguages.getMessage("Result", msgKey);
            if(replace != null)
            {
                for (int i = 0; i < replace.Length; i++)
                {
                    string to_replace = "%" + (i + 1).ToString("0");
                    msg = msg.Replace(to_replace, replace[i]);
                }
            }
            MessageBox.Show(msg, caption, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Returns true when work should stop. That is when the form is closing (this case is
        /// logged), when abort has set the wrapper's abort flag, or when the progress bar reports
        /// an abort.
        /// </summary>
        private bool checkAbort()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }
            if (locCommWrapper.abort)
            {
                return true;
            }
            return locProgressBar.progressCheckAbort();
        }

        /// <summary>
        /// Connects to the device and, on success, runs autoDetect to match it with the PC
        /// configuration. When autoDetect switches to a newly detected device, it reports no
        /// success and asks for a repeat. The link is then dropped and the connection is retried
        /// after one second, so the next pass checks the device against the new selection.
        /// </summary>
        private void connect(bool silent, ConnectMode connectMode)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // The abort flag is cleared at the start and at the end, so an abort raised during
            // this call affects only this call.
            locCommWrapper.abort = false;
            disableMenuButtons();
            bool repeat = true;
            while (repeat)
            {
                repeat = false;
                bool connectionSuccess = false;
                locStatusMessages.push("MessageStatus#Connecting");
                // connect returns -1, 0, 1 or 2 as handled below. Any other value shows nothing
                // and counts as a failure.
                int connectionResult = locCommWrapper.connect();
                locStatusMessages.pop();
                switch (connectionResult)
                {
                    case -1:
                        if (!silent)
                        {
                            showResult("CannotGetIpFromSimone", MessageBoxIcon.Information);
                        }
                        break;
                    case 1:
                        if (!silent)
                        {
                            showResult("ConnectCommResourceUnavailable", MessageBoxIcon.Information);
                        }
                        break;
                    case 2:
                        if (!silent)
                        {
                            showResult("ConnectNoAnswer", MessageBoxIcon.Information);
                        }
                        break;
                    case 0:
                        autoDetect(silent, out connectionSuccess, out repeat, connectMode);
                        // An abort raised during autoDetect stops the retry even if a new device
                        // was selected.
                        if (locCommWrapper.abort) {
                            repeat = false;
                        }
                        break;
                }
                // Every unsuccessful pass disconnects and waits one second before a possible
                // retry. A successful pass adds the background messages and ends the loop.
                if (!connectionSuccess)
                {
                    locCommWrapper.disconnect();
                    Thread.Sleep(1000);
                }
                else
                {
                    this.addBackGroundMessages();
                }
            }
            enableMenuButtons(false);
            updateUI();
            locCommWrapper.abort = false;
        }

        /// <summary>
        /// Reads the controller ID and compares it with the configuration selected on the PC.
        /// sameAsPc is true only when both firmware code and version match. newSelected is true
        /// when the PC selection was switched to the detected device. On a mismatch in an
        /// interactive call with a displayed category, forReading switches without asking and
        /// standard asks the user. forWriting refuses a different device, and for a new release it
        /// switches while keeping the edited values.
        /// </summary>
        private void autoDetect(bool silent, out bool sameAsPc, out bool newSelected, ConnectMode connectMode)
        {
            sameAsPc = false;
            newSelected = false;
            string productID = "";
            if (locCommWrapper.readControllerID(out productID) != DeviceConfErrorCodes.none)
            {
                if (!silent)
                {
                    showResult("CannotReadID", MessageBoxIcon.Error);
                }
                return;
            }

            List<SpecificDevice> specificDevices = new List<SpecificDevice>();
            string device_swcode = "";
            int selectedVersion = 0;
            // The trimmed, upper-cased ID ends with four digits: two for the major and two for the
            // minor version, and the rest is the firmware code. For example, XY0312 gives code XY,
            // major 3, minor 12 and selectedVersion 3*100+12 = 312. A part that fails to parse is
            // logged and counts as 0.
            productID = productID.Trim().ToUpper();
            if (productID.Length > 0)
            {
                device_swcode = productID.Substring(0, productID.Length - 4);
                int major = 0;
                if (!NumberUtil.TryParse(productID.Substring(productID.Length - 4, 2), out major))
                {
                    Logger.LogError("wrong major version in product id");
                }
                int minor = 0;
                if (!NumberUtil.TryParse(productID.Substring(productID.Length - 2, 2), out minor))
                {
                    Logger.LogError("wrong minor version in product id");
                }
                selectedVersion = major * 100 + minor;
                specificDevices = locDevicesList.findBySwCode(device_swcode);
            }
            // An empty ID or an unknown code leaves no candidates, and the ID is shown in the
            // error message.
            if (specificDevices.Count == 0)
            {
                if (!silent)
                {
                    showResult("ConnectCodeNotValid", new string[] { productID }, MessageBoxIcon.Error);
                }
                return;
            }

            bool isDifferentDevice = false;
            bool isDifferentRelease = false;
            SpecificDevice specificDevice = null;
            // With no selected configuration or device, the connected device always counts as
            // different.
            if (locSelectedDeviceConf != null)
            {
                specificDevice = locSelectedDeviceConf.specificDevice;
            }
            Device locDevice = null;
            if (specificDevice != null)
            {
                locDevice = specificDevice.device;
            }
            if (locDevice == null)
            {
                isDifferentDevice = true;
            }
            if (!isDifferentDevice)
            {
                // Firmware codes are compared ignoring case, since only the ID was upper-cased.
                if (string.Compare(locDevice.getFirmwareCodeByProductCode(specificDevice.productCode), device_swcode, true) != 0)
                {
                    isDifferentDevice = true;
                }
                else if (selectedVersion != locSelectedDeviceConf.firmwareLevel)
                {
                    isDifferentRelease = true;
                }
            }
            if (!isDifferentDevice && !isDifferentRelease)
            {
                //it'is the same device & the same release
                sameAsPc = true;
                return;
            }
            // By default the first candidate is used, and forReading presets the switch.
            bool connect = false;
            bool simulateDisconnect = false;
            if (connectMode == ConnectMode.forReading) connect = true;
            string newproductCode = specificDevices[0].device.name;
            string swCode = specificDevices[0].productCode;
            // Silent calls and an empty display switch without asking. When only the release
            // differs, the current device and product code are kept and only the version changes.
            if (silent || locCurrentOnDisplay == DisplayCategoryType.NONE)
            {
                connect = true;
                if (!isDifferentDevice)
                {
                    newproductCode = specificDevice.device.name;
                    swCode = specificDevice.productCode;
                }
            }
            else
            {
                string[] replace = new string[2];
                replace[0] = newproductCode + " - " + VersionUtil.formatVersion(selectedVersion);
                // replace[1] stays null when nothing is selected on the PC. String.Replace with a
                // null value removes the %2 placeholder.
                if (locSelectedDeviceConf != null && specificDevice != null && locDevice != null)
                {
                    replace[1] = locDevice.name + " - " + VersionUtil.formatVersion(locSelectedDeviceConf.firmwareLevel);
                }
                if (isDifferentDevice)
                {
                    // When writing, a different device is not switched here; the user is only
                    // told.
                    if (connectMode == ConnectMode.forWriting)
                    {
                        showResult("DifferentDeviceOnFile3", replace, MessageBoxIcon.Information);
                    }
                    else if (specificDevices.Count > 1)
                    {
                        // With several candidates, standard mode lets the user pick one and
                        // forReading takes the first. A cancelled pick sets connect false.
                        SpecificDevice theOtherSpecificDevice = specificDevices[0];
                        if (connectMode == ConnectMode.standard)
                        {
                            locStatusMessages.push("MessageStatus#SelectDevice");
                            int theOtherfwRelease = selectedVersion;
                            SelectDeviceForm dlg = new SelectDeviceForm();
                            connect = dlg.Execute(this, locLanguages, locSettings, locDevicesList, programOptions, specificDevices, ref theOtherSpecificDevice, ref theOtherfwRelease);
                            locStatusMessages.pop();
                        }
                        if (connect)
                        {
                            newproductCode = theOtherSpecificDevice.device.name;
                            swCode = theOtherSpecificDevice.productCode;
                        }
                    }
                    else
                    {
                        // With a single different candidate, standard mode asks under the
                        // ConfirmUpdatePcDevice key; forReading already has connect set.
                        if (connectMode == ConnectMode.standard)
                        {
                            DialogResult result = askConfirm("ConfirmUpdatePcDevice", "ConnectReleaseNotValid", replace, MessageBoxButtons.YesNo);
                            if (result == DialogResult.Yes)
                            {
                                connect = true;
                            }
                        }
                    }
                }
                else
                {
                    // Only the release differs. standard asks, and forWriting switches while
                    // keeping the edited values. forReading already has connect set.
                    switch (connectMode)
                    {
                        case ConnectMode.standard:
                            {
                                DialogResult result = askConfirm("ConfirmUpdatePcDevice", "ConnectReleaseNotValid", replace, MessageBoxButtons.YesNo);
                                if (result == DialogResult.Yes)
                                {
                                    connect = true;
                                }
                                break;
                            }
                        case ConnectMode.forWriting:
                            {
                                connect = true;
                                simulateDisconnect = true;
                                break;
                            }
                    }
                }
            }
            if (connect)
            {
                //matching
                locStatusMessages.push("MessageStatus#SelectDevice");
                string tempFilename = "";
                // For a write, the current values are saved silently to a temporary file before
                // SELECT_DEVICE. Afterwards defaults are set and the file is loaded back silently,
                // so the edited values carry over to the new release.
                if (simulateDisconnect)
                {
                    tempFilename = Path.GetTempFileName();
                    executeCommands(new UICommand(UICommandType.SAVE_FILE, tempFilename, true));
                }
                // The command result is not checked, and newSelected is set in any case, so
                // connect retries the connection.
                executeCommands(new UICommand(UICommandType.SELECT_DEVICE, new string[] { newproductCode, swCode, selectedVersion.ToString() }, false));
                if (simulateDisconnect)
                {
                    executeCommands(new UICommand(UICommandType.INIT_DEF, null, true));
                    executeCommands(new UICommand(UICommandType.LOAD_FILE, new object[] { tempFilename, true }, true));
                    try
                    {
                        // The temporary file is removed and any failure to delete it is ignored.
                        File.Delete(tempFilename);
                    }
                    catch (Exception) { }
                }
                locStatusMessages.pop();
                newSelected = true;
            }
        }

        /// <summary>
        /// Disconnects with the usual status message and button handling; silent changes nothing
        /// here.
        /// </summary>
        private void disconnect(bool silent)
        {
            disableMenuButtons();
            locStatusMessages.push("MessageStatus#Disconnecting");
            locCommWrapper.disconnect();
            locStatusMessages.pop();
            enableMenuButtons(false);
            updateUI();
        }

        /// <summary>
        /// Only sets the flag. connect and checkAbort read it, and connect clears it when it
        /// finishes.
        /// </summary>
        private void abort(bool silent)
        {
            locCommWrapper.abort = true;
        }

        /// <summary>
        /// Forwards to the communication wrapper without touching buttons, status messages or the
        /// UI.
        /// </summary>
        private void clearCounters()
        {
            locCommWrapper.clearCounters();
        }
    }
}
