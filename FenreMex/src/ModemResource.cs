/*
 * Runs a dialled modem call as a resource, stepped through its statuses by repeated Manage calls,
 * and exchanges queued messages over the call's stream one transaction at a time. Incoming bytes
 * arrive on asynchronous read callbacks, are appended to a shared buffer under a lock, and set the
 * main thread's trigger; the message loop in Manage then drains that buffer through
 * ResourceReceive. The static members wrap one shared TapiManager, which StaticConstructor must
 * create before getListOf, Manage or StaticDestructor are used. The number dialled is the second
 * configuration entry of the link returned by getFirstHardwareLinks(false), and the call is
 * dropped on Disconnecting, RemoteDisconnected or Dispose.
 */
using System;
using System.IO;
using Telephony;

namespace FenreMex
{
    /// <summary>
    /// A modem line of the telephony layer, used for calling: the CONNECT parameters hold the
    /// number to dial. Once the call is up, messages are exchanged over it as on the other
    /// resources, one transaction at a time; the call is hung up when the last calling link goes.
    /// </summary>
    internal class ModemResource : Resource, IDisposable
    {
        /// <summary>
        /// Shared by every modem resource; it stays null until StaticConstructor runs, so getListOf
        /// and Manage throw a NullReferenceException before that.
        /// </summary>
        public static TapiManager theTapiManager;

        public static void StaticConstructor()
        {
            theTapiManager = new TapiManager();
        }

        public static void StaticDestructor()
        {
            theTapiManager.Shutdown();
        }

        /// <summary>
        /// Manage checks its own name against this list on every pass and marks the resource
        /// NotAvailable when the name is missing.
        /// </summary>
        public static string[] getListOf()
        {
            return theTapiManager.LineNames();
        }

        const ushort RXBUFFERSIZE = 300;
        /// <summary>
        /// Each asynchronous read lands here, up to 300 bytes at a time, before being appended to
        /// RxBuffer.
        /// </summary>
        private byte[] PartialRxBuffer = new byte[RXBUFFERSIZE];
        /// <summary>
        /// Holds the bytes not yet taken by ResourceReceive and is null when none are pending; it
        /// is only touched under LockingObject, because the read callback and Manage both use it.
        /// </summary>
        private byte[] RxBuffer;
        private object LockingObject = new object();

        private TapiCall theCall;
        /// <summary>
        /// Written by CallStateChanged, by a failed read and by Manage just before dialling; Manage
        /// polls it in Connecting and Connected.
        /// </summary>
        private CallState theCallState = CallState.Disconnected;
        private string theNumber = "";
        protected bool disposed = false;

        public ModemResource(string name, MainThread theMain) : base(name, theMain)
        {
            typeOf = ResourceType.Modem;
            supportListen = false;
            supportCall = true;
            supportListenAndCall = false;
        }

        /// <summary>
        /// The disposed flag turns a second call into a no-op; any live call is dropped before
        /// theDistructor runs.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (theCall != null) theCall.Drop();
            theCall = null;
            theDistructor();
        }

        // called by the TAPI manager, on the main thread
        internal void CallStateChanged(TapiCall call)
        {
            // Notifications for any call other than the current one are ignored, including those
            // for a call already dropped and set to null.
            if (call != theCall) return;
            theCallState = call.State;
            if (theCallState == CallState.Connected)
            {
                // Reading starts only once the call reaches Connected, and each completed read
                // starts the next one from ReadCallback.
                BeginRead(call.Stream);
            }
        }

        private void BeginRead(Stream stream)
        {
            try
            {
                stream.BeginRead(PartialRxBuffer, 0, RXBUFFERSIZE, ReadCallback, stream);
            }
            catch (Exception)
            {
                // A read that cannot start counts as a hang-up, so Manage moves Connecting or
                // Connected to RemoteDisconnected.
                theCallState = CallState.Disconnected;
            }
        }

        private void ReadCallback(IAsyncResult ar)
        {
            Stream stream = (Stream)ar.AsyncState;
            int bytesRead;
            try
            {
                bytesRead = stream.EndRead(ar);
            }
            catch (Exception)
            {
                // An EndRead exception is treated like zero bytes, i.e. as a disconnect, which
                // ends the read chain.
                bytesRead = 0;
            }
            if (bytesRead == 0 || mainThread == null)
            {   // the remote side hung up
                theCallState = CallState.Disconnected;
                return;
            }
            lock (LockingObject)
            {
                // The new bytes go after the pending ones to keep arrival order; for example, 10
                // pending bytes plus 4 read make a 14-byte buffer with the new bytes at indexes 10
                // to 13.
                int old = RxBuffer == null ? 0 : RxBuffer.Length;
                Array.Resize(ref RxBuffer, old + bytesRead);
                Array.Copy(PartialRxBuffer, 0, RxBuffer, old, bytesRead);
            }
            // The trigger is set after the lock is released, and PartialRxBuffer can be reused by
            // the next read because its bytes were already copied.
            mainThread.theTrigger.Set();
            BeginRead(stream);
        }

