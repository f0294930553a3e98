/*
 * Runs a TCP server that accepts clients, drives clients and shared resources from a polling loop,
 * shows a WinForms UI on its own thread and checks a web page for a newer setup file. Main starts
 * the UI thread, then blocks in Run on the main thread. The accept callback adds clients under a
 * lock on theClientList, and the loop calls Manage on each client, on the TAPI manager and on each
 * resource, then disposes the ones that stopped. A WMI device-change watcher only sets a flag, and
 * the loop acts on it by re-reading the serial port list. The loop ends once updateRunning and
 * isUiVisible are both false, and Dispose then releases everything the constructor created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Web;
using System.Management;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;


namespace FenreMex
{
    using FenreMex.Properties;

    public class MainThread : IDisposable
    {
        /// <summary>
        /// Appended to Settings.Default.defaultUrl to form the update folder URL, and joined to
        /// SETUPFILE to form the name prefix searched for on the page ("SETUP_1.0").
        /// </summary>
        private const string REQUIREDCOMMSERVERVERSION = "1.0";
        /// <summary>
        /// Prefix and extension are upper case because the downloaded page is upper-cased before it
        /// is searched.
        /// </summary>
        private const string SETUPFILE = "SETUP_";
        private const string SETUPFILEEXT = ".EXE";

        private const string FILENAME = "Settings.xml";
        public const string KEY_UPDATE_SITE = "Update_Site";
        //------------------------------------------------------------------------------
        #region IDisposable

        // To detect redundant calls
        protected bool disposed = false;

        // This code added to correctly implement the disposable pattern.
        void IDisposable.Dispose()
        {
            // Do not change this code. Put clean-up code in Dispose(bool disposing).
            Dispose(true);
        }

        /// <summary>
        /// The finalizer passes false, so theDestructor is skipped and only the disposed flag is
        /// set.
        /// </summary>
        ~MainThread()
        {
            Dispose(false);
        }

        /// <summary>
        /// The disposed flag makes a second call return at once, so theDestructor runs at most
        /// once; only the disposing path releases objects and suppresses finalization.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                // Cleanup managed objects by calling their IDisposable.Dispose()   
                this.theDestructor();

                // To prevent the GC from calling Finalize
                // since we've already cleaned up the resources
                System.GC.SuppressFinalize(this);
            }

            disposed = true;
        }

        public bool isDisposed()
        {
            return this.disposed;
        }

        #endregion
        //------------------------------------------------------------------------------

        private bool isUiVisible;
        /// <summary>
        /// Set true by Run when there is no listener or no client, and by DownloadCommServer after
        /// the installer starts; Run itself does not exit on it.
        /// </summary>
        public bool mustCloseUI;
        /// <summary>
        /// Stays true from Main until CheckForUpdates finishes, which keeps Run's loop alive while
        /// an update check or download is still under way.
        /// </summary>
        public bool updateRunning;

        /// <summary>
        /// Shared between the accept callback thread and the Run loop; both touch it only inside
        /// lock (theClientList).
        /// </summary>
        public List<Client> theClientList;
        public List<Resource> theResourceList;
        private Socket theListenerSocket;

        /// <summary>
        /// Run only waits on this with timeouts (1000 ms before the loop, 50 ms per pass), so a Set
        /// from any holder wakes the loop early.
        /// </summary>
        public AutoResetEvent theTrigger;

        public SerialPortsOSList theSerialPortsOSList;
        public EthernetOSList theEthernetOSList;

        /// <summary>
        /// EventArrived runs on a WMI thread, so the handler only raises
        /// locSerialPortsOSListModified and the refresh itself happens on the Run thread.
        /// </summary>
        private ManagementEventWatcher locEventWatcher;
        private bool locSerialPortsOSListModified;

        [MTAThread]
        static void Main()
        {
            Logger.LogStatus("Program started");

            MainThread theMainThread = new MainThread();

            // updateRunning is set before Run starts, so the loop cannot meet its exit condition
            // before the update thread has even begun.
            theMainThread.mustCloseUI = false;
            theMainThread.updateRunning = true;

            // Set here as well as in RunUI, so Run cannot see the UI as closed before the UI
            // thread gets to run.
            theMainThread.isUiVisible = true;
            System.Threading.Thread uiThread = new Thread(new ParameterizedThreadStart(RunUI));
            uiThread.Start(theMainThread);

            theMainThread.Run();
            (theMainThread as IDisposable).Dispose();
            theMainThread = null;

            Logger.LogStatus("Program stopped");
        }

        /// <summary>
        /// Runs the form's message loop on its own thread; when Application.Run returns the form
        /// has closed, and clearing isUiVisible is half of Run's exit condition.
        /// </summary>
        private static void RunUI(object theMainThread)
        {
            try
            {
                Logger.LogStatus("UI started");

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                UI theUi = new UI();
                theUi.setMainThread(theMainThread as MainThread);

                (theMainThread as MainThread).isUiVisible = true;
                // Blocks until the form closes.
                Application.Run(theUi);
                (theMainThread as MainThread).isUiVisible = false;

                theUi.Dispose();

                Logger.LogStatus("UI stopped");
            }
            catch (System.Runtime.InteropServices.SEHException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// ModemResource static setup comes first, and theDestructor undoes it last. The serial
        /// port list is read once before the watcher starts and the flag starts false, so the first
        /// loop pass does not re-read it.
        /// </summary>
        public MainThread()
        {
            ModemResource.StaticConstructor();

            this.theClientList = new List<Client>();

            this.theResourceList = new List<Resource>();

            this.theListenerSocket = null;

            this.theTrigger = new AutoResetEvent(false);

            this.theSerialPortsOSList = new SerialPortsOSList();
            this.theSerialPortsOSList.updateFromOS();
            this.locSerialPortsOSListModified = false;
            // Win32_DeviceChangeEvent fires on any device change, not only serial ports, so every
            // such change causes one re-read of the serial port list.
            this.locEventWatcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent"));
            this.locEventWatcher.EventArrived += new EventArrivedEventHandler(this.SerialPortsAddedOrRemoved);
            this.locEventWatcher.Start();

            this.theEthernetOSList = new EthernetOSList();
            this.theEthernetOSList.updateFromOS();
        }

        /// <summary>
        /// Resources are disposed before clients, then the listener socket, the watcher, the OS
        /// lists and the trigger, and ModemResource static teardown runs last, mirroring the
        /// constructor's first call.
        /// </summary>
        private void theDestructor()
        {
            if (this.theResourceList != null)
            {
                foreach (Resource resource in this.theResourceList)
                {
                    (resource as IDisposable).Dispose();
                }
                this.theResourceList.Clear();
            }
            this.theResourceList = null;

            if (this.theClientList != null)
            {
                foreach (Client client in this.theClientList)
                {
                    (client as IDisposable).Dispose();
                }
                this.theClientList.Clear();
            }
            this.theClientList = null;

            if (this.theListenerSocket != null)
            {
                this.theListenerSocket.Dispose();
            }
            this.theListenerSocket = null;

            if (this.locEventWatcher != null)
            {
                // The watcher is stopped and unhooked before it is disposed, so no late event can
                // set the flag during teardown.
                this.locEventWatcher.Stop();
                this.locEventWatcher.EventArrived -= new EventArrivedEventHandler(this.SerialPortsAddedOrRemoved);
                this.locEventWatcher.Dispose();
                this.locEventWatcher = null;
            }

            this.theEthernetOSList.Dispose();
            this.theEthernetOSList = null;

            this.theSerialPortsOSList.Dispose();
            this.theSerialPortsOSList = null;
            this.locSerialPortsOSListModified = false;

            if (this.theTrigger != null)
            {
                this.theTrigger.Dispose();
            }
            this.theTrigger = null;

            ModemResource.StaticDestructor();
        }

        private void SerialPortsAddedOrRemoved(object sender, EventArrivedEventArgs args)
        {
            this.locSerialPortsOSListModified = true;
        }

        /// <summary>
        /// Starts the update thread and the listener, waits briefly for a first client, then loops
        /// managing clients and resources until the update check and the UI are both done.
        /// </summary>
        private void Run()
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Main thread";

            //---------- check for updates thread ----------
            {
                // The update check has its own thread so its HTTP request (15 s timeout) and its
                // message box do not stall client management.
                Thread theCheckUpdateThread = new Thread(new ParameterizedThreadStart(CheckForUpdates));
                theCheckUpdateThread.Name = "Check for updates";
                theCheckUpdateThread.Start(this);
            }
            //---------- check for updates thread ----------

            //---------- listening on TCP port ----------
            int theTcpPort = Settings.Default.tcpPort;
            IPEndPoint theLocalEndPoint;
            try
            {
                // IPEndPoint throws for a port outside 0 to 65535; for 70000 the log reads
                // "<message> - 'theTcpPort' value is not valid (70000)" and no socket is created.
                theLocalEndPoint = new IPEndPoint(IPAddress.Any, theTcpPort);
            }
            catch (Exception exc)
            {
                StringBuilder theStringBuilder = new StringBuilder(1000);
                try
                {
                    theStringBuilder.Append(exc.Message);
                    theStringBuilder.Append(" - 'theTcpPort' value is not valid (");
                    theStringBuilder.Append(theTcpPort.ToString());
                    theStringBuilder.Append(")");
                }
                finally
                {
                    Logger.LogError(theStringBuilder.ToString());
                    theStringBuilder = null;
                }
                theLocalEndPoint = null;
            }
            if (theLocalEndPoint != null)
            {
                try
                {
                    // Any failure here or in Bind/Listen leaves theListenerSocket null, which
                    // skips client and resource management and sets mustCloseUI.
                    this.theListenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                catch (Exception exc)
                {
                    Logger.LogError(exc.Message);
                    this.theListenerSocket = null;
                }
            }
            if (this.theListenerSocket != null)
            {
                try
                {
                    this.theListenerSocket.Bind(theLocalEndPoint);
                    // Up to 10 pending connections may queue before they are accepted.
                    this.theListenerSocket.Listen(10);
                    // Arms the first asynchronous accept; OnRequiredConnection re-arms it after
                    // each connection.
                    this.theListenerSocket.BeginAccept(OnRequiredConnection, this.theListenerSocket);
                }
                catch (Exception exc)
                {
                    Logger.LogError(exc.Message);
                    this.theListenerSocket = null;
                }
            }
            //---------- listening on TCP port ----------

            //---------- manage clients and resources ----------
            UInt16 theCount = 0;
            while (theCount < 10)
            {
                if (this.theClientList == null)
                    break;
                if (this.theClientList.Count > 0)
                    break;
                theCount++;
                this.theTrigger.WaitOne(1000);
            }
            // Each pass: check exit, refresh serial ports if flagged, manage clients, TAPI and
            // resources, then sleep up to 50 ms.
            while (true)
            {
                //---------- exit condition ----------
                if (this.theListenerSocket == null)
                {
                    this.mustCloseUI = true;
                }
                if (this.theClientList == null)
                {
                    this.mustCloseUI = true;
                }
                if (this.theClientList.Count == 0)
                {
                    this.mustCloseUI = true;
                }
                // The only way out of the loop; mustCloseUI alone does not end it.
                if (this.updateRunning == false && this.isUiVisible == false)
                    break;
                //---------- exit condition ----------

                //---------- manage SerialPortList have been modified ----------
                if (this.locSerialPortsOSListModified)
                {
                    // The flag is cleared before the re-read, so a device event that arrives
                    // during updateFromOS raises it again and causes one more refresh on the next
                    // pass.
                    this.locSerialPortsOSListModified = false;
                    this.theSerialPortsOSList.updateFromOS();
                }
                //---------- manage SerialPortList have been modified ----------

                //---------- manage clients ----------
                if (this.theListenerSocket != null)
                {
                    if (this.theClientList != null)
                    {
                        // Holding the lock keeps OnRequiredConnection from adding a client while
                        // the list is being enumerated or changed.
                        lock (this.theClientList)
                        {
                            bool theClientListModified = false;
                            foreach (Client theClient in this.theClientList)
                            {
                                if (theClient.isRunning)
                                {
                                    theClient.Manage();
                                }
                                // Checked again after Manage, so a client that stops during Manage
                                // is handled in the same pass, and every resource hears of the
                                // disconnect before the client is disposed.
                                if (theClient.isRunning == false)
                                {
                                    theClientListModified = true;
                                    if (this.theResourceList != null)
                                    {
                                        foreach (Resource theResource in this.theResourceList)
                                        {
                                            theResource.ClientDisconnected(theClient);
                                        }
                                    }
                                }
                            }
                            if (theClientListModified)
                            {
                                // A List cannot be changed during foreach, so each removal breaks
                                // out and the scan restarts; with two stopped clients this takes
                                // three scans, the last finding none.
                                bool isLoopNeeded = true;
                                while (isLoopNeeded)
                                {
                                    isLoopNeeded = false;
                                    foreach (Client theClient in this.theClientList)
                                    {
                                        if (theClient.isRunning == false)
                                        {
                                            (theClient as IDisposable).Dispose();
                                            this.theClientList.Remove(theClient);
                                            isLoopNeeded = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //---------- manage clients ----------

                    //---------- manage tapi invocation ----------
                    ModemResource.theTapiManager.Manage();
                    //---------- manage tapi invocation ----------

                    //---------- manage resources ----------
                    if (this.theResourceList != null)
                    {
                        // ToBeRemoved only starts the removal scan; which resources go is decided
                        // by Status being NotAvailable or Free.
                        bool theResourceListModified = false;
                        foreach (Resource theResource in this.theResourceList)
                        {
                            theResource.Manage();
                            if (theResource.ToBeRemoved)
                            {
                                theResourceListModified = true;
                            }
                        }
                        if (theResourceListModified)
                        {
                            bool isLoopNeeded = true;
                            while (isLoopNeeded)
                            {
                                isLoopNeeded = false;
                                foreach (Resource theResource in this.theResourceList)
                                {
                                    ResourceStatus theResourceStatus = theResource.Status;
                                    if (theResourceStatus == ResourceStatus.NotAvailable
                                        || theResourceStatus == ResourceStatus.Free)
                                    {
                                        (theResource as IDisposable).Dispose();
                                        this.theResourceList.Remove(theResource);
                                        isLoopNeeded = true;
                                    }
                                    // Same restart-after-removal pattern as the client list, since
                                    // the list was just changed inside foreach.
                                    if (isLoopNeeded)
                                        break;
                                }
                            }
                        }
                    }
                    //---------- manage resources ----------

                    this.theTrigger.WaitOne(50);
                }
            }
            //---------- manage clients and resources ----------

            if (this.theListenerSocket != null)
                this.theListenerSocket.Close();
            theLocalEndPoint = null;
        }

        /// <summary>
        /// Accept callback, run on a pool thread: ends the accept, wraps the socket in a Client
        /// with a fresh ID and arms the next accept.
        /// </summary>
        private void OnRequiredConnection(IAsyncResult ar)
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Accepting connection thread";

            if (this.theListenerSocket == null)
                return;

            Socket theNewSocket;
            try
            {
                theNewSocket = this.theListenerSocket.EndAccept(ar);
            }
            catch (System.ObjectDisposedException)
            {
                return;
            }
            catch (Exception exc)
            {
                Logger.LogError(exc.Message);
                return;
            }
            // The lock covers ID selection and the Add, so two callbacks cannot pick the same ID
            // and the loop never sees a half-added client.
            lock (this.theClientList)
            {
                Client theNewClient = new Client(theNewSocket,
                    this.findUniqueClientID(),
                    this);
                // A client that fails to start is disposed at once and never enters the list.
                if (theNewClient.isRunning)
                {
                    this.theClientList.Add(theNewClient);
                }
                else
                {
                    (theNewClient as IDisposable).Dispose();
                }
                theNewClient = null;
            }
            try
            {
                // Re-arming after each connection keeps exactly one accept pending.
                this.theListenerSocket.BeginAccept(OnRequiredConnection, this.theListenerSocket);
            }
            catch (Exception exc)
            {
                Logger.LogError(exc.Message);
            }
        }
        /// <summary>
        /// Returns the smallest ID from 1 upward that no client holds; with IDs 1, 2 and 4 in use
        /// it returns 3, and 0 is never returned. The caller holds the client list lock.
        /// </summary>
        private UInt32 findUniqueClientID()
        {
            UInt32 theId = 0;
            bool isFound = true;
            while (isFound)
            {
                theId++;
                isFound = false;
                if (this.theClientList != null)
                {
                    foreach (Client theClient in this.theClientList)
                    {
                        if (theClient.theUniqueID == theId)
                        {
                            isFound = true;
                            break;
                        }
                    }
                }
            }
            return theId;
        }
        /// <summary>
        /// Returns the first resource that has a hardware link whose client and ID both match, or
        /// null when none does or the list is already gone.
        /// </summary>
        public Resource findResourceByHwId(Client client, UInt32 HwId)
        {
            if (this.theResourceList == null)
                return null;

            foreach (Resource theResource in this.theResourceList)
            {
                foreach (HardwareLink theHwLink in theResource.HwLinkList)
                {
                    if (theHwLink.client == client
                        && theHwLink.ID == HwId)
                    {
                        return theResource;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reuses a resource of the same type and name; for Ethernet it must also support the
        /// requested direction and either have no first hardware link yet or one with the same
        /// configuration. The loop does not break, so the last match wins; with none, a new
        /// resource is created and added unless creation returns null.
        /// </summary>
        public Resource GetOrCreateResource(ResourceType type, string name, string[] config, bool forCalling)
        {
            if (this.theResourceList == null)
                return null;

            Resource returnResource = null;

            foreach (Resource resource in this.theResourceList)
            {
                if (resource.TypeOf == type
                    && resource.Name == name)
                {
                    if(type != ResourceType.Ethernet)
                    {
                        returnResource = resource;
                    }
                    else
                    {
                        if(forCalling)
                        {
                            if(resource.SupportCall)
                            {
                                // Calling looks at the first link with false and listening with
                                // true; a resource with no such link is taken as is.
                                HardwareLink theHwLink = resource.getFirstHardwareLinks(false);
                                if (theHwLink == null)
                                {
                                    returnResource = resource;
                                }
                                else
                                {
                                    // The configuration must match element by element: config
                                    // {"a","b"} against {"a","c"} stops at o = 1, which is below
                                    // 2, so it is not reused.
                                    if (config.Length == theHwLink.theConfiguration.Length)
                                    {
                                        int o=0;
                                        for (; o < theHwLink.theConfiguration.Length; o++)
                                        {
                                            if (!config[o].Equals(theHwLink.theConfiguration[o]))
                                                break;
                                        }
                                        if (o >= theHwLink.theConfiguration.Length)
                                        {
                                            returnResource = resource;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (resource.SupportListen)
                            {
                                HardwareLink theHwLink = resource.getFirstHardwareLinks(true);
                                if(theHwLink == null)
                                {
                                    returnResource = resource;
                                }
                                else
                                {
                                    if (config.Length == theHwLink.theConfiguration.Length)
                                    {
                                        int o=0;
                                        for (; o < theHwLink.theConfiguration.Length; o++)
                                        {
                                            if (!config[o].Equals(theHwLink.theConfiguration[o]))
                                                break;
                                        }
                                        if (o >= theHwLink.theConfiguration.Length)
                                        {
                                            returnResource = resource;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (returnResource != null)
            {
                return returnResource;
            }

            returnResource = Resource.CreateResource(type, name, this, forCalling);

            if (returnResource != null)
                this.theResourceList.Add(returnResource);
            return returnResource;

        }

        /// <summary>
        /// Downloads the update folder listing and returns the setup file name with the highest
        /// version, with its casing as listed, or "" when the request fails or nothing matches.
        /// </summary>
        private static string GetInstallFileName()
        {
            string downloadedPageContent = "";
            string thePage = "";
            string setupFileName = "";
            {
                string theUrl = Settings.Default.defaultUrl;
                theUrl += REQUIREDCOMMSERVERVERSION;

                try
                {
                    var theRequest = (HttpWebRequest)WebRequest.Create(theUrl);
                    theRequest.UserAgent = "Priveno Update";
                    theRequest.KeepAlive = false;
                    // The request gives up after 15000 ms; the resulting exception is swallowed
                    // below and the result is "".
                    theRequest.Timeout = 15000;
                    theRequest.Method = "GET";

                    var response = (HttpWebResponse)theRequest.GetResponse();

                    if (theRequest.HaveResponse
                        && response != null)
                    {
                        StreamReader streamReader = new StreamReader(response.GetResponseStream());
                        StringBuilder theStringBuilder = new StringBuilder(streamReader.ReadToEnd());
                        thePage = theStringBuilder.ToString();
                        // The upper-cased copy is only for matching; thePage keeps the original
                        // casing so the chosen name can be cut back out of it.
                        downloadedPageContent = thePage.ToUpper();
                        theStringBuilder.Clear();
                        streamReader.Close();
                        streamReader.Dispose();
                        response.Close();
                        response.Dispose();
                    }
                }
                catch (Exception exc)
                {
                    //---------- do nothing ----------
                }
            }

            if (downloadedPageContent.Contains("HREF"))
            {
                // Each piece after an HREF starts with that link's target, so a piece like
                // ="SETUP_1.0.3.2.EXE">... yields one candidate.
                string[] theLinks = downloadedPageContent.Split(new string[] { "HREF" }, StringSplitOptions.RemoveEmptyEntries);

                if (theLinks.Length != 0)
                {
                    string theFileNameWithoutVersionNumber = SETUPFILE + REQUIREDCOMMSERVERVERSION;

                    List<string> theCandidateList = new List<string>();

                    for (UInt16 count = 0; count < theLinks.Length; count++)
                    {
                        int theStartPosition = theLinks[count].IndexOf(theFileNameWithoutVersionNumber);
                        // The prefix must lie within the first 10 characters of the piece, which
                        // admits quotes and spaces after HREF but not a name that appears further
                        // away in the text; in the example above it sits at position 2.
                        if (theStartPosition >= 0
                            && theStartPosition < 10)
                        {
                            string theCandidate = theLinks[count].Substring(theStartPosition);
                            int theEndPosition = theCandidate.IndexOf(SETUPFILEEXT);
                            theCandidate = theCandidate.Substring(0, theEndPosition + SETUPFILEEXT.Length);

                            theCandidateList.Add(theCandidate);
                        }
                    }
                    if (theCandidateList.Count > 0)
                    {
                        theCandidateList.Sort((first, second) => SetupVersion(first).CompareTo(SetupVersion(second)));
                        setupFileName = theCandidateList[theCandidateList.Count - 1];
                        // the name as the site lists it: a site on Linux tells the case apart
                        setupFileName = thePage.Substring(downloadedPageContent.IndexOf(setupFileName), setupFileName.Length);
                    }
                }
            }

            return setupFileName;
        }

        /// <summary>the version in the name of a setup file: build 10 comes after build 9</summary>
        private static Version SetupVersion(string setupFileName)
        {
            // TryParse leaves null on failure, so a name that will not parse counts as version 0.0
            // and sorts first.
            Version version;
            Version.TryParse(setupFileName.Replace(SETUPFILE, "").Replace(SETUPFILEEXT, ""), out version);
            return version ?? new Version();
        }

        /// <summary>
        /// Offers the update only when major and minor equal the running assembly's and the remote
        /// build/revision is higher; a different major or minor is ignored silently. The paths
        /// shown clear updateRunning so Run can exit.
        /// </summary>
        private static void CheckForUpdates(object theMainThread)
        {
            //---------- get update information file ----------
            string setupFileName = GetInstallFileName();
            //---------- get update information file ----------

            if (!setupFileName.Equals(""))
            {
                string theRemoteVersion = setupFileName.Substring(SETUPFILE.Length);
                theRemoteVersion = theRemoteVersion.Substring(0, theRemoteVersion.ToUpper().IndexOf(SETUPFILEEXT));

                string[] theSplittedVersion = theRemoteVersion.Split('.');

                Version theVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                if (Convert.ToInt32(theSplittedVersion[0]) == theVersion.Major)
                {
                    if (Convert.ToInt32(theSplittedVersion[1]) == theVersion.Minor)
                    {
                        if (Convert.ToInt32(theSplittedVersion[2]) < theVersion.Build)
                        {
                            (theMainThread as MainThread).updateRunning = false;
                            return;
                        }
                        if (Convert.ToInt32(theSplittedVersion[2]) == theVersion.Build)
                        {
                            if (Convert.ToInt32(theSplittedVersion[3]) <= theVersion.Revision)
                            {
                                (theMainThread as MainThread).updateRunning = false;
                                return;
                            }
                        }

                        // %1 is replaced by the remote version text, such as 1.0.4.2.
                        if (System.Windows.Forms.MessageBox.Show("The version %1 is available for \"FenreMex\". Do you want to download it now ?".Replace("%1",theRemoteVersion),
                            Settings.Default.applicationDescription,
                            System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            DownloadCommServer(setupFileName, (MainThread)theMainThread);
                        }
                    }
                }
            }
            (theMainThread as MainThread).updateRunning = false;
        }

        /// <summary>
        /// Downloads the chosen setup file into a freshly emptied Temp folder under the common
        /// preferences folder, starts it and asks the UI to close; any failure is ignored and
        /// leaves the program running.
        /// </summary>
        private static void DownloadCommServer(string sourceFileName, MainThread theMainThread)
        {
            string theUrl;
            {
                // The URL is the same folder address GetInstallFileName read, plus "/" and the
                // file name.
                theUrl = Settings.Default.defaultUrl;
                theUrl += REQUIREDCOMMSERVERVERSION;
                theUrl += "/";
                theUrl += sourceFileName;
            }

            string theFolderPath;
            {
                theFolderPath = SpecialFolders.GetCommonPrefFolder();
                theFolderPath += "\\Temp";

                //---------- check holder file directory ----------
                string theDestinationFolderPath = theFolderPath;
                theDestinationFolderPath += "\\";
                theDestinationFolderPath += sourceFileName;

                try
                {
                    // Removing the whole Temp folder first leaves only the new setup file in it;
                    // the exception thrown when the folder is absent is ignored.
                    System.IO.Directory.Delete(theFolderPath, true);
                }
                catch (Exception exc)
                {
                    //---------- do nothing ----------
                }

                try
                {
                    System.IO.Directory.CreateDirectory(theFolderPath);
                }
                catch (Exception exc)
                {
                    //---------- do nothing ----------
                }

                try
                {
                    using (WebClient client = new System.Net.WebClient())
                    {
                        // A null Proxy makes WebClient connect directly instead of through the
                        // system proxy.
                        client.Proxy = null;

                        String username = "";
                        String password = "";
                        client.Credentials = new NetworkCredential(username, password);

                        client.DownloadFile(theUrl, theDestinationFolderPath);
                    }

                    // Starting the .EXE path runs the installer; mustCloseUI is set only when both
                    // the download and the start succeed.
                    Process.Start(theDestinationFolderPath);

                    theMainThread.mustCloseUI = true;
                }
                catch (Exception exc)
                {
                    //---------- do nothing ----------
                }
            }
        }
    }
}
