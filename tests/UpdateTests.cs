using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using BoardPrg4.UI;
using Xunit;
using Probe = Tests.MainFormTests.Probe;

namespace Tests
{
    /// <summary>
    /// An update site on 127.0.0.1, served by a Debian package from a folder of stubs/UpdateSite:
    /// FTP (python3-pyftpdlib) for BoardPrg4, HTTP (Python's http.server) for FenreMex.
    /// </summary>
    public sealed class UpdateSite : IDisposable
    {
        /// <summary>
        /// CallerFilePath gives the compile-time path of this source file, so the stubs are found
        /// in the source tree beside the tests folder, not next to the built binaries.
        /// </summary>
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "stubs", "UpdateSite"));
        private readonly Process process;
        /// <summary>
        /// Collects python's stdout and stderr under a lock, because the events arrive on other
        /// threads; it is used only in the startup error message.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();

        private static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>BoardPrg4's site: port 21 (FluentFTP's default; the UpdateSite setting is a host name), with the user and password of BoardPrg4's code</summary>
        public static UpdateSite Ftp()
        {
            // The FTP root is the program's own subfolder of Stubs, so the remote paths in served
            // are relative to it.
            return new UpdateSite(21, "-m pyftpdlib -i 127.0.0.1 -p 21 -u ftp-update -P \"<FTP_PASSWORD>\" -d \"" + Path.Combine(Stubs, "BoardPrg4") + "\"");
        }

        /// <summary>FenreMex's site: its defaultUrl is http://127.0.0.1:8117/FenreMex/</summary>
        public static UpdateSite Http()
        {
            // Serves the whole Stubs folder, so each URL path maps onto the matching subfolder of
            // Stubs.
            return new UpdateSite(8117, "-m http.server 8117 --bind 127.0.0.1 --directory \"" + Stubs + "\"");
        }

        private UpdateSite(int port, string arguments)
        {
            // Both streams are redirected and read asynchronously so that python cannot block on a
            // full pipe.
            ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Ready once a TCP connection to the port succeeds; allows up to 102 tries about 100
            // ms apart, and fails sooner if python has already exited, with its output in the
            // message.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (TcpClient probe = new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    if (i > 100 || process.HasExited)
                        throw new InvalidOperationException("the update site did not start: " + output);
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Kill throws on a process that has already exited, hence the check; WaitForExit makes
            // sure the process has ended before Dispose returns.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>BoardPrg4's update check, from its start, against the FTP site (or none) named by its UpdateSite setting.</summary>
    [Collection("server")]
    public class BoardPrg4UpdateTests : IClassFixture<ServerProcess>
    {
        /// <summary>
        /// Common data folder that holds the subfolders named in served and the temp folder.
        /// </summary>
        private static readonly string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Priveno", "BoardPrg3");
        /// <summary>
        /// Folders of the common and the per-user settings files; both pref files are snapshotted
        /// and written back by RunAgainstLocalSite.
        /// </summary>
        private static readonly string texts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVENO", "BoardPrg4");
        private static readonly string userTexts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PRIVENO", "BoardPrg4");

        // the files of the site and the data folders BoardPrg4 reads them from
        private static readonly string[,] served =
        {
            { @"boardprg4/CommonLanguageFiles/UpdDemo.lang.ini", "CommonLanguageFiles" },
            { @"boardprg3/brdu/UpdDemo.brd", "Brdu" },
            { @"boardprg3/sensorsu/UpdDemo.sns", "SensorsU" },
            { @"boardprg3/plc/UpdDemo.plc.xml", "plc" },
            { @"boardprg3/files/04#0100#UPDWEB#0001.mot", "Files" },
            { @"boardprg3/languages/UPD7#1#1.mot", "Languages" },
        };

        private static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static Form Shown(string name)
        {
            // Null unless a form with that name is open and visible, so a hidden dialog that is
            // not yet disposed counts as gone.
            Form form = Application.OpenForms[name];
            return form != null && form.Visible ? form : null;
        }

        /// <summary>
        /// Finds the named control anywhere under the form and clicks it; the control must exist
        /// and be a Button.
        /// </summary>
        private static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        }

        /// <summary>runs act on BoardPrg4's thread every 100 ms until it returns true, for at most 20 s</summary>
        private static void Until(MainForm form, Func<bool> act)
        {
            // Gives act 200 tries 100 ms apart; after the last one it returns without error,
            // leaving any failure to the test's assertions.
            bool done = false;
            for (int i = 0; i < 200 && !done; i++)
            {
                Thread.Sleep(100);
                // Invoke runs act on the form's UI thread and waits for it, so act can touch
                // controls and done is set before the next check.
                form.Invoke(new Action(() => done = act()));
            }
        }

        /// <summary>From a thread of BoardPrg4's domain: takes the install offer and the list of updated files, picks the new device in the Select device form of File > New, then closes.</summary>
        private static void TakeTheUpdate(MainForm form, Probe probe)
        {
            // Every add to seen happens inside Invoke calls on the UI thread, and so does the
            // final ToArray.
            List<string> seen = new List<string>();
            bool offered = false, listed = false;
            new Thread(() =>
            {
                // The offer and the list of updated files are handled in whichever order they
                // appear; the loop ends only after both have been handled and the list form is
                // gone.
                Until(form, () =>
                {
                    Form dialog = Shown("UpdatedFilesForm");
                    if (dialog != null)
                    {
                        seen.AddRange(((ListBox)dialog.Controls.Find("listBoxFiles", true)[0]).Items.Cast<object>().Select(item => "updated: " + item));
                        Click(dialog, "buttonOk");
                        listed = true;
                    }
                    else if ((dialog = Shown("ConfirmForm")) != null)
                    {
                        seen.Add("offer: " + dialog.Controls.Find("labelMessage", true)[0].Text);
                        // The status label is read while the offer is still open; the test expects
                        // it to show the check in progress.
                        seen.Add("status: " + Field<ToolStripLabel>(form, "toolStripLabelUpdate").Text);
                        // the site's setup is no program this system can start: BoardPrg4 stays
                        Click(dialog, "buttonYes");
                        offered = true;
                    }
                    // the list is disposed once its task, which reads the device list again, has run
                    return offered && listed && Application.OpenForms["UpdatedFilesForm"] == null;
                });
                Thread.Sleep(2000); // the task goes on reading the device list, and lets messages through while it does
                // BeginInvoke rather than Invoke, because this thread has to go on and drive the
                // Select device dialog that the command opens.
                form.BeginInvoke(new Action(() => MainFormTests.Execute(form, UICommandType.MULTI_NEW_PROJECT)));
                Until(form, () =>
                {
                    Form dialog = Shown("SelectDeviceForm");
                    if (dialog == null)
                        return false;
                    ComboBox devices = (ComboBox)dialog.Controls.Find("comboBoxDevice", true)[0];
                    seen.AddRange(devices.Items.Cast<object>().Select(item => "device: " + item));
                    // If UpdDemo is not listed, nothing is selected, and the wait on the status
                    // label below runs out.
                    devices.SelectedItem = devices.Items.Cast<object>().FirstOrDefault(item => item.ToString() == "UpdDemo");
                    Click(dialog, "buttonOk");
                    return true;
                });
                // Waits for the dialog to close and for the status label to show the chosen
                // device.
                Until(form, () => Shown("SelectDeviceForm") == null && Field<ToolStripLabel>(form, "toolStripStatusDeviceInfo").Text.StartsWith("UpdDemo"));
                form.Invoke(new Action(() =>
                {
                    seen.Add("selected: " + Field<ToolStripLabel>(form, "toolStripStatusDeviceInfo").Text);
                    // Each served file is looked for in its data folder, so arrival is tested on
                    // disk and not only in the list.
                    for (int i = 0; i < served.GetLength(0); i++)
                        if (File.Exists(Path.Combine(data, served[i, 1], Path.GetFileName(served[i, 0]))))
                            seen.Add("arrived: " + served[i, 1] + "/" + Path.GetFileName(served[i, 0]));
                    // Texts are set and Close is run together on the UI thread, as the last step
                    // of the script.
                    probe.Texts = seen.ToArray();
                    probe.Done = MainFormTests.Execute(form, UICommandType.CLOSE);
                }));
            }) { IsBackground = true }.Start();
        }

        private static void CloseAtOnce(MainForm form, Probe probe)
        {
            // Closes the window as soon as the script runs; used where no site is started.
            probe.Done = MainFormTests.Execute(form, UICommandType.CLOSE);
        }

        /// <summary>runs BoardPrg4 with its UpdateSite setting at 127.0.0.1, its settings and data folders put back afterwards</summary>
        private static Probe RunAgainstLocalSite(Action<MainForm, Probe> script)
        {
            string settingsFile = Path.Combine(texts, "BoardPrg4.pref.xml");
            string userSettingsFile = Path.Combine(userTexts, "BoardPrg4.pref.xml");
            string[] kept = { settingsFile, userSettingsFile };
            // Only the settings files that existed before the run are snapshotted, and only those
            // are written back.
            Dictionary<string, byte[]> before = kept.Where(File.Exists).ToDictionary(file => file, File.ReadAllBytes);
            List<string> folders = new List<string> { Path.Combine(data, "temp") };
            for (int i = 0; i < served.GetLength(0); i++)
                folders.Add(Path.Combine(data, served[i, 1]));
            // Folders missing before the run are remembered so they can be removed afterwards, but
            // only if they are empty.
            List<string> newFolders = folders.Where(folder => !Directory.Exists(folder)).ToList();
            // Clears out files from an earlier run, so the arrived checks can pass only for files
            // this run brought.
            RemoveTheUpdate();

            XmlDocument settings = new XmlDocument();
            if (File.Exists(settingsFile))
                settings.Load(settingsFile);
            else
                settings.LoadXml("<Settings><Configuration/></Settings>");
            XmlNode configuration = settings.SelectSingleNode("Settings/Configuration");
            // UpdateSite is created under Configuration if it is absent, then pointed at the local
            // host.
            XmlNode site = configuration.SelectSingleNode("UpdateSite") ?? configuration.AppendChild(settings.CreateElement("UpdateSite"));
            site.InnerText = "127.0.0.1";
            // Save needs the folder to exist.
            Directory.CreateDirectory(texts);
            settings.Save(settingsFile);
            try
            {
                // The 90 s wait bounds the whole run; Result rethrows a failure of the task
                // wrapped in an AggregateException.
                Task<Probe> run = Task.Run(() => MainFormTests.RunBoardPrg4(new string[0], script));
                Assert.True(run.Wait(90000), "BoardPrg4 did not end");
                return run.Result;
            }
            finally
            {
                // Runs even after a failed assertion, so the served files, the empty new folders
                // and the old settings are put back.
                RemoveTheUpdate();
                foreach (string folder in newFolders.Where(folder => Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any()))
                    Directory.Delete(folder);
                foreach (KeyValuePair<string, byte[]> file in before)
                    File.WriteAllBytes(file.Key, file.Value);
            }
        }

        private static void RemoveTheUpdate()
        {
            for (int i = 0; i < served.GetLength(0); i++)
                File.Delete(Path.Combine(data, served[i, 1], Path.GetFileName(served[i, 0])));
            // Also removes the 4.0.1 setup file from temp, the version named in the offer the
            // first test expects.
            File.Delete(Path.Combine(data, "temp", "BoardPrg4_4_0_1.exe"));
        }

        [Fact]
        public void TheUpdateArrivesInTheDataFoldersIsListedAndItsDeviceCanBeSelected()
        {
            Probe probe;
            // The FTP site is up only for the run and is stopped before the assertions.
            using (UpdateSite.Ftp())
                probe = RunAgainstLocalSite(TakeTheUpdate);

            Assert.True(probe.Done);
            Assert.Contains("offer: Version 4.0.1 of the program is available. Install it now?", probe.Texts);
            Assert.Contains(probe.Texts, text => text.StartsWith("status: Checking for updates ["));
            // Every served file has to be listed as updated and also be present in its data
            // folder.
            for (int i = 0; i < served.GetLength(0); i++)
            {
                Assert.Contains("updated: " + Path.GetFileName(served[i, 0]), probe.Texts);
                Assert.Contains("arrived: " + served[i, 1] + "/" + Path.GetFileName(served[i, 0]), probe.Texts);
            }
            Assert.Contains("device: UpdDemo", probe.Texts);
            Assert.Contains(probe.Texts, text => text.StartsWith("selected: UpdDemo ("));
        }

        [Fact]
        public void WithNoSiteReachableBoardPrg4StartsAndEnds()
        {
            Probe probe = RunAgainstLocalSite(CloseAtOnce);

            Assert.True(probe.Done);
        }
    }
}

