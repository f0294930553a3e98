namespace BoardPrg4.Biz.Comm {
    /// <summary>
    /// class which manages a message to be sent to a GMS server
    /// </summary>
    public class ServerMessage {
        /// <summary>
        /// message ID. must be unique and coherent with interface defined by GMS server
        /// </summary>
        public uint MessageID;

        /// <summary>
        /// specify if server can answer immediately, or if it can take a long long time before answering
        /// </summary>
        public bool NeedImmediateAnswer;

        /// <summary>
        /// size of the buffer to be sent with message
        /// </summary>
        public ushort SentDataSize;

        /// <summary>
        /// size of the buffer received from server
        /// </summary>
        public ushort ReceiveDataSize;

        /// <summary>
        /// array which contains sent data
        /// </summary>
        public byte[] SentData = new byte[2048];

        /// <summary>
        /// array which contains data received from server
        /// </summary>
        public byte[] ReceivedData = new byte[2048];
    }

}
