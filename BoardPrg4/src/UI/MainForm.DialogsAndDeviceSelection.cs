/*
 * Handles the main window's language switch, access-level requests, modal dialogs, device loading
 * and the category tabs. Most dialog wrappers follow one pattern: disable the menu buttons, push a
 * status message, run the dialog, pop the message, re-enable the buttons, then call updateUI if
 * something changed. Device choices are routed through executeCommands as SELECT_DEVICE commands
 * that carry the device name, product code and version as text. SelectDevice builds
 * locSelectedDeviceConf and binds each display category to one of its menus. ShowCategories
 * rebuilds the tab pages for a category type, and onNewDisplayCategory moves the shared grid or
 * PLC manager into the chosen tab.
 */
namespace BoardPrg4.UI
{
  using System;
  using System.IO;
  using System.Drawing;
  using System.Reflection;
  using System.Collections.Generic;
  using System.Windows.Forms;

  using BoardPrg4.Biz;
  using BoardPrg4.Biz.Comm;
  using BoardPrg4.Biz.Utility;
  using BoardPrg4.GenericBiz;

  public partial class MainForm : Form
  {
    //-----------------------------------------------------------------
    private void onNewSelectedLanguage()
    {
      // Once the form is closing, no language is applied; the error is logged and no control is
      // touched.
      if (locClosing)
      {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      try
      {
        // The language index comes from the UserData setting "Language", which defaults to "1".
        // Text that Convert.ToInt16 cannot parse lands in the catch and is logged, and the
        // language already selected stays in use for the rest of the method.
        locLanguages.selectLanguage(Convert.ToInt16(locSettings.getSetting(SpecificSettings.BaseElements.UserData, "Language", "1")));
      }
      catch (Exception ex)
      {
        Logger.LogError(ex.Message);
      }

      // -----------------------
      string selLang = locLanguages.getLanguageName(locLanguages.getSelectedLanguage());

      // Menu items are matched to the selected language by their display text. Every drop-down
      // item is cast to ToolStripMenuItem, so the language menu must hold only such items.
      for (int i = 0; i < toolStripMenuFileLang.DropDownItems.Count; ++i)
      {
        ((ToolStripMenuItem)toolStripMenuFileLang.DropDownItems[i]).Checked = selLang.Equals(toolStripMenuFileLang.DropDownItems[i].Text);
      }
      // -----------------------
      locLanguages.loadFormAndControlTexts(this);
      // -----------------------
      var version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
      this.Text = Application.ProductName + " " + version.ToString() + " - " + this.Text;
      // -----------------------
      disableUpdate();
      // The five access-level entries are replaced by position, so the combo must already hold at
      // least five items. Their order must match the ProtectionLevel cast from SelectedIndex in
      // onNewAccessLevelRequired. The disableUpdate/enableUpdate bracket pairs with that method's
      // locDisableUpdate guard.
      toolStripComboAccessLevel.Items[0] = locLanguages.getMessage("MainForm", "toolStripCommands.toolStripLabelAccessLevel." + ProtectionLevel.None.ToString());
      toolStripComboAccessLevel.Items[1] = locLanguages.getMessage("MainForm", "toolStripCommands.toolStripLabelAccessLevel." + ProtectionLevel.User.ToString());
      toolStripComboAccessLevel.Items[2] = locLanguages.getMessage("MainForm", "toolStripCommands.toolStripLabelAccessLevel." + ProtectionLevel.Installer.ToString());
      toolStripComboAccessLevel.Items[3] = locLanguages.getMessage("MainForm", "toolStripCommands.toolStripLabelAccessLevel." + ProtectionLevel.Manufacturer.ToString());
      toolStripComboAccessLevel.Items[4] = locLanguages.getMessage("MainForm", "toolStripCommands.toolStripLabelAccessLevel." + ProtectionLevel.PRIVENO.ToString());
      enableUpdate();
      // -----------------------
      contextMenuDataDefault.Text = locLanguages.getMessage(this.Name, this.contextMenuDataDefault.Name);
      contextMenuDataCancelDifferences.Text = locLanguages.getMessage(this.Name, this.contextMenuDataCancelDifferences.Name);

      foreach (var iCategory in locAllDisplayCategories)
      {
        var ctrl = iCategory.container;
        // Each tab caption is looked up with the key "<tab control name>.<container name>".
        ctrl.Text = locLanguages.getMessage(this.Name, this.tabControlCategories.Name + "." + ctrl.Name);
      }
      // -----------------------
      var err = new ErrorUtil();
      // With no device selected, a null file manager is passed to the localized components.
      var locCurrentBrdFileManager = (locSelectedDeviceConf == null ? null : locSelectedDeviceConf.brdFileManager);
      ((Ilocalized)this.menuGridManager).onLanguageChange(locCurrentBrdFileManager, locLanguages, err);
      ((Ilocalized)plcManager).onLanguageChange(locCurrentBrdFileManager, locLanguages, err);
      ((Ilocalized)locStatusMessages).onLanguageChange(locCurrentBrdFileManager, null, err);
      // The device configuration is relocalized only when one is selected.
      if (locSelectedDeviceConf != null)
      {
        ((Ilocalized)locSelectedDeviceConf).onLanguageChange(locSelectedDeviceConf.brdFileManager, locLanguages, err);
      }
      updateUI();
      if (err.Count > 0)
      {
        err.showErrors();
      }
      err.close();
      err = null;
      // -----------------------
    }

    private void onNewAccessLevelRequired()
    {
      // Selection changes made while updates are disabled, such as the item relabelling in
      // onNewSelectedLanguage, are ignored here.
      if (locDisableUpdate > 0)
      {
        return;
      }

      disableUpdate();
      bool bError = false;
      UInt16 accessPwd = 0;

      // The combo index is cast straight to the enum, so index 0 is None, 1 User, 2 Installer, 3
      // Manufacturer and 4 PRIVENO.
      ProtectionLevel newlevel = (ProtectionLevel)toolStripComboAccessLevel.SelectedIndex;

      // Level None needs no password; accessPwd stays 0 and that value is sent.
      if (newlevel != ProtectionLevel.None)
      {
        string insertedChoice = "";

        string question = locLanguages.getMessage("PasswordForm", "AccessCode");
        // "%1" in the localized question is replaced by the enum name, e.g. "Installer".
        question = question.Replace("%1", newlevel.ToString());

        // If the dialog is not confirmed with OK, bError is set and no access code is sent.
        if (PasswordForm.execute(this, question, false, true, out insertedChoice, locSettings, locLanguages) != System.Windows.Forms.DialogResult.OK)
        {
          bError = true;
        }
        else
        {
          // An empty entry skips parsing, so 0 is sent.
          if (!insertedChoice.Equals(""))
          {
            NumberUtil.TryParse(insertedChoice, out accessPwd);
          }
        }
      }
      // Updates are re-enabled and the menu is refreshed before the code is sent.
      enableUpdate();
      updateMenuButtons();

      if (!bError)
      {
        SendAccessCode(accessPwd);
      }
    }

    private void ShowEnableEhnancedFeatures()
    {
      disableMenuButtons();
      // The status message is pushed before the modal dialog and popped right after it, so the
      // status bar falls back to its previous message.
      locStatusMessages.push("MessageStatus#EnableEnhancedFeatures");
      bool somethingChanged = EnhancedFeatureForm.execute(locSettings, this.locEnhancedFeatures, this, locLanguages);
      locStatusMessages.pop();
      // enableMenuButtons gets the negation of the change flag. A change additionally triggers the
      // full updateUI below.
      enableMenuButtons(!somethingChanged);

      if (somethingChanged)
      {
        updateUI();
      }
    }

    private void ShowSelectJobInfo()
    {
      disableMenuButtons();
      locStatusMessages.push("MessageStatus#SelectDeviceInfos");
      // locSelectedDeviceConf is dereferenced here, so this dialog needs a device to be selected.
      bool somethingChanged = JobInfoForm.execute(this, locSettings, locLanguages, locSelectedDeviceConf.jobInformation.onEdit);
      locStatusMessages.pop();
      enableMenuButtons(!somethingChanged);

      if (somethingChanged)
      {
        updateUI();
      }
    }

    private void newProject(bool silent)
    {
      // If device selection is cancelled or fails, the current project is left untouched.
      if (!ShowSelectDevice())
      {
        return;
      }

      // Any link that is not idle is closed before defaults are loaded and the CONFIG tabs are
      // shown.
      if (!locCommWrapper.isIdle)
      {
        disconnect(false);
      }
      initDefault(true);
      ShowCategories(DisplayCategoryType.CONFIG);
    }

    private void connectReadAndCopy(bool silent)
    {
      // wasConnected decides whether this method owns the connection and must close it on failure.
      bool wasConnected = locCommWrapper.isRealConnected;
      if (!wasConnected)
      {
        connect(false, ConnectMode.forReading);
      }

      // If connecting failed, nothing is read.
      if (!locCommWrapper.isRealConnected)
      {
        return;
      }

      // keepConnected is true only for a link opened here. It is cleared after a successful read,
      // and if it is still true at the end, disconnect(true) runs. A successful read therefore
      // leaves a new link open, and a link that already existed is never closed here.
      bool keepConnected = !wasConnected;

      // If the user declines to resolve unsaved edits, no read happens.
      if (checkModifiedAndSave())
      {
        DisplayCategoryType what = locCurrentOnDisplay;
        // With no category on display, the CONFIG set is read, and the CONFIG tabs are shown
        // afterwards.
        if (what == DisplayCategoryType.NONE)
        {
          what = DisplayCategoryType.CONFIG;
        }

        if (readFromDevice(true, false, what, false))
        {
          if (locCurrentOnDisplay == DisplayCategoryType.NONE)
          {
            ShowCategories(DisplayCategoryType.CONFIG);
          }
          keepConnected = false;
        }
      }

      if (keepConnected)
      {
        disconnect(true);
      }
    }

    private void connectAndWrite(bool silent, bool onlyModified)
    {
      bool wasConnected = locCommWrapper.isRealConnected;
      // On a newly opened link onlyModified is forced to false, so the whole selected category
      // type is written.
      if (!wasConnected)
      {
        onlyModified = false;
        connect(false, ConnectMode.forWriting);
      }

      if (!locCommWrapper.isRealConnected)
      {
        return;
      }

      bool keepConnected = !wasConnected;
      DisplayCategoryType what = locCurrentOnDisplay;
      // NONE falls back to CONFIG, as in connectReadAndCopy.
      if (what == DisplayCategoryType.NONE)
      {
        what = DisplayCategoryType.CONFIG;
      }
      if (writeToDevice(true, false, onlyModified, what))
      {
        keepConnected = false;
      }

      // A failed write on a link opened here closes it and reports CommandNotExecuted. If the link
      // already existed, it stays open and no message is shown.
      if (keepConnected)
      {
        disconnect(true);
        showResult("CommandNotExecuted", System.Windows.Forms.MessageBoxIcon.Hand);
      }
    }

    //-----------------------------------------------------------------
    private bool ShowSelectDevice()
    {
      SpecificDevice oldSpecificDevice;
      int oldProductVer;
      // The stored selection is passed by ref, so the dialog starts from it and hands the new
      // choice back in the same variables.
      loadSelectedDeviceInfos(out oldSpecificDevice, out oldProductVer);
      disableMenuButtons();
      locStatusMessages.push("MessageStatus#SelectDevice");
      bool somethingChanged = new SelectDeviceForm().Execute(this, locLanguages, locSettings, locDevicesList, programOptions, null, ref oldSpecificDevice, ref oldProductVer);
      if (somethingChanged)
      {
        // A change counts only if the SELECT_DEVICE command succeeds; the result also tells
        // newProject whether to go on.
        somethingChanged = executeCommands(new UICommand(UICommandType.SELECT_DEVICE, new string[] { oldSpecificDevice.device.name, oldSpecificDevice.productCode, oldProductVer.ToString() }, false));
      }
      locStatusMessages.pop();
      enableMenuButtons(!somethingChanged);

      if (somethingChanged)
      {
        updateUI();
      }
      return somethingChanged;
    }

    private void ShowSelectCommResource()
    {
      disableMenuButtons();
      locStatusMessages.push("MessageStatus#SelectResource");
      // The window handle is narrowed through int to uint for the comm wrapper.
      bool somethingChanged = locCommWrapper.showSelectCommResource((uint)(int)this.Handle);
      locStatusMessages.pop();
      enableMenuButtons(!somethingChanged);

      if (somethingChanged)
      {
        updateUI();
      }
    }
    private void ShowSelectAddress(bool showResConfigButton)
    {
      disableMenuButtons();
      locStatusMessages.push("MessageStatus#SelectAddress");
      // showResConfigButton is passed through to the address dialog unchanged.
      bool somethingChanged = locCommWrapper.showSelectAddress(showResConfigButton);
      locStatusMessages.pop();
      enableMenuButtons(!somethingChanged);

      if (somethingChanged)
      {
        updateUI();
      }
    }
    private void ShowOptions()
    {
      bool somethingChanged;
      bool somethingAffectLanguage = false;
      disableMenuButtons();
      locStatusMessages.push("MessageStatus#SelectOptions");
      // The dialog reports through the ref flag whether a changed option affects
      // language-dependent data.
      somethingChanged = OptionsForm.execute(this, locSettings, locLanguages, programOptions, ref somethingAffectLanguage);
      locStatusMessages.pop();
      enableMenuButtons(!somethingChanged);

      if (somethingChanged)
      {
        // Options are reapplied first, then the ExpertMode flag is pushed to the current device,
        // and after the refresh CLEAR_CHOICES is sent when a language-related option changed.
        manageOptions();
        if (locSelectedDeviceConf != null)
        {
          locSelectedDeviceConf.setExpertMode(programOptions.getBooleanOption("ExpertMode", false));
        }

        updateUI();

        if (somethingAffectLanguage)
        {
          executeCommands(new UICommand(UICommandType.CLEAR_CHOICES, null, false));
        }
      }
    }

    //-----------------------------------------------------------------
    private bool LoadDevicesList(bool silent)
    {
      // wasNull is captured before the reload. On the first load no device is reselected; on later
      // loads the stored device is reselected against the new list.
      bool wasNull = locDevicesList == null;

      ErrorUtil err = new ErrorUtil();
      disableMenuButtons();
      locStatusMessages.push("MessageStatus#LoadingDeviceList");
      string brdPath = Path.Combine(locDataFoldersPath, DEVICE_FOLDER);
      // locDevicesList is replaced before errors are checked.
      locDevicesList = Devices.fromBrdFile(brdPath, err, locLanguages);
      locStatusMessages.pop();
      enableMenuButtons(false);

      // Any load error is shown and makes the method return false before any device is reselected.
      if (err.Count > 0)
      {
        err.showErrors();
        return false;
      }
      else
      {
        err.close();
        err = null;
      }

      if (!wasNull)
      {
        SpecificDevice aSpecDevice;
        int aProductVer;
        loadSelectedDeviceInfos(out aSpecDevice, out aProductVer);
        // A reselection happens only if stored device information was found.
        if (aSpecDevice != null)
        {
          executeCommands(new UICommand(UICommandType.SELECT_DEVICE, (new string[] { aSpecDevice.device.name, aSpecDevice.productCode, aProductVer.ToString() }), false));
        }
      }
      return true;
    }

    private bool SelectDevice(SpecificDevice specifiDevice, int productVer, bool silent)
    {
      // A silent selection skips the unsaved-changes prompt and the reset to defaults.
      if (!silent)
      {
        if (!checkModifiedAndSave())
        {
          return false;
        }

        initDefault(true);
      }

      // The selection is saved once before loading and again after it, so the second save stores
      // productVer as fromBrdFile adjusted it through ref.
      saveSelectedDeviceInfos(specifiDevice, productVer);
      DisplayCategoryType oldDisplayType = locCurrentOnDisplay;

      ErrorUtil err = new ErrorUtil();

      locStatusMessages.push("MessageStatus#LoadingDeviceInfo");
      // The old configuration's connected flag is carried over to the new one.
      bool wasConnected = false;
      if (locSelectedDeviceConf != null)
      {
        wasConnected = locSelectedDeviceConf.connected;
      }
      //-------------------
      locSelectedDeviceConf = DeviceConfiguration.fromBrdFile(specifiDevice, ref productVer, locDataFoldersPath, locCommonLanguages, err, locLanguages);
      //-------------------
      if (locSelectedDeviceConf != null)
      {
        locSelectedDeviceConf.setExpertMode(programOptions.getBooleanOption("ExpertMode", false));
        locSelectedDeviceConf.connected = wasConnected;
      }
      locStatusMessages.pop();

      // On load errors with a partly built configuration, HIDE_ALL is sent and every category is
      // detached. locSelectedDeviceConf still holds the new object.
      if (err.Count > 0)
      {
        if (locSelectedDeviceConf != null)
        {
          executeCommands(new UICommand(UICommandType.HIDE_ALL, null, false));
          foreach (var cat in locAllDisplayCategories)
          {
            cat.connectedObject = null;
          }
        }

        err.showErrors();
        return false;
      }
      else
      {
        err.close();
        err = null;
      }

      saveSelectedDeviceInfos(specifiDevice, productVer);

      if (locSelectedDeviceConf != null)
      {
        // Category indexes map to device parts: 0 parameters, 1 IOs, 2 alternate config, 3 timers,
        // 4 calendars, 5 logs, 6 PLC code and 99 counters. Any other index keeps its previous
        // connectedObject.
        foreach (var iCategory in locAllDisplayCategories)
        {
          switch (iCategory.index)
          {
            case 0: iCategory.connectedObject = locSelectedDeviceConf.parametersMenus; break;
            case 1: iCategory.connectedObject = locSelectedDeviceConf.IOsMenus; break;
            case 2: iCategory.connectedObject = locSelectedDeviceConf.altConfigMenu; break;
            case 3: iCategory.connectedObject = locSelectedDeviceConf.timersMenu; break;
            case 4: iCategory.connectedObject = locSelectedDeviceConf.calendarsMenu; break;
            case 5: iCategory.connectedObject = locSelectedDeviceConf.logsMenu; break;
            case 6: iCategory.connectedObject = locSelectedDeviceConf.plcCode; break;
            case 99: iCategory.connectedObject = locSelectedDeviceConf.countersMenu; break;
          }
        }
      }

      // The display type shown before the switch is shown again so the tabs reflect the new
      // device; NONE stays hidden.
      if (oldDisplayType != DisplayCategoryType.NONE)
      {
        ShowCategories(oldDisplayType);
      }

      return true;
    }
    //-----------------------------------------------------------------
    private void ShowCategories(DisplayCategoryType categoryType)
    {
      // While updates are disabled, tab rebuilding is skipped.
      if (locDisableUpdate > 0)
      {
        return;
      }

      if (categoryType == DisplayCategoryType.NONE)
      {
        // Leaving the display without the PROJECT option requires unsaved edits to be resolved. If
        // the user refuses, the current display stays. Otherwise edits are copied to the saved
        // state for the current type and the link is closed.
        if (!locDisplayOptions[(int)AllDisplayOptions.PROJECT])
        {
          if (!checkModifiedAndSave())
          {
            updateUI();
            return;
          }
          locSelectedDeviceConf.copyEditToSaved(locCurrentOnDisplay);
          disconnect(true);
        }

        // The last category is remembered per type so that returning to the type restores its tab.
        switch (locCurrentOnDisplay)
        {
          case DisplayCategoryType.CONFIG:
            locLastConfigCategory = locCurrentCategory;
            break;

          case DisplayCategoryType.COUNTERS:
            locLastCountersCategory = locCurrentCategory;
            break;
        }
      }

      disableUpdate();
      while (tabControlCategories.TabPages.Count > 0)
      {
        tabControlCategories.TabPages.Remove(tabControlCategories.TabPages[0]);
      }
      enableUpdate();

      locCurrentOnDisplay = categoryType;
      // Passing -1 saves and detaches the current category, and nothing new is attached.
      if (categoryType == DisplayCategoryType.NONE)
      {
        onNewDisplayCategory(-1);
        return;
      }
      else
      {
        disableUpdate();
        foreach (var iCategory in locAllDisplayCategories)
        {
          if (iCategory.categoryType == categoryType)
          {
            // A category's own supported flag is narrowed by the device: CONFIG needs
            // supportsParameters, index 2 also needs supportsAltConfig, and COUNTERS needs
            // supportsCounters. A device without alternate config shows every CONFIG tab except
            // index 2.
            bool supported = iCategory.supported;
            switch (categoryType)
            {
              case DisplayCategoryType.CONFIG:
                if (!locSelectedDeviceConf.supportsParameters)
                {
                  supported = false;
                }
                int index = iCategory.index;
                if ((index == 2) && (!locSelectedDeviceConf.supportsAltConfig))
                {
                  supported = false;
                }
                break;

              case DisplayCategoryType.COUNTERS:
                if (!locSelectedDeviceConf.supportsCounters)
                {
                  supported = false;
                }
                break;
            }

            if (supported)
            {
              tabControlCategories.TabPages.Add(iCategory.container);
            }
          }
        }
        enableUpdate();

        switch (categoryType)
        {
          // On the first visit the defaults are index 0 for CONFIG and 99 for COUNTERS, the
          // indexes bound to parametersMenus and countersMenu.
          case DisplayCategoryType.CONFIG: if (locLastConfigCategory == null)
            {
              locLastConfigCategory = locAllDisplayCategories.Find(0);
            }
            onNewDisplayCategory(locLastConfigCategory.index);
            break;

          case DisplayCategoryType.COUNTERS: if (locLastCountersCategory == null)
            {
              locLastCountersCategory = locAllDisplayCategories.Find(99);
            }
            onNewDisplayCategory(locLastCountersCategory.index);
            break;
        }
      }
    }

    private void onNewDisplayCategory(int categoryIndex)
    {
      disableUpdate();

      // The outgoing category's settings are saved under its tag before the shared managers are
      // taken out of its container.
      if (locCurrentCategory != null)
      {
        if (locCurrentCategory.uiManager == null)
        {
          Logger.LogError("this.locCurrentCategory.uiManager is null");
        }
        else
        {
          locCurrentCategory.uiManager.saveSettings(locSettings, locCurrentCategory.tag);
        }

        // Both shared managers are removed whichever of them was hosted; removing a control that
        // is not in the collection has no effect.
        locCurrentCategory.container.Controls.Remove(menuGridManager);
        locCurrentCategory.container.Controls.Remove(plcManager);
        locCurrentCategory = null;
      }

      bool showTabs = false;
      bool showMenuGrid = false;
      bool showPlc = false;
      locCurrentCategory = locAllDisplayCategories.Find(categoryIndex);
      if (locCurrentCategory != null)
      {
        if (locCurrentCategory.uiManager == null)
        {
          Logger.LogError("this.locCurrentCategory.uiManager is null");
        }
        else
        {
          // The category's uiManager is added to its container before infos are assigned and
          // settings are loaded.
          locCurrentCategory.container.Controls.Add((Control)locCurrentCategory.uiManager);

          if (locCurrentCategory.connectedObject != null)
          {
            // A Menus object shows the grid and a PlcCode object shows the PLC editor; any other
            // bound object leaves the tab control hidden.
            if (locCurrentCategory.connectedObject is Menus)
            {
              showTabs = true;
              showMenuGrid = true;
            }
            if (locCurrentCategory.connectedObject is PlcCode)
            {
              showTabs = true;
              showPlc = true;
            }

            locCurrentCategory.uiManager.assigInfos(locSelectedDeviceConf, locSettings, locCurrentCategory.tag,
                                                    locLanguages, ProtectionLevel.None,
                                                    locCurrentCategory.connectedObject, null);
          }
          locCurrentCategory.uiManager.updateUI(locDisplayOptions);
          locCurrentCategory.uiManager.loadSettings(locSettings, locCurrentCategory.tag);
        }
      }

      // The tab control is visible only when a grid or PLC view applies, and then it selects the
      // new category's tab.
      tabControlCategories.Visible = showTabs;
      if (showTabs)
      {
        tabControlCategories.SelectedTab = locCurrentCategory.container;
      }

      ((IUiManager)menuGridManager).setVisible(showMenuGrid);
      ((IUiManager)plcManager).setVisible(showPlc);

      enableUpdate();

      // The UI refresh is skipped while the form is closing.
      if (!locClosing)
      {
        updateUI();
      }
    }

    public static void getEditingInfos(ref Color backColor, ref Color foreColor, out bool enabled, bool isUiEnabled, bool isConnected, bool isDifferent, bool isDeviceProtected, ProtectionLevel requiredLevel, ProtectionLevel currentLevel)
    {
      // enabled starts as isUiEnabled, and the colors keep the caller's values unless changed
      // below. While disconnected, nothing else applies.
      enabled = isUiEnabled;
      if (!isConnected)
      {
        return;
      }

      // A value that differs from the device is drawn black on yellow.
      if (isDifferent)
      {
        foreColor = Color.Black;
        backColor = Color.Yellow;
      }
      if (isDeviceProtected == false)
      {
        return;
      }

      // On a protected device, a required level above the current one disables editing, e.g.
      // Installer (2) against User (1). Differing values keep the yellow background with DarkGray
      // text, and others get GrayText.
      if ((byte)requiredLevel > (byte)currentLevel)
      {
        enabled = false;
        if (isDifferent)
        {
          foreColor = Color.DarkGray;
        }
        else
        {
          foreColor = SystemColors.GrayText;
        }
      }
    }

    private void updateUI()
    {
      // Menu buttons are refreshed first, then the active category view, then the tab icons, and
      // the status bar last.
      updateMenuButtons();

      if (locCurrentCategory != null)
      {
        if (locCurrentCategory.uiManager != null)
        {
          locCurrentCategory.uiManager.updateUI(locDisplayOptions);
        }
        foreach (var iCategory in locAllDisplayCategories)
        {
          if (iCategory.container != null)
          {
            string imageKey = "";
            // A tab gets DIFF_IMAGE_KEY only while connected and when its bound object reports
            // differences; otherwise the icon is cleared. Tab icons are refreshed only when a
            // current category exists.
            if (locCommWrapper.isConnected && (iCategory.connectedObject != null) && (iCategory.connectedObject.isDifferent()))
            {
              imageKey = DIFF_IMAGE_KEY;
            }
            iCategory.container.ImageKey = imageKey;
          }
        }
      }

      updateStatusBar();
    }
  }
}
