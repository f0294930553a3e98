/*
 * Wraps the comm server client for the rest of the program. initialize loads the timeout, delay,
 * bus address and destination values from the settings, hooks the client's events and relays them
 * as its own events. connect builds the link in three steps: connect the resource, wait for the
 * server to report it connected, then add a software link. Every register request then uses the
 * link's hardware and software IDs, the configured timeout and bus address, and a protocol chosen
 * from the resource type. One-shot results and background answers update the correct and wrong
 * counters, and the flash operations are built from single holding-register reads and writes that
 * poll the board's sequence counter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;
using BoardPrg4.UI;

namespace BoardPrg4.Biz.Comm
{
    /// <summary>
    /// Communication with the board, for the main form and the business classes: it keeps the selected resource and
    /// the configured address, opens the link through the comm server (CommClient), runs the Modbus requests
    /// (ModBusProtocol) on it, dispatches the background answers and counts the answers.
    /// </summary>
    public class CommWrapper
    {
        public delegate void BackgroundReceivedEventHandler(ModbusAnswer answer);
        /// <summary>
        /// Returns false when no password was given, and withLogin then gives back the first
        /// refusal unchanged.
        /// </summary>
        public delegate bool AskForStringPassword(out string typedPassword);
        public delegate void NotificationEventHandler();
        public delegate void ConnectedStatusEventHandler(bool connected);
        public delegate void MessageCountersEventHandler(int correct, int wrong);

        /// <summary>
        /// Raised at most once between initialize calls, even if the client reports the server
        /// closed again.
        /// </summary>
        public event NotificationEventHandler onServerClosed;
        public event NotificationEventHandler onCurrentResourceListChanged;
        public event NotificationEventHandler onCurrentResourceStatusChanged;
        public event ConnectedStatusEventHandler onConnectedStatusChanged;
        public event MessageCountersEventHandler onMessageCountersChanged;

        /// <summary>
        /// Interval of the polling loops in connect and flashCommand; it is spent in wait, so the
        /// form keeps handling its messages.
        /// </summary>
        private const ushort POLL_MS = 50;

        private CommClient locCommClient;
        private SpecificSettings locSettings;
        /// <summary>
        /// While connect is opening the link, ID stays 0; HardwareID is set as soon as the resource
        /// connection gives one. isIdle and isConnected are read from these two values.
        /// </summary>
        private SoftwareLinkReference locLink;      // null while idle
        /// <summary>
        /// Background reads started on the current link. Incoming answers are matched to them by
        /// message ID, and disconnect removes and closes them all.
        /// </summary>
        private List<MessageReference> locBackgroundMessages = new List<MessageReference>();
        /// <summary>
        /// The last real-connected state passed to onConnectedStatusChanged, so the event fires
        /// only on a change.
        /// </summary>
        private bool locRealConnected;
        /// <summary>
        /// Set once the server-closed event has been relayed. It also keeps terminate from asking a
        /// closed server to drop the link.
        /// </summary>
        private bool locServerClosedReported;
        /// <summary>
        /// Running totals since the last clearCounters, kept across links and raised together on
        /// each change.
        /// </summary>
        private int locCorrect;
        private int locWrong;

        /// <summary>
        /// Start values used until initialize reads the stored ones. Each is also the fallback when
        /// a stored value is missing or is not a number.
        /// </summary>
        private ushort locTimeoutMs = (ushort)SpecificSettings.DEF_USERDATA_TIMEOUT;
        private ushort locDelayMs = (ushort)SpecificSettings.DEF_USERDATA_DELAY;
        private byte locBusAddress = SpecificSettings.DEF_USERDATA_BUS_ADDRESS;
        private string locPhoneNumber = SpecificSettings.DEF_USERDATA_DEST_PHONE;
        private IpAddressType locIpType = (IpAddressType)SpecificSettings.DEF_USERDATA_DEST_IP_MODE;
        private string locIpAddress = SpecificSettings.DEF_USERDATA_DEST_IP_ADDRESS;
        private ushort locTcpPort = (ushort)SpecificSettings.DEF_USERDATA_DEST_TCP_PORT;
        private string locSimoneServer = SpecificSettings.DEF_USERDATA_SIMONE_NAME;
        private ushort locSimonePort = (ushort)SpecificSettings.DEF_USERDATA_SIMONE_PORT;
        private string locSimoneUserName = SpecificSettings.DEF_USERDATA_SIMONE_USER;
        private string locSimonePassword = SpecificSettings.DEF_USERDATA_SIMONE_PWD;

        public CommWrapper()
        {
            locCommClient = new CommClient();
        }

        #region life cycle

        /// <summary>
        /// locSettings is assigned before the reads, because getText and getNumber return the
        /// defaults while it is null. The closed flag is reset so that a later server close is
        /// reported again. The result is the client's own Initialize result.
        /// </summary>
        public bool initialize(string applicationTitle, Form owner, SpecificSettings settings, Languages languages, checkForAbort callBack)
        {
            locSettings = settings;
            locTimeoutMs = (ushort)getNumber(SpecificSettings.KEY_USERDATA_TIMEOUT, locTimeoutMs);
            locDelayMs = (ushort)getNumber(SpecificSettings.KEY_USERDATA_DELAY, locDelayMs);
            locBusAddress = (byte)getNumber(SpecificSettings.KEY_USERDATA_BUS_ADDRESS, locBusAddress);
            locPhoneNumber = getText(SpecificSettings.KEY_USERDATA_DEST_PHONE, locPhoneNumber);
            locIpType = (IpAddressType)getNumber(SpecificSettings.KEY_USERDATA_DEST_IP_MODE, (int)locIpType);
            locIpAddress = getText(SpecificSettings.KEY_USERDATA_DEST_IP_ADDRESS, locIpAddress);
            locTcpPort = (ushort)getNumber(SpecificSettings.KEY_USERDATA_DEST_TCP_PORT, locTcpPort);
            locSimoneServer = getText(SpecificSettings.KEY_USERDATA_SIMONE_NAME, locSimoneServer);
            locSimonePort = (ushort)getNumber(SpecificSettings.KEY_USERDATA_SIMONE_PORT, locSimonePort);
            locSimoneUserName = getText(SpecificSettings.KEY_USERDATA_SIMONE_USER, locSimoneUserName);
            locSimonePassword = getText(SpecificSettings.KEY_USERDATA_SIMONE_PWD, locSimonePassword);

            locCommClient.ServerClosed += commClientServerClosed;
            locCommClient.ResourcesListChanged += commClientResourcesListChanged;
            locCommClient.ResourceStatusChanged += commClientResourceStatusChanged;
            locCommClient.BackGroundMessageReceived += commClientBackGroundMessageReceived;
            locServerClosedReported = false;
            return locCommClient.Initialize(applicationTitle, owner, settings, languages, callBack);
        }

        /// <summary>
        /// The link is closed only while the server has not been reported closed. Then every
        /// handler hooked by initialize is unhooked and the client stops. After this, the
        /// settings-backed getters return their fields and the current resource is null.
        /// </summary>
        public void terminate()
        {
            if (locLink != null && !locServerClosedReported)
            {
                disconnect();
            }
            locCommClient.ServerClosed -= commClientServerClosed;
            locCommClient.ResourcesListChanged -= commClientResourcesListChanged;
            locCommClient.ResourceStatusChanged -= commClientResourceStatusChanged;
            locCommClient.BackGroundMessageReceived -= commClientBackGroundMessageReceived;
            locCommClient.Terminate();
            locSettings = null;
        }

        public CommClient commClient { get { return locCommClient; } }

        /// <summary>the settings, null until initialize</summary>
        public object settings { get { return locSettings; } }

        /// <summary>
        /// Shared with the client's send-and-wait. The polling loops of connect and flashCommand
        /// also give up when it is set.
        /// </summary>
        public bool abort
        {
            get { return locCommClient.abortSendAndWait; }
            set { locCommClient.abortSendAndWait = value; }
        }

        private void commClientServerClosed(object sender, EventArgs e)
        {
            // passed on once only (the client reports it, then stops its timer until it initializes again)
            if (locServerClosedReported)
                return;
            // The flag is set before the handlers run, so a second report raised from inside them
            // is not relayed.
            locServerClosedReported = true;
            onServerClosed?.Invoke();
        }

        private void commClientResourcesListChanged(object sender, EventArgs e)
        {
            onCurrentResourceListChanged?.Invoke();
        }

        /// <summary>
        /// If the server no longer lists the open link's resource for this client, or lists it as
        /// Free, both IDs are cleared first. disconnect then makes no server calls and only closes
        /// the local objects. Otherwise the status change is passed on and the real-connected state
        /// is checked again.
        /// </summary>
        private void commClientResourceStatusChanged(object sender, EventArgs e)
        {
            // the server has released the resource of the open link (the board is gone): nothing of the link is left there to close
            CommResource used = usedLinkResource;
            if (isConnected && (used == null || used.Status == ResourceStatus.Free))
            {
                // With both IDs at 0, disconnect skips RemoveBackGroundMessage, RemoveLink and
                // Disconnect.
                locLink.ID = 0;
                locLink.HardwareID = 0;
                disconnect();   // which tells MainForm of the status, as below
                return;
            }
            onCurrentResourceStatusChanged?.Invoke();
            updateConnectedStatus();
        }

        /// <summary>
        /// Answers of another type, or with a message ID not in the list, are dropped without
        /// counting; this includes answers arriving after disconnect emptied the list. The rest
        /// count as correct only when the answer is marked correct and its code is ModbusOk. They
        /// then go to the handler registered for that message.
        /// </summary>
        private void commClientBackGroundMessageReceived(object sender, BackGroundMessageReceivedEventArgs e)
        {
            ModbusAnswer answer = e.Answer as ModbusAnswer;
            if (answer == null)
                return;
            MessageReference reference = locBackgroundMessages.Find(m => m.ID == answer.MessageID);
            if (reference == null)
                return;
            count(answer.Correct && answer.ExceptionCode == ModbusExceptionCode.ModbusOk);
            reference.manager?.Invoke(answer);
        }

        #endregion

        #region resource and address

        /// <summary>
        /// Looks up the exact name in the client's available list. The result is null when the list
        /// is null or has no such name.
        /// </summary>
        private CommResource findResource(string name)
        {
            List<CommResource> list = locCommClient.availableResourceList;
            return list == null ? null : list.Find(r => r.Name == name);
        }

        /// <summary>
        /// Resolved anew on each read from the name saved under the client's selected-resource key.
        /// It is null before initialize and whenever that name is not in the available list.
        /// </summary>
        private CommResource currentResource
        {
            get
            {
                if (locSettings == null)
                    return null;
                return findResource(locSettings.getSetting(SpecificSettings.BaseElements.UserData, CommClient.KEY_SELECTED_RESOURCE, ""));
            }
        }

        /// <summary>
        /// An unknown name is passed to the client as null. config is stored only for a found
        /// resource with a nonempty config, and the status event fires in every case.
        /// </summary>
        public void selectCommResource(string name, string config = null)
        {
            CommResource resource = findResource(name);
            locCommClient.SetSelectedResource(resource);
            if (resource != null && !string.IsNullOrEmpty(config))
            {
                locCommClient.SetCommResourceConfig(resource.TypeOfRes, resource.Name, config);
            }
            onCurrentResourceStatusChanged?.Invoke();
        }

        public string currentResourceName { get { return currentResource == null ? "" : currentResource.Name; } }

        /// <summary>
        /// Falls back to the name when the description is empty, and to an empty string when there
        /// is no current resource.
        /// </summary>
        public string currentResourceDescription
        {
            get
            {
                CommResource resource = currentResource;
                if (resource == null)
                    return "";
                return resource.Description.Length > 0 ? resource.Description : resource.Name;
            }
        }

        public string currentResourceConfig
        {
            get
            {
                CommResource resource = currentResource;
                return resource == null ? "" : locCommClient.GetCommResourceConfig(resource.TypeOfRes, resource.Name);
            }
        }

        /// <summary>
        /// SerialPort and 0 options are what these report when there is no current resource.
        /// </summary>
        public ResourceType currentResourceType { get { return currentResource == null ? ResourceType.SerialPort : currentResource.TypeOfRes; } }

        public byte currentResourceOptions { get { return currentResource == null ? (byte)0 : currentResource.Options; } }

        /// <summary>
        /// Looks up the current resource in the client's used list by unique name. The status is
        /// Free when there is no resource, no settings, or no used entry for it.
        /// </summary>
        public ResourceStatus currentResourceStatus
        {
            get
            {
                CommResource resource = currentResource;
                if (resource == null || locSettings == null)
                    return ResourceStatus.Free;
                CommResource used = locCommClient.GetUsedResourcesList(false).Find(r => r.GetUniqueName() == resource.GetUniqueName());
                return used == null ? ResourceStatus.Free : used.Status;
            }
        }

        /// <summary>
        /// True only when the dialog ends Ok and the current resource name differs afterwards;
        /// choosing the same resource again gives false.
        /// </summary>
        public bool showSelectCommResource(uint windowHandle)
        {
            string before = currentResourceName;
            if (locCommClient.ShowSelectCommResource(windowHandle, ResourceType.AnyRes) != ResultCondition.Ok)
                return false;
            return before != currentResourceName;
        }

        /// <summary>
        /// The dialog edits local copies, so a cancelled dialog leaves every field and setting as
        /// it was. On Ok, timeout and delay are stored directly and the other values go through
        /// their properties, which save them as well.
        /// </summary>
        public bool showSelectAddress(bool showResConfigButton)
        {
            ushort timeoutMs = locTimeoutMs, delayMs = locDelayMs, tcpPort = locTcpPort;
            byte busAddress = locBusAddress;
            string phoneNumber = locPhoneNumber, ipAddress = locIpAddress;
            IpAddressType ipType = locIpType;
            if (locCommClient.ShowSelectAddress(showResConfigButton, ref timeoutMs, ref delayMs, ref busAddress, ref phoneNumber, ref ipType, ref ipAddress, ref tcpPort) != ResultCondition.Ok)
                return false;
            locTimeoutMs = timeoutMs;
            setSetting(SpecificSettings.KEY_USERDATA_TIMEOUT, timeoutMs.ToString());
            locDelayMs = delayMs;
            setSetting(SpecificSettings.KEY_USERDATA_DELAY, delayMs.ToString());
            configuredBusAddress = busAddress;
            configuredPhoneNumber = phoneNumber;
            configuredIpType = ipType;
            configuredIpAddress = ipAddress;
            configuredTcpPort = tcpPort;
            return true;
        }

        /// <summary>
        /// Each configured setter updates its field at once and saves the value as text in the user
        /// data section. While there are no settings, only the field changes.
        /// </summary>
        public byte configuredBusAddress
        {
            get { return locBusAddress; }
            set { locBusAddress = value; setSetting(SpecificSettings.KEY_USERDATA_BUS_ADDRESS, value.ToString()); }
        }

        public string configuredPhoneNumber
        {
            get { return locPhoneNumber; }
            set { locPhoneNumber = value; setSetting(SpecificSettings.KEY_USERDATA_DEST_PHONE, value); }
        }

        public IpAddressType configuredIpType
        {
            get { return locIpType; }
            set { locIpType = value; setSetting(SpecificSettings.KEY_USERDATA_DEST_IP_MODE, ((int)value).ToString()); }
        }

        public string configuredIpAddress
        {
            get { return locIpAddress; }
            set { locIpAddress = value; setSetting(SpecificSettings.KEY_USERDATA_DEST_IP_ADDRESS, value); }
        }

        public ushort configuredTcpPort
        {
            get { return locTcpPort; }
            set { locTcpPort = value; setSetting(SpecificSettings.KEY_USERDATA_DEST_TCP_PORT, value.ToString()); }
        }

        public string configuredSimoneServer
        {
            get { return locSimoneServer; }
            set { locSimoneServer = value; setSetting(SpecificSettings.KEY_USERDATA_SIMONE_NAME, value); }
        }

        public ushort configuredSimonePort
        {
            get { return locSimonePort; }
            set { locSimonePort = value; setSetting(SpecificSettings.KEY_USERDATA_SIMONE_PORT, value.ToString()); }
        }

        public string configuredSimoneUserName
        {
            get { return locSimoneUserName; }
            set { locSimoneUserName = value; setSetting(SpecificSettings.KEY_USERDATA_SIMONE_USER, value); }
        }

        public string configuredSimonePassword
        {
            get { return locSimonePassword; }
            set { locSimonePassword = value; setSetting(SpecificSettings.KEY_USERDATA_SIMONE_PWD, value); }
        }

        /// <summary>
        /// Reads through getText with the default as text, so a missing key gives the default back;
        /// text that does not parse as an int also yields the default.
        /// </summary>
        private int getNumber(string key, int defaultValue)
        {
            int value;
            return int.TryParse(getText(key, defaultValue.ToString()), out value) ? value : defaultValue;
        }

        private string getText(string key, string defaultValue)
        {
            return locSettings == null ? defaultValue : locSettings.getSetting(SpecificSettings.BaseElements.UserData, key, defaultValue);
        }

        /// <summary>
        /// Writes are dropped while there are no settings, so the field change made by a setter is
        /// not stored.
        /// </summary>
        private void setSetting(string key, string value)
        {
            if (locSettings != null)
                locSettings.setSetting(SpecificSettings.BaseElements.UserData, key, value);
        }

        /// <summary>the parameters of CONNECT: the number to call for a modem, the address for Ethernet</summary>
        private string callerParameters(ResourceType type)
        {
            // Modem returns the phone number alone. Ethernet joins "TCP", the port and the address
            // with '#': port 502 gives "TCP#502#" followed by the address. In Simone mode, "#1#"
            // and the Simone server, port, user name and password are appended. Any other type
            // gets an empty string.
            switch (type)
            {
                case ResourceType.Modem:
                    return locPhoneNumber;
                case ResourceType.Ethernet:
                    string parameters = "TCP#" + locTcpPort + "#" + locIpAddress;
                    if (locIpType == IpAddressType.Simone)
                        parameters += "#1#" + locSimoneServer + "#" + locSimonePort + "#" + locSimoneUserName + "#" + locSimonePassword;
                    return parameters;
                default:
                    return "";
            }
        }

        #endregion

        #region connection

        /// <summary>no link is open, nor being opened</summary>
        public bool isIdle { get { return locLink == null; } }

        /// <summary>the link to the board is open</summary>
        public bool isConnected { get { return locLink != null && locLink.ID != 0; } }

        /// <summary>the link is open and the resource is connected to the board</summary>
        public bool isRealConnected
        {
            // Needs the server to list the link's resource as Connected or DataExchanged. A link
            // with an ID whose resource shows any other status counts for isConnected but not
            // here.
            get
            {
                CommResource used = usedLinkResource;
                return used != null && (used.Status == ResourceStatus.Connected || used.Status == ResourceStatus.DataExchanged);
            }
        }

        /// <summary>the server's entry of the open link's resource, null if the server does not list it for this client</summary>
        private CommResource usedLinkResource
        {
            get
            {
                // Null until AddLink has given the link a software ID.
                if (!isConnected || locLink.Resource == null)
                    return null;
                return locCommClient.GetUsedResourcesList(false).Find(r => r.GetUniqueName() == locLink.Resource.GetUniqueName());
            }
        }

        /// <summary>
        /// With two status changes in a row that both leave the resource Connected, the event is
        /// raised only once.
        /// </summary>
        private void updateConnectedStatus()
        {
            bool connected = isRealConnected;
            if (connected == locRealConnected)
                return;
            locRealConnected = connected;
            onConnectedStatusChanged?.Invoke(connected);
        }

        /// <summary>
        /// opens the link to the board: 0 done, -1 the Simone server did not give the board's address,
        /// 1 the resource is not available, 2 the resource did not connect
        /// </summary>
        public int connect()
        {
            // Works on the resource selected in the client, not on the saved current resource
            // name. A null selection returns 1 before any link object exists.
            CommResource selected = locCommClient.GetSelectedResource();
            if (selected == null)
                return 1;
            // The caller parameters are taken from the configured address at this moment, so a
            // later address change takes effect only on the next connect.
            selected.CallerParameters = callerParameters(selected.TypeOfRes);
            // The link object exists before the server is asked. On any failure return below it
            // stays in place with ID 0, so isIdle is false and a later disconnect can still
            // release a hardware ID already given.
            locLink = new SoftwareLinkReference();
            locLink.Resource = selected;
            uint hardwareID = 0;
            // A zero hardware ID counts as failure even when Connect returns Ok.
            if (locCommClient.Connect(selected, locDelayMs, ref hardwareID) != ResultCondition.Ok || hardwareID == 0)
                return 1;
            locLink.HardwareID = hardwareID;

            // the resource connects on its own: wait for it
            DateTime start = DateTime.Now;
            // Checks run in this order: a missing entry or another caller's hardware ID, then
            // connected, then unavailable, then Simone errors, then abort and the deadline. Simone
            // errors are any LastError from Simone_NoAnswer on in enum order. With a 1000 ms
            // timeout, the deadline is 10000 + 3 * 1000 = 13000 ms after start.
            while (true)
            {
                CommResource used = locCommClient.GetUsedResourcesList(false).Find(r => r.GetUniqueName() == selected.GetUniqueName());
                if (used == null || used.CallerHardwareID != hardwareID)
                    return used != null && used.LastError >= ResourceError.Simone_NoAnswer ? -1 : 2;
                if (used.Status == ResourceStatus.Connected || used.Status == ResourceStatus.DataExchanged)
                    break;
                if (used.Status == ResourceStatus.NotAvailable || used.LastError == ResourceError.Unavailable)
                    return 1;
                if (used.LastError >= ResourceError.Simone_NoAnswer)
                    return -1;
                if (abort || (DateTime.Now - start).TotalMilliseconds > 10000 + 3 * locTimeoutMs)
                    return 2;
                wait(POLL_MS);
            }

            // Both 0 and uint.MaxValue are taken as no link ID. Only after a valid ID does
            // isConnected become true and the real-connected state get rechecked.
            uint softwareID = 0;
            if (locCommClient.AddLink(hardwareID, ref softwareID) != ResultCondition.Ok || softwareID == 0 || softwareID == uint.MaxValue)
                return 2;
            locLink.ID = softwareID;
            updateConnectedStatus();
            return 0;
        }

        /// <summary>
        /// With no link it returns at once, so repeated calls are harmless.
        /// </summary>
        public void disconnect()
        {
            if (locLink == null)
                return;
            // the link counts as closed while the server is told: a status change meanwhile does not drop it again
            uint linkID = locLink.ID;
            locLink.ID = 0;
            // Each background message is removed on the server only when the link had an ID, but
            // it is always closed locally. The list is then emptied, so late answers find no
            // match.
            foreach (MessageReference message in locBackgroundMessages)
            {
                if (linkID != 0)
                    locCommClient.RemoveBackGroundMessage(locLink.HardwareID, linkID, message.ID);
                message.close();
            }
            locBackgroundMessages.Clear();
            if (linkID != 0)
                locCommClient.RemoveLink(locLink.HardwareID, linkID);
            // The hardware connection is released even when AddLink never succeeded, because
            // HardwareID is set as soon as Connect gives one.
            if (locLink.HardwareID != 0)
                locCommClient.Disconnect(locLink.Resource, locLink.HardwareID);
            locLink.close();
            locLink = null;
            // The events come after locLink is null, so listeners see isIdle true and isConnected
            // false.
            updateConnectedStatus();
            onCurrentResourceStatusChanged?.Invoke();
        }

        /// <summary>the firmware code and release of the board, "&lt;SWCODE&gt;&lt;MM&gt;&lt;mm&gt;"</summary>
        public DeviceConfErrorCodes readControllerID(out string productID)
        {
            // The request is sent with 3 tries and counted once. The result is errorLoading when
            // no link is open or the request fails; productID stays empty in both cases.
            productID = "";
            if (!isConnected)
                return DeviceConfErrorCodes.errorLoading;
            string slaveID = "";
            ModbusExceptionCode result = ModBusProtocol.ReportSlaveID(locCommClient, locLink.HardwareID, locLink.ID, 3, locTimeoutMs, protocolType, true, locBusAddress, ref slaveID);
            count(result == ModbusExceptionCode.ModbusOk);
            if (result != ModbusExceptionCode.ModbusOk)
                return DeviceConfErrorCodes.errorLoading;
            productID = slaveID;
            return DeviceConfErrorCodes.none;
        }

        /// <summary>Modbus TCP on Ethernet, RTU on serial ports and modems</summary>
        private ModbusProtocolType protocolType
        {
            // Tcp only when the link's resource is Ethernet. With no link or no resource, Rtu is
            // chosen.
            get { return locLink != null && locLink.Resource != null && locLink.Resource.TypeOfRes == ResourceType.Ethernet ? ModbusProtocolType.Tcp : ModbusProtocolType.Rtu; }
        }

        #endregion

        #region counters and background messages

        private void count(bool correct)
        {
            if (correct)
                locCorrect++;
            else
                locWrong++;
            onMessageCountersChanged?.Invoke(locCorrect, locWrong);
        }

        /// <summary>
        /// Counts a one-shot result as correct only for ModbusOk and passes it through unchanged.
        /// </summary>
        private ModbusExceptionCode counted(ModbusExceptionCode result)
        {
            count(result == ModbusExceptionCode.ModbusOk);
            return result;
        }

        public void clearCounters()
        {
            locCorrect = 0;
            locWrong = 0;
            onMessageCountersChanged?.Invoke(locCorrect, locWrong);
        }

        /// <summary>
        /// Suspend and restore do nothing without an open link. They act on every background
        /// message of the link at once.
        /// </summary>
        public void suspendBackgroudMessages()
        {
            if (isConnected)
                locCommClient.SuspendBackGroundMessage(locLink.HardwareID, locLink.ID);
        }

        public void restoreBackgroudMessages()
        {
            if (isConnected)
                locCommClient.RestoreBackGroundMessage(locLink.HardwareID, locLink.ID);
        }

        /// <summary>
        /// Starting a background read is not counted itself; only its answers are, in the
        /// background handler. The handler is kept only when the start succeeded, and is tied to
        /// the current link.
        /// </summary>
        private ModbusExceptionCode addBackground(ModbusExceptionCode result, uint messageID, BackgroundReceivedEventHandler handler)
        {
            if (result == ModbusExceptionCode.ModbusOk)
                locBackgroundMessages.Add(new MessageReference(messageID, locLink, handler));
            return result;
        }

        #endregion

        #region registers

        /// <summary>reads the registers every rateMs in background: the answers go to the handler</summary>
        public ModbusExceptionCode ReadHoldingRegisters(ushort firstRegister, ushort numberOfRegisters, int maxTry, int rateMs, BackgroundReceivedEventHandler handler)
        {
            // Without an open link nothing is sent or counted, and ModbusError is returned. maxTry
            // is narrowed to a byte and rateMs to a ushort for the protocol call.
            if (!isConnected)
                return ModbusExceptionCode.ModbusError;
            uint messageID = 0;
            ModbusExceptionCode result = ModBusProtocol.ReadHoldingRegisters(locCommClient, locLink.HardwareID, locLink.ID, (byte)maxTry, locTimeoutMs, protocolType, true, locBusAddress, firstRegister, numberOfRegisters, ref messageID, (ushort)rateMs);
            return addBackground(result, messageID, handler);
        }

        public ModbusExceptionCode ReadInputRegisters(ushort firstRegister, ushort numberOfRegisters, int maxTry, int rateMs, BackgroundReceivedEventHandler handler)
        {
            if (!isConnected)
                return ModbusExceptionCode.ModbusError;
            uint messageID = 0;
            ModbusExceptionCode result = ModBusProtocol.ReadInputRegisters(locCommClient, locLink.HardwareID, locLink.ID, (byte)maxTry, locTimeoutMs, protocolType, true, locBusAddress, firstRegister, numberOfRegisters, ref messageID, (ushort)rateMs);
            return addBackground(result, messageID, handler);
        }

        /// <summary>
        /// Fills values through the protocol call and counts the result; the default is 3 tries.
        /// </summary>
        public ModbusExceptionCode ReadHoldingRegisters(ushort firstRegister, ushort numberOfRegisters, List<ushort> values, int maxTry = 3)
        {
            if (!isConnected)
                return ModbusExceptionCode.ModbusError;
            return counted(ModBusProtocol.ReadHoldingRegisters(locCommClient, locLink.HardwareID, locLink.ID, (byte)maxTry, locTimeoutMs, protocolType, true, locBusAddress, firstRegister, numberOfRegisters, ref values));
        }

        public ModbusExceptionCode ReadInputRegisters(ushort firstRegister, ushort numberOfRegisters, List<ushort> values, int maxTry = 3)
        {
            if (!isConnected)
                return ModbusExceptionCode.ModbusError;
            return counted(ModBusProtocol.ReadInputRegisters(locCommClient, locLink.HardwareID, locLink.ID, (byte)maxTry, locTimeoutMs, protocolType, true, locBusAddress, firstRegister, numberOfRegisters, ref values));
        }

        /// <summary>
        /// Shared by the login, flash and public write paths. It makes one counted
        /// multiple-register write and returns ModbusError when no link is open.
        /// </summary>
        private ModbusExceptionCode presetHoldingRegisters(ushort firstRegister, ushort numberOfRegisters, List<ushort> values, int maxTry)
        {
            if (!isConnected)
                return ModbusExceptionCode.ModbusError;
            return counted(ModBusProtocol.PresetMultipleRegisters(locCommClient, locLink.HardwareID, locLink.ID, (byte)maxTry, locTimeoutMs, protocolType, true, locBusAddress, firstRegister, numberOfRegisters, values));
        }

        /// <summary>
        /// runs a request; if the board refuses it with an exception of its own and has login registers,
        /// asks the password, writes it to the login registers and runs the request again
        /// </summary>
        private ModbusExceptionCode withLogin(DeviceConfiguration devConf, AskForStringPassword passwordCallback, int maxTry, Func<ModbusExceptionCode> request)
        {
            // A login is tried only for a non-Ok result up to ModbusMemoryParityError in enum
            // order. The device configuration must also give a first login register from 0 up, a
            // positive register count, and a password callback. Otherwise the result is returned
            // as it is.
            ModbusExceptionCode result = request();
            if (result == ModbusExceptionCode.ModbusOk || result > ModbusExceptionCode.ModbusMemoryParityError
                || devConf == null || devConf.commPwdFirstReg < 0 || devConf.commPwdNumRegs <= 0 || passwordCallback == null)
                return result;
            string password;
            if (!passwordCallback(out password))
                return result;
            // The password is packed from offset 0 into exactly commPwdNumRegs registers, using
            // the device's character sets.
            List<ushort> registers = new List<ushort>(new ushort[devConf.commPwdNumRegs]);
            int offset = 0;
            ModBusProtocol.toRegs(password, registers, ref offset, devConf.commPwdNumRegs, devConf.charSets, null, null);
            ModbusInformation registerType;
            ushort loginRegister;
            // Only the real register number derived from the configured one is used for the login
            // write.
            ModBusProtocol.getRealRegisterNumber(devConf.commPwdFirstReg, out registerType, out loginRegister);
            ModbusExceptionCode login = presetHoldingRegisters(loginRegister, (ushort)devConf.commPwdNumRegs, registers, maxTry);
            // The request runs a second time only after the login write succeeded. A failed login
            // returns the login's result, not the first refusal. Each run is counted separately.
            return login == ModbusExceptionCode.ModbusOk ? request() : login;
        }

        public ModbusExceptionCode presetHoldingRegistersWithLogin(DeviceConfiguration devConf, AskForStringPassword passwordCallback, ushort firstRegister, ushort numberOfRegisters, List<ushort> values, int maxTry = 3)
        {
            return withLogin(devConf, passwordCallback, maxTry, () => presetHoldingRegisters(firstRegister, numberOfRegisters, values, maxTry));
        }

        public ModbusExceptionCode readAndWriteHoldingRegistersWithLogin(DeviceConfiguration devConf, AskForStringPassword passwordCallback,
            ushort firstRegisterToWrite, ushort numberOfRegistersToWrite, List<ushort> writeValues,
            ushort firstRegisterToRead, ushort numberOfRegistersToRead, List<ushort> readValues, int maxTry)
        {
            // The link is checked again on each run, so a link lost between the first try and the
            // retry after login gives ModbusError.
            return withLogin(devConf, passwordCallback, maxTry, () =>
            {
                if (!isConnected)
                    return ModbusExceptionCode.ModbusError;
                return counted(ModBusProtocol.ReadWriteHoldingRegisters(locCommClient, locLink.HardwareID, locLink.ID, (byte)maxTry, locTimeoutMs, protocolType, true, locBusAddress,
                    firstRegisterToRead, numberOfRegistersToRead, firstRegisterToWrite, numberOfRegistersToWrite, writeValues, ref readValues));
            });
        }

        #endregion

        #region flash

        /// <summary>
        /// The loop runs at least once, even for 0 or negative milliseconds, so each call lasts at
        /// least about 10 ms. Application.DoEvents lets the form handle its messages meanwhile,
        /// which is how abort can change during the polling loops.
        /// </summary>
        private void wait(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < end);
        }

        /// <summary>
        /// Reads one holding register with the given tries. value is 0 when the read fails.
        /// </summary>
        private ModbusExceptionCode readRegister(int register, out ushort value, int maxTry)
        {
            List<ushort> values = new List<ushort>();
            ModbusExceptionCode result = ReadHoldingRegisters((ushort)register, 1, values, maxTry);
            value = result == ModbusExceptionCode.ModbusOk ? values[0] : (ushort)0;
            return result;
        }

        /// <summary>
        /// gives a command to a flash channel: the board counts the commands it completed in the sequence answer
        /// register and leaves the outcome in the sequence status register
        /// </summary>
        private ModbusExceptionCode flashCommand(int commandRegister, int command, int delayMs,
            int sequenceAnswerRegister, int sequenceStatusRegister, int sequenceStatusCompleted, int maxTry)
        {
            ushort before, after, status;
            // The answer counter is read before the command, so any later change marks this
            // command as done.
            ModbusExceptionCode result = readRegister(sequenceAnswerRegister, out before, maxTry);
            if (result != ModbusExceptionCode.ModbusOk)
                return result;
            result = presetHoldingRegisters((ushort)commandRegister, 1, new List<ushort> { (ushort)command }, maxTry);
            if (result != ModbusExceptionCode.ModbusOk)
                return result;
            // The deadline is the command delay plus, per try, the timeout and one more second.
            // For a 500 ms delay, 3 tries and a 1000 ms timeout: 500 + 3 * 2000 = 6500 ms.
            DateTime end = DateTime.Now.AddMilliseconds(delayMs + maxTry * (locTimeoutMs + 1000));
            // Waits at least 1 ms, since flashExit passes a delay of 0.
            wait(Math.Max(delayMs, 1));
            while (true)
            {
                result = readRegister(sequenceAnswerRegister, out after, maxTry);
                if (result != ModbusExceptionCode.ModbusOk)
                    return result;
                // Any difference counts, so a counter that wraps from 65535 to 0 still ends the
                // wait.
                if (after != before)
                    break;
                if (abort || DateTime.Now > end)
                    return ModbusExceptionCode.ModbusTimeout;
                wait(POLL_MS);
            }
            // The status is compared with the completed value only after the counter moved. A
            // failed read here returns the read's own error.
            result = readRegister(sequenceStatusRegister, out status, maxTry);
            if (result != ModbusExceptionCode.ModbusOk)
                return result;
            return status == sequenceStatusCompleted ? ModbusExceptionCode.ModbusOk : ModbusExceptionCode.ModbusError;
        }

        /// <summary>
        /// A failed result, or a negative status register, passes through unchanged. Otherwise the
        /// register must equal statusOk, which both callers set to sequenceStatusCompleted.
        /// </summary>
        private ModbusExceptionCode checkFlashStatus(ModbusExceptionCode result, int statusRegister, int statusOk, int maxTry)
        {
            ushort status;
            if (result != ModbusExceptionCode.ModbusOk || statusRegister < 0)
                return result;
            result = readRegister(statusRegister, out status, maxTry);
            if (result != ModbusExceptionCode.ModbusOk)
                return result;
            return status == statusOk ? ModbusExceptionCode.ModbusOk : ModbusExceptionCode.ModbusError;
        }

        /// <summary>erases the memory of a flash channel (of the data type, where the channel has a data type register)</summary>
        public ModbusExceptionCode flashErase(int dataTypeRegister, int dataType, int commandRegister, int commandErase, int eraseDelayMs,
            int statusRegister, int sequenceAnswerRegister, int sequenceStatusRegister, int sequenceStatusCompleted, int maxTry)
        {
            // A data type register of 0 or less means the channel has none, and no type is
            // written.
            if (dataTypeRegister > 0)
            {
                ModbusExceptionCode typeResult = presetHoldingRegisters((ushort)dataTypeRegister, 1, new List<ushort> { (ushort)dataType }, maxTry);
                if (typeResult != ModbusExceptionCode.ModbusOk)
                    return typeResult;
            }
            ModbusExceptionCode result = flashCommand(commandRegister, commandErase, eraseDelayMs, sequenceAnswerRegister, sequenceStatusRegister, sequenceStatusCompleted, maxTry);
            return checkFlashStatus(result, statusRegister, sequenceStatusCompleted, maxTry);
        }

        /// <summary>
        /// writes the data in chunks of numberOfDataBytes from startAddress: each chunk goes to the registers from
        /// firstRegister on (the data type where it is not 0, the address low word first, the data two bytes a
        /// register, low byte first), then the write command; aborted tells that the user stopped it
        /// </summary>
        public ModbusExceptionCode flashWrite(ref bool aborted, ProgressDelegate progressCallback, string messageKey, List<byte> data,
            int startAddress, int dataType, int firstRegister, int commandRegister, int commandWrite, int progDelayMs, int numberOfDataBytes,
            int sequenceAnswerRegister, int sequenceStatusRegister, int sequenceStatusCompleted, int maxTry)
        {
            // aborted is reset first, so it is true only when the progress callback asked to stop.
            aborted = false;
            // Below 2 bytes the even chunk size would be 0, and the loop offset would never
            // advance.
            if (numberOfDataBytes < 2)
                return ModbusExceptionCode.ModbusError;
            if (data == null)
                data = new List<byte>();    // no image (a PLC program removed): the erased memory stays empty
            // Rounded down to even because each register holds two bytes: 33 gives 32.
            int chunkSize = numberOfDataBytes & ~1;
            // Progress is shown against the total byte count. With empty data the loop below is
            // skipped and ModbusOk is returned.
            if (progressCallback != null)
                progressCallback(ProgressAction.show, messageKey, 0, data.Count, 0);
            // Example: dataType 3, startAddress 0x10000, 5 data bytes and chunk size 32 give one
            // chunk. It writes [3, 0x0000, 0x0001, d0|d1<<8, d2|d3<<8, d4|0xFF00] from
            // firstRegister. An odd last byte gets 0xFF as its high byte.
            for (int offset = 0; offset < data.Count; offset += chunkSize)
            {
                List<ushort> registers = new List<ushort>();
                if (dataType != 0)
                    registers.Add((ushort)dataType);
                // The address is that of the chunk's first byte; its low word goes before its high
                // word.
                uint address = (uint)(startAddress + offset);
                registers.Add((ushort)(address & 0xFFFF));
                registers.Add((ushort)(address >> 16));
                for (int i = offset; i < Math.Min(offset + chunkSize, data.Count); i += 2)
                {
                    byte high = i + 1 < data.Count ? data[i + 1] : (byte)0xFF;
                    registers.Add((ushort)(data[i] | high << 8));
                }
                // The register count includes the data type and both address words, not only the
                // data.
                ModbusExceptionCode result = presetHoldingRegisters((ushort)firstRegister, (ushort)registers.Count, registers, maxTry);
                if (result == ModbusExceptionCode.ModbusOk)
                    result = flashCommand(commandRegister, commandWrite, progDelayMs, sequenceAnswerRegister, sequenceStatusRegister, sequenceStatusCompleted, maxTry);
                if (result != ModbusExceptionCode.ModbusOk)
                    return result;
                // Progress reports the bytes written so far. A true return from update stops
                // before the next chunk, with aborted set and ModbusError returned.
                if (progressCallback != null && progressCallback(ProgressAction.update, null, 0, 0, Math.Min(offset + chunkSize, data.Count)))
                {
                    aborted = true;
                    return ModbusExceptionCode.ModbusError;
                }
            }
            return ModbusExceptionCode.ModbusOk;
        }

        /// <summary>ends the flash mode of the channel</summary>
        public ModbusExceptionCode flashExit(int commandRegister, int commandExit, int statusRegister,
            int sequenceAnswerRegister, int sequenceStatusRegister, int sequenceStatusCompleted, int maxTry)
        {
            // No delay is given beyond wait's minimum before the first counter poll. The exit
            // outcome is then checked like an erase, against the completed status.
            ModbusExceptionCode result = flashCommand(commandRegister, commandExit, 0, sequenceAnswerRegister, sequenceStatusRegister, sequenceStatusCompleted, maxTry);
            return checkFlashStatus(result, statusRegister, sequenceStatusCompleted, maxTry);
        }

        #endregion
    }
}
