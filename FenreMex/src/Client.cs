/*
 * Wraps one accepted socket connection. An asynchronous read loop appends received bytes to a
 * shared buffer under a lock and signals the main thread's trigger. Manage checks that the
 * connection is alive, then cuts buffered bytes into ClientServerMessage objects and hands each to
 * ClientServerProtocol. Answers that are ready at once are sent straight away; others wait in
 * pendingMessages until they are marked managed and a later flush sends them.
 * ResourceStatusChanged and ResourceManageMessage feed that queue from outside, and disposing
 * closes the socket and nulls the fields that ReadCallback reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace FenreMex
{
    /// <summary>
    /// PRIVENO client supported by the FenreMex
    /// </summary>
    public class Client : IDisposable
    {
        /// <summary>
        /// Set once the dispose path has run; ReadCallback checks it so a read finishing after
        /// shutdown stops early.
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// Explicit interface implementation: the socket is released only through a cast to
        /// IDisposable or through a direct call of Dispose(true).
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The finalizer passes false, so theDestructor is not run from it and only the disposed
        /// flag is set.
        /// </summary>
        ~Client()
        {
            Dispose(false);
        }

        // Methods
        public virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing once disposed is set.
            if (!(this.disposed))
            {
                if (disposing)
                {
                    // theDestructor runs only on the explicit path; closing the socket makes the
                    // pending receive complete, and ReadCallback swallows the error EndReceive
                    // then throws.
                    this.theDestructor();
                    GC.SuppressFinalize(this);
                }
                this.disposed = true;
            }
        }

        private MainThread theMainThread;
        /// <summary>
        /// Backing field of the version property; it starts at 0 and changes only through the
        /// setter.
        /// </summary>
        private uint locVersion;

        //PRIVENO related data
        public uint theUniqueID;
        //communication/connection related data
        private Socket theSocket;

        public String theFileName;
        public String theName;
        public IPAddress theIP;
        public IPHostEntry theHost;
        public DateTime theConnectTime;
        //state related data
        public bool isRunning;
        public DateTime theLastMessageTime;
        //rx/tx related data
        private const int RX_BUFFER_SIZE = 2048;
        /// <summary>
        /// A single landing buffer reused by every BeginReceive; ReadCallback copies each chunk out
        /// before it issues the next read, so reads never overlap on it.
        /// </summary>
        private byte[] theRxBuffer = new byte[Client.RX_BUFFER_SIZE];
        /// <summary>
        /// Guards theReceivedData, which the receive callback appends to and Manage consumes.
        /// </summary>
        private object theLockObject;
        /// <summary>
        /// Bytes received but not yet consumed by Manage; null when there are none.
        /// </summary>
        private byte[] theReceivedData;
        /// <summary>
        /// Time of the last received chunk; Manage also resets it on each probe, so the connection
        /// probe runs at most once per second of silence.
        /// </summary>
        private DateTime theLastRxTime;
        /// <summary>
        /// Holds messages awaiting an answer and unsolicited ones; getUniqueProtocolID picks IDs
        /// not used here.
        /// </summary>
        private List<ClientServerMessage> pendingMessages;

        //some counters
        public long sentMessages;
        public long correctMessages;
        public long wrongMessages;
        public long missingMessages;

        /// <summary>
        /// Records the peer address and host name, resets state and counters, and starts the first
        /// read; after that ReadCallback keeps the read loop going.
        /// </summary>
        public Client(Socket theNewSocket, uint theID, MainThread theMain)
        {
            locVersion = 0;

            theMainThread = theMain;

            //PRIVENO related data
            theUniqueID = theID;
            //communication/connection related data
            theSocket = theNewSocket;
            theFileName = null;
            theName = null;
            try
            {
                // The reverse DNS lookup is synchronous, so it can hold up the constructor; a
                // failed lookup falls through to the catch.
                theIP = ((IPEndPoint)theSocket.RemoteEndPoint).Address;
                theHost = Dns.GetHostEntry(theIP.ToString());
            }
            catch (Exception e)
            {
                // a peer without a host name is still served
                Logger.LogError(e.Message);
                // With an empty IPHostEntry getRemoteHostName still works; HostName is null, so
                // the text ends after the dash.
                theHost = new IPHostEntry();
            }
            pendingMessages = new List<ClientServerMessage>();

            theConnectTime = System.DateTime.Now;
            //state related data
            isRunning = true;
            theLastMessageTime = System.DateTime.Now;
            //counters
            sentMessages = 0;
            correctMessages = 0;
            wrongMessages = 0;
            missingMessages = 0;

            //Rx/Tx related data

            theReceivedData = null;
            // Created before BeginReceive, because the callback can run as soon as the read is
            // issued.
            theLockObject = new object();
            theLastRxTime = System.DateTime.Now;
            //start the first read from the socket 
            theSocket.BeginReceive(theRxBuffer, 0, RX_BUFFER_SIZE, 0, new AsyncCallback(ReadCallback), this);

            Logger.LogStatus("Client " + theUniqueID.ToString() + " started. Connected with " + getRemoteHostName());
        }

        /// <summary>
        /// Runs for each completed read: it appends the chunk to theReceivedData under the lock,
        /// signals the main thread and issues the next read. It stops on a zero-byte read or once
        /// the client is disposed.
        /// </summary>
        private static void ReadCallback(IAsyncResult ar)
        {
            /***
             * NOTE: I made changes here because sometimes the Client 
             * object was already disposed and we could not access it!
             * Its socket and lock object are read once: stopping the client sets them to null while this runs.
             ***/

            Client state = (Client)ar.AsyncState;
            if (state.disposed)
                return;

            // Stays 0 when EndReceive throws or the socket is gone; that case is handled like a
            // close, with no data stored and no new read issued.
            int bytesRead = 0;
            try
            {
                if ((state != null) && (!state.disposed) && (state.theSocket != null))
                    bytesRead = state.theSocket.EndReceive(ar);
            }
            catch (System.Net.Sockets.SocketException)
            {
                //Do nothing !
            }
            catch (Exception)
            {
                //Do nothing !
            }
            // Read once into a local, because theDestructor can null the field between the check
            // and the lock.
            object theLock = state.theLockObject;
            if ((bytesRead > 0) && (theLock != null))
            {
                state.theLastRxTime = DateTime.Now;
                lock (theLock)
                {
                    try
                    {
                        // First chunk: only the received bytes are copied, not the whole 2048-byte
                        // buffer.
                        if (state.theReceivedData == null)
                        {
                            state.theReceivedData = new byte[bytesRead];
                            Array.Copy(state.theRxBuffer, 0, state.theReceivedData, 0, bytesRead);
                        }
                        else
                        {
                            // Otherwise the buffer grows by reallocation: 100 buffered bytes plus
                            // 30 new give a 130-byte array with the new bytes at offset 100.
                            byte[] newBytes = new byte[state.theReceivedData.Length + bytesRead];
                            Array.Copy(state.theReceivedData, 0, newBytes, 0, state.theReceivedData.Length);
                            Array.Copy(state.theRxBuffer, 0, newBytes, state.theReceivedData.Length, bytesRead);
                            state.theReceivedData = newBytes;
                            newBytes = null;
                        }
                        state.theMainThread.theTrigger.Set();
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e.Message);
                    }
                }
            }

            //and see if we should read more bytes ! (a read of nothing is the client's close)
            Socket theSocket = state.theSocket;
            // A zero-byte read means the peer closed the connection, so the loop stops here.
            if ((bytesRead > 0) && (!state.disposed) && (theSocket != null) && (theSocket.Connected))
            {
                try
                {
                    theSocket.BeginReceive(state.theRxBuffer, 0, RX_BUFFER_SIZE, 0, new AsyncCallback(ReadCallback), state);
                    state.theMainThread.theTrigger.Set();
                }
                catch (Exception)
                {
                    //do nothing
                }
            }
        }

        /// <summary>
        /// Shuts down and closes the socket, ignoring errors from an already closed peer, then
        /// drops its references; ReadCallback's local copies cover the nulling of theSocket and
        /// theLockObject.
        /// </summary>
        private void theDestructor()
        {
            Logger.LogStatus("Client " + theUniqueID.ToString() + " stopped");
            try
            {
                theSocket.Shutdown(SocketShutdown.Both);
                theSocket.Close();
            }
            catch (Exception)
            {

            }

            pendingMessages = null;
            theMainThread = null;

            theSocket = null;
            theIP = null;
            theHost = null;

            theRxBuffer = null;
            theReceivedData = null;
            theLockObject = null;

        }

        /// <summary>
        /// Returns the smallest ID from 1 upward that no pending message uses: with 1, 2 and 4
        /// pending it returns 3. It rescans the whole list for each candidate.
        /// </summary>
        private uint getUniqueProtocolID()
        {
            uint newID = 0;
            bool busy = true;
            while (busy)
            {
                busy = false;
                newID++;
                foreach (ClientServerMessage theC in pendingMessages)
                    if (theC.ID == newID)
                    {
                        busy = true;
                        break;
                    }
            }
            return newID;
        }

        /// <summary>
        /// Checks the connection, parses every complete buffered message, then sends the answers of
        /// pending messages that are marked managed; isRunning records the outcome of the
        /// connection check.
        /// </summary>
        public void Manage()
        {
            bool theConnected = theSocket.Connected;
            if (theConnected)
            {
                // The probe runs only after more than a second without received data; otherwise
                // Connected alone is trusted.
                if (DateTime.Now.Subtract(theLastRxTime).TotalMilliseconds > 1000)
                {
                    theLastRxTime = DateTime.Now;
                    try
                    {
                        // closed only if still readable with nothing to read: the pending BeginReceive may take the bytes between Poll and Available
                        theConnected = ((theSocket.Poll(1, SelectMode.SelectRead)) && (theSocket.Available == 0) && theSocket.Poll(1, SelectMode.SelectRead)) ? false : true;
                    }
                    catch (SocketException)
                    {
                        //do nothing in this case
                    }
                }
            }
            isRunning = theConnected;
            if (!theConnected) return;

            // Starts true so that the flush loop below runs when no data was buffered; after the
            // parsing loop it is false, so the flush happens on a call that finds the buffer
            // empty.
            bool theNotFinished = true;
            // The whole pass holds the lock, so ReadCallback waits to append until parsing and
            // sending are done.
            lock (theLockObject)
            {
                if (theReceivedData != null)
                {
                    theNotFinished = true;
                    // Each pass parses one message from the front of the buffer under a fresh ID;
                    // the result decides how many bytes are consumed and whether the loop goes on.
                    while (theNotFinished)
                    {
                        theNotFinished = false;
                        ClientServerMessage cm = new ClientServerMessage(theReceivedData, getUniqueProtocolID());
                        ClientServerProtocol.ClientServerManagementResult theResult = ClientServerProtocol.ManageClientServerProtocol(theMainThread, this, cm);
                        switch (theResult)
                        {
                            case ClientServerProtocol.ClientServerManagementResult.WrongMessage:
                                // The protocol's text is logged and all buffered bytes are
                                // dropped, including any messages that follow.
                                Logger.LogError(Encoding.ASCII.GetString(cm.theResponseData));
                                theReceivedData = null;
                                break;

                            case ClientServerProtocol.ClientServerManagementResult.AnswerAvailable:
                                // An empty answer is not sent, but its bytes are still consumed.
                                if ((cm.theResponseData != null) && (cm.theResponseData.Length > 0))
                                {
                                    theLastMessageTime = DateTime.Now;
                                    try
                                    {
                                        theSocket.Send(cm.theResponseData);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.LogError(e.Message);
                                    }
                                }

                                //see if we still have data left
                                byte[] temp = new byte[theReceivedData.Length - cm.theReceivedSize];
                                // Drops the consumed message: 50 buffered bytes with
                                // theReceivedSize 20 leave the last 30 for the next pass.
                                Array.Copy(theReceivedData, cm.theReceivedSize, temp, 0, theReceivedData.Length - cm.theReceivedSize);
                                theReceivedData = temp;
                                temp = null;

                                if (theReceivedData.Length > 0)
                                    theNotFinished = true;
                                else
                                {
                                    theReceivedData = null;
                                    //theNotFinished stays false
                                }
                                break;

                            case ClientServerProtocol.ClientServerManagementResult.Pending:
                                // The message stays here until it is marked managed; the flush
                                // loop then sends its answer.
                                pendingMessages.Add(cm);

                                //the messages after it are kept
                                byte[] rest = new byte[theReceivedData.Length - cm.theReceivedSize];
                                Array.Copy(theReceivedData, cm.theReceivedSize, rest, 0, rest.Length);
                                // Same trimming as above, but an empty remainder becomes null at
                                // once.
                                theReceivedData = rest.Length > 0 ? rest : null;
                                theNotFinished = theReceivedData != null;
                                break;

                            // Incomplete message: the bytes stay buffered and the loop ends, so a
                            // later call retries with whatever has been appended.
                            case ClientServerProtocol.ClientServerManagementResult.WaitingComplete:
                                //nothing to do 
                                break;

                            default:
                                break;
                        }
                    }


                }

                // Sends at most one ready message per scan and then restarts, because removing
                // from the list inside foreach would break the enumeration.
                while (theNotFinished)
                {
                    theNotFinished = false;
                    foreach (ClientServerMessage theC in pendingMessages)
                        if (theC.managed)
                        {
                            if ((theC.theResponseData != null) && (theC.theResponseData.Length > 0))
                            {
                                try
                                {
                                    theSocket.Send(theC.theResponseData);
                                }
                                catch (Exception e)
                                {
                                    Logger.LogError(e.Message);
                                }
                            }
                            // The entry is removed even when the send failed, so its answer is not
                            // sent again.
                            pendingMessages.Remove(theC);
                            theNotFinished = true;
                            break;
                        }
                }



            }


        }

        /// <summary>
        /// Queues an unsolicited status message with an empty request, already marked managed, so
        /// the next flush in Manage sends it.
        /// </summary>
        public void ResourceStatusChanged()
        {
            MemoryStream theMemoryStream = new MemoryStream();
            ClientServerProtocol.CreateClientServerResourcesStatus(theMainThread, this, theMemoryStream);

            ClientServerMessage theM = new ClientServerMessage(new byte[0], getUniqueProtocolID());
            theM.theResponseData = ClientServerProtocol.CreateClientServerMessage(65535, 12, theMemoryStream.ToArray());
            theM.managed = true;
            pendingMessages.Add(theM);
        }

        /// <summary>
        /// The reply reuses the protocol ID read from the original request bytes; only background
        /// messages are queued, and for others the response stays on the message object.
        /// </summary>
        public void ResourceManageMessage(Resource resource, Message message)
        {
            MemoryStream theMemoryStream = new MemoryStream();

            ClientServerProtocol.CreateClientServerAnswer(theMainThread, resource, message, theMemoryStream);

            ClientServerMessage theM = message.clientServerMessage;
            ushort theProtocolID = ClientServerProtocol.GetProtocolID(theM.theReceivedData);
            theM.theResponseData = ClientServerProtocol.CreateClientServerMessage(theProtocolID, 31, theMemoryStream.ToArray());

            theM.managed = true;
            // pendingMessages is null after theDestructor, so this check skips queueing on a
            // disposed client.
            if ((message.onBackGround) && (pendingMessages != null)) pendingMessages.Add(theM);
        }

        public void ResourceClosed(Resource resource)
        {
        }

        public uint version
        {
            get
            {
                return locVersion;
            }
            set
            {
                locVersion = value;
            }
        }

        // Methods
        public void setFileName(String theNewFileName)
        {
            // theName is the part after the last backslash, so C:\data\a.txt gives a.txt; a name
            // without a backslash is used whole, and a null argument throws at LastIndexOf.
            theFileName = theNewFileName;
            int i = theFileName.LastIndexOf("\\");
            if (i == -1)
            {
                theName = theFileName;
            }
            else
            {
                theName = theFileName.Substring(i + 1);
            }
        }

        public String getRemoteHostName()
        {
            return theIP.ToString() + " - " + theHost.HostName;
        }

        /// <summary>
        /// Before setFileName is called only the ID is returned, such as 7; afterwards the result
        /// looks like a.txt (#7).
        /// </summary>
        public String getFullName()
        {
            if (theName == null)
            {
                return theUniqueID.ToString();
            }
            return theName + " (#" + theUniqueID.ToString() + ")";
        }
    }
}
