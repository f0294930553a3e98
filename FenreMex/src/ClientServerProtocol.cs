using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace FenreMex
{
    public class ClientServerProtocol
    {
        public enum ClientServerManagementResult
        {
            WaitingComplete,        // Message is under reception, must wait for the end of the message.

            WrongMessage,           // Wrong message: the checksum is wrong or an item cannot be read.

            AnswerAvailable,        // The message is correctly received and there are some reply to send.

            Pending                 // The reply is not available yet, we expect an answer from a peripheral,
                                    // it will be sent later.
        }

        // Version of the protocol
        public const byte SERVER_PROT_VER = 1;

        // Tilde: parameters separator character
        public const char SEP = '~';

        /*
         * Opcodes for commands
         */
        // Write an ID (data are one byte long)
        public const byte OP_C_WRITE_ID = 0x00;

        // Get the list of specified resources
        public const byte OP_C_GET_RES_LIST = 10;

        // Ask the server to show the configuration dialog for a new resource of specified type (shows up on the server's display)
        public const byte OP_C_SHOW_RES_CONFIG = 11;

        // Ask the server to send the status of client's resources
        public const byte OP_C_GET_MY_RES_STATUS = 12;

        // Ask the server to open a hardware link for calling a peripheral
        public const byte OP_C_CONNECT = 20;

        // Ask the server to close an hardware link used for calling
        public const byte OP_C_DISCONNECT = 21;

        // Ask the server to open a software link
        public const byte OP_C_OPEN_LINK = 22;

        // Ask the server to close a software link
        public const byte OP_C_CLOSE_LINK = 23;

        // Ask the server to open an hardware link for listeing
        public const byte OP_C_OPEN_LISTEN = 24;

        // Ask the server to close an hardware link used for listening
        public const byte OP_C_CLOSE_LISTEN = 25;

        // Ask the server to add a message
        public const byte OP_C_ADD_MESSAGE = 30;

        // Ask the server to remove a message
        public const byte OP_C_REMOVE_MESSAGE = 31;

        // Ask the server to suspend all transmission on message for a client
        public const byte OP_C_SUSPEND_BACKGROUND_MESSAGES = 32;

        // Ask the server to restore all transmission on message for a client
        public const byte OP_C_RESTORE_BACKGROUND_MESSAGES = 33;

        /*
         * Opcodes for returns
         */
        // Closed connection ?
        public const byte OP_S_CLOSED = 0x00;

        // ACK ?
        public const byte OP_S_ACK = 0x01;

        // NACK ?
        public const byte OP_S_NACK = 0x02;

        // Answer with the Client ID
        public const byte OP_S_CLIENT_ID = 0x03;

        // Server reply for OP_C_GET_RES_LIST
        public const byte OP_S_RES_LIST = 10;

        // Server reply for OP_C_SHOW_RES_CONFIG
        public const byte OP_S_RES_CONFIG = 11;

        // Server reply for OP_C_GET_MY_RES_STATUS
        public const byte OP_S_MY_RES_STATUS = 12;

        // A new link has been opened an id is given
        public const byte OP_S_LINK_OPENED = 22;

        // A new message has been opened: an id is given to the client
        public const byte OP_S_MESSAGE_ADDED = 30;

        // A message from a device has been received: the message has to be pass to the client program
        public const byte OP_S_MESSAGE = 31;

        /// <summary>
        /// Calculates the client/server checksum.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="size">Size.</param>
        /// <returns> The client server checksum.</returns>
        public static ushort CalculateClientServerCksum(byte[] data, ushort size)
        {
            ushort cksum = 0;

            // Add up all the bytes
            for (ushort i = 0; i < size; i++)
            {
                cksum += data[i];
            }

            // Inverse the bits and give the result
            cksum ^= 0xffff;
            return cksum;
        }

        /// <summary>
        /// Creates the client server message.
        /// </summary>
        /// <param name="messageID">Message ID.</param>
        /// <param name="opcode">Opcode.</param>
        /// <param name="data">Data.</param>
        /// <returns> The client server message.</returns>
        public static byte[] CreateClientServerMessage(ushort messageID, byte opcode, byte[] data)
        {
            // Calculates the length of the data
            ushort dataLength = 0;

            if (data != null)
            {
                dataLength = (ushort)data.Length;
            }

            // Calculates the size of the message
            ushort messageLength = (ushort)(dataLength + 7);

            // Create a buffer to hold the message
            byte[] theMessage = new byte[messageLength];

            // Write the size
            theMessage[0] = (byte)((messageLength & 0xff));
            theMessage[1] = (byte)((messageLength >> 8));

            // Write the message id
            theMessage[2] = (byte)((messageID & 0xff));
            theMessage[3] = (byte)((messageID >> 8));

            // Write the opcode
            theMessage[4] = opcode;

            // Write the data
            for (ushort i = 0; i < dataLength; i++)
            {
                theMessage[5 + i] = data[i];
            }

            // Calculate the cksum
            ushort cksum = CalculateClientServerCksum(theMessage, (ushort)(messageLength - 2));
            theMessage[messageLength - 2] = (byte)((cksum & 0xff));
            theMessage[messageLength - 1] = (byte)((cksum >> 8));

            return theMessage;
        }

        /// <summary>
        /// Gets the protocol ID.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <returns> Protocol ID.</returns>
        public static ushort GetProtocolID(byte[] data)
        {
            // Return ID error if there is no data
            if (data.Length < 4)
            {
                return 1; // ID error
            }
            else
            {
                return (ushort)((data[3] << 8) | data[2]);
            }
        }

        /// <summary> Converts a full message buffer to client_server_management result.
        /// </summary>
        public static ClientServerManagementResult ManageClientServerProtocol(MainThread theMainThread, Client client,
                                                                                ClientServerMessage clientServermessage)
        {
            // No reply by default.
            clientServermessage.theResponseData = null;

            // Wait until the message length field is received.
            if (clientServermessage.theReceivedData.Length < 2)
            {
                return ClientServerManagementResult.WaitingComplete;
            }

            // Calculate the full message length from the message length field.
            ushort readFrameLength = clientServermessage.theReceivedData[1]; readFrameLength <<= 8;
            readFrameLength |= clientServermessage.theReceivedData[0];

            // Length, ID, opcode and checksum at least
            if (readFrameLength < 7)
            {
                clientServermessage.theResponseData = Encoding.ASCII.GetBytes("Message from client " + client.getFullName() + ": wrong length (" + BitConverter.ToString(clientServermessage.theReceivedData) + ")");
                return ClientServerManagementResult.WrongMessage;
            }

            // Is the reception complete ????
            if (clientServermessage.theReceivedData.Length < readFrameLength)
            {
                return ClientServerManagementResult.WaitingComplete;
            }

            // Verify the checksum
            ushort readCrc = (ushort)((clientServermessage.theReceivedData[(readFrameLength) - 1] << 8) | clientServermessage.theReceivedData[(readFrameLength) - 2]);

            ushort calculateCrc = CalculateClientServerCksum(clientServermessage.theReceivedData, (ushort)(readFrameLength - 2));
            if (readCrc != calculateCrc)
            {
                clientServermessage.theResponseData = Encoding.ASCII.GetBytes("Message from client " + client.getFullName() + ": wrong cksum (" + BitConverter.ToString(clientServermessage.theReceivedData) + ")");
                return ClientServerManagementResult.WrongMessage;
            }

            // Save the size of the message
            clientServermessage.theReceivedSize = readFrameLength;

            // Extract the Message ID
            ushort theID = clientServermessage.theReceivedData[3]; theID <<= 8;
            theID |= clientServermessage.theReceivedData[2];

            // Extract data from the buffer
            byte opcode = clientServermessage.theReceivedData[4];

            List<ClientServerData> data = new List<ClientServerData>();
            ushort dataIndex = 5;

            while (dataIndex < readFrameLength - 2)
            {
                ClientServerData theData;
                try
                {
                    theData = new ClientServerData(clientServermessage.theReceivedData, dataIndex);
                }
                catch (ArgumentException)
                {
                    clientServermessage.theResponseData = Encoding.ASCII.GetBytes("Message from client " + client.getFullName() + ": wrong data (" + BitConverter.ToString(clientServermessage.theReceivedData) + ")");
                    return ClientServerManagementResult.WrongMessage;
                }
                data.Add(theData);
                dataIndex += theData.getDataSize();
                theData = null;
            }

            // This memory stream holds the response data
            MemoryStream theResponceString = new MemoryStream();

            // Decide which command to excecute depending on the received opcode
            byte[] toAdd;
            switch (opcode)
            {
                // Write ID command
                case OP_C_WRITE_ID:
                    // Check the number of parameters, at least 1 is expected
                    if (data.Count < 1)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        client.setFileName(data[0].getStringDataValue());
                        if (data.Count >= 2)
                        {
                            // New clients (i.e.: version 1800 or newer) : just in case of two data the second one is the version
                            client.version = (uint)data[1].getUnsignedDataValue();
                        }
                        else
                        {
                            // Old clients (i.e.: version 1799 or older) : just one data the id of the client
                            client.version = 0;
                        }

                        // Add the data fields
                        toAdd = new ClientServerData(client.theUniqueID).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        if (client.version >= 1)
                        {
                            // This server communication protocol version
                            toAdd = new ClientServerData(SERVER_PROT_VER).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);
                        }

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_CLIENT_ID, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }

                // Ask for the list of available resources
                case OP_C_GET_RES_LIST:
                    // Check the number of parameters, 1 is excepted
                    if (data.Count != 1)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Get the mask of resources the client wants
                        byte resourceMask = (byte)data[0].getUnsignedDataValue();

                        // Serial ports of the host
                        if ((resourceMask & 0x01) != 0)
                        {
                            if (theMainThread.theSerialPortsOSList != null)
                            {
                                for (ushort i = 0; i < theMainThread.theSerialPortsOSList.Count; i++)
                                {
                                    if (theMainThread.theSerialPortsOSList[i] != null)
                                    {
                                        // Add the resource type (serial port)
                                        toAdd = new ClientServerData((byte)1).getDataBuffer();
                                        theResponceString.Write(toAdd, 0, toAdd.Length);

                                        // Add the name
                                        toAdd = new ClientServerData(theMainThread.theSerialPortsOSList[i].deviceID).getDataBuffer();
                                        theResponceString.Write(toAdd, 0, toAdd.Length);

                                        if (client.version >= 1)
                                        {
                                            // Add the full name
                                            toAdd = new ClientServerData(theMainThread.theSerialPortsOSList[i].name).getDataBuffer();
                                            theResponceString.Write(toAdd, 0, toAdd.Length);

                                            // Add the direct USB flag
                                            byte isUsbDirect = (byte)(theMainThread.theSerialPortsOSList[i].isUsbDirect ? 1 : 0);
                                            toAdd = new ClientServerData(isUsbDirect).getDataBuffer();
                                            theResponceString.Write(toAdd, 0, toAdd.Length);
                                        }
                                    }
                                }
                            }
                        }

                        // Serial ports of the modems
                        if ((resourceMask & 0x02) != 0)
                        {
                            String[] listOfModems = ModemResource.getListOf();
                            if (listOfModems != null)
                            {
                                for (ushort i = 0; i < listOfModems.Length; i++)
                                {
                                    // Add the resource type (modem)
                                    toAdd = new ClientServerData((byte)2).getDataBuffer();
                                    theResponceString.Write(toAdd, 0, toAdd.Length);

                                    // Add the port name
                                    toAdd = new ClientServerData(listOfModems[i]).getDataBuffer();
                                    theResponceString.Write(toAdd, 0, toAdd.Length);

                                    if (client.version >= 1)
                                    {
                                        toAdd = new ClientServerData(listOfModems[i]).getDataBuffer();
                                        theResponceString.Write(toAdd, 0, toAdd.Length);

                                        // Add the status: not is use always false
                                        byte isConnected = 0;
                                        toAdd = new ClientServerData(isConnected).getDataBuffer();
                                        theResponceString.Write(toAdd, 0, toAdd.Length);
                                    }
                                }
                            }
                        }

                        // Ethernet
                        if ((resourceMask & 0x04) != 0)
                        {
                            if (theMainThread.theEthernetOSList != null)
                            {
                                if (theMainThread.theEthernetOSList.Count > 0)
                                {
                                    // Add the resource type (ethernet)
                                    toAdd = new ClientServerData((byte)4).getDataBuffer();
                                    theResponceString.Write(toAdd, 0, toAdd.Length);

                                    // Add the port name
                                    toAdd = new ClientServerData("ETHERNET").getDataBuffer();
                                    theResponceString.Write(toAdd, 0, toAdd.Length);

                                    if (client.version >= 1)
                                    {
                                        toAdd = new ClientServerData("TCP/IP").getDataBuffer();
                                        theResponceString.Write(toAdd, 0, toAdd.Length);

                                        // Add the status: not is use always false
                                        byte isConnected = 0;
                                        toAdd = new ClientServerData(isConnected).getDataBuffer();
                                        theResponceString.Write(toAdd, 0, toAdd.Length);
                                    }
                                }
                            }
                        }

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_RES_LIST, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }


                // Show resource configuration dialog
                case OP_C_SHOW_RES_CONFIG:
                    // Check the number of parameters, 4 are expected
                    if (data.Count != 4)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Used by a new thread that will show a dialog box
                        object[] parametersForThread = new object[2];
                        parametersForThread[0] = clientServermessage;
                        parametersForThread[1] = theMainThread;

                        Thread theShowConfigDialogThread = new Thread(ShowResourceConfig);
                        theShowConfigDialogThread.Name = "Resource configuration";
                        theShowConfigDialogThread.Start(parametersForThread);

                        return ClientServerManagementResult.Pending;
                    }


                // Ask for the status of client's resources
                case OP_C_GET_MY_RES_STATUS:
                    CreateClientServerResourcesStatus(theMainThread, client, theResponceString);
                    clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_MY_RES_STATUS, theResponceString.ToArray());
                    return ClientServerManagementResult.AnswerAvailable;


                // Open an hardware link for calling
                case OP_C_CONNECT:
                    // Check the number of parameters, 5 are expected
                    if (data.Count < 5)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the parameters
                        ResourceType resourceType = (ResourceType)data[0].getUnsignedDataValue();
                        String resourceName = data[1].getStringDataValue();
                        string[] configuration = new string[2];
                        configuration[0] = data[2].getStringDataValue();
                        configuration[1] = data[3].getStringDataValue();
                        ushort timeOut = (ushort)data[4].getUnsignedDataValue();

                        // Get the resource
                        Resource foundResource = theMainThread.GetOrCreateResource(resourceType, resourceName, configuration, true/*forCalling*/);

                        if (foundResource != null)
                        {
                            foundResource.LastError = ResourceError.None;

                            // Assign the resource to client: the following methode release the resource if an error is raised
                            foundResource.AssignToClient(client);

                            // Calls the method that opens an hardware link for calling
                            // On success: adds a client to the list of clients of the resource.
                            // On failure: adds a thread to the list of threads which need to die + clean the resource
                            uint id = foundResource.OpenHardwareLinkForCalling(client, configuration, timeOut);
                            if (id == 0)
                            {
                                // Remove the resource from the client
                                foundResource.RemoveFromClient(client, false);
                            }
                        }

                        // Normal answer in all cases
                        CreateClientServerResourcesStatus(theMainThread, client, theResponceString);

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_MY_RES_STATUS, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }


                // Close an hardware link for calling
                case OP_C_DISCONNECT:
                    // Check the number of parameters, 3 are expected
                    if (data.Count < 3)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the parameters
                        UInt32 hwID = (uint)data[2].getUnsignedDataValue();
                        int numberOfLinksRemaining = 0;

                        // Get the resource
                        Resource foundResource = theMainThread.findResourceByHwId(client, hwID);

                        if (foundResource != null)
                        {
                            foreach (HardwareLink theLink in foundResource.HwLinkList)
                            {
                                if (theLink.client == client)
                                {
                                    if (theLink.ID == hwID)
                                    {
                                        // The hardwark link is exactly the same -and is owned by the client), 
                                        // check if it is for listening: in this case it can not be closed 
                                        if (!theLink.isListening)
                                        {
                                            // Release the Hardware link and remove the resource from the client
                                            foundResource.LastError = ResourceError.None;
                                            foundResource.CloseHardwareLink(client, theLink.ID);
                                        }
                                        else
                                        {
                                            numberOfLinksRemaining++;
                                        }
                                    }
                                    else
                                    {
                                        numberOfLinksRemaining++;
                                    }
                                }
                            }

                            // There is no more HW link, remover the resource from the client
                            if (numberOfLinksRemaining == 0)
                            {
                                // Remove the resource from the client
                                foundResource.RemoveFromClient(client, false);
                            }
                        }

                        // Normal answer in all cases
                        CreateClientServerResourcesStatus(theMainThread, client, theResponceString);

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_MY_RES_STATUS, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }


                // Open an hardware link for listening
                case OP_C_OPEN_LISTEN:
                    // Check the number of parameters, 4 are expected
                    if (data.Count < 4)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the parameters
                        ResourceType resourceType = (ResourceType)data[0].getUnsignedDataValue();
                        String resourceName = data[1].getStringDataValue();
                        string[] configuration = new string[2];
                        configuration[0] = data[2].getStringDataValue();
                        configuration[1] = data[3].getStringDataValue();

                        // Get the resource already existing, or create it
                        Resource foundResource = theMainThread.GetOrCreateResource(resourceType, resourceName, 
                                                                                configuration, false /*forCalling*/);

                        if (foundResource != null)
                        {
                            foundResource.LastError = ResourceError.None;

                            // Assign the resource to client: the following methode release the resource if an error is raised
                            foundResource.AssignToClient(client);

                            // Calls the method that opens an hardware link for listening
                            // On success: adds a client to the list of clients of the resource.
                            // On failure: adds a thread to the list of threads which need to die + clean the resource
                            uint id = foundResource.OpenHardwareLinkForListening(client, configuration);
                            if (id == 0)
                            {
                                // Remove the resource from the client
                                foundResource.RemoveFromClient(client, false);
                            }
                        }

                        // Normal answer in all cases
                        CreateClientServerResourcesStatus(theMainThread, client, theResponceString);

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_MY_RES_STATUS, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }


                // Close an hardware link for listening
                case OP_C_CLOSE_LISTEN:
                    // Check the number of parameters, 3 are expected
                    if (data.Count < 3)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the parameters
                        int resourceType = (int)data[0].getUnsignedDataValue();
                        String resourceName = data[1].getStringDataValue();
                        UInt32 hwID = (uint)data[2].getUnsignedDataValue();
                        int numberOfLinksRemaining = 0;

                        // Get the resource
                        Resource foundResource = theMainThread.findResourceByHwId(client, hwID);

                        if (foundResource != null)
                        {
                            foreach (HardwareLink theLink in foundResource.HwLinkList)
                            {
                                if (theLink.client == client)
                                {
                                    if (theLink.ID == hwID)
                                    {
                                        // The hardware link is exactly the same -and is owned by the client-), 
                                        // check if it is for listening: only in this case it can be closed 
                                        if (theLink.isListening)
                                        {
                                            // Release the Hardware link and remove the resource from the client
                                            foundResource.LastError = ResourceError.None;
                                            foundResource.CloseHardwareLink(client, theLink.ID);
                                        }
                                        else
                                        {
                                            numberOfLinksRemaining++;
                                        }
                                    }
                                    else
                                    {
                                        numberOfLinksRemaining++;
                                    }
                                }
                            }

                            // There is no more HW link, remover the resource from the client
                            if (numberOfLinksRemaining == 0)
                            {
                                // Remove the resource from the client
                                foundResource.RemoveFromClient(client, false);
                            }
                        }

                        // Normal answer in all cases
                        CreateClientServerResourcesStatus(theMainThread, client, theResponceString);

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_MY_RES_STATUS, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }


                // Open a software link
                case OP_C_OPEN_LINK:
                    // Check the number of parameters, 1 is excepted
                    if (data.Count != 1)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the hardware link ID the client wants
                        UInt32 theHwID = (uint)data[0].getUnsignedDataValue();

                        // Search for the resource
                        Resource theResource = theMainThread.findResourceByHwId(client, theHwID);
                        if (theResource == null)
                        {
                            // Error: the hardware link was not found or the link is not owned by the client or the link is finished
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Open a software link
                        UInt32 swId = theResource.OpenSoftwareLink(client, theHwID);
                        if (swId == 0)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Send back the hardware and software link IDs
                        toAdd = new ClientServerData(theHwID).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        toAdd = new ClientServerData(swId).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_LINK_OPENED, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }


                // Close a software link
                case OP_C_CLOSE_LINK:
                    // Check the number of parameters, 2 are expected
                    if (data.Count != 2)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the hardware and software link IDs the client wants
                        UInt32 theHwID = (uint)data[0].getUnsignedDataValue();
                        UInt32 theSwID = (uint)data[1].getUnsignedDataValue();

                        // Search for the resource
                        Resource theResource = theMainThread.findResourceByHwId(client, theHwID);
                        if (theResource == null)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Close the software link
                        if (!theResource.CloseSoftwareLink(client, theSwID))
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }
                        else
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_ACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }
                    }


                // Add a message
                case OP_C_ADD_MESSAGE:
                    // Check the number of parameters, 7 are minimum expected: Hw_ID, Sw_ID, Repeated (true/false), Request ID, Period, Timeout, Protocol
                    if (data.Count < 7)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }

                    // Extract the hardware link ID the client wants
                    UInt32 theHwId = (uint)data[0].getUnsignedDataValue();

                    // Extract the software link ID the client wants
                    UInt32 theSwId = (uint)data[1].getUnsignedDataValue();

                    // Search for the resource
                    Resource loopbackResource = theMainThread.findResourceByHwId(client, theHwId);
                    if (loopbackResource == null)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }

                    // Search for the link
                    SoftwareLink theSoftwareLink = loopbackResource.findSoftwareLink(client, theSwId);
                    if (theSoftwareLink == null)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }

                    // Extract all common sended parameters
                    bool repeated = (data[2].getUnsignedDataValue() == 0) ? false : true;
                    ushort theRequestId = (ushort)data[3].getUnsignedDataValue();
                    ushort theTimeout = (ushort)data[4].getUnsignedDataValue();
                    ushort theTimeout2 = (ushort)data[5].getUnsignedDataValue();

                    Protocols theProtocol = (Protocols)data[6].getUnsignedDataValue();

                    //// Extract specific sended parameters

                    object[] definitions = null;

                    object[] sendedMessage = null;

                    switch (theProtocol)
                    {
                        case Protocols.Modbus:
                            // Protocol version, broadcast flag, slave ID and Modbus opcode are expected
                            if (data.Count < 11)
                            {
                                clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                                return ClientServerManagementResult.AnswerAvailable;
                            }

                            definitions = new object[6];

                            definitions[0] = (ModbusProtocolVersions)data[7].getUnsignedDataValue();
                            definitions[1] = (data[8].getUnsignedDataValue() == 0) ? false : true;

                            definitions[2] = (ushort)0;
                            definitions[3] = (ushort)0;
                            definitions[4] = 0;     // tag to be definied
                            definitions[5] = 0;     // bufferID to be added

                            byte theSlaveId = (byte)data[9].getUnsignedDataValue();
                            theSoftwareLink.tag = theSlaveId.ToString();
                            byte opCode = (byte)data[10].getUnsignedDataValue();
                            int requiredCount;
                            switch ((ModbusOpcode)opCode)
                            {
                                case ModbusOpcode.ReadCoilStatus:
                                case ModbusOpcode.ReadInputStatus:
                                case ModbusOpcode.ReadHoldingRegisters:
                                case ModbusOpcode.ReadInputRegisters:
                                case ModbusOpcode.ForceSingleCoil:
                                case ModbusOpcode.PresetSingleRegister:
                                    requiredCount = 13;
                                    sendedMessage = new object[4];
                                    break;

                                case ModbusOpcode.ForceMultipleCoils:
                                case ModbusOpcode.PresetMultipleRegisters:
                                    if (data.Count < 13)
                                    {
                                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                                        return ClientServerManagementResult.AnswerAvailable;
                                    }
                                    requiredCount = 13 + (ushort)data[12].getUnsignedDataValue();
                                    sendedMessage = new object[4 + (ushort)data[12].getUnsignedDataValue()];
                                    break;

                                case ModbusOpcode.ReportSlaveId:
                                    requiredCount = 11;
                                    sendedMessage = new object[5];
                                    break;

                                case ModbusOpcode.MaskWriteHoldingRegisters:
                                    requiredCount = 14;
                                    sendedMessage = new object[5];
                                    break;

                                case ModbusOpcode.ReadDeviceId:
                                    requiredCount = 13;
                                    sendedMessage = new object[5];
                                    break;

                                case ModbusOpcode.ReadWriteHoldingRegisters:
                                    if (data.Count < 15)
                                    {
                                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                                        return ClientServerManagementResult.AnswerAvailable;
                                    }
                                    requiredCount = 15 + (ushort)data[14].getUnsignedDataValue();
                                    sendedMessage = new object[6 + (ushort)data[14].getUnsignedDataValue()];
                                    break;

                                default:
                                    clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                                    return ClientServerManagementResult.AnswerAvailable;
                            }

                            // Check that all the parameters of the Modbus request are present
                            if (data.Count < requiredCount)
                            {
                                clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                                return ClientServerManagementResult.AnswerAvailable;
                            }

                            sendedMessage[0] = theSlaveId;
                            sendedMessage[1] = opCode;
                            switch ((ModbusOpcode)opCode)
                            {
                                case ModbusOpcode.ReadCoilStatus:
                                case ModbusOpcode.ReadInputStatus:
                                case ModbusOpcode.ReadHoldingRegisters:
                                case ModbusOpcode.ReadInputRegisters:
                                    sendedMessage[2] = (ushort)data[11].getUnsignedDataValue();
                                    sendedMessage[3] = (ushort)data[12].getUnsignedDataValue();
                                    break;

                                case ModbusOpcode.ForceSingleCoil:
                                case ModbusOpcode.PresetSingleRegister:
                                    sendedMessage[2] = (ushort)data[11].getUnsignedDataValue();
                                    if (opCode == (byte)ModbusOpcode.ForceSingleCoil)
                                    {
                                        sendedMessage[3] = (data[12].getUnsignedDataValue() == 0) ? false : true;
                                    }
                                    else
                                    {
                                        sendedMessage[3] = (ushort)data[12].getUnsignedDataValue();
                                    }
                                    break;

                                case ModbusOpcode.ForceMultipleCoils:
                                case ModbusOpcode.PresetMultipleRegisters:
                                    sendedMessage[2] = (ushort)data[11].getUnsignedDataValue();
                                    ushort quantity = (ushort)data[12].getUnsignedDataValue();
                                    sendedMessage[3] = quantity;
                                    for (ushort i = 0; i < quantity; i++)
                                    {
                                        if (opCode == (byte)ModbusOpcode.ForceMultipleCoils)
                                        {
                                            sendedMessage[4 + i] = (data[13 + i].getUnsignedDataValue() == 0) ? false : true;
                                        }
                                        else
                                        {
                                            sendedMessage[4 + i] = (ushort)data[13 + i].getUnsignedDataValue();
                                        }
                                    }
                                    break;

                                case ModbusOpcode.ReportSlaveId:
                                    sendedMessage[2] = (byte)1;
                                    sendedMessage[3] = (byte)3;
                                    break;

                                case ModbusOpcode.MaskWriteHoldingRegisters:
                                    sendedMessage[2] = (ushort)data[11].getUnsignedDataValue();
                                    sendedMessage[3] = (ushort)data[12].getUnsignedDataValue();
                                    sendedMessage[4] = (ushort)data[13].getUnsignedDataValue();
                                    break;

                                case ModbusOpcode.ReadWriteHoldingRegisters:
                                    sendedMessage[2] = (ushort)data[11].getUnsignedDataValue();
                                    sendedMessage[3] = (ushort)data[12].getUnsignedDataValue();
                                    sendedMessage[4] = (ushort)data[13].getUnsignedDataValue();
                                    ushort writeQuantity = (ushort)data[14].getUnsignedDataValue();
                                    sendedMessage[5] = writeQuantity;
                                    for (ushort i = 0; i < writeQuantity; i++)
                                    {
                                        sendedMessage[6 + i] = (ushort)data[15 + i].getUnsignedDataValue();
                                    }
                                    break;

                                case ModbusOpcode.ReadDeviceId:
                                    sendedMessage[2] = (byte)data[11].getUnsignedDataValue();
                                    sendedMessage[3] = (byte)data[12].getUnsignedDataValue();
                                    break;
                            }
                            break;

                        default:
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                    }

                    // Add the message
                    UInt32 messageId = loopbackResource.AddMessage(client, clientServermessage, theHwId, theSwId, theProtocol, sendedMessage, definitions, theTimeout, theTimeout2, repeated, theRequestId);

                    // Send back the IDs
                    if (messageId == 0)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }

                    // Send back the hardware and software link IDs and the new message Id
                    toAdd = new ClientServerData(theHwId).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    toAdd = new ClientServerData(theSwId).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    toAdd = new ClientServerData(messageId).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    // If it is a repeated operation (i.e. post messages) an answer will be sent later
                    if (repeated == true)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_MESSAGE_ADDED, theResponceString.ToArray());
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        return ClientServerManagementResult.Pending;
                    }
                

                // Remove a message
                case OP_C_REMOVE_MESSAGE:
                    // Check the number of parameters, 3 are expected: Hw_ID, Sw_ID, messageID
                    if (data.Count < 3)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the hardware link ID the client wants
                        UInt32 theLinkHwId = (uint)data[0].getUnsignedDataValue();

                        // Extract the software link ID the client wants
                        UInt32 theLinkSwId = (uint)data[1].getUnsignedDataValue();

                        // Extract the message ID
                        UInt32 theMessageId = (uint)data[2].getUnsignedDataValue();

                        // Search for the resource
                        Resource theResource = theMainThread.findResourceByHwId(client, theLinkHwId);
                        if (theResource == null)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Search for the link
                        SoftwareLink theTheSoftwareLink = theResource.findSoftwareLink(client, theLinkSwId);
                        if (theTheSoftwareLink == null)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Remove the message
                        if (!theResource.RemoveMessage(client, theMessageId))
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }
                        else
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_ACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }
                    }


                // Suspend background messages
                case OP_C_SUSPEND_BACKGROUND_MESSAGES:
                    // Check the number of parameters, 2 are expected
                    if (data.Count < 2)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }
                    else
                    {
                        // Extract the hardware link ID the client wants
                        UInt32 theLinkHwId = (uint)data[0].getUnsignedDataValue();

                        // Extract the software link ID the client wants
                        UInt32 theLinkSwId = (uint)data[1].getUnsignedDataValue();

                        // Search for the resource
                        Resource theResource = theMainThread.findResourceByHwId(client, theLinkHwId);
                        if (theResource == null)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Search for the link
                        SoftwareLink theTheSoftwareLink = theResource.findSoftwareLink(client, theLinkSwId);

                        if (theTheSoftwareLink == null)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Stop background transmission on list
                        if (!theResource.SuspendAllMyBaqckGroundMessages(client))
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_ACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }


                // Restore background messages
                case OP_C_RESTORE_BACKGROUND_MESSAGES:
                    // Check the number of parameters, 2 are expected
                    if (data.Count < 2)
                    {
                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                        return ClientServerManagementResult.AnswerAvailable;

                    }
                    else
                    {
                        // Extract the hardware link ID the client wants
                        UInt32 theLinkHwId = (uint)data[0].getUnsignedDataValue();

                        // Extract the software link ID the client wants
                        UInt32 theLinkSwId = (uint)data[1].getUnsignedDataValue();

                        // Search for the resource
                        Resource theResource = theMainThread.findResourceByHwId(client, theLinkHwId);
                        if (theResource == null)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Search for the link
                        SoftwareLink theTheSoftwareLink = theResource.findSoftwareLink(client, theLinkSwId);

                        if (theTheSoftwareLink == null)
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        // Restart background transmission on list
                        if (!theResource.RestartAllMyBaqckGroundMessages(client))
                        {
                            clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                            return ClientServerManagementResult.AnswerAvailable;
                        }

                        clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_ACK, null);
                        return ClientServerManagementResult.AnswerAvailable;
                    }



                // Unknown opcode, answer with a NACK
                default:
                    clientServermessage.theResponseData = CreateClientServerMessage(theID, OP_S_NACK, null);
                    return ClientServerManagementResult.AnswerAvailable;
            }
        }



        // Used for all resources:
        //      Send the status of client's resetources
        // Part of the OP_C_GET_MY_RES_STATUS request and the answer previous to a new line
        // Notes: for Ethernet resources,the socket number is used in the "Hardware Link ID" 
        public static void CreateClientServerResourcesStatus(MainThread theMainThread, Client client, MemoryStream theResponceString)
        {
            byte[] toAdd;

            // For all resources list, find the ones that are connected to the client
            foreach (Resource innerResource in theMainThread.theResourceList)
            {
                bool found = false;

                // Check it the client is assigned to the resource
                if (innerResource.ClientList != null)
                {
                    if (innerResource.ClientList.Contains(client))
                    {
                        found = true;
                    }
                }

                // Send back the data
                if (found == true)
                {
                    // Add the resource type
                    toAdd = new ClientServerData((byte)innerResource.TypeOf).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    // Add the resource name
                    toAdd = new ClientServerData(innerResource.Name).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    // Add the resource status
                    toAdd = new ClientServerData((byte)innerResource.Status).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    // Add the resource last error
                    toAdd = new ClientServerData((byte)innerResource.LastError).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    // Search for the calling hardware link and the listening one
                    HardwareLink theHardwareLink = innerResource.findHardwareLink(client, false);
                    if (theHardwareLink != null)
                    {
                        // Add the id, should not be 0, since it is supposed to be this id
                        toAdd = new ClientServerData(theHardwareLink.ID).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        // Add the configuration, also for calling
                        string configStr = "";
                        foreach (string theConfig in theHardwareLink.theConfiguration)
                        {
                            if (configStr != null) configStr += ClientServerProtocol.SEP;
                            configStr += theConfig;
                        }
                        toAdd = new ClientServerData(configStr).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);
                    }
                    else
                    {
                        // Add the id, 0, there are no hardware link
                        toAdd = new ClientServerData((uint)0).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        // No configuration, but it has to be added (for the caller)
                        toAdd = new ClientServerData("").getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);
                    }

                    theHardwareLink = innerResource.findHardwareLink(client, true);
                    if (theHardwareLink != null)
                    {
                        // Add the id, should not be 0, since it is supposed to be this id
                        toAdd = new ClientServerData(theHardwareLink.ID).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        // Add the configuration, also for calling
                        string configStr = "";
                        foreach (string theConfig in theHardwareLink.theConfiguration)
                        {
                            if (configStr != null) configStr += ClientServerProtocol.SEP;
                            configStr += theConfig;
                        }
                        toAdd = new ClientServerData(configStr).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        // Add the remote caller info
                        toAdd = new ClientServerData(theHardwareLink.theRemoteCallerInfo).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);
                    }
                    else
                    {
                        // Add the id, 0, there are no hardware link
                        toAdd = new ClientServerData((uint)0).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        // No configuration, but it has to be added (for the caller)
                        toAdd = new ClientServerData("").getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);

                        // No configuration, but it has to be added (for the listener)
                        toAdd = new ClientServerData("").getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);
                    }
                }
            }
        }



        // Create a periodic answer for a client
        public static void CreateClientServerAnswer(MainThread theMainThread, Resource resource, Message message, MemoryStream theResponceString)
        {
            byte[] toAdd = new ClientServerData(message.hardwareLink.ID).getDataBuffer();
            theResponceString.Write(toAdd, 0, toAdd.Length);

            toAdd = new ClientServerData(message.softwareLink.ID).getDataBuffer();
            theResponceString.Write(toAdd, 0, toAdd.Length);

            toAdd = new ClientServerData(message.ID).getDataBuffer();
            theResponceString.Write(toAdd, 0, toAdd.Length);

            toAdd = new ClientServerData((byte)message.protocol).getDataBuffer();
            theResponceString.Write(toAdd, 0, toAdd.Length);

            switch (message.protocol)
            {
                // Call Modbus Server protocol answer
                case Protocols.Modbus:
                    // First byte is always at this position
                    toAdd = new ClientServerData((byte)message.answerDefinitions[0]).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    // Modbus opcode
                    byte modbusOpcode = (byte)message.answerDefinitions[1];
                    toAdd = new ClientServerData(modbusOpcode).getDataBuffer();
                    theResponceString.Write(toAdd, 0, toAdd.Length);

                    // In case of error
                    if (modbusOpcode >= 0x80)
                    {
                        toAdd = new ClientServerData((byte)message.answerDefinitions[2]).getDataBuffer();
                        theResponceString.Write(toAdd, 0, toAdd.Length);
                        break;
                    }

                    switch ((ModbusOpcode)modbusOpcode)
                    {
                        case ModbusOpcode.ReadCoilStatus:
                        case ModbusOpcode.ReadInputStatus:
                            // Second byte is always.
                            toAdd = new ClientServerData((byte)message.answerDefinitions[2]).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Third byte is always.
                            toAdd = new ClientServerData((ushort)message.answerDefinitions[3]).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Quantity
                            ushort quantity = (ushort)message.answerDefinitions[4];
                            toAdd = new ClientServerData(quantity).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Bytes
                            ushort i = 0;
                            while (i < quantity)
                            {
                                byte theData = 0;
                                if ((bool)message.answerDefinitions[5 + i] == true)
                                {
                                    theData = 0x01;
                                }
                                toAdd = new ClientServerData(theData).getDataBuffer();
                                theResponceString.Write(toAdd, 0, toAdd.Length);
                                i++;
                            }
                            break;

                        case ModbusOpcode.ReadHoldingRegisters:
                        case ModbusOpcode.ReadInputRegisters:
                        case ModbusOpcode.ReadWriteHoldingRegisters:
                            // Second byte is always.
                            toAdd = new ClientServerData((byte)message.answerDefinitions[2]).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Third byte is always.
                            toAdd = new ClientServerData((ushort)message.answerDefinitions[3]).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Quantity
                            quantity = (ushort)message.answerDefinitions[4];
                            toAdd = new ClientServerData(quantity).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Bytes
                            i = 0;
                            while (i < quantity)
                            {
                                toAdd = new ClientServerData((ushort)message.answerDefinitions[5 + i]).getDataBuffer();
                                theResponceString.Write(toAdd, 0, toAdd.Length);
                                i++;
                            }
                            break;

                        case ModbusOpcode.ReportSlaveId:
                        case ModbusOpcode.ReadDeviceId:
                            // Second byte is always.
                            toAdd = new ClientServerData((byte)message.answerDefinitions[2]).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Third byte is always.
                            toAdd = new ClientServerData((ushort)message.answerDefinitions[3]).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Quantity
                            quantity = (ushort)message.answerDefinitions[4];
                            toAdd = new ClientServerData(quantity).getDataBuffer();
                            theResponceString.Write(toAdd, 0, toAdd.Length);

                            // Bytes
                            for (i = 0; i < quantity; i++)
                            {
                                toAdd = new ClientServerData((string)message.answerDefinitions[5 + i]).getDataBuffer(); ;
                                theResponceString.Write(toAdd, 0, toAdd.Length);
                            }
                            break;

                        default:
                            break;
                    }
                    break;

                default:
                    break;
            }
        }



        // Thread that shows up a configuration diaglog for a new resource
        private static void ShowResourceConfig(Object param)
        {
            object[] paramTab = (object[])param;
            ClientServerMessage clientServermessage = (ClientServerMessage)paramTab[0];
            MainThread theMainThread = (MainThread)paramTab[1];

            // Calculate the full message length from the message length field.
            ushort readFrameLength = clientServermessage.theReceivedData[1]; readFrameLength <<= 8;
            readFrameLength |= clientServermessage.theReceivedData[0];

            // Extract the Message ID
            ushort theMessageId = clientServermessage.theReceivedData[3]; theMessageId <<= 8;
            theMessageId |= clientServermessage.theReceivedData[2];

            // Extract data from the buffer
            byte opcode = clientServermessage.theReceivedData[4];

            List<ClientServerData> data = new List<ClientServerData>();
            ushort dataIndex = 5;

            while (dataIndex < readFrameLength - 2)
            {
                ClientServerData theData = new ClientServerData(clientServermessage.theReceivedData, dataIndex);
                data.Add(theData);
                dataIndex += theData.getDataSize();
                theData = null;
            }

            // Extract parameters
            uint theHandler = (uint)data[0].getUnsignedDataValue();
            ResourceType resourceType = (ResourceType)(int)data[1].getUnsignedDataValue();
            String resourceName = data[2].getStringDataValue();
            string resourceConfiguration = data[3].getStringDataValue();

            // Allocate a memory to store the data to send back
            MemoryStream theReturnedConfiguration = new MemoryStream();

            // Get the resource
            Resource theResource = Resource.CreateResource(resourceType, resourceName, theMainThread, true);

            if (theResource != null)
            {
                try
                {
                    resourceConfiguration = theResource.ShowOptionDialog(resourceConfiguration, theHandler);
                }
                catch (Exception exc)
                {
                    // a dialog the system lacks (the Windows one of the serial ports under Mono): the configuration stays as it was
                    Logger.LogError(exc.Message);
                }
            }

            // Add data 
            byte[] toAdd = new ClientServerData((byte)resourceType).getDataBuffer();
            theReturnedConfiguration.Write(toAdd, 0, toAdd.Length);

            toAdd = new ClientServerData(resourceName).getDataBuffer();
            theReturnedConfiguration.Write(toAdd, 0, toAdd.Length);

            toAdd = new ClientServerData(resourceConfiguration).getDataBuffer();
            theReturnedConfiguration.Write(toAdd, 0, toAdd.Length);

            // Create the data to be send
            clientServermessage.theResponseData = CreateClientServerMessage(theMessageId, OP_S_RES_CONFIG, theReturnedConfiguration.ToArray());

            clientServermessage.@managed = true;
        }


    }
}
