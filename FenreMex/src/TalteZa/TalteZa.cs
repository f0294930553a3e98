/*
 * Connects a client to a local communication server process over TCP on localhost and carries its
 * request/answer protocol. Initialize connects, starting the server program or offering to
 * download and install it when needed, then enables a 10 ms Windows Forms timer and registers the
 * application title to obtain a client ID. Public request methods queue a protocol message and
 * block in SendMessageAndWaitForAnswer, which pumps the message loop so that PeriodicManagement
 * can send one queued message and parse one received frame per tick. A background receive loop
 * (ConnectCallback, ReadCallback) appends raw bytes to RxBuffer under LockingObject;
 * PeriodicManagement splits them into frames, matches answers to waiting requests by message ID
 * and merges resource status into UsedResources, raising events. Key/value settings are loaded
 * from an XML file in Initialize and saved in Terminate.
 */
namespace FenreMex
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Holds one server connection and all of its state. Constructor sets the fields up and
    /// Destructor nulls them. A ClientID of zero marks an instance with no registered session.
    /// </summary>
    public class TalteZa : Component
    {
        /// <summary>
        /// Raised from PeriodicManagement with null EventArgs once the socket is found dead and
        /// every pending request has been released. The timer is disabled just before, so no
        /// further tick raises it again.
        /// </summary>
        public event EventHandler ServerClosed;
        
        protected virtual void OnServerClosed(EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null test
            // and the call cannot make the call hit a null reference; every On method here follows
            // the same pattern.
            EventHandler serverClosedEvent = this.ServerClosed;
            if (serverClosedEvent != null)
            {
                serverClosedEvent(this, e);
            }
        }
        
        /// <summary>
        /// Raised with null EventArgs by UpdateResourcesStatus when a resource is added, removed or
        /// changes Status. It comes before the per-resource RemoteDisconnected and IncomingCall
        /// events of the same update.
        /// </summary>
        public event EventHandler ResourceStatusChanged;
        
        protected virtual void OnResourceStatusChanged(EventArgs e)
        {
            EventHandler resourceStatusChangedEvent = this.ResourceStatusChanged;
            if (resourceStatusChangedEvent != null)
            {
                resourceStatusChangedEvent(this, e);
            }
        }
        
        public class BackGroundMessageReceivedEventArgs: EventArgs
        {
            /// <summary>
            /// Decoded background message, produced by ServerProtocol.Elab_S_MESSAGE from a frame
            /// no request was waiting for.
            /// </summary>
            public ServerProtocol.MessageAnswer Answer { get; set; }
        }
        
        public delegate void BackGroundMessageReceivedEventHandler(object sender, BackGroundMessageReceivedEventArgs e);

        public event BackGroundMessageReceivedEventHandler BackGroundMessageReceived;

        /// <summary>
        /// Called from PeriodicManagement on the UI timer thread; the args object is only built
        /// when at least one handler is subscribed.
        /// </summary>
        protected virtual void OnBackGroundMessageReceived(ServerProtocol.MessageAnswer answer)
        {
            BackGroundMessageReceivedEventHandler backGroundMessageReceivedEvent = this.BackGroundMessageReceived;
            if (backGroundMessageReceivedEvent != null)
            {
                BackGroundMessageReceivedEventArgs e = new BackGroundMessageReceivedEventArgs();

                e.Answer = answer;
                backGroundMessageReceivedEvent(this, e);
            }
        }

        /// <summary>
        /// Shared by RemoteDisconnected and IncomingCall. Resource is the live entry from
        /// UsedResources, so later status merges show through the same object.
        /// </summary>
        public class CallNotificationEventArgs: EventArgs
        {
            public CommResource Resource { get; set; }
        }
        
        public delegate void RemoteDisconnectedEventHandler(object sender, CallNotificationEventArgs e);
        
        public event RemoteDisconnectedEventHandler RemoteDisconnected;
        
        /// <summary>
        /// Raised for every resource whose Status is RemoteDisconnected each time an update changes
        /// the list. A resource still in that status when some other resource changes raises it
        /// again.
        /// </summary>
        protected virtual void OnRemoteDisconnected(CommResource resource)
        {
            RemoteDisconnectedEventHandler remoteDisconnectedEvent = this.RemoteDisconnected;
            if (remoteDisconnectedEvent != null)
            {
                CallNotificationEventArgs e = new CallNotificationEventArgs();
                e.Resource = resource;
                remoteDisconnectedEvent(this, e);
            }
        }
        
        public delegate void IncomingCallEventHandler(object sender, CallNotificationEventArgs e);
        
        public event IncomingCallEventHandler IncomingCall;
        
        /// <summary>
        /// Same rule as RemoteDisconnected, for resources whose Status is RemoteConnected: each
        /// qualifying entry raises the event again on every changing update.
        /// </summary>
        protected virtual void OnIncomingCall(CommResource resource)
        {
            IncomingCallEventHandler incomingCallEvent = this.IncomingCall;
            if (incomingCallEvent != null)
            {
                CallNotificationEventArgs e = new CallNotificationEventArgs();
                e.Resource = resource;
                incomingCallEvent(this, e);
            }
        }

        /// <summary>
        /// Kind of address chosen in SelectAddressForm and passed back by reference from
        /// ShowSelectAddress. Its three labels come from the SELADD_LBL_IP_ keys.
        /// </summary>
        public enum IpAddressType
        {
            Explicit,
            Simone,
            Tunnel
        }

        /// <summary>
        /// Keys for GetLocalizedText. Every value listed here has a text in that switch.
        /// </summary>
        public enum LOCALIZED_MESSAGES
        {
            START_CONTACT_SERVER,
            START_INVOKE_SERVER,
            QUERY_DOWNLOAD_SERVER,
            START_DOWNLOAD_SERVER,
            START_INSTALL_SERVER,
            CONNECT_SHOW_STATUS,
            CONNECT_ABORT_BUTTON,
            CONNECT_RES_NAME,
            CONNECT_RES_STATUS,
            SELRES_TITLE,
            SELRES_BUT_CONFIG,
            SELRES_BUT_OK,
            SELRES_BUT_CANCEL,
            SELADD_TITLE,
            SELADD_LBL_TIMEOUT,
            SELADD_LBL_DELAY,
            SELADD_LBL_MODBUS,
            SELADD_LBL_PHONE,
            SELADD_LBL_ETHERNET,
            SELADD_LBL_IP_EXPLICIT,
            SELADD_LBL_IP_SIMONE,
            SELADD_LBL_IP_TUNNEL,
            SELADD_LBL_IPADDRESS,
            SELADD_LBL_TCPPORT,
            SELADD_BUT_OK,
            SELADD_BUT_CANCEL,
            RES_STATUS_NOT_AVAILABLE,
            RES_STATUS_FREE,
            RES_STATUS_OWNING,
            RES_STATUS_OWNED,
            RES_STATUS_LISTENING,
            RES_STATUS_CONNECTING,
            RES_STATUS_CONNECTED,
            RES_STATUS_DATAEXCHANGED,
            RES_STATUS_DISCONNECTING,
            RES_STATUS_DISCONNECTED,
            RES_STATUS_RELEASING,
            RES_STATUS_NOTOWNED
        }

        /// <summary>
        /// Outcome of a request, always compared by equality. SendMessageAndWaitForAnswer yields
        /// ServerClosed when the socket reports disconnected after the wait. It yields Error for a
        /// timeout, an abort or a missing socket. The request methods also turn an answer with an
        /// unexpected opcode into Error.
        /// </summary>
        public enum ResultCondition
        {
            Ok = 1,
            Error = 2,
            ServerClosed = 4
        }
        
        /// <summary>
        /// Required server version. It names the install folder, is appended to the update site
        /// URL, and forms part of the setup file name searched for in the download listing.
        /// </summary>
        private const string REQUIREDCOMMSERVERVERSION = "1.0";

        /// <summary>
        /// Start of setup file names in the download listing. It is written in upper case because
        /// GetInstallFileName uppercases the whole listing before searching.
        /// </summary>
        private const string SETUPFILE = "SETUP_";
        
        private const string SETUPFILEEXT = ".EXE";
        
        /// <summary>
        /// Ticks every 10 ms on the thread that owns the message loop and runs PeriodicManagement,
        /// which is the only place queued messages are written to the socket.
        /// </summary>
        private System.Windows.Forms.Timer ExecutionTimer;
        
        private Socket ServerSocket;
        
        /// <summary>
        /// Set by ConnectCallback when an asynchronous connect completes, whether it succeeded or
        /// not. Initialize blocks on it without a timeout.
        /// </summary>
        private ManualResetEvent ConnectDone;
        
        /// <summary>
        /// ID the server returned to WriteClientID; zero means no registered session. Initialize
        /// checks it to decide whether to end a previous session first.
        /// </summary>
        private uint ClientID;
        
        /// <summary>
        /// FIFO of requests not yet sent. PeriodicManagement takes index 0, at most one per tick.
        /// </summary>
        private List<ServerProtocol.ServerMessage> MessagesToBeSent;
        
        /// <summary>
        /// Requests already sent that still await an answer, matched against incoming frames by
        /// MessageID. An entry leaves when its answer is copied in or when the server is found
        /// closed.
        /// </summary>
        private List<ServerProtocol.ServerMessage> MessagesWaitingAnswer;
        
        /// <summary>
        /// Resources this client holds, as last reported by the server. UpdateResourcesStatus
        /// updates entries in place, and GetUsedResourcesList hands out this same list instance.
        /// </summary>
        private List<CommResource> UsedResources;
        
        /// <summary>
        /// Guards RxBuffer, which ReadCallback fills on a thread-pool thread while
        /// PeriodicManagement drains it on the UI thread.
        /// </summary>
        private object LockingObject;
        
        /// <summary>
        /// 2048-byte receive area. Each completed read is copied out into RxBuffer before the next
        /// read is started into it.
        /// </summary>
        private byte[] PartialRxBuffer;
        
        /// <summary>
        /// Received bytes not yet parsed. It is null before the first read and after a checksum
        /// mismatch, and a zero-length array once the last complete frame has been taken out.
        /// </summary>
        private byte[] RxBuffer;
        
        /// <summary>
        /// Time of the last received data or liveness probe. PeriodicManagement polls the socket
        /// only when more than 1000 ms have passed since it.
        /// </summary>
        private DateTime LastRxTime;
        
        private StringSettings SettingsObject;
        
        private ShowConnectStatusForm ConnectForm;
        
        /// <summary>
        /// Backing field of abort. SendMessageAndWaitForAnswer stops on it only when called with
        /// checkAbort true; Initialize clears it at the end.
        /// </summary>
        private bool m_abort;
        
        private const string FILENAME = "Settings.xml";

        /// <summary>
        /// Settings key for the localhost TCP port of the server. Initialize falls back to 1117
        /// and, through GetItem, stores that default.
        /// </summary>
        private const string KEY_SERVER_PORT = "ServerPort";
        
        /// <summary>
        /// Prefix of per-resource configuration keys. Only the resource name is appended, so the
        /// key does not depend on the resource type.
        /// </summary>
        public const string KEY_RES_CONFIG = "ResConfig_";
        
        /// <summary>
        /// Settings key holding the Name of the resource last chosen in ShowSelectCommResource.
        /// GetSelectedResource looks the resource up again by this name.
        /// </summary>
        public const string KEY_SELECTED_RESOURCE = "Selected_resource";
        
        /// <summary>
        /// Settings key for the base URL of the download site. REQUIREDCOMMSERVERVERSION is
        /// appended to it both for the listing and for the setup file path.
        /// </summary>
        public const string KEY_UPDATE_SITE = "Update_Site";

        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// One key/value pair as read from or written to a Setting element. Either field is null
        /// when its attribute was absent in the file.
        /// </summary>
        public class StringSetting
        {
            public string Key;
            
            public string Value;
        }
        
        /// <summary>
        /// Settings kept in file order in a plain list. Lookups are linear and the first entry with
        /// a matching key wins, so a later duplicate is kept and saved but never read.
        /// </summary>
        public class StringSettings
        {
            private List<StringSetting> ListOfSettings;
            
            public StringSettings()
            {
                this.ListOfSettings = new List<StringSetting>();
            }
            
            /// <summary>
            /// The argument is a folder, and Settings.xml is appended after a backslash. The list
            /// is cleared first, so a missing or unreadable file leaves it empty. A parse error
            /// part-way keeps the settings read before the error.
            /// </summary>
            public void Load(string fullPathFileName)
            {
                XmlTextReader XmlReader;
                StringSetting OneSetting;
                if ((this.ListOfSettings != null))
                {
                    this.ListOfSettings.Clear();
                }
                FileStream FileReader = null;
                try
                {
                    FileReader = new FileStream((fullPathFileName + ("\\" + "Settings.xml")), FileMode.Open);
                    XmlReader = null;
                    try
                    {
                        XmlReader = new XmlTextReader(FileReader);
                        while (XmlReader.Read())
                        {
                            // Element names are compared case-insensitively. Any other element,
                            // including the Settings root, is skipped, so the nesting in the file
                            // does not matter.
                            if (((XmlReader.NodeType == XmlNodeType.Element) 
                                        && XmlReader.Name.ToLower().Equals("setting")))
                            {
                                OneSetting = new StringSetting();
                                OneSetting.Key = XmlReader.GetAttribute("Key");
                                OneSetting.Value = XmlReader.GetAttribute("Value");
                                this.ListOfSettings.Add(OneSetting);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    finally
                    {
                        // The reader is closed in the inner finally and the stream again in the
                        // outer one, so the file handle is released whether opening or reading
                        // failed.
                        if ((XmlReader != null))
                        {
                            XmlReader.Close();
                        }
                    }
                }
                catch (Exception e)
                {
                }
                finally
                {
                    if ((FileReader != null))
                    {
                        FileReader.Close();
                    }
                }
            }
            
            /// <summary>
            /// FileMode.Create replaces any existing file. The output is an indented UTF-8
            /// document: a Settings root with one Setting element per entry, in list order. It
            /// includes the defaults that GetItem added during the session.
            /// </summary>
            public void Save(string fullPathFileName)
            {
                XmlTextWriter XmlWriter;
                if ((this.ListOfSettings != null))
                {
                    FileStream FileWriter = null;
                    try
                    {
                        FileWriter = new FileStream((fullPathFileName + ("\\" + "Settings.xml")), FileMode.Create);
                        XmlWriter = null;
                        try
                        {
                            XmlWriter = new XmlTextWriter(FileWriter, Encoding.UTF8);
                            XmlWriter.Formatting = Formatting.Indented;
                            XmlWriter.Indentation = 4;
                            XmlWriter.WriteStartDocument();
                            XmlWriter.WriteStartElement("Settings");
                            foreach (StringSetting OneSetting in this.ListOfSettings)
                            {
                                XmlWriter.WriteStartElement("Setting");
                                XmlWriter.WriteAttributeString("Key", OneSetting.Key);
                                XmlWriter.WriteAttributeString("Value", OneSetting.Value);
                                XmlWriter.WriteEndElement();
                            }
                            XmlWriter.WriteEndElement();
                            XmlWriter.Flush();
                        }
                        catch (Exception e)
                        {
                        }
                        finally
                        {
                            if ((XmlWriter != null))
                            {
                                XmlWriter.Close();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    finally
                    {
                        if ((FileWriter != null))
                        {
                            FileWriter.Close();
                        }
                    }
                }
            }
            
            /// <summary>
            /// Returns the value of the first entry with this key, using case-sensitive ordinal
            /// comparison. When the key is absent, the default is appended as a new entry so the
            /// next Save writes it. Example: GetItem("ServerPort", "1117") on an empty list returns
            /// "1117" and leaves ServerPort=1117 in the list.
            /// </summary>
            public string GetItem(string key, string defaultValue)
            {
                StringSetting SettingSearched;
                if ((this.ListOfSettings != null))
                {
                    foreach (StringSetting itsSetting in this.ListOfSettings)
                    {
                        if ((itsSetting.Key == key))
                        {
                            return itsSetting.Value;
                        }
                    }
                }
                SettingSearched = new StringSetting();
                SettingSearched.Key = key;
                SettingSearched.Value = defaultValue;
                if ((this.ListOfSettings != null))
                {
                    this.ListOfSettings.Add(SettingSearched);
                }
                return SettingSearched.Value;
            }

            /// <summary>
            /// Overwrites the first entry with this key or appends a new one. The change lives in
            /// memory until Save.
            /// </summary>
            public void SetItem(string key, string value)
            {
                StringSetting setting;
                foreach (var itsSetting in ListOfSettings)
                {
                    if (itsSetting.Key == key)
                    {
                        itsSetting.Value = value;
                        return;
                    }
                }
                setting = new StringSetting();
                setting.Key = key;
                setting.Value = value;
                ListOfSettings.Add(setting);
            }
        }
        
        /// <summary>
        /// Completion of BeginConnect, run on a thread-pool thread with the socket as its state. A
        /// failing EndConnect is ignored and shows up as Connected being false. ConnectDone is set
        /// at the end on every path, which is what releases the wait in Initialize.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            Socket RemoteHost;
            try
            {
                RemoteHost = (Socket)ar.AsyncState;
            }
            catch (Exception e)
            {
                RemoteHost = null;
            }
            if ((RemoteHost != null))
            {
                try
                {
                    RemoteHost.EndConnect(ar);
                }
                catch (Exception e)
                {
                }
                if (RemoteHost.Connected)
                {
                    // Resetting LastRxTime gives the liveness probe in PeriodicManagement a full
                    // second before it first polls a new connection.
                    this.LastRxTime = DateTime.Now;
                    try
                    {
                        // Starts the receive loop. The component itself, not the socket, is passed
                        // as state so the static ReadCallback can reach the buffers and the lock.
                        RemoteHost.BeginReceive(this.PartialRxBuffer, 0, this.PartialRxBuffer.Length, SocketFlags.None, new AsyncCallback(ReadCallback), this);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            if ((this.ConnectDone != null))
            {
                this.ConnectDone.Set();
            }
        }
        
        /// <summary>
        /// Static completion for each BeginReceive. It appends the bytes just read to RxBuffer and
        /// starts the next read, forming a loop. The loop ends on a zero-byte read, on a receive
        /// error (counted as zero bytes) or when the socket no longer reports Connected.
        /// </summary>
        private static void ReadCallback(IAsyncResult ar)
        {
            int BytesReceived;
            TalteZa This;
            try
            {
                This = (TalteZa)ar.AsyncState;
            }
            catch (Exception e)
            {
                This = null;
            }
            if ((This == null))
            {
                return;
            }
            Socket workSocket = This.ServerSocket;
            if ((workSocket == null))
            {
                return;
            }
            try
            {
                BytesReceived = workSocket.EndReceive(ar);
            }
            catch (Exception e)
            {
                BytesReceived = 0;
            }
            if ((BytesReceived > 0))
            {
                // Any received data counts as proof that the server is alive and postpones the
                // next socket probe.
                This.LastRxTime = DateTime.Now;
                lock (This.LockingObject)
                {
                    try
                    {
                        // Example: with 3 bytes already buffered and 5 just read, the else branch
                        // builds an 8-byte array holding the old 3 followed by the new 5. Growing
                        // through a fresh array keeps RxBuffer exactly as long as its unparsed
                        // contents, which PeriodicManagement relies on when it compares Length
                        // with a frame size.
                        if ((This.RxBuffer == null))
                        {
                            This.RxBuffer = new byte[BytesReceived];
                            Array.Copy(This.PartialRxBuffer, 0, This.RxBuffer, 0, BytesReceived);
                        }
                        else
                        {
                            byte[] NewBuffer = new byte[(This.RxBuffer.Length + BytesReceived)];
                            Array.Copy(This.RxBuffer, 0, NewBuffer, 0, This.RxBuffer.Length);
                            Array.Copy(This.PartialRxBuffer, 0, NewBuffer, This.RxBuffer.Length, BytesReceived);
                            This.RxBuffer = NewBuffer;
                            NewBuffer = null;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e.Message);
                    }
                }
            }
            // a read of nothing is the server's close
            if (((BytesReceived > 0) && (This.ServerSocket != null) 
                        && This.ServerSocket.Connected))
            {
                try
                {
                    // The next read may overwrite PartialRxBuffer because its previous contents
                    // were copied into RxBuffer above.
                    This.ServerSocket.BeginReceive(This.PartialRxBuffer, 0, This.PartialRxBuffer.Length, SocketFlags.None, new AsyncCallback(ReadCallback), This);
                }
                catch (Exception e)
                {
                }
            }
        }
        
        /// <summary>
        /// For use without a container. Both constructors end in Constructor, which builds the
        /// initial state.
        /// </summary>
        public TalteZa()
        {
            this.InitializeComponent();
            Constructor();
        }
        
        /// <summary>
        /// Adding the component to the container lets the container's disposal reach Dispose. If
        /// Add throws, including on a null container, the exception is ignored and construction
        /// continues.
        /// </summary>
        public TalteZa(IContainer container)
        {
            try
            {
                container.Add(this);
            }
            catch (Exception e)
            {
            }
            this.InitializeComponent();
            Constructor();
        }
        
        /// <summary>
        /// Builds fresh state: empty lists, the lock object, the receive area and a disabled 10 ms
        /// timer wired to PeriodicManagement. The timer stays off until Initialize enables it,
        /// because a tick with no connected socket would release all requests and raise
        /// ServerClosed.
        /// </summary>
        private void Constructor()
        {
            this.ExecutionTimer = new System.Windows.Forms.Timer();
            this.ExecutionTimer.Tick += new EventHandler(this.PeriodicManagement);
            this.ExecutionTimer.Interval = 10;
            this.ExecutionTimer.Enabled = false;
            this.ServerSocket = null;
            this.ConnectDone = null;
            this.ClientID = 0;
            this.MessagesToBeSent = new List<ServerProtocol.ServerMessage>();
            this.MessagesWaitingAnswer = new List<ServerProtocol.ServerMessage>();
            this.UsedResources = new List<CommResource>();
            this.LockingObject = new object();
            this.PartialRxBuffer = new byte[2048];
            this.RxBuffer = null;
            this.LastRxTime = DateTime.Now;
            this.SettingsObject = null;
            this.ConnectForm = new ShowConnectStatusForm();
            this.m_abort = false;
        }
        
        /// <summary>
        /// Tears down in order. It stops and unhooks the timer so no further tick touches the
        /// fields, shuts down and closes the socket, closes the status form and empties the lists.
        /// Then it nulls every field. Errors in the first part are ignored, so the nulling below
        /// always runs. m_abort is left true.
        /// </summary>
        private void Destructor()
        {
            try
            {
                this.ExecutionTimer.Enabled = false;
                this.ExecutionTimer.Tick -= new EventHandler(this.PeriodicManagement);
                this.ExecutionTimer.Dispose();
                try
                {
                    // Shutdown ends both directions before Close. A null or already closed socket
                    // makes it throw, and that exception is ignored.
                    this.ServerSocket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                if ((this.ServerSocket != null))
                {
                    this.ServerSocket.Close();
                    this.ServerSocket.Dispose();
                }
                this.ConnectForm.Close();
                this.MessagesToBeSent.Clear();
                this.MessagesWaitingAnswer.Clear();
                this.UsedResources.Clear();
            }
            catch (Exception e)
            {
            }
            this.ExecutionTimer = null;
            this.ServerSocket = null;
            this.ConnectForm = null;
            this.MessagesToBeSent = null;
            this.MessagesWaitingAnswer = null;
            this.UsedResources = null;
            this.ConnectDone = null;
            this.LockingObject = null;
            this.PartialRxBuffer = null;
            this.RxBuffer = null;
            this.SettingsObject = null;
            this.ClientID = 0;
            this.m_abort = true;
        }
        
        /// <summary>
        /// Connects to the server and registers this client, returning whether the socket ends up
        /// connected. It reloads settings, shows a progress form next to owner and tries localhost
        /// on the configured port. If that fails, it looks for the server program, offers a
        /// download when the program is absent, starts it and retries for about ten seconds.
        /// Finally it enables the timer, sends the title and requests resource status.
        /// </summary>
        public bool Initialize(string applicationTitle, Form owner)
        {
            DateTime TimeNow;
            TimeSpan Elapsed;
            // A nonzero ClientID means a session was registered earlier. That session is ended
            // (settings saved, socket closed) and the state rebuilt before starting again.
            if ((this.ClientID != 0))
            {
                this.Terminate();
                this.Constructor();
            }
            this.SettingsObject = new StringSettings();
            // Settings are reloaded from disk on every Initialize into a new object, so in-memory
            // changes not yet saved are dropped.
            this.SettingsObject.Load(Application.LocalUserAppDataPath);
            this.ClientID = 0;
            this.MessagesToBeSent.Clear();
            this.MessagesWaitingAnswer.Clear();
            this.UsedResources.Clear();
            ConnectingForm ShowStatusForm = new ConnectingForm();
            if ((owner != null))
            {
                ShowStatusForm.Owner = owner;
                // The progress form is placed using the owner's bounds; without an owner it gets
                // an empty rectangle at the origin.
                ShowStatusForm.Initialize(owner.Location, owner.Size);
            }
            else
            {
                ShowStatusForm.Initialize(new Point(0, 0), new Size(0, 0));
            }
            ShowStatusForm.Show();
            ShowStatusForm.Refresh();
            ShowStatusForm.lblMessage.Text = this.GetLocalizedText(LOCALIZED_MESSAGES.START_CONTACT_SERVER);
            ShowStatusForm.Refresh();
            int TcpPort = 1117;
            if ((this.SettingsObject != null))
            {
                // The stored port must parse as an Int32. Convert.ToInt32 throws otherwise, and
                // nothing in Initialize catches that.
                TcpPort = Convert.ToInt32(this.SettingsObject.GetItem(KEY_SERVER_PORT, "1117"));
            }
            this.ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.ConnectDone = new ManualResetEvent(false);
            try
            {
                // The socket is passed as callback state because ConnectCallback reads it from
                // there. WaitOne returns once ConnectCallback sets ConnectDone; if BeginConnect
                // itself throws, the wait is skipped.
                this.ServerSocket.BeginConnect("localhost", TcpPort, new AsyncCallback(this.ConnectCallback), ServerSocket);
                this.ConnectDone.WaitOne();
            }
            catch (Exception e)
            {
            }
            // The server executable is expected under the 32-bit Program Files folder, in a
            // subfolder named after REQUIREDCOMMSERVERVERSION.
            if (!this.ServerSocket.Connected)
            {
                this.ServerSocket.Close();
                string CommonOfficeFolder = "";
                try
                {
                    CommonOfficeFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    CommonOfficeFolder = (CommonOfficeFolder + "\\Priveno\\Shared\\FenreMex\\");
                    CommonOfficeFolder = (CommonOfficeFolder + REQUIREDCOMMSERVERVERSION);
                    CommonOfficeFolder = (CommonOfficeFolder + "\\FenreMex.exe");
                }
                catch (Exception e)
                {
                }
                // The question shown replaces %1 with the required version. Only a Yes runs the
                // download and install, and the file is checked for again afterwards either way.
                if ((File.Exists(CommonOfficeFolder) == false))
                {
                    if ((MessageBox.Show(this.GetLocalizedText(LOCALIZED_MESSAGES.QUERY_DOWNLOAD_SERVER).Replace("%1", REQUIREDCOMMSERVERVERSION), "TalteZa", MessageBoxButtons.YesNo) == DialogResult.Yes))
                    {
                        this.DownloadCommServer(ShowStatusForm);
                    }
                }
                if ((File.Exists(CommonOfficeFolder) == true))
                {
                    ShowStatusForm.lblMessage.Text = this.GetLocalizedText(LOCALIZED_MESSAGES.START_INVOKE_SERVER);
                    ShowStatusForm.Refresh();
                    try
                    {
                        // The half-second pause gives the new process time before the first
                        // reconnect attempt. A failed start is ignored, and the retries below then
                        // simply fail.
                        Process p = Process.Start(CommonOfficeFolder);
                        Thread.Sleep(500);
                    }
                    catch (Exception e)
                    {
                    }
                    TimeNow = DateTime.Now;
                    // Each attempt needs a new Socket and a new ManualResetEvent, because a closed
                    // socket cannot reconnect and the previous event is already set. The loop
                    // stops on the first connection or once more than 0x2710 ms (10 seconds) have
                    // passed since TimeNow, checked only after each attempt completes.
                    do
                    {
                        ShowStatusForm.lblMessage.Text = this.GetLocalizedText(LOCALIZED_MESSAGES.START_CONTACT_SERVER);
                        ShowStatusForm.Refresh();
                        this.ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        if ((this.ConnectDone != null))
                        {
                            this.ConnectDone.Close();
                        }
                        this.ConnectDone = new ManualResetEvent(false);
                        try
                        {
                            this.ServerSocket.BeginConnect("localhost", TcpPort, new AsyncCallback(this.ConnectCallback), this.ServerSocket);
                            this.ConnectDone.WaitOne();
                        }
                        catch (Exception e)
                        {
                        }
                        if (this.ServerSocket.Connected)
                        {
                            break;
                        }
                        this.ServerSocket.Close();
                        Elapsed = DateTime.Now.Subtract(TimeNow);
                    }
                    while (!(Elapsed.TotalMilliseconds > 0x2710));
                }
            }
            ShowStatusForm.Hide();
            ShowStatusForm.Dispose();
            ShowStatusForm = null;
            // The timer must be running before WriteClientID, because answers only arrive through
            // PeriodicManagement ticks. If no connection was made, later ticks release the pending
            // request and then raise ServerClosed.
            if ((this.ExecutionTimer != null))
            {
                this.ExecutionTimer.Enabled = true;
            }
            if (this.ServerSocket.Connected)
            {
                // ClientID is passed by reference, so the field changes only when the server
                // answers with OP_S_CLIENT_ID.
                this.WriteClientID(applicationTitle, ref this.ClientID);
            }
            // Also runs when not connected. Then the wait ends at once on the disconnected socket
            // and UsedResources stays as cleared above.
            this.GetUsedResourcesList(true);
            this.m_abort = false;
            return this.ServerSocket.Connected;
        }
        
        /// <summary>
        /// Fetches the download listing at the update site URL plus the version and returns the
        /// newest setup file name in it, or an empty string. The listing is uppercased and split at
        /// each HREF. A piece counts when SETUP_ plus the version starts within its first 10
        /// characters with .EXE after it, and it is cut just after .EXE. Example: a piece beginning
        /// ="SETUP_1.0.12.EXE"&gt; gives SETUP_1.0.12.EXE.
        /// </summary>
        private string GetInstallFileName()
        {
            string FileName = "";
            string Response = "";
            string Path = this.SettingsObject.GetItem(KEY_UPDATE_SITE, "http://update.example/FenreMex/");
            Path += REQUIREDCOMMSERVERVERSION;
            try
            {
                HttpWebRequest WebRequest = (HttpWebRequest)HttpWebRequest.Create(Path);
                WebRequest.UserAgent = "Priveno Update";
                WebRequest.KeepAlive = false;
                // Any failure, including exceeding the 15000 ms timeout, leaves Response empty,
                // and the method then returns an empty name.
                WebRequest.Timeout = 15000;
                WebRequest.Method = "GET";
                HttpWebResponse WebResponse = ((HttpWebResponse)(WebRequest.GetResponse()));
                if (WebRequest.HaveResponse && WebResponse != null)
                {
                    System.IO.StreamReader ResponseReader = new System.IO.StreamReader(WebResponse.GetResponseStream());
                    System.Text.StringBuilder ResponseString = new System.Text.StringBuilder(ResponseReader.ReadToEnd());
                    Response = ResponseString.ToString().ToUpper();
                    ResponseString.Clear();
                    ResponseReader.Close();
                    ResponseReader.Dispose();
                    WebResponse.Close();
                    WebResponse.Dispose();
                }
            }
            catch (Exception e)
            {
            }
            if (Response.Contains("HREF"))
            {
                string[] Lines = Response.Split(new string[] { "HREF" }, StringSplitOptions.RemoveEmptyEntries);
                if (Lines.Length != 0)
                {
                    string SearchPattern = SETUPFILE;
                    SearchPattern += REQUIREDCOMMSERVERVERSION;
                    List<string> Matches = new List<string>();
                    for (ushort i = 0; i < Lines.Length; i++)
                    {
                        int IndxFound = Lines[i].IndexOf(SearchPattern);
                        // The limit of 10 accepts a name right after HREF's =" or =' and ignores
                        // matches deeper into the piece, such as in link text.
                        if ((IndxFound >= 0) && (IndxFound < 10))
                        {
                            string Setup = Lines[i].Substring(IndxFound);
                            int Indx = Setup.IndexOf(SETUPFILEEXT);
                            if (Indx >= 0)
                            {
                                Setup = Setup.Substring(0, Indx + SETUPFILEEXT.Length);
                                Matches.Add(Setup);
                            }
                        }
                    }
                    if (Matches.Count > 0)
                    {
                        // Sorting ascending by parsed version leaves the highest version last,
                        // which is the one returned. Example: SETUP_1.0.9.EXE and SETUP_1.0.12.EXE
                        // give 1.0.12, although 1.0.12 sorts first as text.
                        Matches.Sort((First, Second) => SetupVersion(First).CompareTo(SetupVersion(Second)));
                        FileName = Matches[Matches.Count - 1];
                    }
                }
            }
            return FileName;
        }

        /// <summary>the version in the name of a setup file: build 10 comes after build 9</summary>
        private static Version SetupVersion(string SetupFileName)
        {
            Version TheVersion;
            // Strips the prefix and extension and parses the rest; SETUP_1.0.12.EXE gives 1.0.12.
            // A name that does not parse yields 0.0, so it sorts before every parsable name and is
            // only picked when nothing else matched.
            Version.TryParse(SetupFileName.Replace(SETUPFILE, "").Replace(SETUPFILEEXT, ""), out TheVersion);
            return TheVersion ?? new Version();
        }

        /// <summary>
        /// Downloads the newest setup program into a Temp subfolder of the common preferences
        /// folder, runs it, waits for it to exit and then deletes the folder. The folder is also
        /// deleted beforehand so an earlier download is never run. A failure in download or setup
        /// skips straight to cleanup, and Initialize learns the outcome only by checking for the
        /// server executable.
        /// </summary>
        private void DownloadCommServer(ConnectingForm ConnectForm)
        {
            ConnectForm.lblMessage.Text = this.GetLocalizedText(LOCALIZED_MESSAGES.START_DOWNLOAD_SERVER);
            ConnectForm.Refresh();
            // The wait cursor covers the whole blocking download and install. The label is
            // refreshed by hand because the message loop does not run in the meantime.
            Cursor.Current = Cursors.WaitCursor;
            string EffectiveInstallFile = GetInstallFileName();
            string RemoteFilePath = this.SettingsObject.GetItem(KEY_UPDATE_SITE, "http://update.example/FenreMex/");
            RemoteFilePath += REQUIREDCOMMSERVERVERSION;
            RemoteFilePath += "/";
            RemoteFilePath += EffectiveInstallFile;
            string Folder = SpecialFolders.GetCommonPrefFolder();
            Folder += "\\Temp";
            string LocalFilename = Folder;
            LocalFilename += "\\";
            LocalFilename += EffectiveInstallFile;
            try
            {
                System.IO.Directory.Delete(Folder, true);
            }
            catch (Exception e)
            {
            }
            try
            {
                System.IO.Directory.CreateDirectory(Folder);
            }
            catch (Exception e)
            {
            }
            try
            {
                WebClient WebDownloader = new WebClient();
                // A null proxy sends the request directly, bypassing the system proxy settings.
                WebDownloader.Proxy = null;
                string proxyUserName = "";
                string proxyPassword = "";
                WebDownloader.Credentials = new NetworkCredential(proxyUserName, proxyPassword);
                WebDownloader.DownloadFile(RemoteFilePath, LocalFilename);
                ConnectForm.lblMessage.Text = this.GetLocalizedText(LOCALIZED_MESSAGES.START_INSTALL_SERVER);
                ConnectForm.Refresh();
                // WaitForExit blocks until setup ends, so Initialize looks for the executable only
                // after installation has finished.
                Process p = Process.Start(LocalFilename);
                p.WaitForExit();
            }
            catch (Exception e)
            {
            }
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (Exception e)
            {
            }
            Cursor.Current = Cursors.Default;
        }
        
        /// <summary>
        /// Saving has to come before Destructor, which nulls SettingsObject. Defaults added by
        /// GetItem during the session are saved as well.
        /// </summary>
        public void Terminate()
        {
            if ((this.SettingsObject != null))
            {
                this.SettingsObject.Save(Application.LocalUserAppDataPath);
            }
            this.Destructor();
        }
        
        /// <summary>
        /// Setting this to true ends a SendMessageAndWaitForAnswer wait only when that call passed
        /// checkAbort true. Initialize resets it to false.
        /// </summary>
        public bool abort
        {
            get
            {
                return this.m_abort;
            }
            set
            {
                this.m_abort = value;
            }
        }
        
        /// <summary>
        /// With updateThem true, asks the server for this client's resource status and waits.
        /// PeriodicManagement merges the reply into UsedResources before the wait ends. The
        /// returned list is the live field, so it keeps changing with later status frames, and
        /// changes a caller makes to it change this component's state.
        /// </summary>
        public List<CommResource> GetUsedResourcesList(bool updateThem)
        {
            if (updateThem)
            {
                ServerProtocol.ServerMessage Message;
                Message = ServerProtocol.Create_C_GET_MY_RES_STATUS();
                this.SendMessageAndWaitForAnswer(Message, false);
            }
            return this.UsedResources;
        }

        /// <summary>
        /// Returns the live settings object, which is null before Initialize and after Terminate.
        /// </summary>
        public StringSettings GetSettings()
        {
            return this.SettingsObject;
        }
        
        /// <summary>
        /// Sends clientName and waits; clientID is written only on a successful OP_S_CLIENT_ID
        /// answer and otherwise keeps its value.
        /// </summary>
        private ResultCondition WriteClientID(string clientName, ref uint clientID)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_WRITE_ID(clientName);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                // Byte 4 of each frame is the opcode. An answer filled in by PeriodicManagement
                // because the server closed carries OP_C_WRITE_ID, so it lands in the Error
                // branch.
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                if ((Opcode == ServerProtocol.ProtocolOpcodes.OP_S_CLIENT_ID))
                {
                    clientID = ServerProtocol.Elab_S_CLIENT_ID(Message);
                }
                else
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }
        
        /// <summary>
        /// resultList is null unless the call succeeds. The server's answer carries the request
        /// opcode OP_C_GET_RES_LIST again, which is why that opcode is the one checked.
        /// </summary>
        public ResultCondition GetResourceList(CommResource.ResourceType selectableResourceTypes, ref List<CommResource> resultList)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            resultList = null;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_GET_RES_LIST(selectableResourceTypes);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                if ((Opcode == ServerProtocol.ProtocolOpcodes.OP_C_GET_RES_LIST))
                {
                    resultList = ServerProtocol.Elab_S_RES_LIST(Message);
                }
                else
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }

        /// <summary>
        /// Fetches the resources of the selectable types and shows the selection form with the last
        /// chosen resource preselected. Errors from the list request return before any form is
        /// created.
        /// </summary>
        public ResultCondition ShowSelectCommResource(uint windowHandle, Point ownerLocation, Size ownerDimension, CommResource.ResourceType selectableResourceTypes)
        {
            ResultCondition Result = ResultCondition.Ok;
            List<CommResource> CollectionOfRes = null;
            Result = this.GetResourceList(selectableResourceTypes, ref CollectionOfRes);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            string LastSelectedResource = "";
            if ((this.SettingsObject != null))
            {
                LastSelectedResource = this.SettingsObject.GetItem(KEY_SELECTED_RESOURCE, "");
            }
            SelectCommResourceForm SelectResource = new SelectCommResourceForm();
            // The form receives the last selected name by reference and replaces it with the
            // user's choice. It is stored only on Ok, so a cancelled dialog keeps the previous
            // selection.
            Result = SelectResource.Execute(this, windowHandle, ownerLocation, ownerDimension, CollectionOfRes, ref LastSelectedResource);
            if (((Result == ResultCondition.Ok) 
                        && (this.SettingsObject != null)))
            {
                this.SettingsObject.SetItem(KEY_SELECTED_RESOURCE, LastSelectedResource);
            }
            return Result;
        }

        /// <summary>
        /// Returns null when the list cannot be fetched or no resource has the stored name.
        /// Matching is by Name alone across all types, and the first match wins. Caller and
        /// listener configs are both filled from the same stored setting.
        /// </summary>
        public CommResource GetSelectedResource()
        {
            CommResource FoundRes = null;
            List<CommResource> CollectionOfRes = null;
            if ((this.GetResourceList(CommResource.ResourceType.AnyRes, ref CollectionOfRes) != ResultCondition.Ok))
            {
                return FoundRes;
            }
            string SelectedResource = "";
            if ((this.SettingsObject != null))
            {
                SelectedResource = this.SettingsObject.GetItem(KEY_SELECTED_RESOURCE, "");
            }
            if ((CollectionOfRes != null))
            {
                foreach (CommResource itsRes in CollectionOfRes)
                {
                    if ((itsRes.Name == SelectedResource))
                    {
                        FoundRes = itsRes;
                        break;
                    }
                }
            }
            if ((FoundRes != null))
            {
                FoundRes.CallerConfig = this.GetCommResourceConfig(FoundRes.TypeOfRes, FoundRes.Name);
                FoundRes.ListenerConfig = this.GetCommResourceConfig(FoundRes.TypeOfRes, FoundRes.Name);
            }
            return FoundRes;
        }
        
        /// <summary>
        /// Serial ports default to 9600,8,N,1 and every other type to an empty string. The default
        /// is stored through GetItem when the key is new. Example: a serial resource named COM1
        /// without a ResConfig_COM1 entry returns 9600,8,N,1 and adds that entry.
        /// </summary>
        public string GetCommResourceConfig(CommResource.ResourceType resourceType, string resourceName)
        {
            string ResourceConfig = "";
            if ((resourceType == CommResource.ResourceType.SerialPort))
            {
                ResourceConfig = "9600,8,N,1";
            }
            if ((this.SettingsObject != null))
            {
                ResourceConfig = this.SettingsObject.GetItem((KEY_RES_CONFIG + resourceName), ResourceConfig);
            }
            return ResourceConfig;
        }
        
        /// <summary>
        /// resourceType does not enter the key, so the value applies to every resource with this
        /// name. It reaches disk only at the next Save.
        /// </summary>
        public void SetCommResourceConfig(CommResource.ResourceType resourceType, string resourceName, string resourceConfig)
        {
            if ((this.SettingsObject != null))
            {
                this.SettingsObject.SetItem((KEY_RES_CONFIG + resourceName), resourceConfig);
            }
        }
        
        /// <summary>
        /// Sends the current configuration and the window handle to the server and waits. On an
        /// answer with opcode OP_C_SHOW_RES_CONFIG, resourceConfig is replaced by the CallerConfig
        /// decoded from it; otherwise it keeps its value. This method stores nothing in the
        /// settings.
        /// </summary>
        public ResultCondition ConfigureTheResource(uint windowHandle, CommResource.ResourceType resourceType, string resourceName, ref string resourceConfig)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_SHOW_RES_CONFIG(windowHandle, resourceType, resourceName, resourceConfig);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                if ((Opcode == ServerProtocol.ProtocolOpcodes.OP_C_SHOW_RES_CONFIG))
                {
                    resourceConfig = ServerProtocol.Elab_S_RES_CONFIG(Message).CallerConfig;
                }
                else
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }

        public ResultCondition ShowSelectAddress(Point ownerLocation, Size ownerDimension, ref ushort timeoutMs, ref ushort delayMs, ref byte busAddress, ref string phoneNumber, ref IpAddressType ipType, ref string ipAddress, ref ushort tcpPort)
        {
            // Starts as Error so that the path without a selected resource returns it.
            ResultCondition Result = ResultCondition.Error;
            CommResource CommToUse;
            CommToUse = GetSelectedResource();
            if ((CommToUse == null))
            {
                return Result;
            }
            SelectAddressForm SelectAddress;
            SelectAddress = new SelectAddressForm();
            // The form edits the reference parameters; its result is returned unchanged, and the
            // form is closed right after.
            Result = SelectAddress.Execute(this, ownerLocation, ownerDimension, CommToUse, ref timeoutMs, ref delayMs, ref busAddress, ref phoneNumber, ref ipType, ref ipAddress, ref tcpPort);
            SelectAddress.Close();
            SelectAddress = null;
            return Result;
        }

        /// <summary>
        /// Sends the request with the resource and delayMs and waits up to 10 seconds. The outcome
        /// of the wait is not returned early; the opcode test below can only turn it into Error. On
        /// Ok, hardwareID receives the CallerHardwareID of the matching UsedResources entry.
        /// </summary>
        public ResultCondition Answer(CommResource resource, ushort delayMs, ref uint hardwareID)
        {
            // With this opcode the requests goes to the communication server
            ResultCondition Result;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_CONNECT(resource, delayMs);
            Result = SendMessageAndWaitForAnswer(Message, false);
            // From this point the message is updated by the communication server
            try
            {
                ServerProtocol.ProtocolOpcodes Opcode;
                Opcode = (ServerProtocol.ProtocolOpcodes)(Message.ReceivedData[4]);
                if (Opcode != ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    Result = ResultCondition.Error;
                }
            }
            catch
            {
                Result = ResultCondition.Error;
            }
            // Example: if the reply lists this resource with LastError 0 and CallerHardwareID 7,
            // hardwareID becomes 7. With a nonzero LastError, hardwareID keeps whatever the caller
            // passed in.
            if (Result == ResultCondition.Ok)
            {
                foreach (CommResource itsComm in UsedResources)
                {
                    if ((itsComm.TypeOfRes == resource.TypeOfRes) && (itsComm.Name == resource.Name))
                    {
                        if (itsComm.LastError != 0)
                        {
                            break;
                        }
                        hardwareID = itsComm.CallerHardwareID;
                        break;
                    }
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Asks the server to connect the resource, passing delayMs in the request, and waits up to
        /// 10 seconds. On Ok, hardwareID receives the caller hardware ID of the resource.
        /// </summary>
        public ResultCondition Connect(CommResource resource, ushort delayMs, ref uint hardwareID)
        {
            // With this opcode the requests goes to the communication server
            ResultCondition Result;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_CONNECT(resource, delayMs);
            Result = SendMessageAndWaitForAnswer(Message, false);
            // From this point the message is updated by the communication server
            try
            {
                ServerProtocol.ProtocolOpcodes Opcode;
                Opcode = (ServerProtocol.ProtocolOpcodes)(Message.ReceivedData[4]);
                if (Opcode != ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    Result = ResultCondition.Error;
                }
            }
            catch
            {
                Result = ResultCondition.Error;
            }
            // UsedResources already reflects this reply here, because PeriodicManagement passes
            // status frames through UpdateResourcesStatus before releasing the waiting request.
            // The match needs both type and name.
            if (Result == ResultCondition.Ok)
            {
                foreach (CommResource itsComm in UsedResources)
                {
                    if ((itsComm.TypeOfRes == resource.TypeOfRes) && (itsComm.Name == resource.Name))
                    {
                        if (itsComm.LastError != 0)
                        {
                            break;
                        }
                        hardwareID = itsComm.CallerHardwareID;
                        break;
                    }
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Success needs an answer with opcode OP_C_GET_MY_RES_STATUS, which has also refreshed
        /// UsedResources by the time this returns.
        /// </summary>
        public ResultCondition Disconnect(CommResource resource, uint hardwareID)
        {
            // With this opcode the requests goes to the communication server
            ResultCondition Result;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_DISCONNECT(resource, hardwareID);
            Result = SendMessageAndWaitForAnswer(Message, false);
            // From this point the message is updated by the communication server
            try
            {
                ServerProtocol.ProtocolOpcodes Opcode;
                Opcode = (ServerProtocol.ProtocolOpcodes)(Message.ReceivedData[4]);
                if (Opcode != ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }
        
        /// <summary>
        /// hardwareID receives the ListenerHardwareID of the entry matching type and name. Unlike
        /// Connect, a nonzero LastError does not stop the copy, and hardwareID is unchanged when no
        /// entry matches.
        /// </summary>
        public ResultCondition OpenForIncomingCalls(CommResource resource, ref uint hardwareID)
        {
            // With this opcode the requests goes to the communication server
            ResultCondition Result;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_OPEN_LISTEN(resource);
            Result = SendMessageAndWaitForAnswer(Message, false);
            // From this point the message is updated by the communication server
            try
            {
                ServerProtocol.ProtocolOpcodes Opcode;
                Opcode = (ServerProtocol.ProtocolOpcodes)(Message.ReceivedData[4]);
                if (Opcode != ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            if (Result == ResultCondition.Ok)
            {
                foreach (CommResource itsComm in UsedResources)
                {
                    if ((itsComm.TypeOfRes == resource.TypeOfRes) && (itsComm.Name == resource.Name))
                    {
                        hardwareID = itsComm.ListenerHardwareID;
                        break;
                    }
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Like Disconnect, success means an OP_C_GET_MY_RES_STATUS answer, and that answer has
        /// already updated UsedResources.
        /// </summary>
        public ResultCondition CloseForIncomingCalls(CommResource resource, uint hardwareID)
        {
            // With this opcode the requests goes to the communication server
            ResultCondition Result;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_CLOSE_LISTEN(resource, hardwareID);
            Result = SendMessageAndWaitForAnswer(Message, false);
            // From this point the message is updated by the communication server
            try
            {
                ServerProtocol.ProtocolOpcodes Opcode;
                Opcode = (ServerProtocol.ProtocolOpcodes)(Message.ReceivedData[4]);
                if (Opcode != ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }
        
        public ResultCondition AddLink(uint hardwareID, ref uint softwareID)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            ServerProtocol.ServerMessage Message;
            // uint.MaxValue is what the caller gets when the request fails or the answer carries
            // another opcode.
            softwareID = uint.MaxValue;
            Message = ServerProtocol.Create_C_OPEN_LINK(hardwareID);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                // The answer echoes the request opcode OP_C_OPEN_LINK; the new software ID is
                // decoded from it.
                if ((Opcode == ServerProtocol.ProtocolOpcodes.OP_C_OPEN_LINK))
                {
                    softwareID = ServerProtocol.Elab_S_LINK_OPENED(Message, ref hardwareID);
                }
                else
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }
        
        /// <summary>
        /// Success is an OP_S_ACK answer; OP_S_NACK or any other opcode gives Error.
        /// </summary>
        public ResultCondition RemoveLink(uint hardwareID, uint softwareID)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_CLOSE_LINK(hardwareID, softwareID);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                if ((Opcode != ServerProtocol.ProtocolOpcodes.OP_S_ACK))
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }
        
        /// <summary>
        /// Success is an OP_S_ACK answer. Background messages themselves arrive separately, as
        /// unmatched OP_C_REMOVE_MESSAGE frames raised through BackGroundMessageReceived.
        /// </summary>
        public ResultCondition RemoveBackGroundMessage(uint hardwareID, uint softwareID, uint messageID)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_REMOVE_MESSAGE(hardwareID, softwareID, messageID);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                if ((Opcode != ServerProtocol.ProtocolOpcodes.OP_S_ACK))
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }
        
        /// <summary>
        /// Success is an OP_S_ACK answer; any other opcode gives Error.
        /// </summary>
        public ResultCondition SuspendBackGroundMessage(uint hardwareID, uint softwareID)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_SUSPEND_BACKGROUND_MESSAGES(hardwareID, softwareID);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                if ((Opcode != ServerProtocol.ProtocolOpcodes.OP_S_ACK))
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }
        
        /// <summary>
        /// Success is an OP_S_ACK answer; any other opcode gives Error.
        /// </summary>
        public ResultCondition RestoreBackGroundMessage(uint hardwareID, uint softwareID)
        {
            ResultCondition Result = ResultCondition.Ok;
            ServerProtocol.ProtocolOpcodes Opcode;
            ServerProtocol.ServerMessage Message;
            Message = ServerProtocol.Create_C_RESTORE_BACKGROUND_MESSAGES(hardwareID, softwareID);
            Result = this.SendMessageAndWaitForAnswer(Message, false);
            if ((Result != ResultCondition.Ok))
            {
                return Result;
            }
            try
            {
                Opcode = ((ServerProtocol.ProtocolOpcodes)Message.ReceivedData[4]);
                if ((Opcode != ServerProtocol.ProtocolOpcodes.OP_S_ACK))
                {
                    Result = ResultCondition.Error;
                }
            }
            catch (Exception e)
            {
                Result = ResultCondition.Error;
            }
            return Result;
        }

        /// <summary>
        /// Returns fixed English text for each key and an empty string for a value outside the
        /// enum. The %1 in QUERY_DOWNLOAD_SERVER is replaced by the caller. The ampersands mark
        /// access keys on Windows Forms labels and buttons.
        /// </summary>
        public string GetLocalizedText(LOCALIZED_MESSAGES msgID)
        {
            switch (msgID)
            {
                case LOCALIZED_MESSAGES.START_CONTACT_SERVER:

                    return "Contacting communication server...";
                case LOCALIZED_MESSAGES.START_INVOKE_SERVER:

                    return "Starting communication server...";
                case LOCALIZED_MESSAGES.QUERY_DOWNLOAD_SERVER:

                    return "This application needs the program \"FenreMex version %1\" that is not actually installed onto your PC. Do you want to download it now ?";
                case LOCALIZED_MESSAGES.START_DOWNLOAD_SERVER:

                    return "Downloading communication server...";
                case LOCALIZED_MESSAGES.START_INSTALL_SERVER:

                    return "Installing communication server...";
                case LOCALIZED_MESSAGES.CONNECT_SHOW_STATUS:

                    return "Connection status";
                case LOCALIZED_MESSAGES.CONNECT_ABORT_BUTTON:

                    return "Cancel";
                case LOCALIZED_MESSAGES.CONNECT_RES_NAME:

                    return "Resource";
                case LOCALIZED_MESSAGES.CONNECT_RES_STATUS:

                    return "Status";
                case LOCALIZED_MESSAGES.SELRES_TITLE:

                    return "Communication resources";
                case LOCALIZED_MESSAGES.SELRES_BUT_CONFIG:

                    return "&Configure";
                case LOCALIZED_MESSAGES.SELRES_BUT_OK:

                    return "&Ok";
                case LOCALIZED_MESSAGES.SELRES_BUT_CANCEL:

                    return "C&ancel";
                case LOCALIZED_MESSAGES.SELADD_TITLE:

                    return "Select the plant/device connection parameters";
                case LOCALIZED_MESSAGES.SELADD_LBL_TIMEOUT:

                    return "&Timeout for answers (ms):";
                case LOCALIZED_MESSAGES.SELADD_LBL_DELAY:

                    return "&Delay between messages (ms):";
                case LOCALIZED_MESSAGES.SELADD_LBL_MODBUS:

                    return "&ModBus address:";
                case LOCALIZED_MESSAGES.SELADD_LBL_PHONE:

                    return "Phone &number:";
                case LOCALIZED_MESSAGES.SELADD_LBL_ETHERNET:

                    return "IP address type:";
                case LOCALIZED_MESSAGES.SELADD_LBL_IP_EXPLICIT:

                    return "&Explicit";
                case LOCALIZED_MESSAGES.SELADD_LBL_IP_SIMONE:

                    return "&Simone";
                case LOCALIZED_MESSAGES.SELADD_LBL_IP_TUNNEL:

                    return "&Tunnel";
                case LOCALIZED_MESSAGES.SELADD_LBL_IPADDRESS:

                    return "&IP address or DNS name:";
                case LOCALIZED_MESSAGES.SELADD_LBL_TCPPORT:

                    return "&TCP port:";
                case LOCALIZED_MESSAGES.SELADD_BUT_OK:

                    return "&Ok";
                case LOCALIZED_MESSAGES.SELADD_BUT_CANCEL:

                    return "C&ancel";
                case LOCALIZED_MESSAGES.RES_STATUS_NOT_AVAILABLE:

                    return "not available";
                case LOCALIZED_MESSAGES.RES_STATUS_FREE:

                    return "closed";
                case LOCALIZED_MESSAGES.RES_STATUS_OWNING:

                    return "opening";
                case LOCALIZED_MESSAGES.RES_STATUS_OWNED:

                    return "open";
                case LOCALIZED_MESSAGES.RES_STATUS_LISTENING:

                    return "waiting for incoming connections";
                case LOCALIZED_MESSAGES.RES_STATUS_CONNECTING:

                    return "connecting to the plant";
                case LOCALIZED_MESSAGES.RES_STATUS_CONNECTED:

                    return "connected";
                case LOCALIZED_MESSAGES.RES_STATUS_DATAEXCHANGED:

                    return "communication in progress";
                case LOCALIZED_MESSAGES.RES_STATUS_DISCONNECTING:

                    return "disconnecting";
                case LOCALIZED_MESSAGES.RES_STATUS_DISCONNECTED:

                    return "disconnected";
                case LOCALIZED_MESSAGES.RES_STATUS_RELEASING:

                    return "closing";
                case LOCALIZED_MESSAGES.RES_STATUS_NOTOWNED:

                    return "error opening";
            }
            return "";
        }
        
        /// <summary>
        /// One timer round: check that the server is alive, parse at most one complete frame from
        /// RxBuffer, then send at most one queued message. When the server is gone, it first
        /// releases every pending request. Only on a later tick, with nothing pending, does it
        /// disable the timer and raise ServerClosed.
        /// </summary>
        private void PeriodicManagement(object sender, EventArgs e)
        {
            bool ServerIsAlive = false;
            if (this.ServerSocket != null)
            {
                if (this.ServerSocket.Connected)
                {
                    ServerIsAlive = true;
                    DateTime AtTimeNow;
                    AtTimeNow = DateTime.Now;
                    TimeSpan ElapsedTime;
                    ElapsedTime = AtTimeNow.Subtract(this.LastRxTime);
                    // The socket is probed only after a quiet second. Poll for read returning true
                    // with nothing available is how a socket reports that the peer closed.
                    // LastRxTime is reset so the next probe is again a second away.
                    if ((ElapsedTime.TotalMilliseconds > 1000))
                    {
                        this.LastRxTime = DateTime.Now;
                        try
                        {
                            if ((this.ServerSocket.Poll(1, SelectMode.SelectRead) && (this.ServerSocket.Available == 0)))
                            {
                                ServerIsAlive = false;
                            }
                        }
                        catch (SocketException se)
                        {
                        }
                    }
                }
            }
            if (ServerIsAlive == false)
            {
                // Queued messages are no longer sent. Those expecting an answer join the waiting
                // list, so their callers are released below instead of waiting out the timeout.
                if ((this.MessagesToBeSent != null))
                {
                    while ((this.MessagesToBeSent.Count > 0))
                    {
                        ServerProtocol.ServerMessage oneMessage;
                        oneMessage = this.MessagesToBeSent[0];
                        this.MessagesToBeSent.RemoveAt(0);
                        if ((oneMessage.NeedImmediateAnswer && (this.MessagesWaitingAnswer != null)))
                        {
                            this.MessagesWaitingAnswer.Add(oneMessage);
                        }
                    }
                }
                if (((this.MessagesWaitingAnswer != null) 
                            && (this.MessagesWaitingAnswer.Count > 0)))
                {
                    // Each waiting request gets a copy of a locally built OP_C_WRITE_ID frame as
                    // its answer, which FormattedMsg labels OP_S_CLOSED. A nonzero ReceiveDataSize
                    // ends the caller's wait, and the opcode checks in the request methods then
                    // give Error. The return defers ServerClosed to a later tick.
                    ServerProtocol.ServerMessage KaMessage;
                    KaMessage = ServerProtocol.CreateMessage(ServerProtocol.ProtocolOpcodes.OP_C_WRITE_ID, null);
                    foreach (ServerProtocol.ServerMessage oneMessage in this.MessagesWaitingAnswer)
                    {
                        Array.Copy(KaMessage.SentData, 0, oneMessage.ReceivedData, 0, KaMessage.SentData.Length);
                        oneMessage.ReceiveDataSize = KaMessage.SentDataSize;
                    }
                    this.MessagesWaitingAnswer.Clear();
                    return;
                }
                if ((this.ExecutionTimer != null))
                {
                    this.ExecutionTimer.Enabled = false;
                }
                this.OnServerClosed(null);
                return;
            }
            try
            {
                lock (this.LockingObject)
                {
                    // Frame layout: bytes 0-1 hold the total length, low byte first, including the
                    // 2-byte checksum at the end. Bytes 2-3 are the message ID, byte 4 the opcode,
                    // then the fields follow. Example: leading bytes 0C 00 mean a 12-byte frame
                    // whose checksum is bytes 10-11. Nothing happens until the whole frame has
                    // arrived.
                    if (((this.RxBuffer != null) 
                                && (this.RxBuffer.Length >= 2)))
                    {
                        ushort ProtocolMsgSize;
                        ProtocolMsgSize = this.RxBuffer[1];
                        ProtocolMsgSize = ((ushort)((ushort)(ProtocolMsgSize << 8) + this.RxBuffer[0]));
                        if ((this.RxBuffer.Length >= ProtocolMsgSize))
                        {
                            ushort ProtocolCksum;
                            // The stored checksum is the last two bytes, low byte first, compared
                            // with ServerProtocol.CalcCksum over the bytes before them. On a
                            // mismatch the whole buffer is dropped, including any later frames
                            // already in it, and parsing resumes with newly received data.
                            ProtocolCksum = ((ushort)(((ushort)(this.RxBuffer[(ProtocolMsgSize - 1)] << 8)) + this.RxBuffer[(ProtocolMsgSize - 2)]));
                            ushort CalcolatedCksum;
                            CalcolatedCksum = ServerProtocol.CalcCksum(this.RxBuffer, ((ushort)(ProtocolMsgSize - 2)));
                            if ((ProtocolCksum != CalcolatedCksum))
                            {
                                this.RxBuffer = null;
                            }
                            else
                            {
                                ServerProtocol.ProtocolOpcodes Opcode;
                                byte[] MessageBuffer;
                                byte[] WorkingBuffer;
                                ushort MessageID;
                                // The frame is copied into a fresh 2048-byte buffer and the
                                // remainder of RxBuffer becomes a new, shorter array. Frames after
                                // it are parsed on later ticks, one per tick.
                                MessageBuffer = new byte[2048];
                                Array.Copy(this.RxBuffer, 0, MessageBuffer, 0, ProtocolMsgSize);
                                WorkingBuffer = new byte[(this.RxBuffer.Length - ProtocolMsgSize)];
                                Array.Copy(this.RxBuffer, ProtocolMsgSize, WorkingBuffer, 0, (this.RxBuffer.Length - ProtocolMsgSize));
                                this.RxBuffer = WorkingBuffer;
                                WorkingBuffer = null;
                                // Message ID from bytes 2-3, low byte first: bytes 05 01 give
                                // 0x0105, that is 261.
                                MessageID = MessageBuffer[3];
                                MessageID = ((ushort)((ushort)(MessageID << 8) + MessageBuffer[2]));
                                Opcode = ((ServerProtocol.ProtocolOpcodes)MessageBuffer[4]);
                                // Only the listed opcodes are acted on; any other complete frame
                                // has already been cut from the buffer and is simply dropped.
                                switch (Opcode)
                                {
                                    case ServerProtocol.ProtocolOpcodes.OP_C_OPEN_LINK:
                                    case ServerProtocol.ProtocolOpcodes.OP_C_ADD_MESSAGE:
                                    case ServerProtocol.ProtocolOpcodes.OP_C_REMOVE_MESSAGE:
                                    case ServerProtocol.ProtocolOpcodes.OP_S_ACK:
                                    case ServerProtocol.ProtocolOpcodes.OP_S_NACK:
                                    case ServerProtocol.ProtocolOpcodes.OP_S_CLIENT_ID:
                                    case ServerProtocol.ProtocolOpcodes.OP_C_GET_RES_LIST:
                                    case ServerProtocol.ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:
                                    case ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:
                                        // Status frames update UsedResources and raise events
                                        // before being matched to a waiting request. A request
                                        // waiting on this reply therefore sees the updated list
                                        // when its wait ends.
                                        if ((Opcode == ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS))
                                        {
                                            ServerProtocol.ServerMessage AnswerMessage;
                                            AnswerMessage = new ServerProtocol.ServerMessage();
                                            Array.Copy(MessageBuffer, 0, AnswerMessage.ReceivedData, 0, ProtocolMsgSize);
                                            AnswerMessage.ReceiveDataSize = ProtocolMsgSize;
                                            this.UpdateResourcesStatus(AnswerMessage, true);
                                        }
                                        // ID 65535 marks a frame not tied to any request; it is
                                        // never matched, and only the status update above acts on
                                        // it.
                                        if ((MessageID != 65535))
                                        {
                                            bool MessageFound = false;
                                            if ((this.MessagesWaitingAnswer != null))
                                            {
                                                // The loop breaks right after Remove, because
                                                // continuing a foreach over a List that has changed
                                                // throws.
                                                foreach (ServerProtocol.ServerMessage oneMessage in this.MessagesWaitingAnswer)
                                                {
                                                    if ((oneMessage.MessageID == MessageID))
                                                    {
                                                        Array.Copy(MessageBuffer, 0, oneMessage.ReceivedData, 0, ProtocolMsgSize);
                                                        oneMessage.ReceiveDataSize = ProtocolMsgSize;
                                                        this.MessagesWaitingAnswer.Remove(oneMessage);
                                                        MessageFound = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if ((MessageFound == false))
                                            {
                                                // A frame with an ID no request waits for and opcode
                                                // OP_C_REMOVE_MESSAGE is a background message passed
                                                // to BackGroundMessageReceived. Other unmatched
                                                // answers are dropped.
                                                if ((Opcode == ServerProtocol.ProtocolOpcodes.OP_C_REMOVE_MESSAGE))
                                                {
                                                    ServerProtocol.ServerMessage AnswerMessage;
                                                    AnswerMessage = new ServerProtocol.ServerMessage();
                                                    Array.Copy(MessageBuffer, 0, AnswerMessage.ReceivedData, 0, ProtocolMsgSize);
                                                    AnswerMessage.ReceiveDataSize = ProtocolMsgSize;
                                                    ServerProtocol.MessageAnswer BackgroundMessageAnswer;
                                                    BackgroundMessageAnswer = ServerProtocol.Elab_S_MESSAGE(AnswerMessage);
                                                    this.OnBackGroundMessageReceived(BackgroundMessageAnswer);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // The message joins the waiting list before it is sent, so its answer can be matched
            // on any later tick. A Send error is ignored, and the caller then waits until its
            // 10-second limit.
            if (((this.MessagesToBeSent != null) 
                        && (this.MessagesToBeSent.Count > 0)))
            {
                ServerProtocol.ServerMessage message;
                message = this.MessagesToBeSent[0];
                this.MessagesToBeSent.RemoveAt(0);
                if ((message.NeedImmediateAnswer && (this.MessagesWaitingAnswer != null)))
                {
                    this.MessagesWaitingAnswer.Add(message);
                }
                if ((this.ServerSocket != null))
                {
                    try
                    {
                        this.ServerSocket.Send(message.SentData, ((int)(message.SentDataSize)), SocketFlags.None);
                    }
                    catch (Exception)
                    {
                    }
                }
                message = null;
            }
        }
        
        /// <summary>
        /// Queues the message and blocks the calling thread, pumping Windows messages every 10 ms
        /// so the timer's PeriodicManagement can send it and copy the answer in. The wait ends on
        /// an answer (nonzero ReceiveDataSize), after 10 seconds, on a missing or disconnected
        /// socket, or on abort when checkAbort is set. A null message or a torn-down component
        /// gives Error at once.
        /// </summary>
        public ResultCondition SendMessageAndWaitForAnswer(ServerProtocol.ServerMessage message, bool checkAbort)
        {
            ResultCondition result = ResultCondition.Error;
            DateTime StartTime;
            StartTime = DateTime.Now;
            if ((message != null))
            {
                // This flag puts the message on MessagesWaitingAnswer when it is sent, which is
                // how its answer is found by ID.
                message.NeedImmediateAnswer = true;
                if ((this.MessagesToBeSent != null))
                {
                    this.MessagesToBeSent.Add(message);
                    while (true)
                    {
                        // DoEvents also dispatches other UI events, so other handlers, including
                        // ones that start another request, can run during the wait.
                        Application.DoEvents();
                        if ((message.ReceiveDataSize > 0))
                        {
                            break;
                        }
                        if (((((DateTime.Now - StartTime).TotalSeconds > 10) || (this.ServerSocket == null))
                                    || ((this.ServerSocket.Connected == false) || (checkAbort && (this.m_abort == true)))))
                        {
                            break;
                        }
                        Thread.Sleep(10);
                    }
                    // A disconnect outranks an answer: a request answered just before the server
                    // closed still returns ServerClosed.
                    if ((this.ServerSocket != null))
                    {
                        if ((this.ServerSocket.Connected == false))
                        {
                            result = ResultCondition.ServerClosed;
                        }
                        else if ((message.ReceiveDataSize > 0))
                        {
                            result = ResultCondition.Ok;
                        }

                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Merges a status list from the server into UsedResources, keyed by GetUniqueName: known
        /// entries are updated in place, new ones appended and entries absent from the reply
        /// removed. A null message counts as an empty reply and removes everything. HasBeenModified
        /// tracks only additions, removals and Status changes, so a change to other fields alone
        /// raises no events.
        /// </summary>
        private void UpdateResourcesStatus(ServerProtocol.ServerMessage message, bool CanRaiseEvent)
        {
            bool HasBeenModified = false;
            List<CommResource> NewRes;
            if ((message == null))
            {
                NewRes = new List<CommResource>();
            }
            else
            {
                NewRes = ServerProtocol.Elab_S_MY_RES_STATUS(message);
            }
            foreach (CommResource itsNewRes in NewRes)
            {
                string NewResUniqueName;
                NewResUniqueName = itsNewRes.GetUniqueName();
                bool RessourceAlreadyPresent = false;
                if ((this.UsedResources != null))
                {
                    foreach (CommResource itsRes in this.UsedResources)
                    {
                        if ((NewResUniqueName == itsRes.GetUniqueName()))
                        {
                            if ((itsRes.Status != itsNewRes.Status))
                            {
                                HasBeenModified = true;
                            }
                            // Fields are copied into the existing object instead of replacing it,
                            // so references already handed out, such as event args or the list
                            // from GetUsedResourcesList, see the new values.
                            itsRes.Status = itsNewRes.Status;
                            itsRes.LastError = itsNewRes.LastError;
                            itsRes.CallerHardwareID = itsNewRes.CallerHardwareID;
                            itsRes.CallerConfig = itsNewRes.CallerConfig;
                            itsRes.CallerParameters = itsNewRes.CallerParameters;
                            itsRes.ListenerHardwareID = itsNewRes.ListenerHardwareID;
                            itsRes.ListenerConfig = itsNewRes.ListenerConfig;
                            itsRes.ListenerParameters = itsNewRes.ListenerParameters;
                            itsRes.RemoteCaller = itsNewRes.RemoteCaller;
                            RessourceAlreadyPresent = true;
                            break;
                        }
                    }
                }
                if ((RessourceAlreadyPresent == false))
                    if ((this.UsedResources != null))
                    {
                        this.UsedResources.Add(itsNewRes);
                        HasBeenModified = true;
                    }
            }
            bool RetryRemovingOldRes;
            RetryRemovingOldRes = true;
            // Each removal restarts the scan, because a List cannot change during its own foreach.
            // With two stale entries the loop runs three passes: one removal in each of the first
            // two, none in the last.
            while ((RetryRemovingOldRes == true))
            {
                RetryRemovingOldRes = false;
                if ((this.UsedResources != null))
                {
                    foreach (CommResource itsRes in this.UsedResources)
                    {
                        string UsedResUniqueName;
                        UsedResUniqueName = itsRes.GetUniqueName();
                        bool ResourceToBeRemoved = true;
                        foreach (CommResource itsNewRes in NewRes)
                        {
                            string NewResUniqueName;
                            NewResUniqueName = itsNewRes.GetUniqueName();
                            if ((UsedResUniqueName == NewResUniqueName))
                            {
                                ResourceToBeRemoved = false;
                                break;
                            }
                        }
                        if ((ResourceToBeRemoved == true))
                        {
                            this.UsedResources.Remove(itsRes);
                            HasBeenModified = true;
                            RetryRemovingOldRes = true;
                            break;
                        }
                    }
                }
            }
            // Events fire only when CanRaiseEvent is true. ResourceStatusChanged comes first; then
            // each resource currently RemoteDisconnected or RemoteConnected raises its event,
            // whether or not it is the one that changed.
            if ((HasBeenModified && CanRaiseEvent))
            {
                this.OnResourceStatusChanged(null);
                if ((this.UsedResources != null))
                {
                    foreach (CommResource itsRes in this.UsedResources)
                    {
                        if ((itsRes.Status == CommResource.ResourceStatus.RemoteDisconnected))
                        {
                            this.OnRemoteDisconnected(itsRes);
                        }
                        if ((itsRes.Status == CommResource.ResourceStatus.RemoteConnected))
                        {
                            this.OnIncomingCall(itsRes);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds one readable log line: timestamp, opcode name, padding to column 60, then the
        /// frame in hex. Frames from the server are named with S_ labels although they carry the
        /// request's C_ opcode. OP_C_WRITE_ID from the server shows as OP_S_CLOSED, matching the
        /// frame PeriodicManagement builds when the server is gone. On any exception the text built
        /// so far is returned.
        /// </summary>
        private string FormattedMsg(bool fromserver, byte[] message, int messageSize)
        {
            string Temp = "";
            try
            {
                Temp = (DateTime.Now.ToShortDateString() + (" " 
                            + (DateTime.Now.ToLongTimeString() + " - ")));
                ServerProtocol.ProtocolOpcodes Opcode;
                Opcode = ((ServerProtocol.ProtocolOpcodes)message[4]);
                if (fromserver)
                {
                    switch (Opcode)
                    {
                        case ServerProtocol.ProtocolOpcodes.OP_C_WRITE_ID:

                            Temp = (Temp + "OP_S_CLOSED");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_S_ACK:

                            Temp = (Temp + "OP_S_ACK");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_S_NACK:

                            Temp = (Temp + "OP_S_NACK");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_S_CLIENT_ID:

                            Temp = (Temp + "OP_S_CLIENT_ID");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_GET_RES_LIST:

                            Temp = (Temp + "OP_S_RES_LIST");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:

                            Temp = (Temp + "OP_S_RES_CONFIG");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:

                            Temp = (Temp + "OP_S_MY_RES_STATUS");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_OPEN_LINK:

                            Temp = (Temp + "OP_S_LINK_OPENED");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_ADD_MESSAGE:

                            Temp = (Temp + "OP_S_MESSAGE_ADDED");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_REMOVE_MESSAGE:

                            Temp = (Temp + "OP_S_MESSAGE");
                            break;
                    }
                }
                else
                {
                    switch (Opcode)
                    {
                        case ServerProtocol.ProtocolOpcodes.OP_C_WRITE_ID:

                            Temp = (Temp + "OP_C_WRITE_ID");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_GET_RES_LIST:

                            Temp = (Temp + "OP_C_GET_RES_LIST");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:

                            Temp = (Temp + "OP_C_SHOW_RES_CONFIG");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:

                            Temp = (Temp + "OP_C_GET_MY_RES_STATUS");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_CONNECT:

                            Temp = (Temp + "OP_C_CONNECT");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_DISCONNECT:

                            Temp = (Temp + "OP_C_DISCONNECT");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_OPEN_LINK:

                            Temp = (Temp + "OP_C_OPEN_LINK");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_CLOSE_LINK:

                            Temp = (Temp + "OP_C_CLOSE_LINK");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_OPEN_LISTEN:

                            Temp = (Temp + "OP_C_OPEN_LISTEN");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_CLOSE_LISTEN:

                            Temp = (Temp + "OP_C_CLOSE_LISTEN");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_ADD_MESSAGE:

                            Temp = (Temp + "OP_C_ADD_MESSAGE");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_REMOVE_MESSAGE:

                            Temp = (Temp + "OP_C_REMOVE_MESSAGE");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_SUSPEND_BACKGROUND_MESSAGES:

                            Temp = (Temp + "OP_C_SUSPEND_BACKGROUND_MESSAGES");
                            break;
                        case ServerProtocol.ProtocolOpcodes.OP_C_RESTORE_BACKGROUND_MESSAGES:

                            Temp = (Temp + "OP_C_RESTORE_BACKGROUND_MESSAGES");
                            break;
                    }
                }
                Temp = (Temp + new string(' ', 60 - Temp.Length));
                // Header in hex, bytes in array order: -LLHH size, a space, the two ID bytes, a
                // space, then the opcode byte.
                Temp = (Temp + ("-" + message[0].ToString("X2")));
                Temp = (Temp + (message[1].ToString("X2") + " "));
                Temp = (Temp + (message[2].ToString("X2") + message[3].ToString("X2")));
                Temp = (Temp + (" " + message[4].ToString("X2")));
                int Indx;
                Indx = 5;
                // Fields run up to the 2-byte checksum, each starting with a type byte. Types 0x0,
                // 0x2 and 0x4 carry 1, 2 and 4 data bytes. Type 0xA carries a 2-byte length, low
                // byte first, that also counts the type and length bytes, so 07 00 means 7 - 3 = 4
                // data bytes. Any other type shows no data, and the next byte is read as a new
                // type.
                while ((Indx < (messageSize - 2)))
                {
                    int FieldType;
                    FieldType = message[Indx];
                    Temp = (Temp + (" |" + (FieldType.ToString("X2") + " ")));
                    Indx = (Indx + 1);
                    int Length;
                    Length = 0;
                    switch (FieldType)
                    {
                        case 0x0:
                            Length = 1;
                            break;
                        case 0x2:
                            Length = 2;
                            break;
                        case 0x4:
                            Length = 4;
                            break;
                        case 0xA:
                            Temp = (Temp + (message[Indx].ToString("X2") + (message[(Indx + 1)].ToString("X2") + " ")));
                            Length = message[(Indx + 1)];
                            Length = (Length * 256);
                            Length = (Length + message[Indx]);
                            Length = (Length - 3);
                            Indx = (Indx + 2);
                            break;
                    }
                    ushort count;
                    count = 0;
                    while ((count < Length))
                    {
                        Temp = (Temp + message[Indx].ToString("X2"));
                        Indx = (Indx + 1);
                        count = ((ushort)(count + 1));
                    }
                }
                // Indx now points at the checksum, printed low byte first after the slashes.
                Temp = (Temp + (" //" + (message[Indx].ToString("X2") + message[(Indx + 1)].ToString("X2"))));
            }
            catch (Exception e)
            {
            }
            return Temp;
        }
        
        /// <summary>
        /// Only the components container is disposed here; the socket, the timer and the settings
        /// file are dealt with by Terminate.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Creates the container that Dispose releases; both constructors call this before
        /// Constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
