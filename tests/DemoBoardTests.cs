/*
 * Runs BoardPrg4 end to end on the demo board and checks what its jobs leave behind. Run stores a
 * script method's name in an environment variable and starts the program on a background STA
 * thread. Inside BoardPrg4, Guard waits for the form, and RunScript looks the script up and runs
 * it under a 60-second watchdog before closing the program. A script arms WhenShown watchers
 * before the click that opens a dialog, and returns strings for its Fact to assert. The last Facts
 * load .brd and .par files directly, without the form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using BoardPrg4.UI;
using BoardPrg4.UI.UserControls;
using Xunit;
using static Tests.CommJobs;

namespace Tests
{
    /// <summary>
    /// The jobs that need no connection, on the demo board shipped in BoardPrg4/data: BoardPrg4 is started from
    /// its entry point with the demo data installed, and each script drives the main form as a user does (menu items,
    /// the commands they give, the dialogs they open).
    /// </summary>
    [Collection("server")]
    public class DemoBoardTests : IClassFixture<ServerProcess>
    {
        /// <summary>
        /// The arguments Run passes when a Fact gives none. Release 100 is written as (1.00) in a
        /// saved file's header, as SavesTheEditedValuesToAParFileThatLoadsBack checks.
        /// </summary>
        private static readonly string[] DemoBoard = { "/TYPE=DemoBoard", "/CODE=DB100", "/RELEASE=100" };
        /// <summary>
        /// Scratch folder for the .par, .sns and printed files; the constructor deletes and
        /// recreates it, so no test sees files left by another.
        /// </summary>
        private static readonly string Work = Path.Combine(Path.GetTempPath(), "BoardPrg4DemoBoardTests");
        /// <summary>
        /// The script's name crosses into BoardPrg4's domain through this process-wide environment
        /// variable, which RunScript reads back.
        /// </summary>
        private const string ScriptVariable = "DEMOBOARD_SCRIPT";
        /// <summary>
        /// The folder of the test assembly, from its CodeBase URI turned into a local path; the
        /// demo data and the language file are copied from here.
        /// </summary>
        private static string Bin { get { return Path.GetDirectoryName(new Uri(typeof(DemoBoardTests).Assembly.CodeBase).LocalPath); } }

        /// <summary>
        /// xUnit builds the class anew for each Fact, so the demo data is reinstalled and the
        /// settings reset before every run.
        /// </summary>
        public DemoBoardTests()
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Priveno", "BoardPrg3");
            foreach (string file in Directory.GetFiles(Path.Combine(Bin, "BoardPrg3"), "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path below the source folder. The +1 drops the separator, so
                // Bin/BoardPrg3/Brdu/DemoBoard.brd lands at data/Brdu/DemoBoard.brd, overwriting
                // any earlier copy.
                string target = Path.Combine(data, file.Substring(Path.Combine(Bin, "BoardPrg3").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            string texts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVENO", "BoardPrg4");
            Directory.CreateDirectory(texts);
            File.Copy(Path.Combine(Bin, "BoardPrg4.lang.xml"), Path.Combine(texts, "BoardPrg4.lang.xml"), true);
            // Sets the values the program reads at start: the update site to the loopback address,
            // the last product and file to empty, and the style and confirmation keys to fixed
            // values, so each run begins from the same settings.
            using (SpecificSettings settings = new SpecificSettings("BoardPrg4"))
            {
                settings.setSetting(SpecificSettings.BaseElements.Configuration, "UpdateSite", "127.0.0.1");
                foreach (string key in new[] { "LastProductName", "LastParFile" })
                    settings.setSetting(SpecificSettings.BaseElements.UserData, key, "");
                foreach (string key in new[] { "UseOldVisualStyle", "ShowDefaultButton" })
                    settings.setSetting(SpecificSettings.BaseElements.UserData, key, "0");
                foreach (string key in new[] { "ConfirmImport", "ConfirmDefault", "ConfirmCopyIntoPc" })
                    settings.setSetting(SpecificSettings.BaseElements.UserData, key, "-1");
            }
            if (Directory.Exists(Work))
                Directory.Delete(Work, true);
            Directory.CreateDirectory(Work);
        }

        /// <summary>starts BoardPrg4 with the arguments (the demo board by default), runs the script on the main form, and gives back what it returned</summary>
        private static string[] Run(string script, params string[] arguments)
        {
            // on a thread of its own (BoardPrg4 names the thread it runs on), which a hung run does not keep waiting
            Environment.SetEnvironmentVariable(ScriptVariable, script);
            // Both are filled on the program's thread and read here only after Join.
            MainFormTests.Probe probe = null;
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // A Fact's own arguments replace the demo defaults entirely, so a Fact that wants
                // the demo board plus extra switches repeats them, as
                // ShowsTheDemoBoardFromTheCommandLine does.
                try { probe = MainFormTests.RunBoardPrg4(arguments.Length > 0 ? arguments : DemoBoard, Guard); }
                catch (Exception e) { error = e; }
            }) { IsBackground = true };
            // Windows Forms and its common dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Allows 90 s, more than RunScript's 60 s watchdog, so a run whose dialogs were closed
            // still has time to exit.
            Assert.True(thread.Join(90000), "BoardPrg4 still running after 90 s");
            // An exception from starting the program is rethrown on the test's thread, where it
            // fails the Fact.
            if (error != null)
                throw error;
            // Done is false after a failed or timed-out script, or when the form did not close.
            // The texts then carry the exception or the open forms as the failure message.
            Assert.True(probe.Done, string.Join("\n", probe.Texts));
            return probe.Texts;
        }

        // ---- helpers that run in BoardPrg4's domain (Get and Press are CommJobs') ----

        private static object Call(object owner, string name, params object[] arguments)
        {
            // Reaches private handlers and methods by reflection. Looking up by name alone throws
            // AmbiguousMatchException when the name is overloaded; when no method has that name,
            // it gives null and Invoke then fails.
            return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, arguments);
        }

        private static DeviceConfiguration Device(MainForm form)
        {
            // The configuration selected on the form, read through CommJobs' Get; it is null when
            // no device is selected, as LoadAFileWithoutItsDevice checks.
            return Get<DeviceConfiguration>(form, "locSelectedDeviceConf");
        }

        private static Parameter Param(MainForm form, string code)
        {
            // The indexer gives null for a code the release lacks, as
            // TheVersionPrefixKeepsALineFromItsRelease shows.
            return Device(form).parameters[code];
        }

        private static bool Execute(MainForm form, UICommandType command, object parameters = null, bool silent = true)
        {
            // Silent by default; DefaultAndItsVariants passes false so the confirmation dialog
            // appears and is answered.
            return (bool)Call(form, "executeCommands", new UICommand(command, parameters, silent));
        }

        /// <summary>a click on a menu item or button of the main form, as long as the user can click it</summary>
        private static void Click(MainForm form, string item)
        {
            ToolStripItem control = Get<ToolStripItem>(form, item);
            // A disabled item makes the script fail here, with the item's name, which RunScript
            // reports; the script does not go on as if the item had been clicked.
            if (!control.Enabled)
                throw new InvalidOperationException(item + " cannot be clicked");
            control.PerformClick();
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control control)
        {
            // Depth-first, each parent before its children, through every level of nesting.
            yield return control;
            foreach (Control child in control.Controls)
                foreach (Control inner in All(child))
                    yield return inner;
        }

        /// <summary>runs the answer on the dialog's thread once a form of that type is shown (the dialog that the next click opens)</summary>
        private static void WhenShown(string formType, Action<Form> answer)
        {
            // Forms already open are remembered, so only a dialog opened after this call is
            // answered, even when another of the same type is open.
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            new Thread(() =>
            {
                Form dialog = null;
                // Looks every 100 ms for up to 10 s. Reading OpenForms while the UI thread changes
                // it can throw, and the attempt is then simply repeated.
                for (int i = 0; i < 100 && dialog == null; i++)
                {
                    Thread.Sleep(100);
                    try { dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType && f.Visible && !before.Contains(f)); }
                    catch (InvalidOperationException) { }
                }
                // Gives the dialog time to finish showing before it is answered. If no dialog
                // appeared, nothing is done, and RunScript's watchdog ends the wait.
                Thread.Sleep(300);
                // The answer has to run on the dialog's own thread. If the dialog closed in
                // between, BeginInvoke throws, and that is ignored.
                try { dialog?.BeginInvoke(new Action(() => answer(dialog))); }
                catch (InvalidOperationException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>answers a file dialog of Mono (Open, Save As) with the file name</summary>
        private static void WhenFileDialogShown(string fileName)
        {
            WhenShown("DialogForm", dialog =>
            {
                // The only editable combo box is taken as the file name box; the Save or Open
                // button then confirms the name.
                All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                All(dialog).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
        }

        /// <summary>Options: the folder's check box (by position) set, then OK</summary>
        private static void SetOption(MainForm form, string folder, int checkBox)
        {
            WhenShown("OptionsForm", dialog =>
            {
                TreeView tree = All(dialog).OfType<TreeView>().First();
                // Nodes.Find matches the node's key across the whole tree; index 0 throws when no
                // node has that key.
                tree.SelectedNode = tree.Nodes.Find(folder, true)[0];
                // The position counts check boxes in All's depth-first order, so it depends on the
                // dialog's layout.
                All(dialog).OfType<CheckBox>().ElementAt(checkBox).Checked = true;
                Press(dialog, "buttonOk");
            });
            // The watcher is armed first, because the click returns only once the dialog has
            // closed.
            Click(form, "toolStripMenuFileOptions");
        }

        /// <summary>Find: the text typed in the search box, then the search button</summary>
        private static void Find(MainForm form, string text)
        {
            // After the search, the grid's current row is the parameter found; FindAParameter and
            // EditBits rely on this.
            Get<ToolStripTextBox>(form, "toolStripTextBoxSearch").Text = text;
            Click(form, "toolStripButtonCommandsSearch");
        }

        /// <summary>the index of the parameter's row on the grid</summary>
        private static int RowOf(DataGridView grid, string code)
        {
            // Each row carries its Parameter in Tag; First throws when no row holds that code.
            return grid.Rows.Cast<DataGridViewRow>().First(r => ((Parameter)r.Tag).codeName == code).Index;
        }

        /// <summary>the parameter found, its value cell double-clicked, the value put in the editor and Enter pressed</summary>
        private static void EditCell(MainForm form, string code, string value)
        {
            // Finds the parameter first so that its row is on the grid; column 4 is the value
            // cell, the same one ClickCell targets.
            Find(form, code);
            MenuGridManager grid = Get<MenuGridManager>(form, "menuGridManager");
            int row = RowOf(grid.dataGridViewParams, code);
            Call(grid, "dataGridViewParams_CellDoubleClick", grid.dataGridViewParams, new DataGridViewCellEventArgs(4, row));
            // The editor opened by the double click is taken as the form's first control. Its
            // protected OnKeyDown is invoked with Return to commit the value.
            Control editor = form.Controls[0];
            editor.Text = value;
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { new KeyEventArgs(Keys.Return) });
        }

        /// <summary>
        /// in BoardPrg4's domain: runs the test's script, reports an exception as the probe's texts, and closes the
        /// program at the end without asking; after 60 s the dialogs still open are closed, and the run fails
        /// </summary>
        private static void Guard(MainForm form, MainFormTests.Probe probe)
        {
            // WhenStarted, from CommJobs, holds the script back until the form has started, so the
            // script runs on the main form's thread within its message loop.
            WhenStarted(form, () => RunScript(form, probe));
        }

        private static void RunScript(MainForm form, MainFormTests.Probe probe)
        {
            // The script is found by the name Run stored, among this class's private static
            // methods. Every script takes the form and returns a string array.
            MethodInfo script = typeof(DemoBoardTests).GetMethod(Environment.GetEnvironmentVariable(ScriptVariable), BindingFlags.Static | BindingFlags.NonPublic);
            bool finished = false;
            string[] timeout = null;
            new Thread(() =>
            {
                // Watchdog: 600 sleeps of 100 ms give the script 60 s.
                for (int i = 0; i < 600 && !finished; i++)
                    Thread.Sleep(100);
                if (finished)
                    return;
                // Set before the forms are listed, so a failure while listing them still marks the
                // run as timed out.
                timeout = new[] { "timed out" };
                try
                {
                    timeout = new[] { "timed out with " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Name + " '" + f.Text + "'")) };
                    // Closing every other form lets a ShowDialog that no watcher answered return,
                    // so the script can end. The main form is left for the CLOSE below.
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                        open.BeginInvoke(new Action(open.Close));
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                // Done is true only when the script returned before the watchdog fired.
                probe.Texts = (string[])script.Invoke(null, new object[] { form });
                probe.Done = timeout == null;
            }
            catch (Exception e)
            {
                // Invoke wraps the script's exception in a TargetInvocationException, so the inner
                // exception is the one reported.
                probe.Texts = new[] { (e.InnerException ?? e).ToString() };
            }
            // Stops the watchdog. A timeout already recorded replaces whatever the script
            // returned.
            finished = true;
            if (timeout != null)
                probe.Texts = timeout;
            // CLOSE is skipped when the script has already closed the form, as ExitWithChanges
            // does.
            if (!form.IsDisposed)
                Execute(form, UICommandType.CLOSE);
            // If the form is still open after CLOSE, the run is marked as failed, and
            // Application.Exit ends the message loop so Run's Join can return.
            if (!form.IsDisposed)
            {
                probe.Done = false;
                Application.Exit();
            }
        }

        // ---- jobs (each script runs in BoardPrg4's domain, on the main form's thread) ----

        private static string[] NewProject(MainForm form)
        {
            // The version typed as 1.10 becomes firmware level 110, the second value the Fact
            // expects.
            WhenShown("SelectDeviceForm", dialog => { dialog.Controls["textBoxVersion"].Text = "1.10"; Press(dialog, "buttonOk"); });
            Click(form, "toolStripMenuFileNew");
            // Returns the device name, the level, P.0001's value and the number of category tabs;
            // the Fact expects DemoBoard, 110, 50 and 7.
            return new[] { Device(form).specificDevice.device.name, Device(form).firmwareLevel.ToString(), Param(form, "P.0001").editValue,
                Get<TabControl>(form, "tabControlCategories").TabPages.Count.ToString() };
        }

        [Fact]
        public void NewAsksForTheDeviceAndShowsItsDefaults()
        {
            Assert.Equal(new[] { "DemoBoard", "110", "50", "7" }, Run(nameof(NewProject), "/LANGUAGE=English"));
        }

        private static string[] OldStyleSelectDevice(MainForm form)
        {
            // Read before the option changes. The Fact expects False, and the Click below throws
            // unless the option has enabled the item.
            bool before = Get<ToolStripItem>(form, "toolStripMenuFileSelectDevice").Enabled;
            // VisualizatonFolder is the tree node's key, spelt as the options dialog has it; check
            // box 0 there is the visual style option.
            SetOption(form, "VisualizatonFolder", 0);
            WhenShown("SelectDeviceForm", dialog => { dialog.Controls["textBoxVersion"].Text = "1.20"; Press(dialog, "buttonOk"); });
            Click(form, "toolStripMenuFileSelectDevice");
            return new[] { before.ToString(), Device(form).firmwareLevel.ToString() };
        }

        [Fact]
        public void TheOldVisualStyleOfTheOptionsOffersSelectDevice()
        {
            Assert.Equal(new[] { "False", "120" }, Run(nameof(OldStyleSelectDevice)));
        }

        private static string[] EditSaveAndLoadBack(MainForm form)
        {
            string file = Path.Combine(Work, "saved.par");
            // Shows the parameter grid first, since EditCell works on it.
            Execute(form, UICommandType.SHOW_CONFIG);
            EditCell(form, "P.0001", "75");
            WhenFileDialogShown(file);
            Click(form, "toolStripMenuFileSave");
            // Resets to the defaults, so the value read next is 50 and the load below has to bring
            // 75 back from the file.
            Execute(form, UICommandType.INIT_DEF);
            string reset = Param(form, "P.0001").editValue;
            WhenFileDialogShown(file);
            Click(form, "toolStripMenuFileLoad");
            return new[] { reset, Param(form, "P.0001").editValue };
        }

        private static string[] PageSetupAndPrintToAFile(MainForm form)
        {
            // The name ends in .pdf, yet the Fact reads PostScript comments from this file and
            // passes it to ps2ascii.
            string file = Path.Combine(Work, "printed.pdf");
            Execute(form, UICommandType.SHOW_CONFIG);
            // Puts a known text in P.0004 so the Fact can find it in the printed output.
            EditCell(form, "P.0004", "Printed plant");
            // The page setup dialog: landscape, then OK.
            WhenShown("DialogForm", dialog =>
            {
                ((RadioButton)All(dialog).First(c => c.Name == "radio_landscape")).Checked = true;
                Press(dialog, "button_ok");
            });
            Click(form, "toolStripMenuFilePrintSetup");
            WhenShown("DialogForm", dialog =>
            {
                // Ampersands are removed because the check box text may carry a mnemonic marker.
                All(dialog).OfType<CheckBox>().First(c => c.Text.Replace("&", "") == "Print to file").Checked = true;
                // Armed inside the print dialog's answer and before OK, since OK opens the file
                // dialog that asks for the output name.
                WhenFileDialogShown(file);
                All(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick();
            });
            Click(form, "toolStripMenuFilePrint");
            // Keeps only the %%Pages and %%DocumentMedia comments of the output.
            return File.ReadAllLines(file).Where(l => l.StartsWith("%%Pages:") || l.StartsWith("%%DocumentMedia:")).ToArray();
        }

        [Fact]
        public void PrintsTheConfigurationToAFileOnThePageSetUp()
        {
            string[] comments = Run(nameof(PageSetupAndPrintToAFile));

            Assert.Contains("%%Pages: 6", comments);
            Assert.Contains(comments, l => l.StartsWith("%%DocumentMedia: 297x210mm")); // A4, landscape
            // ps2ascii extracts the printed text, which is read to its end before the matches
            // below.
            Process text = Process.Start(new ProcessStartInfo("ps2ascii", Path.Combine(Work, "printed.pdf")) { UseShellExecute = false, RedirectStandardOutput = true });
            string printed = text.StandardOutput.ReadToEnd();
            // The code, the description and the value the script set stand on one line, separated
            // by spaces.
            Assert.Matches(@"P\.0004 +Plant name +Printed plant", printed);
            Assert.Contains("P.0060_1", printed); // the calendar's mode: its code fits the column
            // the text prints at the 8 points asked: cairo's PostScript gives each piece of text its size in a Tm
            Assert.All(File.ReadLines(Path.Combine(Work, "printed.pdf")).Where(l => l.EndsWith(" Tm")), l => Assert.StartsWith("8 0 0 -8 ", l));
        }

        [Fact]
        public void SavesTheEditedValuesToAParFileThatLoadsBack()
        {
            // P.0001 reads 50 after the reset to defaults and 75 after the saved file is loaded.
            Assert.Equal(new[] { "50", "75" }, Run(nameof(EditSaveAndLoadBack)));
            string[] saved = File.ReadAllLines(Path.Combine(Work, "saved.par"));
            Assert.Contains("P.0001=75", saved);
            // The header names the board, the product code, and release 100 written as 1.00.
            Assert.Contains("@SCHEDA=DemoBoard DB100 (1.00)", saved);
        }

        private static string[] LoadAFileOfTheOtherProduct(MainForm form)
        {
            WhenFileDialogShown(Path.Combine(Work, "other.par"));
            Click(form, "toolStripMenuFileLoad");
            return new[] { Device(form).specificDevice.productCode, Device(form).firmwareLevel.ToString(),
                Param(form, "P.0001").editValue, Param(form, "P.0004").editValue, Param(form, "P.0011").editValue };
        }

        [Fact]
        public void LoadSwitchesToTheDeviceOfTheFile()
        {
            File.WriteAllLines(Path.Combine(Work, "other.par"), new[] { "@SCHEDA=DemoBoard DB200 (1.10)", "P.0001=20", "P.0004=Load test", "P.0011=30" });
            // The demo board starts as DB100 at level 100, and the file names DB200 at 1.10. After
            // the load the device follows the file: DB200, level 110, and the file's three values.
            Assert.Equal(new[] { "DB200", "110", "20", "Load test", "30" }, Run(nameof(LoadAFileOfTheOtherProduct)));
        }

        private static string[] ImportAFileOfAnotherRelease(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // Import asks for confirmation before taking the values; the watcher answers yes.
            WhenShown("ConfirmForm", dialog => Press(dialog, "buttonYes"));
            WhenFileDialogShown(Path.Combine(Work, "import.par"));
            Click(form, "toolStripMenuFileImport");
            return new[] { Device(form).firmwareLevel.ToString(), Param(form, "P.0002").editValue };
        }

        [Fact]
        public void ImportKeepsTheDeviceAndTakesTheValues()
        {
            File.WriteAllLines(Path.Combine(Work, "import.par"), new[] { "@SCHEDA=DemoBoard DB100 (1.10)", "P.0002=19200" });
            // The level stays 100 although the file says 1.10, while P.0002 takes the file's
            // 19200.
            Assert.Equal(new[] { "100", "19200" }, Run(nameof(ImportAFileOfAnotherRelease)));
        }

        private static string[] DefaultAndItsVariants(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // the Default item is shown once the option asks for it; with Ctrl, Shift and Ctrl+Shift it gives these commands
            SetOption(form, "VisualizatonFolder", 2);
            string[] found = new string[4];
            UICommandType[] commands = { UICommandType.INIT_MAX, UICommandType.INIT_MIN, UICommandType.INIT_RND };
            for (int i = 0; i < 3; i++)
            {
                // Armed anew for each command, since each watcher answers a single dialog.
                WhenShown("ConfirmForm", dialog => Press(dialog, "buttonYes"));
                // Not silent, so each command asks for confirmation.
                Execute(form, commands[i], null, false);
                found[i] = Param(form, "P.0001").editValue;
            }
            WhenShown("ConfirmForm", dialog => Press(dialog, "buttonYes"));
            Click(form, "toolStripMenuFileDefault");
            found[3] = Param(form, "P.0001").editValue;
            return found;
        }

        [Fact]
        public void DefaultGivesTheFactoryValuesAndItsVariantsTheLimits()
        {
            string[] values = Run(nameof(DefaultAndItsVariants));
            // Expected: the maximum 100, the minimum 0, a random value within that range, and the
            // default 50.
            Assert.Equal("100", values[0]);
            Assert.Equal("0", values[1]);
            Assert.InRange(int.Parse(values[2]), 0, 100);
            Assert.Equal("50", values[3]);
        }

        private static string[] ExitWithChanges(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // An unsaved change makes Exit ask whether to save.
            EditCell(form, "P.0001", "60");
            // Cancel keeps the program open, which stayed records.
            WhenShown("ConfirmForm", dialog => Press(dialog, "buttonCancel"));
            Click(form, "toolStripMenuFileExit");
            bool stayed = !form.IsDisposed;
            // No exits without saving and the form is disposed, so RunScript then skips its CLOSE.
            WhenShown("ConfirmForm", dialog => Press(dialog, "buttonNo"));
            Click(form, "toolStripMenuFileExit");
            return new[] { stayed.ToString(), form.IsDisposed.ToString() };
        }

        [Fact]
        public void ExitAsksToSaveTheChanges()
        {
            Assert.Equal(new[] { "True", "True" }, Run(nameof(ExitWithChanges)));
        }

        private static string[] WrongActivationCode(MainForm form)
        {
            string message = null;
            WhenShown("EnhancedFeatureForm", dialog =>
            {
                All(dialog).First(c => c.Name == "textBoxActCode").Text = "WRONG-CODE";
                // Armed inside the activation dialog's answer, before OK, because OK brings up the
                // message. Its answer reads the text, closes the message, then cancels the
                // activation dialog so the click below can return.
                WhenShown("MessageBoxForm", box => { message = Get<string>(box, "msgbox_text"); Press(box, "OK"); Press(dialog, "buttonCancel"); });
                Press(dialog, "buttonOk");
            });
            Click(form, "toolStripMenuFileEnhancedFeatures");
            // The counters menu item stays hidden after the code is refused.
            return new[] { message, Get<ToolStripItem>(form, "toolStripMenuViewCounters").Visible.ToString() };
        }

        [Fact]
        public void CountersStayBehindTheActivationThatRefusesAWrongCode()
        {
            Assert.Equal(new[] { "The activation code is not valid.", "False" }, Run(nameof(WrongActivationCode)));
        }

        /// <summary>input given as a user gives it, through the X server: xdotool with the arguments</summary>
        private static void User(params string[] arguments)
        {
            // The arguments are joined with spaces into one command line, so the caller quotes any
            // argument that holds a space, as with 'Plant B' below.
            Process tool = Process.Start(new ProcessStartInfo("xdotool", string.Join(" ", arguments)) { UseShellExecute = false });
            // Polls with CommJobs' Wait until xdotool exits, then waits 300 ms more so the program
            // can handle the input.
            while (!tool.HasExited)
                Wait(20);
            Wait(300);
        }

        /// <summary>the parameter's value cell on the grid clicked (twice: a double click)</summary>
        private static void ClickCell(MainForm form, string code, int clicks)
        {
            DataGridView grid = Get<MenuGridManager>(form, "menuGridManager").dataGridViewParams;
            // The value cell's visible rectangle; its centre is turned into screen coordinates for
            // xdotool.
            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(4, RowOf(grid, code), true);
            System.Drawing.Point point = grid.PointToScreen(new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
            // Moves the pointer there and clicks button 1 the given number of times, 100 ms apart:
            // 2 gives a double click, and 1 a single click that selects the cell.
            User("mousemove", point.X.ToString(), point.Y.ToString(), "click", "--repeat", clicks.ToString(), "--delay", "100", "1");
        }

        private static string[] EditEachKindOfCell(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // The order of the returned values, matching the Fact's expected list.
            string[] codes = { "P.0002", "P.0003", "P.0004", "P.0006", "P.0007", "P.0009" };
            // a double click on the current row (the one found) and on another, a list by its arrow keys
            Find(form, "P.0002");
            // Find has made P.0002's row current. The double click opens its list, Down picks the
            // next entry, and Return commits it, giving 19200.
            ClickCell(form, "P.0002", 2);
            User("key", "Down", "Return");
            // P.0007 is not the found row, so this double click both selects it and opens its
            // editor.
            ClickCell(form, "P.0007", 2);
            User("type", "10.0.0.5");
            User("key", "Return");
            Find(form, "P.0004");
            ClickCell(form, "P.0004", 2);
            // Quoted so that the space does not split the text into two xdotool arguments.
            User("type", "'Plant B'");
            User("key", "Return");
            Find(form, "P.0006");
            ClickCell(form, "P.0006", 2);
            User("type", "09:15");
            User("key", "Return");
            // a digit typed on a list and on a number starts the edit with it
            ClickCell(form, "P.0003", 1);
            User("type", "2");
            User("key", "Return");
            // The same on a number: typing 90.5 starts the edit with it.
            ClickCell(form, "P.0009", 1);
            User("type", "90.5");
            User("key", "Return");
            return codes.Select(c => Param(form, c).editValue).ToArray();
        }

        [Fact]
        public void EachKindOfParameterCellIsEdited()
        {
            // SendKeys, by which an editor gets the key that started it, reaches the active window only: X has one under a window manager
            using (Process manager = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false }))
            {
                try
                {
                    Assert.Equal(new[] { "19200", "2 - Automatic", "Plant B", "09:15", "10.0.0.5", "90.5" }, Run(nameof(EditEachKindOfCell)));
                }
                finally
                {
                    manager.Kill();
                }
            }
        }

        private static string[] ContextMenuDefault(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // Shows the Default items, as in DefaultAndItsVariants.
            SetOption(form, "VisualizatonFolder", 2);
            EditCell(form, "P.0001", "60");
            EditCell(form, "P.0009", "90.5");
            // the menu opened on the grid (as a right click does under Mono), whose current row is P.0009's
            MenuGridManager grid = Get<MenuGridManager>(form, "menuGridManager");
            ContextMenuStrip menu = Get<ContextMenuStrip>(form, "contextMenuData");
            // Sets the menu's source control to the grid by reflection, as a right click would, so
            // that its Default acts on the grid's current row.
            Call(menu, "SetSourceControl", grid.dataGridViewParams);
            menu.Show(grid.dataGridViewParams, new System.Drawing.Point(5, 5));
            WhenShown("ConfirmForm", dialog => Press(dialog, "buttonYes"));
            // Resets only P.0009: the Fact expects 80.0 there, while P.0001 keeps its edited 60.
            Get<ToolStripItem>(form, "contextMenuDataDefault").PerformClick();
            menu.Close();
            return new[] { Param(form, "P.0001").editValue, Param(form, "P.0009").editValue };
        }

        [Fact]
        public void TheContextMenuDefaultResetsTheParameterUnderIt()
        {
            Assert.Equal(new[] { "60", "80.0" }, Run(nameof(ContextMenuDefault)));
        }

        private static string[] ChooseTheLanguage(MainForm form)
        {
            ToolStripMenuItem languages = Get<ToolStripMenuItem>(form, "toolStripMenuFileLang");
            // Picks the English entry by its text among the language submenu's items.
            ToolStripItem english = languages.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "English");
            english.PerformClick();
            // The selected language's name, and the first main menu's text, &File, with its
            // mnemonic marker.
            return new[] { Get<Languages>(form, "locLanguages").getSelectedLanguageName(), form.MainMenuStrip.Items[0].Text };
        }

        [Fact]
        public void TheLanguageMenuSelectsTheLanguage()
        {
            Assert.Equal(new[] { "English", "&File" }, Run(nameof(ChooseTheLanguage)));
        }

        private static string[] JobInfoInTheSavedFile(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // The job information dialog: the number and notes typed, then OK.
            WhenShown("JobInfoForm", dialog =>
            {
                All(dialog).First(c => c.Name == "textBoxJobNumber").Text = "J-42";
                All(dialog).First(c => c.Name == "textBoxJobNotes").Text = "demo notes";
                Press(dialog, "buttonOk");
            });
            Click(form, "toolStripMenuDataJobInfo");
            WhenFileDialogShown(Path.Combine(Work, "job.par"));
            Click(form, "toolStripMenuFileSave");
            // Nothing to return: the Fact reads the saved file after the run.
            return new string[0];
        }

        [Fact]
        public void JobInfoGoesIntoTheSavedFile()
        {
            Run(nameof(JobInfoInTheSavedFile));
            string[] saved = File.ReadAllLines(Path.Combine(Work, "job.par"));
            // The job number and the notes are saved as @COMMESSA and @NOTE header lines.
            Assert.Contains("@COMMESSA=J-42", saved);
            Assert.Contains("@NOTE=demo notes", saved);
        }

        private static string[] FindAParameter(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            Find(form, "P.0009");
            MenuGridManager grid = Get<MenuGridManager>(form, "menuGridManager");
            // The found parameter is the grid's current row.
            return new[] { ((Parameter)grid.dataGridViewParams.CurrentRow.Tag).codeName };
        }

        [Fact]
        public void FindSelectsTheParameter()
        {
            Assert.Equal(new[] { "P.0009" }, Run(nameof(FindAParameter)));
        }

        private static string[] EditBits(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            string[] shown = null;
            WhenShown("BitEditForm", dialog =>
            {
                // Collects every check box's text, compared in the Fact with the expected labels,
                // then sets bit 01.
                shown = All(dialog).OfType<CheckBox>().Select(c => c.Text).ToArray();
                ((CheckBox)All(dialog).First(c => c.Name == "checkBoxBit01")).Checked = true;
                Press(dialog, "buttonOk");
            });
            Find(form, "P.0005");
            MenuGridManager grid = Get<MenuGridManager>(form, "menuGridManager");
            // Double-clicks the value cell of the current row, which Find has made P.0005's; for
            // this parameter the bit editor opens.
            Call(grid, "dataGridViewParams_CellDoubleClick", grid.dataGridViewParams, new DataGridViewCellEventArgs(4, grid.dataGridViewParams.CurrentRow.Index));
            // If the dialog never appeared, the list of labels is empty and the Fact's comparison
            // fails.
            return new[] { Param(form, "P.0005").editValue }.Concat(shown ?? new string[0]).ToArray();
        }

        [Fact]
        public void TheBitsEditorSetsABit()
        {
            Assert.Equal(new[] { "0007", "00 - Buzzer", "01 - Keyboard lock", "02 - Remote control", "03 - Summer time" }, Run(nameof(EditBits)));
        }

        private static string[] CalendarDay(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // Stays empty unless Find shows a message. It is joined with the calendar's
            // visibility, so any message makes the first value differ from True.
            string notFound = "";
            WhenShown("MessageBoxForm", box => { notFound = Get<string>(box, "msgbox_text"); Press(box, "OK"); });
            Find(form, "P.0062");
            // The calendar editor is a member of the grid manager and is shown once P.0062 is
            // found.
            CalendarManager calendar = Get<CalendarManager>(Get<MenuGridManager>(form, "menuGridManager"), "calendarManager");
            Label day = All(calendar).OfType<Label>().First(l => l.Name == "labelDay5");
            // Clicks the label of day 5 through its handler; the Fact expects P.0062 to read
            // 00000010 afterwards.
            Call(calendar, "labelDay_Click", day, EventArgs.Empty);
            return new[] { notFound + calendar.Visible, Param(form, "P.0062").editValue };
        }

        [Fact]
        public void ACalendarDayIsSetByItsLabel()
        {
            Assert.Equal(new[] { "True", "00000010" }, Run(nameof(CalendarDay)));
        }

        /// <summary>a click on a button of a panel editor's tool strip</summary>
        private static void ClickTool(Control editor, string button)
        {
            Get<ToolStripItem>(editor, button).PerformClick();
        }

        private static string[] EditACurve(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            // the analogue input measures a temperature: its curve is edited in its I/O panel
            EditCell(form, "P.0031", "1 - Temperature");
            Find(form, "P.0031");
            CurveManager curve = Get<CurveManager>(Get<MenuGridManager>(form, "menuGridManager"), "curveManager");
            DataGridView points = All(curve).OfType<DataGridView>().First();
            // The sensor file is taken from the running program's data folders path.
            WhenFileDialogShown(Path.Combine(Path.Combine(Get<string>(form, "locDataFoldersPath"), "SensorsU"), "NTC10K.sns"));
            ClickTool(curve, "toolStripButtonOpen");
            // Row counts before and after adding a point: the Fact expects 4 and 5.
            int opened = points.RowCount;
            ClickTool(curve, "toolStripButtonAddPoint");
            int added = points.RowCount;
            // the new point (0;0) comes first: the point of 0.5 V goes
            points.CurrentCell = points.Rows[1].Cells[0];
            ClickTool(curve, "toolStripButtonRemovePoint");
            WhenFileDialogShown(Path.Combine(Work, "edited.sns"));
            ClickTool(curve, "toolStripButtonSave");
            // New clears the editor after the save. Its row count is returned, but the Fact checks
            // only the first three values.
            ClickTool(curve, "toolStripButtonNew");
            return new[] { curve.Visible.ToString(), opened.ToString(), added.ToString(), points.RowCount.ToString() };
        }

        [Fact]
        public void ACurveIsOpenedEditedSavedAndNew()
        {
            string[] result = Run(nameof(EditACurve));
            Assert.Equal(new[] { "True", "4", "5" }, result.Take(3));
            string[] saved = File.ReadAllLines(Path.Combine(Work, "edited.sns"));
            // Four points remain after one is added and one removed; Point01 is the added 0;0.
            Assert.Contains("NumberOfPoints=4", saved);
            Assert.Contains("Unit_X=V", saved);
            Assert.Contains("Point01=0.000;0.000", saved);
            Assert.DoesNotContain(saved, l => l.Contains("0.500;"));
        }

        private static string[] EditTheEventLog(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            Execute(form, UICommandType.SHOW_CONFIG_LOGS);
            MenuGridManager menus = Get<MenuGridManager>(form, "menuGridManager");
            TreeView tree = Get<TreeView>(menus, "treeViewMenus");
            // Selects the last node among the roots and their direct children; deeper nodes are
            // not considered. Last gives the last child of the last root, or that root itself when
            // it has no children.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).Last();
            LogManager log = Get<LogManager>(menus, "logManager");
            DataGridView items = Get<DataGridView>(log, "dataGridViewLogItems"), available = Get<DataGridView>(log, "dataGridViewLogAvailable");
            // Joins the item and available row counts as "items available": 1 and 2 before the
            // add.
            string before = items.RowCount + " " + available.RowCount;
            // The last available entry is made current, and Add moves it into the log's items,
            // giving 2.
            available.CurrentCell = available.Rows[available.RowCount - 1].Cells[0];
            ClickTool(log, "toolStripButtonAdd");
            WhenFileDialogShown(Path.Combine(Work, "log.par"));
            Click(form, "toolStripMenuFileSave");
            return new[] { log.Visible.ToString(), before, items.RowCount.ToString() };
        }

        [Fact]
        public void TheLogEditorAddsAnItemToTheEventLog()
        {
            Assert.Equal(new[] { "True", "1 2", "2" }, Run(nameof(EditTheEventLog)));
            // The whole EVENTS line of the saved file is compared.
            Assert.Equal("EVENTS=3,1,2,3", File.ReadAllLines(Path.Combine(Work, "log.par")).FirstOrDefault(l => l.StartsWith("EVENTS=")));
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Unlike the flattening in EditTheEventLog, this descends through every level, each
            // node before its children.
            foreach (TreeNode node in nodes)
                foreach (TreeNode inner in new[] { node }.Concat(Nodes(node.Nodes)))
                    yield return inner;
        }

        private static string[] EditALogic(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            Find(form, "P.0023");
            AndOrLogicManager logic = Get<AndOrLogicManager>(Get<MenuGridManager>(form, "menuGridManager"), "andOrLogicManager1");
            WhenShown("SelectResourceForm", dialog =>
            {
                TreeView tree = All(dialog).OfType<TreeView>().First();
                // Only a node with a Tag counts: the first one whose name starts with
                // DI_CONTROLLER_01.
                tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Tag != null && n.Name.StartsWith("DI_CONTROLLER_01"));
                Press(dialog, "buttonOk");
            });
            // Adding a condition opens the resource dialog answered above.
            ClickTool(logic, "toolStripButtonAddCondition");
            WhenFileDialogShown(Path.Combine(Work, "logic.par"));
            Click(form, "toolStripMenuFileSave");
            return new[] { logic.Visible.ToString(), All(logic).OfType<DataGridView>().First().RowCount.ToString() };
        }

        [Fact]
        public void AnAndOrLogicTakesACondition()
        {
            Assert.Equal(new[] { "True", "1" }, Run(nameof(EditALogic)));
            // The condition is saved under DI_VIRTUAL_01 with the chosen resource.
            Assert.Equal("DI_VIRTUAL_01=AND;01;DI_CONTROLLER_01;0", File.ReadAllLines(Path.Combine(Work, "logic.par")).FirstOrDefault(l => l.StartsWith("DI_VIRTUAL_01=")));
        }

        private static string[] PlcSetPoint(MainForm form)
        {
            Execute(form, UICommandType.SHOW_CONFIG);
            Execute(form, UICommandType.SHOW_CONFIG_PLC);
            PlcManager plc = Get<PlcManager>(form, "plcManager");
            // The demo PLC program, from the running program's data folders.
            WhenFileDialogShown(Path.Combine(Path.Combine(Get<string>(form, "locDataFoldersPath"), "plc"), "DemoPlc.mot"));
            ClickTool(plc, "toolStripButtonLoadPlc");
            int rows = Get<DataGridView>(plc, "dataGridViewPlc").RowCount;
            // Goes back to the parameters, where P.0070 is edited.
            Execute(form, UICommandType.SHOW_CONFIG_PARAMS);
            EditCell(form, "P.0070", "7");
            // rows > 0 shows that the program loaded. The value goes through double.Parse and
            // back, so a shown 7.0 compares as 7.
            return new[] { (rows > 0).ToString(), Param(form, "P.0070").localizedDescription, double.Parse(Param(form, "P.0070").editValue).ToString() };
        }

        [Fact]
        public void APlcSetPointIsEditedOnceThePlcProgramIsLoaded()
        {
            // the demo PLC program (data/plc/DemoPlc.mot) names the first set-point
            Assert.Equal(new[] { "True", "Temperature", "7" }, Run(nameof(PlcSetPoint)));
        }

        // ---- command line ----

        private static string[] CategoryTabs(MainForm form)
        {
            // Tab names rather than texts, so the check does not depend on the language.
            return Get<TabControl>(form, "tabControlCategories").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();
        }

        [Fact]
        public void ShowsTheDemoBoardFromTheCommandLine()
        {
            // DB200 with /SHOWPARAMETERS shows seven category tabs, the PLC one included.
            Assert.Equal(new[] { "tabPageParameters", "tabPageIO", "tabPageAuxConf", "tabPageTimers", "tabPageCalendars", "tabPageLogs", "tabPagePlc" },
                Run(nameof(CategoryTabs), "/LANGUAGE=English", "/TYPE=DemoBoard", "/CODE=DB200", "/RELEASE=100", "/SHOWPARAMETERS"));
        }

        private static string[] ValueShown(MainForm form)
        {
            // What the form is showing; both Facts that use this expect CONFIG.
            return new[] { Param(form, "P.0001").editValue, Get<object>(form, "locCurrentOnDisplay").ToString() };
        }

        [Fact]
        public void LoadsTheParFileGivenAsArgument()
        {
            string file = Path.Combine(Work, "argument.par");
            File.WriteAllLines(file, new[] { "@SCHEDA=DemoBoard DB100 (1.00)", "P.0001=20" });
            // A file path as the last argument is loaded at start, so P.0001 reads 20 instead of
            // the default 50.
            Assert.Equal(new[] { "20", "CONFIG" }, Run(nameof(ValueShown), "/TYPE=DemoBoard", "/CODE=DB100", "/RELEASE=100", file));
        }

        private static string[] LoadAFileWithoutItsDevice(MainForm form)
        {
            string result = null;
            // Two watchers are armed before one click, each for its own dialog type: a
            // confirmation answered yes, then the message whose text is returned.
            WhenShown("ConfirmForm", dialog => Press(dialog, "buttonYes"));
            WhenShown("MessageBoxForm", box => { result = Get<string>(box, "msgbox_text"); Press(box, "OK"); });
            WhenFileDialogShown(Path.Combine(Work, "nodevice.par"));
            Click(form, "toolStripMenuFileLoad");
            // Started with /LANGUAGE only, no device is selected, and a file without a header
            // leaves it that way.
            return new[] { result, (Device(form) == null).ToString() };
        }

        [Fact]
        public void AParFileWithoutItsDeviceIsNotLoadedWhenNoDeviceIsSelected()
        {
            File.WriteAllLines(Path.Combine(Work, "nodevice.par"), new[] { "P.0001=20" });
            Assert.Equal(new[] { "The command was not carried out.", "True" }, Run(nameof(LoadAFileWithoutItsDevice), "/LANGUAGE=English"));
        }

        private static string[] SaveTheLoadedFile(MainForm form)
        {
            WhenFileDialogShown(Path.Combine(Work, "saved.par"));
            Click(form, "toolStripMenuFileSave");
            // Keeps P.0001 and any DI_VIRTUAL_01 line. The Fact expects only P.0001, since the
            // condition on the unknown resource was left out when the file was loaded.
            return File.ReadAllLines(Path.Combine(Work, "saved.par")).Where(l => l.StartsWith("P.0001=") || l.StartsWith("DI_VIRTUAL_01=")).ToArray();
        }

        [Fact]
        public void ALogicConditionOnAnUnknownResourceIsLeftOutOfTheLoadedFile()
        {
            string file = Path.Combine(Work, "unknown.par");
            File.WriteAllLines(file, new[] { "@SCHEDA=DemoBoard DB100 (1.00)", "P.0001=20", "DI_VIRTUAL_01=AND;01;NO_SUCH_RESOURCE;0" });
            Assert.Equal(new[] { "P.0001=20" }, Run(nameof(SaveTheLoadedFile), "/TYPE=DemoBoard", "/CODE=DB100", "/RELEASE=100", file));
        }

        [Fact]
        public void CopyParametersPutsTheDeviceValuesOverTheLoadedFile()
        {
            string file = Path.Combine(Work, "argument.par");
            File.WriteAllLines(file, new[] { "@SCHEDA=DemoBoard DB100 (1.00)", "P.0001=20" });
            // no device value has been read: the value becomes 0
            Assert.Equal(new[] { "0", "CONFIG" }, Run(nameof(ValueShown), "/TYPE=DemoBoard", "/CODE=DB100", "/RELEASE=100", file, "/COPYPARAMETERS"));
        }

        // ---- the .brd and .par rules ----

        /// <summary>the demo board (or the text given as its definition) read as SELECT_DEVICE reads it, and the errors met</summary>
        private static DeviceConfiguration LoadDemoBoard(string productCode, int release, ErrorUtil errors, string brd = null)
        {
            // Reads the demo definition from the test's bin folder. When brd text is given, it is
            // written as DemoBoard.brd to a folder under Work and read from there instead.
            string data = Path.Combine(Bin, "BoardPrg3"), devices = Path.Combine(data, "Brdu");
            if (brd != null)
            {
                devices = Path.Combine(Work, "Brdu");
                Directory.CreateDirectory(devices);
                File.WriteAllText(Path.Combine(devices, "DemoBoard.brd"), brd);
            }
            Languages languages = new Languages("BoardPrg4");
            CommonLanguages common = CommonLanguages.fromFolder(Path.Combine(data, "CommonLanguageFiles"), errors, languages);
            Devices list = Devices.fromBrdFile(devices, errors, languages);
            // Errors from the language files or the device list stop here with null, before the
            // configuration is built.
            if (errors.Count > 0)
                return null;
            // release is passed by reference, so fromBrdFile can assign it; only this method's
            // parameter sees that change.
            return DeviceConfiguration.fromBrdFile(list.createSpecificDevice("DemoBoard", productCode), ref release, data, common, errors, languages);
        }

        [Fact]
        public void TheVersionPrefixKeepsALineFromItsRelease()
        {
            ErrorUtil errors = new ErrorUtil();
            // One ErrorUtil for both loads, so the Empty assertion covers both.
            DeviceConfiguration first = LoadDemoBoard("DB100", 100, errors), later = LoadDemoBoard("DB200", 110, errors);
            Assert.Empty(errors);
            // P.0011 is absent from DB100 at release 100 and present in DB200 at 110.
            Assert.Null(first.parameters["P.0011"]);
            Assert.Equal("Display brightness", later.parameters["P.0011"].localizedDescription);
        }

        [Fact]
        public void AMalformedLineOrVersionPrefixIsAnError()
        {
            string brd = File.ReadAllText(Path.Combine(Bin, "BoardPrg3", "Brdu", "DemoBoard.brd"));
            ErrorUtil errors = new ErrorUtil();
            // Inserts a line with no = before [STORES]. Single asserts that this is the only
            // error, and its text names the code.
            Assert.Null(LoadDemoBoard("DB100", 100, errors, brd.Replace("[STORES]", "P.0098\n[STORES]")));
            Assert.Contains("P.0098", errors.Single());
            // Each case starts with a new ErrorUtil, so each error is counted on its own.
            errors = new ErrorUtil();
            Assert.Null(LoadDemoBoard("DB100", 100, errors, brd.Replace("[STORES]", "P.0099=0,X,0xFFFF,40019,1,0,2,1,0,%,0,80,0,[0;100]\n[STORES]")));
            Assert.Contains("wrong version prefix", errors.Single());
            errors = new ErrorUtil();
            // Renaming SWDescr_1 to SWDescr_0 also gives exactly one error, naming the key.
            Assert.Null(LoadDemoBoard("DB100", 100, errors, brd.Replace("SWDescr_1=", "SWDescr_0=")));
            Assert.Contains("SWDescr_0", errors.Single());
        }

        [Fact]
        public void TheExpansionsSectionNamesEachModuleCount()
        {
            string brd = File.ReadAllText(Path.Combine(Bin, "BoardPrg3", "Brdu", "DemoBoard.brd"));
            ErrorUtil errors = new ErrorUtil();
            // An [EXPANSIONS] section placed before [DI], with each count naming a parameter,
            // loads without error.
            Assert.NotNull(LoadDemoBoard("DB100", 100, errors, brd.Replace("[DI]", "[EXPANSIONS]\nNumberOfDitels=P.0001\nNumberOfDipro=P.0002\n[DI]")));
            Assert.Empty(errors);
        }

        [Fact]
        public void ALoadedFileKeepsItsNameForTheNextLoadOrSave()
        {
            ErrorUtil errors = new ErrorUtil();
            DeviceConfiguration device = LoadDemoBoard("DB100", 100, errors);
            string file = Path.Combine(Work, "loaded.par");
            File.WriteAllLines(file, new[] { "@SCHEDA=DemoBoard DB100 (1.00)", "P.0001=20" });
            // A file of the same board loads with no error, and its name is then kept.
            Assert.Equal(DeviceConfErrorCodes.none, device.loadFromFile(file, null, errors));
            // no name: the file loaded last
            Assert.Equal(DeviceConfErrorCodes.none, device.loadFromFile("", null, errors));
        }

        [Fact]
        public void AFileOfTheSameDeviceAndLevelIsOfferedOnce()
        {
            string files = Path.Combine(Work, "Files"), demo = Path.Combine(Bin, "BoardPrg3", "Files", "01#0100#DEMOECU#0001.mot");
            Directory.CreateDirectory(files);
            // The same file under two names that differ only by the leading zero of the level
            // field; the Fact expects a single DEMOECU entry among those offered.
            File.Copy(demo, Path.Combine(files, "01#0100#DEMOECU#0001.mot"));
            File.Copy(demo, Path.Combine(files, "01#100#DEMOECU#0001.mot"));
            ExtFiles offered = ExtFiles.fromDeviceInfo(ExtFiles.fromFolder(files), (ExtFileType)1, 0, 1000);
            Assert.Single(offered.Where(file => file.deviceName == "DEMOECU"));
        }
    }
}
