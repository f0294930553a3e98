using System.Collections.Generic;

namespace FenreMex
{
    /// <summary>
    /// A client's use of a resource, opened by CONNECT (calling) or OPEN_LISTEN (listening).
    /// It holds the configuration the client gave and the software links opened on it.
    /// </summary>
    public class HardwareLink
    {
        public uint ID;
        public Client client;
        public bool toBeRemoved;
        public bool isListening;
        public string[] theConfiguration;
        public ushort delayMs;
        public string theRemoteCallerInfo = "";
        public List<SoftwareLink> theSoftwareLinks = new List<SoftwareLink>();

        // counters
        public long sentMessages;
        public long correctMessages;
        public long wrongMessages;
        public long missingMessages;
    }
}
