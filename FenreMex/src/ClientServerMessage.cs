/*
 * Holds a received byte payload with its ID, a slot for response bytes, a received size and a
 * managed flag.
 */
namespace FenreMex
{
    public class ClientServerMessage
    {
        public byte[] theReceivedData;
        public byte[] theResponseData;
        public ushort theReceivedSize;
        public uint ID;
        public bool managed;

        public ClientServerMessage(byte [] data, uint uniqueID)
        {
            theReceivedData = data;
            // Starts with no response and managed false.
            theResponseData = null;
            ID = uniqueID;
            managed = false;
        }

    }
}
