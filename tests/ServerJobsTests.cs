using System;
using System.Collections.Generic;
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
using SimoneStandIn;
using Xunit;
using static Tests.CommJobs;

namespace Tests
{
    /// <summary>
    /// The jobs of the server's other resources, from BoardPrg4's start: the modem (the TAPI stand-in's line calls
    /// the board stand-in on 127.0.0.1:5021) and the Ethernet resource in IP mode Simone (the Simone stand-in gives
    /// the board's address). The board stand-in is set up from the demo board's definition; the scripts drive the main
    /// form with CommJobs' helpers, as CommJobsTests' do.
    /// </summary>
    [Collection("server")]
    public class ServerJobsTests : IClassFixture<ServerProcess>, IDisposable
    {
        const string Unit = "Board-0042", User = "tester", Password = "s3cret";
        private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(ServerJobsTests).Assembly.CodeBase).LocalPath);
        private readonly ModbusBoard board;
        private readonly SimoneServer simone;

        public ServerJobsTests(ServerProcess server)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Priveno", "BoardPrg3");
            foreach (string file in Directory.GetFiles(Path.Combine(Bin, "BoardPrg3"), "*", SearchOption.AllDirectories))
            {
                // The path relative to the source tree: adding one to the source folder's length
                // skips the separator, so subfolders such as Brdu are kept under the target.
                string target = Path.Combine(data, file.Substring(Path.Combine(Bin, "BoardPrg3").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            using (SpecificSettings settings = new SpecificSettings("BoardPrg4"))
            {
                // These values, including AutoCopyAfterRead 1 and ConfirmWriteDiffToDevice -1, are
                // written under BoardPrg4's name. Dispose resets only UseOldVisualStyle,
                // Comm_SelectedResource and the IP mode.
                settings.setSetting(SpecificSettings.BaseElements.Configuration, "UpdateSite", "127.0.0.1");
                foreach (string[] pair in new[] { new[] { "LastProductName", "" }, new[] { "UseOldVisualStyle", "1" }, new[] { "AutoCopyAfterRead", "1" },
                    new[] { "Comm_SelectedResource", "" }, new[] { "ConfirmWriteDiffToDevice", "-1" } })
                    settings.setSetting(SpecificSettings.BaseElements.UserData, pair[0], pair[1]);
            }

            // the board the modem line reaches, on the port of the fixture's stand-in
            string brd = Path.Combine(Bin, "BoardPrg3", "Brdu", "DemoBoard.brd");
            server.Board.Dispose();
            board = new ModbusBoard(5021, ModbusBoard.FirmwareCode(brd, "1.00"));
            board.SetUp(brd);
            simone = new SimoneServer(0, new[] { new SimoneBoard { User = User, Password = Password, Name = Unit, Address = "127.0.0.1", Port = board.Port } });
        }

        public void Dispose()
        {
            simone.Dispose();
            board.Dispose();
            using (SpecificSettings settings = new SpecificSettings("BoardPrg4"))
            {
                settings.setSetting(SpecificSettings.BaseElements.UserData, "UseOldVisualStyle", "0");
                settings.setSetting(SpecificSettings.BaseElements.UserData, "Comm_SelectedResource", "");
                settings.setSetting(SpecificSettings.BaseElements.UserData, SpecificSettings.KEY_USERDATA_DEST_IP_MODE, "0"); // the others' tests give explicit addresses
            }
        }

        // ---- the modem ----

        private static void ModemSelectAddressConnectReadWriteDisconnect(MainForm form)
        {
            // Each Answer is set up before the Click whose dialog it handles. Here the modem entry
            // is found by its index among the CommResource items and checked.
            Answer("SelectCommResourceForm", dialog =>
            {
                CheckedListBox list = Find<CheckedListBox>(dialog, "lvResources");
                list.SetItemChecked(list.Items.Cast<CommResource>().ToList().FindIndex(r => r.TypeOfRes == ResourceType.Modem), true);
                Press(dialog, "butOk");
            });
            Click(form, "toolStripMenuCommSelectResource");
            Answer("SelectAddressForm", dialog =>
            {
                Press(dialog, "butConfig"); // the modem's configuration, on the server
                Note("after config: phone enabled " + Find<TextBox>(dialog, "txtPhoneNumber").Enabled + ", ok enabled " + Find<Button>(dialog, "butOk").Enabled);
                Find<TextBox>(dialog, "txtPhoneNumber").Text = "0123456789";
                Find<TextBox>(dialog, "txtModbusAddress").Text = "1";
                Press(dialog, "butOk");
            });
            Click(form, "toolStripMenuCommSelectAddress");
            // The status bar texts are logged so the test can check the resource name and the
            // phone number.
            Note("status " + Get<ToolStripItem>(form, "toolStripStatusCommRes").Text + " | " + Get<ToolStripItem>(form, "toolStripStatusCommAddress").Text);
            Click(form, "toolStripMenuCommConnect");
            Note("device " + Device(form));
            Click(form, "toolStripMenuCommRead");
            NoteParameters(form, "P.0001");
            DeviceConfiguration device = Configuration(form);
            // Changing P.0001's edit value in the configuration just read makes the write send 75;
            // the differences dialog is confirmed and the password dialog ignored.
            device.parameters.Cast<Parameter>().First(p => p.codeName == "P.0001").setEditValue("75", device.charSets);
            Answer("DifferencesForm", dialog => Press(dialog, "buttonYes"));
            Answer("PasswordForm", dialog => Press(dialog, "buttonIgnore"));
            Click(form, "toolStripButtonCommWrite");
            NoteParameters(form, "P.0001");
            Click(form, "toolStripMenuCommDisconnect");
            Note("idle " + Comm(form).isIdle + ", status " + Get<ToolStripItem>(form, "toolStripStatusCommRes").Text);
        }

        [Fact]
        public void TheModemCallsTheBoardReadsWritesAndHangsUp()
        {
            // Register index 0 backs P.0001, so the read logs 42 and the write leaves 75 there.
            board.HoldingRegisters[0] = 42;

            // The asserts search the log with Contains, so they check which lines were logged but
            // not their order.
            string[] log = Run(ModemSelectAddressConnectReadWriteDisconnect, "/TYPE=DemoBoard", "/CODE=DB1", "/RELEASE=100", "/SHOWPARAMETERS");

            Assert.Contains("after config: phone enabled True, ok enabled True", log);
            Assert.Contains(log, l => l.StartsWith("status TAPI stand-in modem") && l.Contains("0123456789"));
            Assert.Contains("device DemoBoard 1.00 connected", log);
            Assert.Contains("P.0001 device 42 PC 42", log);
            Assert.Equal(75, board.HoldingRegisters[0]);
            Assert.Contains("P.0001 device 75 PC 75", log);
            Assert.Contains(log, l => l.StartsWith("idle True, status TAPI stand-in modem"));
        }

        private static void Connect(MainForm form)
        {
            Click(form, "toolStripMenuCommConnect");
            Note("idle " + Comm(form).isIdle);
        }

        [Fact]
        public void ACallNobodyAnswersIsReported()
        {
            board.Dispose();

            // Resource, phone number and bus address come from the command line, so the script
            // only connects.
            string[] log = Run(Connect, "/TYPE=DemoBoard", "/CODE=DB1", "/RELEASE=100", "/SHOWPARAMETERS", "/RESOURCE=TAPI stand-in modem", "/PHONE=0123456789", "/ADDRESS=1");

            // Exactly one dialog line is allowed; any further message box makes the sequences
            // differ.
            Assert.Equal(new[] { "dialog MessageBox: The device does not answer." }, log.Where(l => l.StartsWith("dialog ")));
            Assert.Contains("idle True", log);
        }

        // ---- Simone ----

        private string[] SimoneArguments(string password, params string[] more)
        {
            return new[] { "/TYPE=DemoBoard", "/CODE=DB1", "/RELEASE=100", "/SHOWPARAMETERS", "/RESOURCE=ETHERNET", "/IPMODE=1", "/IPADDRESS=" + Unit, "/TCPPORT=502",
                "/SIMONE_ADDR=127.0.0.1", "/SIMONE_PORT=" + simone.Port, "/SIMONE_USER=" + User, "/SIMONE_PWD=" + password, "/ADDRESS=1" }.Concat(more).ToArray();
        }

        private static void NoteDevice(MainForm form)
        {
            Note("device " + Device(form));
            NoteParameters(form, "P.0001");
        }

        [Fact]
        public void TheCommandLineReachesTheBoardAtTheAddressTheSimoneServerGives()
        {
            // A value different from the modem test's 42, so the logged value comes from this
            // setup.
            board.HoldingRegisters[0] = 57;

            // The CONNECT and READPARAMETERS arguments make BoardPrg4 connect and read on its own,
            // so the script only notes the result.
            string[] log = Run(NoteDevice, SimoneArguments(Password, "/CONNECT", "/READPARAMETERS"));

            Assert.Contains("device DemoBoard 1.00 connected", log);
            Assert.Contains("P.0001 device 57 PC 57", log);
        }

        [Fact]
        public void AWrongSimonePasswordIsReported()
        {
            // Only the password differs from the working arguments, so the failure to get the
            // address is down to the password.
            string[] log = Run(Connect, SimoneArguments("wrong"));

            Assert.Equal(new[] { "dialog MessageBox: Cannot get the device address from the Simone server." }, log.Where(l => l.StartsWith("dialog ")));
            Assert.Contains("idle True", log);
        }
    }
}
