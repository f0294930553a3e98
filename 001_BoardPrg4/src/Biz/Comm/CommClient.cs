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

    public class CommClient
    {
        public delegate void IncomingCallEventHandler(object sender, CallNotificationEventArgs e);

        public delegate void RemoteDisconnectedEventHandler(object sender, CallNotificationEventArgs e);

        public delegate void BackGroundMessageReceivedEventHandler(object sender, BackGroundMessageReceivedEventArgs e);

        private const string REQUIREDCOMMSERVERVERSION = "1.0";

        private const string SETUPFILE = "SETUP_";

        private const string SETUPFILEEXT = ".EXE";

        private const string KEY_SERVER_PORT = "Comm_ServerPort";

        public const string KEY_RES_CONFIG = "Comm_ResConfig_";

        public const string KEY_SELECTED_RESOURCE = "Comm_SelectedResource";

        public const string KEY_UPDATE_SITE = "Comm_UpdateSite";

        private Timer locExecutionTimer;

        private Socket locServerSocket;

        private ManualResetEvent locConnectDone;

        private byte locServerVersion;

        private uint locClientID;

        private List<ServerMessage> locMessagesToBeSent;

        private List<ServerMessage> locMessagesWaitingAnswer;

        private List<CommResource> locAvailableResources;

        private List<CommResource> locUsedResources;

        private object locLockingObject;

        private byte[] locPartialRxBuffer;

        private byte[] locRxBuffer;

        private DateTime locLastRxTime;

        private Form locOwnerForm;

        private SpecificSettings locSettings;

        private Languages locLanguages;

        private ConnectStatusForm locConnectForm;

        private bool locAbortSendAndWait;

        private checkForAbort locAbortCallBack;

        public event EventHandler ServerClosed;

        public event EventHandler ResourcesListChanged;

        public event EventHandler ResourceStatusChanged;

        public event BackGroundMessageReceivedEventHandler BackGroundMessageReceived;

        public event RemoteDisconnectedEventHandler RemoteDisconnected;

        public event IncomingCallEventHandler IncomingCall;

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
                if (socket.Connected)
                {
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
            if (locConnectDone != null)
            {
                locConnectDone.Set();
            }
        }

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
            Socket socket = commClient.locServerSocket;
            if (socket == null)
            {
                return;
            }
            int num;
            try
            {
                num = socket.EndReceive(ar);
            }
            catch (Exception)
            {
                num = 0;
            }
            if (num > 0)
            {
                commClient.locLastRxTime = DateTime.Now;
                lock (commClient.locLockingObject)
                {
                    try
                    {
                        if (commClient.locRxBuffer == null)
                        {
                            commClient.locRxBuffer = new byte[num];
                            Array.Copy(commClient.locPartialRxBuffer, 0, commClient.locRxBuffer, 0, num);
                        }
                        else
                        {
                            byte[] array = new byte[commClient.locRxBuffer.Length + num];
                            Array.Copy(commClient.locRxBuffer, 0, array, 0, commClient.locRxBuffer.Length);
                            Array.Copy(commClient.locPartialRxBuffer, 0, array, commClient.locRxBuffer.Length, num);
                            commClient.locRxBuffer = array;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex.Message);
                    }
                }
            }
            if (commClient.locServerSocket != null && commClient.locServerSocket.Connected)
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

        public CommClient()
        {
            locExecutionTimer = new Timer();
            locExecutionTimer.Tick += PeriodicManagement;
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

        public bool Initialize(string applicationTitle, Form owner, SpecificSettings settings, Languages languages, checkForAbort callBack)
        {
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
            locClientID = 0u;
            locServerVersion = 0;
            locMessagesToBeSent.Clear();
            locMessagesWaitingAnswer.Clear();
            locAvailableResources.Clear();
            locUsedResources.Clear();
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
            int num = 1117;
            if (locSettings != null)
            {
                num = Convert.ToInt32(locSettings.getSetting(SpecificSettings.BaseElements.Configuration, "Comm_ServerPort", num.ToString()));
            }
            locServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            locConnectDone = new ManualResetEvent(false);
            try
            {
                locServerSocket.BeginConnect("localhost", num, ConnectCallback, locServerSocket);
                locConnectDone.WaitOne();
            }
            catch (Exception)
            {
            }
            if (!locServerSocket.Connected)
            {
                locServerSocket.Close();
                string text = "";
                try
                {
                    text = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    text += "\\Priveno\\Shared\\FenreMex\\";
                    text += "1.0";
                    text += "\\FenreMex.exe";
                }
                catch (Exception)
                {
                }
                if (!File.Exists(text) && MessageBox.Show(locLanguages.getMessage("ConnectingForm", "QueryDownloadServer").Replace("%1", "1.0"), "TalteZa", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DownloadCommServer(connectingForm);
                }
                if (File.Exists(text))
                {
                    connectingForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "StartingServer");
                    connectingForm.Refresh();
                    try
                    {
                        Process.Start(text);
                        Thread.Sleep(500);
                    }
                    catch (Exception)
                    {
                    }
                    DateTime now = DateTime.Now;
                    
                    DateTime now2;
                    TimeSpan delta;
                    
                    do
                    {
                        connectingForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "ContactingServer");
                        connectingForm.Refresh();
                        locServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        locConnectDone?.Close();
                        locConnectDone = new ManualResetEvent(false);
                        try
                        {
                            locServerSocket.BeginConnect("localhost", num, ConnectCallback, locServerSocket);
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
                        now2 = DateTime.Now;
                        delta = now2.Subtract(now);
                    } while (!(delta.TotalMilliseconds > 10000.0));
                }
            }
            connectingForm.Hide();
            connectingForm.Dispose();
            connectingForm = null;
            if (locExecutionTimer != null)
            {
                locExecutionTimer.Enabled = true;
            }
            if (locServerSocket.Connected && WriteClientID(applicationTitle, ref locClientID, ref locServerVersion) != ResultCondition.Ok)
            {
                locServerSocket.Close();
            }
            GetResourceList(ResourceType.AnyRes);
            GetUsedResourcesList(updateThem: true);
            locAbortSendAndWait = false;
            return locServerSocket.Connected;
        }

        private string GetInstallFileName()
        {
            string result = "";
            string text = "";
            string text2 = ("http://update.example/FenreMex/");
            if (locSettings != null)
            {
                text2 = locSettings.getSetting(SpecificSettings.BaseElements.Configuration, "Comm_UpdateSite", text2);
            }
            text2 += "1.0";
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(text2);
                httpWebRequest.UserAgent = "Priveno Update";
                httpWebRequest.KeepAlive = false;
                httpWebRequest.Timeout = 15000;
                httpWebRequest.Method = "GET";
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebRequest.HaveResponse && httpWebResponse != null)
                {
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(streamReader.ReadToEnd());
                    text = stringBuilder.ToString().ToUpper();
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
            if (text.Contains("HREF"))
            {
                string[] array = text.Split(new string[1] { "HREF" }, StringSplitOptions.RemoveEmptyEntries);
                if (array.Length != 0)
                {
                    string text4 = "SETUP_1.0";
                    List<string> list = new List<string>();
                    for (ushort num = 0; num < array.Length; num++)
                    {
                        int num2 = array[num].IndexOf(text4);
                        if (num2 >= 0 && num2 < 10)
                        {
                            string text5 = array[num].Substring(num2);
                            int num3 = text5.IndexOf(".EXE");
                            if (num3 >= 0)
                            {
                                text5 = text5.Substring(0, num3 + ".EXE".Length);
                                list.Add(text5);
                            }
                        }
                    }
                    if (list.Count > 0)
                    {
                        list.Sort();
                        result = list[list.Count - 1];
                    }
                }
            }
            return result;
        }

        private void DownloadCommServer(ConnectingForm ConnectForm)
        {
            ConnectForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "DownloadingServer");
            ConnectForm.Refresh();
            Cursor.Current = Cursors.WaitCursor;
            string installFileName = GetInstallFileName();
            string text = ("http://update.example/FenreMex/");
            if (locSettings != null)
            {
                text = locSettings.getSetting(SpecificSettings.BaseElements.Configuration, "Comm_UpdateSite", text);
            }
            text = text + "1.0" + "/" + installFileName;
            string text2 = new SpecialFolders("Priveno", "BoardPrg4").commonFolder;
            text2 += "\\Temp";
            string text3 = text2;
            text3 = text3 + "\\" + installFileName;
            try
            {
                Directory.Delete(text2, recursive: true);
            }
            catch (Exception)
            {
            }
            try
            {
                Directory.CreateDirectory(text2);
            }
            catch (Exception)
            {
            }
            try
            {
                WebClient webClient = new WebClient();
                webClient.Proxy = null;
                string empty = "";
                string empty2 = "";
                webClient.Credentials = new NetworkCredential(empty, empty2);
                webClient.DownloadFile(text, text3);
                ConnectForm.lblMessage.Text = locLanguages.getMessage("ConnectingForm", "InstallingServer");
                ConnectForm.Refresh();
                Process.Start(text3).WaitForExit();
            }
            catch (Exception)
            {
            }
            try
            {
                Directory.Delete(text2, recursive: true);
            }
            catch (Exception)
            {
            }
            Cursor.Current = Cursors.Default;
        }

        public void Terminate()
        {
            Destructor();
        }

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
                switch ((ProtocolOpcodes)serverMessage.ReceivedData[4])
                {
                case ProtocolOpcodes.OP_S_CLIENT_ID:
                    clientID = ServerProtocol.Elab_S_CLIENT_ID(serverMessage, out serverVersion);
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

        public List<CommResource> availableResourceList
        {
            get
            {
                return locAvailableResources;
            }
        }

        public ResultCondition ShowSelectCommResource(uint windowHandle, ResourceType selectableResourceTypes)
        {
            ResultCondition resultCondition = ResultCondition.Ok;
            resultCondition = GetResourceList(selectableResourceTypes);
            if (resultCondition != ResultCondition.Ok)
            {
                return resultCondition;
            }
            string text = "";
            if (locSettings != null)
            {
                text = locSettings.getSetting(SpecificSettings.BaseElements.UserData, "Comm_SelectedResource", text);
            }
            resultCondition = SelectCommResourceForm.execute(locSettings, locLanguages, this, windowHandle, locAvailableResources, ref text);
            if (resultCondition == ResultCondition.Ok && locSettings != null)
            {
                locSettings.setSetting(SpecificSettings.BaseElements.UserData, "Comm_SelectedResource", text);
            }
            return resultCondition;
        }

        public CommResource GetSelectedResource()
        {
            CommResource result = null;
            if (GetResourceList(ResourceType.AnyRes) != ResultCondition.Ok)
            {
                return result;
            }
            string text = "";
            if (locSettings != null)
            {
                text = locSettings.getSetting(SpecificSettings.BaseElements.UserData, "Comm_SelectedResource", text);
            }
            if (locAvailableResources != null)
            {
                foreach (CommResource locAvailableResource in locAvailableResources)
                {
                    if (locAvailableResource.Name == text)
                    {
                        result = locAvailableResource;
                        break;
                    }
                }
            }
            if (result != null)
            {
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
                    locSettings.setSetting(SpecificSettings.BaseElements.UserData, "Comm_SelectedResource", selectedResource.Name);
                }
                else
                {
                    locSettings.setSetting(SpecificSettings.BaseElements.UserData, "Comm_SelectedResource", "");
                }
            }
        }

        public string GetCommResourceConfig(ResourceType resourceType, string resourceName)
        {
            string text = "";
            if (resourceType == ResourceType.SerialPort)
            {
                text = "9600,8,N,1";
            }
            if (locSettings != null)
            {
                text = locSettings.getSetting(SpecificSettings.BaseElements.UserData, KEY_RES_CONFIG + System.Xml.XmlConvert.EncodeLocalName(resourceName), text); // the name as a settings element: a modem's name has blanks, a port's slashes
            }
            return text;
        }

        public void SetCommResourceConfig(ResourceType resourceType, string resourceName, string resourceConfig)
        {
            if (locSettings != null)
            {
                locSettings.setSetting(SpecificSettings.BaseElements.UserData, KEY_RES_CONFIG + System.Xml.XmlConvert.EncodeLocalName(resourceName), resourceConfig);
            }
        }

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

        public void showConnectStatusForm(bool showAbort)
        {
            locConnectForm.Initialize(locSettings, locLanguages, this, showAbort);
            locConnectForm.Show();
        }

        public bool updateConnectStatusForm()
        {
            locConnectForm.UpdateList();
            return locConnectForm.locCancelRequested;
        }

        public void hideConnectStatusForm()
        {
            locConnectForm.Hide();
        }

        public ResultCondition Answer(CommResource resource, ushort delayMs, ref uint hardwareID)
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

        private void PeriodicManagement(object sender, System.EventArgs e)
        {
            bool flag = false;
            if (locServerSocket != null && locServerSocket.Connected)
            {
                flag = true;
                DateTime now = DateTime.Now;
                TimeSpan val = now.Subtract(locLastRxTime);
                if (val.TotalMilliseconds > 1000.0)
                {
                    locLastRxTime = DateTime.Now;
                    try
                    {
                        // closed only if still readable with nothing to read: the pending BeginReceive may take the bytes between Poll and Available
                        flag = !locServerSocket.Poll(1, SelectMode.SelectRead) || locServerSocket.Available != 0 || !locServerSocket.Poll(1, SelectMode.SelectRead);
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            if (!flag)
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
                    ServerMessage serverMessage2 = ServerProtocol.CreateMessage(ProtocolOpcodes.OP_C_WRITE_ID, null);
                    foreach (ServerMessage item in locMessagesWaitingAnswer)
                    {
                        Array.Copy(serverMessage2.SentData, 0, item.ReceivedData, 0, serverMessage2.SentData.Length);
                        item.ReceiveDataSize = serverMessage2.SentDataSize;
                    }
                    locMessagesWaitingAnswer.Clear();
                }
                else
                {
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
                        if (locRxBuffer != null && locRxBuffer.Length >= 2)
                        {
                            ushort num = (ushort)(locRxBuffer[1] * 256 + locRxBuffer[0]);
                            if (locRxBuffer.Length >= num)
                            {
                                ushort num2 = (ushort)(locRxBuffer[num - 1] * 256 + locRxBuffer[num - 2]);
                                ushort num3 = ServerProtocol.CalcCksum(locRxBuffer, (ushort)(num - 2));
                                if (num2 != num3)
                                {
                                    locRxBuffer = null;
                                }
                                else
                                {
                                    byte[] array = new byte[2048];
                                    Array.Copy(locRxBuffer, 0, array, 0, num);
                                    byte[] array2 = new byte[locRxBuffer.Length - num];
                                    Array.Copy(locRxBuffer, num, array2, 0, locRxBuffer.Length - num);
                                    locRxBuffer = array2;
                                    ushort num4 = (ushort)(array[3] * 256 + array[2]);
                                    ProtocolOpcodes opcode = (ProtocolOpcodes)array[4];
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
                                            if (opcode == ProtocolOpcodes.OP_C_GET_MY_RES_STATUS)
                                            {
                                                ServerMessage serverMessage3 = new ServerMessage();
                                                Array.Copy(array, 0, serverMessage3.ReceivedData, 0, num);
                                                serverMessage3.ReceiveDataSize = num;
                                                UpdateResourcesStatus(serverMessage3, CanRaiseEvent: true);
                                            }
                                            if (opcode == ProtocolOpcodes.OP_C_GET_RES_LIST)
                                            {
                                                ServerMessage serverMessage4 = new ServerMessage();
                                                Array.Copy(array, 0, serverMessage4.ReceivedData, 0, num);
                                                serverMessage4.ReceiveDataSize = num;
                                                UpdateResourcesList(serverMessage4, CanRaiseEvent: true);
                                            }
                                            if (num4 != ushort.MaxValue)
                                            {
                                                bool flag2 = false;
                                                if (locMessagesWaitingAnswer != null)
                                                {
                                                    foreach (ServerMessage item2 in locMessagesWaitingAnswer)
                                                    {
                                                        if (item2.MessageID == num4)
                                                        {
                                                            Array.Copy(array, 0, item2.ReceivedData, 0, num);
                                                            item2.ReceiveDataSize = num;
                                                            locMessagesWaitingAnswer.Remove(item2);
                                                            flag2 = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (!flag2 && opcode == ProtocolOpcodes.OP_C_REMOVE_MESSAGE)
                                                {
                                                    ServerMessage serverMessage5 = new ServerMessage();
                                                    Array.Copy(array, 0, serverMessage5.ReceivedData, 0, num);
                                                    serverMessage5.ReceiveDataSize = num;
                                                    MessageAnswer answer = ServerProtocol.Elab_S_MESSAGE(serverMessage5);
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
            if (locMessagesToBeSent == null || locMessagesToBeSent.Count <= 0)
            {
                return;
            }
            ServerMessage serverMessage6 = locMessagesToBeSent[0];
            locMessagesToBeSent.RemoveAt(0);
            if (serverMessage6.NeedImmediateAnswer && locMessagesWaitingAnswer != null)
            {
                locMessagesWaitingAnswer.Add(serverMessage6);
            }
            if (locServerSocket != null)
            {
                try
                {
                    locServerSocket.Send(serverMessage6.SentData, serverMessage6.SentDataSize, SocketFlags.None);
                }
                catch (Exception)
                {
                }
            }
        }

        public ResultCondition SendMessageAndWaitForAnswer(ServerMessage message, bool checkAbort)
        {
            ResultCondition resultCondition = ResultCondition.Error;
            DateTime now = DateTime.Now;
            
            if (message != null)
            {
                message.NeedImmediateAnswer = true;
                if (locMessagesToBeSent != null)
                {
                    locMessagesToBeSent.Add(message);
                    
                    while (true)
                    {
                        Application.DoEvents();
                        if (checkAbort && (locAbortSendAndWait || (locAbortCallBack != null && locAbortCallBack.Invoke())) || message.ReceiveDataSize > 0)
                        {
                            break;
                        }
                        if ((DateTime.Now - now).TotalSeconds > 10.0 || locServerSocket == null || !locServerSocket.Connected)
                        {
                            break;
                        }
                        Thread.Sleep(10);
                    }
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

        private void UpdateResourcesStatus(ServerMessage message, bool CanRaiseEvent)
        {
            bool flag = false;
            List<CommResource> list;
            if (message == null)
            {
                list = new List<CommResource>();
            }
            else
            {
                list = ServerProtocol.Elab_S_MY_RES_STATUS(message);
            }
            foreach (CommResource item in list)
            {
                string uniqueName = item.GetUniqueName();
                bool flag2 = false;
                if (locUsedResources != null)
                {
                    foreach (CommResource locUsedResource in locUsedResources)
                    {
                        if (locUsedResource.GetUniqueName() == uniqueName)
                        {
                            if (locUsedResource.Status != item.Status)
                            {
                                flag = true;
                            }
                            locUsedResource.Status = item.Status;
                            locUsedResource.LastError = item.LastError;
                            locUsedResource.CallerHardwareID = item.CallerHardwareID;
                            locUsedResource.CallerConfig = item.CallerConfig;
                            locUsedResource.CallerParameters = item.CallerParameters;
                            locUsedResource.ListenerHardwareID = item.ListenerHardwareID;
                            locUsedResource.ListenerConfig = item.ListenerConfig;
                            locUsedResource.ListenerParameters = item.ListenerParameters;
                            locUsedResource.RemoteCaller = item.RemoteCaller;
                            flag2 = true;
                            break;
                        }
                    }
                }
                if (!flag2 && locUsedResources != null)
                {
                    locUsedResources.Add(item);
                    flag = true;
                }
            }
            bool flag3 = true;
            while (flag3)
            {
                flag3 = false;
                if (locUsedResources == null)
                {
                    continue;
                }
                foreach (CommResource locUsedResource2 in locUsedResources)
                {
                    string uniqueName2 = locUsedResource2.GetUniqueName();
                    bool flag4 = false;
                    foreach (CommResource item2 in list)
                    {
                        string uniqueName3 = item2.GetUniqueName();
                        if (uniqueName2 == uniqueName3)
                        {
                            flag4 = true;
                            break;
                        }
                    }
                    if (flag4)
                    {
                        continue;
                    }
                    locUsedResources.Remove(locUsedResource2);
                    flag = true;
                    flag3 = true;
                    break;
                }
            }
            if (!(flag & CanRaiseEvent))
            {
                return;
            }
            OnResourceStatusChanged(null);
            if (locUsedResources == null)
            {
                return;
            }
            foreach (CommResource locUsedResource3 in locUsedResources)
            {
                if (locUsedResource3.Status == ResourceStatus.RemoteDisconnected)
                {
                    OnRemoteDisconnected(locUsedResource3);
                }
                if (locUsedResource3.Status == ResourceStatus.RemoteConnected)
                {
                    OnIncomingCall(locUsedResource3);
                }
            }
        }

        private void UpdateResourcesList(ServerMessage message, bool CanRaiseEvent)
        {
            bool flag = false;
            List<CommResource> list;
            if (message == null)
            {
                list = new List<CommResource>();
            }
            else
            {
                list = ServerProtocol.Elab_S_RES_LIST(message, locServerVersion);
            }
            if (locAvailableResources != null)
            {
                foreach (CommResource item in list)
                {
                    string uniqueName = item.GetUniqueName();
                    bool flag2 = false;
                    foreach (CommResource locAvailableResource in locAvailableResources)
                    {
                        if (locAvailableResource.GetUniqueName() == uniqueName)
                        {
                            if (!locAvailableResource.Description.Equals(item.Description))
                            {
                                locAvailableResource.Description = item.Description;
                                flag = true;
                            }
                            flag2 = true;
                            break;
                        }
                    }
                    if (!flag2)
                    {
                        locAvailableResources.Add(item);
                        flag = true;
                    }
                }
                bool flag3 = true;
                while (flag3)
                {
                    flag3 = false;
                    foreach (CommResource locAvailableResource2 in locAvailableResources)
                    {
                        string uniqueName2 = locAvailableResource2.GetUniqueName();
                        bool flag4 = false;
                        foreach (CommResource item2 in list)
                        {
                            string uniqueName3 = item2.GetUniqueName();
                            if (uniqueName2 == uniqueName3)
                            {
                                flag4 = true;
                                break;
                            }
                        }
                        if (!flag4 && locUsedResources != null)
                        {
                            foreach (CommResource locUsedResource in locUsedResources)
                            {
                                string uniqueName4 = locUsedResource.GetUniqueName();
                                if (uniqueName2 == uniqueName4)
                                {
                                    flag4 = true;
                                    break;
                                }
                            }
                        }
                        if (flag4)
                        {
                            continue;
                        }
                        locAvailableResources.Remove(locAvailableResource2);
                        flag = true;
                        flag3 = true;
                        break;
                    }
                }
            }
            if (!(flag & CanRaiseEvent))
            {
                return;
            }
            locAvailableResources.Sort(new CommResourceComparer());
            OnResourcesListChanged(null);
        }

        private string FormattedMsg(bool fromserver, byte[] message, int messageSize)
        {
            string text = "";
            try
            {
                text = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " - ";
                ProtocolOpcodes opcode = (ProtocolOpcodes)message[4];
                if (fromserver)
                {
                    switch (opcode)
                    {
                    case ProtocolOpcodes.OP_C_WRITE_ID:
                        text += "OP_S_CLOSED";
                        break;
                    case ProtocolOpcodes.OP_S_ACK:
                        text += "OP_S_ACK";
                        break;
                    case ProtocolOpcodes.OP_S_NACK:
                        text += "OP_S_NACK";
                        break;
                    case ProtocolOpcodes.OP_S_CLIENT_ID:
                        text += "OP_S_CLIENT_ID";
                        break;
                    case ProtocolOpcodes.OP_C_GET_RES_LIST:
                        text += "OP_S_RES_LIST";
                        break;
                    case ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:
                        text += "OP_S_RES_CONFIG";
                        break;
                    case ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:
                        text += "OP_S_MY_RES_STATUS";
                        break;
                    case ProtocolOpcodes.OP_C_OPEN_LINK:
                        text += "OP_S_LINK_OPENED";
                        break;
                    case ProtocolOpcodes.OP_C_ADD_MESSAGE:
                        text += "OP_S_MESSAGE_ADDED";
                        break;
                    case ProtocolOpcodes.OP_C_REMOVE_MESSAGE:
                        text += "OP_S_MESSAGE";
                        break;
                    }
                }
                else
                {
                    switch (opcode)
                    {
                    case ProtocolOpcodes.OP_C_WRITE_ID:
                        text += "OP_C_WRITE_ID";
                        break;
                    case ProtocolOpcodes.OP_C_GET_RES_LIST:
                        text += "OP_C_GET_RES_LIST";
                        break;
                    case ProtocolOpcodes.OP_C_SHOW_RES_CONFIG:
                        text += "OP_C_SHOW_RES_CONFIG";
                        break;
                    case ProtocolOpcodes.OP_C_GET_MY_RES_STATUS:
                        text += "OP_C_GET_MY_RES_STATUS";
                        break;
                    case ProtocolOpcodes.OP_C_CONNECT:
                        text += "OP_C_CONNECT";
                        break;
                    case ProtocolOpcodes.OP_C_DISCONNECT:
                        text += "OP_C_DISCONNECT";
                        break;
                    case ProtocolOpcodes.OP_C_OPEN_LINK:
                        text += "OP_C_OPEN_LINK";
                        break;
                    case ProtocolOpcodes.OP_C_CLOSE_LINK:
                        text += "OP_C_CLOSE_LINK";
                        break;
                    case ProtocolOpcodes.OP_C_OPEN_LISTEN:
                        text += "OP_C_OPEN_LISTEN";
                        break;
                    case ProtocolOpcodes.OP_C_CLOSE_LISTEN:
                        text += "OP_C_CLOSE_LISTEN";
                        break;
                    case ProtocolOpcodes.OP_C_ADD_MESSAGE:
                        text += "OP_C_ADD_MESSAGE";
                        break;
                    case ProtocolOpcodes.OP_C_REMOVE_MESSAGE:
                        text += "OP_C_REMOVE_MESSAGE";
                        break;
                    case ProtocolOpcodes.OP_C_SUSPEND_BACKGROUND_MESSAGES:
                        text += "OP_C_SUSPEND_BACKGROUND_MESSAGES";
                        break;
                    case ProtocolOpcodes.OP_C_RESTORE_BACKGROUND_MESSAGES:
                        text += "OP_C_RESTORE_BACKGROUND_MESSAGES";
                        break;
                    }
                }
                text += new string(' ', 60 - text.Length);
                text += "-";
                text += message[0].ToString("X2");
                text += message[1].ToString("X2");
                text += " ";
                text += message[2].ToString("X2");
                text += message[3].ToString("X2");
                text += " ";
                text += message[4].ToString("X2");
                int num = 5;
                while (num < messageSize - 2)
                {
                    int num2 = message[num];
                    text += " |";
                    text += num2.ToString("X2");
                    text += " ";
                    num++;
                    int num3 = 0;
                    switch (num2)
                    {
                    case 0:
                        num3 = 1;
                        break;
                    case 1:
                    case 3:
                        break;
                    case 2:
                        num3 = 2;
                        break;
                    case 4:
                        num3 = 4;
                        break;
                    case 10:
                        text += message[num].ToString("X2");
                        text += message[num + 1].ToString("X2");
                        text += " ";
                        num3 = message[num + 1];
                        num3 *= 256;
                        num3 += message[num];
                        num3 -= 3;
                        num += 2;
                        break;
                    }
                    for (int i = 0; i < num3; i++)
                    {
                        text += message[num].ToString("X2");
                        num++;
                    }
                }
                text += " //";
                text += message[num].ToString("X2");
                text += message[num + 1].ToString("X2");
            }
            catch (Exception)
            {
            }
            return text;
        }
    }
}
