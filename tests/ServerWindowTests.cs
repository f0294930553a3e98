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
using BoardStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server's window: FenreMex started from its entry point (in a domain of its own, as MainFormTests starts
    /// BoardPrg4), with BoardPrg4's CommWrapper connected to a board stand-in through it.
    /// </summary>
    [Collection("server")]
    public class ServerWindowTests
    {
        /// <summary>
        /// Folder the test assembly was loaded from; the server's executable and its config file
        /// are taken from the same folder.
        /// </summary>
        private static string binFolder
        {
            get { return Path.GetDirectoryName(new Uri(typeof(ServerWindowTests).Assembly.CodeBase).LocalPath); }
        }

        /// <summary>what the script running in the server's domain brings back</summary>
        public class Probe : MarshalByRefObject
        {
            /// <summary>
            /// Polled by the watcher thread in the server's domain and set only by the test, so the
            /// window script cannot start before the wrapper has connected and read the controller
            /// ID.
            /// </summary>
            public volatile bool Go;
            /// <summary>
            /// Probe derives from MarshalByRefObject, so the server's domain works through a proxy
            /// to this one instance, and rows added there show up here in Texts.
            /// </summary>
            public List<string> Texts = new List<string>();
            /// <summary>
            /// Set by the script after the Exit click, and checked only after the server thread has
            /// ended.
            /// </summary>
            public bool Done;

            public void Add(string text)
            {
                Texts.Add(text);
            }
        }

        /// <summary>waits in the server's domain for its window and for Go, then runs the script on the window's thread</summary>
        private static void WatchForTheWindow()
        {
            // Runs through DoCallBack in the server's domain, where the test stored the Probe
            // under "probe" beforehand.
            Probe probe = (Probe)AppDomain.CurrentDomain.GetData("probe");
            new Thread(() =>
            {
                Form window;
                // Polls every 100 ms with no time limit; the test's finally block sets Go, so the
                // loop has a way out once the window exists.
                while ((window = Application.OpenForms["UI"]) == null || !window.IsHandleCreated || !probe.Go)
                    Thread.Sleep(100);
                // Controls may be touched only on the thread that created them, so the script is
                // queued onto the window's thread.
                window.BeginInvoke(new Action(() => ReadTheGridsResetAndExit(window, probe)));
            }) { IsBackground = true }.Start();
        }

        private static T Field<T>(Form window, string name)
        {
            // Reads a private instance field by name; a wrong name makes GetField return null and
            // the call throw.
            return (T)window.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }

        // each tab in turn, its grid as the rows' text cells; a double-click on the second client's row; Exit
        private static void ReadTheGridsResetAndExit(Form window, Probe probe)
        {
            TabControl tabs = Field<TabControl>(window, "tabDifferentViews");
            string[] grids = { "gridClients", "gridResources", "gridDetails" };
            // The grids array is indexed by tab page, so tab 1 is resources, 2 is details and 0 is
            // clients; this order is the order of the expected texts.
            foreach (int tab in new[] { 1, 2, 0 })
            {
                tabs.SelectedIndex = tab;
                ReadGrid(window, grids[tab], probe);
            }
            DataGridView clients = Field<DataGridView>(window, "gridClients");
            // OnCellDoubleClick is protected, so it is called by reflection to raise the grid's
            // double-click handlers; the arguments are column 1 and row 1, the second row, which
            // belongs to the CommWrapper's client.
            typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(clients, new object[] { new DataGridViewCellEventArgs(1, 1) });
            // Read again so the expected texts can show that row's counters after the
            // double-click.
            ReadGrid(window, "gridClients", probe);
            Field<ToolStripMenuItem>(window, "trayIconExitMenu").PerformClick();
            // Reached only if the Exit click returned without throwing.
            probe.Done = true;
        }

        private static void ReadGrid(Form window, string grid, Probe probe)
        {
            // Each row becomes the grid's name followed by its string-valued cells joined by |;
            // cells holding any other type are left out.
            foreach (DataGridViewRow row in Field<DataGridView>(window, grid).Rows)
                probe.Add(grid + ": " + string.Join("|", row.Cells.Cast<DataGridViewCell>().Where(cell => cell.Value is string).Select(cell => cell.Value)));
        }

        [Fact]
        public void ShowsTheClientsResourcesAndLinksResetsACounterAndExitsFromTheTrayMenu()
        {
            Probe probe = new Probe();
            // The domain gets the server's own config file, so the server reads its settings
            // rather than the test runner's.
            AppDomain domain = AppDomain.CreateDomain("FenreMex", null, new AppDomainSetup { ApplicationBase = binFolder, ConfigurationFile = Path.Combine(binFolder, "FenreMex.exe.config") });
            domain.SetData("probe", probe);
            // Must come before ExecuteAssembly, so the watcher is already waiting when the window
            // appears.
            domain.DoCallBack(WatchForTheWindow);
            // ExecuteAssembly blocks until the server's entry point returns, so it gets its own
            // thread, which Join waits on later.
            Thread server = new Thread(() => domain.ExecuteAssembly(Path.Combine(binFolder, "FenreMex.exe")));
            // Declared outside the try so that the expected texts can include the port the board
            // listened on.
            int port = 0;
            server.Start();
            try
            {
                using (ModbusBoard board = new ModbusBoard(0, "EB0123456"))
                using (ServerConnection keeper = Connected())
                using (SpecificSettings settings = new SpecificSettings("ServerWindowTests"))
                {
                    // The keeper registers first, so it is client #1 and the CommWrapper becomes
                    // #2 in the expected texts.
                    keeper.Request(0, "Keeper.exe", (byte)1);
                    CommWrapper wrapper = new CommWrapper();
                    Assert.True(wrapper.initialize("BoardPrg4", null, settings, new Languages("ServerWindowTests"), () => false));
                    wrapper.selectCommResource("ETHERNET");
                    wrapper.configuredIpType = IpAddressType.Explicit;
                    wrapper.configuredIpAddress = "127.0.0.1";
                    port = board.Port;
                    wrapper.configuredTcpPort = (ushort)port;
                    wrapper.configuredBusAddress = 1;
                    Assert.Equal(0, wrapper.connect());
                    string productID;
                    // This one read is the exchange counted as 1 in the resource, detail and
                    // client rows of the expected texts.
                    Assert.Equal(DeviceConfErrorCodes.none, wrapper.readControllerID(out productID));

                    probe.Go = true;
                    // The script ends by clicking Exit, so the server's thread has to end within
                    // 20 s.
                    Assert.True(server.Join(20000));
                    Assert.Throws<InvalidOperationException>((Action)(() => { while (true) keeper.Receive(); })); // the server has ended
                    wrapper.terminate();
                }
            }
            finally
            {
                // Set again in case an assertion failed before the first set, so the script still
                // runs and exits the server.
                probe.Go = true;
                // The domain is unloaded only once the server thread has ended.
                if (server.Join(20000))
                    AppDomain.Unload(domain);
            }

            Assert.True(probe.Done);
            string[] expected =
            {
                @"gridResources: ETHERNET \(127\.0\.0\.1:" + port + @"\) - DataExchanged\|\d+\|\d+\|1\|1\|0\|0",
                @"gridDetails: EthernetETHERNET\|\d+\|\d+\|BoardPrg4 \(#2\)\|ETHERNET\|1\|1\|1\|0\|0",
                @"gridClients: Keeper\.exe \(#1\)\|0\|0\|0\|0",
                @"gridClients: BoardPrg4 \(#2\)\|1\|1\|0\|0",
                @"gridClients: Keeper\.exe \(#1\)\|0\|0\|0\|0",
                @"gridClients: BoardPrg4 \(#2\)\|0\|0\|0\|0", // after the double-click
            };
            // The count check fails on extra or missing rows, and each pattern is anchored so it
            // must match its whole text.
            Assert.Equal(expected.Length, probe.Texts.Count);
            for (int i = 0; i < expected.Length; i++)
                Assert.Matches("^" + expected[i] + "$", probe.Texts[i]);
        }

        private static ServerConnection Connected()
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    return new ServerConnection();
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // Gives up after 102 attempts about 100 ms apart, rethrowing the last
                    // SocketException; the attempts cover the time the server takes to start its
                    // listener.
                    if (i > 100) throw;
                    Thread.Sleep(100);
                }
            }
        }
    }
}