namespace Tests
{
    /// <summary>FenreMex's update check, from its start, against the HTTP site at its defaultUrl (run in a domain of its own, as BoardPrg4 is).</summary>
    [Collection("server")]
    public class ServerUpdateTests
    {
        private static string binFolder
        {
            get { return Path.GetDirectoryName(new Uri(typeof(ServerUpdateTests).Assembly.CodeBase).LocalPath); }
        }

        /// <summary>in FenreMex's domain: answers yes to the offer of a newer setup, keeping its caption and text</summary>
        private static void AnswerTheOffer()
        {
            new Thread(() =>
            {
                // Looks every 100 ms for up to 30 s; if no box appears, the thread ends and
                // "offer" stays unset, so GetData returns null and the comparison fails.
                for (int i = 0; i < 300; i++)
                {
                    Thread.Sleep(100);
                    // Found by the type name of Mono's message box, and only while visible.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm" && form.Visible);
                    if (box == null)
                        continue;
                    box.Invoke(new Action(() =>
                    {
                        // Mono's message box paints its text itself
                        object text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                        // Stored as domain data so that the test can read it with GetData after
                        // the run; the caption and the text are joined by a colon.
                        AppDomain.CurrentDomain.SetData("offer", box.Text + ": " + text);
                        // The button text is compared with & removed, since & marks a mnemonic.
                        box.Controls.OfType<Button>().First(button => button.Text.Replace("&", "") == "Yes").PerformClick();
                    }));
                    // Only the first box is answered.
                    return;
                }
            }) { IsBackground = true }.Start();
        }