        /// <summary>
        /// Writes synchronously; any exception, a null theCall included, is only logged, so the
        /// message goes unanswered and later runs into its reception timeout.
        /// </summary>
        private void ResourceSend(byte[] data)
        {
            try
            {
                if (Properties.Settings.Default.logData != 0)
                    Logger.LogStatus(name + "(" + theNumber + ") - TX - " + Logger.ByteArrayToHexString(data));
                theCall.Stream.Write(data, 0, data.Length);
            }
            catch (Exception exc)
            {
                Logger.LogError(exc.Message);
            }
        }

        /// <summary>
        /// Takes and clears all pending bytes in one locked step, returning an empty array rather
        /// than null when nothing came in, so callers can use Length directly.
        /// </summary>
        private byte[] ResourceReceive()
        {
            byte[] received;
            lock (LockingObject)
            {
                received = RxBuffer ?? new byte[0];
                RxBuffer = null;
            }
            if (received.Length > 0 && Properties.Settings.Default.logData != 0)
                Logger.LogStatus(name + "(" + theNumber + ") - RX - " + Logger.ByteArrayToHexString(received));
            return received;
        }

        /// <summary>
        /// Each pass first clears state when no exchange is running, then acts on the current
        /// status: Free leads through Owning and Owned to dialling, Connecting waits for the call,
        /// and after a disconnect the status returns to Owned, where a remaining link dials again.
        /// </summary>
        public override void Manage()
        {
            // Outside Connected and DataExchanged, links, messages and pending objects are cleared
            // on every pass, and the message loop is reset to idle so the next connection starts
            // searching from index 0.
            if (status != ResourceStatus.Connected && status != ResourceStatus.DataExchanged)
            {   // no exchange: free links, messages and pending objects
                CloseAllSoftwareLinks();
                RemoveAllMessages();
                SafelyRemoveObjects();
                dataManagementStatus = DataManagementStatus.idle;
            }
            // This check runs before the switch, so a line that has vanished from the list is
            // handled as NotAvailable in this same pass.
            if (Array.IndexOf(getListOf(), name) < 0)
            {
                Status = ResourceStatus.NotAvailable;
            }
            HardwareLink theHwLink = getFirstHardwareLinks(false);
            switch (status)
            {
                case ResourceStatus.NotAvailable:
                    // With no clients left the resource flags itself for removal; no case here
                    // leaves NotAvailable.
                    if (clientList.Count == 0) toBeRemoved = true;
                    return;
                case ResourceStatus.Free:
                    if (clientList.Count == 0) toBeRemoved = true;
                    else if (theHwLink != null) Status = ResourceStatus.Owning;
                    return;
                case ResourceStatus.Owning:
                    Status = ResourceStatus.Owned;
                    return;
                case ResourceStatus.Owned:
                    if (theHwLink == null)
                    {
                        // With no link left, the resource waits until statusTimer shows more than
                        // 100 ms in Owned before releasing.
                        if (statusTimer.ElapsedMilliseconds > 100) Status = ResourceStatus.Releasing;
                        return;
                    }
                    // The CONNECT configuration must have at least two entries, since index 1 is
                    // the number dialled.
                    theNumber = theHwLink.theConfiguration[1];
                    // Setting Dialing before Dial keeps a Disconnected left over from an earlier
                    // call from being read as a failed dial in Connecting.
                    theCallState = CallState.Dialing;
                    theCall = theTapiManager.Dial(this, theNumber);
                    // A null from Dial releases the resource instead of waiting for a call.
                    Status = theCall == null ? ResourceStatus.Releasing : ResourceStatus.Connecting;
                    return;
                case ResourceStatus.Connecting:
                    if (theHwLink == null)
                        Status = ResourceStatus.Disconnecting;
                    else if (theCallState == CallState.Connected)
                        Status = ResourceStatus.Connected;
                    else if (theCallState == CallState.Disconnected)
                    {
                        Logger.LogError("Cannot call " + theNumber + " on " + name);
                        Status = ResourceStatus.RemoteDisconnected;
                    }
                    return;
                case ResourceStatus.Connected:
                case ResourceStatus.DataExchanged:
                    // DataExchanged is reached the first time receivedBytes is non-zero while
                    // connected; both statuses are handled alike below.
                    if (status != ResourceStatus.DataExchanged && receivedBytes != 0)
                        Status = ResourceStatus.DataExchanged;
                    if (theHwLink == null)
                        Status = ResourceStatus.Disconnecting;
                    else if (theCallState == CallState.Disconnected)
                        Status = ResourceStatus.RemoteDisconnected;
                    else
                        ManageMessages();
                    return;
                case ResourceStatus.Disconnecting:
                    // Dropping the call and clearing the field together means CallStateChanged
                    // ignores any later notices for this call.
                    if (theCall != null) theCall.Drop();
                    theCall = null;
                    Status = ResourceStatus.Disconnected;
                    return;
                case ResourceStatus.Disconnected:
                    // The resource goes back to Owned at once when no link remains; otherwise it
                    // waits 1000 ms, and a remaining link then redials.
                    if (theHwLink == null || statusTimer.ElapsedMilliseconds >= 1000)
                        Status = ResourceStatus.Owned;
                    return;
                case ResourceStatus.Releasing:
                    // The loop works on a copy, since the count check below expects closing links
                    // to shrink hwLinkList; the status stays Releasing until the list is empty.
                    foreach (HardwareLink link in hwLinkList.ToArray())
                        CloseHardwareLink(link.client, link.ID);
                    SafelyRemoveObjects();
                    if (hwLinkList.Count == 0) Status = ResourceStatus.NotOwned;
                    return;
                case ResourceStatus.NotOwned:
                    Status = ResourceStatus.Free;
                    // Clients are removed one at a time, with a status notice after each removal.
                    while (clientList.Count > 0)
                    {
                        clientList.RemoveAt(0);
                        NotiFyStatusToClients();
                    }
                    return;
                case ResourceStatus.RemoteDisconnected:
                    // After a remote hang-up every link is closed and the call dropped, and the
                    // status returns to Owned.
                    foreach (HardwareLink link in hwLinkList.ToArray())
                        CloseHardwareLink(link.client, link.ID);
                    if (theCall != null) theCall.Drop();
                    theCall = null;
                    Status = ResourceStatus.Owned;
                    return;
            }
        }

