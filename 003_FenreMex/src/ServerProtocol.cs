using System;
using System.Collections.Generic;
using System.Text;

namespace FenreMex
{
    public class ServerProtocol
    {

        #region public constants

        public const UInt16 BUFFER_SIZE = 2048;
        public const char SEP = '~';

        #endregion public constants

        #region Public Methods

        #region Creates Command Message

        // Serve per far capire al server chi è
        public static ServerMessage Create_C_WRITE_ID(String clientName)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateUnicodeString(clientName));

            return CreateMessage(ProtocolOpcodes.OP_C_WRITE_ID, parameters);
        }

        public static ServerMessage Create_C_GET_RES_LIST(CommResource.ResourceType resourceType)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateUByte((byte)resourceType));

            return CreateMessage(ProtocolOpcodes.OP_C_GET_RES_LIST, parameters);
        }

        public static ServerMessage Create_C_SHOW_RES_CONFIG(UInt32 windowHandle, CommResource.ResourceType resourceType, String resourceName, String resourceConfiguration)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateULong(windowHandle));
            parameters.Add(ProtocolData.CreateUByte((byte)resourceType));
            parameters.Add(ProtocolData.CreateUnicodeString(resourceName));
            parameters.Add(ProtocolData.CreateUnicodeString(resourceConfiguration));

            return CreateMessage(ProtocolOpcodes.OP_C_SHOW_RES_CONFIG, parameters);
        }

        public static ServerMessage Create_C_GET_MY_RES_STATUS()
        {
            List<ProtocolData> parameters = new List<ProtocolData>();

            return CreateMessage(ProtocolOpcodes.OP_C_GET_MY_RES_STATUS, parameters);
        }

        public static ServerMessage Create_C_CONNECT(CommResource commResource, UInt16 delayMs)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            if (commResource != null)
            {
                parameters.Add(ProtocolData.CreateUByte((byte)commResource.TypeOfRes));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.Name));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.CallerConfig));
                parameters.Add(ProtocolData.CreateUnicodeString(commResource.CallerParameters));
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
            parameters.Add(ProtocolData.CreateULong(hardwareId));

            return CreateMessage(ProtocolOpcodes.OP_C_OPEN_LINK, parameters);
        }

        public static ServerMessage Create_C_CLOSE_LINK(UInt32 hardwareID, UInt32 softwareID)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateULong(hardwareID));
            parameters.Add(ProtocolData.CreateULong(softwareID));

            return CreateMessage(ProtocolOpcodes.OP_C_CLOSE_LINK, parameters);
        }

        public static ServerMessage Create_C_ADD_MESSAGE(UInt32 hardwareID, UInt32 softwareID, bool onBackGround, UInt16 backGroundRateMs, Byte maxTry, UInt16 timeoutMs, Byte protocol, List<ProtocolData> protocolSpecificFileds)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();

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
                if (bgMessage.serverID == messageID)
                {
                    backGroundMessages.Remove(bgMessage);
                    break;
                }
            }

            List<ProtocolData> parameters = new List<ProtocolData>();
            parameters.Add(ProtocolData.CreateULong(hardwareID));
            parameters.Add(ProtocolData.CreateULong(softwareID));
            parameters.Add(ProtocolData.CreateULong(messageID));

            return CreateMessage(ProtocolOpcodes.OP_C_REMOVE_MESSAGE, parameters);
        }

        public static ServerMessage Create_C_SUSPEND_BACKGROUND_MESSAGES(UInt32 hardwareID, UInt32 softwareID)
        {
            List<ProtocolData> parameters = new List<ProtocolData>();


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

        public static UInt32 Elab_S_CLIENT_ID(ServerMessage message)
        {
            UInt32 clientID = 0;
            try
            {
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                if (parameters.Count >= 1)
                {
                    clientID = parameters[0].UnsignedLongValue;
                }
            }
            catch (Exception)
            {

            }

            return clientID;
        }

        public static List<CommResource> Elab_S_RES_LIST(ServerMessage message)
        {
            List<CommResource> resourceList = new List<CommResource>();

            try
            {
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                Int32 countPar = parameters.Count;
                UInt16 counter = 0;

                //Estraggo i parametri dalla lista in gruppi di 2 e rappresentano Tipo , Nome
                while (countPar >= 2)
                {
                    CommResource commResource = new CommResource();

                    commResource.TypeOfRes = (CommResource.ResourceType)parameters[counter++].UnsignedByteValue;
                    commResource.Name = parameters[counter++].UnicodeStringValue;

                    resourceList.Add(commResource);
                    countPar -= 2;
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
                if (parameters.Count >= 3)
                {
                    commResource.TypeOfRes = (CommResource.ResourceType)parameters[0].UnsignedByteValue;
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
                List<ProtocolData> parameters = GetParameters(message.ReceivedData, 5, (ushort)(message.ReceiveDataSize - 7));
                Int32 countPar = parameters.Count;
                UInt16 counter = 0;

                //Estraggo i parametri dalla lista in gruppi di 9
                while (countPar >= 9)
                {

                    CommResource commResource = new CommResource();

                    commResource.TypeOfRes = (CommResource.ResourceType)parameters[counter++].UnsignedByteValue;
                    commResource.Name = parameters[counter++].UnicodeStringValue;
                    commResource.Status = (CommResource.ResourceStatus)parameters[counter++].UnsignedByteValue;
                    commResource.LastError = (CommResource.ResourceError)parameters[counter++].UnsignedByteValue;
                    commResource.CallerHardwareID = parameters[counter++].UnsignedLongValue;

                    String callerConfEpars = parameters[counter++].UnicodeStringValue;

                    commResource.ListenerHardwareID = parameters[counter++].UnsignedLongValue;

                    String listenerConfEpars = parameters[counter++].UnicodeStringValue;

                    commResource.RemoteCaller = parameters[counter++].UnicodeStringValue;

                    //Separo Configurazione e parametri
                    try
                    {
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

                    commResourceList.Add(commResource);
                    countPar -= 9;
                }

            }
            catch
            {

            }

            return commResourceList;
        }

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
                    messageAnswer.ProtocolType = (ProtocolTypes)parameters[3].UnsignedByteValue;
                    switch (messageAnswer.ProtocolType)
                    {
                        case ProtocolTypes.Modbus:
                            messageAnswer = ModBusProtocol.AnalizeAnswer(parameters);
                            break;

                        default:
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

        public static UInt16 CalcCksum(Byte[] buffer, UInt16 size)
        {
            UInt32 sum = 0;
            // first, calculate the sum

            for (UInt16 i = 0; i < size; i++)
            {
                sum += (UInt32)buffer[i];
            }

            // second, flip the bits
            sum = sum ^ (UInt32)0xffff;

            // now force into 16 bits
            sum &= 0xffff;

            // return calculated value
            return (UInt16)sum;
        }

        public static List<ProtocolData> GetParameters(Byte[] buffer, UInt16 startIndex, UInt16 size)
        {
            UInt16 totalSize = 0;
            List<ProtocolData> protocolParameters = new List<ProtocolData>();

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
        static UInt32 UniqueMessageID = 0;
        static List<BackGroundMessageReference> backGroundMessages = new List<BackGroundMessageReference>();

        class BackGroundMessageReference
        {
            public Int64 protocolID;
            public Int64 serverID;

            public BackGroundMessageReference(Int64 protocolID, Int64 serverID)
            {
                this.protocolID = protocolID;
                this.serverID = serverID;
            }
        }
        #endregion Background Messages

        #region Routing Methods

        public static ServerMessage CreateMessage(ProtocolOpcodes opcode, List<ProtocolData> messageParameters)
        {
            ServerMessage message = new ServerMessage();

            bool found = true;
            while (found)
            {
                UniqueMessageID++;
                if (UniqueMessageID >= 0xffff)
                {
                    UniqueMessageID = 0;
                }
                found = false;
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
            message.SentData[2] = (Byte)(UniqueMessageID & 0xff);
            message.SentData[3] = (Byte)(UniqueMessageID >> 8 & 0xff);
            message.SentData[4] = (Byte)opcode;
            message.SentDataSize = 5;

            // Add specific param
            if (messageParameters != null)
            {
                foreach (ProtocolData pData in messageParameters)
                {
                    byte[] pBuffer = pData.CreateDataBuffer();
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

            message.SentData[message.SentDataSize++] = (byte)((cksum) & 0xff);
            message.SentData[message.SentDataSize++] = (byte)((cksum >> 8) & 0xff);

            message.NeedImmediateAnswer = false;
            message.ReceiveDataSize = 0;

            return message;
        }

        #endregion Routing Methods

        #region Constractors

        public ServerProtocol()
        {

        }

        #endregion Constractors

        #region Data Classes

        public class ProtocolData
        {
            #region Public Types

            public enum ProtocolDataType
            {
                UnsignedByte = 0x00,
                UnsignedShort = 0x02,
                UnsignedLong = 0x04,
                UnicodeString = (0x0a + 0x00),
            }

            #endregion Public Types

            #region Public Fields

            //Chiamato il tipo di dato
            public ProtocolDataType DataType;

            //Metto il byte
            public byte UnsignedByteValue = 0;

            //Metto lo Short
            public UInt16 UnsignedShortValue = 0;

            public UInt32 UnsignedLongValue = 0;

            //Metto la stringa
            public string UnicodeStringValue;

            //Metto la dimensione del parametro 
            public UInt16 BufferSize = 0;

            #endregion Public Fields

            #region Public Methods

            public static ProtocolData CreateUByte(Byte value)
            {
                ProtocolData protocolData = new ProtocolData();
                protocolData.DataType = ProtocolDataType.UnsignedByte;
                protocolData.UnsignedByteValue = value;
                protocolData.BufferSize = 2;

                return protocolData;
            }

            public static ProtocolData CreateUShort(UInt16 value)
            {
                ProtocolData protocolData = new ProtocolData();
                protocolData.DataType = ProtocolDataType.UnsignedShort;
                protocolData.UnsignedShortValue = value;
                protocolData.BufferSize = 3;

                return protocolData;
            }

            public static ProtocolData CreateULong(UInt32 value)
            {
                ProtocolData protocolData = new ProtocolData();
                protocolData.DataType = ProtocolDataType.UnsignedLong;
                protocolData.UnsignedLongValue = value;
                protocolData.BufferSize = 5;

                return protocolData;
            }

            public static ProtocolData CreateUnicodeString(String value)
            {
                ProtocolData protocolData = new ProtocolData();
                protocolData.DataType = ProtocolDataType.UnicodeString;
                protocolData.UnicodeStringValue = value;
                protocolData.BufferSize = (UInt16)(3+(value.Length*2));

                return protocolData;
            }

            public static ProtocolData CreateFromDataBuffer(byte[] buffer, UInt16 offset)
            {

                ProtocolData protocolData;

                ProtocolDataType pType = (ProtocolDataType)buffer[offset];
                switch (pType)
                {
                    case ProtocolDataType.UnsignedByte:
                        protocolData = CreateUByte(buffer[offset + 1]);
                        break;

                    case ProtocolDataType.UnsignedShort:
                        UInt16 dataShort = buffer[offset + 2];
                        dataShort <<= 8;
                        dataShort = (UInt16)(dataShort + buffer[offset + 1]);
                        protocolData = CreateUShort(dataShort);
                        break;

                    case ProtocolDataType.UnsignedLong:
                        UInt32 dataLong = buffer[offset + 4];
                        dataLong <<= 8;
                        dataLong = (UInt32)(dataLong + buffer[offset + 3]);
                        dataLong <<= 8;
                        dataLong = (UInt32)(dataLong + buffer[offset + 2]);
                        dataLong <<= 8;
                        dataLong = (UInt32)(dataLong + buffer[offset + 1]);
                        protocolData = CreateULong(dataLong);
                        break;

                    case ProtocolDataType.UnicodeString:
                    default:
                        UInt16 sizeS = (UInt16)buffer[offset + 2];
                        sizeS <<= 8;
                        sizeS = (UInt16)(sizeS + (UInt16)buffer[offset + 1]);
                        string stringValue = ConvertByteArrayToUniString(buffer, (UInt16)(offset + 3), (UInt16)(sizeS - 3));
                        protocolData = CreateUnicodeString(stringValue);
                        break;
                }

                return protocolData;


            }

            #endregion Public Methods
            private static string ConvertByteArrayToUniString(byte[] buffer, UInt16 offset, UInt16 size)
            {
                StringBuilder sb = new StringBuilder(ServerProtocol.BUFFER_SIZE);

                for (UInt16 ctrBuffer = 0; ctrBuffer < size; ctrBuffer += 2)
                {
                    UInt16 chrCode = (UInt16)buffer[offset + ctrBuffer + 1];
                    chrCode <<= 8;
                    chrCode = (ushort)(chrCode + buffer[offset + ctrBuffer]);
                    sb.Append(Convert.ToChar(chrCode));
                }

                return sb.ToString();
            }

            private static UInt16 ConvertUniStringToByteArray(string unicodeString, byte[] destinationArray, UInt16 destinationOffset)
            {
                UInt16 size = 0;
                for (UInt16 i = 0; i < unicodeString.Length; i++)
                {
                    UInt16 value = (UInt16)Convert.ToInt32(unicodeString[i]);
                    destinationArray[destinationOffset++] = (byte)(value & 0xFF);
                    destinationArray[destinationOffset++] = (byte)((value >> 8) & 0xFF);
                    size += 2;
                }

                return size;
            }

            public byte[] CreateDataBuffer()
            {
                Byte[] buffer = new Byte[ServerProtocol.BUFFER_SIZE];
                UInt16 size = 0;

                buffer[size++] = (Byte)DataType;

                switch (DataType)
                {
                    case ProtocolDataType.UnsignedByte:
                        buffer[size++] = UnsignedByteValue;
                        break;

                    case ProtocolDataType.UnsignedShort:
                        buffer[size++] = (Byte)(UnsignedShortValue & 0xff);
                        buffer[size++] = (Byte)((UnsignedShortValue >> 8) & 0xff);
                        break;

                    case ProtocolDataType.UnsignedLong:
                        buffer[size++] = (Byte)(UnsignedLongValue & 0xff);
                        buffer[size++] = (Byte)((UnsignedLongValue >> 8) & 0xff);
                        buffer[size++] = (Byte)((UnsignedLongValue >> 16) & 0xff);
                        buffer[size++] = (Byte)((UnsignedLongValue >> 24) & 0xff);
                        break;

                    case ProtocolDataType.UnicodeString:
                    default:
                        buffer[size++] = (Byte)((BufferSize) & 0xff);
                        buffer[size++] = (Byte)((BufferSize >> 8) & 0xff);
                        size += ConvertUniStringToByteArray(this.UnicodeStringValue, buffer, size);

                        break;

                }

                Byte[] resultBuffer = new Byte[size];
                Array.Copy(buffer, 0, resultBuffer, 0, size);

                return resultBuffer;
            }

        }

        public class ServerMessage
        {
            #region Public Fields

            public UInt32 MessageID;

            public Byte[] SentData = new Byte[ServerProtocol.BUFFER_SIZE];

            public Boolean NeedImmediateAnswer;

            public UInt16 SentDataSize;

            public Byte[] ReceivedData = new Byte[ServerProtocol.BUFFER_SIZE];

            public UInt16 ReceiveDataSize;

            #endregion Public Fields
        }



        public class MessageAnswer
        {
            public UInt32 HardwareID;
            public UInt32 SwID;
            public UInt32 MessageID;
            public ProtocolTypes ProtocolType;
            public Boolean Correct;
        }




        #endregion Data Classes

        #region Public Enums

        public enum ProtocolOpcodes
        {
            //comandi -----------------------------------

            OP_C_WRITE_ID = 0x00,
            OP_C_GET_RES_LIST = 0x0a,
            OP_C_SHOW_RES_CONFIG,
            OP_C_GET_MY_RES_STATUS,
            OP_C_CONNECT = 0x14,
            OP_C_DISCONNECT,
            OP_C_OPEN_LINK,
            OP_C_CLOSE_LINK,
            OP_C_OPEN_LISTEN,
            OP_C_CLOSE_LISTEN,
            OP_C_ADD_MESSAGE = 0x1e,
            OP_C_REMOVE_MESSAGE,
            OP_C_SUSPEND_BACKGROUND_MESSAGES,
            OP_C_RESTORE_BACKGROUND_MESSAGES,

            //risposte ------------------------------

            OP_S_CLOSED = 0x00,
            OP_S_ACK,
            OP_S_NACK,
            OP_S_CLIENT_ID,
            OP_S_RES_LIST = 0x0a,
            OP_S_RES_CONFIG,
            OP_S_MY_RES_STATUS,
            OP_S_LINK_OPENED = 0x16,
            OP_S_MESSAGE_ADDED = 0x1e,
            OP_S_MESSAGE,
        }

        public enum ProtocolTypes
        {
            Modbus = 0,
        }

        #endregion Public Enums
    }
}
