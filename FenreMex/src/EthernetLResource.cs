/*
 * Implements a listen-only Ethernet resource that Manage drives through a status state machine.
 * Once a hardware link owns it, it parses the link's connection parameters, binds a UdpClient to
 * the configured port on all local addresses and starts an asynchronous receive loop.
 * ReceiveCallback appends each datagram to RxBuffer under LockingObject and wakes the main thread.
 * On later Manage calls in Listening, ResourceReceive drains that buffer and, if the text holds
 * the marker, records the sender's address, port and text on the hardware link. Disposal closes
 * the UDP client before the base clean-up runs.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

namespace FenreMex
{
    /// <summary>
    /// Only listening is supported: the constructor sets supportListen and clears both call flags,
    /// and Manage sends the call-side states back to Free.
    /// </summary>
    internal class EthernetLResource : Resource, IDisposable
    {
        /// <summary>
        /// Set once Dispose(bool) has run, so a second Dispose or a later finalizer call returns at
        /// once.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Explicit interface implementation, so Dispose is reachable only through an IDisposable
        /// reference.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Dispose of the managed and unmanaged resources
            Dispose(true);
        }

        // destructor
        ~EthernetLResource()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Only the disposing path runs theDestructor and suppresses the finalizer; a finalizer
        /// call just marks the instance disposed without touching the UDP client or the links.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                // Release disposable objects used by this instance here.
                theDestructor();

                // no more need to run a finalizer
                GC.SuppressFinalize(this);
            }
            // Indicate that the instance has been disposed.
            disposed = true;
        }
        /// <summary>
        /// Guards RxBuffer, which ReceiveCallback writes on a callback thread while ResourceReceive
        /// reads and clears it from Manage.
        /// </summary>
        object LockingObject = new object();

        /// <summary>
        /// Starts with no socket and port 0, so GetConnectionInfos reports 0 until Owned parses a
        /// port.
        /// </summary>
        public EthernetLResource(String name, MainThread theMain) : base(name, theMain) {
            typeOf = ResourceType.Ethernet;
            supportListen = true;
            supportCall = false;
            supportListenAndCall = false;
            theUDPClient = null;
            theEndPoint = null;
            // Any address with port 0 until a datagram with the marker names its sender.
            theRemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
            LockingObject = new object();
            // EndReceive later replaces this array with one sized to each datagram.
            PartialRxBuffer = new byte[RXBUFFERSIZE];
            RxBuffer = null;
            LastRxTime = DateTime.Now;
            listeningPort = 0;
        }
        /// <summary>
        /// Clears the endpoint and closes the UDP client, swallowing errors, then hands over to
        /// theDistructor; with theUDPClient null, a later ReceiveCallback returns without
        /// re-arming.
        /// </summary>
        void theDestructor() {
            theEndPoint = null;
            if (theUDPClient != null) {
                try {
                    theUDPClient.Close();
                    ((IDisposable)theUDPClient).Dispose();
                    theUDPClient = null;
                } catch (Exception) {
                }
            }
            LockingObject = null;
            theDistructor();
        }

        UdpClient theUDPClient;
        IPEndPoint theEndPoint;
        IPEndPoint theRemoteEndPoint;

        /// <summary>
        /// Sets only the size of the initial scratch array; datagrams are not limited to it because
        /// EndReceive returns its own array.
        /// </summary>
        const ushort RXBUFFERSIZE = 300;
        byte[] PartialRxBuffer;
        /// <summary>
        /// All bytes received since the last ResourceReceive, concatenated in arrival order; null
        /// means nothing is pending.
        /// </summary>
        byte[] RxBuffer;
        DateTime LastRxTime;
        ushort listeningPort;

        /// <summary>
        /// Static completion handler for BeginReceive that gets the resource back through
        /// AsyncState. It appends the datagram to RxBuffer and signals the main thread. It then
        /// always re-arms BeginReceive on the same client, so reception continues until that client
        /// is gone.
        /// </summary>
        private static void ReceiveCallback(IAsyncResult ar)
        {
            EthernetLResource theSL;
            try {
                theSL = (EthernetLResource)ar.AsyncState;
            } catch (Exception) {
                theSL = null;
            }
            if (theSL == null) {
                return;
            }
            UdpClient listener = theSL.theUDPClient;
            if (listener == null) {
                return;
            }
            int bytesReceived;
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            try {
                // EndReceive fills sender with the datagram's source; it is stored in
                // theRemoteEndPoint with the buffered bytes when the datagram holds the marker, so
                // Manage reports the last sender that announced itself.
                theSL.PartialRxBuffer = listener.EndReceive(ar, ref sender);
                bytesReceived = theSL.PartialRxBuffer.Length;
            } catch (Exception) {
                // A failed receive counts as zero bytes: nothing is buffered, but the receive is
                // still re-armed.
                bytesReceived = 0;
            }
            if (bytesReceived > 0) {
                theSL.LastRxTime = DateTime.Now;
                lock (theSL.LockingObject) {
                    try {
                        if (Encoding.ASCII.GetString(theSL.PartialRxBuffer, 0, bytesReceived).IndexOf("PRIVENO-MUDP-") >= 0)
                            theSL.theRemoteEndPoint = sender;
                        if (theSL.RxBuffer == null) {
                            theSL.RxBuffer = new byte[bytesReceived];
                            Array.Copy(theSL.PartialRxBuffer, 0, theSL.RxBuffer, 0, bytesReceived);
                        }
                        else {
                            // Example: 5 pending bytes plus a 3-byte datagram give an 8-byte
                            // array, with the old bytes at 0..4 and the new ones at 5..7.
                            byte[] theResult = new byte[theSL.RxBuffer.Length + bytesReceived];
                            Array.Copy(theSL.RxBuffer, 0, theResult, 0, theSL.RxBuffer.Length);
                            Array.Copy(theSL.PartialRxBuffer, 0, theResult, theSL.RxBuffer.Length, bytesReceived);
                            theSL.RxBuffer = theResult;
                            theResult = null;
                        }
                        // Wakes the main thread so Manage runs and drains the buffer without
                        // waiting.
                        theSL.mainThread.theTrigger.Set();
                    } catch (Exception ex) {
                        Logger.LogError(ex.Message);
                    }
                }
            }
            try {
                // Errors while re-arming are swallowed; reception then stops until Manage creates
                // a new client.
                listener.BeginReceive(new AsyncCallback(ReceiveCallback), theSL);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Called repeatedly by the main thread. Each call first tidies links, messages and removed
        /// objects, then advances the status by one step. A return right after a Status change
        /// skips the rest of the case.
        /// </summary>
        public override void Manage()
        {
            bool flag = false;
            CloseAllSoftwareLinks();
            RemoveAllMessages();
            SafelyRemoveObjects();
            // Whenever the main thread lists no Ethernet interface, the resource drops to
            // NotAvailable whatever its current state.
            if (!this.ResourceIsAvailable()) Status = ResourceStatus.NotAvailable;
            HardwareLink hwl;
            switch (status)
            {
                case ResourceStatus.NotAvailable:
                    try {
                        // With no clients left, the resource marks itself for removal; an
                        // exception while reading the list is treated the same way.
                        if (clientList.Count == 0) this.toBeRemoved = true;
                    } catch (Exception) {
                        this.toBeRemoved = true;
                    }
                    break;
                case ResourceStatus.Free:
                    try {
                        if (clientList.Count == 0) {
                            this.toBeRemoved = true;
                            break;
                        }
                    } catch (Exception) {
                        this.toBeRemoved = true;
                        break;
                    }
                    if (this.getFirstHardwareLinks(true) != null)
                    {
                        Status = ResourceStatus.Owning;
                        return;
                    }
                    break;
                case ResourceStatus.Owning:
                    flag = false;
                    if (this.getFirstHardwareLinks(true) == null) {
                        // Without a hardware link, the resource is released at once if no
                        // statusTimer exists, otherwise only after more than 1000 ms here; Owned
                        // uses a 100 ms grace instead.
                        if (this.statusTimer == null) flag = true;
                        else if (this.statusTimer.ElapsedMilliseconds > 1000) flag = true;
                    }
                    if (flag)
                    {
                        Status = ResourceStatus.Releasing;
                        return;
                    }
                    this.Status = ResourceStatus.Owned;
                    break;
                case ResourceStatus.Owned:
                    flag = false;
                    hwl = this.getFirstHardwareLinks(true);
                    if (hwl == null) {
                        if (this.statusTimer == null) flag = true;
                        else if (this.statusTimer.ElapsedMilliseconds > 100) flag = true;
                    }
                    if (flag)
                    {
                        Status = ResourceStatus.Releasing;
                        return;
                    }
                    if (hwl != null) {
                        // Field 0 of the link's second configuration entry must read UDP in any
                        // letter case, and field 1 must convert to a nonzero ushort.
                        String[] theL = EthernetCResource.GetConnectionFields(hwl.theConfiguration[1]);
                        if (theL.Length < 2) {
                            this.LastError = ResourceError.WrongCallerParameters;
                            Logger.LogError("Less than 3 fields in connection parameter for ETHERNET");
                            break;
                        }
                        if (!theL[0].ToUpper().Equals("UDP")) {
                            this.LastError = ResourceError.ProtocolNotSupported;
                            Logger.LogError("Wrong protocol in connection parameter for ETHERNET");
                            break;
                        }
                        listeningPort = 0;
                        try {
                            // A port of 5000 binds 5000; text or 70000 throws here, so the port
                            // stays 0 and the check below sets WrongCallerParameters.
                            listeningPort = System.Convert.ToUInt16(theL[1]);
                        } catch (Exception) {
                        }
                        if (listeningPort == 0) {
                            this.LastError = ResourceError.WrongCallerParameters;
                            Logger.LogError("Wrong UDP port in connection parameter for ETHERNET");
                            break;
                        }
                        try {
                            theEndPoint = new IPEndPoint(IPAddress.Any, listeningPort);
                        } catch (Exception) {
                            theEndPoint = null;
                            this.LastError = ResourceError.WrongCallerParameters;
                            Logger.LogError("Wrong UDP port in connection parameter for ETHERNET");
                        }
                        if (theEndPoint != null) {
                            try {
                                // If binding fails, for example because the port is taken, the
                                // status stays Owned and the next Manage call tries again.
                                theUDPClient = new UdpClient(theEndPoint);
                            } catch (Exception) {
                                theUDPClient = null;
                                Logger.LogError("Cannot create UDP client");
                            }
                            if (theUDPClient != null) {
                                try {
                                    theUDPClient.BeginReceive(new AsyncCallback(ReceiveCallback), this);
                                    // Status becomes Listening only after the first receive is
                                    // armed.
                                    Status = ResourceStatus.Listening;
                                } catch (Exception) {
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case ResourceStatus.Listening:
                    flag = false;
                    hwl = this.getFirstHardwareLinks(true);
                    // Losing the hardware link closes the socket and returns to Owned, whose timer
                    // then decides about releasing.
                    if (hwl == null) flag = true;
                    if (flag) {
                        try {
                            theUDPClient.Close();
                            ((IDisposable)theUDPClient).Dispose();
                            theUDPClient = null;
                        } catch (Exception) {
                        }
                        Status = ResourceStatus.Owned;
                        return;
                    }
                    byte[] rxbytearray;
                    IPEndPoint rxEndPoint;
                    // Draining empties RxBuffer, so received text is examined once; data without
                    // the marker is discarded.
                    lock (LockingObject) {
                        rxbytearray = this.ResourceReceive();
                        rxEndPoint = theRemoteEndPoint;
                    }
                    if (rxbytearray != null) if (rxbytearray.Length > 0)
                        {
                            string rxString;
                            rxString = System.Text.Encoding.ASCII.GetString(rxbytearray);
                            // The marker may appear anywhere in the drained ASCII text.
                            // theRemoteCallerInfo joins address, port and the whole text as
                            // connection fields.
                            if (rxString.IndexOf("PRIVENO-MUDP-") >= 0) if (rxEndPoint != null)
                                {
                                    hwl.theRemoteCallerInfo = EthernetCResource.GetConnectionField(rxEndPoint.Address.ToString())
                                        + EthernetCResource.GetConnectionField(rxEndPoint.Port.ToString())
                                        + EthernetCResource.GetConnectionField(rxString);
                                    Status = ResourceStatus.RemoteConnected;
                                    return;
                                }
                        }
                    break;
                case ResourceStatus.RemoteConnected:
                    // RemoteConnected lasts a single Manage call; the next one returns to
                    // Listening on the same open socket.
                    Status = ResourceStatus.Listening;
                    break;
                case ResourceStatus.Releasing:
                    try {
                        // Closes every hardware link; the state moves to NotOwned only when the
                        // list is empty, otherwise this case repeats on the next call.
                        foreach (HardwareLink theL in hwLinkList) {
                            CloseHardwareLink(theL.client, theL.ID);
                        }
                    } catch (Exception) {
                    }
                    try {
                        if (this.hwLinkList.Count == 0) flag = true;
                    } catch (Exception) {
                        flag = true;
                    }
                    if (flag)
                    {
                        Status = ResourceStatus.NotOwned;
                        return;
                    }
                    break;
                case ResourceStatus.NotOwned:
                    // Status is set to Free before clients are removed, and each removal is
                    // followed by a notification. The next call then finds Free with no clients
                    // and marks the resource for removal.
                    Status = ResourceStatus.Free;
                    try {
                        while (clientList.Count > 0) {
                            Client theS = clientList[0];
                            clientList.Remove(theS);
                            NotiFyStatusToClients();
                        }
                    } catch (Exception) {
                    }
                    break;
                case ResourceStatus.Connecting:
                case ResourceStatus.Connected:
                case ResourceStatus.DataExchanged:
                case ResourceStatus.Disconnecting:
                case ResourceStatus.Disconnected:
                case ResourceStatus.RemoteDisconnected:
                    // The call-side states go back to Free by writing the field directly rather
                    // than through Status.
                    this.status = ResourceStatus.Free;
                    break;
            }
        }
        /// <summary>
        /// Has no options to edit: the given properties are returned unchanged.
        /// </summary>
        public override String ShowOptionDialog(String properties,uint handle)
        {
            return properties;
        }
        /// <summary>
        /// Reports only the port number, which stays 0 until a port has been parsed.
        /// </summary>
        public override String GetConnectionInfos() {
            return listeningPort.ToString();
        }
        // Operating system level functions.
        public bool ResourceIsAvailable() {
            // Available means the main thread's Ethernet list exists and has at least one entry; a
            // null list counts as unavailable.
            if (mainThread.theEthernetOSList != null) {
                if (mainThread.theEthernetOSList.Count > 0) return true;
            }
            return false;
        }
        /// <summary>
        /// Returns and clears everything buffered since the last call. An empty array, never null,
        /// means no data, no client (which also sets LastError to Unavailable) or a caught error.
        /// </summary>
        public byte[] ResourceReceive()
        {
            if (theUDPClient == null) {
                this.LastError = ResourceError.Unavailable;
                return new byte[0];
            }
            lock (LockingObject) {
                try {
                    byte[] theRx;
                    if (RxBuffer == null) return new byte[0];
                    theRx = new byte[RxBuffer.Length];
                    Array.Copy(RxBuffer, 0, theRx, 0, RxBuffer.Length);
                    RxBuffer = null;
                    // The hex dump is logged only when the logData setting is nonzero.
                    if (Properties.Settings.Default.logData != 0) Logger.LogStatus(this.name + " - RX - " + Logger.ByteArrayToHexString(theRx));
                    return theRx;
                } catch (Exception ex) {
                    Logger.LogError(ex.Message);
                    return new byte[0];
                }
            }
        }
    }
}
