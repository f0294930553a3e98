/*
 * Abstract base for a communication resource shared by clients. A client is assigned, opens a
 * hardware link (listening or calling), then once connected opens software links under it and
 * queues protocol messages. Closing and removing only set toBeRemoved flags; SafelyRemoveObjects
 * later deletes flagged messages, then flagged software links no message references, then flagged
 * hardware links with no software links left. Status changes are logged and broadcast to every
 * client of the main thread; failures return 0 or false and record LastError.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;

namespace FenreMex
{
    public abstract class Resource
    {
        /// <summary>
        /// Each CreateResource call advances this by 0x10000, so each resource gets its own ID
        /// range for hardware and software links: the first gets base 0, the second 0x10000 with
        /// IDs starting at 0x10001.
        /// </summary>
        private static uint CommonBaseIdForHwSwLinks = 0;

        // management data
        protected string name;
        protected ResourceType typeOf;
        /// <summary>
        /// Link IDs are searched upward from this value plus one, so 0 is never handed out and can
        /// signal failure.
        /// </summary>
        private uint baseIdForHwSwLinks;

        protected bool supportListen;
        protected bool supportCall;
        /// <summary>
        /// When false, the resource refuses to hold listening and calling hardware links at the
        /// same time.
        /// </summary>
        protected bool supportListenAndCall;


        // management errors
        protected long sentBytes; // in bytes, number of char transmitted
        protected long receivedBytes; // in bytes, number of char received
        protected long sentMessages;
        protected long correctMessages;
        protected long wrongMessages;
        protected long missingMessages;


        protected ushort delayMs; // when exchanging with several events, there is a tiny delay between two events

        protected MainThread mainThread;
        protected List<Client> clientList;
        protected List<HardwareLink> hwLinkList;
        protected List<Message> messageList;


        protected ResourceStatus status; // to start ny new message, etc. Use SPECIFIC START getter and setter
        protected Stopwatch statusTimer; // restarted now and then to keep an history of the connection (hardware) status
        /// <summary>
        /// Only written through LastError, which logs each change to a value other than None.
        /// </summary>
        private ResourceError lastError;


        // other errors concerning the data management. Not to be set to error status
        protected DataManagementStatus dataManagementStatus;
        protected Stopwatch dataManagementTimer; // restarted now and then to know whether we have enough time before sending the next message or not
        protected ushort currentMessageIndex; // hold the index of the message which is crawling at the moment
        protected MemoryStream receiveBuffer; // we use a memory stream to be able to restart where we stopped reading on a stream
                                              // instead of getting everything every time. This makes it possible to discard bytes, etc..



        protected bool toBeRemoved; // will be removed from the main thread the next time we arrive regularly on the main loop


        public abstract void Manage();
        public abstract string ShowOptionDialog(string properties, uint handle);
        public abstract string GetConnectionInfos();



        /// <summary>
        /// Any type other than SerialPort or Ethernet produces a modem resource; forCalling only
        /// matters for Ethernet, where it chooses the calling or the listening class.
        /// </summary>
        public static Resource CreateResource(ResourceType theType, string theName, MainThread theMainThread, bool forCalling)
        {
            Resource theResource;

            switch (theType)
            {
                case ResourceType.SerialPort:
                    theResource = new SerialPortResource(theName, theMainThread);
                    break;
                case ResourceType.Ethernet:
                    if (forCalling) { theResource = new EthernetCResource(theName, theMainThread); }
                    else { theResource = new EthernetLResource(theName, theMainThread); }
                    break;
                default:
                    theResource = new ModemResource(theName, theMainThread);
                    break;
            }

            if (theResource != null)
            {
                theResource.baseIdForHwSwLinks = CommonBaseIdForHwSwLinks;
            }

            // Advanced on every call, so the third resource gets base 0x20000; as an unchecked
            // uint it wraps back to 0 after 65536 calls.
            CommonBaseIdForHwSwLinks += 0x10000;

            return theResource;
        }



        /// <summary>
        /// typeOf and the three support flags are not set here, so they stay false or default
        /// unless the derived constructor sets them.
        /// </summary>
        protected Resource(string theName, MainThread theMain)
        {
            name = theName;
            sentBytes = 0;
            receivedBytes = 0;
            sentMessages = 0;
            correctMessages = 0;
            wrongMessages = 0;
            missingMessages = 0;

            delayMs = 5;

            mainThread = theMain;
            clientList = new List<Client>();
            hwLinkList = new List<HardwareLink>();
            messageList = new List<Message>();

            status = ResourceStatus.Free;
            statusTimer = new Stopwatch();
            lastError = ResourceError.None;

            dataManagementStatus = DataManagementStatus.idle;  // not running by default
            dataManagementTimer = new Stopwatch();
            currentMessageIndex = 0;
            receiveBuffer = new MemoryStream();

            toBeRemoved = false;
        }



        /// <summary>
        /// After this runs, the lists are null, so the many members below that test for null lists
        /// return 0, false or null instead of doing work.
        /// </summary>
        protected void theDistructor() // not a real distructor but a function that distructs C# objects
        {
            if (receiveBuffer != null) { receiveBuffer.Dispose(); }
            receiveBuffer = null;

            if (dataManagementTimer != null) { dataManagementTimer.Stop(); }
            dataManagementTimer = null;

            if (statusTimer != null) { statusTimer.Stop(); }
            statusTimer = null;

            if (messageList != null) { messageList.Clear(); }
            messageList = null;

            if (hwLinkList != null) { hwLinkList.Clear(); }
            hwLinkList = null;

            if (clientList != null) { clientList.Clear(); }
            clientList = null;

            mainThread = null;
        }



        // getters and setters
        public ResourceType TypeOf {get {return typeOf;}}

        public string Name { get { return name; } }

        public bool SupportListen { get { return supportListen; } }
        public bool SupportCall { get { return supportCall; } }


        public List<Client> ClientList { get {return clientList;} }
        public List<HardwareLink> HwLinkList { get { return hwLinkList; } }

        public bool ToBeRemoved { get { return toBeRemoved; } }

        // counters
        public long SentBytes { get { return sentBytes; } }
        public long ReceivedBytes { get { return receivedBytes; } }
        public long SentMessages { get { return sentMessages; } }
        public long CorrectMessages { get { return correctMessages; } }
        public long WrongMessages { get { return wrongMessages; } }
        public long MissingMessages { get { return missingMessages; } }

        // status
        public ResourceStatus Status
        {
            get { return status; }
            protected set
            {
                // Only a real change has effects: the status timer restarts so it measures time
                // spent in the new status, all clients are notified, and the change is logged.
                if (status != value)
                {
                    status = value;
                    if (statusTimer != null) { statusTimer.Restart(); }
                    NotiFyStatusToClients();
                    Logger.LogStatus("Resource " + name + ":" + status.ToString());

                    // Entering Connected zeroes the counters so they cover only the current
                    // connection.
                    if (status == ResourceStatus.Connected)
                    {
                        sentBytes = 0;
                        receivedBytes = 0;
                        sentMessages = 0;
                        correctMessages = 0;
                        wrongMessages = 0;
                        missingMessages = 0;
                    }
                }
            }
        }


        // last error
        public ResourceError LastError
        {
            get { return lastError; }
            set
            {
                // Setting the same value again logs nothing, and setting None clears the error
                // silently.
                if (lastError != value)
                {
                    lastError = value;
                    if (lastError != ResourceError.None)
                    {
                        Logger.LogError("Resource " + name + ": error " + lastError.ToString());
                    }
                }
            }
        }



        // consequence of segmented memory allocation: we need a function to clear the counters
        public void ClearCounters()
        {
            // Same reset as on entering Connected, but without any status change or notification.
            sentBytes = 0;
            receivedBytes = 0;
            sentMessages = 0;
            correctMessages = 0;
            wrongMessages = 0;
            missingMessages = 0;
        }



        // functions related to hardware links
        private uint getUniqueHardwareID()
        {
            // Finds the lowest free ID above the base by rescanning all hardware links for each
            // candidate; with base 0x10000 and links 0x10001 and 0x10003 it returns 0x10002.
            // Uniqueness across resources rests only on the separate base ranges.
            uint theValue = baseIdForHwSwLinks;
            bool notFound = true;

            while (notFound)
            {
                notFound = false;
                ++theValue; // at the first round, theValue is not to be 0 because 0 is not a valid ID

                if (hwLinkList != null)
                {
                    foreach (HardwareLink aLink in hwLinkList)
                    {
                        if (aLink.ID == theValue)
                        {
                            notFound = true;
                            break;
                        }
                    }
                }
            }

            return theValue;
        }



        // for listening : every client can listen only one resource simultaneously
        // for calling : every client can call as many sessions he wants on resource that support it
        public HardwareLink findHardwareLink(Client theClient, bool forListening)
        {
            // The Open methods use this to hand back a client's existing link instead of creating
            // a second one in the same mode.
            if (hwLinkList != null)
            {
                for (ushort i = 0; i < hwLinkList.Count; ++i)
                {
                    if (hwLinkList[i].client == theClient && hwLinkList[i].isListening == forListening)
                    {
                        return hwLinkList[i];
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Requires the client to match as well as the ID, so one client cannot act on another
        /// client's hardware link ID.
        /// </summary>
        private HardwareLink findHardwareLink(Client theClient, uint theHardwareID)
        {
            if (hwLinkList != null)
            {
                for (ushort i = 0; i < hwLinkList.Count; ++i)
                {
                    if (hwLinkList[i].client == theClient && hwLinkList[i].ID == theHardwareID)
                    {
                        return hwLinkList[i];
                    }
                }
            }

            return null;
        }


        // ny theory each software link is linked to a single hardware link BUT we don't use this here
        // (in case of .NET we could use references for all links instead of IDs)
        private HardwareLink findHardwareLinkBySoftwreLink(Client theClient, SoftwareLink theSwLink)
        {
            // Returns the first hardware link whose software list contains the given object, using
            // List.Contains.
            if (hwLinkList != null)
            {
                foreach (HardwareLink aHwLink in hwLinkList)
                {
                    if (aHwLink.theSoftwareLinks != null && aHwLink.theSoftwareLinks.Contains(theSwLink))
                    {
                        return aHwLink;
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// Ignores the client; the Open methods use it to test whether any link exists in a mode
        /// and to read the shared configuration.
        /// </summary>
        public HardwareLink getFirstHardwareLinks(bool forListening)
        {
            if (hwLinkList != null)
            {
                foreach (HardwareLink aHwLink in hwLinkList)
                {
                    if (aHwLink.isListening == forListening)
                    {
                        return aHwLink;
                    }
                }
            }

            return null;
        }




        // functions related to software links
        private uint getUniqueSoftwareID()
        {
            // Same search as for hardware IDs but over every software link of every hardware link;
            // software and hardware IDs share one base but are checked separately, so with base 0
            // and no software links this returns 1 even if hardware link 1 exists.
            uint theValue = baseIdForHwSwLinks;
            bool notFound = true;

            while (notFound)
            {
                notFound = false;
                ++theValue; // at the first round, theValue is not to be 0 because 0 is not a valid ID

                if (hwLinkList != null)
                {
                    foreach (HardwareLink aHwLink in hwLinkList)
                    {
                        if (aHwLink.theSoftwareLinks != null)
                        {
                            for (ushort i = 0; i < aHwLink.theSoftwareLinks.Count; ++i)
                            {
                                if (aHwLink.theSoftwareLinks[i].ID == theValue)
                                {
                                    notFound = true;
                                    break;
                                }
                            }

                            // The inner break only leaves the for loop; this one leaves the
                            // foreach so the while loop tries the next value.
                            if (notFound) { break; }
                        }
                    }
                }
            }

            return theValue;
        }



        /// <summary>
        /// Searches the software links of all hardware links owned by the client, not one
        /// particular hardware link.
        /// </summary>
        public SoftwareLink findSoftwareLink(Client theClient, uint theSoftwareID)
        {
            if (hwLinkList != null)
            {
                foreach (HardwareLink aHwLink in hwLinkList)
                {
                    if (aHwLink.client == theClient && aHwLink.theSoftwareLinks != null)
                    {
                        for (ushort i = 0; i < aHwLink.theSoftwareLinks.Count; ++i)
                        {
                            if (aHwLink.theSoftwareLinks[i].ID == theSoftwareID)
                            {
                                return aHwLink.theSoftwareLinks[i];
                            }
                        }
                    }
                }
            }

            return null;
        }




        // functions related to messages
        private uint getUniqueMessageID()
        {
            // Unlike link IDs, message IDs ignore the base and start at 1, so they are unique only
            // within this resource's message list.
            uint theValue = 0; // corresponds to undefined ID
            bool notFound = true;

            while (notFound)
            {
                notFound = false;
                ++theValue; // at the first round, theValue is not to be 0 because 0 is not a valid ID

                if (messageList != null)
                {
                    foreach (Message aMessage in messageList)
                    {
                        if (aMessage.ID == theValue)
                        {
                            notFound = true;
                            break;
                        }
                    }
                }
            }

            return theValue;

        }


        /// <summary>
        /// Both the ID and the owning client must match.
        /// </summary>
        private Message findMessage(Client theClient, uint theMessageID)
        {
            if (messageList != null)
            {
                foreach (Message aMessage in messageList)
                {
                    if (aMessage.ID == theMessageID && aMessage.client == theClient)
                    {
                        return aMessage;
                    }
                }
            }

            return null;
        }



        // assign the client to the ressource if this hasn't been already done (PriveNo calls it)
        public void AssignToClient(Client theClient)
        {
            // Calling it twice has no extra effect; after theDistructor the null list makes it do
            // nothing.
            if (clientList != null && clientList.Contains(theClient) == false)
            {
                clientList.Add(theClient);
            }
        }



        // remove the links to a client (but a false assign can be done by the PriveNo), set notify to true
        // when a client wants disconnect and destroy in permanence
        public void RemoveFromClient(Client theClient, bool notify)
        {
            // Only drops the client from clientList and leaves its links and messages as they are;
            // clients are notified only if the client was present and notify is true.
            if (clientList != null && clientList.Contains(theClient) == true)
            {
                clientList.Remove(theClient);
                if (notify) { NotiFyStatusToClients(); }
            }
        }


        // function dedicated to priveno
        public uint OpenHardwareLinkForListening(Client theClient, string[] theProperties)
        {
            // Checks run in order: availability, listen support, no calling link unless both modes
            // can coexist, then client assignment; each failure records LastError and returns 0.
            if (status == ResourceStatus.NotAvailable) { LastError = ResourceError.Unavailable; return 0; }
            if (supportListen == false) { LastError = ResourceError.ListenNotSupported; return 0; }
            if (supportListenAndCall == false && getFirstHardwareLinks(false) != null) { LastError = ResourceError.AlreadyOpenForCalling;  return 0; }
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return 0; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return 0; }

            // check whether some hardware links already exist for listening
            HardwareLink aHwLink = getFirstHardwareLinks(true);
            if (aHwLink != null) // already exists
            {
                // All listeners share one configuration: the request must match the existing
                // strings in count and order, so {"COM1","9600"} against an existing
                // {"COM1","19200"} is rejected.
                if (theProperties.Length != aHwLink.theConfiguration.Length) { LastError = ResourceError.AlreadyOpenWithDifferentConfig; return 0; }

                for (ushort i = 0; i < theProperties.Length; ++i)
                {
                    if (theProperties[i] != aHwLink.theConfiguration[i]) { LastError = ResourceError.AlreadyOpenWithDifferentConfig; return 0; }
                }
            }

            // A client already listening gets its existing ID back, so it holds at most one
            // listening hardware link.
            aHwLink = findHardwareLink(theClient, true);
            if (aHwLink != null) // already exists
            {
                return aHwLink.ID;
            }

            aHwLink = new HardwareLink();
            aHwLink.ID = getUniqueHardwareID();
            aHwLink.client = theClient;
            aHwLink.toBeRemoved = false;
            aHwLink.isListening = true;
            aHwLink.theConfiguration = new string[theProperties.Length];
            // Listening links always use a 5 ms delay, while calling links take the caller's
            // value.
            aHwLink.delayMs = 5;
            // Copied into a new array, so later changes to the caller's array do not alter the
            // stored configuration.
            theProperties.CopyTo(aHwLink.theConfiguration, 0);

            hwLinkList.Add(aHwLink);
            return aHwLink.ID;
        }



        public uint OpenHardwareLinkForCalling(Client theClient, string[] theProperties,ushort delayMs)
        {
            if (status == ResourceStatus.NotAvailable) { LastError = ResourceError.Unavailable; return 0; }
            if (supportCall == false) { LastError = ResourceError.ListenNotSupported; return 0; }
            // This exclusivity test only applies to resources that can listen at all.
            if (supportListen == true && supportListenAndCall == false && getFirstHardwareLinks(true) != null) { LastError = ResourceError.AlreadyOpenForListening;  return 0; }
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return 0; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return 0; }

            // check whether some hardware links already exist for calling
            HardwareLink aHwLink = getFirstHardwareLinks(false);
            if (aHwLink != null) // already exists
            {
                // Calling links share one configuration in the same way as listening links.
                if (theProperties.Length != aHwLink.theConfiguration.Length) { LastError = ResourceError.AlreadyOpenWithDifferentConfig; return 0; }

                for (ushort i = 0; i < theProperties.Length; ++i)
                {
                    if (theProperties[i] != aHwLink.theConfiguration[i]) { LastError = ResourceError.AlreadyOpenWithDifferentConfig; return 0; }
                }
            }

            // Each client gets at most one calling hardware link; more sessions on it are opened
            // with OpenSoftwareLink.
            aHwLink = findHardwareLink(theClient, false);
            if (aHwLink != null) // already exists
            {
                return aHwLink.ID;
            }

            aHwLink = new HardwareLink();
            aHwLink.ID = getUniqueHardwareID();
            aHwLink.client = theClient;
            aHwLink.toBeRemoved = false;
            aHwLink.isListening = false;
            aHwLink.theConfiguration = new string[theProperties.Length];
            aHwLink.delayMs = delayMs;
            theProperties.CopyTo(aHwLink.theConfiguration, 0);

            hwLinkList.Add(aHwLink);
            return aHwLink.ID;
        }



        public uint OpenSoftwareLink(Client theClient, uint theHardwareID)
        {
            ResourceStatus theResourceStatus = status;
            // Software links can only be opened while Connected or DataExchanged; the status is
            // read once into a local so both comparisons see the same value.
            if (theResourceStatus != ResourceStatus.Connected && theResourceStatus != ResourceStatus.DataExchanged) { LastError = ResourceError.NotConnected; return 0; }
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return 0; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return 0; }

            // The hardware ID must belong to this client.
            HardwareLink aHwLink = findHardwareLink(theClient, theHardwareID);
            if (aHwLink == null) { LastError = ResourceError.WrongHardwareID; return 0; }

            SoftwareLink aSwLink = new SoftwareLink();
            aSwLink.ID = getUniqueSoftwareID();
            aSwLink.toBeRemoved = false;

            aHwLink.theSoftwareLinks.Add(aSwLink);

            return aSwLink.ID;
        }



        /// <summary>
        /// Same connection and assignment checks as OpenSoftwareLink; returns the new message ID,
        /// or 0 with LastError set.
        /// </summary>
        public uint AddMessage(Client theClient, ClientServerMessage clientServerMessage, uint theHardwareID, uint theSoftwareID, Protocols theProtocol, object[] theMessageDescriptors, object[] theProtocolDescriptors, ushort theTransmissionTry, ushort theResponseTimeoutMs, bool onBackGround, ushort theRateMs)
        {
            ResourceStatus theResourceStatus = status;
            if (theResourceStatus != ResourceStatus.Connected && theResourceStatus != ResourceStatus.DataExchanged) { LastError = ResourceError.NotConnected; return 0; }
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return 0; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return 0; }

            HardwareLink aHwLink = findHardwareLink(theClient, theHardwareID);
            if (aHwLink == null) { LastError = ResourceError.WrongHardwareID; return 0; }

            // The software ID is looked up across all of the client's hardware links, not only the
            // one given by theHardwareID.
            SoftwareLink aSwLink = findSoftwareLink(theClient, theSoftwareID);
            if (aSwLink == null) { LastError = ResourceError.WrongSoftwareID; return 0; }

            Message theMessage = null;

            // Only Modbus builds a message; any other protocol leaves it null and is reported as
            // ProtocolNotSupported.
            switch (theProtocol)
            {
                case Protocols.Modbus:
                    theMessage = new ModbusMessage(theClient, aHwLink, aSwLink, clientServerMessage, theMessageDescriptors, theProtocolDescriptors, theTransmissionTry, theResponseTimeoutMs, onBackGround, theRateMs);
                    break;
            }

            

            if (theMessage == null) { LastError = ResourceError.ProtocolNotSupported; return 0; }

            theMessage.ID = getUniqueMessageID();
            theMessage.toBeRemoved = false;

            messageList.Add(theMessage);

            return theMessage.ID;
        }


        // suspend means don't touch the software link but don't suppress the messages
        // (corresponding to the Priveno "Stop()"
        private bool SuspendMessage(Client theClient, uint theMessageID)
        {
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return false; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return false; }

            Message theMessage = findMessage(theClient, theMessageID);
            if (theMessage == null) { LastError = ResourceError.WrongMessageID; return false; }

            // Only sets the flag; the message stays in messageList with its links, and
            // RestartMessage clears the same flag.
            theMessage.toBeSuspended = true;

            return true;
        }


        // needed because of the usleep() function that may force to shut down a client
        public bool SuspendAllMyBaqckGroundMessages(Client theClient)
        {
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return false; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return false; }
            if (messageList == null) { return false; }

            foreach (Message aMessage in messageList)
            {
                // Only this client's background messages are flagged; its foreground messages and
                // other clients' messages are left alone.
                if (aMessage.client == theClient && aMessage.onBackGround) { aMessage.toBeSuspended = true; }
            }

            return true;
        }



        // restart is to be called to restart a message that has been suspended
        private bool RestartMessage(Client theClient, uint theMessageID)
        {
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return false; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return false; }

            Message theMessage = findMessage(theClient, theMessageID);
            if (theMessage == null) { LastError = ResourceError.WrongMessageID; return false; }

            theMessage.toBeSuspended = false;

            return true;
        }



        // needed because of the usleep() function that may force to shut down a client
        public bool RestartAllMyBaqckGroundMessages(Client theClient)
        {
            if (clientList == null) { LastError = ResourceError.NotAssignedToClient; return false; }
            if (clientList.Contains(theClient) == false) { LastError = ResourceError.NotAssignedToClient; return false; }
            if (messageList == null) { return false; }

            foreach (Message aMessage in messageList)
            {
                if (aMessage.client == theClient && aMessage.onBackGround) { aMessage.toBeSuspended = false; }
            }

            return true;
        }




        public bool RemoveMessage(Client theClient, uint theMessageID)
        {
            // No client-assignment check here; the message is only flagged, and
            // SafelyRemoveObjects later calls setAnswerTimeout on it before deleting it.
            Message theMessage = findMessage(theClient, theMessageID);
            if (theMessage == null) { LastError = ResourceError.WrongMessageID; return false; }

            theMessage.toBeRemoved = true;

            return true;
        }



        private bool RemoveAllMyMessagesOnSoftwareLink(Client theClient, uint theSoftwareID)
        {
            if (messageList == null) { return false; }
            foreach (Message aMessage in messageList)
            {
                // Matches messages by the ID of their software link together with the owning
                // client.
                if (aMessage.client == theClient && aMessage.softwareLink.ID == theSoftwareID)
                {
                    aMessage.toBeRemoved = true;
                }
            }
            return true;
        }



        private bool RemoveAllMyMessages(Client theClient)
        {
            if (messageList == null) { return false; }
            foreach (Message aMessage in messageList)
            {
                if (aMessage.client == theClient)
                {
                    aMessage.toBeRemoved = true;
                }
            }
            return true;
        }



        // a resource is to be reset when there is a problem with the bus and we have to cut all the communications
        protected bool RemoveAllMessages()
        {
            if (messageList == null) { return false; }
            foreach (Message aMessage in messageList)
            {
                // Flags every client's messages, unlike the per-client variants above.
                aMessage.toBeRemoved = true;
            }
            return true;
        }



        public bool CloseSoftwareLink(Client theClient, uint theSoftwareID)
        {
            SoftwareLink theSoftwareLink = findSoftwareLink(theClient, theSoftwareID);
            if (theSoftwareLink == null) { LastError = ResourceError.WrongSoftwareID; return false; }

            // The link stays in its hardware link's list until SafelyRemoveObjects finds no
            // message still referencing it.
            theSoftwareLink.toBeRemoved = true;

            RemoveAllMyMessagesOnSoftwareLink(theClient, theSoftwareID);

            return true;
        }



        // must be called when a client disconnects
        private bool CloseAllMySoftwareLinks(Client theClient)
        {
            if (hwLinkList == null) { return false; }

            foreach (HardwareLink aHwLink in hwLinkList)
            {
                if (aHwLink.client == theClient && aHwLink.theSoftwareLinks != null)
                {
                    // Only flags are set, so the software list is not changed while it is
                    // enumerated.
                    foreach (SoftwareLink aSwLink in aHwLink.theSoftwareLinks)
                    {
                        aSwLink.toBeRemoved = true;
                        RemoveAllMyMessagesOnSoftwareLink(theClient, aSwLink.ID);
                    }
                }
            }

            return true;
        }



        // needed when we want to do a hard reset of the resource
        protected bool CloseAllSoftwareLinks()
        {
            if (hwLinkList == null) { return false; }

            foreach (HardwareLink aHwLink in hwLinkList)
            {
                if (aHwLink.theSoftwareLinks != null)
                {
                    foreach (SoftwareLink aSwLink in aHwLink.theSoftwareLinks)
                    {
                        aSwLink.toBeRemoved = true;
                        // Uses the owning client of each hardware link, since messages are matched
                        // by client and software ID.
                        RemoveAllMyMessagesOnSoftwareLink(aHwLink.client, aSwLink.ID);
                    }
                }
            }

            return true;
        }




        public bool CloseHardwareLink(Client theClient, uint theHardwareID)
        {
            HardwareLink theHardwareLink = findHardwareLink(theClient, theHardwareID);
            if (theHardwareLink == null) { LastError = ResourceError.WrongHardwareID; return false; }

            // The hardware link is removed only once all its software links are gone, so each one
            // is closed along with its messages.
            theHardwareLink.toBeRemoved = true;

            if (theHardwareLink.theSoftwareLinks != null)
            {
                foreach (SoftwareLink aSwLink in theHardwareLink.theSoftwareLinks)
                {
                    CloseSoftwareLink(theClient, aSwLink.ID);
                }
            }

            return true;
        }



        //must be called when a client deconnects
        public void ClientDisconnected(Client theClient)
        {
            // close all hardware links
            if (hwLinkList != null)
            {
                // CloseHardwareLink only sets flags, so hwLinkList keeps its length while this
                // index loop runs.
                for (ushort i = 0; i < hwLinkList.Count; ++i)
                {
                    if (hwLinkList[i].client == theClient)
                    {
                        CloseHardwareLink(theClient, hwLinkList[i].ID);
                    }
                }
            }

            // notify is true so every client learns that this client has left the resource.
            RemoveFromClient(theClient,true); // and remove the reference from the resource
        }





        // we can remove sw/hw links as soon as no single message references them
        // we can remove messages directly
        protected void SafelyRemoveObjects()
        {
            // messages
            if (messageList != null)
            {
                // Removing an item shifts those after it, so each removal restarts the scan from
                // index 0 until a full pass finds nothing; messages [A flagged, B, C flagged] take
                // three passes.
                bool restart = true;
                while (restart)
                {
                    restart = false;

                    for (ushort i = 0; i < messageList.Count; ++i)
                    {
                        if (messageList[i].toBeRemoved)
                        {
                            messageList[i].setAnswerTimeout(); // before to destroy the message, tell the client that the resource will not exchange with it
                            messageList.RemoveAt(i);
                            restart = true;
                            break;
                        }
                    }
                }
            }


            // software links
            if (hwLinkList != null)
            {
                // Messages are removed first, so the reference test below only sees surviving
                // messages and a link whose messages were just deleted can go in the same call.
                foreach (HardwareLink aHwLink in hwLinkList)
                {
                    bool restart = true;
                    while (restart)
                    {
                        restart = false;

                        // Removing from a list during foreach would break the enumerator, so one
                        // link is removed, then the scan starts over.
                        foreach (SoftwareLink aSwLink in aHwLink.theSoftwareLinks)
                        {
                            if (aSwLink.toBeRemoved)
                            {
                                bool notlinked = true;
                                if (messageList != null)
                                {
                                    for (ushort i = 0; i < messageList.Count; ++i)
                                    {
                                        if (messageList[i].softwareLink == aSwLink) { notlinked = false; break; }
                                    }
                                }

                                // A flagged link still referenced by a remaining message stays
                                // until a later call.
                                if (notlinked)
                                {
                                    aHwLink.theSoftwareLinks.Remove(aSwLink);
                                    restart = true;
                                    break;
                                }
                            }
                        }
                    }


                }
            }


            // hardware links
            if (hwLinkList != null)
            {
                bool restart = true;
                while (restart)
                {
                    restart = false;
                    foreach (HardwareLink aHwLink in hwLinkList)
                    {
                        // A hardware link is removed only when flagged and its software list is
                        // empty, so a software link kept alive by a message also keeps its
                        // hardware link.
                        if (aHwLink.toBeRemoved && aHwLink.theSoftwareLinks.Count == 0)
                        {
                            hwLinkList.Remove(aHwLink);
                            restart = true;
                            break;
                        }
                    }
                }
            }
        }


        // tell the client sthe ressource state has been changed, so that the client can keep the info
        protected void NotiFyStatusToClients() {
            // Notifies every client known to the main thread, not only those in this resource's
            // clientList.
            foreach (Client aClient in mainThread.theClientList)
            {
                aClient.ResourceStatusChanged();
            }
        }





    }
}
