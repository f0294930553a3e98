/*
 * Keeps a TCP link to a local communication server, launching it (or first downloading and running
 * its installer) when no connection can be made, and turns its request/reply protocol into
 * blocking calls. Each request is queued, and its caller spins in SendMessageAndWaitForAnswer,
 * pumping Windows messages so the 10 ms PeriodicManagement tick can send one queued message and
 * parse one received frame per tick. A socket callback thread appends bytes to a shared receive
 * buffer under a lock. The tick cuts frames from that buffer, matches replies to waiting requests
 * by message ID, and merges status and list frames into cached resource lists. Initialize must
 * come first, and Terminate releases everything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using BoardPrg4.Biz.Comm.UI;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Comm
{
    using Timer = System.Windows.Forms.Timer;

    /// <summary>
    /// One instance owns one server socket, one timer and the cached resource lists. All protocol
    /// traffic of the instance goes through the two message queues below.
    /// </summary>
    public class CommClient
    {
        /// <summary>
        /// These are the signatures of the three events that carry a resource or a background
        /// answer instead of plain EventArgs.
        /// </summary>
        public delegate void IncomingCallEventHandler(object sender, CallNotificationEventArgs e);

        public delegate void RemoteDisconnectedEventHandler(object sender, CallNotificationEventArgs e);

        public delegate void BackGroundMessageReceivedEventHandler(object sender, BackGroundMessageReceivedEventArgs e);

        /// <summary>
        /// This is the server version the client needs. It forms part of the installed server's
        /// folder path, of the version folder on the update site, of the setup file name pattern,
        /// and of the %1 in the download prompt.
        /// </summary>
        private const string REQUIREDCOMMSERVERVERSION = "1.0";

        /// <summary>
        /// GetInstallFileName and SetupVersion use this prefix and the extension below to find
        /// setup file names in the update site's listing and to strip them down to a version.
        /// </summary>
        private const string SETUPFILE = "SETUP_";

        private const string SETUPFILEEXT = ".EXE";

        /// <summary>
        /// This settings key, in the configuration section, holds the TCP port of the local server.
        /// Initialize passes 1117 as its default.
        /// </summary>
        private const string KEY_SERVER_PORT = "Comm_ServerPort";

        /// <summary>
        /// This is the prefix of the per-resource configuration keys; the resource name, encoded as
        /// an XML name, is appended to it.
        /// </summary>
        public const string KEY_RES_CONFIG = "Comm_ResConfig_";

        /// <summary>
        /// This user-data key holds the Name of the resource last chosen in the selection dialog.
        /// </summary>
        public const string KEY_SELECTED_RESOURCE = "Comm_SelectedResource";

        /// <summary>
        /// This configuration key replaces the base address of the update site used by
        /// GetInstallFileName and DownloadCommServer.
        /// </summary>
        public const string KEY_UPDATE_SITE = "Comm_UpdateSite";

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread and only while that thread pumps messages.
        /// SendMessageAndWaitForAnswer depends on this by calling Application.DoEvents while it
        /// waits.
        /// </summary>
        private Timer locExecutionTimer;

        private Socket locServerSocket;

        /// <summary>
        /// ConnectCallback signals this event once a connect attempt ends, whether it succeeded or
        /// not. Initialize blocks on it after each BeginConnect.
        /// </summary>
        private ManualResetEvent locConnectDone;

        /// <summary>
        /// This is the version byte reported in the handshake. It is 0 before the handshake, and
        /// also when the server answered 255. The resource list parser receives it.
        /// </summary>
        private byte locServerVersion;

        /// <summary>
        /// The server assigns this identifier in WriteClientID. A non-zero value tells Initialize
        /// that an earlier session must be torn down first.
        /// </summary>
        private uint locClientID;

        /// <summary>
        /// This is the outgoing queue. The timer tick drains it one message at a time, oldest
        /// first.
        /// </summary>
        private List<ServerMessage> locMessagesToBeSent;

        /// <summary>
        /// This list holds sent messages that expect a reply. A frame whose message ID matches an
        /// entry fills that entry's ReceivedData and removes it, which is the change
        /// SendMessageAndWaitForAnswer polls for.
        /// </summary>
        private List<ServerMessage> locMessagesWaitingAnswer;

        /// <summary>
        /// These are the resources the server offers. UpdateResourcesList merges into this list in
        /// place and re-sorts it with CommResourceComparer when it reports a change.
        /// </summary>
        private List<CommResource> locAvailableResources;

        /// <summary>
        /// These are the resources this client uses. UpdateResourcesStatus merges status frames
        /// into this list in place, and Connect, Answer and OpenForIncomingCalls read hardware IDs
        /// from it.
        /// </summary>
        private List<CommResource> locUsedResources;

        /// <summary>
        /// This lock guards locRxBuffer, which ReadCallback writes on a socket thread and
        /// PeriodicManagement reads on the UI thread.
        /// </summary>
        private object locLockingObject;

        /// <summary>
        /// Each BeginReceive lands in this fixed 2048-byte area. Its bytes are copied into
        /// locRxBuffer before the next receive is issued into it again.
        /// </summary>
        private byte[] locPartialRxBuffer;

        /// <summary>
        /// This holds received bytes not yet cut into frames, and is null when nothing is pending.
        /// ReadCallback grows it at the end, and PeriodicManagement shortens it from the front.
        /// </summary>
        private byte[] locRxBuffer;

        /// <summary>
        /// This is the time of the last received data or the last successful connect.
        /// PeriodicManagement probes the socket only after more than a second passes without data.
        /// </summary>
        private DateTime locLastRxTime;

        private Form locOwnerForm;

        private SpecificSettings locSettings;

        private Languages locLanguages;

        private ConnectStatusForm locConnectForm;

        /// <summary>
        /// When this flag is set, SendMessageAndWaitForAnswer calls made with checkAbort true stop
        /// waiting.
        /// </summary>
        private bool locAbortSendAndWait;

        /// <summary>
        /// SendMessageAndWaitForAnswer polls this callback only when checkAbort is true; a true
        /// result ends the wait.
        /// </summary>
        private checkForAbort locAbortCallBack;

        /// <summary>
        /// PeriodicManagement raises this on the UI thread once the server is found dead and no
        /// request is still waiting for an answer.
        /// </summary>
        public event EventHandler ServerClosed;

        /// <summary>
        /// This is raised after UpdateResourcesList added, removed or re-described an available
        /// resource and re-sorted the list.
        /// </summary>
        public event EventHandler ResourcesListChanged;

        /// <summary>
        /// This is raised after UpdateResourcesStatus saw a used resource being added or removed,
        /// or its Status changing.
        /// </summary>
        public event EventHandler ResourceStatusChanged;

        /// <summary>
        /// This is raised for a message frame that answers no waiting request.
        /// </summary>
        public event BackGroundMessageReceivedEventHandler BackGroundMessageReceived;

        public event RemoteDisconnectedEventHandler RemoteDisconnected;

        public event IncomingCallEventHandler IncomingCall;

        /// <summary>
        /// The event field is read once into a local before it is tested, so a handler that
        /// unsubscribes between the test and the call cannot cause a null call. Every caller of the
        /// three EventHandler raisers passes null as the EventArgs.
        /// </summary>
        protected virtual void OnServerClosed(EventArgs e)
        {
            EventHandler serverClosed = this.ServerClosed;
            if (serverClosed != null)
            {
                serverClosed(this, e);
            }
        }

        protected virtual void OnResourcesListChanged(EventArgs e)
        {
            EventHandler resourcesListChanged = this.ResourcesListChanged;
            if (resourcesListChanged != null)
            {
                resourcesListChanged(this, e);
            }
        }

        protected virtual void OnResourceStatusChanged(EventArgs e)
        {
            EventHandler resourceStatusChanged = this.ResourceStatusChanged;
            if (resourceStatusChanged != null)
            {
                resourceStatusChanged(this, e);
            }
        }

        /// <summary>
        /// The ?. invocations read the event field once, which has the same effect as the local
        /// copy above. Each call wraps its payload in a new args object.
        /// </summary>
        protected virtual void OnBackGroundMessageReceived(MessageAnswer answer)
        {
            this.BackGroundMessageReceived?.Invoke(this, new BackGroundMessageReceivedEventArgs
            {
                Answer = answer
            });
        }

        protected virtual void OnRemoteDisconnected(CommResource resource)
        {
            this.RemoteDisconnected?.Invoke(this, new CallNotificationEventArgs
            {
                Resource = resource
            });
        }

        protected virtual void OnIncomingCall(CommResource resource)
        {
            this.IncomingCall?.Invoke(this, new CallNotificationEventArgs
            {
                Resource = resource
            });
        }

        /// <summary>
        /// This is the completion of BeginConnect and runs on a thread-pool thread. The socket
        /// arrives as AsyncState because Initialize passes it there. A failed EndConnect is
        /// swallowed, and only socket.Connected decides the outcome.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            Socket socket;
            try
            {
                socket = (Socket)ar.AsyncState;
            }
            catch (Exception)
            {
                socket = null;
            }
            if (socket != null)
            {
                try
                {
                    socket.EndConnect(ar);
                }
                catch (Exception)
                {
                }
                // On success the first receive starts with the CommClient itself as its state,
                // which is what ReadCallback casts AsyncState back to.
                if (socket.Connected)
                {
                    // Resetting the receive clock here keeps PeriodicManagement from probing a
                    // link that has only just opened.
                    locLastRxTime = DateTime.Now;
                    try
                    {
                        socket.BeginReceive(locPartialRxBuffer, 0, 2048, SocketFlags.None, ReadCallback, this);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The event is set on every path, including a failed connect or a missing socket. The
            // WaitOne in Initialize therefore returns once this callback has run.
            if (locConnectDone != null)
            {
                locConnectDone.Set();
            }
        }

        /// <summary>
        /// This static receive completion runs on a thread-pool thread. It appends each chunk to
        /// locRxBuffer and re-arms the receive, and leaves all parsing to the timer tick.
        /// </summary>
        private static void ReadCallback(IAsyncResult ar)
        {
            CommClient commClient;
            try
            {
                commClient = (CommClient)ar.AsyncState;
            }
            catch (Exception)
            {
                commClient = null;
            }
            if (commClient == null)
            {
                return;
            }
            // Teardown sets the socket field to null. A completion that arrives after that stops
            // here and issues no further receive.
            Socket socket = commClient.locServerSocket;
            if (socket == null)
            {
                return;
            }
            int bytesReceived;
            try
            {
                bytesReceived = socket.EndReceive(ar);
            }
            catch (Exception)
            {
                // An EndReceive failure counts as zero bytes, so, like a close, it ends the chain
                // of receives.
                bytesReceived = 0;
            }
            if (bytesReceived > 0)
            {
                commClient.locLastRxTime = DateTime.Now;
                // The pending buffer grows by reallocation. For example, 30 pending bytes and a
                // 20-byte chunk give a 50-byte array with the chunk at offset 30. The copy
                // finishes before the receive below reuses locPartialRxBuffer.
                lock (commClient.locLockingObject)
                {
                    try
                    {
                        if (commClient.locRxBuffer == null)
                        {
                            commClient.locRxBuffer = new byte[bytesReceived];
                            Array.Copy(commClient.locPartialRxBuffer, 0, commClient.locRxBuffer, 0, bytesReceived);
                        }
                        else
                        {
                            byte[] newBuffer = new byte[commClient.locRxBuffer.Length + bytesReceived];
                            Array.Copy(commClient.locRxBuffer, 0, newBuffer, 0, commClient.locRxBuffer.Length);
                            Array.Copy(commClient.locPartialRxBuffer, 0, newBuffer, commClient.locRxBuffer.Length, bytesReceived);
                            commClient.locRxBuffer = newBuffer;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex.Message);
                    }
                }
            }
            // a read of nothing is the server's close
            if (bytesReceived > 0 && commClient.locServerSocket != null && commClient.locServerSocket.Connected)
            {
                try
                {
                    commClient.locServerSocket.BeginReceive(commClient.locPartialRxBuffer, 0, 2048, SocketFlags.None, ReadCallback, commClient);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The constructor only prepares objects. The timer stays disabled and no socket exists
        /// until Initialize runs.
        /// </summary>
        public CommClient()
        {
            locExecutionTimer = new Timer();
            locExecutionTimer.Tick += PeriodicManagement;
            // At this 10 ms period, each tick parses at most one received frame and sends at most
            // one queued message.
            locExecutionTimer.Interval = 10;
            locExecutionTimer.Enabled = false;
            locServerSocket = null;
            locConnectDone = null;
            locClientID = 0u;
            locServerVersion = 0;
            locMessagesToBeSent = new List<ServerMessage>();
            locMessagesWaitingAnswer = new List<ServerMessage>();
            locAvailableResources = new List<CommResource>();
            locUsedResources = new List<CommResource>();
            locLockingObject = new object();
            locPartialRxBuffer = new byte[2048];
            locRxBuffer = null;
            locLastRxTime = DateTime.Now;
            locOwnerForm = null;
            locSettings = null;
            locLanguages = null;
            locConnectForm = new ConnectStatusForm();
            locAbortSendAndWait = false;
            locAbortCallBack = null;
        }

        /// <summary>
        /// Resources are released in order. The timer stops first so no tick runs on half-released
        /// state, the socket is shut down only while still connected, and then the queues and lists
        /// are emptied. Any exception is swallowed so the field reset below always happens.
        /// </summary>
        private void Destructor()
        {
            try
            {
                locExecutionTimer.Enabled = false;
                locExecutionTimer.Tick -= PeriodicManagement;
                locExecutionTimer.Dispose();
                if (locServerSocket != null && locServerSocket.Connected)
                {
                    locServerSocket.Shutdown(SocketShutdown.Both);
                }
                locServerSocket?.Close();
                locServerSocket?.Dispose();
                locConnectForm.Close();
                locMessagesToBeSent.Clear();
                locMessagesWaitingAnswer.Clear();
                locUsedResources.Clear();
                locAvailableResources.Clear();
            }
            catch (Exception)
            {
            }
            // After this reset, SendMessageAndWaitForAnswer returns Error at once because its
            // queue is null. The abort flag set at the end also ends any wait that checks for
            // aborts.
            locExecutionTimer = null;
            locServerSocket = null;
            locConnectForm = null;
            locMessagesToBeSent = null;
            locMessagesWaitingAnswer = null;
            locUsedResources = null;
            locAvailableResources = null;
            locConnectDone = null;
            locLockingObject = null;
            locPartialRxBuffer = null;
            locRxBuffer = null;
            locOwnerForm = null;
            locSettings = null;
            locLanguages = null;
            locClientID = 0u;
            locServerVersion = 0;
            locAbortSendAndWait = true;
            locAbortCallBack = null;
        }

        /// <summary>
        /// This opens the session. It connects to the local server, starting it after an optional
        /// download and install if the first attempt fails. It then starts the timer, sends the
        /// client ID handshake and loads both resource lists. languages must be non-null because
        /// its messages are shown on every path. The method returns whether the socket is connected
        /// at the end.
        /// </summary>
        public bool Initialize(string applicationTitle, Form owner, SpecificSettings settings, Languages languages, checkForAbort callBack)
        {
            // A non-zero client ID means an earlier Initialize completed its handshake. Terminate
            // sets every member to null, so the timer, queues, lists, lock object, receive area
            // and status form are rebuilt here.
            if (locClientID != 0)
            {
                Terminate();
                locExecutionTimer = new Timer();
                locExecutionTimer.Tick += PeriodicManagement;
                locExecutionTimer.Interval = 10;
                locExecutionTimer.Enabled = false;
                locMessagesToBeSent = new List<ServerMessage>();
                locMessagesWaitingAnswer = new List<ServerMessage>();
                locAvailableResources = new List<CommResource>();
                locUsedResources = new List<CommResource>();
                locLockingObject = new object();
                locPartialRxBuffer = new byte[2048];
                locConnectForm = new ConnectStatusForm();
            }
            locOwnerForm = owner;
            locSettings = settings;
            locLanguages = languages;
            locAbortCallBack = callBack;
            // These are cleared before the handshake, so WriteClientID starts from zero and no
            // resource state from an earlier session survives.
            locClientID = 0u;
            locServerVersion = 0;
            locMessagesToBeSent.Clear();
            locMessagesWaitingAnswer.Clear();
            locAvailableResources.Clear();
            locUsedResources.Clear();
            // A progress window is shown over the owner's bounds while connecting. Without an
            // owner it gets a zero location and size.
            ConnectingForm connectingForm = new ConnectingForm();
            if (locOwnerForm != null)
            {
                connectingForm.Owner = locOwnerForm;
                connectingForm.Initialize(locOwnerForm.Location, locOwnerForm.Size);
            }
            else
            {
                connectingForm.Initialize(new Point(0, 0), new Size(0, 0));
            }
            connectingForm.Show();
            connectingForm.Refresh();
            connectingForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "ContactingServer");
            connectingForm.Refresh();
            // This port is used when there is no settings object, and it is otherwise passed to
            // getSetting as the default.
            int tcpPort = 1117;
            if (locSettings != null)
            {
                tcpPort = Convert.ToInt32(locSettings.getSetting(SpecificSettings.BaseElements.Configuration, KEY_SERVER_PORT, tcpPort.ToString()));
            }
            // This is an IPv4 TCP socket to the server on localhost. BeginConnect followed by
            // WaitOne makes the attempt blocking, while ConnectCallback starts the receive chain.
            locServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            locConnectDone = new ManualResetEvent(false);
            try
            {
                locServerSocket.BeginConnect("localhost", tcpPort, ConnectCallback, locServerSocket);
                locConnectDone.WaitOne();
            }
            catch (Exception)
            {
            }
            // No server accepted the connection. The executable is looked for under the 32-bit
            // Program Files folder, in a subfolder named after the required server version.
            if (!locServerSocket.Connected)
            {
                locServerSocket.Close();
                string serverPath = "";
                try
                {
                    serverPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    serverPath += "\\Priveno\\Shared\\FenreMex\\";
                    serverPath += REQUIREDCOMMSERVERVERSION;
                    serverPath += "\\FenreMex.exe";
                }
                catch (Exception)
                {
                }
                // The download is offered only when the executable is missing. If the prompt is
                // declined, the file stays absent, the start below is skipped, and Initialize
                // returns false.
                if (!File.Exists(serverPath) && MessageBox.Show(locLanguages.getMessage("ConnectingForm", "QueryDownloadServer").Replace("%1", REQUIREDCOMMSERVERVERSION), "TalteZa", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DownloadCommServer(connectingForm);
                }
                // The file is checked again because DownloadCommServer may have just installed it.
                if (File.Exists(serverPath))
                {
                    connectingForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "StartingServer");
                    connectingForm.Refresh();
                    try
                    {
                        Process.Start(serverPath);
                        // The new process gets half a second before the first retry.
                        Thread.Sleep(500);
                    }
                    catch (Exception)
                    {
                    }
                    // Each round retries with a fresh socket and event until one connects or more
                    // than 10 s have passed since the start. Each round blocks until its own
                    // attempt ends, so the number of rounds depends on how quickly each refusal
                    // comes back.
                    DateTime startTime = DateTime.Now;
                    
                    DateTime now;
                    TimeSpan delta;
                    
                    do
                    {
                        connectingForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "ContactingServer");
                        connectingForm.Refresh();
                        locServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // The previous event is closed and replaced, so each attempt starts with
                        // an unsignalled event.
                        locConnectDone?.Close();
                        locConnectDone = new ManualResetEvent(false);
                        try
                        {
                            locServerSocket.BeginConnect("localhost", tcpPort, ConnectCallback, locServerSocket);
                            locConnectDone.WaitOne();
                        }
                        catch (Exception)
                        {
                        }
                        if (locServerSocket.Connected)
                        {
                            break;
                        }
                        locServerSocket.Close();
                        now = DateTime.Now;
                        delta = now.Subtract(startTime);
                    } while (!(delta.TotalMilliseconds > 10000.0));
                }
            }
            // The timer starts only now. WriteClientID and the list requests below wait for
            // replies that only the tick can send and match.
            connectingForm.Hide();
            connectingForm.Dispose();
            connectingForm = null;
            if (locExecutionTimer != null)
            {
                locExecutionTimer.Enabled = true;
            }
            // A failed handshake closes the socket, so Initialize then returns false.
            if (locServerSocket.Connected && WriteClientID(applicationTitle, ref locClientID, ref locServerVersion) != ResultCondition.Ok)
            {
                locServerSocket.Close();
            }
            // Both lists are requested even without a connection. Their waits then end at once
            // with ServerClosed, the lists stay empty, and on the next tick, with nothing waiting,
            // the timer stops and ServerClosed is raised.
            GetResourceList(ResourceType.AnyRes);
            GetUsedResourcesList(updateThem: true);
            locAbortSendAndWait = false;
            return locServerSocket.Connected;
        }

        /// <summary>
        /// This finds the newest setup file for the required version by reading the update site's
        /// page for that version as text. The upper-cased body is split at each HREF. Each piece
        /// that holds SETUP_ plus the version within its first ten characters is cut off after
        /// .EXE. The result is empty when the request fails or nothing matches.
        /// </summary>
        private string GetInstallFileName()
        {
            string result = "";
            string response = "";
            string updateUrl = ("http://update.example/FenreMex/");
            if (locSettings != null)
            {
                updateUrl = locSettings.getSetting(SpecificSettings.BaseElements.Configuration, KEY_UPDATE_SITE, updateUrl);
            }
            // The version is appended without a separator, so a configured base address must end
            // with one, as the default does.
            updateUrl += REQUIREDCOMMSERVERVERSION;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(updateUrl);
                httpWebRequest.UserAgent = "Priveno Update";
                httpWebRequest.KeepAlive = false;
                // The timeout is 15 s. Any failure, including an HTTP error status thrown by
                // GetResponse, leaves response empty.
                httpWebRequest.Timeout = 15000;
                httpWebRequest.Method = "GET";
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebRequest.HaveResponse && httpWebResponse != null)
                {
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(streamReader.ReadToEnd());
                    // Upper-casing makes the HREF, SETUP_ and .EXE searches case-insensitive, so
                    // the returned file name is upper-case too.
                    response = stringBuilder.ToString().ToUpper();
                    stringBuilder.Clear();
                    streamReader.Close();
                    streamReader.Dispose();
                    httpWebResponse.Close();
                    httpWebResponse.Dispose();
                }
            }
            catch (Exception)
            {
            }
            if (response.Contains("HREF"))
            {
                string[] lines = response.Split(new string[1] { "HREF" }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length != 0)
                {
                    string searchPattern = SETUPFILE + REQUIREDCOMMSERVERVERSION;
                    List<string> matches = new List<string>();
                    for (ushort i = 0; i < lines.Length; i++)
                    {
                        // For example, a piece starting ="SETUP_1.0.12.EXE"> has the pattern at
                        // index 2 and yields SETUP_1.0.12.EXE. A pattern found ten or more
                        // characters into a piece is skipped.
                        int indexFound = lines[i].IndexOf(searchPattern);
                        if (indexFound >= 0 && indexFound < 10)
                        {
                            string setup = lines[i].Substring(indexFound);
                            int indexOfExt = setup.IndexOf(SETUPFILEEXT);
                            if (indexOfExt >= 0)
                            {
                                setup = setup.Substring(0, indexOfExt + SETUPFILEEXT.Length);
                                matches.Add(setup);
                            }
                        }
                    }
                    if (matches.Count > 0)
                    {
                        // Matches are ordered by their parsed version, not as text, so the last
                        // entry is the newest. For example, 1.0.10 sorts after 1.0.9.
                        matches.Sort((first, second) => SetupVersion(first).CompareTo(SetupVersion(second)));
                        result = matches[matches.Count - 1];
                    }
                }
            }
            return result;
        }

        /// <summary>the version in the name of a setup file: build 10 comes after build 9</summary>
        private static Version SetupVersion(string setupFileName)
        {
            // For example, SETUP_1.0.12.EXE becomes 1.0.12 and parses to version 1.0.12. A name
            // that does not parse gives version 0.0 and sorts first.
            Version version;
            Version.TryParse(setupFileName.Replace(SETUPFILE, "").Replace(SETUPFILEEXT, ""), out version);
            return version ?? new Version();
        }

        /// <summary>
        /// This downloads the setup file named by GetInstallFileName into a Temp folder under the
        /// program's common data folder, runs it, and waits for it to exit. It then deletes the
        /// folder. Every step swallows its own failure, so Initialize learns the result only
        /// through its File.Exists check.
        /// </summary>
        private void DownloadCommServer(ConnectingForm ConnectForm)
        {
            ConnectForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "DownloadingServer");
            ConnectForm.Refresh();
            // The wait cursor is set on the UI thread, which stays blocked for the whole download
            // and install.
            Cursor.Current = Cursors.WaitCursor;
            string installFileName = GetInstallFileName();
            string remoteFilePath = ("http://update.example/FenreMex/");
            if (locSettings != null)
            {
                remoteFilePath = locSettings.getSetting(SpecificSettings.BaseElements.Configuration, KEY_UPDATE_SITE, remoteFilePath);
            }
            // This uses the same base address and version folder as GetInstallFileName, with the
            // file name after a slash. An empty name leaves no file to fetch, so the download
            // throws and the exception is swallowed.
            remoteFilePath = remoteFilePath + REQUIREDCOMMSERVERVERSION + "/" + installFileName;
            string folder = new SpecialFolders("Priveno", "BoardPrg4").commonFolder;
            folder += "\\Temp";
            string localFileName = folder;
            localFileName = localFileName + "\\" + installFileName;
            // The folder is wiped first so no file from an earlier run remains in it. A missing
            // folder throws here and is ignored.
            try
            {
                Directory.Delete(folder, recursive: true);
            }
            catch (Exception)
            {
            }
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception)
            {
            }
            try
            {
                WebClient webClient = new WebClient();
                // A null proxy makes the request go direct instead of through the system proxy.
                webClient.Proxy = null;
                string proxyUserName = "";
                string proxyPassword = "";
                webClient.Credentials = new NetworkCredential(proxyUserName, proxyPassword);
                webClient.DownloadFile(remoteFilePath, localFileName);
                ConnectForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "InstallingServer");
                ConnectForm.Refresh();
                // The call blocks until the installer process exits, so the File.Exists check in
                // Initialize sees the installed server.
                Process.Start(localFileName).WaitForExit();
            }
            catch (Exception)
            {
            }
            // The downloaded setup is removed once the installer has exited or failed to start.
            try
            {
                Directory.Delete(folder, recursive: true);
            }
            catch (Exception)
            {
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// After teardown, requests return Error at once because the send queue is null.
        /// </summary>
        public void Terminate()
        {
            Destructor();
        }

        /// <summary>
        /// SendMessageAndWaitForAnswer reads this only when its checkAbort is true. Initialize
        /// clears it and teardown sets it.
        /// </summary>
        public bool abortSendAndWait
        {
            get
            {
                return locAbortSendAndWait;
            }
            set
            {
                locAbortSendAndWait = value;
            }
        }

        /// <summary>
        /// With updateThem, the server is asked for this client's resource status, and the tick
        /// merges the reply into locUsedResources before the wait ends. The live list itself is
        /// returned, so callers see later merges. A failed request returns the list unchanged.
        /// </summary>
        public List<CommResource> GetUsedResourcesList(bool updateThem)
        {
            if (updateThem)
            {
                ServerMessage serverMessage = ServerProtocol.Create_C_GET_MY_RES_STATUS();
                SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            }
            return locUsedResources;
        }

        public Form GetOwnerForm()
        {
            return locOwnerForm;
        }

        public SpecificSettings GetSettings()
        {
            return locSettings;
        }

        /// <summary>
        /// This is the handshake. It sends WRITE_ID with 1, and if the reply is NACK it sends
        /// WRITE_ID again with 0. A CLIENT_ID reply fills the client ID and server version through
        /// the ref parameters; any other reply gives Error.
        /// </summary>
        private ResultCondition WriteClientID(string clientName, ref uint clientID, ref byte serverVersion)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_WRITE_ID(clientName, 1);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                // Byte 4 of every frame is the opcode. Bytes 0–1 hold the size and bytes 2–3 the
                // message ID, both low byte first.
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] == ProtocolOpcodes.OP_S_NACK)
                {
                    serverMessage = ServerProtocol.Create_C_WRITE_ID(clientName, 0);
                    resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
                    if (resultCondition != ResultCondition.Ok)
                    {
                        return resultCondition;
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // This reads the second reply when the first was NACK, and the first reply
                // otherwise.
                switch ((ProtocolOpcodes)serverMessage.ReceivedData[4])
                {
                case ProtocolOpcodes.OP_S_CLIENT_ID:
                    clientID = ServerProtocol.Elab_S_CLIENT_ID(serverMessage, out serverVersion);
                    // A reported 255 is stored as version 0, the same value as before any
                    // handshake.
                    if (serverVersion == byte.MaxValue)
                    {
                        serverVersion = 0;
                    }
                    break;
                default:
                    resultCondition = ResultCondition.Error;
                    break;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        /// <summary>
        /// This asks the server for resources of the given types. The reply carries the request's
        /// own opcode, and the tick has already merged it into locAvailableResources, so only the
        /// opcode is checked here. Resources missing from the reply are dropped from the cache
        /// unless still in use, so a narrower type filter also narrows availableResourceList.
        /// </summary>
        public ResultCondition GetResourceList(ResourceType selectableResourceTypes)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_GET_RES_LIST(selectableResourceTypes);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_C_GET_RES_LIST)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        /// <summary>
        /// This returns the same list instance the merges update, not a copy.
        /// </summary>
        public List<CommResource> availableResourceList
        {
            get
            {
                return locAvailableResources;
            }
        }

        /// <summary>
        /// The list is refreshed for the given types, and then the selection dialog opens with the
        /// stored resource name. The name the dialog returns by ref is stored only when its result
        /// is Ok.
        /// </summary>
        public ResultCondition ShowSelectCommResource(uint windowHandle, ResourceType selectableResourceTypes)
        {
            ResultCondition resultCondition = ResultCondition.Ok;
            resultCondition = GetResourceList(selectableResourceTypes);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            string selectedResource = "";
            if (locSettings != null)
            {
                selectedResource = locSettings.getSetting(SpecificSettings.BaseElements.UserData, KEY_SELECTED_RESOURCE, selectedResource);
            }
            resultCondition = SelectCommResourceForm.execute(locSettings, locLanguages, this, windowHandle, locAvailableResources, ref selectedResource);
            if (resultCondition == ResultCondition.Ok && locSettings != null)
            {
                locSettings.setSetting(SpecificSettings.BaseElements.UserData, KEY_SELECTED_RESOURCE, selectedResource);
            }
            return resultCondition;
        }

        /// <summary>
        /// The full list is refreshed, and the stored name is then looked up by Name alone, taking
        /// the first match. The result is null when the refresh fails or the name is not in the
        /// list.
        /// </summary>
        public CommResource GetSelectedResource()
        {
            CommResource result = null;
            if (GetResourceList(ResourceType.AnyRes) != ResultCondition.Ok)
            {
                return result;
            }
            string selectedResource = "";
            if (locSettings != null)
            {
                selectedResource = locSettings.getSetting(SpecificSettings.BaseElements.UserData, KEY_SELECTED_RESOURCE, selectedResource);
            }
            if (locAvailableResources != null)
            {
                foreach (CommResource locAvailableResource in locAvailableResources)
                {
                    if (locAvailableResource.Name == selectedResource)
                    {
                        result = locAvailableResource;
                        break;
                    }
                }
            }
            if (result != null)
            {
                // The match is the cached list entry itself, so both configurations are written
                // into that entry. Both are read from the same per-name setting.
                result.CallerConfig = GetCommResourceConfig(result.TypeOfRes, result.Name);
                result.ListenerConfig = GetCommResourceConfig(result.TypeOfRes, result.Name);
            }
            return result;
        }

        public void SetSelectedResource(CommResource selectedResource)
        {
            if (locSettings != null)
            {
                if (selectedResource != null)
                {
                    locSettings.setSetting(SpecificSettings.BaseElements.UserData, KEY_SELECTED_RESOURCE, selectedResource.Name);
                }
                else
                {
                    locSettings.setSetting(SpecificSettings.BaseElements.UserData, KEY_SELECTED_RESOURCE, "");
                }
            }
        }

        /// <summary>
        /// This returns the stored setting for the resource when settings exist, otherwise the
        /// default, which is 9600,8,N,1 for serial ports.
        /// </summary>
        public string GetCommResourceConfig(ResourceType resourceType, string resourceName)
        {
            string resourceConfig = "";
            if (resourceType == ResourceType.SerialPort)
            {
                resourceConfig = "9600,8,N,1";
            }
            // For example, a resource named COM 1 is stored under Comm_ResConfig_COM_x0020_1,
            // because EncodeLocalName escapes the blank as _x0020_.
            if (locSettings != null)
            {
                resourceConfig = locSettings.getSetting(SpecificSettings.BaseElements.UserData, KEY_RES_CONFIG + System.Xml.XmlConvert.EncodeLocalName(resourceName), resourceConfig); // the name as a settings element: a modem's name has blanks, a port's slashes
            }
            return resourceConfig;
        }

        /// <summary>
        /// This writes under the same encoded key that GetCommResourceConfig reads. resourceType is
        /// not part of the key, so resources of different types with the same name share one
        /// setting.
        /// </summary>
        public void SetCommResourceConfig(ResourceType resourceType, string resourceName, string resourceConfig)
        {
            if (locSettings != null)
            {
                locSettings.setSetting(SpecificSettings.BaseElements.UserData, KEY_RES_CONFIG + System.Xml.XmlConvert.EncodeLocalName(resourceName), resourceConfig);
            }
        }

        /// <summary>
        /// The window handle, resource and current config are sent to the server. An
        /// OP_C_SHOW_RES_CONFIG reply's CallerConfig replaces resourceConfig. On any other outcome
        /// resourceConfig keeps its input value, and nothing is saved to settings here.
        /// </summary>
        public ResultCondition ConfigureTheResource(uint windowHandle, ResourceType resourceType, string resourceName, ref string resourceConfig)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_SHOW_RES_CONFIG(windowHandle, resourceType, resourceName, resourceConfig);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                switch ((ProtocolOpcodes)serverMessage.ReceivedData[4])
                {
                case ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:
                    resourceConfig = ServerProtocol.Elab_S_RES_CONFIG(serverMessage).CallerConfig;
                    break;
                default:
                    resultCondition = ResultCondition.Error;
                    break;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        /// <summary>
        /// This returns Error when no resource is selected. Otherwise the address dialog runs for
        /// the selected resource, and its result and every ref value pass straight through.
        /// </summary>
        public ResultCondition ShowSelectAddress(bool showResConfigButton, ref ushort timeoutMs, ref ushort delayMs, ref byte busAddress, ref string phoneNumber, ref IpAddressType ipType, ref string ipAddress, ref ushort tcpPort)
        {
            ResultCondition result = ResultCondition.Error;
            CommResource selectedResource = GetSelectedResource();
            if (selectedResource == null)
            {
                return result;
            }
            return SelectAddressForm.execute(showResConfigButton, locOwnerForm, locSettings, locLanguages, this, selectedResource, ref timeoutMs, ref delayMs, ref busAddress, ref phoneNumber, ref ipType, ref ipAddress, ref tcpPort);
        }

        /// <summary>
        /// The form is re-initialised on every show. It is created once per session and hidden, not
        /// closed, between uses.
        /// </summary>
        public void showConnectStatusForm(bool showAbort)
        {
            locConnectForm.Initialize(locSettings, locLanguages, this, showAbort);
            locConnectForm.Show();
        }

        /// <summary>
        /// This refreshes the form's list and returns whether the form's cancel was requested.
        /// </summary>
        public bool updateConnectStatusForm()
        {
            locConnectForm.UpdateList();
            return locConnectForm.locCancelRequested;
        }

        public void hideConnectStatusForm()
        {
            locConnectForm.Hide();
        }

        /// <summary>
        /// This sends the same CONNECT request as Connect. The server answers with a status frame,
        /// which the tick merges into locUsedResources before releasing the wait, so the loop below
        /// reads the fresh CallerHardwareID. hardwareID changes only when the resource is found
        /// with LastError None.
        /// </summary>
        public ResultCondition Answer(CommResource resource, ushort delayMs, ref uint hardwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_CONNECT(resource, delayMs);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            try
            {
                // A failed wait is not returned early. Any reply other than a status frame,
                // including the closed marker PeriodicManagement writes, turns the result into
                // Error.
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            if (resultCondition == ResultCondition.Ok)
            {
                foreach (CommResource locUsedResource in locUsedResources)
                {
                    // Resources are matched by type and Name here, not by unique name.
                    if (locUsedResource.TypeOfRes == resource.TypeOfRes && locUsedResource.Name == resource.Name)
                    {
                        if (locUsedResource.LastError == ResourceError.None)
                        {
                            hardwareID = locUsedResource.CallerHardwareID;
                        }
                        break;
                    }
                }
            }
            return resultCondition;
        }

        /// <summary>
        /// Request and reply handling match Answer: a CONNECT request, a status reply merged by the
        /// tick, then the CallerHardwareID of the matching used resource when its LastError is
        /// None.
        /// </summary>
        public ResultCondition Connect(CommResource resource, ushort delayMs, ref uint hardwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_CONNECT(resource, delayMs);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            if (resultCondition == ResultCondition.Ok)
            {
                foreach (CommResource locUsedResource in locUsedResources)
                {
                    if (locUsedResource.TypeOfRes == resource.TypeOfRes && locUsedResource.Name == resource.Name)
                    {
                        if (locUsedResource.LastError == ResourceError.None)
                        {
                            hardwareID = locUsedResource.CallerHardwareID;
                        }
                        break;
                    }
                }
            }
            return resultCondition;
        }

        /// <summary>
        /// Success means the server replied with a status frame, which the tick has already merged
        /// into locUsedResources.
        /// </summary>
        public ResultCondition Disconnect(CommResource resource, uint hardwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_DISCONNECT(resource, hardwareID);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        /// <summary>
        /// This sends OPEN_LISTEN for the resource. From the merged status reply it takes
        /// ListenerHardwareID of the matching used resource, with no LastError check.
        /// </summary>
        public ResultCondition OpenForIncomingCalls(CommResource resource, ref uint hardwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_OPEN_LISTEN(resource);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            if (resultCondition == ResultCondition.Ok)
            {
                foreach (CommResource locUsedResource in locUsedResources)
                {
                    if (locUsedResource.TypeOfRes == resource.TypeOfRes && locUsedResource.Name == resource.Name)
                    {
                        hardwareID = locUsedResource.ListenerHardwareID;
                        break;
                    }
                }
            }
            return resultCondition;
        }

        /// <summary>
        /// As with Disconnect, only a status-frame reply counts as success, and a failed wait is
        /// not returned early.
        /// </summary>
        public ResultCondition CloseForIncomingCalls(CommResource resource, uint hardwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_CLOSE_LISTEN(resource, hardwareID);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        /// <summary>
        /// softwareID is preset to uint.MaxValue, so it keeps that value on every failure. On an
        /// OP_C_OPEN_LINK reply it is parsed from the frame.
        /// </summary>
        public ResultCondition AddLink(uint hardwareID, ref uint softwareID)
        {
            softwareID = uint.MaxValue;
            ServerMessage serverMessage = ServerProtocol.Create_C_OPEN_LINK(hardwareID);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                switch ((ProtocolOpcodes)serverMessage.ReceivedData[4])
                {
                case ProtocolOpcodes.OP_C_OPEN_LINK:
                    softwareID = ServerProtocol.Elab_S_LINK_OPENED(serverMessage, ref hardwareID);
                    break;
                default:
                    resultCondition = ResultCondition.Error;
                    break;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        /// <summary>
        /// This method and the three background-message calls below return a failed wait unchanged.
        /// Otherwise each one requires a plain ACK reply.
        /// </summary>
        public ResultCondition RemoveLink(uint hardwareID, uint softwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_CLOSE_LINK(hardwareID, softwareID);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_S_ACK)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        public ResultCondition RemoveBackGroundMessage(uint hardwareID, uint softwareID, uint messageID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_REMOVE_MESSAGE(hardwareID, softwareID, messageID);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_S_ACK)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        public ResultCondition SuspendBackGroundMessage(uint hardwareID, uint softwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_SUSPEND_BACKGROUND_MESSAGES(hardwareID, softwareID);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_S_ACK)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        public ResultCondition RestoreBackGroundMessage(uint hardwareID, uint softwareID)
        {
            ServerMessage serverMessage = ServerProtocol.Create_C_RESTORE_BACKGROUND_MESSAGES(hardwareID, softwareID);
            ResultCondition resultCondition = SendMessageAndWaitForAnswer(serverMessage, checkAbort: false);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            try
            {
                if ((ProtocolOpcodes)serverMessage.ReceivedData[4] != ProtocolOpcodes.OP_S_ACK)
                {
                    resultCondition = ResultCondition.Error;
                }
            }
            catch (Exception)
            {
                resultCondition = ResultCondition.Error;
            }
            return resultCondition;
        }

        /// <summary>
        /// This timer tick is one step of the protocol engine. It checks that the server is alive,
        /// parses at most one received frame, then sends at most one queued message. When the
        /// server is dead it answers every pending request with a closed marker instead, and on a
        /// later tick stops the timer and raises ServerClosed.
        /// </summary>
        private void PeriodicManagement(object sender, System.EventArgs e)
        {
            bool serverIsAlive = false;
            if (locServerSocket != null && locServerSocket.Connected)
            {
                serverIsAlive = true;
                DateTime now = DateTime.Now;
                TimeSpan sinceLastRx = now.Subtract(locLastRxTime);
                // The clock is reset before the probe, so a quiet but live link costs one probe
                // per second.
                if (sinceLastRx.TotalMilliseconds > 1000.0)
                {
                    locLastRxTime = DateTime.Now;
                    try
                    {
                        // closed only if still readable with nothing to read: the pending BeginReceive may take the bytes between Poll and Available
                        serverIsAlive = !locServerSocket.Poll(1, SelectMode.SelectRead) || locServerSocket.Available != 0 || !locServerSocket.Poll(1, SelectMode.SelectRead);
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            // When the server is dead, queued requests that expect an answer join the waiting list
            // so they are answered below. Queued messages without NeedImmediateAnswer are
            // discarded.
            if (!serverIsAlive)
            {
                if (locMessagesToBeSent != null)
                {
                    while (locMessagesToBeSent.Count > 0)
                    {
                        ServerMessage serverMessage = locMessagesToBeSent[0];
                        locMessagesToBeSent.RemoveAt(0);
                        if (serverMessage.NeedImmediateAnswer && locMessagesWaitingAnswer != null)
                        {
                            locMessagesWaitingAnswer.Add(serverMessage);
                        }
                    }
                }
                if (locMessagesWaitingAnswer != null && locMessagesWaitingAnswer.Count > 0)
                {
                    // A frame with opcode OP_C_WRITE_ID acts as the closed marker; FormattedMsg
                    // labels it OP_S_CLOSED from the server side. Copying it into each waiting
                    // message makes ReceiveDataSize non-zero, which releases every
                    // SendMessageAndWaitForAnswer loop. Their callers then meet an unexpected
                    // opcode.
                    ServerMessage serverClosedAnswer = ServerProtocol.CreateMessage(ProtocolOpcodes.OP_C_WRITE_ID, null);
                    foreach (ServerMessage waitingMessage in locMessagesWaitingAnswer)
                    {
                        Array.Copy(serverClosedAnswer.SentData, 0, waitingMessage.ReceivedData, 0, serverClosedAnswer.SentData.Length);
                        waitingMessage.ReceiveDataSize = serverClosedAnswer.SentDataSize;
                    }
                    locMessagesWaitingAnswer.Clear();
                }
                else
                {
                    // This branch is reached only when nothing is waiting, so ServerClosed fires
                    // after every pending wait has been released. The timer stays off until
                    // Initialize enables it again.
                    locExecutionTimer.Enabled = false;
                    OnServerClosed(null);
                }
                return;
            }
            else
            {
                try
                {
                    lock (locLockingObject)
                    {
                        // A frame is a 2-byte size counting the whole frame, a 2-byte message ID,
                        // a 1-byte opcode, the fields, then a 2-byte checksum, all values low byte
                        // first. If fewer bytes are pending than the declared size, the frame is
                        // incomplete and is left for a later tick.
                        if (locRxBuffer != null && locRxBuffer.Length >= 2)
                        {
                            // For example, first bytes 0x0A 0x00 give a size of 10. The checksum
                            // is then read from bytes 8 and 9 and computed over bytes 0 to 7.
                            ushort protocolMsgSize = (ushort)(locRxBuffer[1] * 256 + locRxBuffer[0]);
                            if (locRxBuffer.Length >= protocolMsgSize)
                            {
                                ushort protocolCksum = (ushort)(locRxBuffer[protocolMsgSize - 1] * 256 + locRxBuffer[protocolMsgSize - 2]);
                                ushort calculatedCksum = ServerProtocol.CalcCksum(locRxBuffer, (ushort)(protocolMsgSize - 2));
                                // On a checksum mismatch the whole pending buffer is dropped,
                                // including bytes of any frames after it. Parsing restarts with
                                // the next bytes received.
                                if (protocolCksum != calculatedCksum)
                                {
                                    locRxBuffer = null;
                                }
                                else
                                {
                                    // The frame is copied into a 2048-byte buffer and the rest is
                                    // kept. With 12 pending bytes and a size of 10, the last 2
                                    // bytes stay in locRxBuffer as the start of the next frame. A
                                    // declared size above 2048 makes this copy throw; the outer
                                    // catch swallows it and locRxBuffer stays as it was.
                                    byte[] messageBuffer = new byte[2048];
                                    Array.Copy(locRxBuffer, 0, messageBuffer, 0, protocolMsgSize);
                                    byte[] workingBuffer = new byte[locRxBuffer.Length - protocolMsgSize];
                                    Array.Copy(locRxBuffer, protocolMsgSize, workingBuffer, 0, locRxBuffer.Length - protocolMsgSize);
                                    locRxBuffer = workingBuffer;
                                    // Message ID 0xFFFF (ushort.MaxValue) marks a frame that
                                    // answers no request. Such frames only feed the status and
                                    // list merges below.
                                    ushort messageID = (ushort)(messageBuffer[3] * 256 + messageBuffer[2]);
                                    ProtocolOpcodes opcode = (ProtocolOpcodes)messageBuffer[4];
                                    // Opcodes outside this list are consumed from the buffer and
                                    // ignored. Replies reuse the request's opcode, which is why
                                    // client opcodes appear here.
                                    switch (opcode)
                                    {
                                    case ProtocolOpcodes.OP_S_ACK:
                                    case ProtocolOpcodes.OP_S_NACK:
                                    case ProtocolOpcodes.OP_S_CLIENT_ID:
                                    case ProtocolOpcodes.OP_C_GET_RES_LIST:
                                    case ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:
                                    case ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:
                                    case ProtocolOpcodes.OP_C_OPEN_LINK:
                                    case ProtocolOpcodes.OP_C_ADD_MESSAGE:
                                    case ProtocolOpcodes.OP_C_REMOVE_MESSAGE:
                                        {
                                            // Status and list frames are merged into the caches,
                                            // with events, before any waiting request is matched.
                                            // A caller released by this frame therefore already
                                            // finds the lists updated, whether the frame answers a
                                            // request or arrives unsolicited.
                                            if (opcode == ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                                            {
                                                ServerMessage resStatusMessage = new ServerMessage();
                                                Array.Copy(messageBuffer, 0, resStatusMessage.ReceivedData, 0, protocolMsgSize);
                                                resStatusMessage.ReceiveDataSize = protocolMsgSize;
                                                UpdateResourcesStatus(resStatusMessage, CanRaiseEvent: true);
                                            }
                                            if (opcode == ProtocolOpcodes.OP_C_GET_RES_LIST)
                                            {
                                                ServerMessage resListMessage = new ServerMessage();
                                                Array.Copy(messageBuffer, 0, resListMessage.ReceivedData, 0, protocolMsgSize);
                                                resListMessage.ReceiveDataSize = protocolMsgSize;
                                                UpdateResourcesList(resListMessage, CanRaiseEvent: true);
                                            }
                                            if (messageID != ushort.MaxValue)
                                            {
                                                bool messageFound = false;
                                                if (locMessagesWaitingAnswer != null)
                                                {
                                                    // Removing inside the foreach is allowed here only
                                                    // because the loop breaks right after it.
                                                    foreach (ServerMessage waitingMessage in locMessagesWaitingAnswer)
                                                    {
                                                        if (waitingMessage.MessageID == messageID)
                                                        {
                                                            Array.Copy(messageBuffer, 0, waitingMessage.ReceivedData, 0, protocolMsgSize);
                                                            waitingMessage.ReceiveDataSize = protocolMsgSize;
                                                            locMessagesWaitingAnswer.Remove(waitingMessage);
                                                            messageFound = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                // An OP_C_REMOVE_MESSAGE frame that answers no
                                                // waiting request is a background message
                                                // (FormattedMsg labels it OP_S_MESSAGE). It is
                                                // raised as BackGroundMessageReceived on the UI
                                                // thread.
                                                if (!messageFound && opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
                                                {
                                                    ServerMessage backgroundMessage = new ServerMessage();
                                                    Array.Copy(messageBuffer, 0, backgroundMessage.ReceivedData, 0, protocolMsgSize);
                                                    backgroundMessage.ReceiveDataSize = protocolMsgSize;
                                                    MessageAnswer answer = ServerProtocol.Elab_S_MESSAGE(backgroundMessage);
                                                    OnBackGroundMessageReceived(answer);
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Only one message is sent per tick, oldest first. A failed Send is swallowed; the
            // request stays in the waiting list, and its caller's wait ends by timeout or through
            // the server-closed path.
            if (locMessagesToBeSent == null || locMessagesToBeSent.Count <= 0)
            {
                return;
            }
            ServerMessage messageToSend = locMessagesToBeSent[0];
            locMessagesToBeSent.RemoveAt(0);
            if (messageToSend.NeedImmediateAnswer && locMessagesWaitingAnswer != null)
            {
                locMessagesWaitingAnswer.Add(messageToSend);
            }
            if (locServerSocket != null)
            {
                try
                {
                    locServerSocket.Send(messageToSend.SentData, messageToSend.SentDataSize, SocketFlags.None);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// This queues message and blocks the caller, pumping Windows messages every 10 ms so the
        /// timer tick can send the message and match its reply. The wait ends on a reply
        /// (ReceiveDataSize &gt; 0), after more than 10 s, when the socket is gone or disconnected,
        /// or, with checkAbort, on abortSendAndWait or a true abort callback. The result is Ok for
        /// a reply on a connected socket, ServerClosed for a disconnected one, and Error otherwise.
        /// </summary>
        public ResultCondition SendMessageAndWaitForAnswer(ServerMessage message, bool checkAbort)
        {
            ResultCondition resultCondition = ResultCondition.Error;
            DateTime now = DateTime.Now;
            
            if (message != null)
            {
                // This flag makes the tick move the message into the waiting list when it sends
                // it.
                message.NeedImmediateAnswer = true;
                if (locMessagesToBeSent != null)
                {
                    locMessagesToBeSent.Add(message);
                    
                    while (true)
                    {
                        // DoEvents also lets other UI events run during the wait, so handlers may
                        // re-enter this class while a request is pending.
                        Application.DoEvents();
                        if (checkAbort && (locAbortSendAndWait || (locAbortCallBack != null && locAbortCallBack.Invoke())) || message.ReceiveDataSize > 0)
                        {
                            break;
                        }
                        // A request that times out stays in the waiting list. A late reply with
                        // its ID still fills it and removes it there.
                        if ((DateTime.Now - now).TotalSeconds > 10.0 || locServerSocket == null || !locServerSocket.Connected)
                        {
                            break;
                        }
                        Thread.Sleep(10);
                    }
                    // A connected socket with no reply, after a timeout or abort, keeps the
                    // initial Error. The closed marker also sets ReceiveDataSize, so if Connected
                    // is still true that case returns Ok, and the callers' opcode checks turn it
                    // into Error.
                    if (locServerSocket != null)
                    {
                        if (!locServerSocket.Connected)
                        {
                            resultCondition = ResultCondition.ServerClosed;
                        }
                        else if (message.ReceiveDataSize != 0)
                        {
                            resultCondition = ResultCondition.Ok;
                        }
                    }
                }
            }
            return resultCondition;
        }

        /// <summary>
        /// This merges a status frame into locUsedResources by unique name. Existing entries are
        /// updated in place, so references held elsewhere stay current. New entries are appended,
        /// and entries absent from the frame are removed. A null message therefore removes every
        /// entry. Only additions, removals and Status changes count as a modification.
        /// </summary>
        private void UpdateResourcesStatus(ServerMessage message, bool CanRaiseEvent)
        {
            bool hasBeenModified = false;
            List<CommResource> newRes;
            if (message == null)
            {
                newRes = new List<CommResource>();
            }
            else
            {
                newRes = ServerProtocol.Elab_S_MY_RES_STATUS(message);
            }
            foreach (CommResource newResource in newRes)
            {
                string uniqueName = newResource.GetUniqueName();
                bool alreadyPresent = false;
                if (locUsedResources != null)
                {
                    foreach (CommResource locUsedResource in locUsedResources)
                    {
                        if (locUsedResource.GetUniqueName() == uniqueName)
                        {
                            // A Status change sets the flag; changes to IDs, configs or parameters
                            // alone do not.
                            if (locUsedResource.Status != newResource.Status)
                            {
                                hasBeenModified = true;
                            }
                            locUsedResource.Status = newResource.Status;
                            locUsedResource.LastError = newResource.LastError;
                            locUsedResource.CallerHardwareID = newResource.CallerHardwareID;
                            locUsedResource.CallerConfig = newResource.CallerConfig;
                            locUsedResource.CallerParameters = newResource.CallerParameters;
                            locUsedResource.ListenerHardwareID = newResource.ListenerHardwareID;
                            locUsedResource.ListenerConfig = newResource.ListenerConfig;
                            locUsedResource.ListenerParameters = newResource.ListenerParameters;
                            locUsedResource.RemoteCaller = newResource.RemoteCaller;
                            alreadyPresent = true;
                            break;
                        }
                    }
                }
                if (!alreadyPresent && locUsedResources != null)
                {
                    locUsedResources.Add(newResource);
                    hasBeenModified = true;
                }
            }
            bool retryRemoving = true;
            while (retryRemoving)
            {
                retryRemoving = false;
                if (locUsedResources == null)
                {
                    continue;
                }
                // A removal invalidates the foreach enumerator, so the scan restarts after each
                // one and ends when a full pass removes nothing. For example, three entries with
                // two of them missing from the frame take three passes.
                foreach (CommResource usedResource in locUsedResources)
                {
                    string usedResUniqueName = usedResource.GetUniqueName();
                    bool stillListed = false;
                    foreach (CommResource newResource in newRes)
                    {
                        string newResUniqueName = newResource.GetUniqueName();
                        if (usedResUniqueName == newResUniqueName)
                        {
                            stillListed = true;
                            break;
                        }
                    }
                    if (stillListed)
                    {
                        continue;
                    }
                    locUsedResources.Remove(usedResource);
                    hasBeenModified = true;
                    retryRemoving = true;
                    break;
                }
            }
            // Events are raised only when something changed and the caller allows them. Every used
            // resource with RemoteDisconnected or RemoteConnected status is then reported, not
            // just the ones that changed, so a handler can see the same resource again on later
            // updates.
            if (!(hasBeenModified & CanRaiseEvent))
            {
                return;
            }
            OnResourceStatusChanged(null);
            if (locUsedResources == null)
            {
                return;
            }
            foreach (CommResource usedResource in locUsedResources)
            {
                if (usedResource.Status == ResourceStatus.RemoteDisconnected)
                {
                    OnRemoteDisconnected(usedResource);
                }
                if (usedResource.Status == ResourceStatus.RemoteConnected)
                {
                    OnIncomingCall(usedResource);
                }
            }
        }

        /// <summary>
        /// This merges a resource list frame into locAvailableResources by unique name. Only an
        /// added entry, a changed Description or a removal counts as a modification. An entry
        /// missing from the frame is kept while it is still in locUsedResources.
        /// </summary>
        private void UpdateResourcesList(ServerMessage message, bool CanRaiseEvent)
        {
            bool hasBeenModified = false;
            List<CommResource> newRes;
            if (message == null)
            {
                newRes = new List<CommResource>();
            }
            else
            {
                newRes = ServerProtocol.Elab_S_RES_LIST(message, locServerVersion);
            }
            if (locAvailableResources != null)
            {
                foreach (CommResource newResource in newRes)
                {
                    string uniqueName = newResource.GetUniqueName();
                    bool alreadyPresent = false;
                    foreach (CommResource locAvailableResource in locAvailableResources)
                    {
                        if (locAvailableResource.GetUniqueName() == uniqueName)
                        {
                            // Only the Description of a known resource is refreshed; its other
                            // fields keep the values it had when first added.
                            if (!locAvailableResource.Description.Equals(newResource.Description))
                            {
                                locAvailableResource.Description = newResource.Description;
                                hasBeenModified = true;
                            }
                            alreadyPresent = true;
                            break;
                        }
                    }
                    if (!alreadyPresent)
                    {
                        locAvailableResources.Add(newResource);
                        hasBeenModified = true;
                    }
                }
                // This uses the same restart-after-removal scan as UpdateResourcesStatus, with the
                // extra rule that resources still in use are kept.
                bool retryRemoving = true;
                while (retryRemoving)
                {
                    retryRemoving = false;
                    foreach (CommResource availableResource in locAvailableResources)
                    {
                        string availableResUniqueName = availableResource.GetUniqueName();
                        bool stillNeeded = false;
                        foreach (CommResource newResource in newRes)
                        {
                            string newResUniqueName = newResource.GetUniqueName();
                            if (availableResUniqueName == newResUniqueName)
                            {
                                stillNeeded = true;
                                break;
                            }
                        }
                        if (!stillNeeded && locUsedResources != null)
                        {
                            foreach (CommResource locUsedResource in locUsedResources)
                            {
                                string usedResUniqueName = locUsedResource.GetUniqueName();
                                if (availableResUniqueName == usedResUniqueName)
                                {
                                    stillNeeded = true;
                                    break;
                                }
                            }
                        }
                        if (stillNeeded)
                        {
                            continue;
                        }
                        locAvailableResources.Remove(availableResource);
                        hasBeenModified = true;
                        retryRemoving = true;
                        break;
                    }
                }
            }
            if (!(hasBeenModified & CanRaiseEvent))
            {
                return;
            }
            // Sorting happens only together with the event, so a change merged with CanRaiseEvent
            // false leaves the list unsorted.
            locAvailableResources.Sort(new CommResourceComparer());
            OnResourcesListChanged(null);
        }

        /// <summary>
        /// This renders one frame as a log line. The line holds the date and time and the opcode's
        /// name as seen from the sender's side, padded to column 60. Then follows the frame in hex:
        /// size, message ID and opcode bytes, each field as its type byte plus data, and the
        /// checksum after //. Any exception ends the line early and returns what was built, for
        /// example a header longer than 60 characters, which makes the padding count negative.
        /// </summary>
        private string FormattedMsg(bool fromserver, byte[] message, int messageSize)
        {
            string line = "";
            try
            {
                line = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " - ";
                ProtocolOpcodes opcode = (ProtocolOpcodes)message[4];
                if (fromserver)
                {
                    switch (opcode)
                    {
                    // From the server, request opcodes name their replies, so the same byte value
                    // prints under the reply's name. OP_C_WRITE_ID here is the closed marker.
                    case ProtocolOpcodes.OP_C_WRITE_ID:
                        line += "OP_S_CLOSED";
                        break;
                    case ProtocolOpcodes.OP_S_ACK:
                        line += "OP_S_ACK";
                        break;
                    case ProtocolOpcodes.OP_S_NACK:
                        line += "OP_S_NACK";
                        break;
                    case ProtocolOpcodes.OP_S_CLIENT_ID:
                        line += "OP_S_CLIENT_ID";
                        break;
                    case ProtocolOpcodes.OP_C_GET_RES_LIST:
                        line += "OP_S_RES_LIST";
                        break;
                    case ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:
                        line += "OP_S_RES_CONFIG";
                        break;
                    case ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:
                        line += "OP_S_MY_RES_STATUS";
                        break;
                    case ProtocolOpcodes.OP_C_OPEN_LINK:
                        line += "OP_S_LINK_OPENED";
                        break;
                    case ProtocolOpcodes.OP_C_ADD_MESSAGE:
                        line += "OP_S_MESSAGE_ADDED";
                        break;
                    case ProtocolOpcodes.OP_C_REMOVE_MESSAGE:
                        line += "OP_S_MESSAGE";
                        break;
                    }
                }
                else
                {
                    switch (opcode)
                    {
                    case ProtocolOpcodes.OP_C_WRITE_ID:
                        line += "OP_C_WRITE_ID";
                        break;
                    case ProtocolOpcodes.OP_C_GET_RES_LIST:
                        line += "OP_C_GET_RES_LIST";
                        break;
                    case ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:
                        line += "OP_C_SHOW_RES_CONFIG";
                        break;
                    case ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:
                        line += "OP_C_GET_MY_RES_STATUS";
                        break;
                    case ProtocolOpcodes.OP_C_CONNECT:
                        line += "OP_C_CONNECT";
                        break;
                    case ProtocolOpcodes.OP_C_DISCONNECT:
                        line += "OP_C_DISCONNECT";
                        break;
                    case ProtocolOpcodes.OP_C_OPEN_LINK:
                        line += "OP_C_OPEN_LINK";
                        break;
                    case ProtocolOpcodes.OP_C_CLOSE_LINK:
                        line += "OP_C_CLOSE_LINK";
                        break;
                    case ProtocolOpcodes.OP_C_OPEN_LISTEN:
                        line += "OP_C_OPEN_LISTEN";
                        break;
                    case ProtocolOpcodes.OP_C_CLOSE_LISTEN:
                        line += "OP_C_CLOSE_LISTEN";
                        break;
                    case ProtocolOpcodes.OP_C_ADD_MESSAGE:
                        line += "OP_C_ADD_MESSAGE";
                        break;
                    case ProtocolOpcodes.OP_C_REMOVE_MESSAGE:
                        line += "OP_C_REMOVE_MESSAGE";
                        break;
                    case ProtocolOpcodes.OP_C_SUSPEND_BACKGROUND_MESSAGES:
                        line += "OP_C_SUSPEND_BACKGROUND_MESSAGES";
                        break;
                    case ProtocolOpcodes.OP_C_RESTORE_BACKGROUND_MESSAGES:
                        line += "OP_C_RESTORE_BACKGROUND_MESSAGES";
                        break;
                    }
                }
                line += new string(' ', 60 - line.Length);
                line += "-";
                // Bytes print in wire order, so a size of 10 shows as 0A00.
                line += message[0].ToString("X2");
                line += message[1].ToString("X2");
                line += " ";
                line += message[2].ToString("X2");
                line += message[3].ToString("X2");
                line += " ";
                line += message[4].ToString("X2");
                // Fields run from offset 5 up to the checksum at messageSize - 2. Each field
                // starts with a type byte that fixes how many data bytes follow.
                int index = 5;
                while (index < messageSize - 2)
                {
                    int dataType = message[index];
                    line += " |";
                    line += dataType.ToString("X2");
                    line += " ";
                    index++;
                    int dataSize = 0;
                    // Type 0 has 1 data byte, type 2 has 2 and type 4 has 4. Types 1 and 3, and
                    // any unlisted type, have none. Type 10 carries its own length.
                    switch (dataType)
                    {
                    case 0:
                        dataSize = 1;
                        break;
                    case 1:
                    case 3:
                        break;
                    case 2:
                        dataSize = 2;
                        break;
                    case 4:
                        dataSize = 4;
                        break;
                    // The 2-byte length, low byte first, counts the type byte and itself. For
                    // example, bytes 0x08 0x00 give 8 - 3 = 5 data bytes after them.
                    case 10:
                        line += message[index].ToString("X2");
                        line += message[index + 1].ToString("X2");
                        line += " ";
                        dataSize = message[index + 1];
                        dataSize *= 256;
                        dataSize += message[index];
                        dataSize -= 3;
                        index += 2;
                        break;
                    }
                    for (int i = 0; i < dataSize; i++)
                    {
                        line += message[index].ToString("X2");
                        index++;
                    }
                }
                // After the loop, index points at the checksum, which prints in wire order.
                line += " //";
                line += message[index].ToString("X2");
                line += message[index + 1].ToString("X2");
            }
            catch (Exception)
            {
            }
            return line;
        }
    }
}
