using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;
using BoardPrg4.UI;
using BoardStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The communication jobs, each from BoardPrg4's start: BoardPrg4 reaches the board stand-in, set up from the demo
    /// board's definition, through the server's ETHERNET resource on 127.0.0.1. The scripts drive the main form as a
    /// user does (menu items, toolbar, status bar, the commands they give) and answer its dialogs; the registers the
    /// jobs read and write are checked on the stand-in.
    /// </summary>
    [Collection("server")]
    public class CommJobsTests : IClassFixture<ServerProcess>, IDisposable
    {
        private readonly CommJobs jobs;

        public CommJobsTests(ServerProcess server)
        {
            jobs = new CommJobs(server);
        }

        public void Dispose()
        {
            jobs.Dispose();
        }

        private ModbusBoard board { get { return jobs.Board; } }

        // ---- Communication menu, toolbar combo, Connect, Read ----

        private static void SelectResourceAddressConnectAndRead(MainForm form)
        {
            // Answers are queued before the click that opens the dialog, because the click's
            // handler shows the dialog modally and Click does not return until the watcher thread
            // has answered and closed it.
            CommJobs.Answer("SelectCommResourceForm", dialog =>
            {
                CheckedListBox list = CommJobs.Find<CheckedListBox>(dialog, "lvResources");
                // The ETHERNET entry is checked by its index among the listed resources; FindIndex
                // gives -1 when it is missing, which SetItemChecked rejects with an
                // ArgumentOutOfRangeException.
                list.SetItemChecked(list.Items.Cast<CommResource>().ToList().FindIndex(r => r.Name == "ETHERNET"), true);
                CommJobs.Press(dialog, "butConfig");
                // Noted after butConfig so that the test can see whether configuring the resource
                // left OK enabled.
                CommJobs.Note("after config: ok enabled " + CommJobs.Find<Button>(dialog, "butOk").Enabled);
                CommJobs.Press(dialog, "butOk");
            });
            CommJobs.Click(form, "toolStripMenuCommSelectResource");
            CommJobs.Answer("SelectAddressForm", dialog =>
            {
                CommJobs.Find<TextBox>(dialog, "txtIpAddressOrName").Text = "127.0.0.1";
                CommJobs.Find<TextBox>(dialog, "txtTcpPort").Text = CommJobs.BoardPort;
                CommJobs.Find<TextBox>(dialog, "txtModbusAddress").Text = "1";
                CommJobs.Press(dialog, "butOk");
            });
            CommJobs.Click(form, "toolStripMenuCommSelectAddress");
            CommJobs.Click(form, "toolStripMenuCommConnect");
            CommJobs.Note("device " + CommJobs.Device(form));
            CommJobs.Get<ToolStripMenuItem>(form, "toolStripMenuViewConfiguration").Checked = true;
            CommJobs.Click(form, "toolStripMenuCommRead");
            // The configuration view was turned on just above; in its grid, column 3 holds the
            // device value and column 4 the PC value of the row whose first cell is P.0004.
            DataGridViewRow row = CommJobs.Get<BoardPrg4.UI.UserControls.MenuGridManager>(form, "menuGridManager").dataGridViewParams.Rows.Cast<DataGridViewRow>()
                .First(r => (string)r.Cells[0].Value == "P.0004");
            CommJobs.Note("P.0004 on the device " + row.Cells[3].Value + ", on the PC " + row.Cells[4].Value);
        }

        [Fact]
        public void TheCommunicationMenuSelectsTheResourceAndTheAddressConnectsAndReads()
        {
            // The stored address values differ from those the dialogs enter, and the resource is
            // emptied, so the final asserts can only pass if the dialogs' choices were saved over
            // them.
            jobs.Settings("UseOldVisualStyle", "1", "Comm_SelectedResource", "", "LastIPAddress", "192.168.0.1", "LastTCPPort", "502", "LastBusAddress", "7");
            // Puts Boiler 3 into holding registers 3 to 10; the read is expected to show it as
            // P.0004 on both sides.
            jobs.Text(3, 8, "Boiler 3");

            string[] log = CommJobs.Run(SelectResourceAddressConnectAndRead);

            Assert.Contains("after config: ok enabled True", log);
            Assert.Contains("device DemoBoard 1.00 connected", log);
            Assert.Contains("P.0004 on the device Boiler 3, on the PC Boiler 3", log);
            Assert.Equal("ETHERNET", jobs.Setting("Comm_SelectedResource"));
            Assert.Equal(new[] { "127.0.0.1", board.Port.ToString(), "1" }, new[] { jobs.Setting("LastIPAddress"), jobs.Setting("LastTCPPort"), jobs.Setting("LastBusAddress") });
        }

        private static void ComboSettingsAndRead(MainForm form)
        {
            // First throws if TCP/IP is not among the combo's items; choosing it replaces the
            // resource-selection dialog, so only SelectAddressForm gets an answer.
            ToolStripComboBox combo = CommJobs.Get<ToolStripComboBox>(form, "toolStripComboBoxCommRes");
            combo.SelectedItem = combo.Items.Cast<string>().First(item => item == "TCP/IP");
            CommJobs.Answer("SelectAddressForm", dialog =>
            {
                Button config = CommJobs.Find<Button>(dialog, "butConfig");
                CommJobs.Note("config button visible " + config.Visible);
                CommJobs.Find<TextBox>(dialog, "txtIpAddressOrName").Text = "127.0.0.1";
                CommJobs.Find<TextBox>(dialog, "txtTcpPort").Text = CommJobs.BoardPort;
                CommJobs.Press(dialog, "butOk");
            });
            CommJobs.Click(form, "toolStripButtonCommSettings");
            CommJobs.Note("status " + CommJobs.Get<ToolStripItem>(form, "toolStripStatusCommRes").Text + " | " + CommJobs.Get<ToolStripItem>(form, "toolStripStatusCommAddress").Text);
            // Nothing connected before this point, and the test expects the device connected after
            // it, so this read also makes the link.
            CommJobs.Click(form, "toolStripButtonCommRead");
            CommJobs.Note("device " + CommJobs.Device(form));
            CommJobs.NoteParameters(form, "P.0001", "P.0004", "P.0006", "P.0007", "P.0009");
        }

        [Fact]
        public void TheToolbarComboAndSettingsChooseTheResourceAndReadCopiesTheDeviceValues()
        {
            // AutoCopyAfterRead 1 makes the read copy the device values to the PC side, which the
            // asserts show as equal device and PC values.
            jobs.Settings("Comm_SelectedResource", "", "LastIPAddress", "192.168.0.1", "AutoCopyAfterRead", "1");
            board.HoldingRegisters[0] = 42;
            jobs.Text(3, 8, "Boiler 3");
            board.HoldingRegisters[12] = 1745;
            board.HoldingRegisters[13] = 0x0A07;
            board.HoldingRegisters[14] = 0x0A00;
            board.HoldingRegisters[16] = 0xFFCE;

            // /TYPE, /CODE and /RELEASE choose the demo board at release 100 (noted as 1.00); with
            // no /CONNECT, the script's Read makes the link.
            string[] log = CommJobs.Run(ComboSettingsAndRead, "/TYPE=DemoBoard", "/CODE=DB1", "/RELEASE=100", "/SHOWPARAMETERS");

            // the resource-configuration button sits in the modem group, which TCP/IP hides
            Assert.Contains("config button visible False", log);
            Assert.Contains("status TCP/IP: free | Address 1 - 127.0.0.1:" + board.Port, log);
            Assert.Contains("device DemoBoard 1.00 connected", log);
            Assert.Contains("P.0001 device 42 PC 42", log);
            Assert.Contains("P.0004 device Boiler 3 PC Boiler 3", log);
            Assert.Contains("P.0006 device 17:45 PC 17:45", log);
            Assert.Contains("P.0007 device 10.0.10.7 PC 10.0.10.7", log);
            Assert.Contains("P.0009 device -5.0 PC -5.0", log);
        }

        private static void ModemSettingsConfigure(MainForm form)
        {
            ToolStripComboBox combo = CommJobs.Get<ToolStripComboBox>(form, "toolStripComboBoxCommRes");
            combo.SelectedItem = combo.Items.Cast<string>().First(item => item == "TAPI stand-in modem");
            CommJobs.Answer("SelectAddressForm", dialog =>
            {
                // runs in the message loop that the dialog turns while it waits for the server's answer
                dialog.BeginInvoke(new Action(() => CommJobs.Note("waiting: address enabled " + CommJobs.Find<TextBox>(dialog, "txtModbusAddress").Enabled)));
                // Returns only after the server has answered, so the note after it sees the
                // address box enabled again and the configuration that came back.
                CommJobs.Press(dialog, "butConfig");
                CommJobs.Note("answered: address enabled " + CommJobs.Find<TextBox>(dialog, "txtModbusAddress").Enabled + ", config " + CommJobs.Comm(form).currentResourceConfig);
                CommJobs.Press(dialog, "butOk");
            });
            CommJobs.Click(form, "toolStripButtonCommSettings");
        }

        [Fact]
        public void TheModemsConfigureInSettingsAsksTheServer()
        {
            // Stores ATX3 as the saved configuration of the modem line; EncodeLocalName escapes
            // the blanks of the line's name as _x0020_, which makes the key a valid XML name.
            jobs.Settings(CommClient.KEY_RES_CONFIG + System.Xml.XmlConvert.EncodeLocalName("TAPI stand-in modem"), "ATX3");

            string[] log = CommJobs.Run(ModemSettingsConfigure, "/TYPE=DemoBoard", "/CODE=DB1", "/RELEASE=100", "/SHOWPARAMETERS");

            // under Mono the TAPI stand-in has no configuration dialog: the configuration comes back as it was sent
            Assert.Equal(new[] { "waiting: address enabled False", "answered: address enabled True, config ATX3" }, log.Where(l => l.Contains("address enabled")));
        }

        // ---- the command line ----

        private static void Nothing(MainForm form)
        {
            // Notes only what the start left behind: the device, the resource with its
            // configuration and IP type, and P.0001.
            CommJobs.Note("device " + CommJobs.Device(form));
            CommJobs.Note("resource " + CommJobs.Comm(form).currentResourceName + " " + CommJobs.Comm(form).currentResourceConfig + " " + CommJobs.Comm(form).configuredIpType);
            CommJobs.NoteParameters(form, "P.0001");
        }

        [Fact]
        public void TheCommandLineChoosesTheResourceAndTheAddressConnectsAndReads()
        {
            // These stored values are overridden by the command line: LastIPMode 1 by /IPMODE=0
            // (noted as Explicit), and LastBusAddress 7 by /ADDRESS=1.
            jobs.Settings("Comm_SelectedResource", "", "LastIPMode", "1", "LastBusAddress", "7");
            board.HoldingRegisters[0] = 57;

            string[] log = CommJobs.Run(Nothing, "/RESOURCE=ETHERNET", "/RESCONFIG=TCP", "/ADDRESS=1", "/IPMODE=0", "/IPADDRESS=127.0.0.1", "/TCPPORT=" + board.Port,
                "/CONNECT", "/SHOWPARAMETERS", "/READPARAMETERS");

            Assert.Contains("device DemoBoard 1.00 connected", log);
            Assert.Contains("resource ETHERNET TCP Explicit", log);
            Assert.Contains("P.0001 device 57 PC 57", log);
        }

        // ---- Write ----

        private static void ChangeAndWrite(MainForm form)
        {
            // Changes P.0001's PC value directly in the configuration, as an edit in the grid
            // would, so Write finds one difference: 42 read from the board against 75.
            DeviceConfiguration device = CommJobs.Configuration(form);
            Parameter parameter = device.parameters.Cast<Parameter>().First(p => p.codeName == "P.0001");
            parameter.setEditValue("75", device.charSets);
            CommJobs.Answer("DifferencesForm", dialog =>
            {
                DataGridView grid = CommJobs.Find<DataGridView>(dialog, "dataGridViewDifferences");
                foreach (DataGridViewRow row in grid.Rows)
                    CommJobs.Note("difference " + row.Cells[0].Value + ": " + row.Cells[1].Value + " -> " + row.Cells[2].Value);
                CommJobs.Press(dialog, "buttonYes");
            });
            CommJobs.Answer("PasswordForm", dialog =>
            {
                CommJobs.Note("asked " + CommJobs.Find<Label>(dialog, "labelTitle").Text);
                // Ignore declines to give the installer access code; the test still expects P.0001
                // to be written, so the write goes on at the current level.
                CommJobs.Press(dialog, "buttonIgnore");
            });
            CommJobs.Click(form, "toolStripButtonCommWrite");
            CommJobs.NoteParameters(form, "P.0001");
        }

        [Fact]
        public void WriteSendsTheDifferencesAndReadsThemBack()
        {
            board.HoldingRegisters[0] = 42;

            // jobs.Connected adds /READPARAMETERS, so the PC side holds the board's 42 before the
            // script edits it.
            string[] log = CommJobs.Run(ChangeAndWrite, jobs.Connected("/READPARAMETERS"));

            Assert.Contains("difference P.0001 - Display contrast: 42 -> 75", log);
            // the board's logics, curves and logs ask for the installer level
            Assert.Contains("asked Enter the access code for the Installer level:", log);
            Assert.Equal(75, board.HoldingRegisters[0]);
            Assert.Contains("P.0001 device 75 PC 75", log);
        }

        private static void WriteAll(MainForm form)
        {
            // Answers of one type are used in the order they were queued: the first PasswordForm
            // gets the access code 1234 and the second the password pw12.
            CommJobs.Answer("ConfirmForm", dialog => CommJobs.Press(dialog, "buttonYes"));
            CommJobs.Answer("PasswordForm", dialog =>
            {
                CommJobs.Find<TextBox>(dialog, "textBoxPassword").Text = "1234";
                CommJobs.Press(dialog, "buttonOk");
            });
            CommJobs.Answer("PasswordForm", dialog =>
            {
                CommJobs.Find<TextBox>(dialog, "textBoxPassword").Text = "pw12";
                CommJobs.Press(dialog, "buttonOk");
            });
            // Shift+click on Write
            MainFormTests.Execute(form, UICommandType.CONNECT_AND_WRITE, false);
            CommJobs.Note("level " + CommJobs.Configuration(form).accessLevel);
            CommJobs.NoteParameters(form, "P.0004");
        }

        [Fact]
        public void WriteAllAsksTheAccessCodeAndThePasswordAndWritesEveryParameter()
        {
            // Sets what the board expects: the password pw12, and access code 1234 granting level
            // 2, which the test later expects to see as Installer.
            board.Password = "pw12";
            board.AccessCodes[1234] = 2;

            string[] log = CommJobs.Run(WriteAll, jobs.Connected());

            // Takes the first three dialog notes as type names: from "dialog ConfirmForm: text"
            // the second word with its colon trimmed, so a message box gives MessageBox.
            Assert.Equal(new[] { "ConfirmForm", "PasswordForm", "PasswordForm" }, log.Where(l => l.StartsWith("dialog ")).Select(l => l.Split(' ')[1].TrimEnd(':')).Take(3));
            // Index 1010 holds the access code sent, and indexes 1019 to 1022 hold the password,
            // two characters a register.
            Assert.Equal(1234, board.HoldingRegisters[1010]);
            Assert.Equal("pw12", jobs.Text(1019, 4));
            Assert.Contains("level Installer", log);
            Assert.Equal("Demo plant", jobs.Text(3, 8));
            Assert.Equal(new ushort[] { 50, 9600, 1 }, board.HoldingRegisters.Skip(0).Take(3));
            Assert.Contains("P.0004 device Demo plant PC Demo plant", log);
        }

        // ---- Commands > Sync clock ----

        private static void SyncClock(MainForm form)
        {
            CommJobs.Answer("ConfirmForm", dialog => CommJobs.Press(dialog, "buttonYes"));
            CommJobs.Click(form, "toolStripMenuCommandsClock");
        }

        [Fact]
        public void SyncClockSetsTheBoardsClockToThisMachinesTime()
        {
            // The times taken around the whole run bound the clock that the board received.
            DateTime before = DateTime.Now;
            string[] log = CommJobs.Run(SyncClock, jobs.Connected());
            DateTime after = DateTime.Now;

            Assert.Contains("dialog MessageBox: The device clock has been set.", log);
            ushort[] clock = board.HoldingRegisters.Skip(1000).Take(7).ToArray();
            // The clock registers are indexes 1000 seconds, 1001 minutes, 1002 hours, 1003 day,
            // 1004 day of week, 1005 month and 1006 the year counted from 2000.
            DateTime set = new DateTime(2000 + clock[6], clock[5], clock[3], clock[2], clock[1], clock[0]);
            // The lower bound allows one second before the start because the registers keep whole
            // seconds: a start at x.9 s can be written as x s.
            Assert.InRange(set, before.AddSeconds(-1), after);
            // DayOfWeek counts Sunday as 0, and the board's day-of-week register is expected in
            // that numbering.
            Assert.Equal((ushort)set.DayOfWeek, clock[4]);
        }

        // ---- the access-level combo ----

        private static void RaiseAccessLevel(MainForm form)
        {
            // The access code asked for when the combo is raised; the board grants Installer for
            // 4321 through AccessCodes.
            CommJobs.Answer("PasswordForm", dialog =>
            {
                CommJobs.Find<TextBox>(dialog, "textBoxPassword").Text = "4321";
                CommJobs.Press(dialog, "buttonOk");
            });
            CommJobs.Note("level " + CommJobs.Get<ToolStripComboBox>(form, "toolStripComboAccessLevel").Text);
            // The enum value is used as the index, which holds only while the combo lists the
            // levels in ProtectionLevel's order; the change is handled as a user's choice and
            // opens the PasswordForm.
            CommJobs.Get<ToolStripComboBox>(form, "toolStripComboAccessLevel").SelectedIndex = (int)ProtectionLevel.Installer;
            CommJobs.Note("level " + CommJobs.Get<ToolStripComboBox>(form, "toolStripComboAccessLevel").Text);
        }

        [Fact]
        public void TheAccessLevelComboSendsTheAccessCode()
        {
            board.AccessCodes[4321] = (ushort)ProtectionLevel.Installer;

            string[] log = CommJobs.Run(RaiseAccessLevel, jobs.Connected());

            Assert.Contains("level None", log);
            Assert.Equal(4321, board.HoldingRegisters[1010]);
            Assert.Contains("level Installer", log);
        }

        // ---- the status bar, Disconnect ----

        private static void StatusBar(MainForm form)
        {
            // Waits 2.5 s with messages pumped, so the connected program keeps exchanging with the
            // board and the first counter figure is above zero when it is noted.
            CommJobs.Wait(2500);
            ToolStripItem serial = CommJobs.Get<ToolStripItem>(form, "toolStripStatusDeviceSN");
            ToolStripItem counters = CommJobs.Get<ToolStripItem>(form, "toolStripStatusCommCounters");
            CommJobs.Note("serial " + serial.Text + ", level " + CommJobs.Configuration(form).accessLevel + ", counters " + counters.Text);
            // Clicking the serial number copies it to the clipboard; Clipboard needs the STA
            // thread that Run starts.
            serial.PerformClick();
            CommJobs.Note("clipboard " + Clipboard.GetText());
            // ToolStripItem has no public way to raise a double click, so the protected
            // OnDoubleClick is called through reflection; the test expects this to reset the
            // counters to 0/0.
            typeof(ToolStripItem).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(counters, new object[] { EventArgs.Empty });
            CommJobs.Note("counters " + counters.Text);
            CommJobs.Click(form, "toolStripMenuCommDisconnect");
            CommJobs.Note("idle " + CommJobs.Comm(form).isIdle + ", counters " + counters.Text + ", status " + CommJobs.Get<ToolStripItem>(form, "toolStripStatusCommRes").Text);
        }

        [Fact]
        public void TheStatusBarShowsTheSerialNumberAndTheCountersUntilDisconnect()
        {
            // The serial number is two input registers, low word first: 0x5678 at 1000 and 0x1234
            // at 1001 show as 12345678.
            board.InputRegisters[1000] = 0x5678;
            board.InputRegisters[1001] = 0x1234;
            // Index 1009 gives the access level read on connecting, expected as User.
            board.HoldingRegisters[1009] = (ushort)ProtectionLevel.User;

            string[] log = CommJobs.Run(StatusBar, jobs.Connected());

            string counted = log.First(l => l.StartsWith("serial "));
            Assert.StartsWith("serial 12345678, level User, counters ", counted);
            // The counters text must end in /0 and must not be 0/0: the first figure has grown and
            // the second stayed at zero.
            Assert.EndsWith("/0", counted);
            Assert.NotEqual("0/0", counted.Substring(counted.LastIndexOf(' ') + 1));
            Assert.Contains("clipboard 12345678", log);
            Assert.Contains("counters 0/0", log);
            Assert.Contains("idle True, counters , status TCP/IP: free", log);
        }

        // ---- abort ----

        private static void AbortRead(MainForm form)
        {
            // Board address 9 leaves requests to address 1 unanswered, as the no-answer test below
            // also relies on, so the read started below hangs until it is aborted.
            CommJobs.Command("board-silent");
            ToolStripItem abort = CommJobs.Get<ToolStripItem>(form, "toolStripStatusProgressAbort");
            // A Windows Forms timer ticks on this thread, so it fires only while the read below
            // pumps messages; once the abort item is shown, it stops itself and clicks abort
            // exactly once.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                if (!abort.Visible)
                    return;
                timer.Stop();
                CommJobs.Note("abort");
                abort.PerformClick();
            };
            timer.Start();
            Stopwatch watch = Stopwatch.StartNew();
            // Returns only when the read has ended, so the time measured covers the abort.
            CommJobs.Click(form, "toolStripButtonCommRead");
            CommJobs.Note("read took " + (watch.ElapsedMilliseconds < 10000 ? "less" : "more") + " than 10 s");
            // Restores address 1; the clock sync after it shows that the link still works after
            // the abort.
            CommJobs.Command("board-answers");
            CommJobs.Answer("ConfirmForm", dialog => CommJobs.Press(dialog, "buttonYes"));
            CommJobs.Click(form, "toolStripMenuCommandsClock");
        }

        [Fact]
        public void AbortStopsARunningExchange()
        {
            string[] log = CommJobs.Run(AbortRead, jobs.Connected());

            Assert.Contains("abort", log);
            Assert.Contains("read took less than 10 s", log);
            Assert.Contains("dialog MessageBox: The device clock has been set.", log);
        }

        // ---- View > Counters ----

        private static void ReadTheCounters(MainForm form)
        {
            // In the counters view, Read fills the grid with counters, and each row is noted cell
            // by cell: code, name, unit, value.
            CommJobs.Click(form, "toolStripMenuViewCounters");
            CommJobs.Click(form, "toolStripMenuCommRead");
            foreach (DataGridViewRow row in CommJobs.Get<BoardPrg4.UI.UserControls.MenuGridManager>(form, "menuGridManager").dataGridViewParams.Rows)
                CommJobs.Note("counter " + string.Join(" | ", row.Cells.Cast<DataGridViewCell>().Select(c => c.Value)));
            // Switching back must bring back the configuration's tabs, parameters and I/O first.
            CommJobs.Click(form, "toolStripMenuViewConfiguration");
            CommJobs.Note("tabs " + string.Join(" ", CommJobs.Get<TabControl>(form, "tabControlCategories").TabPages.Cast<TabPage>().Select(p => p.Name)));
        }

        [Fact]
        public void ViewCountersShowsTheCountersThatReadFillsAndConfigurationComesBack()
        {
            // Working hours of 1234 at index 200, with 0 at index 201, expected as 1234 in
            // C.0001's row.
            board.HoldingRegisters[200] = 1234;
            board.HoldingRegisters[201] = 0;

            string[] log = CommJobs.Run(ReadTheCounters, jobs.Connected());

            Assert.Contains(log, l => l.StartsWith("counter C.0001 | Working hours | h | 1234"));
            Assert.Contains(log, l => l.StartsWith("tabs tabPageParameters tabPageIO"));
        }

        // ---- a board that is lost ----

        private static void LoseTheBoardAndConnectAgain(MainForm form)
        {
            CommJobs.Command("board-off");
            ToolStripItem connect = CommJobs.Get<ToolStripItem>(form, "toolStripMenuCommConnect");
            for (int i = 0; i < 100 && !connect.Available; i++)
                CommJobs.Wait(100);
            CommJobs.Note("idle " + CommJobs.Comm(form).isIdle + ", status " + CommJobs.Get<ToolStripItem>(form, "toolStripStatusCommRes").Text);
            CommJobs.Click(form, "toolStripMenuCommConnect");
            CommJobs.Note("device " + CommJobs.Device(form));
            CommJobs.Click(form, "toolStripMenuCommRead");
            CommJobs.NoteParameters(form, "P.0001");
        }

        [Fact]
        public void ALostBoardLeavesTheLinkAndConnectReachesItAgain()
        {
            board.HoldingRegisters[0] = 33;

            string[] log = CommJobs.Run(LoseTheBoardAndConnectAgain, jobs.Connected());

            Assert.Contains("idle True, status TCP/IP: free", log);
            Assert.Contains("device DemoBoard 1.00 connected", log);
            Assert.Contains("P.0001 device 33 PC 33", log);
        }

        // ---- a board that does not answer ----

        private static void ConnectToNoBoard(MainForm form)
        {
            CommJobs.Click(form, "toolStripMenuCommConnect");
            CommJobs.Note("idle " + CommJobs.Comm(form).isIdle);
        }

        [Fact]
        public void ABoardThatDoesNotAnswerIsReportedOnce()
        {
            // The board answers only to address 9 while the command line addresses 1, so reading
            // the identification fails and exactly one message box is expected.
            board.Address = 9;

            string[] log = CommJobs.Run(ConnectToNoBoard, "/TYPE=DemoBoard", "/CODE=DB1", "/RELEASE=100", "/SHOWPARAMETERS", "/RESOURCE=ETHERNET", "/IPADDRESS=127.0.0.1", "/TCPPORT=" + board.Port, "/ADDRESS=1");

            Assert.Equal(new[] { "dialog MessageBox: Cannot read the device identification." }, log.Where(l => l.StartsWith("dialog ")));
            Assert.Contains("idle True", log);
        }
    }

    /// <summary>The server closing under a connected BoardPrg4: a class of its own, since it ends the server of its fixture.</summary>
    [Collection("server")]
    public class CommServerClosedTests : IClassFixture<ServerProcess>, IDisposable
    {
        private readonly CommJobs jobs;

        public CommServerClosedTests(ServerProcess server)
        {
            jobs = new CommJobs(server);
        }

        public void Dispose()
        {
            jobs.Dispose();
        }

        private static void EndTheServer(MainForm form)
        {
            // The test-side thread kills the server process; BoardPrg4 must notice this and close
            // itself.
            CommJobs.Command("server-ends");
            // BoardPrg4 notices it in its own message loop (under Mono a main form closed inside Application.DoEvents leaves Application.Run waiting)
            CommJobs.LeaveOpen = true;
        }

        [Fact]
        public void AServerThatClosesIsReportedOnceAndBoardPrg4Closes()
        {
            string[] log = CommJobs.Run(EndTheServer, jobs.Connected());

            Assert.Equal(new[] { "dialog MessageBox: The communication server has closed. The program will close." }, log.Where(l => l.StartsWith("dialog ")));
            Assert.Contains("main form closed", log);
        }
    }

    /// <summary>
    /// What the tests of the communication jobs share: the data installed, the settings, the board stand-in (its own
    /// one, reporting the demo board's firmware code) and, in BoardPrg4's domain, the scripts' helpers.
    /// </summary>
    public sealed class CommJobs : IDisposable
    {
        /// <summary>
        /// The test assembly's folder, taken from CodeBase as a URI and turned into a local path;
        /// the data and the board definition come from its BoardPrg3 folder.
        /// </summary>
        private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(CommJobs).Assembly.CodeBase).LocalPath);
        private static readonly string[] ConfirmKeys = { "ConfirmSyncClock", "ConfirmWriteDiffToDevice", "ConfirmWriteConfToDevice", "ConfirmUpdatePcDevice" };
        /// <summary>
        /// Each CommJobs has its own board and port; scripts in BoardPrg4's domain reach the board
        /// only through Command.
        /// </summary>
        public readonly ModbusBoard Board;
        private readonly ServerProcess server;
        /// <summary>
        /// Polls the command variable until Dispose sets disposed.
        /// </summary>
        private readonly Thread commands;
        private bool disposed;

        public CommJobs(ServerProcess server)
        {
            this.server = server;
            // Copies every file under the test folder's BoardPrg3 into the common application data
            // folder, keeping relative paths and overwriting, so each test starts from the same
            // installed definitions.
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Priveno", "BoardPrg3");
            foreach (string file in Directory.GetFiles(Path.Combine(Bin, "BoardPrg3"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(data, file.Substring(Path.Combine(Bin, "BoardPrg3").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // Every test starts with LastProductName emptied and AutoCopyAfterRead on; each test
            // then changes only the settings it needs.
            Settings("LastProductName", "", "UseOldVisualStyle", "0", "AutoCopyAfterRead", "1");
            using (SpecificSettings settings = new SpecificSettings("BoardPrg4"))
                settings.setSetting(SpecificSettings.BaseElements.Configuration, "UpdateSite", "127.0.0.1");
            // Pairs each confirmation key with -1 in the flat key, value list that Settings takes.
            Settings(ConfirmKeys.SelectMany(key => new[] { key, "-1" }).ToArray());

            string brd = Path.Combine(Bin, "BoardPrg3", "Brdu", "DemoBoard.brd");
            // Created with port 0; the port it actually serves on is read back through Board.Port
            // for the command lines and the scripts. The firmware code is the demo definition's at
            // release 1.00, which the tests expect noted as DemoBoard 1.00.
            Board = new ModbusBoard(0, ModbusBoard.FirmwareCode(brd, "1.00"));
            Board.SetUp(brd);
            // Environment variables belong to the process, so they reach BoardPrg4's domain, where
            // BoardPort and Command read them; the command slot is cleared so that a leftover
            // command is not carried out.
            Environment.SetEnvironmentVariable(PortVariable, Board.Port.ToString());
            Environment.SetEnvironmentVariable(CommandVariable, null);
            commands = new Thread(RunCommands) { IsBackground = true };
            commands.Start();
        }

        public void Dispose()
        {
            // Ends RunCommands' loop within one 50 ms sleep; the join comes before the board is
            // disposed so that no command acts on a disposed board.
            disposed = true;
            commands.Join();
            Board.Dispose();
            Settings("UseOldVisualStyle", "0", "LastProductName", "");
        }

        public void Settings(params string[] keysAndValues)
        {
            // Keys and values alternate, e.g. ("LastTCPPort", "502", "LastBusAddress", "7") stores
            // two user-data settings; an odd count throws IndexOutOfRangeException at the last
            // key.
            using (SpecificSettings settings = new SpecificSettings("BoardPrg4"))
                for (int i = 0; i < keysAndValues.Length; i += 2)
                    settings.setSetting(SpecificSettings.BaseElements.UserData, keysAndValues[i], keysAndValues[i + 1]);
        }

        public string Setting(string key)
        {
            // Asks with an empty default for a key that is not stored.
            using (SpecificSettings settings = new SpecificSettings("BoardPrg4"))
                return settings.getSetting(SpecificSettings.BaseElements.UserData, key, "");
        }

        /// <summary>puts a text in the holding registers from the index on (two characters a register, low byte first)</summary>
        public void Text(int index, int registers, string text)
        {
            // Each register gets character 2i in its low byte and character 2i+1 in its high byte,
            // with zeros past the end of the text. For example, Text(3, 8, "Boiler 3") puts 'B' |
            // 'o' << 8 = 0x6F42 at index 3, fills 4 to 6 the same way and zeros 7 to 10. The shift
            // binds tighter than |, so only the second character moves.
            for (int i = 0; i < registers; i++)
                Board.HoldingRegisters[index + i] = (ushort)((2 * i < text.Length ? text[2 * i] : 0) | (2 * i + 1 < text.Length ? text[2 * i + 1] : 0) << 8);
        }

        public string Text(int index, int registers)
        {
            // Splits each register low byte first and cuts at the first NUL, so 0x6F42 gives Bo
            // and the zero registers after a short text drop out.
            string text = new string(Board.HoldingRegisters.Skip(index).Take(registers).SelectMany(r => new[] { (char)(r & 0xFF), (char)(r >> 8) }).ToArray());
            return text.IndexOf('\0') < 0 ? text : text.Substring(0, text.IndexOf('\0'));
        }

        /// <summary>the arguments that select the demo board and connect to the stand-in</summary>
        public string[] Connected(params string[] more)
        {
            return new[] { "/TYPE=DemoBoard", "/CODE=DB1", "/RELEASE=100", "/RESOURCE=ETHERNET", "/IPMODE=0", "/IPADDRESS=127.0.0.1", "/TCPPORT=" + Board.Port, "/ADDRESS=1", "/CONNECT", "/SHOWPARAMETERS" }
                .Concat(more).ToArray();
        }

        /// <summary>starts BoardPrg4 (on a thread of its own: it names the thread it runs on), runs the script once its start is over, and gives back what the script noted</summary>
        public static string[] Run(Action<MainForm> script, params string[] arguments)
        {
            MainFormTests.Probe probe = null;
            Exception error = null;
            // Only a name crosses to BoardPrg4's domain (type full name and method name), so the
            // script must be a private static method of a type that Type.GetType finds by that
            // name.
            Environment.SetEnvironmentVariable(ScriptVariable, script.Method.DeclaringType.FullName + ":" + script.Method.Name);
            Thread thread = new Thread(() =>
            {
                try { probe = MainFormTests.RunBoardPrg4(arguments, RunScript); }
                catch (Exception e) { error = e; }
            });
            // Windows Forms and the Clipboard need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // Cleared so that the timeout message below shows only what Note writes from this
            // point on.
            Environment.SetEnvironmentVariable(LogVariable, null);
            thread.Start();
            // Gives up after 2 minutes; the notes, read from the variable, go into the timeout
            // message, since the probe may not be set yet.
            if (!thread.Join(TimeSpan.FromMinutes(2)))
                throw new TimeoutException("BoardPrg4 did not end within 2 minutes:\n" + Environment.GetEnvironmentVariable(LogVariable));
            // An exception from running BoardPrg4 is rethrown on the test thread.
            if (error != null)
                throw error;
            // Done is set only when the script returned without an exception; otherwise the notes,
            // which include the exception's text, are the failure message.
            Assert.True(probe.Done, string.Join("\n", probe.Texts));
            return probe.Texts;
        }

        // ---- commands from the scripts, carried out in the tests' domain ----

        private const string CommandVariable = "COMMJOBS_COMMAND", PortVariable = "COMMJOBS_BOARD_PORT", ScriptVariable = "COMMJOBS_SCRIPT", LogVariable = "COMMJOBS_LOG";

        /// <summary>
        /// Polls every 50 ms and clears every command after looking at it, known or not, which is
        /// what Command waits for; server-ends reads ServerProcess's private process field to kill
        /// that process.
        /// </summary>
        private void RunCommands()
        {
            while (!disposed)
            {
                Thread.Sleep(50);
                string command = Environment.GetEnvironmentVariable(CommandVariable);
                if (string.IsNullOrEmpty(command))
                    continue;
                if (command == "board-silent")
                    Board.Address = 9;
                if (command == "board-answers")
                    Board.Address = 1;
                if (command == "board-off")
                    Board.CloseLinks();
                if (command == "server-ends")
                    ((Process)typeof(ServerProcess).GetField("process", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server)).Kill();
                Environment.SetEnvironmentVariable(CommandVariable, null);
            }
        }

        /// <summary>has the tests' domain carry out a command, and waits for it</summary>
        public static void Command(string command)
        {
            Note("command " + command);
            Environment.SetEnvironmentVariable(CommandVariable, command);
            DateTime end = DateTime.Now.AddSeconds(10);
            // Pumps messages while waiting so the form keeps working; after 10 s it gives up
            // without an error even if the command was not cleared.
            while (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(CommandVariable)) && DateTime.Now < end)
                Wait(50);
        }

        public static string BoardPort { get { return Environment.GetEnvironmentVariable(PortVariable); } }

        // ---- in BoardPrg4's domain ----

        private static readonly List<string> Log = new List<string>();
        /// <summary>
        /// Answers queued by dialog type name; the watcher uses them first in, first out within a
        /// type.
        /// </summary>
        private static readonly List<KeyValuePair<string, Action<Form>>> Answers = new List<KeyValuePair<string, Action<Form>>>();
        /// <summary>
        /// The probe of the run in progress, set by RunScript; Note copies the log into it.
        /// </summary>
        private static MainFormTests.Probe Probe;
        /// <summary>set by a script after which BoardPrg4 is to close itself (it is closed anyway 15 s later)</summary>
        public static bool LeaveOpen;

        public static T Get<T>(object owner, string name)
        {
            Type type = owner.GetType();
            FieldInfo field = null;
            // Walks up the base types because GetField with NonPublic does not return private
            // fields declared on a base class; a name found on no level leaves field null, and
            // GetValue then throws NullReferenceException.
            for (; field == null && type != null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)field.GetValue(owner);
        }

        public static T Find<T>(Form dialog, string name) where T : Control
        {
            // Searches all nested controls; First throws InvalidOperationException when no control
            // has that name.
            return (T)dialog.Controls.Find(name, true).First();
        }

        public static DeviceConfiguration Configuration(MainForm form)
        {
            return Get<DeviceConfiguration>(form, "locSelectedDeviceConf");
        }

        public static CommWrapper Comm(MainForm form)
        {
            return Get<CommWrapper>(form, "locCommWrapper");
        }

        /// <summary>the selected device, its release and whether the board is connected</summary>
        public static string Device(MainForm form)
        {
            DeviceConfiguration device = Configuration(form);
            // Gives, for example, DemoBoard 1.00 connected, or none when no device is selected.
            return (device == null ? "none" : device.specificDevice.device.name + " " + VersionUtilFormat(device.firmwareLevel))
                + (Comm(form).isRealConnected ? " connected" : "");
        }

        private static string VersionUtilFormat(int level)
        {
            // Writes the firmware level as major.minor: 100 gives 1.00 and 1205 gives 12.05.
            return (level / 100) + "." + (level % 100).ToString("00");
        }

        public static void NoteParameters(MainForm form, params string[] codes)
        {
            // Notes in the configuration's parameter order, not the order of codes; codes that are
            // not found are skipped without a note.
            foreach (Parameter parameter in Configuration(form).parameters)
                if (codes.Contains(parameter.codeName))
                    Note(parameter.codeName + " device " + parameter.deviceValue + " PC " + parameter.editValue);
        }

        public static void Note(string text)
        {
            // Each call copies the whole log into the probe and into the log variable, so both
            // always hold every note so far.
            lock (Log)
            {
                Log.Add(text);
                if (Probe != null)
                    Probe.Texts = Log.ToArray();
                Environment.SetEnvironmentVariable(LogVariable, string.Join("\n", Log));
            }
        }

        public static void Wait(int milliseconds)
        {
            // Pumps messages in 20 ms steps, so timers, BeginInvoke calls and dialogs keep running
            // while the script waits on the UI thread.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>clicks a menu item or a button of the main form, which the user must be able to click</summary>
        public static void Click(MainForm form, string name)
        {
            ToolStripItem item = Get<ToolStripItem>(form, name);
            // Refuses an item a user could not click (hidden or disabled) instead of clicking it
            // anyway.
            if (!item.Available || !item.Enabled)
                throw new InvalidOperationException(name + " cannot be clicked");
            // PerformClick runs the handlers synchronously, so any modal dialog they open needs an
            // answer queued beforehand.
            item.PerformClick();
        }

        /// <summary>the answer the user gives to the next dialog of that type (MessageBoxForm for message boxes)</summary>
        public static void Answer(string type, Action<Form> answer)
        {
            // An answer that is never used stays queued for a later dialog of that type.
            lock (Answers)
                Answers.Add(new KeyValuePair<string, Action<Form>>(type, answer));
        }

        public static void Press(Form dialog, string button)
        {
            // Message-box buttons are matched by their text without the & mnemonic, so &OK matches
            // OK; buttons of other dialogs are matched by control name.
            if (dialog.GetType().Name == "MessageBoxForm")
                Get<Button[]>(dialog, "buttons").First(b => b != null && b.Text.Replace("&", "") == button).PerformClick();
            else
                Find<Button>(dialog, button).PerformClick();
        }

        private static string Describe(Form dialog)
        {
            // These texts are what tests match after "dialog ", e.g. MessageBox: The device clock
            // has been set.
            if (dialog.GetType().Name == "MessageBoxForm")
                return "MessageBox: " + Get<string>(dialog, "msgbox_text");
            if (dialog is ConfirmForm)
                return "ConfirmForm: " + Get<Label>(dialog, "labelMessage").Text;
            return dialog.GetType().Name + ": " + dialog.Text;
        }

        /// <summary>answers each dialog shown with the next answer given for its type; message boxes get OK, confirmations No (or OK), others are closed</summary>
        private static void WatchDialogs()
        {
            HashSet<Form> seen = new HashSet<Form>();
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(100);
                    Form[] forms;
                    // OpenForms is copied on this background thread while the UI thread may be
                    // changing it; an enumeration that fails just waits for the next pass.
                    try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                    catch (Exception) { continue; }
                    // Only visible modal forms other than the main form, each handled once thanks
                    // to seen.
                    foreach (Form dialog in forms.Where(f => !(f is MainForm) && f.Visible && f.Modal && !seen.Contains(f)))
                    {
                        seen.Add(dialog);
                        // Each newly found dialog is answered at least 300 ms after it was seen.
                        Thread.Sleep(300);
                        // The answer runs on the dialog's own thread, where its controls can be
                        // used.
                        dialog.BeginInvoke(new Action(() =>
                        {
                            Note("dialog " + Describe(dialog));
                            Action<Form> answer = null;
                            lock (Answers)
                            {
                                // The first queued answer for this type name is taken and removed.
                                int index = Answers.FindIndex(a => a.Key == dialog.GetType().Name);
                                if (index >= 0)
                                {
                                    answer = Answers[index].Value;
                                    Answers.RemoveAt(index);
                                }
                            }
                            if (answer == null && dialog.GetType().Name == "MessageBoxForm")
                                answer = d => Press(d, "OK");
                            if (answer == null && dialog is ConfirmForm)
                                answer = d => Press(d, Find<Button>(d, "buttonNo").Visible ? "buttonNo" : "buttonOk");
                            (answer ?? (d => d.Close()))(dialog);
                        }));
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>in BoardPrg4's domain: once its start (OnStart, which runs the command line) is over, the script runs; then BoardPrg4 is closed, unless it closed itself</summary>
        private static void RunScript(MainForm form, MainFormTests.Probe probe)
        {
            Probe = probe;
            WatchDialogs();
            // This note lets a test check that BoardPrg4 closed itself.
            form.FormClosed += (sender, e) => Note("main form closed");
            string[] name = Environment.GetEnvironmentVariable(ScriptVariable).Split(':');
            // Only static non-public methods are looked up; a public or instance script is not
            // found, so the Invoke below throws NullReferenceException, which is noted and leaves
            // Done false.
            MethodInfo script = Type.GetType(name[0]).GetMethod(name[1], BindingFlags.Static | BindingFlags.NonPublic);
            WhenStarted(form, () =>
            {
                try
                {
                    script.Invoke(null, new object[] { form });
                    probe.Done = true;
                }
                catch (Exception ex)
                {
                    // Invoke wraps the script's exception in a TargetInvocationException, so the
                    // inner exception is noted.
                    Note((ex.InnerException ?? ex).ToString());
                }
                // Closes after 1 ms normally, or after 15 s when the script set LeaveOpen, which
                // gives BoardPrg4 time to close itself.
                System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = LeaveOpen ? 15000 : 1 };
                close.Tick += (s, a) =>
                {
                    close.Stop();
                    // Skipped when the form is already disposed or closing, so BoardPrg4's own
                    // close is not run twice.
                    if (!form.IsDisposed && !Get<bool>(form, "locClosing"))
                        MainFormTests.Execute(form, UICommandType.CLOSE);
                };
                close.Start();
            });
        }

        /// <summary>in BoardPrg4's domain: runs the action once the start (OnStart, which runs the command line and lets messages through while it waits for the server) is over</summary>
        public static void WhenStarted(MainForm form, Action action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // Checks every 200 ms and waits until locUpdateTask is set and locDisableUi is
                // back to zero.
                if (Get<object>(form, "locUpdateTask") == null || Get<int>(form, "locDisableUi") > 0)
                    return;
                timer.Stop();
                action();
            };
            timer.Start();
        }
    }
}
