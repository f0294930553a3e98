/*
 * Keeps the main window in step with the communication layer and the update checker. updateResList
 * refills the port combo box from the client's resource list. While the link is idle, it drops a
 * current resource that has disappeared and may auto-select a USB serial port. Update callbacks
 * only queue work on locAsyncTask. onUpdateChanged, onUpdateDone and onInstallNew then show
 * progress, list the updated files and read the device list again, or start a newer installer
 * and close. Every handler that checks locClosing does nothing once it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Comm;

namespace BoardPrg4.UI
{
	// Main form.
	public partial class MainForm: Form
	{
		// UPDATE RESOURCE LIST.
		private void updateResList(object argument)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			disableUpdate();
			// The list is cleared and refilled on every call, so its entries are always exactly
			// the client's current resources.
			toolStripComboBoxCommRes.Items.Clear();
			if (locCommWrapper != null)
			{
				// found records whether the current resource name is still listed; onlyOne keeps
				// the first serial port whose Options bit 0 is set.
				bool found = false;
				CommResource onlyOne = null;
				int onlyOneCount = 0;
				if ((locCommWrapper.commClient != null) && (locCommWrapper.commClient.availableResourceList != null))
				{
					foreach (CommResource item in locCommWrapper.commClient.availableResourceList)
					{
						toolStripComboBoxCommRes.Items.Add(item.Description);
						if (item.Name.Equals(locCommWrapper.currentResourceName))
						{
							found = true;
						}
						if ((item.TypeOfRes == ResourceType.SerialPort)&&((item.Options & 1)!=0))
						{
							++onlyOneCount;
							if (onlyOne == null)
							{
								onlyOne = item;
							}
						}
					}
				}
				// Selection is changed only while the wrapper is idle, so an active session is
				// never switched by a refresh.
				if (locCommWrapper.isIdle)
				{
					// For example, if the current name is "COM3" and no listed item has that name,
					// the selection is reset to the empty name.
					if ((locCommWrapper.currentResourceName.Length > 0) && (!found))
					{
						// LOSS OF CURRENT RESOURCE.
						locCommWrapper.selectCommResource("", null);
					}
					// SHOULD AUTO SELECT USB CABLE.
					if (onlyOne != null)
					{
						// The option defaults to false when it is not set.
						bool b = MainForm.programOptions.getBooleanOption("AutoSelectUsbController", false);
						if (b)
						{
							if ((locCommWrapper.currentResourceName.Length > 0) && (locCommWrapper.currentResourceType == ResourceType.SerialPort) && ((locCommWrapper.currentResourceOptions & 1) != 0))
							{
								// AVOID AUTO CYCLING IN CASE OF MULTIPLE USB CONTROLLERS.
								b = false;
							}
						}
						if (b)
						{
							locCommWrapper.selectCommResource(onlyOne.Name, null);
						}
					}
				}
			}
			enableUpdate();
			updateUI();
		}

		private void onCurrentResourceStatusChanged()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// RESTORE NORMAL LABEL.
			updateStatusBarComm();
			// NOTE: THIS METHOD COULD RUN IN BACKGROUND THREAD.
			// DO NOT CALL updateUI().
			updateMenuButtons();
		}

		private void onMessageCountersChanged(int correct, int wrong)
		{
			if (locClosing)
			{
				// Unlike the other handlers, this one returns silently without logging.
				return;
			}
			// For example, 12 correct and 3 wrong messages show as "12/3".
			string txt = correct.ToString() + "/" + wrong.ToString();
			toolStripStatusCommCounters.Text = txt;
		}

		private void onCheckingFile(string fileName)
		{
			// The argument is passed through as object to onUpdateChanged when the queued task
			// runs.
			this.locAsyncTask.AddTask(new AsyncTasksDelegate(onUpdateChanged), fileName);
		}

		private void onSomethingUpdated(List<string> updatedFiles)
		{
			this.locAsyncTask.AddTask(new AsyncTasksDelegate(onUpdateDone), updatedFiles);
		}

		private void onNewProgramVersion(string fileName)
		{
			this.locAsyncTask.AddTask(new AsyncTasksDelegate(onInstallNew), fileName);
		}

		private void onUpdateChanged(object argument)
		{
			string fileName = ((string)argument).Trim();
			// An empty or whitespace-only name hides the update label and its separator.
			if (fileName.Length == 0)
			{
				toolStripLabelUpdate.Visible = false;
				toolStripSeparatorUpdate.Visible = false;
				return;
			}
			fileName = Path.GetFileNameWithoutExtension(fileName);
			string txt = locLanguages.getMessage("MessageStatus", "CheckForUpdates");
			if (locUpdateTask != null)
			{
				// The low two bits of updateIndex choose the marker position, so each increment
				// moves it one step; for example, 6 & 3 = 2 gives "[..o.]".
				switch (locUpdateTask.updateIndex & 0x03)
				{
				case 0:
					txt += " [o...]";
					break;
				case 1:
					txt += " [.o..]";
					break;
				case 2:
					txt += " [..o.]";
					break;
				case 3:
					txt += " [...o]";
					break;
				}
			}
			toolStripLabelUpdate.Text = txt;
			toolStripLabelUpdate.Visible = true;
			toolStripSeparatorUpdate.Visible = true;

		}
		
		private void onUpdateDone(object argument)
		{
			List<string> updatedFiles =  (List<string>)argument;
			UpdatedFilesForm.execute(this, locSettings, locLanguages, updatedFiles);
			// the device list is read again, so that new device definitions can be selected
			LoadDevicesList(true);
		}

		private void onInstallNew(object argument)
		{
			string fileName = ((string)argument).Trim();
			// For example, "Name_4_2_7.exe" splits into Name, 4, 2 and 7, giving version "4.2.7";
			// a name with fewer than four parts is ignored.
			string[] items =  (Path.GetFileNameWithoutExtension(fileName)).Split('_');
			if (items.Length < 4)
			{
				return;
			}
			string vers = items[1] + "." + items[2] + "." + items[3];
			if (askConfirm(null, "DoYouWantToUpdateProgram", new string[]{vers}, MessageBoxButtons.YesNo)!=DialogResult.Yes)
			{
				return;
			}
			// The form is closed only when Process.Start returns a process object.
			Process p = null;
			try
			{
				p = Process.Start(fileName);
			}
			catch (Exception ex)
			{
				// a setup this system cannot start (on Linux, one that is not a .NET program)
				Logger.LogException(ex);
			}
			if (p != null)
			{
				executeCommands(new UICommand(UICommandType.CLOSE, null, false));
			}
		}
	}
}