        // one transaction at a time, the message waiting longest first
        private void ManageMessages()
        {
            // Sub-states run back to back in one call while goOn is set; the loop stops in
            // searching with nothing to send, in waitingAnswer while still waiting, or in delay
            // before it has elapsed.
            bool goOn = true;
            while (goOn)
            {
                goOn = false;
                // This is null when the index is past the end of the list; transmit, waitingAnswer
                // and done rely on searching having picked a valid index.
                Message theMessage = currentMessageIndex < messageList.Count ? messageList[currentMessageIndex] : null;
                switch (dataManagementStatus)
                {
                    case DataManagementStatus.idle:
                        currentMessageIndex = 0;
                        dataManagementStatus = DataManagementStatus.searching;
                        goOn = true;
                        break;
                    case DataManagementStatus.searching:
                        // The pause after each transaction is the largest delayMs among calling
                        // links, but at least 5 ms; for example, links with 0 and 20 give 20, and
                        // links with only 0 give 5.
                        delayMs = 5;
                        foreach (HardwareLink link in hwLinkList)
                        {
                            if (!link.isListening && delayMs < link.delayMs) delayMs = link.delayMs;
                        }
                        SafelyRemoveObjects();
                        // The running message that has waited longest wins, and ties go to the
                        // lowest index because the comparison is strict; for example, waits of 30,
                        // 80 and 80 ms select index 1.
                        long longestWait = -1;
                        for (ushort i = 0; i < messageList.Count; i++)
                        {
                            Message m = messageList[i];
                            // A suspended message loses its accumulated wait and is not a
                            // candidate.
                            if (m.toBeSuspended)
                            {
                                m.TxRequiredTimer.Reset();
                                continue;
                            }
                            // Foreground messages start waiting at once; background messages start
                            // waiting only when their BackGroundTimer has never run or has passed
                            // backGroundTransmissionRate.
                            if (!m.TxRequiredTimer.IsRunning && (!m.onBackGround || !m.BackGroundTimer.IsRunning
                                || m.BackGroundTimer.ElapsedMilliseconds > m.backGroundTransmissionRate))
                            {
                                m.TxRequiredTimer.Start();
                            }
                            if (m.TxRequiredTimer.IsRunning && m.TxRequiredTimer.ElapsedMilliseconds > longestWait)
                            {
                                longestWait = m.TxRequiredTimer.ElapsedMilliseconds;
                                currentMessageIndex = i;
                            }
                        }
                        // longestWait stays -1 when no timer is running, so the loop stays in
                        // searching and exits until the next Manage.
                        if (longestWait >= 0)
                        {
                            theMessage = messageList[currentMessageIndex];
                            theMessage.attemptsCounter = 1;
                            // Restarting BackGroundTimer here makes the background rate count from
                            // selection, not from the answer.
                            theMessage.BackGroundTimer.Restart();
                            theMessage.TxRequiredTimer.Reset();
                            dataManagementStatus = DataManagementStatus.transmit;
                            goOn = true;
                        }
                        break;
                    case DataManagementStatus.transmit:
                        theMessage.setQueryBinary(0);
                        // Bytes that arrived before sending are thrown away so they cannot be read
                        // as this answer; this also happens on every retry.
                        ResourceReceive(); // discard old bytes
                        receiveBuffer = new MemoryStream();
                        ResourceSend(theMessage.sentData);
                        sentBytes += theMessage.sentData.Length;
                        sentMessages++;
                        theMessage.client.sentMessages++;
                        theMessage.softwareLink.sentMessages++;
                        // The reception timeout is measured from the moment of sending.
                        dataManagementTimer.Restart();
                        dataManagementStatus = DataManagementStatus.waitingAnswer;
                        goOn = true;
                        break;
                    case DataManagementStatus.waitingAnswer:
                        byte[] received = ResourceReceive();
                        receivedBytes += received.Length;
                        receiveBuffer.Write(received, 0, received.Length);
                        // Completeness is checked only when new bytes came in; a negative offset
                        // means the answer is still incomplete, otherwise it is where the answer
                        // starts in receiveBuffer.
                        int offset = received.Length > 0 ? theMessage.isAnswerComplete(receiveBuffer) : -1;
                        if (offset >= 0 && theMessage.isAnswerCorrect(receiveBuffer, (ushort)offset))
                        {
                            theMessage.setAnswerDefinition(receiveBuffer, (ushort)offset);
                            correctMessages++;
                            theMessage.client.correctMessages++;
                            theMessage.softwareLink.correctMessages++;
                            dataManagementStatus = DataManagementStatus.done;
                        }
                        else if (offset >= 0 || dataManagementTimer.ElapsedMilliseconds >= theMessage.receptionTimeout)
                        {   // a wrong answer, or none in time
                            // A wrong complete answer, or a timeout with some bytes, counts as
                            // wrong; a timeout with no bytes counts as missing.
                            bool anyAnswer = receiveBuffer.Length != 0;
                            if (anyAnswer)
                            {
                                wrongMessages++;
                                theMessage.client.wrongMessages++;
                                theMessage.softwareLink.wrongMessages++;
                            }
                            else
                            {
                                missingMessages++;
                                theMessage.client.missingMessages++;
                                theMessage.softwareLink.missingMessages++;
                            }
                            Logger.LogError(name + ": TX = " + BitConverter.ToString(theMessage.sentData) + ": RX = " + BitConverter.ToString(receiveBuffer.ToArray()));
                            theMessage.attemptsCounter++;
                            // With transmissionAttempts = 3, failures at attempts 1 and 2 raise
                            // the counter to 2 and 3 and resend, while a failure at attempt 3
                            // makes it 4 and ends with an error or timeout; that is three sends in
                            // total, and a message marked for removal is not resent.
                            if (theMessage.attemptsCounter <= theMessage.transmissionAttempts && !theMessage.toBeRemoved)
                                dataManagementStatus = DataManagementStatus.transmit;
                            else
                            {
                                if (anyAnswer) theMessage.setAnswerError();
                                else theMessage.setAnswerTimeout();
                                dataManagementStatus = DataManagementStatus.done;
                            }
                        }
                        else if (theMessage.toBeRemoved)
                        {
                            // A message marked for removal while waiting ends as an error without
                            // waiting for its timeout.
                            theMessage.setAnswerError();
                            dataManagementStatus = DataManagementStatus.done;
                        }
                        goOn = dataManagementStatus != DataManagementStatus.waitingAnswer;
                        break;
                    case DataManagementStatus.done:
                        // Removed messages are not reported to the client, and background messages
                        // stay in the list for their next cycle.
                        if (!theMessage.toBeRemoved)
                            theMessage.client.ResourceManageMessage(this, theMessage);
                        if (!theMessage.onBackGround)
                            messageList.Remove(theMessage);
                        dataManagementStatus = DataManagementStatus.delay;
                        dataManagementTimer.Restart();
                        goOn = true;
                        break;
                    case DataManagementStatus.delay:
                        // The pause counts from the end of the transaction, not from sending.
                        if (dataManagementTimer.ElapsedMilliseconds >= delayMs)
                        {
                            dataManagementStatus = DataManagementStatus.searching;
                            goOn = true;
                        }
                        break;
                }
            }
        }

        public override string ShowOptionDialog(string properties, uint handle)
        {
            // No dialog is shown; the properties are returned unchanged.
            return properties;
        }

        public override string GetConnectionInfos()
        {
            // The connection information is the number dialled, which stays empty until the first
            // dial.
            return theNumber;
        }
    }
}
