/*
 * Drives one serial port as a shared resource through a status state machine that advances on
 * repeated calls to Manage. It opens the port with the settings of the first hardware link, steps
 * through owning, connecting and connected states, and closes the port once no links remain. While
 * connected, an inner loop handles the message queue: it picks the pending message that has waited
 * longest, writes it, and gathers reply bytes until the message reports a complete answer or its
 * reception timeout passes. Failed attempts are retried up to the message's limit, and the result
 * goes back to its client. Reply bytes arrive on an asynchronous read callback, which appends them
 * to a shared buffer under a lock; Manage drains that buffer through ResourceReceive. Sent,
 * correct, wrong and missing counts are kept on the resource, the client and the software link
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Media;

namespace FenreMex
{
    /// <summary>
    /// Declares only outgoing call support; listening is switched off in the constructor. Disposal
    /// closes the port and then runs the base cleanup through theDistructor.
    /// </summary>
    class SerialPortResource : Resource, IDisposable
    {
        // Track whether Dispose has been called.
        protected bool disposed = false;

        // resource members
        private SerialPort thePort;
        /// <summary>
        /// Set by ResourceStartConnecting and consumed by the next ResourceIsConnecting call, which
        /// turns it into connected. The two flags form a one-step handshake, so connecting never
        /// lasts longer than one such query.
        /// </summary>
        private bool connecteding;
        /// <summary>
        /// True from that handshake until the Disconnecting state clears it; ResourceIsConnected
        /// reports it only while the port is open.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Copied from the OS port list in the constructor; when true, ShowOptionDialog skips the
        /// Windows comm configuration dialog entirely.
        /// </summary>
        private bool isUsb = false;

        #region port opening

        /// <summary>
        /// The most bytes one asynchronous read may deliver; PartialRxBuffer is sized to it and
        /// every BeginRead asks for at most this many.
        /// </summary>
        const UInt16 RXBUFFERSIZE = 300;
        /// <summary>
        /// Target of each BeginRead. The callback copies its first bytesRead bytes into RxBuffer
        /// before issuing the next read into this same array.
        /// </summary>
        byte[] PartialRxBuffer = new byte[RXBUFFERSIZE];
        /// <summary>
        /// Bytes received but not yet taken by ResourceReceive, or null when there are none. The
        /// callback grows it, ResourceReceive empties it, and both do so under LockingObject.
        /// </summary>
        byte[] RxBuffer = null;
        /// <summary>
        /// Guards RxBuffer between the read callback thread and the thread running Manage.
        /// </summary>
        private object LockingObject = new object();
        /// <summary>
        /// True while a chain of asynchronous reads started from Manage is still issuing reads.
        /// </summary>
        private volatile bool readChainRunning = false;

        /// <summary>
        /// Fills a COMMCONFIG with the driver's default settings for the named port; a nonzero
        /// return means success.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetDefaultCommConfig(string lpszName,
                ref COMMCONFIG lpCC, ref int lpdwSize);

        /// <summary>
        /// Shows the Windows configuration dialog for the named port, seeded from lpCC and owned by
        /// hWnd. A nonzero return means the user confirmed, and lpCC then holds the chosen values.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int CommConfigDialog(string lpszName,
                        IntPtr hWnd, ref COMMCONFIG lpCC);

        /// <summary>
        /// Managed layout of the Win32 COMMCONFIG structure passed by reference to both kernel32
        /// calls; the field order and sizes must match the native structure.
        /// </summary>
        public struct COMMCONFIG
        {
            public Int32 dwSize;
            public Int16 wVersion;
            public Int16 wReserved;
            public DCB dcbx;
            public Int32 dwProviderSubType;
            public Int32 dwProviderOffset;
            public Int32 dwProviderSize;
            /// <summary>
            /// Holds only the first byte of the provider data; the size passed to
            /// GetDefaultCommConfig is Marshal.SizeOf of this struct.
            /// </summary>
            public Byte wcProviderData;
        }

        /// <summary>
        /// Device control block nested in COMMCONFIG; of its fields, only BaudRate, ByteSize,
        /// Parity and StopBits are read or written here.
        /// </summary>
        public struct DCB
        {
            //From Platform SDK January 2008, winbase.h
            public Int32 DCBlength;                     // sizeof(DCB)
            public Int32 BaudRate;                      // Baudrate at which running       
            // Bit fields are not supported in C#.
            // Hence we must declare the whole bit field as one 32 bit integer.
            public Int32 fBitFields;

            public Int16 wReserved;                     // Not currently used
            public Int16 XonLim;                        // Transmit X-ON threshold 
            public Int16 XoffLim;                       // Transmit X-OFF threshold       
            public Byte ByteSize;                       // Number of bits/byte, 4-8        
            public Byte Parity;                         // 0-4=None,Odd,Even,Mark,Space    
            public Byte StopBits;                       // 0,1,2 = 1, 1.5, 2
            public Byte XonChar;                        // Tx and Rx X-ON character       
            public Byte XoffChar;                       // Tx and Rx X-OFF character       
            public Byte ErrorChar;                      // Error replacement char         
            public Byte EofChar;                        // End of Input character            
            public Byte EvtChar;                        // Received Event character     
            public Int16 wReserved1;                    // Fill for now.
        }

        #endregion


        /// <summary>
        /// Looks up the port name in the main thread's OS port list to set isUsb, declares
        /// call-only support and creates an unopened SerialPort. If creating the port throws,
        /// thePort stays null and LastError becomes Unavailable; every port method below checks for
        /// that null first.
        /// </summary>
        public SerialPortResource(string name, MainThread theMain) :
                                base(name, theMain) {

            isUsb = false;
            // If the name appears more than once, the last matching entry decides isUsb.
            foreach (SerialPortOSInfo serialPortInfo in theMain.theSerialPortsOSList) {
                if (serialPortInfo.deviceID.Equals(name)) {
                    isUsb = serialPortInfo.isUsbDirect;
                }
            }
            // resource type
            this.typeOf = ResourceType.SerialPort;
            // resource support
            this.supportListen = false;
            this.supportCall = true;
            this.supportListenAndCall = false;

            try
            {
                thePort = new SerialPort(name);
                // using latin1 so that char values greater than 128 are kept
                thePort.Encoding = Encoding.GetEncoding("Latin1");
                // Makes the DataReceived event fire for every single byte; reading itself goes
                // through BaseStream.BeginRead.
                thePort.ReceivedBytesThreshold = 1;
            }
            catch (Exception)
            {
                this.LastError = ResourceError.Unavailable;
                thePort = null;
            }

            // connection management stuff
            connecteding = false;
            connected = false;

        }

        /// <summary>
        /// Closes and disposes the port if it is open, drops the reference so the port methods see
        /// null, then runs the base cleanup through theDistructor. A port that was never opened is
        /// only dropped, not disposed.
        /// </summary>
        private void theDestructor()
        {
            if (thePort != null) {
                // Close the conection
                if (thePort.IsOpen) {
                    try {
                        thePort.Close();
                    } catch (Exception e) {
                        Logger.LogError(e.Message);
                    }
                    thePort.Dispose();
                }
                thePort = null;
            }

            LockingObject = null;
            theDistructor();
        }

        #region IDisposable implementation

        /// <summary>
        /// Explicit interface implementation, so callers need a cast to IDisposable or a using
        /// block to reach it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Runs only if Dispose was not called. With disposing false it just marks the object
        /// disposed and does not touch the port.
        /// </summary>
        ~SerialPortResource()
        {
            Dispose(false);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing. Managed cleanup and finalizer
        /// suppression happen only on the explicit path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // here we must dispose all objects that are IDisposable themselves
                    // so the code is dispose safe (and will perform well and without resource leaks)
                    theDestructor();
                    // Only call this if this method has been called by the
                    // .NET framework and not by the finalizer process.
                    System.GC.SuppressFinalize(this);
                }
                disposed = true;
            }
        }

        #endregion
        #region resource manage methods

        /// <summary>
        /// Completion routine of the asynchronous port read. It takes the resource from AsyncState,
        /// ends the read, appends the bytes to RxBuffer, sets the main thread's trigger, then
        /// starts the next read into PartialRxBuffer. So one BeginRead issued from Manage keeps
        /// reading until the port closes or a BeginRead throws.
        /// </summary>
        static void ReadCallback(IAsyncResult ar) {
            int bytesRead;
            SerialPortResource theResourceToManage;

            try {
                // A failed cast leaves the resource null, and the callback ends without starting
                // another read.
                theResourceToManage = (SerialPortResource)ar.AsyncState;

            } catch (Exception) {
                theResourceToManage = null;
            }
            if (theResourceToManage == null) {
                return;
            }

            SerialPort theSerialPort = theResourceToManage.thePort;
            if (theSerialPort == null) {
                theResourceToManage.readChainRunning = false;
                return;
            }

            // A closed port ends the read chain here; Manage starts a new chain with BeginRead
            // after the port is reopened and connected.
            if (!theSerialPort.IsOpen) {
                theResourceToManage.readChainRunning = false;
                return;
            }

            // An exception from EndRead is treated as zero bytes. Nothing is appended, but a new
            // read is still tried if the port is open.
            try {
                bytesRead = theSerialPort.BaseStream.EndRead(ar);
            } catch (Exception ) {
                bytesRead = 0;
            }

            // Appends in arrival order. Example: RxBuffer holds 4 bytes and 3 arrive; a 7-byte
            // array is built with the old 4 first and the new 3 from index 4.
            if (bytesRead > 0) {
                lock (theResourceToManage.LockingObject) {
                    try {
                        if (theResourceToManage.RxBuffer == null) {
                            theResourceToManage.RxBuffer = new byte[bytesRead];
                            Array.Copy(theResourceToManage.PartialRxBuffer, 0, theResourceToManage.RxBuffer, 0, bytesRead);
                        } else {
                            byte[] temporaryArray = new byte[theResourceToManage.RxBuffer.Length + bytesRead];

                            Array.Copy(theResourceToManage.RxBuffer, 0, temporaryArray, 0, theResourceToManage.RxBuffer.Length);
                            Array.Copy(theResourceToManage.PartialRxBuffer, 0, temporaryArray, theResourceToManage.RxBuffer.Length, bytesRead);

                            theResourceToManage.RxBuffer = temporaryArray;
                            temporaryArray = null;
                        }
                        // Sets the main thread's trigger so whatever waits on it learns that new
                        // bytes are ready.
                        theResourceToManage.mainThread.theTrigger.Set();
                    } catch (Exception e) {
                        Logger.LogError(e.Message);
                    }
                }
            }

            // theSerialPort is a local copy taken at entry, so only the open check matters here;
            // it stops the chain once the port is closed.
            if (theSerialPort != null && theSerialPort.IsOpen) {
                try {
                    theSerialPort.BaseStream.BeginRead(theResourceToManage.PartialRxBuffer, 0,
                                        RXBUFFERSIZE, ReadCallback, theResourceToManage);
                } catch (Exception e) {
                    theResourceToManage.readChainRunning = false;
                    Logger.LogError(e.Message);
                }
            } else {
                theResourceToManage.readChainRunning = false;
            }
        }

        /// <summary>
        /// Advances the status state machine by one step per call; in Connected or DataExchanged it
        /// also runs the data-management loop until that loop has to wait. It must be called
        /// repeatedly, because each state moves at most to its next state and the timeouts compare
        /// statusTimer and dataManagementTimer with fixed limits on later calls.
        /// </summary>
        public override void Manage()
        {
            bool timeout;

            // Reads the status once, so the cleanup below is decided on a single value.
            ResourceStatus theCurrentStatus = status;

            // check if connections are lost and some cleaning must be made in case
            if (theCurrentStatus != ResourceStatus.Connected && theCurrentStatus != ResourceStatus.DataExchanged) {
                // must remove all links and all messages
                CloseAllSoftwareLinks();
                RemoveAllMessages();
                SafelyRemoveObjects();
                // Resetting to idle makes the next connection start with a fresh search from the
                // first message.
                this.dataManagementStatus = DataManagementStatus.idle;
            }

            // A port missing from the OS list is marked NotAvailable unless a connection is live.
            // A live connection keeps its state, and its branch skips the data loop while the port
            // is missing.
            if (!this.ResourceIsAvailable() && this.status != ResourceStatus.Connected && this.status != ResourceStatus.DataExchanged) {
                this.Status = ResourceStatus.NotAvailable;
            }

            switch (this.Status) {
                // An unavailable resource is flagged for removal once no clients remain; an
                // exception while reading the client list counts as no clients.
                case ResourceStatus.NotAvailable:
                    try {
                        if (this.clientList.Count == 0) {
                            this.toBeRemoved = true;
                        }
                    }
                    catch (Exception) {
                        this.toBeRemoved = true;
                    }
                break;

                // Free first unwinds any leftover connection or open port. It then marks the
                // resource for removal if no clients remain, and otherwise moves to Owning as soon
                // as a hardware link exists.
                case ResourceStatus.Free:
                    // from disconnecting
                    if (this.ResourceIsConnecting() || this.ResourceIsConnected()) {
                        this.Status = ResourceStatus.Disconnecting;
                        break;

                    }
                    // from releasing
                    if (this.ResourceIsOwned()) {
                        this.ResourceRelease();
                        this.Status = ResourceStatus.NotOwned;
                        break;
                    }
                    // must be removed?
                    try {
                        if (this.clientList.Count == 0) {
                            this.toBeRemoved = true;
                            break;
                        }
                    } catch (Exception) {
                        this.toBeRemoved = true;
                        break;
                    }
                    try {
                        // from free to owning: prepare or start counter
                        if (this.hwLinkList.Count > 0) {
                            this.Status = ResourceStatus.Owning;
                        }
                    } catch (Exception) {
                    }
                break;

                // Tries to open the port. With no links, ResourceOwn returns without opening, so
                // this branch ends in Releasing either way; an open that fails also goes to
                // Releasing.
                case ResourceStatus.Owning:
                    // from disconnecting
                    if (this.ResourceIsConnecting() || this.ResourceIsConnected()) {
                        this.Status = ResourceStatus.Disconnecting;
                        break;
                    }
                    // check timeout
                    timeout = false;
                    try {
                        if (this.hwLinkList.Count == 0) {
                            if (this.statusTimer == null) {
                                timeout = true;

                            } else if (this.statusTimer.ElapsedMilliseconds > 1000) {
                                timeout = true;
                            }
                        }
                    } catch (Exception) {
                        timeout = true;
                    }
                    if (timeout) {
                        this.Status = ResourceStatus.Releasing;
                    } else {
                        // try to owning
                        this.ResourceOwn();
                        // if owned, to the next step
                        if (this.ResourceIsOwned()) {
                            this.Status = ResourceStatus.Owned;
                        } else {
                            this.Status = ResourceStatus.Releasing;
                        }
                    }
                break;

                // Needs the port open. With a hardware link found, it starts the connecting
                // handshake and moves to Connecting, or to Connected with the read chain started
                // if the connection is already up. With no links and statusTimer past 100 ms, it
                // releases.
                case ResourceStatus.Owned:
                    // ensure resource is ownered to continue
                    if (!this.ResourceIsOwned()) {
                        this.Status = ResourceStatus.Releasing;
                        break;
                    }

                    // from disconnecting
                    if (this.ResourceIsConnecting() || this.ResourceIsConnected()) {
                        this.Status = ResourceStatus.Disconnecting;
                        break;
                    }

                    // check timeout owned
                    timeout = false;
                    try {
                        if (this.hwLinkList.Count == 0) {
                            if (this.statusTimer == null) {
                                timeout = true;

                            } else if (this.statusTimer.ElapsedMilliseconds > 100) {
                                timeout = true;
                            }
                        }
                    } catch (Exception) {
                        timeout = true;
                    }

                    if (timeout) {
                        this.Status = ResourceStatus.Releasing;
                    } else {
                        // start from Owned, look for enabled hwlinks
                        HardwareLink theHwChosen = this.getFirstHardwareLinks(false);
                        // if there are any hwlink, that means some serialPort connection has not started, start
                        if (theHwChosen != null) {
                            // Trace: this call sets connecteding, so ResourceIsConnected is still
                            // false. ResourceIsConnecting then turns connecteding into connected
                            // and the status becomes Connecting; on the next call, Connecting
                            // finds the connection up and starts the read.
                            this.ResourceStartConnecting(theHwChosen.theConfiguration);
                            if (this.ResourceIsConnected()) {
                                // Starts the callback chain that fills RxBuffer; data management
                                // reads only RxBuffer, so without this no reply would ever arrive.
                                this.readChainRunning = true;
                                this.thePort.BaseStream.BeginRead(this.PartialRxBuffer, 0,
                                                    RXBUFFERSIZE, ReadCallback, this);
                                this.Status = ResourceStatus.Connected;
                            } else if (this.ResourceIsConnecting()) {
                                this.Status = ResourceStatus.Connecting;
                            }
                        // if there are not enabled hwlinks, nothing to do
                        } else {
                            // With no hardware link found by getFirstHardwareLinks(false), the
                            // status stays Owned and is checked again on the next call.
                            break;
                        }
                    }
                break;

                // Closes every hardware link and releases the port once the link list is empty. An
                // exception while closing is ignored and the count below decides; an exception
                // while counting releases the port at once.
                case ResourceStatus.Releasing:
                    // Here must close all open HWLinks, and wait until there are no more open HWLinks
                    // close all HwLinks !!!

                    try {
                        foreach (HardwareLink theHwLink in hwLinkList) {
                            CloseHardwareLink(theHwLink.client, theHwLink.ID);
                        }
                    }
                    catch (Exception) {
                    }
                    try {
                        // all links are closed ?
                        if (this.hwLinkList.Count == 0) {
                            // Lets release the resource
                            this.ResourceRelease();
                            this.Status = ResourceStatus.NotOwned;
                        }
                    }
                    catch (Exception) {
                        // Lets release the resource
                        this.ResourceRelease();
                        this.Status = ResourceStatus.NotOwned;
                    }
                break;

                // Goes to Free and detaches the clients one at a time, calling
                // NotiFyStatusToClients after each removal.
                case ResourceStatus.NotOwned:
                    this.Status = ResourceStatus.Free;
                    try {
                        while (this.clientList.Count > 0) {
                            Client tmpClient = this.clientList[0];
                            this.clientList.Remove(tmpClient);
                            this.NotiFyStatusToClients();
                        }
                    }
                    catch (Exception) {
                    }
                break;

                // Finishes the handshake started in Owned. It moves to Connected and starts the
                // read, unless a read chain still runs, once ResourceIsConnected holds. It moves to Disconnecting when no hardware
                // link is found, when links have been gone past 1000 ms, or when the connection
                // did not come up.
                case ResourceStatus.Connecting:
                    // ensure resource is owned to continue
                    if (!this.ResourceIsOwned()) {
                        this.Status = ResourceStatus.Releasing;
                        break;
                    }

                    // check first releae, then disconnect
                    timeout = false;
                    try {
                        if (this.hwLinkList.Count == 0) {
                            if (this.statusTimer == null) {
                                timeout = true;

                            } else if (this.statusTimer.ElapsedMilliseconds > 1000) {
                                timeout = true;
                            }
                        }
                    } catch (Exception) {
                        timeout = true;
                    }

                    if (this.getFirstHardwareLinks(false) == null) {
                        timeout = true;
                    }

                    if (timeout) {
                        this.Status = ResourceStatus.Disconnecting;
                    } else {

                        // ResourceIsConnecting consumes the connecteding flag, so it returns true
                        // at most once for each ResourceStartConnecting call.
                        if (this.ResourceIsConnecting()) {
                            break;
                        }
                        if (this.ResourceIsConnected()) {
                            if (!this.readChainRunning) {
                                this.readChainRunning = true;
                                this.thePort.BaseStream.BeginRead(this.PartialRxBuffer, 0,
                                                    RXBUFFERSIZE, ReadCallback, this);
                            }
                            this.Status = ResourceStatus.Connected;
                        } else {
                            // not connected: disconnect
                            this.Status = ResourceStatus.Disconnecting;
                        }
                    }

                break;

                // Clears connected but keeps the port open. It goes to Disconnected while the port
                // is owned, or to Releasing when the port is already closed.
                case ResourceStatus.Disconnecting:

                    connected = false;
                    if (this.ResourceIsOwned()) {
                        this.Status = ResourceStatus.Disconnected;
                    } else {
                        this.Status = ResourceStatus.Releasing;
                    }

                break;

                // Waits while a hardware link exists and statusTimer is under 1000 ms, then
                // returns to Owned to reconnect. With no link it goes to Owned at once, where the
                // release timeout applies.
                case ResourceStatus.Disconnected:

                    // not hwlink for connecting, or attempting lost
                    HardwareLink theHwLinkFound = this.getFirstHardwareLinks(false);
                    if (theHwLinkFound != null && statusTimer.ElapsedMilliseconds < 1000) {
                        break;
                    }
                    this.Status = ResourceStatus.Owned;

                break;

                // Connected and DataExchanged share one branch. Once any byte has been received,
                // Connected becomes DataExchanged, which the cleanup at the top also treats as
                // live.
                case ResourceStatus.Connected:
                    // no break ;   next block is the same

                case ResourceStatus.DataExchanged:  // same as Connected, new messages may arrive

                    if (this.status != ResourceStatus.DataExchanged && this.receivedBytes > 0) {
                        this.Status = ResourceStatus.DataExchanged;
                    }

                    // While the port is missing from the OS list, nothing further happens in this
                    // call.
                    if (this.ResourceIsAvailable()) {

                        // check owned
                        if (!this.ResourceIsOwned()) {

                            // try to owning
                            this.ResourceOwn();
                            // if ownered, to the next step
                            if (this.ResourceIsOwned()) {
                                // A port found closed here is reopened with the first link's
                                // settings, and the read chain is restarted if it has ended; data
                                // management resumes on a later call once the port is owned.
                                if (!this.readChainRunning) {
                                    this.readChainRunning = true;
                                    this.thePort.BaseStream.BeginRead(this.PartialRxBuffer, 0,
                                                        RXBUFFERSIZE, ReadCallback, this);
                                }
                            }

                        } else {
                            // if connected check link and clients and begin data management
                            if (!this.ResourceIsConnected()) {
                                this.Status = ResourceStatus.Disconnecting;
                                break;
                            }
                            if (this.getFirstHardwareLinks(false) == null) {
                                this.Status = ResourceStatus.Disconnecting;
                                break;
                            }

                            // connected and alive : startdata management
                            bool theEnd = true;
                            // Each case sets theEnd when it has moved to a state that can proceed
                            // at once, and leaves it false when it must wait for bytes, a timeout
                            // or the delay. So one Manage call may search, transmit and start
                            // waiting in one pass.
                            while (theEnd) {
                                theEnd = false;
                                switch (this.dataManagementStatus) {
                                    // search file a file for io request or timeout
                                    case DataManagementStatus.idle:
                                    // Idle only resets the message index and falls straight into
                                    // searching.
                                    this.currentMessageIndex = 0;
                                    this.dataManagementStatus = DataManagementStatus.searching;
                                    theEnd = true;
                                    break;

                                    case DataManagementStatus.searching:
                                    {
                                        // look for wich transmition has precedence
                                        // start with the delay
                                        this.delayMs = 5;
                                        // The pause after each exchange is the largest delayMs
                                        // among non-listening hardware links, but never below 5
                                        // ms. For example, links with 3 and 20 give 20.
                                        if (this.hwLinkList != null) {
                                            foreach (HardwareLink processingHwLink in this.hwLinkList) {
                                                if (!processingHwLink.isListening) {
                                                    if (this.delayMs < processingHwLink.delayMs) {
                                                        this.delayMs = processingHwLink.delayMs;
                                                    }
                                                }
                                            }
                                        }

                                        // to avoid close and remove if, some transaction with clietn unit then new client is attended,
                                        // closed message query will be respond OK, so we are locking the connection longer and client can make a transaction
                                        // without the need of a new tcp.
                                        SafelyRemoveObjects();

                                        // now the messages must be transmitten only once every polling time, and look for only one to transmit
                                        for (UInt16 ndxMessage = 0; ndxMessage < this.messageList.Count; ndxMessage++) {
                                            Message processingMessage = this.messageList[ndxMessage];
                                            // A suspended message has its request timer cleared,
                                            // so the selection below never picks it.
                                            if (processingMessage.toBeSuspended) {
                                                // reset to be transmitted
                                                processingMessage.TxRequiredTimer.Reset();
                                                continue;
                                            }
                                            // A timer that is already running is left alone, so a
                                            // message's waiting time keeps growing until it is
                                            // sent. A foreground message starts its timer at once;
                                            // a background message starts it on its first send and
                                            // afterwards once its rate has elapsed.
                                            if (!processingMessage.TxRequiredTimer.IsRunning) {
                                                if (!processingMessage.onBackGround) {
                                                    // always enabled
                                                    processingMessage.TxRequiredTimer.Start();
                                                } else {
                                                    // True - if no transmitted yet in background
                                                    if (!processingMessage.BackGroundTimer.IsRunning) {
                                                        // messages in background are only updating their presentation data, the data is used in the foreground if the active messages, this is not update that won't affect
                                                        // exflow data comming in and out, so return a ready state and isPendingData no matter here what happened wiiith the last response
                                                        processingMessage.TxRequiredTimer.Start();
                                                    } else {
                                                        // time to repeat background messages
                                                        if ((processingMessage.BackGroundTimer.ElapsedMilliseconds > (Int64)processingMessage.backGroundTransmissionRate)) {
                                                            // Example: with a rate of 500 and BackGroundTimer at
                                                            // 620 ms since the last send, the message becomes
                                                            // pending again; at 480 ms it keeps waiting.
                                                            processingMessage.TxRequiredTimer.Start();
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // look for highest priority pending message and transmit it
                                        bool anyMessageToTx = false;
                                        this.currentMessageIndex = 0;
                                        // Picks the message whose request timer has run longest,
                                        // so pending messages are served oldest first; on a tie
                                        // the earlier index wins because the comparison is strict.
                                        // If nothing is pending, the state stays searching and the
                                        // loop exits until the next call.
                                        Int64 maxTimer = -1;
                                        for (UInt16 ndxMessage = 0; ndxMessage < this.messageList.Count; ndxMessage++) {
                                            Message processingMessage = this.messageList[ndxMessage];
                                            if (processingMessage.TxRequiredTimer.IsRunning) {
                                                Int64 theTime = processingMessage.TxRequiredTimer.ElapsedMilliseconds;
                                                if (maxTimer < theTime) {
                                                    maxTimer = theTime;
                                                    anyMessageToTx = true;
                                                    this.currentMessageIndex = ndxMessage;
                                                }
                                            }
                                        }
                                        // trasmit it
                                        if (anyMessageToTx) {
                                                Message theMessage = this.messageList[currentMessageIndex];

                                                // The first send counts as attempt one; retries
                                                // compare this counter with transmissionAttempts.
                                                theMessage.attemptsCounter = 1;

												// Restarting BackGroundTimer measures the background
												// rate from this send, and resetting TxRequiredTimer
												// takes the message out of the pending set.
												theMessage.BackGroundTimer.Restart();
                                                theMessage.TxRequiredTimer.Reset();

                                                // need to transmit
                                                this.dataManagementStatus = DataManagementStatus.transmit;
                                                theEnd = true;
                                        }
                                    }
                                        break;

                                    // transmit
                                    case DataManagementStatus.transmit:
                                    {
                                        // Entered both for the first send and for every retry, so
                                        // the query is rebuilt, counted and written again each
                                        // time.
                                        Message theMessage = this.messageList[currentMessageIndex];
                                        theMessage.setQueryBinary(0);

                                        // transmit
                                        this.ResourceSend(theMessage);
                                        // update status
                                        this.sentBytes += theMessage.sentData.Length;
                                        // Counted on the resource, client and link together. The
                                        // receive call below then drops stale bytes, so only bytes
                                        // arriving after this send form the answer.
                                        this.sentMessages++;
                                        theMessage.client.sentMessages++;
                                        theMessage.softwareLink.sentMessages++;

                                        // clean receive buffer
                                        this.ResourceReceive();

                                        // prepare receive
                                        receiveBuffer = new MemoryStream();

                                        // Reset timer
                                        this.dataManagementTimer.Restart();

                                        // must wait answer
                                        this.dataManagementStatus = DataManagementStatus.waitingAnswer;
                                        theEnd = true;
                                    }
                                        break;

                                    // wait the answer
                                    case DataManagementStatus.waitingAnswer:
                                    {
                                        // Moves whatever the callback has gathered into
                                        // receiveBuffer and asks the message whether the reply is
                                        // complete. A negative result means incomplete; otherwise
                                        // it is the data offset passed to the correctness check.
                                        Message theMessage = this.messageList[currentMessageIndex];

                                        // read port
                                        byte[] rxByteArray = this.ResourceReceive();
                                        if (rxByteArray.Length != 0) {
                                            // update status
                                            this.receivedBytes += rxByteArray.Length;

                                            // update rx stream
                                            receiveBuffer.Write(rxByteArray, 0, rxByteArray.Length);

                                            // Is the buffer correct?
                                            Int32 pdataOffset = theMessage.isAnswerComplete(receiveBuffer);
                                            if (pdataOffset >= 0) {
                                                // A complete, correct reply is stored in the message
                                                // and counted as correct on all three levels, ending
                                                // the exchange.
                                                if (theMessage.isAnswerCorrect(receiveBuffer, (UInt16)pdataOffset)) {
                                                    theMessage.setAnswerDefinition(receiveBuffer, (UInt16)pdataOffset);
                                                    // update status
                                                    this.correctMessages++;
                                                    theMessage.client.correctMessages++;
                                                    theMessage.softwareLink.correctMessages++;

                                                    this.dataManagementStatus = DataManagementStatus.done;

                                                } else {

                                                    // update status
                                                    this.wrongMessages++;
                                                    theMessage.client.wrongMessages++;
                                                    theMessage.softwareLink.wrongMessages++;

                                                    // Wrong replies are logged with the sent and
                                                    // received bytes in hex.
                                                    Logger.LogError(name + ": TX = " + BitConverter.ToString(theMessage.sentData) + ": RX = " + BitConverter.ToString(receiveBuffer.ToArray()));

                                                    // A wrong reply counts as a failed attempt. Example:
                                                    // with transmissionAttempts 3, failures on attempts
                                                    // 1 and 2 lead to a resend, and the third failure
                                                    // raises the counter to 4 and ends with an error.
                                                    theMessage.attemptsCounter++;
                                                    if (theMessage.attemptsCounter > theMessage.transmissionAttempts) {
                                                        theMessage.setAnswerError();
                                                        this.dataManagementStatus = DataManagementStatus.done;
                                                    } else {
                                                        this.dataManagementStatus = DataManagementStatus.transmit;
                                                    }
                                                }
                                                theEnd = true;
                                                // Leaves the case so the removal and timeout checks
                                                // below do not run for an answer already decided.
                                                break;
                                            }
                                        }

                                        // A message marked for removal is given an error answer
                                        // and finished without waiting for its timeout.
                                        if (theMessage.toBeRemoved) {
                                            // update status
                                            theMessage.setAnswerError();
                                            this.dataManagementStatus = DataManagementStatus.done;
                                        }


                                        // The timeout is measured from the send. Partial bytes
                                        // make it a wrong reply and no bytes a missing one; after
                                        // the last attempt, the answer is set to error or timeout
                                        // to match.
                                        if (this.dataManagementTimer.ElapsedMilliseconds >= theMessage.receptionTimeout) {

                                            // update status
                                            if (receiveBuffer.GetBuffer().Length != 0) {
                                                this.wrongMessages++;
                                                theMessage.client.wrongMessages++;
                                                theMessage.softwareLink.wrongMessages++;
                                                Logger.LogError(name + ": TX = " + BitConverter.ToString(theMessage.sentData) + ": RX = " + BitConverter.ToString(receiveBuffer.ToArray()));

                                            } else {
                                                this.missingMessages++;
                                                theMessage.client.missingMessages++;
                                                theMessage.softwareLink.missingMessages++;
                                                Logger.LogError(name + ": TX = " + BitConverter.ToString(theMessage.sentData) + ": RX = " + BitConverter.ToString(receiveBuffer.ToArray()));
                                            }

                                            // timeout : increment counter
                                            theMessage.attemptsCounter++;
                                            if (theMessage.attemptsCounter > theMessage.transmissionAttempts) {
                                                if (receiveBuffer.GetBuffer().Length != 0) {
                                                    theMessage.setAnswerError();
                                                } else {
                                                    theMessage.setAnswerTimeout();
                                                }

                                                this.dataManagementStatus = DataManagementStatus.done;
                                            } else if (!theMessage.toBeRemoved) {
                                                this.dataManagementStatus = DataManagementStatus.transmit;
                                            } else {
                                                this.dataManagementStatus = DataManagementStatus.done;
                                            }
                                            theEnd = true;
                                        }
                                    }
                                        break;

                                    // done
                                    case DataManagementStatus.done:
                                    {
                                        // Hands the result to the client unless the message is
                                        // being removed. Foreground messages then leave the queue,
                                        // while background messages stay and become pending again
                                        // at their rate.
                                        Message processedMesage = this.messageList[currentMessageIndex];
                                        if (!processedMesage.toBeRemoved) {
                                            processedMesage.client.ResourceManageMessage(this, processedMesage);
                                        }
                                        if (!processedMesage.onBackGround) {
                                            this.messageList.Remove(processedMesage);
                                        }

                                        // The delay timer restarts here, so the next search waits
                                        // delayMs from the end of this exchange.
                                        this.dataManagementStatus = DataManagementStatus.delay;
                                        this.dataManagementTimer.Restart();
                                        theEnd = true;
                                    }
                                        break;

                                    // wait delay to start new search
                                    case DataManagementStatus.delay:

                                    // Until delayMs has passed, theEnd stays false and the loop
                                    // exits; a later call resumes the search.
                                    if (this.dataManagementTimer.ElapsedMilliseconds >= delayMs) {
                                        this.dataManagementStatus = DataManagementStatus.searching;
                                        theEnd = true;
                                    }
                                    break;

                                } // switch data management
                            } // while (true) data management

                        } // owned

                    } // isAvalable
                break;
            }
        }

        /// <summary>
        /// Returns the port settings string after letting the user edit it. For a USB port it beeps
        /// and returns the configuration of a new SerialPortOptions, with no dialog. Otherwise it
        /// seeds the Windows comm dialog with the parsed settings and, if the user confirms,
        /// rebuilds the string from the dialog's DCB; on cancel, the input string comes back
        /// unchanged.
        /// </summary>
        public override string ShowOptionDialog(string properties, uint handle)
        {
            if (isUsb)
            {
                SystemSounds.Beep.Play();
                // here, properties is taken from the dialog box
                SerialPortOptions ObjSerialOption = new SerialPortOptions();
                properties = ObjSerialOption.getConfiguration();
                return properties;
            }
            // here properties must be configured with the parameters
            SerialPortOptions ObjSerialOption_ = new SerialPortOptions(properties);

            COMMCONFIG lpCC = new COMMCONFIG();
            int size = Marshal.SizeOf(lpCC);

            // Loads the driver defaults first, so DCB fields not set below keep their current
            // values in the dialog.
            GetDefaultCommConfig(name, ref lpCC, ref size);
            // now config with the parameters
            lpCC.dcbx.BaudRate = ObjSerialOption_.getBaudRate();
            lpCC.dcbx.ByteSize = (Byte)ObjSerialOption_.getDataBits();
            // The DCB parity codes follow the layout noted on the struct: 0 none, 1 odd, 2 even;
            // Mark and Space fall back to 0.
            switch (ObjSerialOption_.getParity()) {
                case Parity.Odd:
                    lpCC.dcbx.Parity = 1;
                    break;
                case Parity.Even:
                    lpCC.dcbx.Parity = 2;
                    break;
                case Parity.None:
                default:
                    lpCC.dcbx.Parity = 0;
                    break;
            }
            // DCB stop-bit codes: 0 is one, 1 is one and a half, 2 is two; any other value maps to
            // 0.
            switch (ObjSerialOption_.getStopBits()) {
                case StopBits.Two:
                    lpCC.dcbx.StopBits = 2;
                    break;
                case StopBits.OnePointFive:
                    lpCC.dcbx.StopBits = 1;
                    break;
                case StopBits.One:
                default:
                    lpCC.dcbx.StopBits = 0;
                    break;
            }

            // The reverse mapping turns any code it does not know into None or One, so Mark or
            // Space parity chosen in the dialog comes back as None.
            if (CommConfigDialog(name, (IntPtr)handle, ref lpCC) != 0) {
                Parity theParity;
                switch (lpCC.dcbx.Parity) {
                    case 1:
                        theParity = Parity.Odd;
                        break;
                    case 2:
                        theParity = Parity.Even;
                        break;
                    default:
                        theParity = Parity.None;
                        break;
                }
                StopBits theStopBits;
                switch (lpCC.dcbx.StopBits) {
                    case 1:
                        theStopBits = StopBits.OnePointFive;
                        break;
                    case 2:
                        theStopBits = StopBits.Two;
                        break;
                    default:
                        theStopBits = StopBits.One;
                        break;
                }
                ObjSerialOption_ = new SerialPortOptions(lpCC.dcbx.BaudRate, lpCC.dcbx.ByteSize, theParity, theStopBits);
                properties = ObjSerialOption_.getConfiguration();
            }

            return properties;
        }

        /// <summary>
        /// Returns the first configuration entry of the first hardware link found with false, else
        /// the first found with true, else an empty string when there are no links.
        /// </summary>
        public override string GetConnectionInfos()
        {
            HardwareLink theHwChosen = this.getFirstHardwareLinks(false);
            if (theHwChosen == null) {
                theHwChosen = this.getFirstHardwareLinks(true);
            }
            if (theHwChosen != null) {
                return theHwChosen.theConfiguration[0];
            } else {
                return "";
            }
        }

        #endregion

        #region Serial Port Specific methods


        /// <summary>
        /// Available means only that the name is in the main thread's current OS port list.
        /// </summary>
        public bool ResourceIsAvailable()
        {
            // should work with mutiple serialports
            foreach (SerialPortOSInfo serialPortInfo in mainThread.theSerialPortsOSList) {
                if (serialPortInfo.deviceID.Equals(name)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the port with the settings parsed from the first configuration entry of the first
        /// hardware link. It does nothing if the port is already open or if no link exists.
        /// Failures set LastError to OwnedByOther; a failure while applying the options still lets
        /// Open run, and callers learn the outcome through ResourceIsOwned.
        /// </summary>
        public void ResourceOwn()
        {
            if (thePort == null) {
                LastError = ResourceError.Unavailable;
                return;
            }

            // if the resource is owned, return - ensures resource is owned if could be
            if (thePort.IsOpen) {
              return;
            }

            SerialPortOptions theOptions;
            // get port params
            // get first hwlink to get the configuration parameters from it
            if (this.hwLinkList.Count == 0) {
                return;
            }
            theOptions = new SerialPortOptions(this.hwLinkList[0].theConfiguration[0]);

            try {
                // assign to port
                thePort.BaudRate = theOptions.getBaudRate();
                thePort.DataBits = theOptions.getDataBits();
                thePort.Parity   = theOptions.getParity();
                thePort.StopBits = theOptions.getStopBits();
                thePort.DiscardNull = false;
                thePort.Handshake = Handshake.None;

            } catch (Exception ) {
                this.LastError = ResourceError.OwnedByOther;
            }

            try {
                // open port
                thePort.Open();
            } catch (Exception) {
                this.LastError = ResourceError.OwnedByOther;
            }
        }

        /// <summary>
        /// Closes the port if it is open; the connection flags are left for the state machine to
        /// clear.
        /// </summary>
        public void ResourceRelease()
        {
            if (thePort == null) {
                LastError = ResourceError.Unavailable;
                return;
            }
            if (thePort.IsOpen) {
                try {
                    thePort.Close();
                } catch (Exception e) {
                    Logger.LogError(e.Message);
                }
            }
        }

        public bool ResourceIsOwned()
        {
            if (thePort == null) {
                return false;
            }
            return thePort.IsOpen;
        }

        /// <summary>
        /// The parameters are not used; the flag is set only while the port is open.
        /// </summary>
        public void ResourceStartConnecting(string [] parameters)
        {
            if (this.ResourceIsOwned()) {
                connecteding = true;
            }
        }

        /// <summary>
        /// Returns true once after ResourceStartConnecting and, as a side effect, promotes
        /// connecteding to connected; later calls return false.
        /// </summary>
        public bool ResourceIsConnecting()
        {
            if (!this.ResourceIsOwned()) {
                return false;
            }
            if (connecteding) {
                connected = true;
                connecteding = false;
                return true;
            }
            return false;
        }

        public bool ResourceIsConnected()
        {
            if (!this.ResourceIsOwned()) {
                return false;
            }
            return connected;
        }

        /// <summary>
        /// Writes the whole query with a 1000 ms write timeout. A timeout is only logged, while any
        /// other write error closes the port, and the state machine then sees the loss through
        /// ResourceIsOwned.
        /// </summary>
        public void ResourceSend(Message message)
        {
            if (thePort == null) {
                LastError = ResourceError.Unavailable;
                return;
            }
            if (!thePort.IsOpen) {
                LastError = ResourceError.NotConnected;
                return;
            }

            try {

                // Hex logging of sent bytes is turned on by a nonzero logData setting.
                if (FenreMex.Properties.Settings.Default.logData != 0) {
                    Logger.LogStatus(name + " - TX - " + Logger.ByteArrayToHexString(message.sentData));
                }
                
                thePort.WriteTimeout = 1000;
                thePort.Write(message.sentData, 0, message.sentData.Length);


            }
            catch (TimeoutException e) {
                Logger.LogError(e.Message);
            }
            catch (Exception ) {
                try {
                    thePort.Close();
                }
                catch (Exception e) {
                    Logger.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// Takes all bytes gathered so far and empties RxBuffer under the lock, so each byte is
        /// returned exactly once. An empty array, never null, means nothing has arrived.
        /// </summary>
        public byte[] ResourceReceive()
        {
            if (thePort == null) {
                LastError = ResourceError.Unavailable;
                return new byte[0];
            }

            lock (LockingObject) {
                try {
                    if (RxBuffer == null) {
                        return (new byte[0]);
                    }

                    byte[] tmpBuff = new byte[RxBuffer.Length];
                    Array.Copy(RxBuffer, 0, tmpBuff, 0, RxBuffer.Length);
                    RxBuffer = null;

                    if (FenreMex.Properties.Settings.Default.logData != 0) {
                        Logger.LogStatus(name + " - RX - " + Logger.ByteArrayToHexString(tmpBuff));
                    }

                    return tmpBuff;
                } catch (Exception e) {
                    Logger.LogError(e.Message);
                    return (new byte[0]);
                }
            }
        }
        #endregion
    }
}