        [Fact]
        public void TheServerOffersItsNewerSetupAndDownloadsIt()
        {
            // Folder the downloaded setup is expected in; it is deleted at the end.
            string temp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Priveno", "FenreMex", "Temp");
            string offer;
            // The HTTP site has to be up before the server starts its check.
            using (UpdateSite.Http())
            {
                AppDomain domain = AppDomain.CreateDomain("FenreMex", null, new AppDomainSetup { ApplicationBase = binFolder, ConfigurationFile = Path.Combine(binFolder, "FenreMex.exe.config") });
                try
                {
                    // Queued before the server runs, so the watcher is already waiting when the
                    // box appears.
                    domain.DoCallBack(AnswerTheOffer);
                    Task run = Task.Run(() => domain.ExecuteAssembly(Path.Combine(binFolder, "FenreMex.exe")));
                    // The server has to end by itself within 60 s, after the download.
                    Assert.True(run.Wait(60000), "FenreMex did not end");
                    offer = (string)domain.GetData("offer");
                }
                finally
                {
                    // Unloaded even on failure, and before the site is stopped.
                    AppDomain.Unload(domain);
                }
            }
            try
            {
                Assert.Equal("FenreMex communication server: The version 1.0.0.10 is available for \"FenreMex\". Do you want to download it now ?", offer);
                // The downloaded setup is read as text and has to equal the stub in the site's 1.0
                // folder.
                Assert.Equal(File.ReadAllText(Path.Combine(UpdateSite.Stubs, "FenreMex", "1.0", "Setup_1.0.0.10.exe")), File.ReadAllText(Path.Combine(temp, "Setup_1.0.0.10.exe")));
            }
            finally
            {
                // Removes the whole temp folder recursively, even when an assertion failed.
                if (Directory.Exists(temp))
                    Directory.Delete(temp, true);
            }
        }
    }
}
