/*
 * Starts BoardPrg4 through its real entry point in a separate AppDomain whose base is the test
 * folder, so BoardPrg4.exe is the entry assembly. RunBoardPrg4 hands a static script and a
 * cross-domain Probe to that domain, plants a watcher thread with DoCallBack and then blocks in
 * ExecuteAssembly until Main returns. The watcher waits for the main form to be shown and its
 * start-up handler to finish, then runs the script on the UI thread. The script writes its
 * findings into the probe and must end by closing the form, or ExecuteAssembly never returns.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BoardPrg4.UI;
using Xunit;

namespace Tests
{
    /// <summary>BoardPrg4 started from its entry point (in a domain of its own, so that it is the entry assembly), with the server running.</summary>
    [Collection("server")]
    public class MainFormTests : IClassFixture<ServerProcess>
    {
        private static string binFolder
        {
            get { return Path.GetDirectoryName(new Uri(typeof(MainFormTests).Assembly.CodeBase).LocalPath); }
        }

        /// <summary>what a script running in BoardPrg4's domain brings back</summary>
        public class Probe : MarshalByRefObject
        {
            public string[] Texts = new string[0];
            public bool Done;
        }

        /// <summary>runs BoardPrg4's Main; the script (a static method) gets the main form once it is shown, on its thread</summary>
        public static Probe RunBoardPrg4(string[] arguments, Action<MainForm, Probe> script)
        {
            Probe probe = new Probe();
            // Copies the texts file into this folder under CommonApplicationData before the start,
            // overwriting any earlier copy.
            string texts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVENO", "BoardPrg4");
            Directory.CreateDirectory(texts);
            File.Copy(Path.Combine(binFolder, "BoardPrg4.lang.xml"), Path.Combine(texts, "BoardPrg4.lang.xml"), true);

            AppDomain domain = AppDomain.CreateDomain("BoardPrg4", null, new AppDomainSetup { ApplicationBase = binFolder });
            try
            {
                // A delegate to a static method carries no target object, so it crosses into the
                // new domain on its own.
                domain.SetData("script", script);
                domain.SetData("probe", probe);
                domain.DoCallBack(WatchForMainForm);
                domain.ExecuteAssembly(Path.Combine(binFolder, "BoardPrg4.exe"), arguments);
            }
            finally
            {
                // Unloading in finally drops the domain and all of BoardPrg4's state even when
                // Main throws.
                AppDomain.Unload(domain);
            }
            return probe;
        }

        private static void WatchForMainForm()
        {
            Action<MainForm, Probe> script = (Action<MainForm, Probe>)AppDomain.CurrentDomain.GetData("script");
            Probe probe = (Probe)AppDomain.CurrentDomain.GetData("probe");
            new Thread(() =>
            {
                MainForm form;
                // Polls every 100 ms until the form named MainForm is open and visible.
                while ((form = Application.OpenForms["MainForm"] as MainForm) == null || !form.Visible)
                    Thread.Sleep(100);
                Thread.Sleep(500);
                // the start-up (the server's handshake) turns DoEvents: a script must not run inside it
                while ((bool)form.Invoke(new Func<bool>(() => new System.Diagnostics.StackTrace().ToString().Contains("MainForm_Shown"))))
                    Thread.Sleep(100);
                form.BeginInvoke(new Action(() => script(form, probe)));
            }) { IsBackground = true }.Start();
        }

        public static bool Execute(MainForm form, UICommandType command, object parameters = null)
        {
            // Calls the form's private executeCommands through reflection with a UICommand and
            // returns its bool result.
            MethodInfo executeCommands = typeof(MainForm).GetMethod("executeCommands", BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)executeCommands.Invoke(form, new object[] { new UICommand(command, parameters) });
        }

        private static void ReadMenusAndClose(MainForm form, Probe probe)
        {
            string[] menus = new string[form.MainMenuStrip.Items.Count];
            for (int i = 0; i < menus.Length; i++)
                menus[i] = form.MainMenuStrip.Items[i].Text;
            probe.Texts = menus;
            // Closing the form lets Main return, which ends the blocking ExecuteAssembly call.
            probe.Done = Execute(form, UICommandType.CLOSE);
        }

        [Fact]
        public void OpensTheMainWindowAndClosesWithTheCloseCommand()
        {
            Probe probe = RunBoardPrg4(new string[0], ReadMenusAndClose);

            Assert.True(probe.Done);
            Assert.Contains("&File", probe.Texts);
            Assert.Contains("&Communication", probe.Texts);
        }
    }
}
