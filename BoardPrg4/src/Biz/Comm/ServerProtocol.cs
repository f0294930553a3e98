/*
 * Builds and parses the frames of a binary client–server protocol that lists, configures, connects
 * and listens on communication resources and queues messages on opened links. Each Create_ method
 * packs its arguments, in a fixed order, into a list of ProtocolData and hands it to
 * CreateMessage. CreateMessage lays out the frame: a 2-byte size, a 2-byte message ID, an opcode
 * byte, the serialized parameters and a 2-byte checksum. Each Elab_ method reverses this, using
 * GetParameters on the bytes between the 5-byte header and the checksum. A static list shared by
 * all calls records messages the server has accepted, so that CreateMessage never reuses their
 * frame IDs while they are still listed.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BoardPrg4.Biz.Comm
{
    public class ServerProtocol
    {

        #region public constants

        public const UInt16 BUFFER_SIZE = 2048;
        /// <summary>
        /// Separator inside the caller and listener strings of a status reply; Elab_S_MY_RES_STATUS
        /// splits on it to get configuration and parameters.
        /// </summary>
        public const char SEP = '~';

        #endregion public constants

        #region Public Methods

        #region Creates Command Message

        // Serve per far capire al server chi è; dalla versione 1 del protocollo anche la versione
        public static ServerMessage Create_C_WRITE_ID(String clientName, byte version)
        {
            // The name is always the first parameter; the version byte follows it only when
            // version is 1 or more, so a version 0 frame carries just the name.
            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateUnicodeString(clientName));
            if (version >= 1)
            {
                parameters.Add(ProtocolData.CreateUByte(version));
            }

            return CreateMessage(ProtocolOpcodes.OP_C_WRITE_ID, parameters);
        }

        public static ServerMessage Create_C_GET_RES_LIST(ResourceType resourceType)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            // The resource type travels as its single-byte enum value.
            parameters.Add(ProtocolData.CreateUByte((byte)resourceType));

            return CreateMessage(ProtocolOpcodes.OP_C_GET_RES_LIST, parameters);
        }

        public static ServerMessage Create_C_SHOW_RES_CONFIG(UInt32 windowHandle, ResourceType resourceType, String resourceName, String resourceConfiguration)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            // Parameter order here (handle, type, name, configuration) is the order the frame
            // carries them in.
            parameters.Add(ProtocolData.CreateULong(windowHandle));
            parameters.Add(ProtocolData.CreateUByte((byte)resourceType));
            parameters.Add(ProtocolData.CreateUnicodeString(resourceName));
            parameters.Add(ProtocolData.CreateUnicodeString(resourceConfiguration));

            return CreateMessage(ProtocolOpcodes.OP_C_SHOW_RES_CONFIG, parameters);
        }

        public static ServerMessage Create_C_GET_MY_RES_STATUS()
        {
            // Sends an empty list, so the frame is only header, opcode and checksum.
            List<ProtocolData> parameters = new List<ProtocolData>();

            return CreateMessage(ProtocolOpcodes.OP_C_GET_MY_RES_STATUS, parameters);
        }

        public static ServerMessage Create_C_CONNECT(CommResource commResource, UInt16 delayMs)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            // With a null resource the frame carries no parameters at all, not even the delay; the
            // same pattern is used by the disconnect, listen and close-listen builders below.
            if (commResource != null)
            {
                parameters.Add(ProtocolData.CreateUByte((byte)commResource.TypeOfRes));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.Name));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.CallerConfig));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.CallerParameters));
                // The delay is sent last, as a 16-bit value in milliseconds.
                parameters.Add(ProtocolData.CreateUShort(delayMs));
            }
            return CreateMessage(ProtocolOpcodes.OP_C_CONNECT, parameters);
        }

        public static ServerMessage Create_C_DISCONNECT(CommResource commResource, UInt32 hardwareID)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            if (commResource != null)
            {
                parameters.Add(ProtocolData.CreateUByte((byte)commResource.TypeOfRes));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.Name));
                // The hardware ID follows the type and name and is sent as a 32-bit value.
                parameters.Add(ProtocolData.CreateULong(hardwareID));
            }

            return CreateMessage(ProtocolOpcodes.OP_C_DISCONNECT, parameters);
        }

        public static ServerMessage Create_C_OPEN_LISTEN(CommResource commResource)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            if (commResource != null)
            {
                parameters.Add(ProtocolData.CreateUByte((byte)commResource.TypeOfRes));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.Name));
                // Unlike connect, listening sends the listener configuration and parameters rather
                // than the caller ones.
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.ListenerConfig));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.ListenerParameters));
            }

            return CreateMessage(ProtocolOpcodes.OP_C_OPEN_LISTEN, parameters);
        }

        public static ServerMessage Create_C_CLOSE_LISTEN(CommResource commResource, uint hardwareID)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            if (commResource != null)
            {
                parameters.Add(ProtocolData.CreateUByte((byte)commResource.TypeOfRes));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.Name));
                parameters.Add(ProtocolData.CreateULong(hardwareID));
            }

            return CreateMessage(ProtocolOpcodes.OP_C_CLOSE_LISTEN, parameters);
        }

        public static ServerMessage Create_C_OPEN_LINK(UInt32 hardwareId)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            // Only the hardware ID is sent; the reply, read by Elab_S_LINK_OPENED, supplies the
            // software ID for the link.
            parameters.Add(ProtocolData.CreateULong(hardwareId));

            return CreateMessage(ProtocolOpcodes.OP_C_OPEN_LINK, parameters);
        }

        public static ServerMessage Create_C_CLOSE_LINK(UInt32 hardwareID, UInt32 softwareID)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateULong(hardwareID));
            // Closing needs both IDs, hardware first, matching the order used by the message
            // builders.
            parameters.Add(ProtocolData.CreateULong(softwareID));

            return CreateMessage(ProtocolOpcodes.OP_C_CLOSE_LINK, parameters);
        }

        /// <summary>
        /// The seven fixed fields come first, followed by any protocol-specific fields in the order
        /// the caller gave them.
        /// </summary>
        public static ServerMessage Create_C_ADD_MESSAGE(UInt32 hardwareID, UInt32 softwareID, bool onBackGround, UInt16 backGroundRateMs, Byte maxTry, UInt16 timeoutMs, Byte protocol, List<ProtocolData> protocolSpecificFileds)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();

            // The flag travels as one byte: 0x01 when on background, 0x00 otherwise.
            byte byteBackGround = (byte)0;
            if (onBackGround)
                byteBackGround = 0x01;

            parameters.Add(ProtocolData.CreateULong(hardwareID));
            parameters.Add(ProtocolData.CreateULong(softwareID));
            parameters.Add(ProtocolData.CreateUByte(byteBackGround));
            parameters.Add(ProtocolData.CreateUShort(backGroundRateMs));
            parameters.Add(ProtocolData.CreateUByte(maxTry));
            parameters.Add(ProtocolData.CreateUShort(timeoutMs));
            parameters.Add(ProtocolData.CreateUByte(protocol));

            // A null list of protocol-specific fields sends only the seven fixed fields.
            if (protocolSpecificFileds != null)
            {
                foreach (ProtocolData p in protocolSpecificFileds)
                {
                    parameters.Add(p);
                }
            }

            return CreateMessage(ProtocolOpcodes.OP_C_ADD_MESSAGE, parameters);
        }

        public static ServerMessage Create_C_REMOVE_MESSAGE(UInt32 hardwareID, UInt32 softwareID, UInt32 messageID)
        {
            // Remove from background messages list
            foreach (BackGroundMessageReference bgMessage in backGroundMessages)
            {
                // Entries are matched on the server-assigned message ID; only the first match is
                // removed, and the break also ends the foreach, so the list is not enumerated
                // again after it has changed.
                if (bgMessage.serverID == messageID)
                {
                    backGroundMessages.Remove(bgMessage);
                    break;
                }
            }

            // The removal request is built whether or not a matching entry was found.
            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateULong(hardwareID));
            parameters.Add(ProtocolData.CreateULong(softwareID));
            parameters.Add(ProtocolData.CreateULong(messageID));

            return CreateMessage(ProtocolOpcodes.OP_C_REMOVE_MESSAGE, parameters);
        }

        public static ServerMessage Create_C_SUSPEND_BACKGROUND_MESSAGES(UInt32 hardwareID, UInt32 softwareID)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();


            // Suspend and restore carry the same two IDs and differ only in opcode.
            parameters.Add(ProtocolData.CreateULong(hardwareID));
            parameters.Add(ProtocolData.CreateULong(softwareID));


            return CreateMessage(ProtocolOpcodes.OP_C_SUSPEND_BACKGROUND_MESSAGES, parameters);
        }

        public static ServerMessage Create_C_RESTORE_BACKGROUND_MESSAGES(UInt32 hardwareID, UInt32 softwareID)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();


            parameters.Add(ProtocolData.CreateULong(hardwareID));
            parameters.Add(ProtocolData.CreateULong(softwareID));


            return CreateMessage(ProtocolOpcodes.OP_C_RESTORE_BACKGROUND_MESSAGES, parameters);
        }

        #endregion Creates Command Message

        #region Analize replys

        /// <summary>
        /// Returns 0 and sets serverVersion to 0 when the reply is too short or parsing throws; a
        /// version 0 server sends only the client ID, so serverVersion then stays 0.
        /// </summary>
        public static UInt32 Elab_S_CLIENT_ID(ServerMessage message, out byte serverVersion)
        {
            UInt32 clientID = 0;
            serverVersion = 0;
            try
            {
                // Parameters start after the 5-byte header (size, ID, opcode), and their length is
                // the received size less those 5 bytes and the 2-byte checksum.
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                if (parameters.Count >= 1)
                {
                    clientID = parameters[0].UnsignedLongValue;
                }
                if (parameters.Count >= 2)
                {
                    serverVersion = parameters[1].UnsignedByteValue;
                }
            }
            catch (Exception)
            {

            }

            return clientID;
        }

        public static List<CommResource> Elab_S_RES_LIST(ServerMessage message, byte serverVersion)
        {
            List<CommResource> resourceList = new List<CommResource>();

            try
            {
                // Any exception while parsing is swallowed, so the caller gets the resources read
                // so far, possibly an empty list.
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                Int32 countPar = parameters.Count;
                UInt16 counter = 0;

                //Estraggo i parametri dalla lista in gruppi di 2 e rappresentano Tipo , Nome
                //dalla versione 1 in gruppi di 4: Tipo, Nome, Descrizione, Opzioni
                int groupSize = serverVersion >= 1 ? 4 : 2;
                // Whole groups only: for example, with serverVersion 1 and 9 parameters, two
                // resources are read and the ninth parameter is ignored.
                while (countPar >= groupSize)
                {
                    CommResource commResource = new CommResource();

                    commResource.TypeOfRes = (ResourceType)parameters[counter++].UnsignedByteValue;
                    commResource.Name = parameters[counter++].UnicodeStringValue;
                    if (serverVersion >= 1)
                    {
                        commResource.Description = parameters[counter++].UnicodeStringValue;
                        // Options is read as one unsigned byte.
                        commResource.Options = parameters[counter++].UnsignedByteValue;
                    }

                    resourceList.Add(commResource);
                    countPar -= groupSize;
                }

            }
            catch (Exception)
            {
            }

            return resourceList;
        }


        public static CommResource Elab_S_RES_CONFIG(ServerMessage message)
        {
            CommResource commResource = new CommResource();

            try
            {
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                // With fewer than 3 parameters, the returned resource is a fresh CommResource with
                // nothing set from the reply.
                if (parameters.Count >= 3)
                {
                    commResource.TypeOfRes = (ResourceType)parameters[0].UnsignedByteValue;
                    commResource.Name = parameters[1].UnicodeStringValue;
                    commResource.CallerConfig = parameters[2].UnicodeStringValue;
                }
            }
            catch (Exception)
            {
            }

            return commResource;
        }

        public static List<CommResource> Elab_S_MY_RES_STATUS(ServerMessage message)
        {
            List<CommResource> commResourceList = new List<CommResource>();

            try
            {
                // Each resource takes 9 parameters in the order read below; an incomplete trailing
                // group is ignored.
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                Int32 countPar = parameters.Count;
                UInt16 counter = 0;

                //Estraggo i parametri dalla lista in gruppi di 9
                while (countPar >= 9)
                {

                    CommResource commResource = new CommResource();

                    commResource.TypeOfRes = (ResourceType)parameters[counter++].UnsignedByteValue;
                    commResource.Name = parameters[counter++].UnicodeStringValue;
                    commResource.Status = (ResourceStatus)parameters[counter++].UnsignedByteValue;
                    commResource.LastError = (ResourceError)parameters[counter++].UnsignedByteValue;
                    commResource.CallerHardwareID = parameters[counter++].UnsignedLongValue;

                    // Holds the caller configuration and caller parameters joined with SEP; it is
                    // split after all 9 fields are read.
                    String callerConfEpars = parameters[counter++].UnicodeStringValue;

                    commResource.ListenerHardwareID = parameters[counter++].UnsignedLongValue;

                    String listenerConfEpars = parameters[counter++].UnicodeStringValue;

                    commResource.RemoteCaller = parameters[counter++].UnicodeStringValue;

                    //Separo Configurazione e parametri
                    try
                    {
                        // Element 0 of the split is skipped; element 1 becomes the configuration
                        // and element 2 the parameters, and any further elements are ignored. For
                        // example "x~A~B" gives configuration "A" and parameters "B", while a
                        // string with no separator sets neither.
                        String[] Strings = callerConfEpars.Split(SEP);

                        for (UInt16 i = 1; i < Strings.Length; i++)
                        {
                            switch (i)
                            {
                                case 1:
                                    commResource.CallerConfig = Strings[i];
                                    break;

                                case 2:
                                    commResource.CallerParameters = Strings[i];
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    //Separo Configurazione e parametri
                    try
                    {
                        // Same split as for the caller string, applied to the listener
                        // configuration and parameters.
                        String[] Strings = listenerConfEpars.Split(SEP);

                        for (UInt16 i = 1; i < Strings.Length; i++)
                        {
                            switch (i)
                            {
                                case 1:
                                    commResource.ListenerConfig = Strings[i];
                                    break;

                                case 2:
                                    commResource.ListenerParameters = Strings[i];
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The resource is added even when one or both splits set nothing.
                    commResourceList.Add(commResource);
                    countPar -= 9;
                }

            }
            catch
            {

            }

            return commResourceList;
        }

        /// <summary>
        /// hardwareID is reset to 0 before parsing, so on a short or unreadable reply both the ref
        /// value and the returned software ID are 0.
        /// </summary>
        public static UInt32 Elab_S_LINK_OPENED(ServerMessage message, ref UInt32 hardwareID)
        {
            UInt32 softwareID = 0;
            hardwareID = 0;

            try
            {
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                if (parameters.Count >= 2)
                {
                    hardwareID = parameters[0].UnsignedLongValue;
                    softwareID = parameters[1].UnsignedLongValue;
                }
            }
            catch (Exception)
            {

            }

            return softwareID;
        }

        public static MessageAnswer Elab_S_MESSAGE_ADDED(ServerMessage message)
        {
            MessageAnswer messageAnswer = new MessageAnswer();
            // Correct stays false unless all three IDs are read.
            messageAnswer.Correct = false;

            try
            {
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                if (parameters.Count >= 3)
                {
                    messageAnswer.HardwareID = parameters[0].UnsignedLongValue;
                    messageAnswer.SwID = parameters[1].UnsignedLongValue;
                    messageAnswer.MessageID = parameters[2].UnsignedLongValue;
                    messageAnswer.Correct = true;

                    // Add to background messages list
                    backGroundMessages.Add(new BackGroundMessageReference(message.MessageID, messageAnswer.MessageID));
                }
            }
            catch (Exception)
            {

            }

            return messageAnswer;
        }

        public static MessageAnswer Elab_S_MESSAGE(ServerMessage message)
        {
            MessageAnswer messageAnswer = new MessageAnswer();
            messageAnswer.Correct = false;

            try
            {
                // Recupero tutta la messaggio senza opcode ne checksum (opcode + ID) OP_S_MESSAGE

                // I parametri base sono da 0 a 2 (le prime 3 parti)
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                // The first three parameters (hardware ID, software ID, message ID) are read as in
                // Elab_S_MESSAGE_ADDED.
                if (parameters.Count >= 3)
                {
                    messageAnswer.HardwareID = parameters[0].UnsignedLongValue;
                    messageAnswer.SwID = parameters[1].UnsignedLongValue;
                    messageAnswer.MessageID = parameters[2].UnsignedLongValue;
                    messageAnswer.Correct = true;
                }

                // Analizza il tipo di protocollo se ne ha almeno 4 significa che contiene i parametri

                if (parameters.Count >= 4)
                {
                    // The fourth parameter, when present, is the protocol type byte that selects
                    // how the rest of the reply is decoded.
                    messageAnswer.ProtocolType = (ProtocolTypes)parameters[3].UnsignedByteValue;
                    switch (messageAnswer.ProtocolType)
                    {
                        case ProtocolTypes.Modbus:
                            // For Modbus the whole answer is replaced by what
                            // ModBusProtocol.AnalizeAnswer returns from the full parameter list;
                            // the IDs read above are kept only if that method sets them again. If
                            // it throws, the assignment does not happen and the answer built above
                            // is returned.
                            messageAnswer = ModBusProtocol.AnalizeAnswer(parameters);
                            break;

                        default:
                            // Any other protocol type returns the answer with its IDs and
                            // ProtocolType set and no protocol-specific content.
                            return messageAnswer;
                    }
                }
            }
            catch (Exception)
            {

            }

            return messageAnswer;
        }

        #endregion Analize replys

        #region Supporting methods

        /// <summary>
        /// Sums the first size bytes of buffer, inverts the low 16 bits and keeps only those bits.
        /// For example, bytes 05 00 01 00 02 sum to 8, giving 0xFFF7. In CreateMessage the sum
        /// includes the size field, because the size is written before the checksum.
        /// </summary>
        public static UInt16 CalcCksum(Byte[] buffer, UInt16 size)
        {
            UInt32 sum = 0;
            // first, calculate the sum

            for (UInt16 i = 0; i < size; i++)
            {
                // The sum is 32 bits wide, so it cannot overflow for any 16-bit size; only its low
                // 16 bits count once the mask is applied.
                sum += (UInt32)buffer[i];
            }

            // second, flip the bits
            sum = sum ^ (UInt32)0xffff;

            // now force into 16 bits
            sum &= 0xffff;

            // return calculated value
            return (UInt16)sum;
        }

        /// <summary>
        /// Decodes consecutive ProtocolData items from buffer starting at startIndex until at least
        /// size bytes are consumed; each item reports its own encoded length through BufferSize,
        /// which advances both the read position and the running total.
        /// </summary>
        public static List<ProtocolData> GetParameters(Byte[] buffer, UInt16 startIndex, UInt16 size)
        {
            UInt16 totalSize = 0;
            List<ProtocolData> protocolParameters = new List<ProtocolData>();

            // The loop stops once the total reaches or passes size, so a last item that runs past
            // the limit is still added.
            while (totalSize < size)
            {
                ProtocolData protocolData = ProtocolData.CreateFromDataBuffer(buffer, startIndex);
                protocolParameters.Add(protocolData);

                startIndex += protocolData.BufferSize;
                totalSize += protocolData.BufferSize;
            }

            return protocolParameters;
        }

        #endregion Supporting methods

        #endregion Public Methods

        #region Background Messages
        /// <summary>
        /// Last frame ID handed out; it is shared by all calls and is advanced by CreateMessage
        /// before each new frame.
        /// </summary>
        static UInt32 UniqueMessageID = 0;
        /// <summary>
        /// Messages accepted by the server that are still registered; Elab_S_MESSAGE_ADDED adds to
        /// it, Create_C_REMOVE_MESSAGE removes from it, and CreateMessage reads it to avoid reusing
        /// IDs.
        /// </summary>
        static List<BackGroundMessageReference> backGroundMessages = new List<BackGroundMessageReference>();

        #endregion Background Messages

        #region Routing Methods

        /// <summary>
        /// Builds the complete frame in message.SentData: the 2-byte size, the 2-byte ID, the
        /// opcode and the parameters, with the checksum appended last. On return SentDataSize is
        /// the full frame length and the receive fields are reset.
        /// </summary>
        public static ServerMessage CreateMessage(ProtocolOpcodes opcode, List<ProtocolData> messageParameters)
        {
            ServerMessage message = new ServerMessage();

            bool found = true;
            while (found)
            {
                // The ID wraps to 0 when it reaches 0xFFFF, so IDs stay in 0..0xFFFE and fit the
                // 2-byte field. For example, 0xFFFE becomes 0xFFFF here and is reset to 0.
                UniqueMessageID++;
                if (UniqueMessageID >= 0xffff)
                {
                    UniqueMessageID = 0;
                }
                found = false;
                // An ID still held by a registered background message is skipped, and the next one
                // is tried.
                foreach (BackGroundMessageReference bgMessage in backGroundMessages)
                {
                    if (bgMessage.protocolID == UniqueMessageID)
                    {
                        found = true;
                        break;
                    }
                }
            }

            message.MessageID = UniqueMessageID;
            // The ID is stored little-endian: for example, 0x0123 is written as 0x23 then 0x01.
            message.SentData[2] = (Byte)(UniqueMessageID & 0xff);
            message.SentData[3] = (Byte)(UniqueMessageID >> 8 & 0xff);
            message.SentData[4] = (Byte)opcode;
            // Parameters begin at offset 5, right after size, ID and opcode.
            message.SentDataSize = 5;

            // Add specific param
            if (messageParameters != null)
            {
                foreach (ProtocolData pData in messageParameters)
                {
                    byte[] pBuffer = pData.CreateDataBuffer();
                    // Each parameter's encoded bytes are copied in list order, and SentDataSize
                    // advances by their length.
                    Array.Copy(pBuffer, 0, message.SentData, message.SentDataSize, pBuffer.Length);
                    message.SentDataSize += (UInt16)pBuffer.Length;
                }
            }

            // Add size
            UInt16 messageSize = (ushort)(message.SentDataSize + 2);
            message.SentData[0] = (byte)((messageSize) & 0xff);
            message.SentData[1] = (byte)((messageSize >> 8) & 0xff);

            // Add cksum
            UInt16 cksum = CalcCksum(message.SentData, message.SentDataSize);

            // The checksum is appended little-endian, and each write advances SentDataSize, which
            // ends at the size value written above.
            message.SentData[message.SentDataSize++] = (byte)((cksum) & 0xff);
            message.SentData[message.SentDataSize++] = (byte)((cksum >> 8) & 0xff);

            message.NeedImmediateAnswer = false;
            message.ReceiveDataSize = 0;

            return message;
        }

        #endregion Routing Methods

        #region Constractors

        /// <summary>
        /// All members are static, so an instance holds no state.
        /// </summary>
        public ServerProtocol()
        {

        }

        #endregion Constractors
    }
}
